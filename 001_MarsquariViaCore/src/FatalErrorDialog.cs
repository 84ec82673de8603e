/*
 * A modal window that shows an exception's full text in a read-only, scrollable box. Bootstrapper
 * creates one for each unhandled error and disposes it once ShowError returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mars.Common.Core;

namespace Mars.quariVia.Core
{
    /// <summary>Tells the user of an error that nothing handled, with its details; the error is in the log too.</summary>
    public class FatalErrorDialog : Form
    {
        private readonly TextBox details = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };

        public FatalErrorDialog()
        {
            Text = AppInfo.ProductName;
            ClientSize = new Size( 520, 300 );
            StartPosition = FormStartPosition.CenterScreen;
            var message = new Label { Text = "An unexpected error occurred.", Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleLeft };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // WinForms docks controls starting from the last one added, so the button and label
            // take their edges first and the details box, added first, fills what is left.
            Controls.Add( details );
            Controls.Add( message );
            Controls.Add( close );
            AcceptButton = close;
        }

        public void ShowError( Exception error )
        {
            // Line feeds become the platform newline so the multiline box breaks lines there. A
            // null error shows an empty box, because Convert.ToString returns an empty string for
            // null.
            details.Text = Convert.ToString( error ).Replace( "\n", Environment.NewLine );
            ShowDialog();
        }
    }
}
