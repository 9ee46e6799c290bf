// Stand-in for the Unity engine's UI: UnityEvent, the EventSystem with pointer delivery fed by the host, and the
// UI components the scripts use (Image, Text, Button, Slider). Nothing is drawn. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { foreach (var c in calls.ToArray()) c(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

        void OnEnable() { current = this; }

        /// <summary>True while that pointer is pressed on a UI object.</summary>
        public bool IsPointerOverGameObject() => pressed.Count > 0;
        /// <summary>
        /// Unity answers whether the pointer is over any UI object, hovering included, and the
        /// overload without an id asks about the mouse. Here both are true only while a Press is
        /// held without its Release, the first for any pointer id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => pressed.ContainsKey(pointerId);

        // ---- the host's members ----
        /// <summary>The topmost active UI object drawn where target is: an active child drawn over it takes the pointer.</summary>
        public static GameObject HitAt(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return null;
            GameObject hit = target;
            void Walk(Transform t)
            {
                foreach (var c in t.children)
                {
                    if (!c.gameObject.activeSelf) continue;
                    var g = c.gameObject.GetComponent<UnityEngine.UI.Graphic>();
                    if (g != null && g.enabled && g.raycastTarget) hit = c.gameObject;
                    Walk(c);
                }
            }
            Walk(target.transform);
            return hit;
        }

        static void Execute<T>(GameObject hit, PointerEventData data, Action<T, PointerEventData> call)
        {
            for (var t = hit?.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h, data); }
                    catch (Exception e) { Debug.LogException(e); }   // logged, as the engine's event system does
                }
                return;
            }
        }

        /// <summary>A finger goes down on the UI object (or what is drawn over it).</summary>
        public GameObject Press(GameObject target, int pointerId = 0)
        {
            var hit = HitAt(target);
            if (hit == null) return null;
            pressed[pointerId] = hit;
            var data = new PointerEventData { pointerId = pointerId, pointerPress = hit, pointerEnter = hit };
            Execute<IPointerEnterHandler>(hit, data, (h, d) => h.OnPointerEnter(d));
            Execute<IPointerDownHandler>(hit, data, (h, d) => h.OnPointerDown(d));
            return hit;
        }

        /// <summary>The finger lifts; a release on the pressed object clicks it.</summary>
        public void Release(int pointerId = 0, bool click = true)
        {
            if (!pressed.TryGetValue(pointerId, out var hit)) return;
            pressed.Remove(pointerId);
            var data = new PointerEventData { pointerId = pointerId, pointerPress = hit, pointerEnter = hit };
            Execute<IPointerUpHandler>(hit, data, (h, d) => h.OnPointerUp(d));
            if (click && hit.activeInHierarchy) Execute<IPointerClickHandler>(hit, data, (h, d) => h.OnPointerClick(d));
            Execute<IPointerExitHandler>(hit, data, (h, d) => h.OnPointerExit(d));
        }

        /// <summary>A tap: press and release on the same object.</summary>
        public GameObject Tap(GameObject target, int pointerId = 0)
        {
            var hit = Press(target, pointerId);
            Release(pointerId);
            return hit;
        }
    }
}

namespace UnityEngine.UI
{
    public class Canvas : Behaviour { }
    public class CanvasScaler : Behaviour { }
    public class GraphicRaycaster : Behaviour { }
    public class CanvasGroup : Behaviour { public float alpha { get; set; } = 1; public bool interactable { get; set; } = true; }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public Type type { get; set; }
    }
    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Unity's getter returns only targetGraphic as Image, giving null when that is unset, but
        /// this stub falls back to an Image on the same object.
        /// </summary>
        public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
        public Graphic targetGraphic { get; set; }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Unity also checks that the button is active and that no CanvasGroup above it blocks
        /// interaction, and it reacts only to the left button. This stub checks the interactable
        /// flag alone.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (interactable) onClick.Invoke(); }
        internal override void EngineCloned() { onClick = new ButtonClickedEvent(); }
    }

    public class Slider : Selectable
    {
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        /// <summary>
        /// Unity's Slider invokes onValueChanged when setting value changes it, but this setter
        /// only clamps and stores, so no listener is called.
        /// </summary>
        public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
        public Events.UnityEvent<float> onValueChanged { get; } = new Events.UnityEvent<float>();
    }
}
