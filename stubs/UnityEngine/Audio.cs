// Stand-in for the Unity engine: audio clips and sources. No sound is played; a source reports
// isPlaying from Play until Stop/Pause, or until a non-looping clip with a known length has run out.

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Linear = 1
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name = null, float length = 0f)
        {
            this.name = name;
            this.length = length;
        }

        // Seconds; 0 means unknown: the clip then plays until stopped.
        internal float length;
    }

    public class AudioSource : Behaviour
    {
        internal AudioSource() { }

        bool _playing;
        float _start;

        // How many times Play/PlayDelayed started the source.
        internal int PlayCount;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; }
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && clip != null && clip.length > 0f && Time.time >= _start + clip.length)
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        // A source without a clip plays nothing, as in Unity.
        public void PlayDelayed(float d)
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _start = Time.time + d;
            PlayCount++;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Pause()
        {
            _playing = false;
        }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            _playing = false;
        }
    }
}
