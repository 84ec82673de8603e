/*
 * Takes live frames from a camera and captured image files, runs the registered processors over
 * them, and passes the results on. Each camera frame is cloned into lastResult, run through the
 * Preview processors, and published as a further clone through NewResult. A captured file is
 * loaded twice, as Source and Preview, then goes through the Capturing processors, optional image
 * processing with a modal dialog on the UI scheduler, and the CapturingPostProcess processors
 * before reaching the destination. The shared syncRoot lock guards camera and lastResult and keeps
 * frame handling and capture processing from running at the same time.
 */
using System.Reactive.Concurrency;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Mars.Common.Interfaces;
using Mars.Common.Logging;
using Mars.Common.Tools;
using Mars.quariVia.Core.Concurrency;
using Mars.quariVia.Core.Messaging;
using Mars.quariVia.Core.Processors;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;
using ImageProcessorModule;

namespace Mars.quariVia.Core.Processing
{
    public class Worker<TCameraInfo, TImageInfo> where TCameraInfo : ICameraInfo
    {
        /// <summary>
        /// Held by SetCamera, CameraNewFrame, ProcessCaptured and LastResult, and exposed through
        /// SyncRoot so callers can join the same lock.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Settings are read at each use, so option changes apply to the next frame or capture
        /// without rebuilding the worker.
        /// </summary>
        private readonly Settings coreSettings = Settings.Default;
        private readonly IAuthorizationService authService;
        private readonly IMessagingService messagingService;
        private readonly IScheduler uiScheduler;
        /// <summary>
        /// One list serves every pass; ApplyProcessors picks members per pass by IsEnabled and
        /// Mode.
        /// </summary>
        private readonly List<ProcessorBase<TImageInfo>> processors = new List<ProcessorBase<TImageInfo>>();
        private readonly Func<ImageProcessor, ImageProcessorForm> imageProcessorFormFactory;
        private ICamera<TCameraInfo, TImageInfo> camera;
        /// <summary>
        /// Owns its Source and Preview bitmaps until the next frame arrives and CameraNewFrame
        /// disposes them.
        /// </summary>
        private ProcessorContext<TImageInfo> lastResult;
        /// <summary>
        /// Raised from CameraNewFrame while the lock is still held.
        /// </summary>
        public event WorkerResultHandler<TImageInfo> NewResult;

        public Worker( IAuthorizationService authService, IMessagingService messagingService, IScheduler uiScheduler, Func<ImageProcessor, ImageProcessorForm> imageProcessorFormFactory )
        {
            this.authService = authService;
            this.messagingService = messagingService;
            this.uiScheduler = uiScheduler;
            this.imageProcessorFormFactory = imageProcessorFormFactory;
        }

        private void CameraPlayingStarted( object sender, PlayingStartedEventArgs<TCameraInfo, TImageInfo> eventArgs )
        {
            foreach ( var processor in processors )
                processor.CameraPlayingStarted();
        }

        private void CameraNewFrame( object sender, NewFrameEventArgs<TCameraInfo, TImageInfo> eventArgs )
        {
            // Taking the lock means the frame cannot be replaced while a capture is processed or
            // while a caller holding SyncRoot uses LastResult.
            lock ( SyncRoot )
            {
                // Only the latest frame's pair of bitmaps is kept; on the first frame lastResult
                // is null and nothing is freed.
                if ( lastResult != null )
                {
                    lastResult.Source.Dispose();
                    lastResult.Preview.Dispose();
                }

                // Cloning keeps lastResult from sharing the Bitmap object the camera passed in the
                // event.
                var newBitmap = (Bitmap)eventArgs.Frame.Clone();
                // Preview is a second clone of Source, so preview processors can draw on it while
                // Source stays unchanged.
                lastResult = new ProcessorContext<TImageInfo>
                {
                    Source = newBitmap,
                    Preview = (Bitmap)newBitmap.Clone(),
                    ImageInfo = eventArgs.ImageInfo
                };

                ApplyProcessors( lastResult, ProcessorMode.Preview );

                // A local copy guards against a subscriber leaving between the check and the call;
                // each subscriber call gets a fresh clone that the worker never disposes.
                var handler = NewResult;
                if ( handler != null )
                    handler( (Bitmap)lastResult.Preview.Clone(), eventArgs.ImageInfo );
            }
        }

        public void AddProcessor( ProcessorBase<TImageInfo> processor )
        {
            processors.Add( processor );
        }

        public void SetCamera( ICamera<TCameraInfo, TImageInfo> newCamera )
        {
            // Swapping under the lock keeps a frame from the old camera from being handled halfway
            // through the change.
            lock ( syncRoot )
            {
                // Detaching first stops the old camera's frames from reaching this worker.
                if ( camera != null )
                {
                    camera.NewFrame -= CameraNewFrame;
                    camera.PlayingStarted -= CameraPlayingStarted;
                }

                camera = newCamera;
                // Passing null leaves the worker detached from any camera.
                if ( camera == null )
                    return;

                camera.NewFrame += CameraNewFrame;
                camera.PlayingStarted += CameraPlayingStarted;
            }
        }

        private void ApplyProcessors( ProcessorContext<TImageInfo> context, ProcessorMode mode )
        {
            // Every processor receives the same context object, so later processors see earlier
            // changes; a processor with Mode Capturing only is skipped when mode is Preview.
            processors.Where( processor => processor.IsEnabled )
                      .Where( processor => processor.Mode.HasFlag( mode ) )
                      .ForEach( processor => processor.Process( context ) );
        }

        private CaptureResult ProcessCapturedImageProcessing( ProcessorContext<TImageInfo> context )
        {
            // The stored setting is cast directly to ImageProcessorMode; zero gives
            // default(ImageProcessorMode).
            var imageProcessingMode = (ImageProcessorMode)coreSettings.ProcessingWindowMode;
            // For example, with processing enabled, face detection off and a non-default mode,
            // nothing runs and the result is Success.
            bool doImageProcessing =
                coreSettings.EnableImageProcessing &&
                (coreSettings.EnableFaceDetection || imageProcessingMode == default( ImageProcessorMode ));
            if ( !doImageProcessing )
                return CaptureResult.Success;

            // The processor works on the current Preview and is disposed at the end of the block,
            // after its result has been cloned out.
            using ( var imageProcessor = new ImageProcessor( context.Preview ) { Mode=imageProcessingMode } )
            {
                if ( imageProcessor.NeedManualProcess() )
                {
                    // ScheduleAndWait shows the dialog on the UI thread and blocks this thread
                    // until the dialog closes. The lock taken by ProcessCaptured is held
                    // meanwhile, so new frames wait too.
                    uiScheduler.ScheduleAndWait( () =>
                    {
                        using ( var processingForm = imageProcessorFormFactory( imageProcessor ) )
                        {
                            // Lets the dialog's set-as-default button save processor settings,
                            // gated by admin rights.
                            processingForm.SetAsDefaultPressed += ProcessingFormSetAsDefaultPressed;
                            processingForm.ShowDialog();
                        }
                    } );

                    // CloseApp maps to CaptureResult.CloseApp; any other non-success result maps
                    // to Fail.
                    if ( imageProcessor.ProcessingResult != ImageProcessorResult.Success )
                        return imageProcessor.ProcessingResult == ImageProcessorResult.CloseApp ? CaptureResult.CloseApp : CaptureResult.Fail;
                }

                // The clone outlives the disposal of imageProcessor; ProcessCaptured disposes it
                // after the destination has received it.
                context.Preview = imageProcessor.CloneProcessedImage();
                if ( context.Preview == null )
                {
                    Log.Warn( "ProcessCaptured: context.Preview == null" );
                    return CaptureResult.Fail;
                }
            }

            return CaptureResult.Success;
        }

        public CaptureResult ProcessCaptured( string fileName, ICaptureDestination destination )
        {
            lock ( syncRoot )
            {
                try
                {
                    // For example, "shot.jpg" gives "shot.prw" in the same folder.
                    var newName = Path.ChangeExtension( fileName, ".prw" );
                    // File.Copy throws if the target already exists; the outer finally still
                    // deletes the captured file, and the exception propagates.
                    File.Copy( fileName, newName );

                    try
                    {
                        // Two files give two independent bitmaps. The usings dispose them before
                        // the finally blocks run, which releases the file locks that
                        // Image.FromFile holds so the deletes can succeed.
                        using ( var preview = (Bitmap)Image.FromFile( newName ) )
                        using ( var origin = (Bitmap)Image.FromFile( fileName ) )
                        {
                            // PropertyItems carries the original file's metadata through to the
                            // destination.
                            var context = new ProcessorContext<TImageInfo>
                            {
                                Source = origin,
                                Preview = preview,
                                PropertyItems = origin.PropertyItems
                            };

                            // The pass order is fixed: Capturing, then image processing, then
                            // CapturingPostProcess, then the destination.
                            ApplyProcessors( context, ProcessorMode.Capturing );

                            if ( coreSettings.EnableImageProcessing )
                            {
                                var processingResult = ProcessCapturedImageProcessing( context );
                                // A Fail or CloseApp result returns at once, so post-process
                                // processors and the destination are skipped.
                                if ( !processingResult.IsSuccessful() )
                                    return processingResult;
                            }

                            ApplyProcessors( context, ProcessorMode.CapturingPostProcess );

                            destination.Receive( context );

                            // A processed clone that replaced the preview is not freed by the usings.
                            if ( context.Preview != preview ) context.Preview.Dispose();

                            return CaptureResult.Success;
                        }
                    }
                    catch ( ExternalException )
                    {
                        // GDI+ load failures are reported to the user and not rethrown, so the
                        // call then reaches the final return below, which reports the failure.
                        messagingService.Error( Resources.LoadFileError );
                    }
                    finally
                    {
                        // The preview copy is deleted first and the captured file second; a failed
                        // delete is logged and shown to the user but never thrown.
                        if ( !IOUtils.TryDeleteFile( newName ) )
                        {
                            Log.Warn( "Cann't delete file: " + newName );
                            Errors.ShowCanntDeleteFile( newName );
                        }
                    }
                }
                finally
                {
                    // Runs in every outcome, success included, so the captured file never survives
                    // this call.
                    if ( !IOUtils.TryDeleteFile( fileName ) )
                    {
                        Log.Warn( "Cann't delete file: " + fileName );
                        Errors.ShowCanntDeleteFile( fileName );
                    }
                }
            }

            return CaptureResult.Fail;
        }

        /// <summary>
        /// Callers that lock on this object while using LastResult keep CameraNewFrame from
        /// disposing that result's bitmaps.
        /// </summary>
        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public ProcessorContext<TImageInfo> LastResult
        {
            // Returns the same instance that CameraNewFrame later disposes, not a copy.
            get { lock ( syncRoot ) return lastResult; }
        }

        /// <summary>
        /// Settings are saved only when RequestAdminRights returns true; otherwise the press is
        /// ignored.
        /// </summary>
        void ProcessingFormSetAsDefaultPressed( object sender, ImageProcessorEventArgs e )
        {
            if ( !authService.RequestAdminRights() )
                return;
            e.ImageProcessor.SaveSettings();
        }
    }
}
