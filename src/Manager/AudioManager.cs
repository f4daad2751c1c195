using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Core.Loader;
using Game.Const;
using Game.Main.Event;

namespace Game.Manager
{
    /// <summary>
    /// Audio: one music channel, one-shot sounds, dedicated players and the scene's music zones.
    /// A clip comes from the bundle PathConst.AUDIO + name, which holds one AudioClip asset named
    /// like the clip. It is loaded asynchronously through ResourceLoader, kept once loaded, and
    /// played when it arrives. All AudioSources sit on the GameObject "AudioManager".
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        private GameObject root;
        private AudioSource musicSource;
        /// <summary>
        /// The music asked for last; a clip that arrives late plays only if it is still this one.
        /// </summary>
        private string musicName;
        private List<AudioSource> soundSources = new List<AudioSource>();
        private List<AudioPlayer> players = new List<AudioPlayer>();
        /// <summary>
        /// Clip each player waits for; StopAudio and RemoveAudio cancel the wait.
        /// </summary>
        private Dictionary<AudioPlayer, string> playerClips = new Dictionary<AudioPlayer, string>();
        private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private Dictionary<string, List<Action<AudioClip>>> waiting = new Dictionary<string, List<Action<AudioClip>>>();
        /// <summary>
        /// Children of the map's SceneLayer/Audio, sorted by world x (see SetSceneMusic).
        /// </summary>
        private List<Transform> zones = new List<Transform>();
        private int curZone = -1;
        private int curVariant = -1;

        public AudioManager()
        {
            GetRoot();
        }

        /// <summary>
        /// The owning GameObject with the music source; made again if it was destroyed.
        /// </summary>
        private GameObject GetRoot()
        {
            if (root == null)
            {
                root = new GameObject("AudioManager");
                musicSource = root.AddComponent<AudioSource>();
                musicSource.loop = true;
                soundSources.Clear();
            }
            return root;
        }

        /// <summary>
        /// Plays looping music on the music channel, replacing the current track. The same name
        /// again does nothing.
        /// </summary>
        public void PlayMusic(string name)
        {
            if (name == musicName) return;
            musicName = name;
            LoadClip(name, clip =>
            {
                if (musicName != name) return;
                GetRoot();
                musicSource.clip = clip;
                musicSource.loop = true;
                musicSource.Play();
            });
        }

        /// <summary>
        /// Fire-and-forget sound on the first idle sound source. Every caller passing the second
        /// argument passes 0; it does not change anything.
        /// </summary>
        public void PlaySound(string name, int mode = 0)
        {
            LoadClip(name, clip =>
            {
                AudioSource source = null;
                GetRoot();
                for (int i = 0; i < soundSources.Count; i++)
                {
                    if (soundSources[i] != null && !soundSources[i].isPlaying)
                    {
                        source = soundSources[i];
                        break;
                    }
                }
                if (source == null)
                {
                    source = root.AddComponent<AudioSource>();
                    soundSources.Add(source);
                }
                source.clip = clip;
                source.loop = false;
                source.Play();
            });
        }

        /// <summary>
        /// A dedicated player; its source exists at once and is not playing.
        /// </summary>
        public AudioPlayer CreateAudioPlayer()
        {
            AudioPlayer player = new AudioPlayer(GetRoot().AddComponent<AudioSource>());
            players.Add(player);
            return player;
        }

        /// <summary>
        /// Plays a clip on the player once it is loaded. The player's volume is left as it is.
        /// </summary>
        public void PlayAudio(string name, bool loop, AudioPlayer player)
        {
            if (player == null || player.source == null) return;
            playerClips[player] = name;
            LoadClip(name, clip =>
            {
                string wanted;
                if (player.source == null || !playerClips.TryGetValue(player, out wanted) || wanted != name) return;
                playerClips.Remove(player);
                player.source.clip = clip;
                player.source.loop = loop;
                player.source.Play();
            });
        }

        /// <summary>
        /// Stops the player (and a clip still loading for it); the player stays usable.
        /// </summary>
        public void StopAudio(AudioPlayer player)
        {
            if (player == null) return;
            playerClips.Remove(player);
            if (player.source != null) player.source.Stop();
        }

        /// <summary>
        /// Stops the player and destroys its source; source is null afterwards.
        /// </summary>
        public void RemoveAudio(AudioPlayer player)
        {
            if (player == null) return;
            StopAudio(player);
            players.Remove(player);
            if (player.source != null) UnityEngine.Object.Destroy(player.source);
            player.source = null;
        }

        /// <summary>
        /// Stops music and sounds, frees every player and forgets the scene music zones.
        /// </summary>
        public void Clear()
        {
            musicName = null;
            if (musicSource != null) musicSource.Stop();
            for (int i = 0; i < soundSources.Count; i++)
            {
                if (soundSources[i] != null) soundSources[i].Stop();
            }
            List<AudioPlayer> list = new List<AudioPlayer>(players);
            for (int i = 0; i < list.Count; i++)
            {
                RemoveAudio(list[i]);
            }
            playerClips.Clear();
            SetSceneMusic(null);
        }

        /// <summary>
        /// Reads the music zones from the map's SceneLayer/Audio. Each child is a zone that starts
        /// at its world x and runs to the next zone's x (the leftmost zone also covers everything
        /// left of it). A zone's children name its clips by variant: child 0 is the day music
        /// (variant 0), child 1 the night music (variant 1); a zone with one child uses it for both.
        /// Null clears the zones.
        /// </summary>
        public void SetSceneMusic(Transform audio)
        {
            zones.Clear();
            curZone = -1;
            curVariant = -1;
            if (audio == null) return;
            for (int i = 0; i < audio.childCount; i++)
            {
                zones.Add(audio.GetChild(i));
            }
            zones.Sort((a, b) => a.position.x.CompareTo(b.position.x));
        }

        /// <summary>
        /// Picks the zone under the camera x and the variant's clip, and plays it as music only
        /// when the zone or the variant changed. Without zones it does nothing.
        /// </summary>
        public void UpdateSceneMusic(float x, int variant)
        {
            if (zones.Count == 0) return;
            int zone = 0;
            for (int i = 1; i < zones.Count; i++)
            {
                if (zones[i].position.x <= x) zone = i;
            }
            if (zone == curZone && variant == curVariant) return;
            curZone = zone;
            curVariant = variant;
            Transform t = zones[zone];
            if (t.childCount == 0) return;
            PlayMusic(t.GetChild(Mathf.Clamp(variant, 0, t.childCount - 1)).name);
        }

        /// <summary>
        /// Hands the clip to onLoaded: at once when it was loaded before, else when its bundle has
        /// loaded. Requests for a clip already loading wait for the same load.
        /// </summary>
        private void LoadClip(string name, Action<AudioClip> onLoaded)
        {
            AudioClip clip;
            if (clips.TryGetValue(name, out clip))
            {
                onLoaded(clip);
                return;
            }
            List<Action<AudioClip>> list;
            if (waiting.TryGetValue(name, out list))
            {
                list.Add(onLoaded);
                return;
            }
            waiting.Add(name, new List<Action<AudioClip>> { onLoaded });
            ResourceLoader loader = new ResourceLoader(PathConst.AUDIO + name, name);
            loader.parameters = name;
            loader.Bind(LoadEvent.LOAD_COMPLETE, OnClipLoaded);
            loader.Bind(LoadEvent.LOAD_ERROR, OnClipError);
            loader.Load();
        }

        private void OnClipLoaded(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;
            string name = (string)loader.parameters;
            AudioClip clip = loader.resource as AudioClip;
            loader.Destroy();
            List<Action<AudioClip>> list;
            if (!waiting.TryGetValue(name, out list)) return;
            waiting.Remove(name);
            if (clip == null)
            {
                Trace.LogWarning("audio clip missing: " + name);
                return;
            }
            clips[name] = clip;
            for (int i = 0; i < list.Count; i++)
            {
                list[i](clip);
            }
        }

        /// <summary>
        /// A missing bundle drops the waiting requests; the loader destroys itself afterwards.
        /// </summary>
        private void OnClipError(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;
            waiting.Remove((string)loader.parameters);
        }
    }
}
