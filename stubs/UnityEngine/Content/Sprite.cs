// Stand-in for UnityEngine's Sprite: a named blank sprite asset (no art).
namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
