// Stand-in for Spine runtime (Spine): written for this project from the game's calls; not Spine's code.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>An animation: a name and its duration in seconds.</summary>
    public class Animation
    {
        public string Name;
        public float Duration;

        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    /// <summary>One animation played on a track.</summary>
    public class TrackEntry
    {
        public Animation Animation;
        public int TrackIndex;
        public bool Loop;
        /// <summary>Seconds (scaled) played so far.</summary>
        public float TrackTime;
        /// <summary>The entry queued after this one, or null.</summary>
        public TrackEntry Next;
        internal int completed;
    }

    /// <summary>Tracks of entries; SetAnimation replaces, AddAnimation queues, Complete fires at each end.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>Raised when an entry reaches the end of its animation (each loop when looping).</summary>
        public event TrackEntryDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly System.Func<string, float> durationOf;
        internal object owner;

        public AnimationState(System.Func<string, float> durationOf) { this.durationOf = durationOf; }

        TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return new TrackEntry { Animation = new Animation(animationName, durationOf(animationName)), TrackIndex = trackIndex, Loop = loop };
        }

        /// <summary>Plays the animation now on the track, dropping what was playing and queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Queues the animation to start when the last entry on the track ends (plays now if the track is empty).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            // delay is not modelled: the game passes 0, i.e. start when the previous entry ends.
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            TrackEntry last = tracks[trackIndex];
            if (last == null)
            {
                tracks[trackIndex] = entry;
                return entry;
            }
            while (last.Next != null) last = last.Next;
            last.Next = entry;
            return entry;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Advances every track by delta seconds (already scaled by timeScale).</summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                entry.TrackTime += delta;
                float d = entry.Animation.Duration;
                // A non-looping entry ends once and then holds; a looping one ends every d seconds.
                while (tracks[i] == entry && entry.TrackTime >= d * (entry.completed + 1) && (entry.Loop || entry.completed == 0))
                {
                    entry.completed++;
                    if (Complete != null) Complete(entry);
                    if (tracks[i] == entry && entry.Next != null)
                    {
                        entry.Next.TrackTime = entry.TrackTime - d * entry.completed;
                        tracks[i] = entry.Next;
                    }
                }
            }
        }
    }

    /// <summary>A skin by name.</summary>
    public class Skin
    {
        public string Name;

        public Skin(string name) { Name = name; }
    }

    /// <summary>The skeleton's current skin and tint.</summary>
    public class Skeleton
    {
        public Skin Skin;
        public float R = 1, G = 1, B = 1, A = 1;
        internal object owner;

        /// <summary>Switches to the named skin.</summary>
        public void SetSkin(string skinName) { Skin = new Skin(skinName); }
    }
}
