/*
 * Builds the main window's controls in code and exposes them as properties for the presenter to
 * fill: menu, black live view panel, right side panel, status strip, and tray icon with its menu.
 * It also serves as the info bar by owning the status labels, and offers small setters for the
 * status text, compact mode, cursor and the locked marker.
 */
using System.Drawing;
using System.Windows.Forms;
using Mars.quariVia.Core.UI.InfoBar;

namespace Mars.quariVia.Core.UI
{
    /// <summary>
    /// The main window: menu bar, live view panel, side panel for the command buttons, info bar
    /// with the status text, and the tray icon with its menu. The presenter fills them.
    /// </summary>
    public class MainForm : Form, IMainForm, IInfoBarControls
    {
        private readonly StatusStrip statusStrip = new StatusStrip();
        /// <summary>
        /// Spring makes this label take the spare width, pushing the locked marker and the info
        /// labels to the right end.
        /// </summary>
        private readonly ToolStripStatusLabel statusText = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ToolStripStatusLabel lockedStatus = new ToolStripStatusLabel( "Locked" ) { Visible = false };

        public MainForm()
        {
            Size = new Size( 900, 640 );
            StartPosition = FormStartPosition.WindowsDefaultLocation;
            MainMenu = new MenuStrip { Dock = DockStyle.Top };
            MainPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black };
            RightPanel = new Panel { Dock = DockStyle.Right, Width = 190 };
            TrayMenu = new ContextMenuStrip();
            TrayIcon = new NotifyIcon { ContextMenuStrip = TrayMenu };
            ShotSizeStatus = new ToolStripStatusLabel();
            PreviewSizeStatus = new ToolStripStatusLabel();
            PreviewScaleStatus = new ToolStripStatusLabel();
            BatteryLevelStatus = new ToolStripStatusLabel();
            // The item order here is their left-to-right order in the strip.
            statusStrip.Items.AddRange( new ToolStripItem[] { statusText, lockedStatus, ShotSizeStatus, PreviewSizeStatus, PreviewScaleStatus, BatteryLevelStatus } );
            Controls.Add( MainPanel );
            Controls.Add( RightPanel );
            Controls.Add( statusStrip );
            // Docking is laid out from the last added control back, so the menu takes the top, the
            // status strip the bottom and the side panel the right, and the live view panel fills
            // what is left.
            Controls.Add( MainMenu );
            MainMenuStrip = MainMenu;
            // Hides the tray icon when the window closes so it does not stay in the notification
            // area.
            FormClosed += ( s, e ) => TrayIcon.Visible = false;
        }

        public MenuStrip MainMenu { get; }
        public NotifyIcon TrayIcon { get; }
        public ContextMenuStrip TrayMenu { get; }
        public Panel MainPanel { get; }
        public Panel RightPanel { get; }
        public ToolStripItem ShotSizeStatus { get; }
        public ToolStripItem PreviewSizeStatus { get; }
        public ToolStripItem PreviewScaleStatus { get; }
        public ToolStripItem BatteryLevelStatus { get; }

        public void UpdateStatus( string status )
        {
            statusText.Text = status;
        }

        public void SetCompactMode( bool compactModeOn )
        {
            MainMenu.Visible = !compactModeOn;
            RightPanel.Visible = !compactModeOn;
        }

        public void ResetWaitCursor()
        {
            UseWaitCursor = false;
            Cursor = Cursors.Default;
        }

        public void SetLocked( bool locked )
        {
            lockedStatus.Visible = locked;
        }
    }
}
