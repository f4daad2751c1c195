using UnityEngine;
using Game.Core;
using Game.Main.Event;

namespace Game.Manager
{
    /// <summary>
    /// The main camera on the map. The scene spans world x 0 to the border (SceneLayer/Border), so
    /// the camera centre is kept between wSize (left limit) and border - wSize. Every move fires
    /// "game.camera_pos_change" on this object with the centre's place in that range, a boxed
    /// float from 0 (left limit) to 1 (border).
    /// </summary>
    public class CameraManager : Singleton<CameraManager>
    {
        private Camera cam;
        private float startY;
        private float border;

        public CameraManager()
        {
            startY = camera.transform.position.y;
        }

        /// <summary>
        /// The main camera (Camera.main, found again if it was destroyed).
        /// </summary>
        public Camera camera
        {
            get
            {
                if (cam == null) cam = Camera.main;
                return cam;
            }
        }

        public Transform cameraTrans
        {
            get { return camera.transform; }
        }

        /// <summary>
        /// Screen width / height.
        /// </summary>
        public float whScale
        {
            get { return camera.aspect; }
        }

        /// <summary>
        /// Half the visible width in world units.
        /// </summary>
        public float wSize
        {
            get { return camera.orthographicSize * whScale; }
        }

        /// <summary>
        /// World units per screen pixel.
        /// </summary>
        public float perWSize
        {
            get { return 2f * wSize / Screen.width; }
        }

        /// <summary>
        /// Sets the right limit of the map: the world x of SceneLayer/Border.
        /// </summary>
        public void SetBorder(float border)
        {
            this.border = border;
        }

        /// <summary>
        /// Back to the left limit at the starting height.
        /// </summary>
        public void ResetPosition()
        {
            SetPosition(wSize, startY);
        }

        public void SetPositionX(float x)
        {
            SetPosition(x, cameraTrans.position.y);
        }

        /// <summary>
        /// Moves the camera, x limited by CalculateX, and fires the position event.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            Transform t = cameraTrans;
            t.position = new Vector3(CalculateX(x), y, t.position.z);
            float min = wSize;
            float range = border - wSize - min;
            float percent = range > 0 ? Mathf.Clamp01((t.position.x - min) / range) : 0f;
            Fire(new BaseEvent(GameEvent.CAMERA_POS_CHANGED, percent));
        }

        public Vector3 GetCameraPosition()
        {
            return cameraTrans.position;
        }

        /// <summary>
        /// Limits a camera x to [wSize, border - wSize]; a map narrower than the view gives wSize.
        /// </summary>
        public float CalculateX(float x)
        {
            float min = wSize;
            float max = border - wSize;
            if (x > max) x = max;
            if (x < min) x = min;
            return x;
        }

        /// <summary>
        /// Whether pos lies in the view rectangle grown by margin on every side.
        /// </summary>
        public bool InCamera(Vector3 pos, float margin)
        {
            Vector3 c = cameraTrans.position;
            return Mathf.Abs(pos.x - c.x) <= wSize + margin && Mathf.Abs(pos.y - c.y) <= camera.orthographicSize + margin;
        }
    }
}
