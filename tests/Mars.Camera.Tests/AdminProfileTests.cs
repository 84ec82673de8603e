using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using ImageProcessorModule;
using Mars.Common.Cameras;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Profiles;
using Mars.quariVia.Core.Services;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.Camera.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another; these share CoreSettings.Default,
    /// ImageProcessor.LockedMode and the open forms, so they must not run in parallel.
    /// </summary>
    [Collection( "ui" )]
    public class AdminProfileTests : UiTest
    {
        [Fact]
        public void LockingNeedsThePasswordAndDisablesTheSettings()
        {
            var messages = new Messages();
            using ( var app = new Running( b => b.RegisterInstance( messages ).As<IMessagingService>() ) )
            {
                var auth = app.Container.Resolve<IAuthorizationService>();
                // The answer is queued before the call, so the password prompt finds it waiting.
                messages.Inputs.Enqueue( "secret" );
                auth.ChangePassword();
                app.MenuItem( "Admin", "Block parameters" ).PerformClick();
                Assert.True( auth.LockedMode );
                // In locked mode only "Unblock parameters" stays enabled; "Options" and
                // "Processing settings" sit under File, the rest under Admin.
                Assert.Equal( new[] { false, false, false, false, false, true }, new[] { "Password", "Block on exit", "New profile", "Options", "Processing settings", "Unblock parameters" }
                    .Select( item => item == "Options" || item == "Processing settings" ? app.MenuItem( "File", item ).Enabled : app.MenuItem( "Admin", item ).Enabled ) );
                Assert.False( app.Button( "Rotate right" ).Enabled );
                Assert.True( ImageProcessor.LockedMode );

                // A wrong password keeps the lock and reports "Wrong password."; only the password
                // set above unlocks.
                messages.Inputs.Enqueue( "wrong" );
                app.MenuItem( "Admin", "Unblock parameters" ).PerformClick();
                Assert.True( auth.LockedMode );
                Assert.Contains( "Wrong password.", messages.Said );
                messages.Inputs.Enqueue( "secret" );
                app.MenuItem( "Admin", "Unblock parameters" ).PerformClick();
                Assert.False( auth.LockedMode );
                Assert.True( app.Button( "Rotate right" ).Enabled );

                // With "Block on exit" checked, closing the form locks again, as asserted after
                // Close.
                auth.ToggleLockOnExit();
                Assert.True( app.MenuItem( "Admin", "Block on exit" ).Checked );
                app.Form.Close();
                Assert.True( auth.LockedMode );
            }
        }

        [Fact]
        public void ProfilesKeepApplyRenameCopyAndDelete()
        {
            var messages = new Messages();
            using ( var app = new Running( b => b.RegisterInstance( messages ).As<IMessagingService>() ) )
            {
                var profiles = app.Container.Resolve<IProfilesService>();
                var button = app.Button( "Profile" );
                // The profile saves the settings as they are when it is made, so CloseOnCapture
                // must be true before "New profile" for Apply to bring it back.
                CoreSettings.Default.CloseOnCapture = true;
                messages.Inputs.Enqueue( "Studio" );
                app.MenuItem( "Admin", "New profile" ).PerformClick();
                PumpUntil( () => button.HeaderText == "Profile: Studio", "the profile's name" );

                CoreSettings.Default.CloseOnCapture = false;
                // Any change after saving adds "*" to the caption; Apply restores the saved values
                // and clears the mark.
                app.Presenter.SetCompactMode( true );
                PumpUntil( () => button.HeaderText == "Profile: Studio*", "the modified mark" );
                profiles.Apply( "Studio" );
                Assert.True( CoreSettings.Default.CloseOnCapture );
                Assert.False( CoreSettings.Default.CompactMode );
                PumpUntil( () => button.HeaderText == "Profile: Studio", "the mark cleared" );

                // Renaming the current profile moves CurrentProfile with it; deleting it resets
                // the caption to plain "Profile".
                profiles.Copy( "Studio", "Copy" );
                profiles.Rename( "Studio", "Home" );
                Assert.Equal( new[] { "Copy", "Home" }, profiles.Profiles );
                Assert.Equal( "Home", profiles.CurrentProfile );
                profiles.Delete( "Home" );
                Assert.Equal( new[] { "Copy" }, profiles.Profiles );
                PumpUntil( () => button.HeaderText == "Profile", "the plain caption after the reset" );
                profiles.Delete( "Copy" );
            }
        }

        [Fact]
        public void ProfilesStoreTheWindowsPlaceAndSize()
        {
            var messages = new Messages();
            using ( var app = new Running( b => b.RegisterInstance( messages ).As<IMessagingService>() ) )
            {
                var profiles = app.Container.Resolve<IProfilesService>();
                var created = new Rectangle( 40, 30, 900, 700 );
                var updated = new Rectangle( 60, 50, 850, 680 );
                var button = app.Button( "Profile" );
                // The bounds are set before "New profile" so they are saved; putting back the
                // created bounds before Apply makes Apply move the window to prove the update was
                // stored.
                app.Form.Bounds = created;
                messages.Inputs.Enqueue( "Desk" );
                app.MenuItem( "Admin", "New profile" ).PerformClick();
                PumpUntil( () => button.HeaderText == "Profile: Desk", "the new profile's name" );
                Assert.Equal( created, app.Form.Bounds );

                app.Form.Bounds = updated;
                app.MenuItem( "Admin", "Update profile" ).PerformClick();
                app.Form.Bounds = created;
                profiles.Apply( "Desk" );
                PumpUntil( () => app.Form.Bounds == updated, "the updated profile's window bounds" );
                profiles.Delete( "Desk" );
            }
        }

        [Fact]
        public void ClosingHidesToTheTrayUnlessExiting()
        {
            // With HideToTray, Close only hides the form; the tray menu's first item shows it
            // again and File > Exit disposes it.
            CoreSettings.Default.HideToTray = true;
            using ( var app = new Running() )
            {
                app.Form.Close();
                Assert.False( app.Form.Visible );
                Assert.False( app.Form.IsDisposed );
                Assert.True( app.Form.TrayIcon.Visible );
                app.Form.TrayMenu.Items[0].PerformClick();
                Assert.True( app.Form.Visible );
                app.MenuItem( "File", "Exit" ).PerformClick();
                Assert.True( app.Form.IsDisposed );
            }
        }

        /// <summary>Clicks the processing form's button with this text once the form shows.</summary>
        static void Press( string button )
        {
            // Polls every 100 ms on this thread's message loop and stops at the first visible
            // processing form, so each call clicks one button once. Only buttons one level inside
            // the form's controls are searched; First throws if none has this text.
            var timer = new Timer { Interval = 100 };
            timer.Tick += ( s, e ) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.OfType<ImageProcessorForm>().FirstOrDefault( f => f.Visible );
                if ( form == null ) { return; }
                timer.Stop();
                form.Controls.Cast<Control>().SelectMany( c => c.Controls.Cast<Control>() ).OfType<Button>().First( b => b.Text == button ).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void ManualProcessingCropsOrAbandonsTheCapture()
        {
            // Shared setting, so it is put back in finally even when an assertion fails.
            CoreSettings.Default.EnableImageProcessing = true;
            try
            {
                using ( IContainer container = Webcam() )
                {
                    var worker = container.Resolve<Worker<CameraInfo, ImageInfoBase>>();
                    // Only OK keeps the capture, cropped from 200x100 to 100x80; Cancel and Close
                    // leave Size at its default, Size.Empty.
                    foreach ( var answer in new[] { Tuple.Create( "OK", CaptureResult.Success ), Tuple.Create( "Cancel", CaptureResult.Fail ), Tuple.Create( "Close application", CaptureResult.CloseApp ) } )
                    {
                        string file = Path.Combine( Root, "processing-" + Guid.NewGuid() + ".jpg" );
                        using ( var picture = new Bitmap( 200, 100 ) ) { picture.Save( file ); }
                        var destination = new Received();
                        Press( answer.Item1 );
                        // Processing runs on a task so this thread stays free for PumpUntil and
                        // the Press timer, which ticks here.
                        Task<CaptureResult> capture = Task.Run( () => worker.ProcessCaptured( file, destination ) );
                        PumpUntil( () => capture.IsCompleted, "the processed capture" );
                        Assert.Equal( answer.Item2, capture.Result );
                        Assert.Equal( answer.Item2 == CaptureResult.Success ? new Size( 100, 80 ) : Size.Empty, destination.Size );
                    }
                }
            }
            finally
            {
                CoreSettings.Default.EnableImageProcessing = false;
            }
        }

        class Received : ICaptureDestination
        {
            public Size Size;
            public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context ) { Size = context.Preview.Size; }
        }
    }
}
