// Stand-in for the engine's audio clips, sources and listener: written from the game's calls. No sound is
// made; a source counts as playing from Play until its clip's length has gone by (or forever when it
// loops a clip with a length), Stop or Pause.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Zero unless a test or loader gives the clip a length.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Start;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public bool bypassEffects { get; set; }

        static float Now { get { return Time.realtimeSinceStartup; } }

        // Checked lazily: a clip stops counting as playing once its length (at this pitch) has gone by.
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                float len = clip.length / (pitch != 0f ? Mathf.Abs(pitch) : 1f);
                if (loop && len > 0f) return true;
                if (Now > m_Start + len) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play() { PlayDelayed(0f); }

        // The engine's delay here is in samples at 44.1 kHz.
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            m_Playing = true;
            m_Start = Now + delay;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
