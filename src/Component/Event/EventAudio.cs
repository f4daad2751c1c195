/*
 * Plays one named clip through the audio manager when activated, either as music or as a sound,
 * and ends in the same call. Its settings are copied in Awake from the config component on the
 * same object, so that component has to be present there.
 */
using UnityEngine;

using BasicScript.Event;

using Game.Core;
using Game.Manager;
using Game.Const;

namespace Game.Component.Event
{
    public class EventAudio : MapEvent
    {
        public string audioName = string.Empty;
        public bool isLoop = false; 
        public bool isMusic = false;

        public override MapEventType eventType {
            get { return MapEventType.AUDIO; }
        }
        protected override void Awake()
        {
            base.Awake();

            var config = GetComponent<EventAudioConfig>();
            ParseConfigData(config);
            this.audioName = config.audioName;
            this.isLoop = config.isLoop;
            this.isMusic = config.isMusic;
        }

        public override void Active()
        {
            // Only a waiting event responds. It goes to PLAYING and End puts it back to WAIT in
            // the same call, so every later activation plays the clip again.
            if(state == EventState.WAIT)
            {
                StopEventsWhenActive();
                this.state = EventState.PLAYING;

                if(isMusic)
                {
                    Singleton<AudioManager>.Instance.PlayMusic(this.audioName);
                }
                else
                {
                    Singleton<AudioManager>.Instance.PlaySound(this.audioName, 0);
                }
                this.End();
            }
        }
    }
}
