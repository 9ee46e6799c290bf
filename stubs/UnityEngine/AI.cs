// Stand-in for the Unity engine's navigation (UnityEngine.AI): agents that walk straight to their destination,
// and a navigation mesh made of the named walkable areas a scene declares as boxes. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public Vector3[] corners => points.ToArray();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathComplete;
        public void ClearCorners() => points = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>The engine's built-in areas come first.</summary>
        static readonly List<string> names = new List<string> { "Walkable", "Not Walkable", "Jump" };
        static readonly List<(int area, Bounds box)> areas = new List<(int, Bounds)>();

        /// <summary>The host declares a walkable area of the baked mesh as a box.</summary>
        public static void AddArea(string name, Vector3 center, Vector3 size)
        {
            if (!names.Contains(name)) names.Add(name);
            areas.Add((names.IndexOf(name), new Bounds(center, size)));
        }
        internal static void Reset() => areas.Clear();

        public static int GetAreaFromName(string name) => names.IndexOf(name);

        public static bool SamplePosition(Vector3 source, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var (area, box) in areas)
            {
                if ((areaMask & (1 << area)) == 0) continue;
                var p = Vector3.Max(box.min, Vector3.Min(box.max, source));
                float d = (p - source).magnitude;
                if (d <= maxDistance && d < best) { best = d; hit = new NavMeshHit { position = p, distance = d, mask = 1 << area, hit = true }; }
            }
            return hit.hit;
        }

        /// <summary>
        /// Unlike Unity, which searches the baked mesh, this stub ignores the area mask and always
        /// returns true with a straight two-corner path from source to target, marked complete.
        /// </summary>
        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path)
        {
            path.points = new[] { source, target };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 dest;
        bool hasPath;
        NavMeshPath current = new NavMeshPath();
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120;
        public float acceleration { get; set; } = 8;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool isStopped { get; set; }
        /// <summary>
        /// In this stub pathPending is always false and isOnNavMesh always true; in Unity they
        /// depend on path computation and on where the agent stands.
        /// </summary>
        public bool pathPending => false;
        public bool hasPathValue => hasPath;
        public bool isOnNavMesh => true;
        public Vector3 destination { get => dest; set => SetDestination(value); }
        public Vector3 velocity { get; private set; }
        public Vector3 nextPosition => transform.position;
        public float remainingDistance => hasPath ? Flat(dest - transform.position).magnitude : 0;
        public NavMeshPath path
        {
            get { current.points = hasPath ? new[] { transform.position, dest } : new Vector3[0]; return current; }
            set { current = value ?? new NavMeshPath(); if (current.points.Length > 0) SetDestination(current.points[current.points.Length - 1]); }
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 target)
        {
            dest = target;
            hasPath = true;
            return true;
        }
        public void ResetPath() { hasPath = false; }
        public bool Warp(Vector3 p) { transform.position = p; hasPath = false; return true; }
        public void Move(Vector3 offset) => transform.position += offset;

        internal override void EngineCloned() { current = new NavMeshPath(); }

        /// <summary>
        /// The agent moves in a straight line at full speed on the horizontal plane and ignores
        /// acceleration and angularSpeed, unlike Unity's agent, which steers along the mesh path's
        /// corners.
        /// </summary>
        internal override void EngineUpdate()
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped || !updatePosition) return;
            var to = Flat(dest - transform.position);
            float step = speed * Time.deltaTime;
            if (stoppingDistance > 0 && to.magnitude - stoppingDistance <= step)
            {
                // stops short by the stopping distance and keeps its path, its remaining distance about that much
                if (to.magnitude > stoppingDistance) transform.position += to.normalized * (to.magnitude - stoppingDistance);
                return;
            }
            if (to.magnitude <= step || to.magnitude < 1e-4f)
            {
                transform.position = new Vector3(dest.x, transform.position.y, dest.z);
                hasPath = false;
                return;
            }
            var dir = to.normalized;
            transform.position += dir * step;
            velocity = dir * speed;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(dir);
        }
    }
}
