/*
 * Moves the main camera toward a target point at a fixed speed along X, Y or both, one FixedUpdate
 * step at a time. Active gets the camera manager, passes the target X through the manager's
 * CalculateX, and works out per-axis velocities and a time budget. FixedUpdate then steps the
 * position through the manager until both axes arrive or the time runs out, and calls End. With
 * neither axis enabled the event ends at once without moving.
 */
using UnityEngine;

using BasicScript.Event;

using Game.Core;
using Game.Manager;
using Game.Const;

namespace Game.Component.Event
{
    public class EventClrCamera : MapEvent
    {
        public EventClrCameraConfig.ControlType clrType ;
        public bool isMoveX = true; 
        public bool isMoveY = false; 
        public float speed = 1f; 
        public Vector3 originalPos = Vector3.zero;
        /// <summary>
        /// World target; only x and y are used, and x goes through the manager's CalculateX when
        /// the event is activated.
        /// </summary>
        public Vector2 target = Vector2.zero;

         
        private float speedX;
        private float speedY;
        private Transform cameraTf;
        private CameraManager manager;
        private float newX;
        private float newY;
        /// <summary>
        /// Remaining time budget in seconds, set in Active to distance over speed and reduced each
        /// step.
        /// </summary>
        private float time;

        public override MapEventType eventType {
            get { return MapEventType.CLR_CAMERA; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventClrCameraConfig>();
            base.ParseConfigData(config);

            this.clrType = config.clrType;
            this.speed = config.speed;
            this.isMoveX = config.isMoveX;
            this.isMoveY = config.isMoveY;
            this.target = config.target.position;
        }

        private void FixedUpdate()
        {
            if (this.state == EventState.PLAYING)
            {
                // Ends when both axes have arrived or the budget is spent, whichever comes first.
                // An axis that has not snapped yet stays where the last step left it.
                if (this.speedX == 0f && this.speedY == 0f || this.time <= 0f)
                {
                    this.End();
                    return ;
                }

                this.newX = this.cameraTf.position.x;
                this.newY = this.cameraTf.position.y;

                // Each axis moves on its own and snaps to the target once it reaches or passes it,
                // then stops. For example, x 9.9 with speedX 2 and a 0.1 step gives 10.1, which is
                // past a target of 10, so x becomes 10 and speedX becomes 0.
                if (this.speedX != 0f)
                {
                    this.newX += this.speedX * Time.deltaTime;
                    if (this.speedX > 0 && this.newX >= this.target.x
                        || this.speedX < 0 && this.newX <= this.target.x)
                    {
                        this.newX = this.target.x;
                        this.speedX = 0f;
                    }
                }

                if (this.speedY != 0f)
                {
                    this.newY += this.speedY * Time.deltaTime;
                    if (this.speedY > 0 && this.newY >= this.target.y
                        || this.speedY < 0 && this.newY <= this.target.y)
                    {
                        this.newY = this.target.y;
                        this.speedY = 0f;
                    }
                }

                // The new position goes through the camera manager rather than straight onto the
                // transform.
                this.manager.SetPosition(this.newX, this.newY);
                this.time -= Time.deltaTime;
            }

        }

        public override void Active()
        {
            if(this.state == EventState.WAIT)
            {
                this.StopEventsWhenActive();

                this.manager = Singleton<CameraManager>.Instance;
                // With no axis enabled the event ends here and never enters PLAYING.
                if(!isMoveX && !isMoveY)
                {
                    this.End();
                    return ;
                }

                this.cameraTf = this.manager.camera.transform;
                this.target.x = this.manager.CalculateX(this.target.x);
                if (this.isMoveX && this.isMoveY)
                {
                    float x = Mathf.Abs(this.cameraTf.position.x - this.target.x);
                    float y = Mathf.Abs(this.cameraTf.position.y - this.target.y);
                    float dis = Mathf.Sqrt(x * x + y * y);

                    // Splits speed along the direction of travel. For example, dx 3, dy 4 and
                    // speed 5 give speedX 3 and speedY 4, reaching the target in 1 second. A camera
                    // already at the target gets no speed and ends on the next step.
                    this.speedX = dis > 0f ? this.speed * x / dis : 0f;
                    this.speedY = dis > 0f ? this.speed * y / dis : 0f;
                    if (this.cameraTf.position.x > this.target.x)
                    {
                        this.speedX = -this.speedX;
                    }
                    if (this.cameraTf.position.y > this.target.y)
                    {
                        this.speedY = -this.speedY;
                    }
                    // Time is the straight-line distance over speed. For example, distance 5 at
                    // speed 5 gives 1 second.
                    time = dis / this.speed;
                }
                else if (this.isMoveX)
                {
                    // Single-axis case: the full speed goes on that axis, signed toward the
                    // target. Time is that axis distance over speed, so 6 units at speed 2 gives 3
                    // seconds.
                    if (this.cameraTf.position.x > this.target.x)
                    {
                        this.speedX = -speed;
                    }
                    else
                    {
                        this.speedX = speed;
                    }
                    time = Mathf.Abs((this.cameraTf.position.x - this.target.x) / this.speedX);
                }
                else if (this.isMoveY)
                {
                    if (this.cameraTf.position.y > this.target.y)
                    {
                        this.speedY = -speed;
                    }
                    else
                    {
                        this.speedY = speed;
                    }
                    time = Mathf.Abs((this.cameraTf.position.y - this.target.y) / this.speedY);
                }

                // PLAYING is set only after the velocities and time are ready, so FixedUpdate
                // starts stepping with this activation's values.
                this.state = EventState.PLAYING; 
            }
        }
    }
}
