/*
 * Animal item driven by Spine animations. It plays move while held, turns toward the drag
 * direction, goes back to idle on release, and eats when fed. With a positive fat limit, meals are
 * counted; reaching the limit locks further animation changes. After that, the next finished idle
 * plays the explode effect and fires "game.change_item" with fatId. With a negative limit, a
 * countdown runs instead; eating extends it, and the same explode and change happen when it drops
 * below zero.
 */
using UnityEngine;

using Spine;

using Game.Component.Event;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;
using Game.Manager;

namespace Game.Component.Item
{
    public class AnimalItem : SpineItem
    {
        /// <summary>
        /// Starting countdown in seconds for negative limits. Each meal adds 10 seconds, and the
        /// total is capped at 90.
        /// </summary>
        private float FAT_TIME = 60f;
        public int eatNum;
        private float fatTime;

        /// <summary>
        /// Last pointer position seen during a drag, used to judge horizontal direction.
        /// </summary>
        private Vector2 lastPosition = Vector2.zero;

        public override void Init (ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            // Layer 17 is assigned to the EatArea child here.
            model.Find("EatArea").gameObject.layer = LayerConst.EAT_AREA;

            // The countdown is set only for negative limits; other items never read fatTime.
            if(data.fatNum < 0)
            {
                fatTime = FAT_TIME;
            }
        }

        public override void MouseDown(Vector2 mousePos)
        {
            // Speed is reset before the lock check, so a locked item still gets normal speed.
            SetAnimSpeed(1f);
            if(!CanChangeAnim())
            {
                return ;
            }
            PlayAnimation("move", true);
            lastPosition = mousePos;
            base.MouseDown(mousePos);
        }

        public override void MouseDrag(Vector2 mousePos)
        {
            if(!CanChangeAnim())
            {
                return ;
            }
            // A move under 0.12 units either way keeps the current facing. For example, going from
            // x 1.0 to 0.8 gives 0.2, which turns the item to -1.
            float dis = lastPosition.x - mousePos.x;
            if(dis > 0.12f)
            {
                TurnTo(-1);
            }
            else if(dis < -0.12f)
            {
                TurnTo(1);
            }
            lastPosition = mousePos;

            base.MouseDrag(mousePos);
        }

        public override void TurnTo(int dir)
        {
            // Acts only on a real change of direction. Each child item then has its own facing
            // flipped.
            if(archiveData.scaleX != dir)
            {
                archiveData.scaleX = dir;
                this.SetScale(new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z));
                for(int i = 0; i < childItems.Count; i++)
                {
                    childItems[i].TurnTo(-childItems[i].archiveData.scaleX);
                }
            }
        }

        public override bool MouseUp()
        {
            SetAnimSpeed(1f);
            if(!CanChangeAnim())
            {
                return false;
            }
            PlayAnimation("idle", false);

            return base.MouseUp();
        }

        public override void StateLateUpdate()
        {
            base.StateLateUpdate();
            // The countdown pauses while the item is dragged or locked.
            if(this.isDrag || !CanChangeAnim())
            {
                return;
            }

            if(data.fatNum < 0)
            {
                // Left alone, a fresh item explodes after 60 seconds; two meals push that to 80.
                fatTime -= Time.deltaTime;
                if(fatTime < 0)
                {
                    PlayExplodeEfc();
                    GlobalEventSystem.Fire(new BaseEvent("game.change_item", new object[]{itemIndex, data.fatId}));
                    eatNum = 0;
                }
            }
        }

        private void PlayExplodeEfc()
        {
            // The sound and effect play only when CameraManager.InCamera accepts the position with
            // argument 3. The effect is chosen by item type, with efc_explode_1 for any other
            // type.
            if(Singleton<CameraManager>.Instance.InCamera(this.transform.position, 3f))
            {
                Singleton<AudioManager>.Instance.PlaySound("sound_explode", 0);
                if(data.type == ItemTypeConst.MIDDLE_ANIM)
                {
                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_2", this.transform.position, 1f);
                }
                else if(data.type == ItemTypeConst.BIG_ANIM)
                {
                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_3", this.transform.position, 1f);
                }
                else
                {
                    Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", this.transform.position, 1f);
                }
            }   
        }

        public void SetAnimSpeed(float val)
        {
            this.anim.timeScale = val;
        }

        public override bool Eat()
        {
            if(!CanChangeAnim())
            {
                return false;
            }

            this.PlayAnimation("eat", false);
            // After eat, two more entries are queued on track 0, eat and then idle.
            // OnAnimStateComplete waits for that idle to complete.
            AddAnimation(0, "eat"); 
            AddAnimation(0, "idle");
            Singleton<AudioManager>.Instance.PlaySound("sound_eat", 0);
            if(data.fatNum > 0)
            {
                eatNum ++;
                if(eatNum >= data.fatNum)
                {
                    // Removing the handler first means it is never attached twice.
                    this.anim.state.Complete -= OnAnimStateComplete;
                    this.anim.state.Complete += new Spine.AnimationState.TrackEntryDelegate(OnAnimStateComplete);
                }
            }
            else if(data.fatNum < 0)
            {
                fatTime += 10;
                // Capped: for example, 85 + 10 becomes 90.
                if(fatTime > FAT_TIME + 30)
                {
                    fatTime = FAT_TIME + 30;
                }
            }                    

            return true;
        }

        protected  void OnAnimStateComplete (TrackEntry trackEntry)
        {
            // Reacts to the first completed idle after the limit and unsubscribes, so the swap
            // happens only once.
            if(trackEntry.Animation.Name.Equals("idle"))
            {
                this.anim.state.Complete -= OnAnimStateComplete;

                if(this.data.fatId > 0)
                {
                    PlayExplodeEfc();

                    GlobalEventSystem.Fire(new BaseEvent("game.change_item", new object[]{itemIndex, data.fatId}));  
                }
            }
        }


        private bool CanChangeAnim()
        {
            // Only positive limits lock, and only once eatNum reaches them; zero or negative
            // limits never lock.
            if(data.fatNum > 0 && eatNum >= data.fatNum)
            {
                return false;
            }
            return true;
        }

        public void Blink()
        {
            // A blink is skipped while dragged or locked; otherwise it plays once and then returns
            // to idle.
            if(isDrag || !CanChangeAnim())
            {
                return;
            }
            
            this.PlayAnimation("blink", false); 
            this.AddAnimation(0, "idle");
        }
    }
}
