/*
 * Spawns a swarm of 5 to 8 randomly scaled clones of the model under the model's parent. It drifts
 * the whole item at a velocity that is re-rolled from time to time, and each clone wanders inside
 * a small box of its own. Start sets the item's lifetime and first velocity and starts a looping
 * bee sound on its own player at zero volume; StateUpdate turns that volume fully on or off by
 * camera visibility. StateLateUpdate counts the lifetime down and moves the clones and the item
 * each frame. When time runs out it asks for removal through the "game.remove_item" event and
 * releases the sound player.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Manager;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
    /// <summary>
    /// 小蜜蜂
    /// </summary>
    public class BeeItem : SpriteItem
    {
        /// <summary>
        /// 剩余存在时间
        /// </summary>
        public float lifeTime;

        /// <summary>
        /// X轴飞行速度
        /// </summary>
        public float speedX;

        /// <summary>
        /// Y轴飞行速度
        /// </summary>
        public float speedY;

        /// <summary>
        /// 飞行时间
        /// </summary>
        public float flyTime;

        /// <summary>
        /// Y轴偏移
        /// </summary>
        private float difY = 2;
        /// <summary>
        /// 要创建的小蜜蜂
        /// </summary>
        private List<BeeModelData> models = new List<BeeModelData>();
        /// <summary>
        /// 新位置
        /// </summary>
        private Vector2 newPos;
        /// <summary>
        /// 是否删除
        /// </summary>
        private bool isDestroy;

        /// <summary>
        /// 声音播放对象
        /// </summary>
        private AudioPlayer soundPlayer;

        private void Start()
        {
            // Integer overload of Random.Range, so the lifetime is a whole number of seconds from
            // 10 to 14.
            lifeTime = Random.Range(10, 15);
            RandomFly();

            // A player of its own holds the looping bee sound; it starts silent and StateUpdate
            // raises it to 1 only while the item is in camera.
            soundPlayer = AudioManager.Instance.CreateAudioPlayer();
            soundPlayer.source.volume = 0;
            AudioManager.Instance.PlayAudio("sound_bee", true, soundPlayer);

            int num = Random.Range(5, 9);
            //随机创建小蜜蜂
            for (int i = 0; i < num; i++)
            {
                float scale = Random.Range(0.6f, 1f);
                BeeModelData data = new BeeModelData();
                // Clones are siblings of the model, so they follow the model's parent, and they
                // are kept in models for the per-frame wander.
                data.model = Instantiate(model.gameObject).transform;
                data.model.SetParent(model.parent);
                data.model.localScale = new Vector3(scale, scale, 1f);
                // Starts within ±1 of the centre, shifted up by difY, the offset the wander bounds
                // below are measured around.
                data.model.localPosition = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f) + difY, 0f);
                models.Add(data);
            }
        }

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
        }

        public override void StateUpdate()
        {
            base.StateUpdate();
            // Volume is all or nothing: 1 while InCamera accepts the item's position with the 2f
            // argument, otherwise 0.
            if (CameraManager.Instance.InCamera(transform.position, 2f))
            {
                soundPlayer.source.volume = 1;
            }
            else
            {
                soundPlayer.source.volume = 0;
            }
        }

        public override void StateLateUpdate()
        {
            base.StateLateUpdate();
            // Once removal has been requested nothing else runs, so the remove event is fired only
            // once.
            if (isDestroy)
            {
                return;
            }

            // Removal happens on the frame after the timer reaches zero; the sound player is
            // handed back to AudioManager and cleared.
            if (lifeTime <= 0)
            {
                isDestroy = true;
                GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
                AudioManager.Instance.RemoveAudio(soundPlayer);
                soundPlayer = null;
                return;
            }
            else
            {
                lifeTime -= Time.deltaTime;
            }

            //飞行
            BeeModelData beeData;
            for (int i = 0; i < models.Count; i++)
            {
                beeData = models[i];
                // When a clone's timer expires it only picks a new heading that frame, without
                // moving; on other frames it moves along its current heading.
                if (beeData.flyTime <= 0)
                {
                    beeData.flyTime = Random.Range(2f, 3f);
                    // A clone at x ≥ 0.6 turns left, one at x ≤ -0.6 turns right, and any other
                    // clone picks a random side; y is checked the same way against difY ± 0.4.
                    if (beeData.model.localPosition.x >= 0.6f)
                    {
                        beeData.dirX = -1;
                    }
                    else if (beeData.model.localPosition.x <= -0.6f)
                    {
                        beeData.dirX = 1;
                    }
                    else
                    {
                        beeData.dirX = Random.Range(0, 2) == 1 ? -1 : 1;
                    }
                    if (beeData.model.localPosition.y >= 0.4f + difY)
                    {
                        beeData.dirY = -1;
                    }
                    else if (beeData.model.localPosition.y <= -0.4f + difY)
                    {
                        beeData.dirY = 1;
                    }
                    else
                    {
                        beeData.dirY = Random.Range(0, 2) == 1 ? -1 : 1;
                    }
                    // The direction signs become speeds, with x magnitude 0 to 1 and y magnitude 0
                    // to 0.8, further multiplied by 0.8 when moving. For example, dirX -1 scaled
                    // by 0.5 moves the clone 0.4 units left per second for 2 to 3 s.
                    beeData.dirX *= Random.Range(0f, 1f);
                    beeData.dirY *= Random.Range(0f, 0.8f);
                }
                else
                {
                    beeData.flyTime -= Time.deltaTime;
                    beeData.model.localPosition += new Vector3(beeData.dirX * Time.deltaTime * 0.8f, beeData.dirY * Time.deltaTime * 0.8f, 0f);
                }
            }

            // The item itself moves by speedX and speedY per second through SetPosition until
            // flyTime runs out, then RandomFly picks a new velocity.
            if (flyTime > 0)
            {
                flyTime -= Time.deltaTime;
                newPos = new Vector2(transform.position.x + speedX * Time.deltaTime, transform.position.y + speedY * Time.deltaTime);
                SetPosition(newPos.x, newPos.y, 0f, false);
            }
            else
            {
                RandomFly();
            }
        }

        private void RandomFly()
        {
            if (Random.Range(0, 2) == -1)
            {
                speedX = 0;
                speedY = 0;
            }
            else
            {
                // Each axis speed gets a magnitude from 0 to 1 and an independent random sign.
                speedX = Random.Range(0f, 1f);
                speedY = Random.Range(0f, 1f);
                if (Random.Range(0, 2) == 0)
                {
                    speedX = -speedX;
                }
                if (Random.Range(0, 2) == 0)
                {
                    speedY = -speedY;
                }
            }
            flyTime = Random.Range(1, 2);
        }
    }

    internal class BeeModelData
    {
        public Transform model;
        public float flyTime;
        public float dirX;
        public float dirY;
    }
}
