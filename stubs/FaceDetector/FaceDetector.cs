// Stand-in for the face detector of the image processing module: real face detection would
// outgrow its callers, so this one reports a face where a passport photo has it, in the middle of
// the upper part of the picture.
using System.Drawing;

namespace ImageProcessorModule
{
    public static class FaceDetector
    {
        /// <summary>The face's bounds, as fractions of the image's width and height.</summary>
        public static RectangleF Detect( Image image )
        {
            return new RectangleF( 0.35f, 0.2f, 0.3f, 0.4f );
        }
    }
}
