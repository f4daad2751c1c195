// Stand-in for Unity (UnityEngine.EventSystems input module and OnMouse* messages): written for this project;
// not Unity's code. Engine.Step calls PointerDispatch.Step once a frame, after FixedUpdate and before Update.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Turns the Input pointer into UI events (as a touch input module does) through the active
    /// GraphicRaycasters, and, when no UI object is under the press, into OnMouseDown / OnMouseDrag /
    /// OnMouseUp for the BoxCollider2D under the pointer through Camera.main.
    /// </summary>
    internal static class PointerDispatch
    {
        enum Ev { Enter, Exit, Down, Up, Click, BeginDrag, Drag, EndDrag }

        static PointerEventData data;
        static bool pressed;
        static GameObject mouseTarget;

        /// <summary>One frame of pointer events.</summary>
        internal static void Step()
        {
            // Only mouse button 0 and its single touch drive events; there is no scroll,
            // selection, submit or keyboard navigation, which Unity's input modules also send.
            bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
            Vector2 pos = Input.mousePosition;
            if (down) Press(pos);
            else if (pressed && held) Move(pos);
            if (pressed && (up || !held)) Release(pos);
        }

        static void Press(Vector2 pos)
        {
            pressed = true;
            mouseTarget = null;
            data = null;
            EventSystem es = EventSystem.current;
            GameObject hit = null;
            if (es != null)
            {
                data = new PointerEventData(es) { position = pos, pressPosition = pos, eligibleForClick = true };
                RaycastResult r = UIRaycast(pos, out Camera cam);
                hit = r.gameObject;
                data.pressEventCamera = cam;
                EnterExit(hit);
                GameObject press = ExecuteHierarchy(hit, Ev.Down);
                if (press == null) press = Handler(hit, Ev.Click);
                data.pointerPress = press;
                // No InitializePotentialDrag is sent to the drag handler on press, unlike Unity's
                // input modules, which send it there.
                data.pointerDrag = Handler(hit, Ev.Drag);
            }
            // OnMouseDown is skipped whenever a UI object is under the press, while Unity's
            // OnMouse messages are sent whether or not UI covers the collider.
            if (hit != null) return;
            Camera main = Camera.main;
            if (main == null) return;
            RaycastHit2D[] hits = Physics2D.RaycastAll(main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), Vector2.zero);
            if (hits.Length == 0) return;
            mouseTarget = hits[0].collider.gameObject;
            Engine.Send(mouseTarget, "OnMouseDown", null);
        }

        static void Move(Vector2 pos)
        {
            if (data != null)
            {
                data.delta = pos - data.position;
                data.position = pos;
                RaycastResult r = UIRaycast(pos, out Camera cam);
                EnterExit(r.gameObject);
                Drag();
            }
            if (mouseTarget != null) Engine.Send(mouseTarget, "OnMouseDrag", null);
        }

        /// <summary>Begins the drag past the threshold; while dragging, each move sends Drag (and ends a press held elsewhere).</summary>
        static void Drag()
        {
            if (!data.IsPointerMoving() || data.pointerDrag == null) return;
            if (!data.dragging)
            {
                Vector2 d = data.position - data.pressPosition;
                float th = data.eventSystem != null ? data.eventSystem.pixelDragThreshold : 10;
                if (d.x * d.x + d.y * d.y < th * th) return;
                Execute(data.pointerDrag, Ev.BeginDrag);
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                Execute(data.pointerPress, Ev.Up);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            Execute(data.pointerDrag, Ev.Drag);
        }

        static void Release(Vector2 pos)
        {
            pressed = false;
            if (data != null)
            {
                data.delta = pos - data.position;
                data.position = pos;
                RaycastResult r = UIRaycast(pos, out Camera cam);
                Execute(data.pointerPress, Ev.Up);
                GameObject clickHandler = Handler(r.gameObject, Ev.Click);
                if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                    Execute(data.pointerPress, Ev.Click);
                // No Drop event goes to the object under the pointer on release, unlike Unity's
                // input modules, which send Drop there before EndDrag.
                if (data.pointerDrag != null && data.dragging) Execute(data.pointerDrag, Ev.EndDrag);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.dragging = false;
                data.pointerDrag = null;
                EnterExit(null);
                data = null;
            }
            if (mouseTarget != null) Engine.Send(mouseTarget, "OnMouseUp", null);
            mouseTarget = null;
        }

        /// <summary>Topmost hit of the active raycasters (empty result when none), and its canvas camera.</summary>
        static RaycastResult UIRaycast(Vector2 pos, out Camera cam)
        {
            cam = null;
            var results = new List<RaycastResult>();
            var ev = new PointerEventData(data?.eventSystem) { position = pos };
            bool first = true;
            foreach (GameObject g in new List<GameObject>(Engine.AllObjects))
                foreach (Component c in g.comps)
                    if (c is GraphicRaycaster gr && gr.isActiveAndEnabled)
                    {
                        int before = results.Count;
                        gr.Raycast(ev, results);
                        if (first || (before == 0 && results.Count > 0)) cam = gr.eventCamera;
                        first = false;
                    }
            // The result is the first hit found by walking raycasters in object order, not the hit
            // Unity's EventSystem would pick after sorting all raycasters' results by sort order
            // and depth.
            return results.Count > 0 ? results[0] : default;
        }

        /// <summary>Sends Exit to the objects the pointer left and Enter to those it entered, up to their common ancestor.</summary>
        static void EnterExit(GameObject target)
        {
            if (target == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray()) Execute(h, Ev.Exit);
                data.hovered.Clear();
                if (target == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == target) return;
            Transform common = null;
            if (data.pointerEnter != null)
                for (Transform t = target.transform; t != null && common == null; t = t.parent)
                    if (data.pointerEnter.transform.IsChildOf(t)) common = t;
            if (data.pointerEnter != null)
                for (Transform t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    Execute(t.gameObject, Ev.Exit);
                    data.hovered.Remove(t.gameObject);
                }
            data.pointerEnter = target;
            for (Transform t = target.transform; t != null && t != common; t = t.parent)
            {
                Execute(t.gameObject, Ev.Enter);
                data.hovered.Add(t.gameObject);
            }
        }

        /// <summary>Sends the event to the nearest object from go upwards that handles it; returns that object.</summary>
        static GameObject ExecuteHierarchy(GameObject go, Ev ev)
        {
            GameObject h = Handler(go, ev);
            if (h != null) Execute(h, ev);
            return h;
        }

        /// <summary>The nearest object from go upwards with an active, enabled handler of the event.</summary>
        static GameObject Handler(GameObject go, Ev ev)
        {
            if (go == null) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.comps)
                    if (Handles(c, ev)) return t.gameObject;
            return null;
        }

        static bool Handles(Component c, Ev ev)
        {
            if (c.destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) return false;
            switch (ev)
            {
                case Ev.Enter: return c is IPointerEnterHandler;
                case Ev.Exit: return c is IPointerExitHandler;
                case Ev.Down: return c is IPointerDownHandler;
                case Ev.Up: return c is IPointerUpHandler;
                case Ev.Click: return c is IPointerClickHandler;
                case Ev.BeginDrag: return c is IBeginDragHandler;
                case Ev.Drag: return c is IDragHandler;
                default: return c is IEndDragHandler;
            }
        }

        /// <summary>Calls the event on every handler component of go, in component order; an exception is logged.</summary>
        static void Execute(GameObject go, Ev ev)
        {
            if (go == null) return;
            foreach (Component c in go.comps.ToArray())
            {
                if (!Handles(c, ev)) continue;
                try
                {
                    switch (ev)
                    {
                        case Ev.Enter: ((IPointerEnterHandler)c).OnPointerEnter(data); break;
                        case Ev.Exit: ((IPointerExitHandler)c).OnPointerExit(data); break;
                        case Ev.Down: ((IPointerDownHandler)c).OnPointerDown(data); break;
                        case Ev.Up: ((IPointerUpHandler)c).OnPointerUp(data); break;
                        case Ev.Click: ((IPointerClickHandler)c).OnPointerClick(data); break;
                        case Ev.BeginDrag: ((IBeginDragHandler)c).OnBeginDrag(data); break;
                        case Ev.Drag: ((IDragHandler)c).OnDrag(data); break;
                        default: ((IEndDragHandler)c).OnEndDrag(data); break;
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
