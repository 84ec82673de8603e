/*
 * Quarter-turn rotation steps numbered 0 to 3, with Max naming the last one; RotationDirection
 * gives the turn direction.
 */
namespace Mars.quariVia.Core.Processors
{
    public enum Rotation
    {
        None = 0,
        Rotate90 = 1,
        Rotate180 = 2,
        Rotate270 = 3,

        Max = Rotate270,
    }

    enum RotationDirection
    {
        None,
        Left,
        Right
    }
}
