using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ImageProcessorModule
{
    /// <summary>
    /// Crops a picture to a frame and scales the cut-out to the output size. The frame is the saved
    /// one, or in the Auto modes the face detector's face with room around it.
    /// </summary>
    public class ImageProcessor : IDisposable
    {
        private readonly Image image;
        private ImageProcessorMode mode;

        public ImageProcessor( Image image )
        {
            this.image = image;
            Frame = SavedFrame;
        }

        /// <summary>While set, the settings dialog shows the settings but keeps them as they are.</summary>
        public static bool LockedMode { get; set; }

        /// <summary>Whether the Auto modes ask the face detector; without it they keep the saved frame.</summary>
        public static bool FaceDetectionEnabled { get; set; }

        public Image Image { get { return image; } }
        public ImageProcessorResult ProcessingResult { get; set; }

        /// <summary>The crop frame as fractions of the picture's width and height.</summary>
        public RectangleF Frame { get; set; }

        public ImageProcessorMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                Frame = mode == ImageProcessorMode.Manual || !FaceDetectionEnabled ? SavedFrame : AroundFace( FaceDetector.Detect( image ) );
            }
        }

        private static RectangleF SavedFrame
        {
            get
            {
                IMPSettings s = IMPSettings.Default;
                return new RectangleF( (float)s.FrameLeft, (float)s.FrameTop, (float)s.FrameWidth, (float)s.FrameHeight );
            }
        }

        /// <summary>The saved frame's size, centred on the face.</summary>
        private static RectangleF AroundFace( RectangleF face )
        {
            RectangleF frame = SavedFrame;
            frame.Location = new PointF( face.X + face.Width / 2 - frame.Width / 2, face.Y + face.Height / 2 - frame.Height / 2 );
            return frame;
        }

        /// <summary>Manual placing needs the user; Auto needs nobody; AutoConfirm asks the user to confirm.</summary>
        public bool NeedManualProcess()
        {
            return mode != ImageProcessorMode.Auto;
        }

        public Rectangle PixelFrame
        {
            get
            {
                var pixels = Rectangle.Round( new RectangleF( Frame.X * image.Width, Frame.Y * image.Height, Frame.Width * image.Width, Frame.Height * image.Height ) );
                return Rectangle.Intersect( pixels, new Rectangle( Point.Empty, image.Size ) );
            }
        }

        public Bitmap CloneProcessedImage()
        {
            Rectangle source = PixelFrame;
            if ( source.Width <= 0 || source.Height <= 0 ) { return null; }
            IMPSettings s = IMPSettings.Default;
            var size = s.OutputWidth > 0 && s.OutputHeight > 0 ? new Size( s.OutputWidth, s.OutputHeight ) : source.Size;
            var result = new Bitmap( size.Width, size.Height );
            using ( Graphics g = Graphics.FromImage( result ) )
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage( image, new Rectangle( Point.Empty, size ), source, GraphicsUnit.Pixel );
            }
            return result;
        }

        /// <summary>Keeps the current frame as the one every later picture starts with.</summary>
        public void SaveSettings()
        {
            IMPSettings s = IMPSettings.Default;
            s.FrameLeft = Frame.X;
            s.FrameTop = Frame.Y;
            s.FrameWidth = Frame.Width;
            s.FrameHeight = Frame.Height;
            s.Save();
        }

        /// <summary>Shows the module's settings; OK keeps them unless the program is locked.</summary>
        public static void Configure()
        {
            using ( var form = new Form { Text = "Processing settings", Size = new Size( 420, 360 ), StartPosition = FormStartPosition.CenterParent } )
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = IMPSettings.Default, Enabled = !LockedMode };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add( grid );
                form.Controls.Add( ok );
                form.AcceptButton = ok;
                if ( form.ShowDialog() == DialogResult.OK && !LockedMode ) { IMPSettings.Default.Save(); }
                else { IMPSettings.Default.Reload(); }
            }
        }

        public void Dispose()
        {
        }
    }
}
