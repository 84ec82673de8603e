/*
 * Small geometry helpers: the centre of a rectangle, and extension methods that scale a rectangle
 * or a size by a factor.
 */
using System.Drawing;

namespace Mars.Common.Tools
{
    public static class DrawingUtils
    {
        public static PointF Center( RectangleF rect )
        {
            return new PointF( rect.Left + rect.Width / 2, rect.Top + rect.Height / 2 );
        }

        public static Rectangle Scale( this Rectangle rect, double factor )
        {
            // Each part is truncated toward zero, so X 7 at factor 0.5 gives 3.
            return new Rectangle( (int)( rect.X * factor ), (int)( rect.Y * factor ), (int)( rect.Width * factor ), (int)( rect.Height * factor ) );
        }

        public static Size Scale( this Size size, double factor )
        {
            return new Size( (int)( size.Width * factor ), (int)( size.Height * factor ) );
        }
    }
}
