// Stand-in for UnityEngine's AudioSource: keeps clip, volume and playing state and logs what would play (no audio output).
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        private bool m_Playing;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }


        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null)
            {
                return;
            }
            m_Playing = true;
            Debug.Log("AudioSource " + gameObject.name + " plays " + m_Clip.name + " at volume " + m_Volume);
        }

        public void Stop()
        {
            if (m_Playing)
            {
                Debug.Log("AudioSource " + gameObject.name + " stops " + (m_Clip == null ? "" : m_Clip.name));
            }
            m_Playing = false;
        }

        /// <summary>
        /// This only writes a log line, unlike Unity, which creates a temporary game object whose
        /// AudioSource plays the clip and is destroyed afterwards.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null)
            {
                return;
            }
            Debug.Log("PlayClipAtPoint " + clip.name + " at " + position + " volume " + volume);
        }
    }
}
