using System;
using System.Drawing;
using System.Windows.Forms;
using Mars.Common.Controls;

namespace Mars.quariVia.Core.Controls
{
    /// <summary>
    /// Shows the live frame scaled to fit, centred, with the overlay drawn over it. An autoresizable
    /// surface takes the frame's size.
    /// </summary>
    public class LiveViewSurface : Control
    {
        private Image image;
        private DrawOverlay overlay;

        public LiveViewSurface()
        {
            SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true );
        }

        public bool IsAutoresizable { get; set; }

        /// <summary>The shown frame; the surface owns it and disposes the one it replaces.</summary>
        public Image Image
        {
            get { return image; }
            set
            {
                Image old = image;
                image = value;
                if ( image != null && IsAutoresizable ) { Size = image.Size; }
                Invalidate();
                if ( old != null && old != value ) { old.Dispose(); }
            }
        }

        public void SetOverlay( DrawOverlay drawOverlay )
        {
            overlay = drawOverlay;
            Invalidate();
        }

        /// <summary>Where the frame is drawn, keeping its proportions.</summary>
        public Rectangle ImageBounds
        {
            get
            {
                if ( image == null ) { return ClientRectangle; }
                double scale = Math.Min( (double)Width / image.Width, (double)Height / image.Height );
                var size = new Size( (int)( image.Width * scale ), (int)( image.Height * scale ) );
                return new Rectangle( ( Width - size.Width ) / 2, ( Height - size.Height ) / 2, size.Width, size.Height );
            }
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            e.Graphics.Clear( BackColor );
            Rectangle bounds = ImageBounds;
            if ( image != null ) { e.Graphics.DrawImage( image, bounds ); }
            overlay?.Invoke( e.Graphics, bounds );
        }
    }
}
