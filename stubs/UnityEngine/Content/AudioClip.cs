// Stand-in for UnityEngine's AudioClip: a named clip without samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            return clip;
        }
    }
}
