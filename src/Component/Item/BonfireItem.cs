/*
 * Manages a campfire's flame effect: a pooled fire effect is placed under the "FireEfc" child, and
 * its Light range follows a stored brightness. Hiding the flame leaves a short-lived smoke puff.
 * Items of type BONFIRE_2 are lit on Init and, in every late update, call Burn with the frame time
 * on each non-null child item. Showing and hiding both announce the change through the
 * "game.fire_item" event with the item's transform.
 */
using BasicScript.Component;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;
using Game.Manager;
using UnityEngine;

namespace Game.Component.Item
{
    /// <summary>
    /// 篝火
    /// </summary>
    public class BonfireItem : SpriteItem
    {
        /// <summary>
        /// 火焰节点
        /// </summary>
        private Transform efcTrans;
        /// <summary>
        /// 火焰对象
        /// </summary>
        private Transform efc;
        /// <summary>
        /// 火焰光照
        /// </summary>
        private Light fireLight;
        /// <summary>
        /// 光照亮度
        /// </summary>
        private float lightness;

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            efcTrans = model.Find("FireEfc");
            if (data.type == ItemTypeConst.BONFIRE_2)
            {
                //点燃火焰
                ShowFireEfc();
            }
        }

        public override void StateLateUpdate()
        {
            // Children are burned before base.StateLateUpdate runs, and only for BONFIRE_2, each
            // getting that frame's time.
            if (data.type == ItemTypeConst.BONFIRE_2 && childItems != null)
            {
                //将关联的可黑化物件点燃
                for (int i = 0; i < childItems.Count; i++)
                {
                    if (childItems[i] != null)
                    {
                        childItems[i].Burn(Time.deltaTime);
                    }
                }
            }

            base.StateLateUpdate();
        }

        /// <summary>
        /// 设置亮度
        /// </summary>
        /// <param name="val"></param>
        public void SetLightness(float val)
        {
            // The value is stored even when no light exists yet, so ShowFireEfc can apply it once
            // the light is found.
            lightness = val;
            if (fireLight != null)
            {
                // Range is 10 × val, so 0.5 gives 5; values at or below 0.01 switch the light
                // object off.
                if (val > 0.01)
                {
                    fireLight.range = 10f * val;
                    fireLight.gameObject.SetActive(true);
                }
                else
                {
                    fireLight.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 隐藏火焰
        /// </summary>
        public void HideFireEfc()
        {
            // The event fires even if no flame was ever created.
            GlobalEventSystem.Fire(new BaseEvent("game.fire_item", new object[]{false, transform}));

            if (efc != null)
            {
                AudioManager.Instance.PlaySound("sound_fire_out");
                // The flame is only deactivated, not returned to the pool, so ShowFireEfc can
                // reactivate it.
                efc.gameObject.SetActive(false);
                Transform itemEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_smoke_1");
                itemEfc.SetParent(efcTrans);
                itemEfc.localPosition = Vector3.zero;
                itemEfc.localScale = Vector3.one;
                // The smoke is handed back to the pool with a 2f delay.
                GamePoolManager.Instance.Despawn(itemEfc, 2f);
            }
        }

        /// <summary>
        /// 显示火焰
        /// </summary>
        public void ShowFireEfc()
        {
            GlobalEventSystem.Fire(new BaseEvent("game.fire_item", new object[]{true, transform}));

            if (efc == null)
            {
                // The first show spawns the flame and caches its Light; later shows only
                // reactivate it.
                efc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_fire_2");
                efc.SetParent(efcTrans);
                efc.localPosition = Vector3.zero;
                efc.localScale = Vector3.one;
                Transform light = efc.Find("Light");
                if (light != null)
                {
                    fireLight = light.GetComponent<Light>();
                }
                SetLightness(lightness);
            }
            else
            {
                efc.gameObject.SetActive(true);
            }
        }
    }
}
