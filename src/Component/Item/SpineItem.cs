/*
 * An item whose model is a Spine SkeletonAnimation; Init applies the configured skin and loops the
 * configured animation on track 0.
 */
using UnityEngine;
using Spine.Unity;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
    /// <summary>
    /// Spine动画物件
    /// </summary>
    public class SpineItem : BaseItem
    {
        /// <summary>
        /// 动画
        /// </summary>
        public SkeletonAnimation anim;

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            anim = model.GetComponent<SkeletonAnimation>();
            SetSkin(data.skin);
            PlayAnimation(data.anim, true);
        }

        public override void PlayAnimation(string animName)
        {
            // Without a loop flag, animations loop.
            PlayAnimation(animName, true);
        }

        public override void PlayAnimation(string animName, bool isLoop)
        {
            if (anim != null)
            {
                // Track 0 replaces whatever is playing now.
                anim.AnimationState.SetAnimation(0, animName, isLoop);
            }
        }

        public virtual void AddAnimation(int trackIndex, string animName)
        {
            if (anim != null)
            {
                // Queues a non-looping animation after the current one on the given track, with no
                // delay.
                anim.AnimationState.AddAnimation(trackIndex, animName, false, 0);
            }
        }

        public override void SetSkin(string skinName)
        {
            if (string.IsNullOrEmpty(skinName))
            {
                // A null or empty skin name falls back to "default".
                skinName = "default";
            }
            // Skips the change when the requested skin is the one already shown.
            if (anim == null || anim.skeleton.Skin != null && anim.skeleton.Skin.Name.Equals(skinName))
            {
                return;
            }
            anim.skeleton.SetSkin(skinName);
        }

        public override void SetColor(Color val)
        {
            anim.skeleton.SetColor(val);
        }

        public override string GetAnimationName()
        {
            if (anim != null)
            {
                // Returns an empty string when the model has no SkeletonAnimation.
                return anim.AnimationName;
            }
            return string.Empty;
        }
    }
}
