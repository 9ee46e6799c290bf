// Stand-in for the Unity engine's player loop, run by a host program instead of the engine: scenes registered
// as builders, the lifecycle messages, frames, coroutines and destruction. The host's members are Engine's public ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static int building;
        static string pendingScene;
        internal static string sceneName = "";
        static float fixedAccumulator;

        /// <summary>The default frame length of Run.</summary>
        public static float FrameTime = 1f / 30f;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static bool HasScene(string name) => scenes.ContainsKey(name);
        public static IEnumerable<GameObject> AllObjects => objects.Where(g => g).ToArray();

        /// <summary>Loads a registered scene now: everything not kept by DontDestroyOnLoad goes, then the builder runs.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it is not registered."); return; }
            foreach (var g in objects.ToArray())
                if (g && g.transform.parent == null && !g.keptOnLoad) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            sceneName = name;
            Build(build);
            SceneManagement.SceneManager.SceneLoaded(name);
        }

        /// <summary>Runs a builder of objects as a scene: every Awake runs once all of them are made, before any Start.</summary>
        public static void Build(Action build)
        {
            int first = objects.Count;
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            var made = new HashSet<GameObject>(objects.Skip(first));
            foreach (var g in made)
                if (g && (g.transform.parent == null || !made.Contains(g.transform.parent.gameObject)))
                    ActivationChanged(g, new HashSet<GameObject>());
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Destroys every object, kept ones too, and sets the clock back: a fresh engine for a test.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g && g.transform.parent == null) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); doomed.Clear(); pendingStart.Clear();
            pendingScene = null; sceneName = ""; fixedAccumulator = 0;
            Time.Reset(); Input.Reset();
            Physics.Reset(); UnityEngine.AI.NavMesh.Reset();
            AndroidJavaObject.calls.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        /// <summary>Plays frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Step(FrameTime);
        }

        /// <summary>One frame of dt real seconds, scaled by Time.timeScale.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                RunStarts();
                var keep = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Live()) if (b is MonoBehaviour) Messages.Call(b, "FixedUpdate", null);
                Physics.Simulate();
                Time.deltaTime = keep;
                Resume(c => c.waitFixed);
            }
            RunStarts();
            foreach (var b in Live()) if (b is MonoBehaviour) Messages.Call(b, "Update", null);
            Resume(c => !c.waitFixed && !c.waitEnd);
            foreach (var b in Live()) b.EngineUpdate();
            foreach (var b in Live()) if (b is MonoBehaviour) Messages.Call(b, "LateUpdate", null);
            foreach (var b in Live()) b.EngineLateUpdate();
            Resume(c => c.waitEnd);
            Input.EndFrame();
            ProcessDestroys();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        /// <summary>The application quits: OnApplicationQuit runs and the preferences are written.</summary>
        public static void Quit()
        {
            foreach (var b in Live()) if (b is MonoBehaviour) Messages.Call(b, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static IEnumerable<Behaviour> Live()
        {
            foreach (var g in objects.ToArray())
            {
                if (!g || !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.enabled && b.started && !b.destroyed && g.activeInHierarchy) yield return b;
            }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in list)
                {
                    if (b.started || !b || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    if (b is MonoBehaviour) Messages.Call(b, "Start", null);
                }
            }
        }

        static void Resume(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && which(c) && c.Ready()) c.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        // ---- activation ----
        internal static HashSet<GameObject> ActiveSet(GameObject g)
        {
            var set = new HashSet<GameObject>();
            void Walk(Transform t) { if (t.gameObject.activeInHierarchy) { set.Add(t.gameObject); foreach (var c in t.children) Walk(c); } }
            Walk(g.transform);
            return set;
        }

        internal static void ActivationChanged(GameObject g, HashSet<GameObject> before)
        {
            if (building > 0) return;
            var after = ActiveSet(g);
            foreach (var o in before) if (!after.Contains(o)) foreach (var c in o.components.ToArray()) if (c is Behaviour b) Disable(b);
            var woken = new List<GameObject>();
            void Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                if (!before.Contains(t.gameObject)) woken.Add(t.gameObject);
                foreach (var c in t.children.ToArray()) Walk(c);
            }
            Walk(g.transform);
            foreach (var o in woken)
                foreach (var c in o.components.ToArray())
                {
                    if (c is Behaviour b && o.activeInHierarchy) { Awake(b); if (b.enabled && o.activeInHierarchy) Enable(b); }
                }
        }

        internal static void ComponentAdded(Component c)
        {
            if (building > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            Awake(b);
            if (b.enabled) Enable(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || !b.gameObject.activeInHierarchy || !b.awoken) return;
            if (b.enabled) Enable(b); else Disable(b);
        }

        static void Awake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            b.EngineAwake();
            if (b is MonoBehaviour) Messages.Call(b, "Awake", null);
        }

        static void Enable(Behaviour b)
        {
            if (b.enableCalled || b.destroyed) return;
            b.enableCalled = true;
            b.EngineEnable();
            if (b is MonoBehaviour) Messages.Call(b, "OnEnable", null);
            if (!b.started) pendingStart.Add(b);
        }

        static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour mb)
            {
                foreach (var co in mb.coroutines.ToArray()) if (!mb.gameObject.activeInHierarchy) co.Stop();
                Messages.Call(b, "OnDisable", null);
            }
            b.EngineDisable();
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t) => doomed.Add((o, Time.time + t));

        static void ProcessDestroys()
        {
            var now = doomed.Where(d => d.time <= Time.time + 1e-5f).ToList();
            doomed.RemoveAll(d => d.time <= Time.time + 1e-5f);
            foreach (var d in now) if (d.obj) DestroyNow(d.obj);
            objects.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject g:
                    foreach (var c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    g.transform.DetachFromParent();
                    g.destroyed = true;
                    break;
                case Transform t: DestroyNow(t.gameObject); break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                default: o.destroyed = true; break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); if (b.awoken) Messages.Call(b, "OnDestroy", null); }
            }
            c.destroyed = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float until;
        internal bool done, waitFixed, waitEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal bool Ready()
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return false; }
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= until - 1e-5f;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= until - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                default: return true;
            }
        }

        internal void Advance()
        {
            waitingOn = null; waitFixed = waitEnd = false;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }   // the engine logs it and ends the coroutine
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: until = Time.time + w.seconds; break;
                    case WaitForSecondsRealtime w: until = Time.realtimeSinceStartup + w.seconds; break;
                    case WaitForFixedUpdate _: waitFixed = true; break;
                    case WaitForEndOfFrame _: waitEnd = true; break;
                }
                waitingOn = y;
                return;
            }
            Stop();
        }
    }

    /// <summary>The engine's instantiation: a deep copy of an object's hierarchy with its references into it pointing into the copy.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            switch (original)
            {
                case GameObject g: return CloneTree(g, parent, position, rotation);
                case Component c:
                    var copy = CloneTree(c.gameObject, parent, position, rotation, c);
                    return copy.Item2;
                case ScriptableObject so:
                    // The shallow copy leaves every reference field shared with the original, so a
                    // list in the copy is the original's list, unlike Unity, whose instantiation
                    // copies serialized lists and arrays into new ones.
                    var s = (ScriptableObject)so.ShallowCopy();
                    s.destroyed = false;
                    s.name = so.name + "(Clone)";
                    return s;
                default: return original.ShallowCopy();
            }
        }

        static GameObject CloneTree(GameObject g, Transform parent, Vector3? p, Quaternion? r) => CloneTree(g, parent, p, r, null).Item1;

        static (GameObject, Component) CloneTree(GameObject g, Transform parent, Vector3? p, Quaternion? r, Component wanted)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var comps = new List<Component>();
            GameObject root = null;
            Engine.Build(() =>
            {
                root = CopyNode(g, map, comps);
                root.name = g.name + "(Clone)";
                foreach (var c in comps) Remap(c, map, c.GetType());
                foreach (var c in comps) c.EngineCloned();
                if (parent != null) root.transform.SetParent(parent, false);
                root.transform.position = p ?? (parent == null ? g.transform.position : parent.TransformPoint(g.transform.localPosition));
                root.transform.rotation = r ?? (parent == null ? g.transform.rotation : parent.rotation * g.transform.localRotation);
                if (p == null && parent == null) root.transform.localScale = g.transform.localScale;
            });
            return (root, wanted == null ? null : (Component)map[wanted]);
        }

        static GameObject CopyNode(GameObject g, Dictionary<object, object> map, List<Component> comps)
        {
            var copy = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            { tag = g.tag, layer = g.layer };
            copy.activeSelfValue = g.activeSelfValue;
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            copy.transform.localScale = g.transform.localScale;
            if (g.transform is RectTransform rt) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            foreach (var c in g.components)
            {
                if (c is Transform) continue;
                // The shallow copy carries over every field, private and unserialized ones too,
                // unlike Unity's instantiation, which copies only serialized fields and leaves the
                // others at the values the class gives them when constructed.
                var cc = (Component)c.ShallowCopy();
                cc.Attach(copy);
                if (cc is Behaviour b) { b.awoken = b.started = b.enableCalled = false; }
                copy.components.Add(cc);
                comps.Add(cc);
                map[c] = cc;
            }
            foreach (var child in g.transform.children)
            {
                var cg = CopyNode(child.gameObject, map, comps);
                cg.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void Remap(object o, Dictionary<object, object> map, Type type, int depth = 0)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Assembly != typeof(Object).Assembly) continue;
                    var v = f.GetValue(o);
                    if (v == null || v is string || f.FieldType.IsPrimitive || f.FieldType.IsEnum) continue;
                    var nv = Map(v, map, depth);
                    if (!ReferenceEquals(nv, v)) f.SetValue(o, nv);
                }
        }

        static object Map(object v, Dictionary<object, object> map, int depth)
        {
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : v;
            if (depth > 4 || v is Delegate || v is Type) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) { var e = na.GetValue(i); if (e != null && !(e is ValueType)) na.SetValue(Map(e, map, depth + 1), i); }
                return na;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) list.Add(e == null || e is ValueType ? e : Map(e, map, depth + 1));
                return list;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return Activator.CreateInstance(vt, v);
            if (vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) && vt.Namespace != "System" && !(v is IEnumerator))
            {
                var copy = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(v, null);
                Remap(copy, map, vt, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
