// Stand-in for Unity (UnityEngine.EventSystems): written for this project; not Unity's code.
// Event data, raycast results, the handler interfaces and the EventSystem component.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of event data handed to handlers.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem;
    }

    /// <summary>The pointer's state for one press, as seen by UI handlers.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        /// <summary>The UI object under the pointer (the raycast hit itself).</summary>
        public GameObject pointerEnter { get; set; }
        /// <summary>The object that took PointerDown (or would take the click).</summary>
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        /// <summary>The canvas camera of the press.</summary>
        public Camera pressEventCamera { get; set; }
        /// <summary>Objects the pointer is inside (the hit and its ancestors).</summary>
        public List<GameObject> hovered = new List<GameObject>();
        public bool IsPointerMoving() => delta.x != 0f || delta.y != 0f;
    }

    /// <summary>One UI object under a screen point.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>Marks event handler interfaces.</summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>The scene's event system: PointerDispatch sends UI events only while one is active.</summary>
    public class EventSystem : MonoBehaviour
    {
        static EventSystem currentValue;

        /// <summary>Pixels the pointer must move from the press before a drag begins.</summary>
        public int pixelDragThreshold = 10;

        /// <summary>The active event system (the last one set, else the first active one found).</summary>
        public static EventSystem current
        {
            get
            {
                if (currentValue != null && currentValue.isActiveAndEnabled) return currentValue;
                foreach (GameObject g in Engine.AllObjects)
                    foreach (Component c in g.comps)
                        if (c is EventSystem es && es.isActiveAndEnabled) return es;
                return null;
            }
            set => currentValue = value;
        }
    }
}
