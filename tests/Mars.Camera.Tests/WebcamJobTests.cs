/*
 * Drives the running webcam window end to end: each test starts the app through Running, works it
 * by buttons, menu items and presenter calls, and checks the resulting controls and the
 * CoreSettings and WdmSettings values. Cameras are steered by creating and deleting marker files
 * under Root's cameras folder. Results that arrive later are awaited with PumpUntil, which takes a
 * condition and a description of what is awaited. Settings.Default is one shared instance, so
 * tests that change the camera choice reset CameraName in a finally block. All tests sit in the
 * "ui" collection, so xUnit runs them one after another with the rest of that collection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.quariVia.Wdm.Gui;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using WdmSettings = Mars.quariVia.Wdm.Properties.Settings;

namespace Mars.Camera.Tests
{
    [Collection( "ui" )]
    public class WebcamJobTests : UiTest
    {
        /// <summary>
        /// Points CaptureFolder at a new folder named with a fresh Guid, so the file counts checked
        /// later start from zero and no capture from an earlier test is counted.
        /// </summary>
        static string NewCaptureFolder()
        {
            string folder = Path.Combine( Root, "captures-" + Guid.NewGuid() );
            CoreSettings.Default.CaptureFolder = folder;
            return folder;
        }

        /// <summary>
        /// Returns no files rather than throwing while the folder does not exist yet, so PumpUntil
        /// conditions can poll it before anything has been written there.
        /// </summary>
        static string[] Captures( string folder ) { return Directory.Exists( folder ) ? Directory.GetFiles( folder, "*.jpg" ) : new string[0]; }

        [Fact]
        public void CaptureToFileSavesTheRotatedSnapshotAndTheButtonOfTheCameraCaptures()
        {
            string folder = NewCaptureFolder();
            using ( var app = new Running() )
            {
                // One click of Rotate right is expected to store Rotation 1, and the saved file
                // then comes out 960 wide by 1280 high.
                app.Button( "Rotate right" ).PerformClick();
                Assert.Equal( 1, CoreSettings.Default.Rotation );
                app.Presenter.CaptureToFile();
                // Waits for the file and also for capture-to-file to be enabled again, so the next
                // steps don't start while the capture is still in progress.
                PumpUntil( () => Captures( folder ).Length == 1 && app.Presenter.IsCaptureToFileEnabled, "the captured file" );
                using ( var picture = Image.FromFile( Captures( folder )[0] ) ) { Assert.Equal( new Size( 960, 1280 ), picture.Size ); }
                app.MenuItem( "Live view", "Reset rotation" ).PerformClick();
                Assert.Equal( 0, CoreSettings.Default.Rotation );

                // Creating an empty button-0 file in the cameras folder acts as a press of the
                // camera's button, and the test then expects a second JPEG in the folder.
                File.WriteAllText( Path.Combine( Root, "cameras", "button-0" ), "" );
                PumpUntil( () => Captures( folder ).Length == 2, "a capture by the camera's button" );
            }
        }

        [Fact]
        public void CaptureToClipboardPutsThePictureThere()
        {
            using ( var app = new Running() )
            {
                // Clears the clipboard first so an image left by an earlier run cannot satisfy the
                // wait.
                Clipboard.Clear();
                app.Presenter.CaptureToClipboard();
                PumpUntil( () => Clipboard.ContainsImage(), "the picture on the clipboard" );
            }
        }

        [Fact]
        public void PreviewSizeAndCompactModeReshapeTheWindow()
        {
            using ( var app = new Running() )
            {
                // Choosing 50% is expected to size the live view to 320 by 240.
                app.MenuItem( "View", "50%" ).PerformClick();
                Assert.Equal( new Size( 320, 240 ), app.LiveView.Size );
                // Compact mode hides the main menu and right panel and moves the commands to a
                // seven-item context menu on the live view; turning it off through the presenter
                // brings the menu back and removes that context menu, and the setting follows both
                // times.
                app.MenuItem( "View", "Compact mode" ).PerformClick();
                Assert.False( app.Form.MainMenu.Visible );
                Assert.False( app.Form.RightPanel.Visible );
                Assert.Equal( 7, app.LiveView.ContextMenu.MenuItems.Count );
                Assert.True( CoreSettings.Default.CompactMode );
                app.Presenter.SetCompactMode( false );
                Assert.True( app.Form.MainMenu.Visible );
                Assert.Null( app.LiveView.ContextMenu );
                Assert.False( CoreSettings.Default.CompactMode );
            }
        }

        [Fact]
        public void ALostCameraIsReplacedByTheOtherOne()
        {
            string unplugged = Path.Combine( Root, "cameras", "unplugged-0" );
            try
            {
                using ( var app = new Running() )
                {
                    // The app starts on camera0; creating unplugged-0 takes that camera away, and
                    // the test waits until camera1 is the current camera and connected.
                    Assert.Equal( "@device:standin:camera0", app.Controller.CurrentCameraID );
                    File.WriteAllText( unplugged, "" );
                    PumpUntil( () => app.Controller.CurrentCameraID == "@device:standin:camera1" && app.Presenter.IsCameraConnected, "the other camera" );
                }
            }
            finally
            {
                // Runs even when an assert fails, so the marker doesn't keep camera0 away for
                // later tests and no saved camera name carries over.
                File.Delete( unplugged );
                CoreSettings.Default.CameraName = "";
            }
        }

        [Fact]
        public void TheOnlyCameraLostAndBackReconnectsByItself()
        {
            // Marking camera1 unplugged before the app starts leaves camera0 as the only camera,
            // so losing it leaves nothing to switch to.
            string other = Path.Combine( Root, "cameras", "unplugged-1" ), unplugged = Path.Combine( Root, "cameras", "unplugged-0" );
            File.WriteAllText( other, "" );
            try
            {
                using ( var app = new Running() )
                {
                    File.WriteAllText( unplugged, "" );
                    // With camera0 gone the presenter must report no camera and the Capture to
                    // file button must be disabled.
                    PumpUntil( () => !app.Presenter.IsCameraConnected && !app.Button( "Capture to file" ).Enabled, "the camera shown as disconnected" );
                    var away = System.Diagnostics.Stopwatch.StartNew();
                    // Keeps the camera away for more than three seconds before deleting the
                    // marker, so the camera list is checked again while camera0 is missing and the
                    // reconnect has to come from a later check.
                    PumpUntil( () => away.Elapsed.TotalSeconds > 3, "the camera list's next look" );
                    File.Delete( unplugged );
                    PumpUntil( () => app.Presenter.IsCameraConnected && app.Button( "Capture to file" ).Enabled, "the camera connected again" );
                    // The reconnect lands on the same device ID as before.
                    Assert.Equal( "@device:standin:camera0", app.Controller.CurrentCameraID );
                }
            }
            finally
            {
                // Deletes both markers and clears CameraName even when an assert fails; deleting
                // the first marker a second time is harmless because File.Delete does nothing when
                // the file is absent.
                File.Delete( unplugged );
                File.Delete( other );
                CoreSettings.Default.CameraName = "";
            }
        }

        [Fact]
        public void FormatFormAppliesAndKeepsTheResolutions()
        {
            using ( var app = new Running() )
            {
                // The dialog is answered from a Windows Forms timer started before the call,
                // because the asserts right after ShowCameraFormat expect the settings already
                // applied; its ticks arrive through the UI message loop, which keeps running while
                // the dialog is up, every 100 ms until the form is found and visible.
                var timer = new Timer { Interval = 100 };
                timer.Tick += ( s, e ) =>
                {
                    var form = System.Windows.Forms.Application.OpenForms.OfType<VideoCaptureDeviceFormatForm>().FirstOrDefault();
                    if ( form == null || !form.Visible ) { return; }
                    // Stops first so later ticks can't answer the form a second time.
                    timer.Stop();
                    ( (ComboBox)form.Controls["videoResolutionsCombo"] ).SelectedIndex = 1;
                    ( (ComboBox)form.Controls["snapshotResolutionsCombo"] ).SelectedIndex = 2;
                    ( (Button)form.Controls["okButton"] ).PerformClick();
                };
                timer.Start();
                // The callback shows the format form, owned by the main window, for the device the
                // controller passes in.
                app.Controller.ShowCameraFormat( device => CameraFormatUI.Show( app.Form.Handle, device ) );
                // Picking index 1 of the video list and index 2 of the snapshot list is expected
                // to store 1280 by 720 and 2048 by 1536, after which live frames must arrive at
                // the new video size.
                Assert.Equal( new Size( 1280, 720 ), WdmSettings.Default.VideoResolution );
                Assert.Equal( new Size( 2048, 1536 ), WdmSettings.Default.SnapshotResolution );
                PumpUntil( () => app.LiveView.Image != null && app.LiveView.Image.Size == new Size( 1280, 720 ), "frames at the new size" );
            }
        }

        [Fact]
        public void CommandsFollowConnectionAndShownButtons()
        {
            // A saved location of (-8, -8) is expected to be moved to (0, 0) when the window
            // opens.
            CoreSettings.Default.MainFormLocation = new Point( -8, -8 );
            using ( var app = new Running() )
            {
                Assert.Equal( new Point( 0, 0 ), app.Form.Location );
                Assert.True( app.MenuItem( "Camera", "Capture to file" ).Enabled );
                // Capture to TWAIN starts disabled while Capture to file is enabled.
                Assert.False( app.MenuItem( "Camera", "Capture to TWAIN" ).Enabled );
                var twain = app.Button( "Capture to TWAIN" );
                // Hiding the Capture to file button makes the TWAIN button's header read just
                // Capture; the setting is turned back on before moving on.
                CoreSettings.Default.ShowCaptureToFileButton = false;
                Assert.Equal( "Capture", twain.HeaderText );
                CoreSettings.Default.ShowCaptureToFileButton = true;
                // Stopping the controller disables the camera commands and the Rotate right
                // button, but Select camera stays enabled so a camera can still be chosen.
                app.Controller.Stop();
                PumpUntil( () => !app.MenuItem( "Camera", "Capture to file" ).Enabled, "commands disabled without a camera" );
                Assert.False( app.Button( "Rotate right" ).Enabled );
                Assert.True( app.MenuItem( "Camera", "Select camera" ).Enabled );
            }
        }
    }
}
