/*
 * Moves a scene item to a target point at constant speed, optionally through a list of path nodes.
 * Active takes the next node as the target, works out the per-axis speed and enters PLAYING.
 * FixedUpdate steps the item each physics tick and snaps each axis on arrival. When both axes have
 * stopped, it takes the next node or ends. The target transform is reused as a moving waypoint,
 * and the last node is replaced by the configured final position.
 */
using UnityEngine;
using System.Collections.Generic;

using BasicScript.Event;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;

namespace Game.Component.Event
{
    public class EventMove : MapEvent
    {
        public int itemIndex;
        public Transform item;
        public Transform target ;
        public float speed = 1f;
        public bool useFindPath = true;

        /// <summary>
        /// Final destination, captured from the target transform in Awake before CalNextPoint
        /// starts writing waypoints into that transform.
        /// </summary>
        private Vector2 targetPos = Vector2.zero;
        private List<Node> path;

        private float speedX;
        private float speedY;

        private float newX;
        private float newY;
       

        public override MapEventType eventType {
            get { return MapEventType.MOVE; }
        }

        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventMoveConfig>();
            ParseConfigData(config);
            this.itemIndex = config.itemIndex;
            this.target = config.target;
            this.targetPos = config.target.position;
            this.useFindPath = config.useFindPath;
        }

        private void FixedUpdate()
        {
            if(this.state == EventState.PLAYING)
            {
                // Reached when a segment is finished (both speeds zero) or the item is missing.
                // With path finding on and nodes left, the next segment starts; otherwise the move
                // ends.
                if(this.item == null || speedX == 0 && this.speedY == 0)
                {
                    if(this.item != null && this.useFindPath && this.path.Count > 0)
                    {
                        CalNextPoint();
                        CalculateSpeed();
                    }
                    else
                    {
                        this.End();
                    }
                    return;
                }

                this.newX = this.item.position.x;
                this.newY = this.item.position.y;

                // Each axis snaps to the target once reached or passed. For example, x 4.9 plus 2
                // × 0.1 gives 5.1, past a target of 5, so x becomes 5 and speedX becomes 0.
                if(this.speedX != 0)
                {
                    this.newX += this.speedX * Time.deltaTime;
                    if(this.speedX > 0 && this.newX >= this.target.position.x
                        || this.speedX < 0 && this.newX <= this.target.position.x)
                    {
                        this.newX = this.target.position.x;  
                        this.speedX = 0;
                    }
                }

                if(this.speedY != 0)
                {
                    this.newY += this.speedY * Time.deltaTime;
                    if(this.speedY > 0 && this.newY >= this.target.position.y
                        || this.speedY < 0 && this.newY <= this.target.position.y)
                    {
                        this.newY = this.target.position.y;  
                        this.speedY = 0;
                    }
                }

                // Z is written from the new Y, so an item placed lower gets a smaller z.
                item.position = new Vector3(this.newX, this.newY, this.newY);
            }
        }

        public override void Active()
        {

            if(this.state == EventState.WAIT)
            {     
                this.StopEventsWhenActive();

                if(this.item != null)
                {  
                    if(useFindPath)
                    {
                        // The path needs at least two nodes: the first is dropped and the next
                        // becomes the target. With one node or none the move ends at once.
                        if(this.path != null && this.path.Count > 1)
                        {
                            this.path.RemoveAt(0);
                            CalNextPoint();
                        }
                        else
                        {
                            this.End();
                            return;
                        }   
                    }  

                    // Without path finding the target stays as configured, so the item heads
                    // straight for it.
                    CalculateSpeed();
                    this.state = EventState.PLAYING;   
                }
                else
                {
                    this.End();
                }
            }
        }


        /// <summary>
        /// Takes the front node as the next target and removes it. When one node is left, the
        /// stored final position is used instead, so the item stops exactly on the configured
        /// target. With nodes A and B left, the first call targets A and the next targets
        /// targetPos.
        /// </summary>
        private void CalNextPoint()
        {
            if(this.path.Count == 1)
            {
                this.target.position = this.targetPos;
            }
            else
            {
                this.target.position = new Vector2(this.path[0].posX, this.path[0].posY);
            }
            this.path.RemoveAt(0);                 
        }

        /// <summary>
        /// Splits speed along the straight line to the target, then flips each sign toward it. For
        /// example, dx 6, dy 8 and speed 10 give speedX 6 and speedY 8.
        /// </summary>
        private void CalculateSpeed()
        {
            float x = Mathf.Abs(this.item.position.x - this.target.position.x);
            float y = Mathf.Abs(this.item.position.y - this.target.position.y);
            // An item already at the target gets no speed, so the segment is done on the next step.
            float dis = Mathf.Sqrt(x * x + y * y);

            this.speedX = dis > 0f ? this.speed * x / dis : 0f;
            this.speedY = dis > 0f ? this.speed * y / dis : 0f;
            if(this.item.position.x > this.target.position.x)
            {
                speedX = -speedX;
            }
            if(this.item.position.y > this.target.position.y)
            {
                speedY = -speedY;
            }

        }
    }
}
