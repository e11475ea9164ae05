// Stand-in for UnityEngine's ParticleSystem: Play marks it (and optionally the systems below it) playing; nothing is simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        /// <summary>
        /// This only sets flags and emits nothing; unlike Unity, no playback ever ends, so
        /// isPlaying stays true.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            m_Playing = true;
            if (withChildren)
            {
                PlayChildren(transform);
            }
        }

        private static void PlayChildren(Transform parent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                ParticleSystem system = child.GetComponent<ParticleSystem>();
                if (system != null)
                {
                    system.m_Playing = true;
                }
                PlayChildren(child);
            }
        }
    }
}
