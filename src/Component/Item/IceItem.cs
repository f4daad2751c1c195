/*
 * Breaks a block of ice in stages on clicks. The first click picks one of two crack sets, and
 * clicks one to three show that set's image at a fixed offset. A later click, if this ice has not
 * yet produced an item, plays an explosion and creates one of data.changeIds in its place. With no
 * click for 3 s the image fades over 2 s and the stages reset to 0.
 */
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;
using Game.Manager;

namespace Game.Component.Item
{
    /// <summary>
    /// 冰块物件
    /// </summary>
    public class IceItem : SpriteItem
    {
        /// <summary>
        /// 破损状态，冰块破损分为3个阶段，所以总共有4种状态
        /// 0：正常，1：碎块生成的第一阶段，2：碎块生成的第二阶段，3：碎块生成的最后阶段，4：破碎完成
        /// </summary>
        private int state;
        /// <summary>
        /// 当前状态停留时间
        /// </summary>
        private float curStateTime;

        /// <summary>
        /// 冰块类型，冰块分为一级破坏和二阶破坏
        /// 1：一级破坏的冰块，2：二阶破坏的冰块
        /// </summary>
        private int iceType;

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            // Loads the atlas even when no animation is configured, since GetSprite needs it for
            // the crack images.
            InitSpriteAssets();
        }

        public override void MouseDown(Vector2 mousePos)
        {
            // Each click advances one stage and restarts the idle timer.
            state++;
            if (state < 4)
            {
                if (state == 1)
                {
                    // Integer overload, so the type is 1 or 2.
                    iceType = Random.Range(1, 3);
                }
                curStateTime = 0;
                if (sprite != null)
                {
                    // For example, type 2 at stage 3 shows "ice2_3" at (-0.051, -0.24).
                    sprite.sprite = GetSprite("ice" + iceType + "_" + state);
                    sprite.transform.localPosition = GetIcePosition(iceType, state);
                    sprite.color = new Color(1f, 1f, 1f, 1f);
                }
                AudioManager.Instance.PlaySound("sound_ice_break");
            }
            else
            {
                curStateTime = 0;
                if (sprite != null)
                {
                    sprite.color = new Color(1f, 1f, 1f, 1f);
                }
                // An item is created only while createIndexs is empty; its index is recorded so
                // later full breaks only play the break sound.
                if (createIndexs.Count == 0)
                {
                    AudioManager.Instance.PlaySound("sound_explode");
                    EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_4", transform.position);
                    BaseItem item = Game.Main.View.Scene.Scene.Instance.CreateItem(data.changeIds[Random.Range(0, data.changeIds.Length)], transform.position, -1);
                    item.ShowBlinkEfc();
                    createIndexs.Add(item.itemIndex);
                }
                else
                {
                    AudioManager.Instance.PlaySound("sound_ice_break");
                }
            }
        }

        private Vector3 GetIcePosition(int type, int state)
        {
            if (type == 1)
            {
                if (state == 1)
                {
                    return new Vector3(0.024f, -0.065f, 0);
                }
                else if (state == 2)
                {
                    return new Vector3(0.113f, -0.141f, 0);
                }
                else
                {
                    return new Vector3(0.372f, -0.256f, 0);
                }
            }
            else
            {
                if (state == 1)
                {
                    return new Vector3(0f, -0.015f, 0);
                }
                else if (state == 2)
                {
                    return new Vector3(0.075f, 0.002f, 0);
                }
                else
                {
                    return new Vector3(-0.051f, -0.24f, 0);
                }
            }
        }

        public override void StateLateUpdate()
        {
            base.StateLateUpdate();
            if (state > 0)
            {
                curStateTime += Time.deltaTime;
                // Between 3 and 5 s idle, alpha = (5 - t) / 2, so 4 s gives 0.5; past 5 s the
                // stage returns to 0.
                if (curStateTime > 3)
                {
                    if (curStateTime > 5)
                    {
                        ResetState();
                    }
                    else if (sprite != null)
                    {
                        //渐隐
                        sprite.color = new Color(1f, 1f, 1f, (5 - curStateTime) / 2);
                    }
                }
            }
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        private void ResetState()
        {
            if (sprite != null)
            {
                // Clears the image and restores full opacity, so the next click starts again at
                // stage 1 with a new type.
                sprite.sprite = null;
                sprite.color = new Color(1f, 1f, 1f, 1f);
            }
            state = 0;
        }
    }
}
