/*
 * Tests the camera settings form and the PS program against a camera double that records each
 * SetParam call in Sent. The form tests call SetCamera, change controls found by name through
 * Find, then compare Sent and the controls' items and selection with the camera's ParametersData.
 * The last test builds the PS program's Autofac container and shows its main form. It then pumps
 * the message loop until the camera connects, captures into a recording destination and checks the
 * preview size it received.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Forms;
using Autofac;
using Gui.Ps;
using Mars.Common.Profiles;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Ps;
using Mars.quariVia.Ps.Camera;
using Xunit;

namespace Mars.Camera.Tests
{
    [Collection( "ui" )]
    public class PsTests : UiTest
    {
        /// <summary>A camera that keeps what it is sent; "changed on the camera" is its own call.</summary>
        class FakeCamera : AbstractCamera
        {
            /// <summary>
            /// Each SetParam call appends the parameter id's name, "=" and the value, so assertions
            /// check both the order and the count of sends.
            /// </summary>
            public readonly List<string> Sent = new List<string>();

            /// <summary>
            /// The resolution argument becomes Resolution_Gui. Every other setting starts fixed,
            /// with Zoom_Gui 3 of MaxZoom 12 and quality at Superfine, the last item of its list.
            /// </summary>
            public FakeCamera( string resolution )
            {
                ParametersData = new ParametersData
                {
                    ResolutionList = new ParameterList( new[] { "640x480", "1024x768", "1600x1200" } ),
                    ImageQualityList = new ParameterList( new[] { "Normal", "Fine", "Superfine" } ),
                    WhiteBalanceList = new ParameterList( new[] { "Auto", "Cloudy" } ),
                    FlashModeList = new ParameterList( new[] { "Off", "On" } ),
                    RedEyeLampList = new ParameterList( new[] { "Off", "On" } ),
                    MaxZoom = 12, Zoom_Gui = 3, Resolution_Gui = resolution, ImageQuality_Gui = "Superfine",
                    WhiteBalance_Gui = "Auto", FlashMode_Gui = "Off", RedEyeLamp_Gui = "Off",
                };
            }

            public override CameraInfo CameraInfo { get { return null; } }
            public override int BatteryLevel { get { return 50; } }
            /// <summary>
            /// Only records the call and never writes ParametersData, so a test must write a
            /// camera-side value itself.
            /// </summary>
            public override void SetParam( ParametersData.ParametersId id, object value ) { Sent.Add( id + "=" + value ); }
            public override void Release( string jpegFile ) { }
            public override void UpdateAeAf() { }
        }

        /// <summary>
        /// Searches all descendants for that control name. Single throws on zero or several
        /// matches, and the cast throws on a different control type, so a renamed or retyped
        /// control fails the test at once.
        /// </summary>
        static T Find<T>( Control parent, string name ) where T : Control { return (T)parent.Controls.Find( name, true ).Single(); }

        [Fact]
        public void SettingsFormShowsTheCameraAndSendsOnlyTheUsersChanges()
        {
            // A 1600x1200 camera keeps Superfine in the quality list, so the form is expected to
            // send nothing while it fills itself.
            var camera = new FakeCamera( "1600x1200" );
            using ( var form = new CameraSettingsForm() )
            {
                form.SetCamera( camera );
                var zoom = Find<TrackBar>( form, "tbZoom" );
                // Maximum follows MaxZoom 12 and Value follows Zoom_Gui 3. LargeChange and
                // TickFrequency are both expected to be 2.
                Assert.Equal( new[] { 12, 2, 2, 3 }, new[] { zoom.Maximum, zoom.LargeChange, zoom.TickFrequency, zoom.Value } );
                Assert.Equal( "Superfine", Find<ComboBox>( form, "cbImageQuality" ).SelectedItem );
                // Filling the controls from the camera must not count as a change, so Sent stays
                // empty.
                Assert.Empty( camera.Sent );

                // The combo choice is expected to send WhiteBalance=Cloudy, while moving the zoom
                // bar to 5 adds nothing to Sent.
                Find<ComboBox>( form, "cbWhiteBalance" ).SelectedItem = "Cloudy";
                zoom.Value = 5;
                Assert.Equal( new[] { "WhiteBalance=Cloudy" }, camera.Sent );
                // Simulates a change made on the camera by writing the value and raising the
                // change event. The combo must then show Auto while Sent keeps its single entry,
                // so camera-side updates are not sent back.
                camera.ParametersData.WhiteBalance_Gui = "Auto";
                camera.ParametersData.OnPropertyChangedByCamera();
                Assert.Equal( "Auto", Find<ComboBox>( form, "cbWhiteBalance" ).SelectedItem );
                Assert.Single( camera.Sent );

                // Locking must disable the zoom bar and the red-eye combo.
                form.SetLocked( true );
                Assert.False( zoom.Enabled );
                Assert.False( Find<ComboBox>( form, "cbRedEyeCorr" ).Enabled );

                form.SetLocked( false );
                // After the camera is disposed, choosing a flash mode must not reach it, so Sent
                // still holds one entry.
                camera.Dispose();
                Find<ComboBox>( form, "cbFlashMode" ).SelectedItem = "On";
                Assert.Single( camera.Sent );
            }
        }

        [Fact]
        public void SuperfineOnlyWhereTheResolutionAllowsIt()
        {
            // At 1024x768 the list is expected to shrink to Normal and Fine. The form then selects
            // Fine and sends ImageQuality=Fine, the only send in this test.
            var small = new FakeCamera( "1024x768" );
            using ( var form = new CameraSettingsForm() )
            {
                form.SetCamera( small );
                var quality = Find<ComboBox>( form, "cbImageQuality" );
                Assert.Equal( new[] { "Normal", "Fine" }, quality.Items.Cast<string>() );
                Assert.Equal( "Fine", quality.SelectedItem );
                Assert.Equal( new[] { "ImageQuality=Fine" }, small.Sent );
                // Setting a 1600x1200 camera on the same form must bring Superfine back into the
                // same combo.
                form.SetCamera( new FakeCamera( "1600x1200" ) );
                Assert.Contains( "Superfine", quality.Items.Cast<string>() );
            }
        }

        [Fact]
        public void LoweringTheResolutionInTheFormTakesSuperfineAway()
        {
            // Uses a PsCamera opened by the SDK's remote camera name instead of the double, so the
            // last assert reads back what the form wrote into that camera's ParametersData.
            using ( var camera = new PsCamera( new CameraInfo( PsSdk.RemoteCamera.Name ) ) )
            using ( var form = new CameraSettingsForm() )
            {
                form.SetCamera( camera );
                var quality = Find<ComboBox>( form, "cbImageQuality" );
                // Superfine is chosen while the resolution still allows it. Then 640x480 must
                // remove it and fall back to Fine, both in the combo and in ImageQuality_Gui.
                quality.SelectedItem = "Superfine";
                Find<ComboBox>( form, "cbResolution" ).SelectedItem = "640x480";
                Assert.Equal( new[] { "Normal", "Fine" }, quality.Items.Cast<string>() );
                Assert.Equal( "Fine", quality.SelectedItem );
                Assert.Equal( "Fine", camera.ParametersData.ImageQuality_Gui );
            }
        }

        [Fact]
        public void PsProgramConnectsCapturesThroughTheShutterAndRunsAeAf()
        {
            // Registers the core module with no arguments, then the PS GUI module with PC device
            // and PS product information and both modules' app settings.
            var builder = new ContainerBuilder();
            builder.RegisterModule( new CoreModule( new string[0] ) );
            builder.RegisterModule( new PsGuiModule( new ApplicationInformation( DeviceType.Pc, ProductType.Ps, 0xff, new ModuleAppSettings[] { new CoreModuleAppSettings(), new PSModuleAppSettings() } ) ) );
            using ( IContainer container = builder.Build() )
            {
                var form = container.Resolve<Mars.quariVia.Core.UI.MainForm>();
                var presenter = (MainFormPresenter)container.Resolve<Mars.quariVia.Core.UI.IMainFormPresenter>();
                var controller = container.Resolve<Mars.quariVia.Ps.ApplicationController>();
                // The presenter gets the form before it is shown. The pumps then wait, up to the
                // default 20 seconds each, for connection plus capture to file, and then for a
                // battery text in the info bar.
                presenter.SetMainForm( form );
                form.Show();
                PumpUntil( () => presenter.IsCameraConnected && presenter.IsCaptureToFileEnabled, "the PS camera" );
                PumpUntil( () => ( (Mars.quariVia.Core.UI.InfoBar.IInfoBarControls)form ).BatteryLevelStatus.Text.StartsWith( "Battery" ), "the battery level" );

                var destination = new Recorder();
                // The result is filled by the CaptureCompleted subscription and awaited by
                // pumping. Success and a 1600x1200 preview are expected.
                CaptureResult? result = null;
                controller.CaptureCompleted.Subscribe( r => result = r );
                controller.CaptureImage( destination );
                PumpUntil( () => result != null, "the released picture" );
                Assert.Equal( CaptureResult.Success, result );
                Assert.Equal( new Size( 1600, 1200 ), destination.Received );

                // After UpdateAeAf the command must still be enabled. Toggling camera settings
                // must leave exactly one CameraSettingsForm open.
                presenter.UpdateAeAf();
                Assert.True( presenter.IsUpdateAeAfEnabled );
                presenter.ToggleCameraSettings();
                Assert.Single( System.Windows.Forms.Application.OpenForms.OfType<CameraSettingsForm>() );
                form.Close();
            }
        }

        /// <summary>
        /// Keeps the preview size of the last context it received, which the capture test compares
        /// with 1600x1200.
        /// </summary>
        class Recorder : ICaptureDestination
        {
            public Size Received;
            public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context ) { Received = context.Preview.Size; }
        }
    }
}
