/*
 * Opens a camera through the RemoteCamera SDK and keeps ParametersData in step with it: the choice
 * lists and the zoom range are read once, current values are reread after every change from either
 * side, and viewfinder frames are passed on as new-frame events. Handlers are attached before the
 * viewfinder starts, so the first frame also raises PlayingStarted.
 */
using System.Drawing;
using PsSdk;

namespace Mars.quariVia.Ps.Camera
{
    /// <summary>The camera through its remote-control SDK.</summary>
    public class PsCamera : AbstractCamera
    {
        private readonly RemoteCamera sdk;
        private bool started;

        public PsCamera( CameraInfo cameraInfo )
        {
            CameraInfo = cameraInfo;
            sdk = new RemoteCamera();
            ParametersData = new ParametersData
            {
                ResolutionList = new ParameterList( sdk.Values( "Resolution" ) ),
                ImageQualityList = new ParameterList( sdk.Values( "ImageQuality" ) ),
                WhiteBalanceList = new ParameterList( sdk.Values( "WhiteBalance" ) ),
                FlashModeList = new ParameterList( sdk.Values( "FlashMode" ) ),
                RedEyeLampList = new ParameterList( sdk.Values( "RedEyeLamp" ) ),
                MaxZoom = sdk.MaxZoom,
            };
            // A saved red-eye lamp setting is applied before the first read, so the form shows it
            // as the camera's value.
            if ( PsSettings.Default.RedEyeLamp.Length > 0 ) { sdk.Set( "RedEyeLamp", PsSettings.Default.RedEyeLamp ); }
            ReadValues();
            sdk.Changed += name =>
            {
                ReadValues();
                ParametersData.OnPropertyChangedByCamera();
            };
            sdk.ViewfinderFrame += frame =>
            {
                // PlayingStarted is raised once per camera object, on its first frame.
                if ( !started )
                {
                    started = true;
                    OnPlayingStarted();
                }
                OnNewFrame( frame );
            };
            sdk.StartViewfinder();
        }

        public override CameraInfo CameraInfo { get; }
        public override int BatteryLevel { get { return sdk.BatteryLevel; } }

        private void ReadValues()
        {
            ParametersData p = ParametersData;
            p.Zoom_Gui = sdk.Zoom;
            p.Resolution_Gui = sdk.Get( "Resolution" );
            p.ImageQuality_Gui = sdk.Get( "ImageQuality" );
            p.WhiteBalance_Gui = sdk.Get( "WhiteBalance" );
            p.FlashMode_Gui = sdk.Get( "FlashMode" );
            p.RedEyeLamp_Gui = sdk.Get( "RedEyeLamp" );
        }

        public override void SetParam( ParametersData.ParametersId id, object value )
        {
            switch ( id )
            {
                case ParametersData.ParametersId.Zoom:
                    sdk.Zoom = (int)value;
                    break;
                case ParametersData.ParametersId.RedEyeLamp_save:
                    // Only stores the choice; it reaches the camera when the next PsCamera is
                    // constructed.
                    PsSettings.Default.RedEyeLamp = (string)value;
                    PsSettings.Default.Save();
                    break;
                default:
                    // Other ids are sent by enum name, so Resolution, ImageQuality, WhiteBalance,
                    // FlashMode and RedEyeLamp must match the SDK's parameter names; values other
                    // than the zoom must be strings or the cast throws.
                    sdk.Set( id.ToString(), (string)value );
                    break;
            }
            // Rereading shows what the camera actually accepted rather than what was asked for.
            ReadValues();
            ParametersData.OnPropertyChangedByCamera();
        }

        public override void Release( string jpegFile ) { sdk.Release( jpegFile ); }

        public override void UpdateAeAf() { sdk.AutoExposureFocus(); }

        public override void Dispose()
        {
            sdk.Dispose();
            base.Dispose();
        }
    }
}
