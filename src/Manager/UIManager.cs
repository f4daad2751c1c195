/*
 * Singleton that finds the scene's canvas, UI camera, layers and event system by name, and tracks
 * a list of registered views. It turns screen positions into canvas-local points and raycasts the
 * canvas graphics at a screen position to tell whether the pointer is over UI. Each raycast builds
 * a fresh result list and stores it in a field, so the latest hits can be read there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Game.Manager
{
	/// <summary>
	/// UI管理器
	/// </summary>
	public class UIManager : Game.Core.Singleton<UIManager>
	{
        /// <summary>
        /// 画布
        /// </summary>
		public Transform canvas;

        /// <summary>
        /// UI层
        /// </summary>
		public Transform uiLayer;

        /// <summary>
        /// 相机 
        /// </summary>
        public Camera uiCamera;

        public Transform blackMask;

		/// <summary>
		/// Only declared and never assigned in the constructor; ScreenToUIPoint uses uiCamera
		/// instead.
		/// </summary>
		public Camera camera;

        public EventSystem evtSystem;

		public GraphicRaycaster graphicRaycaster;

        /// <summary>
        /// 射线点击事件
        /// </summary>
        private PointerEventData eventData;

        private List<RaycastResult> resultList;

        private List<Game.Main.View.BaseView> views = new List<Game.Main.View.BaseView>();

		public UIManager()
		{
			if (this.canvas != null)
				return;

            // GameObject.Find and Transform.Find look up objects by exact name. If "Canvas",
            // "EventSystem" or the "UICamera" child is missing, the lookup returns null and the
            // chained call throws a NullReferenceException.
            this.canvas = GameObject.Find("Canvas").transform;
			this.canvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 5);
			this.uiCamera = this.canvas.Find("UICamera").GetComponent<Camera>();
			this.uiLayer = this.canvas.Find("UILayer");
            this.blackMask = this.canvas.Find("BlackMask");
			this.graphicRaycaster = this.canvas.GetComponent<GraphicRaycaster>();
			this.evtSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		}

        /// <summary>
        /// 添加到视图
        /// </summary>
        /// <param name="view"></param>
        public void AddView(Main.View.BaseView view)
        {
            if (view!=null)
            {
                // Removing and then adding again moves a view that is already listed to the end.
                // The list keeps each view once, in order of its latest AddView call.
                if (this.views.Contains(view))
                {
                    this.views.Remove(view);
                }

                this.views.Add(view);
            }
        }

        /// <summary>
        /// 移除视图
        /// </summary>
        /// <param name="view"></param>
        public void RemoveView(Main.View.BaseView view)
        {
            // Null views and views that are not in the list are ignored, so calling this twice
            // does no harm.
            if (view != null)
            {
                if (this.views.Contains(view))
                {
                    this.views.Remove(view);
                }
            }
        }

        /// <summary>
        /// 将屏幕坐标转换为UI坐标
        /// </summary>
        /// <param name="point"></param>
        public Vector2 ScreenToUIPoint(Vector3 point)
        {
            Vector2 vector = Vector2.one;

            // The canvas is treated as a RectTransform, and uiCamera does the projection. The out
            // parameter replaces the Vector2.one start value with the point in the canvas's local
            // space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas as RectTransform, point, this.uiCamera, out vector);

            return vector;
        }

        public bool IsPointerOverUI(Vector3 pos)
        {
            // This is true when at least one raycast-target graphic under the canvas's
            // GraphicRaycaster lies at pos.
            this.resultList = GetRaycastObjects(pos);
            return this.resultList.Count > 0;
        }

        /// <summary>
        /// 获取该点上的UI物体
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public List<RaycastResult> GetRaycastObjects(Vector3 pos)
        {
            // Only the positions are set on the new PointerEventData. Each call makes a new list,
            // so a list returned by an earlier call is never changed later.
            this.eventData = new PointerEventData(this.evtSystem);

            this.eventData.pressPosition = pos;

            this.eventData.position = pos;

            this.resultList = new List<RaycastResult>();

            this.graphicRaycaster.Raycast(this.eventData, this.resultList);

            return this.resultList;
        }
    }
}
