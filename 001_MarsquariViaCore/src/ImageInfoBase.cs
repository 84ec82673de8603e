using System.Drawing;

namespace Mars.quariVia.Core
{
    /// <summary>What a camera tells of a frame besides its pixels.</summary>
    public class ImageInfoBase
    {
        public Size FrameSize { get; set; }
    }
}
