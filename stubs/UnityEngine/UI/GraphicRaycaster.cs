// Stand-in for Unity (UnityEngine.UI.GraphicRaycaster): written for this project; not Unity's code.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Finds the UI graphics under a screen point on its canvas (this object and its descendants).
    /// The canvas is screen-space-camera: the point goes to the world through the canvas camera.
    /// </summary>
    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>The canvas camera: the first active Camera on the canvas or below it (null: screen space).</summary>
        public Camera eventCamera => GetComponentInChildren<Camera>();

        /// <summary>Adds the active, enabled raycast-target graphics whose rect holds the point, topmost (drawn last) first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cam = eventCamera;
            Vector2 sp = eventData.position;
            Vector3 world = cam == null ? new Vector3(sp.x, sp.y, 0f) : cam.ScreenToWorldPoint(new Vector3(sp.x, sp.y, 0f));
            Graphic[] drawn = GetComponentsInChildren<Graphic>();
            for (int i = drawn.Length - 1; i >= 0; i--)
            {
                Graphic g = drawn[i];
                if (!g.enabled || !g.raycastTarget || !(g.transform is RectTransform rt)) continue;
                Vector3 local = rt.InverseTransformPoint(world);
                if (System.Math.Abs(local.x) > rt.sizeDelta.x / 2f || System.Math.Abs(local.y) > rt.sizeDelta.y / 2f) continue;
                resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
