/*
 * Tests start-up through the webcam program's own Application container. It covers licence refusal
 * with the demo notice, the stored profile's name on the right panel, and the menus, buttons, tray
 * menu and info bar of a started program. AnswerDialogs queues the dialog answers before
 * CheckLicense or Run is called, since those dialogs appear while that call is still running.
 */
using System.Linq;
using System.Windows.Forms;
using Autofac;
using Mars.Common.Controls;
using Mars.Guardant.Services;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Controls;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.UI;
using Mars.quariVia.Core.UI.InfoBar;
using Xunit;
using Settings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.Camera.Tests
{
    [Collection( "ui" )]
    public class StartTests : UiTest
    {
        [Fact]
        public void LicenceRefusedSoTheDemoNoticeDecides()
        {
            using ( IContainer container = new Mars.quariVia.Wdm.Gui.Application().BuildContainer( new string[0] ) )
            {
                var boot = container.Resolve<Bootstrapper>();
                // DemoMode is a static flag, so it is reset first. Retry then Cancel on the demo
                // notice must fail the check with demo mode off, and Retry then OK must pass it
                // with demo mode on.
                ProtectionStatus.DemoMode = false;
                AnswerDialogs<WinFormDemoMode>( DialogResult.Retry, DialogResult.Cancel );
                Assert.False( boot.CheckLicense() );
                Assert.False( ProtectionStatus.DemoMode );
                AnswerDialogs<WinFormDemoMode>( DialogResult.Retry, DialogResult.OK );
                Assert.True( boot.CheckLicense() );
                Assert.True( ProtectionStatus.DemoMode );
            }
        }

        [Fact]
        public void ProgramStartedWithAProfileShowsItsName()
        {
            // Profile and camera name are saved before the container is built, so start-up can
            // read them. The finally block clears and saves both even if Run throws.
            Settings.Default.Profile = "Studio";
            Settings.Default.CameraName = "@device:standin:camera0";
            Settings.Default.Save();
            string caption = null;
            var waited = System.Diagnostics.Stopwatch.StartNew();
            // The timer ticks inside Run's message loop every 100 ms. It waits for a visible main
            // form with a Profile button, and while the header is still plain "Profile" for up to
            // 10 seconds. Then it stops, keeps the header and closes the form.
            var timer = new Timer { Interval = 100 };
            timer.Tick += ( s, e ) =>
            {
                MainForm form = Application.OpenForms.OfType<MainForm>().FirstOrDefault( f => f.Visible );
                CommandLink profile = form?.RightPanel.Controls[0].Controls.OfType<CommandLink>().FirstOrDefault( b => b.HeaderText.StartsWith( "Profile" ) );
                if ( profile == null || ( profile.HeaderText == "Profile" && waited.Elapsed.TotalSeconds < 10 ) ) { return; }
                timer.Stop();
                caption = profile.HeaderText;
                form.Close();
            };
            try
            {
                using ( IContainer container = new Mars.quariVia.Wdm.Gui.Application().BuildContainer( new string[0] ) )
                {
                    // The demo notice shown at start is answered OK.
                    AnswerDialogs<WinFormDemoMode>( DialogResult.OK );
                    timer.Start();
                    container.Resolve<Bootstrapper>().Run();
                }
            }
            finally
            {
                Settings.Default.Profile = Settings.Default.CameraName = "";
                Settings.Default.Save();
            }
            // The caption is checked only after the finally block has cleared the saved profile.
            Assert.Equal( "Profile: Studio", caption );
        }

        [Fact]
        public void WebcamStartsWithMenusButtonsAndLiveCamera()
        {
            // With demo mode on, the window title must end with " - Demo mode".
            ProtectionStatus.DemoMode = true;
            using ( var app = new Running() )
            {
                MainForm form = app.Form;
                Assert.EndsWith( " - Demo mode", form.Text );
                Assert.Equal( new[] { "File", "View", "Camera", "Live view", "Admin" }, form.MainMenu.Items.Cast<ToolStripItem>().Select( i => i.Text ).Take( 5 ) );
                var view = (ToolStripMenuItem)form.MainMenu.Items[1];
                // The View menu's second item must be Camera format with Alt+F3. The right panel
                // must place the Camera format button directly after Camera settings.
                Assert.Equal( "Camera format", view.DropDownItems[1].Text );
                Assert.Equal( Keys.Alt | Keys.F3, ( (ToolStripMenuItem)view.DropDownItems[1] ).ShortcutKeys );
                string[] buttons = form.RightPanel.Controls[0].Controls.OfType<CommandLink>().Select( b => b.HeaderText ).ToArray();
                Assert.Equal( "Camera format", buttons[buttons.ToList().IndexOf( "Camera settings" ) + 1] );
                Assert.Equal( new[] { "Restore", "", "Close" }, form.TrayMenu.Items.Cast<ToolStripItem>().Select( i => i.Text ) );
                Assert.True( app.Presenter.IsCameraConnected );
                // Waits until the info bar shows a 640 x 480 preview, and the scale text must end
                // in "%".
                PumpUntil( () => ( (IInfoBarControls)form ).PreviewSizeStatus.Text == "640 x 480", "the preview size in the info bar" );
                Assert.EndsWith( "%", ( (IInfoBarControls)form ).PreviewScaleStatus.Text );

                // Closing must store the new size in MainFormSize. Running.Dispose later puts the
                // settings back to their defaults.
                form.Size = new System.Drawing.Size( 1000, 700 );
                form.Close();
                Assert.Equal( new System.Drawing.Size( 1000, 700 ), Settings.Default.MainFormSize );
            }
        }
    }
}
