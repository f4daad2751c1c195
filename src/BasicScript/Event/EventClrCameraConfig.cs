using UnityEngine;

namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventClrCamera: moves the camera toward target at speed on the chosen axes.
    /// </summary>
    public class EventClrCameraConfig : MapEventConfig
    {
        /// <summary>
        /// How the camera is controlled.
        /// </summary>
        public enum ControlType
        {
            MOVE,
        }

        public ControlType clrType;
        public float speed = 1f;
        public bool isMoveX = true;
        public bool isMoveY;
        public Transform target;
    }
}
