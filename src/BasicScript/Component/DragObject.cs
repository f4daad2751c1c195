using UnityEngine;
using UnityEngine.EventSystems;

namespace BasicScript.Component
{
    /// <summary>
    /// Makes a UI piece follow the pointer while dragged. The pointer is turned into a world point
    /// through the canvas camera, and the offset from where the piece was grabbed is kept.
    /// </summary>
    public class DragObject : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        private Vector3 offset;

        public void OnBeginDrag(PointerEventData eventData)
        {
            Vector3 pos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out pos))
            {
                offset = transform.position - pos;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 pos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out pos))
            {
                transform.position = pos + offset;
            }
        }
    }
}
