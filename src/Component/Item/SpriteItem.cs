/*
 * An item drawn by a SpriteRenderer whose frames come from a SpriteAssets atlas on the model; an
 * animation name is simply the name of one sprite in that atlas. The tint is stored in archiveData
 * so ResetColor can restore it.
 */
using BasicScript.Component;
using UnityEngine;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
    /// <summary>
    /// 普通的Sprite动画物件
    /// </summary>
    public class SpriteItem : BaseItem
    {
        /// <summary>
        /// 图片渲染组件
        /// </summary>
        public SpriteRenderer sprite;
        /// <summary>
        /// 动画图集
        /// </summary>
        public SpriteAssets atlas;

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            sprite = model.GetComponent<SpriteRenderer>();
            if (!string.IsNullOrEmpty(data.anim))
            {
                InitSpriteAssets();
                if (atlas == null)
                {
                    // This error is logged when an animation is configured but the model has no
                    // SpriteAssets.
                    Trace.LogError("物件 " + data.id + " 配置错误！");
                }
                else
                {
                    PlayAnimation(data.anim);
                }
            }
        }
        
        protected void InitSpriteAssets()
        {
            atlas = model.GetComponent<SpriteAssets>();
        }

        public override void PlayAnimation(string animName)
        {
            sprite.sprite = GetSprite(animName);
        }

        public Sprite GetSprite(string name)
        {
            // A linear search by exact name; it returns null when nothing matches, which leaves
            // the renderer empty.
            for (int i = 0; i < atlas.data.sprites.Count; i++)
            {
                Sprite sprite = atlas.data.sprites[i];
                if (sprite.name.Equals(name))
                {
                    return sprite;
                }
            }
            return null;
        }

        public override Color32 GetColor()
        {
            if (sprite != null)
            {
                return sprite.color;
            }

            return base.GetColor();
        }

        public override void SetColor(Color32 val)
        {
            if (sprite != null)
            {
                sprite.color = val;
                // Only RGB is saved to the archive; alpha is not kept.
                archiveData.colorR = val.r;
                archiveData.colorG = val.g;
                archiveData.colorB = val.b;
            }
        }

        public override void ResetColor()
        {
            // Reapplies the saved tint with full alpha, skipping it when the tint is plain white.
            if (archiveData.colorR != 255 || archiveData.colorG != 255 || archiveData.colorB != 255)
            {
                SetColor(new Color32(archiveData.colorR, archiveData.colorG, archiveData.colorB, 255));
            }
        }

        public void SetAlpha(float val)
        {
            if (sprite != null)
            {
                // Keeps the current RGB and changes only alpha.
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, val);
            }
        }
    }
}
