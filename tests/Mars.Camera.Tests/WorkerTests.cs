/*
 * Tests the frame pipeline of Worker with no device or window. A hand-made camera raises NewFrame
 * with bitmaps the test sends. Every processor is a Step that logs its name and paints pixel (0,
 * 0) red, so the log shows which processors ran and in what order, and the pixel shows which
 * bitmap they touched. WorkerWithSteps builds the same five-processor chain for both tests:
 * preview frames come in through SetCamera and out through NewResult, while captures go through
 * ProcessCaptured to a Destination that records the size it receives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Mars.Common.Cameras;
using Mars.Common.Interfaces;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Xunit;

namespace Mars.Camera.Tests
{
    [Collection( "ui" )]
    public class WorkerTests : UiTest
    {
        /// <summary>
        /// Raises NewFrame only when Send is called; CameraInfo is null, and PlayingStarted has an
        /// empty handler attached from the start, so it is never null.
        /// </summary>
        class Camera : ICamera<CameraInfo, ImageInfoBase>
        {
            public CameraInfo CameraInfo { get { return null; } }
            public event EventHandler<NewFrameEventArgs<CameraInfo, ImageInfoBase>> NewFrame;
            public event EventHandler<PlayingStartedEventArgs<CameraInfo, ImageInfoBase>> PlayingStarted = ( s, e ) => { };
            public void Send( Bitmap frame ) { NewFrame?.Invoke( this, new NewFrameEventArgs<CameraInfo, ImageInfoBase> { Frame = frame } ); }
        }

        class Step : ProcessorBase<ImageInfoBase>
        {
            private readonly string name;
            private readonly List<string> log;
            public Step( string name, ProcessorMode mode, List<string> log ) : base( mode ) { this.name = name; this.log = log; }
            public override void Process( ProcessorContext<ImageInfoBase> context )
            {
                log.Add( name );
                context.Preview.SetPixel( 0, 0, Color.Red );
            }
        }

        class Destination : ICaptureDestination
        {
            public Size Received;
            /// <summary>
            /// Keeps only the preview size, which is enough to check that the captured picture
            /// reached the destination at the file's size.
            /// </summary>
            public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context ) { Received = context.Preview.Size; }
        }

        /// <summary>
        /// The modes decide which runs include a step: preview frames should pass preview and both,
        /// captures should pass capture, both and post in that order, and disabled never runs even
        /// though it has both modes.
        /// </summary>
        static Worker<CameraInfo, ImageInfoBase> WorkerWithSteps( List<string> log )
        {
            var worker = new Worker<CameraInfo, ImageInfoBase>( null, null, null, null );
            worker.AddProcessor( new Step( "preview", ProcessorMode.Preview, log ) );
            worker.AddProcessor( new Step( "capture", ProcessorMode.Capturing, log ) );
            worker.AddProcessor( new Step( "disabled", ProcessorMode.Preview | ProcessorMode.Capturing, log ) { IsEnabled = false } );
            worker.AddProcessor( new Step( "both", ProcessorMode.Preview | ProcessorMode.Capturing, log ) );
            worker.AddProcessor( new Step( "post", ProcessorMode.CapturingPostProcess, log ) );
            return worker;
        }

        [Fact]
        public void PreviewFramesGoThroughTheEnabledPreviewProcessorsInOrder()
        {
            var log = new List<string>();
            var worker = WorkerWithSteps( log );
            var camera = new Camera();
            worker.SetCamera( camera );
            Bitmap shown = null;
            // NewResult hands over the processed frame, which is kept so its red pixel can be
            // checked.
            worker.NewResult += ( frame, info ) => shown = frame;
            using ( var frame = new Bitmap( 8, 6 ) ) { camera.Send( frame ); }
            Assert.Equal( new[] { "preview", "both" }, log );
            Assert.Equal( Color.Red.ToArgb(), shown.GetPixel( 0, 0 ).ToArgb() );
            // The source stored in LastResult keeps its original pixel, so the processors painted
            // a different bitmap from the one kept as the source.
            Assert.NotEqual( Color.Red.ToArgb(), worker.LastResult.Source.GetPixel( 0, 0 ).ToArgb() );
            // After the camera is detached, a further frame adds nothing, and the log stays at the
            // two preview entries.
            worker.SetCamera( null );
            camera.Send( new Bitmap( 8, 6 ) );
            Assert.Equal( 2, log.Count );
        }

        [Fact]
        public void CaptureRunsCapturingThenPostProcessorsAndDeletesBothFiles()
        {
            var log = new List<string>();
            string file = Path.Combine( Root, "capture-" + Guid.NewGuid() + ".jpg" );
            // Writes a real 40 by 30 JPEG under Root for ProcessCaptured to read.
            using ( var picture = new Bitmap( 40, 30 ) ) { picture.Save( file, ImageFormat.Jpeg ); }
            var destination = new Destination();
            Assert.Equal( CaptureResult.Success, WorkerWithSteps( log ).ProcessCaptured( file, destination ) );
            Assert.Equal( new[] { "capture", "both", "post" }, log );
            Assert.Equal( new Size( 40, 30 ), destination.Received );
            // Processing consumes the capture: both the JPEG and the .prw file of the same name
            // are expected gone afterwards.
            Assert.False( File.Exists( file ) );
            Assert.False( File.Exists( Path.ChangeExtension( file, ".prw" ) ) );
        }
    }
}
