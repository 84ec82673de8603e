/*
 * Keeps at most one camera connected and joins it to the Worker. ConnectCamera first closes any
 * open camera, opens the new one through the subclass and hands it to the Worker, whose NewResult
 * callback feeds frames into the preview observables. ConfigureWorker adds the rotation and
 * exposure processors and loads the saved rotation. A capture calls the subclass's ReleaseShutter,
 * has the Worker process the returned file on a thread-pool task, and publishes the outcome on
 * CaptureCompleted. Rotation changes are written to the settings as soon as they are made.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Mars.Common.Interfaces;
using Mars.Common.Logging;
using Mars.quariVia.Core.ImageProcessing;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Processors;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// What the camera programs' controllers share: the Worker with its rotation and exposure
    /// processors, the connected camera's life, the live frames while not paused, and the capture
    /// (the camera's picture, as a file, goes through the Worker to the destination on a
    /// background thread). A program opens its cameras and releases their shutters.
    /// </summary>
    public abstract class ApplicationControllerBase<TCameraInfo, TImageInfo> : IApplicationController where TCameraInfo : ICameraInfo
    {
        /// <summary>
        /// Gets the camera and the two processors; its NewResult event is subscribed in the
        /// constructor and not unsubscribed in this class.
        /// </summary>
        protected readonly Worker<TCameraInfo, TImageInfo> worker;
        protected readonly IStatusService statusService;
        private readonly RotationProcessor<TImageInfo> rotation = new RotationProcessor<TImageInfo>();
        private readonly ExposureControlProcessor<TImageInfo> exposureControl = new ExposureControlProcessor<TImageInfo>();
        private readonly Subject<Bitmap> nextPreviewFrame = new Subject<Bitmap>();
        private readonly Subject<Unit> previewStarted = new Subject<Unit>();
        private readonly Subject<CaptureResult> captureCompleted = new Subject<CaptureResult>();
        private readonly Subject<bool> cameraConnected = new Subject<bool>();
        protected readonly Subject<Unit> reconnectRequested = new Subject<Unit>();
        protected readonly Subject<Unit> imageCaptureRequested = new Subject<Unit>();
        private ICamera<TCameraInfo, TImageInfo> camera;
        /// <summary>
        /// Set by ConnectCamera before opening, so the first frame from the new camera raises
        /// PreviewStarted exactly once.
        /// </summary>
        private bool waitingForFirstFrame;
        /// <summary>
        /// Volatile so that a change made by Pause or Resume is seen by OnNewResult, which the
        /// Worker may call on another thread.
        /// </summary>
        private volatile bool paused;

        protected ApplicationControllerBase( Worker<TCameraInfo, TImageInfo> worker, IStatusService statusService )
        {
            this.worker = worker;
            this.statusService = statusService;
            worker.NewResult += OnNewResult;
        }

        public ICameraList CameraList { get; set; }
        public string CurrentCameraID { get; private set; }
        /// <summary>
        /// Connection state is only whether a camera is held; Stop clears it before closing, so
        /// this reads false during CloseCamera.
        /// </summary>
        public bool IsCameraConnected { get { return camera != null; } }
        public Size PreviewFrameSize { get; protected set; }
        public IObservable<Bitmap> NextPreviewFrame { get { return nextPreviewFrame; } }
        public IObservable<Unit> PreviewStarted { get { return previewStarted; } }
        public IObservable<CaptureResult> CaptureCompleted { get { return captureCompleted; } }
        public IObservable<bool> CameraConnected { get { return cameraConnected; } }
        public IObservable<Unit> ReconnectRequested { get { return reconnectRequested; } }
        public IObservable<Unit> ImageCaptureRequested { get { return imageCaptureRequested; } }

        protected ICamera<TCameraInfo, TImageInfo> Camera { get { return camera; } }

        /// <summary>Opens the camera and starts its stream.</summary>
        protected abstract ICamera<TCameraInfo, TImageInfo> OpenCamera( TCameraInfo cameraInfo );

        protected abstract void CloseCamera( ICamera<TCameraInfo, TImageInfo> openCamera );

        /// <summary>Releases the shutter; the picture comes back as a JPEG file, or null when none came.</summary>
        protected abstract void ReleaseShutter( Action<string> pictureFile );

        public void ConnectCamera( ICameraInfo cameraInfo )
        {
            // The old camera is closed, and false is published, before the new one is opened, so
            // two cameras are never held at once.
            Stop();
            waitingForFirstFrame = true;
            try
            {
                // An ICameraInfo that is not a TCameraInfo throws here inside the try, so it is
                // reported like a camera that failed to open.
                camera = OpenCamera( (TCameraInfo)cameraInfo );
            }
            catch ( Exception e )
            {
                Log.Error( "Cannot open camera " + cameraInfo.Name + ": " + e );
                // On failure camera stays null, and CurrentCameraID and the saved camera name keep
                // their previous values.
                cameraConnected.OnNext( false );
                return;
            }
            CurrentCameraID = cameraInfo.InternalName;
            // The chosen camera's name is saved right away.
            Settings.Default.CameraName = cameraInfo.InternalName;
            Settings.Default.Save();
            // The Worker only gets the camera once opening has succeeded.
            worker.SetCamera( camera );
            statusService.Update( string.Format( Resources.Status_Connected, cameraInfo.Name ) );
            cameraConnected.OnNext( true );
        }

        public void Stop()
        {
            // The field is cleared and the Worker detached before CloseCamera, so nothing reaches
            // the camera while it closes.
            ICamera<TCameraInfo, TImageInfo> closing = camera;
            // Stop with no camera does nothing and publishes nothing.
            if ( closing == null ) { return; }
            camera = null;
            worker.SetCamera( null );
            CloseCamera( closing );
            cameraConnected.OnNext( false );
        }

        /// <summary>
        /// The frame size is updated for every frame, even while paused.
        /// </summary>
        private void OnNewResult( Bitmap previewFrame, TImageInfo imageInfo )
        {
            PreviewFrameSize = previewFrame.Size;
            if ( waitingForFirstFrame )
            {
                waitingForFirstFrame = false;
                previewStarted.OnNext( Unit.Default );
            }
            // While paused the frame is disposed here; otherwise it is not disposed here, and
            // subscribers of NextPreviewFrame take it over.
            if ( paused ) { previewFrame.Dispose(); }
            else { nextPreviewFrame.OnNext( previewFrame ); }
        }

        /// <summary>
        /// Rotation is added before exposure control, so the Worker holds them in that order; the
        /// saved rotation and detector options are applied afterwards.
        /// </summary>
        public void ConfigureWorker()
        {
            worker.AddProcessor( rotation );
            worker.AddProcessor( exposureControl );
            ApplyRotationSettings();
            SetDetectorOptions();
        }

        public void EnableExposureControl( bool enable ) { exposureControl.IsEnabled = enable; }

        public void SetDetectorOptions() { DetectorOptions.Apply(); }

        /// <summary>
        /// Reads the rotation that SaveRotation stores as an int.
        /// </summary>
        public void ApplyRotationSettings() { rotation.Rotation = (Rotation)Settings.Default.Rotation; }

        /// <summary>
        /// Each turn or reset is saved at once, so the next ConfigureWorker or
        /// ApplyRotationSettings restores it.
        /// </summary>
        public void RotateLeft() { rotation.Turn( RotationDirection.Left ); SaveRotation(); }
        public void RotateRight() { rotation.Turn( RotationDirection.Right ); SaveRotation(); }
        public void RotationReset() { rotation.Rotation = Rotation.None; SaveRotation(); }

        private void SaveRotation()
        {
            Settings.Default.Rotation = (int)rotation.Rotation;
            Settings.Default.Save();
        }

        public virtual void UpdateAeAf()
        {
        }

        public void Pause() { paused = true; }
        public void Resume() { paused = false; }

        /// <summary>Starts a capture; it completes through CaptureCompleted, so this always answers false.</summary>
        public bool CaptureImage( ICaptureDestination destination )
        {
            // Processing runs on a thread-pool task so the shutter callback's thread is not held
            // up. A null file, or an exception from the Worker, gives CaptureResult.Fail, so each
            // callback publishes exactly one result.
            ReleaseShutter( file => Task.Run( () =>
            {
                CaptureResult result = CaptureResult.Fail;
                try
                {
                    if ( file != null ) { result = worker.ProcessCaptured( file, destination ); }
                }
                catch ( Exception e )
                {
                    Log.Error( "Capture failed: " + e );
                }
                captureCompleted.OnNext( result );
            } ) );
            return false;
        }

        /// <summary>A new temporary JPEG file's name for a capture; the Worker deletes the file.</summary>
        protected static string TemporaryJpeg()
        {
            // The GUID keeps each capture's file name unique in the temp folder.
            return Path.Combine( Path.GetTempPath(), "mars-capture-" + Guid.NewGuid() + ".jpg" );
        }

        /// <summary>Writes a picture to a new temporary JPEG file for the Worker.</summary>
        protected static string SaveTemporaryJpeg( Image picture )
        {
            string file = TemporaryJpeg();
            picture.Save( file, ImageFormat.Jpeg );
            return file;
        }
    }
}
