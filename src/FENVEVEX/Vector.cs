/*
 * Names the three axes, with x = 0, y = 1 and z = 2.
 */
namespace FENVEVEX
{
    public enum Vector
    {
        x,
        y,
        z,
    }
}
