// Stand-in for the Unity engine's VideoPlayer: nothing is decoded; the length and size come from
// the file, and the time advances while it plays.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        string m_Url = string.Empty;
        public bool isLooping;
        public double time;
        public double length { get; private set; }
        public uint width { get; private set; }
        public uint height { get; private set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public string url
        {
            get { return m_Url; }
            set
            {
                m_Url = value;
                isPrepared = false;
                isPlaying = false;
                time = 0;
            }
        }

        public void Prepare()
        {
            var path = m_Url.StartsWith("file://") ? m_Url.Substring("file://".Length) : m_Url;
            // In Unity, Prepare works in the background and isPrepared turns true later. This stub
            // reads the file at once, so the player is prepared, or has failed, by the time
            // Prepare returns.
            isPrepared = MediaInfo.TryReadVideo(path, out int w, out int h, out double seconds);
            if (!isPrepared)
            {
                Debug.LogError("VideoPlayer cannot read " + m_Url);
                return;
            }
            width = (uint)w;
            height = (uint)h;
            length = seconds;
        }

        public void Play()
        {
            if (!isPrepared)
                Prepare();
            isPlaying = isPrepared;
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        void Update()
        {
            if (!isPlaying)
                return;
            time += Time.deltaTime;
            if (time >= length)
            {
                time = isLooping ? time - length : length;
                isPlaying = isLooping;
            }
        }
    }
}
