// Stand-in for Unity's AudioSource: prints what plays; isPlaying lasts the clip's length in game time.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        private bool playing;
        private float clipEnd;
        private float oneShotEnd;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public bool isPlaying => (playing && (m_Loop || Time.time < clipEnd)) || Time.time < oneShotEnd;

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            playing = true;
            clipEnd = Time.time + m_Clip.length;
            Engine.Print("[sound] play " + m_Clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            oneShotEnd = System.Math.Max(oneShotEnd, Time.time + clip.length);
            Engine.Print("[sound] play " + clip.name);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        private void OnDisable() => Stop();
    }
}
