/*
 * The form draws the processor's frame, converted from image pixels to the zoomed picture box, and
 * writes each drag back into the processor's fractional Frame. Each result button records its
 * result on the processor before the dialog closes. The constructor presets Fail, so closing the
 * window any other way counts as a failed attempt. Set as default only raises an event; the
 * listener decides what to keep.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageProcessorModule
{
    /// <summary>
    /// Shows the picture with its crop frame, which the mouse moves: OK keeps the cut-out, Cancel
    /// abandons the capture, Close application ends the program, Set as default keeps the frame.
    /// </summary>
    public class ImageProcessorForm : Form
    {
        private readonly ImageProcessor processor;
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
        /// <summary>
        /// The last mouse position during a drag; it is null while the button is up, so mouse moves
        /// are then ignored.
        /// </summary>
        private Point? dragStart;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event EventHandler<ImageProcessorEventArgs> SetAsDefaultPressed = ( s, e ) => { };

        public ImageProcessorForm( ImageProcessor processor )
        {
            this.processor = processor;
            processor.ProcessingResult = ImageProcessorResult.Fail;
            Text = "Image processing";
            ClientSize = new Size( 640, 520 );
            StartPosition = FormStartPosition.CenterScreen;
            picture.Image = processor.Image;
            picture.Paint += ( s, e ) => e.Graphics.DrawRectangle( Pens.Lime, ToScreen( processor.PixelFrame ) );
            picture.MouseDown += ( s, e ) => dragStart = e.Location;
            picture.MouseUp += ( s, e ) => dragStart = null;
            picture.MouseMove += OnDrag;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add( Button( "OK", ImageProcessorResult.Success ) );
            buttons.Controls.Add( Button( "Cancel", ImageProcessorResult.Fail ) );
            buttons.Controls.Add( Button( "Close application", ImageProcessorResult.CloseApp ) );
            var setAsDefault = new Button { Text = "Set as default", AutoSize = true };
            setAsDefault.Click += ( s, e ) => SetAsDefaultPressed( this, new ImageProcessorEventArgs { ImageProcessor = processor } );
            buttons.Controls.Add( setAsDefault );
            Controls.Add( picture );
            Controls.Add( buttons );
        }

        private Button Button( string text, ImageProcessorResult result )
        {
            // Only OK closes with DialogResult.OK; Cancel and Close application both close with
            // Cancel, so callers tell them apart by ProcessingResult.
            var button = new Button { Text = text, AutoSize = true, DialogResult = result == ImageProcessorResult.Success ? DialogResult.OK : DialogResult.Cancel };
            button.Click += ( s, e ) => processor.ProcessingResult = result;
            return button;
        }

        /// <summary>The scale and offset at which the zoomed picture box shows the image.</summary>
        private float Scale( out PointF offset )
        {
            Size image = processor.Image.Size;
            // The picture box zooms by the smaller ratio and centres the image. For example,
            // 1280x960 in a 640x400 box gives min(0.5, 0.417) = 0.417, so the image is 533 wide
            // and sits 53 px from the left.
            float scale = Math.Min( (float)picture.Width / image.Width, (float)picture.Height / image.Height );
            offset = new PointF( ( picture.Width - image.Width * scale ) / 2, ( picture.Height - image.Height * scale ) / 2 );
            return scale;
        }

        private Rectangle ToScreen( Rectangle frame )
        {
            PointF offset;
            float scale = Scale( out offset );
            return Rectangle.Round( new RectangleF( offset.X + frame.X * scale, offset.Y + frame.Y * scale, frame.Width * scale, frame.Height * scale ) );
        }

        private void OnDrag( object sender, MouseEventArgs e )
        {
            if ( dragStart == null ) { return; }
            PointF offset;
            float scale = Scale( out offset );
            RectangleF frame = processor.Frame;
            // The mouse delta is divided by the scale to get image pixels, then by the image size
            // to get a fraction; for example, 10 px at scale 0.5 on a 1000 px wide image moves the
            // frame by 0.02.
            frame.Offset( ( e.X - dragStart.Value.X ) / scale / processor.Image.Width, ( e.Y - dragStart.Value.Y ) / scale / processor.Image.Height );
            processor.Frame = frame;
            // Resetting the start point means each move adds only its own step.
            dragStart = e.Location;
            picture.Invalidate();
        }
    }
}
