/*
 * Lays out eight copies of one photo on a page at fixed sizes in millimetres, cropping each copy
 * to its slot's aspect ratio.
 */
using System.Drawing;
using System.Drawing.Printing;

using Mars.Common.Tools;

namespace Mars.Printing
{
    class PrintStrategy
    {
        public void Draw(PrintPageEventArgs page, Image image)
        {
            // Top row: two 50×50 slots at x 0 and 50, then two 25×33 slots at x 100 and 125. The
            // second row starts at y 50 with four 35×45 slots at x 0, 35, 70 and 105.
            var photoSize = new Size(50, 50);
            var idSize = new Size(35, 45);
            var microSize = new Size(25, 33);
            var targetRect = new Rectangle(Point.Empty, photoSize);
            DrawImage(page, image, targetRect);
            targetRect.Offset(photoSize.Width, 0);
            DrawImage(page, image, targetRect);
            targetRect.Offset(photoSize.Width, 0);
            targetRect.Size = microSize;
            DrawImage(page, image, targetRect);
            targetRect.Offset(microSize.Width, 0);
            DrawImage(page, image, targetRect);

            targetRect.Location = new Point(0, photoSize.Height);
            targetRect.Size = idSize;
            DrawImage(page, image, targetRect);
            targetRect.Offset(idSize.Width, 0);
            DrawImage(page, image, targetRect);
            targetRect.Offset(idSize.Width, 0);
            DrawImage(page, image, targetRect);
            targetRect.Offset(idSize.Width, 0);
            DrawImage(page, image, targetRect);
            targetRect.Offset(idSize.Width, 0);
        }

        private void DrawImage(PrintPageEventArgs page, Image image, Rectangle targetRect)
        {
            var original = new RectangleF(PointF.Empty, image.Size);
            var source = original;
            // The crop keeps the photo's full height and takes its width from the slot's ratio.
            // For example, a 4000×3000 photo in a 35×45 slot gives 3000*35/45 ≈ 2333 wide. A slot
            // with a wider ratio than the photo makes the crop wider than the photo.
            source.Width = source.Height*targetRect.Width/targetRect.Height;
            // The crop is shifted by the difference between the two centres DrawingUtils.Center
            // reports.
            source.Location = new PointF(DrawingUtils.Center(original).X - DrawingUtils.Center(source).X, source.Top);
            // Millimetres times 100 are hundredths of a millimetre, which are then converted to
            // display units (hundredths of an inch): 50 mm becomes about 197.
            targetRect = DrawingUtils.Scale(targetRect, 100d);
            var pixelTargetRect = PrinterUnitConvert.Convert(targetRect, PrinterUnit.HundredthsOfAMillimeter, PrinterUnit.Display);
            // Mono's print surface ignores a source rectangle, so the cut-out is drawn on its own first
            // (what of it lies outside the photo stays empty).
            using (var cutOut = new Bitmap((int)source.Width, (int)source.Height))
            {
                // Drawing the whole photo shifted by the crop's offset places the crop area at the
                // cut-out's origin; the cut-out's size is truncated to whole pixels.
                using (var graphics = Graphics.FromImage(cutOut)) { graphics.DrawImage(image, -source.X, -source.Y, image.Width, image.Height); }
                page.Graphics.DrawImage(cutOut, pixelTargetRect);
            }
            // A light gray outline marks each slot's edge.
            page.Graphics.DrawRectangle(Pens.LightGray, Rectangle.Truncate(pixelTargetRect));
        }
    }
}
