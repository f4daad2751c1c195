/*
 * Drags its object with the mouse, keeping the offset taken at the press so the object does not
 * jump to the cursor; z becomes 0.
 */
using UnityEngine;

namespace Game.Component.Item
{
    public class DragObj : MonoBehaviour
    {
        /// <summary>
        /// 起点坐标差值
        /// </summary>
        public Vector2 difVal = Vector2.zero;

        public void OnMouseDown()
        {
            difVal = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnMouseDrag()
        {
            transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) + difVal;
        }
    }
}
