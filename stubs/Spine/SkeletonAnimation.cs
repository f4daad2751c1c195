// Stand-in for Spine's Unity runtime (Spine.Unity): written for this project from the game's calls; not Spine's code.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Prefab data: one animation's name and duration in seconds.</summary>
    [System.Serializable]
    public class AnimationInfo
    {
        public string name;
        public float duration = 1f;
    }

    /// <summary>A Spine skeleton component: animation state advanced in Update by Time.deltaTime * timeScale.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>Prefab data: durations of the skeleton's animations; names not listed last 1 s.</summary>
        public List<AnimationInfo> animations = new List<AnimationInfo>();
        /// <summary>Skin the skeleton starts with.</summary>
        public string initialSkinName = "default";
        /// <summary>Whether the starting animation (AnimationName set in the prefab) loops.</summary>
        public bool loop;
        /// <summary>Speed factor of the animation state.</summary>
        public float timeScale = 1f;

        string startingAnimation;
        Spine.AnimationState animState;
        Skeleton skel;

        /// <summary>The animation state, made on first use (then the starting animation plays on track 0).</summary>
        public Spine.AnimationState AnimationState
        {
            get
            {
                if (animState == null || !object.ReferenceEquals(animState.owner, this))
                {
                    animState = new Spine.AnimationState(DurationOf);
                    animState.owner = this;
                    if (!string.IsNullOrEmpty(startingAnimation)) animState.SetAnimation(0, startingAnimation, loop);
                }
                return animState;
            }
        }

        /// <summary>Same as AnimationState.</summary>
        public Spine.AnimationState state { get { return AnimationState; } }

        /// <summary>The skeleton (skin and colour).</summary>
        public Skeleton skeleton
        {
            get
            {
                if (skel == null || !object.ReferenceEquals(skel.owner, this))
                {
                    skel = new Skeleton();
                    skel.owner = this;
                    skel.SetSkin(initialSkinName);
                }
                return skel;
            }
        }

        /// <summary>Name of the animation on track 0; setting it (e.g. from a prefab) plays it with <see cref="loop"/>.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry != null ? entry.Animation.Name : null;
            }
            set
            {
                startingAnimation = value;
                if (animState != null && object.ReferenceEquals(animState.owner, this) && AnimationName != value) animState.SetAnimation(0, value, loop);
            }
        }

        float DurationOf(string animationName)
        {
            if (animations != null)
            {
                foreach (AnimationInfo info in animations)
                {
                    if (info != null && info.name == animationName && info.duration > 0) return info.duration;
                }
            }
            return 1f;
        }

        private void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>Unity helpers on the skeleton.</summary>
    public static class SkeletonExtensions
    {
        /// <summary>Tints the skeleton.</summary>
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }
}
