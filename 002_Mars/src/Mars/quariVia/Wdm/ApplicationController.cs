/*
 * Connects a DirectShow capture device, through AForge, to the Worker's camera interface.
 * OpenCamera builds the device, picks its resolutions from the saved settings, subscribes to its
 * snapshot and stop events and wraps it in a WdmCamera that forwards every video frame.
 * CloseCamera detaches those handlers and stops the device. ReleaseShutter either saves the latest
 * processed frame or triggers a hardware snapshot, and in that case it parks the callback in
 * pendingCapture until OnSnapshot or a lost device takes it. The device and pendingCapture fields
 * are shared between the controller's calls and the device's callbacks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using AForge.Video;
using AForge.Video.DirectShow;
using Mars.Common.Cameras;
using Mars.Common.Interfaces;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Wdm.Properties;

namespace Mars.quariVia.Wdm
{
    /// <summary>A video input device as the Worker's camera.</summary>
    class WdmCamera : ICamera<CameraInfo, ImageInfoBase>
    {
        /// <summary>
        /// This flag is set on the first frame, so PlayingStarted is raised at most once for each
        /// WdmCamera.
        /// </summary>
        private bool started;

        public WdmCamera( CameraInfo cameraInfo, VideoCaptureDevice device )
        {
            CameraInfo = cameraInfo;
            device.NewFrame += OnNewFrame;
        }

        public CameraInfo CameraInfo { get; }
        public event EventHandler<NewFrameEventArgs<CameraInfo, ImageInfoBase>> NewFrame;
        public event EventHandler<PlayingStartedEventArgs<CameraInfo, ImageInfoBase>> PlayingStarted;

        private void OnNewFrame( object sender, AForge.Video.NewFrameEventArgs e )
        {
            if ( !started )
            {
                started = true;
                PlayingStarted?.Invoke( this, new PlayingStartedEventArgs<CameraInfo, ImageInfoBase> { CameraInfo = CameraInfo } );
            }
            // The size is read from each frame itself, so ImageInfo follows the resolution the
            // device actually delivers.
            NewFrame?.Invoke( this, new NewFrameEventArgs<CameraInfo, ImageInfoBase> { Frame = e.Frame, ImageInfo = new ImageInfoBase { FrameSize = e.Frame.Size } } );
        }
    }

    /// <summary>
    /// Drives a DirectShow video device: opens it at the kept resolutions, captures the device's
    /// snapshot (or a video frame when UseVideoForCapture is set or it has no snapshots), turns a
    /// snapshot nobody asked for (the camera's button) into a capture request, and asks for a
    /// reconnect when the device is lost.
    /// </summary>
    public class ApplicationController : ApplicationControllerBase<CameraInfo, ImageInfoBase>
    {
        private VideoCaptureDevice device;
        /// <summary>
        /// Holds the callback of a capture that waits for a hardware snapshot. It is taken with
        /// Interlocked.Exchange, so either the snapshot or a lost device completes it, never both.
        /// </summary>
        private Action<string> pendingCapture;

        public ApplicationController( Worker<CameraInfo, ImageInfoBase> worker, IStatusService statusService ) : base( worker, statusService ) { }

        public Size LiveViewSize { get; private set; }

        /// <summary>
        /// This reads device, so it is only evaluated after ReleaseShutter's null check. It is true
        /// when OpenCamera left snapshots off, either because the setting forced video or because
        /// the device offers no snapshot capability.
        /// </summary>
        private bool CapturesVideo { get { return Settings.Default.UseVideoForCapture || !device.ProvideSnapshots || device.SnapshotResolution == null; } }

        protected override ICamera<CameraInfo, ImageInfoBase> OpenCamera( CameraInfo cameraInfo )
        {
            device = new VideoCaptureDevice( cameraInfo.InternalName );
            // The saved size must match exactly, otherwise the first listed capability is used.
            // With the default 0, 0 nothing matches, so a fresh install takes the first
            // capability.
            device.VideoResolution = device.VideoCapabilities.FirstOrDefault( c => c.FrameSize == Settings.Default.VideoResolution ) ?? device.VideoCapabilities.FirstOrDefault();
            if ( !Settings.Default.UseVideoForCapture && device.SnapshotCapabilities.Length > 0 )
            {
                // Snapshots follow the same fallback. This block only runs when the device lists
                // at least one capability, so index 0 exists.
                device.SnapshotResolution = device.SnapshotCapabilities.FirstOrDefault( c => c.FrameSize == Settings.Default.SnapshotResolution ) ?? device.SnapshotCapabilities[0];
                device.ProvideSnapshots = true;
            }
            device.SnapshotFrame += OnSnapshot;
            device.PlayingFinished += OnPlayingFinished;
            var camera = new WdmCamera( cameraInfo, device );
            PreviewFrameSize = device.VideoResolution.FrameSize;
            // The device starts only after every handler is attached, so no early frame or
            // snapshot goes unhandled.
            device.Start();
            return camera;
        }

        protected override void CloseCamera( ICamera<CameraInfo, ImageInfoBase> openCamera )
        {
            // Clearing the field first makes ReleaseShutter and the settings views see no device
            // during shutdown. Detaching PlayingFinished before SignalToStop keeps this stop from
            // reaching OnPlayingFinished.
            VideoCaptureDevice closing = device;
            device = null;
            closing.PlayingFinished -= OnPlayingFinished;
            closing.SnapshotFrame -= OnSnapshot;
            closing.SignalToStop();
            closing.WaitForStop();
        }

        private void OnPlayingFinished( object sender, ReasonToFinishPlaying reason )
        {
            // Other reasons, such as StoppedByUser during CloseCamera, are ignored.
            if ( reason != ReasonToFinishPlaying.DeviceLost ) { return; }
            // The lost device is closed, off its own thread, so that the camera shows as disconnected
            // and comes back by itself when it is plugged in again; a capture waiting for it ends.
            Interlocked.Exchange( ref pendingCapture, null )?.Invoke( null );
            Task.Run( () =>
            {
                Stop();
                statusService.Update( Core.Properties.Resources.Status_NoCamera );
                reconnectRequested.OnNext( Unit.Default );
            } );
        }

        protected override void ReleaseShutter( Action<string> pictureFile )
        {
            // With no open device, the caller gets null at once instead of waiting.
            if ( device == null ) { pictureFile( null ); return; }
            if ( CapturesVideo )
            {
                string file = null;
                // Locking worker.SyncRoot keeps LastResult from changing while its source image is
                // saved. With no result yet, the callback receives null.
                lock ( worker.SyncRoot )
                {
                    if ( worker.LastResult != null ) { file = SaveTemporaryJpeg( worker.LastResult.Source ); }
                }
                pictureFile( file );
                return;
            }
            // The callback is stored before the trigger, so the snapshot that arrives on the
            // device's thread finds it. It is invoked from there, not here.
            pendingCapture = pictureFile;
            device.SimulateTrigger();
        }

        private void OnSnapshot( object sender, AForge.Video.NewFrameEventArgs e )
        {
            // Exchange takes the callback and clears it in one step. A snapshot that arrives with
            // nothing pending is raised as a capture request instead.
            Action<string> pending = Interlocked.Exchange( ref pendingCapture, null );
            if ( pending != null ) { pending( SaveTemporaryJpeg( e.Frame ) ); }
            else { imageCaptureRequested.OnNext( Unit.Default ); }
        }

        public void ShowCameraFormat( Action<VideoCaptureDevice> show )
        {
            // Does nothing while no camera is open.
            if ( device != null ) { show( device ); }
        }

        public void ShowCameraSettings( IntPtr parent )
        {
            device?.DisplayPropertyPage( parent );
        }

        public void SetLiveViewSize( Size size )
        {
            // The value is only stored here; this class never reads it.
            LiveViewSize = size;
        }
    }
}
