/*
 * Cracks a rock over three clicks and removes it on the fourth. The crack renderer is looked up on
 * the first click, and its original scale and position are cached. Each stage shows the
 * "mountain_crack_" image for that count at an offset scaled by the crack's x scale. The fourth
 * click starts a 1 s fade of rock and crack, after which the "game.remove_item" event is fired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;
using Game.Manager;

namespace Game.Component.Item
{
    /// <summary>
    /// 大山石头
    /// </summary>
    public class MountainRockItem : SpriteItem
    {
        /// <summary>
        /// 点击次数
        /// </summary>
        private int state;
        /// <summary>
        /// 裂痕
        /// </summary>
        private SpriteRenderer crack;
        /// <summary>
        /// 是否消失
        /// </summary>
        private bool isDisappear;

        /// <summary>
        /// 裂痕原始位置，通过裂痕缩放位置会改变
        /// </summary>
        private float originalX;
        /// <summary>
        /// 裂痕原始位置，通过裂痕缩放位置会改变
        /// </summary>
        private float originalY;
        /// <summary>
        /// 裂痕缩放
        /// </summary>
        private float crackScale;

        /// <summary>
        /// 时间计数
        /// </summary>
        private float time;

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            InitSpriteAssets();
        }

        public override void MouseDown(Vector2 mousePos)
        {
            state++;
            if (state < 4)
            {
                // The lookup is cached once so later offsets use the crack's original values.
                if (crack == null)
                {
                    crack = model.Find("Crack").GetComponent<SpriteRenderer>();
                    crackScale = crack.transform.localScale.x;
                    originalX = crack.transform.localPosition.x;
                    originalY = crack.transform.localPosition.y;
                }
                if (crack != null)
                {
                    crack.sprite = GetSprite("mountain_crack_" + state);
                    crack.transform.localPosition = GetCrackPosition(state);
                }

                // Clicks 1 and 2 play the first break sound, and click 3 plays the second.
                if (state < 3)
                {
                    AudioManager.Instance.PlaySound("sound_rock_break_1");
                }
                else
                {
                    AudioManager.Instance.PlaySound("sound_rock_break_2");
                }
            }
            else if (!isDisappear)
            {
                // isDisappear stops further clicks from starting a second fade.
                isDisappear = true;
                StartCoroutine(Disappear());
                AudioManager.Instance.PlaySound("sound_rock_break_3");
            }
        }

        private Vector3 GetCrackPosition(int state)
        {
            if (state == 1)
            {
                // Offsets are scaled by the crack's x scale, so scale 2 at stage 1 gives the
                // original position plus (0.436, 0.48); stage 3 sits at the original position.
                return new Vector3(originalX + 0.218f * crackScale, originalY + 0.24f * crackScale, -0.0001f);
            }
            else if (state == 2)
            {
                return new Vector3(originalX + 0.105f * crackScale, originalY + 0.189f * crackScale, -0.0001f);
            }
            else
            {
                return new Vector3(originalX, originalY, -0.0001f);
            }
        }

        /// <summary>
        /// 消失
        /// </summary>
        private IEnumerator Disappear()
        {
            while (isDisappear && time < 1)
            {
                time += Time.deltaTime;
                if (sprite != null)
                {
                    sprite.color = new Color(1f, 1f, 1f, 1 - time);
                }
                if (crack != null)
                {
                    crack.color = new Color(1f, 1f, 1f, 1 - time);
                }
                yield return new WaitForEndOfFrame();
                // The check comes after the yield, so the fully transparent frame is drawn before
                // removal; the loop then ends because time ≥ 1.
                if (time >= 1)
                {
                    GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
                }
            }
        }
    }
}
