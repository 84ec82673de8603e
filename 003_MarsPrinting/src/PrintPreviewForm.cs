/*
 * Shows a PrintDocument in a dialog with Print and Cancel buttons and keeps its window placement
 * between runs. The constructor builds a PrintPreviewControl over the document and remembers the
 * document's PrintController. OnLoad restores the saved placement; OnFormClosing stores the
 * placement and gives the document its controller back.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Mars.Printing
{
    /// <summary>
    /// Shows the page before it is printed: Print closes with DialogResult.OK, Cancel with Cancel.
    /// The window's state, location and size are kept in the settings.
    /// </summary>
    public class PrintPreviewForm : Form
    {
        private readonly PrintDocument document;
        private readonly PrintController printController;

        public PrintPreviewForm( PrintDocument document )
        {
            this.document = document;
            // The controller is saved before the preview control is bound, so the document's own
            // controller can be restored on close.
            printController = document.PrintController;
            Text = "Print preview";
            ClientSize = new Size( 600, 800 );
            var preview = new PrintPreviewControl { Document = document, Dock = DockStyle.Fill, AutoZoom = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var print = new Button { Text = "Print", DialogResult = DialogResult.OK };
            // With RightToLeft flow the first control added sits rightmost, so Cancel appears to
            // the right of Print.
            buttons.Controls.AddRange( new Control[] { cancel, print } );
            Controls.Add( preview );
            Controls.Add( buttons );
            AcceptButton = print;
            CancelButton = cancel;
        }

        protected override void OnLoad( System.EventArgs e )
        {
            base.OnLoad( e );
            // An empty size means nothing has been stored yet (the default is 0, 0), so the form
            // keeps its default start position and its 600 by 800 client area.
            if ( !Settings.Default.PreviewFormSize.IsEmpty )
            {
                StartPosition = FormStartPosition.Manual;
                Location = Settings.Default.PreviewFormLocation;
                Size = Settings.Default.PreviewFormSize;
            }
            // Any state other than Maximized, including Minimized, opens as Normal, so the preview
            // never starts minimized.
            WindowState = Settings.Default.PreviewFormWindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
        }

        protected override void OnFormClosing( FormClosingEventArgs e )
        {
            base.OnFormClosing( e );
            // While the form is maximized or minimized, Bounds does not describe its normal
            // window, so RestoreBounds is saved instead; the next open then gets back the normal
            // size and position.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Settings.Default.PreviewFormWindowState = WindowState;
            Settings.Default.PreviewFormLocation = bounds.Location;
            Settings.Default.PreviewFormSize = bounds.Size;
            Settings.Default.Save();
            // Mono's preview leaves the document drawing into the preview: it prints to the printer again.
            document.PrintController = printController;
        }
    }
}
