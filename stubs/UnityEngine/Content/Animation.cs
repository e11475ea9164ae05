// Stand-in for UnityEngine's Animation: Play marks it playing (no clips are sampled).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private bool m_Playing;

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public bool Play()
        {
            m_Playing = true;
            return true;
        }
    }
}
