namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventAudio: the clip name and whether it is music.
    /// </summary>
    public class EventAudioConfig : MapEventConfig
    {
        public string audioName = string.Empty;
        public bool isLoop;
        public bool isMusic;
    }
}
