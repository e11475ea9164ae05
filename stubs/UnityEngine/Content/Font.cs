// Stand-in for UnityEngine's Font: a named font asset without glyphs.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
