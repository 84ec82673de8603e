/*
 * Wraps MessageBox with the product name as caption, and builds a small modal form for one line of
 * text input.
 */
using System.Drawing;
using System.Windows.Forms;
using Mars.Common.Core;

namespace Mars.quariVia.Core.Services
{
    /// <summary>Message boxes under the product's name, and a one-line input dialog.</summary>
    class MessagingService : IMessagingService
    {
        public void Info( string message ) { Show( message, MessageBoxButtons.OK, MessageBoxIcon.Information ); }
        public void Error( string message ) { Show( message, MessageBoxButtons.OK, MessageBoxIcon.Error ); }
        public void Warn( string message ) { Show( message, MessageBoxButtons.OK, MessageBoxIcon.Warning ); }
        /// <summary>
        /// True only when the user presses OK; Cancel or closing the box gives false.
        /// </summary>
        public bool ErrorDialog( string message ) { return Show( message, MessageBoxButtons.OKCancel, MessageBoxIcon.Error ) == DialogResult.OK; }
        public bool WarnDialog( string message ) { return Show( message, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) == DialogResult.OK; }

        private static DialogResult Show( string message, MessageBoxButtons buttons, MessageBoxIcon icon )
        {
            return MessageBox.Show( message, AppInfo.ProductName, buttons, icon );
        }

        public bool InputDialog( string title, string description, out string input )
        {
            using ( var form = new Form { Text = title, ClientSize = new Size( 340, 110 ), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false } )
            {
                var label = new Label { Text = description, Location = new Point( 10, 10 ), AutoSize = true };
                // Masks typing when the title contains "assword", so titles such as "Password" and
                // "New password" both hide the input; the match is case-sensitive.
                var box = new TextBox { Location = new Point( 10, 35 ), Width = 320, UseSystemPasswordChar = title.Contains( "assword" ) };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 170, 70 ) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point( 255, 70 ) };
                form.Controls.AddRange( new Control[] { label, box, ok, cancel } );
                // Enter presses OK and Escape presses Cancel, and each button's DialogResult
                // closes the form with that result.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                bool accepted = form.ShowDialog() == DialogResult.OK;
                // The text is read before the using block disposes the form; on cancel the output
                // is null, so callers check the return value first.
                input = accepted ? box.Text : null;
                return accepted;
            }
        }
    }
}
