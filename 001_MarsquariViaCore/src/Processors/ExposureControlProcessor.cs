/*
 * Marks blown-out areas of the preview: it copies the locked pixel buffer into managed memory,
 * paints every pixel whose three colour channels all reach the limit pure red, and copies the
 * buffer back before unlocking. It runs only in Preview mode and starts disabled, so it acts only
 * after something turns it on.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.Core.Processors
{
    /// <summary>Paints the over-exposed pixels of the preview (every channel at Limit or above) red.</summary>
    public class ExposureControlProcessor<TImageInfo> : ProcessorBase<TImageInfo>
    {
        /// <summary>
        /// The test is inclusive, so a channel value of 250 already counts as over-exposed.
        /// </summary>
        public const byte Limit = 250;

        public ExposureControlProcessor() : base( ProcessorMode.Preview )
        {
            // The base constructor enables every processor, so this one has to switch itself off
            // afterwards.
            IsEnabled = false;
        }

        public override void Process( ProcessorContext<TImageInfo> context )
        {
            Bitmap preview = context.Preview;
            var rect = new Rectangle( Point.Empty, preview.Size );
            // Locking in 32bppArgb gives four bytes per pixel whatever the bitmap's own format, so
            // the loop below can step by 4.
            BitmapData data = preview.LockBits( rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb );
            try
            {
                // Stride can be larger than Width * 4 because rows may be padded, so the buffer is
                // sized by Stride and the whole locked area is copied.
                var pixels = new byte[data.Stride * data.Height];
                Marshal.Copy( data.Scan0, pixels, 0, pixels.Length );
                for ( int y = 0; y < data.Height; y++ )
                {
                    // Each row starts at y * Stride and stops after Width * 4 bytes, so the
                    // padding at a row's end is never read or painted.
                    for ( int i = y * data.Stride, end = i + data.Width * 4; i < end; i += 4 )
                    {
                        // In this format the bytes are blue, green, red and then alpha, so all
                        // three colour channels must reach the limit.
                        if ( pixels[i] >= Limit && pixels[i + 1] >= Limit && pixels[i + 2] >= Limit )
                        {
                            pixels[i] = 0;
                            pixels[i + 1] = 0;
                            // Blue 0, green 0 and red 255 gives pure red; the alpha byte at i + 3
                            // is left as it was.
                            pixels[i + 2] = 255;
                        }
                    }
                }
                Marshal.Copy( pixels, 0, data.Scan0, pixels.Length );
            }
            finally
            {
                // UnlockBits runs in finally so the bitmap is never left locked, even if the copy
                // or the loop throws.
                preview.UnlockBits( data );
            }
        }
    }
}
