/*
 * Shows a dark, auto-sized label with a message centred over a parent control, and re-centres it
 * whenever the parent resizes; SetParent must come first or Show leaves the label unplaced.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Mars.quariVia.Core.Services
{
    /// <summary>A message in the middle of the parent control while something runs.</summary>
    class BusyIndicatorService : IBusyIndicatorService
    {
        private readonly Label label = new Label { AutoSize = true, BackColor = Color.FromArgb( 40, 40, 40 ), ForeColor = Color.White, Padding = new Padding( 12 ), Visible = false };

        public void SetParent( Control parent )
        {
            label.Parent = parent;
            parent.Resize += ( s, e ) => Center();
        }

        public void Show( string message )
        {
            label.Text = message;
            label.Visible = true;
            label.BringToFront();
            Center();
        }

        public void Close()
        {
            label.Visible = false;
        }

        private void Center()
        {
            // Integer centring: a 200x40 label on an 800x600 parent lands at (300, 280); with no
            // parent nothing moves.
            if ( label.Parent != null ) { label.Location = new Point( ( label.Parent.Width - label.Width ) / 2, ( label.Parent.Height - label.Height ) / 2 ); }
        }
    }
}
