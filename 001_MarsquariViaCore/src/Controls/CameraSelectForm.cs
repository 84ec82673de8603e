/*
 * A modal dialog with one list of cameras. The caller fills it with SetCameras, shows it, and
 * after OK reads SelectedCameraInfo.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Interfaces;

namespace Mars.quariVia.Core.Controls
{
    /// <summary>Lists the cameras found; OK connects the one chosen.</summary>
    public class CameraSelectForm : Form
    {
        /// <summary>
        /// DisplayMember makes the list show each item's Name property.
        /// </summary>
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public CameraSelectForm()
        {
            Text = "Select camera";
            ClientSize = new Size( 320, 200 );
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange( new Control[] { cancel, ok } );
            // Setting DialogResult on a modal form closes it, so a double-click acts like pressing
            // OK.
            list.DoubleClick += ( s, e ) => { DialogResult = DialogResult.OK; };
            Controls.Add( list );
            Controls.Add( buttons );
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void SetCameras( IEnumerable<ICameraInfo> cameras, string currentCameraId )
        {
            list.Items.Clear();
            foreach ( ICameraInfo camera in cameras ) { list.Items.Add( camera ); }
            // Preselects the current camera. With no match, FirstOrDefault gives null and nothing
            // is selected, so SelectedCameraInfo is null if OK is pressed without a choice.
            list.SelectedItem = list.Items.Cast<ICameraInfo>().FirstOrDefault( c => c.InternalName == currentCameraId );
        }

        public ICameraInfo SelectedCameraInfo { get { return list.SelectedItem as ICameraInfo; } }
    }
}
