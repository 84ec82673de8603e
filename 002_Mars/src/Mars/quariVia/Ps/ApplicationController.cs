/*
 * Connects the PS camera SDK to the shared application controller: CameraList polls the SDK for
 * connected cameras, and ApplicationController opens a PsCamera for the chosen one, disposes it on
 * close, and passes shutter and AE/AF requests to it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Mars.Common.Interfaces;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Ps.Camera;
using PsSdk;

namespace Mars.quariVia.Ps
{
    /// <summary>The PS cameras the SDK finds; one that comes back is announced as found and ready.</summary>
    public class CameraList : ICameraList
    {
        public CameraList()
        {
            // Polls every 2 seconds; DistinctUntilChanged and Skip(1) drop the first reading and
            // any repeats, so readings of absent, absent, present, present give one arrival, and a
            // camera already present at the first poll is not announced.
            IObservable<bool> arrivals = Observable.Interval( TimeSpan.FromSeconds( 2 ) ).Select( _ => RemoteCamera.Connected().Length > 0 )
                .DistinctUntilChanged().Skip( 1 ).Where( present => present ).Publish().RefCount();
            // Both observables share one poll through Publish().RefCount(), which starts on the
            // first subscription and stops when the last one ends.
            CameraFound = arrivals;
            CameraReady = arrivals.Select( _ => Unit.Default );
        }

        public IObservable<bool> CameraFound { get; }
        public IObservable<Unit> CameraReady { get; }

        public ReadOnlyCollection<ICameraInfo> Get()
        {
            return RemoteCamera.Connected().Select( name => (ICameraInfo)new CameraInfo( name ) ).ToList().AsReadOnly();
        }
    }

    /// <summary>Drives the PS camera: its viewfinder is the live view, its shutter the capture, and AE/AF runs on the camera.</summary>
    public class ApplicationController : ApplicationControllerBase<CameraInfo, ImageInfo>
    {
        public ApplicationController( Worker<CameraInfo, ImageInfo> worker, IStatusService statusService ) : base( worker, statusService ) { }

        public AbstractCamera CurrentCamera { get { return (AbstractCamera)Camera; } }

        protected override ICamera<CameraInfo, ImageInfo> OpenCamera( CameraInfo cameraInfo )
        {
            return new PsCamera( cameraInfo );
        }

        protected override void CloseCamera( ICamera<CameraInfo, ImageInfo> openCamera )
        {
            ( (AbstractCamera)openCamera ).Dispose();
        }

        protected override void ReleaseShutter( Action<string> pictureFile )
        {
            AbstractCamera camera = CurrentCamera;
            // Without an open camera the callback still runs, with null, so the caller is not left
            // waiting.
            if ( camera == null ) { pictureFile( null ); return; }
            string file = TemporaryJpeg();
            camera.Release( file );
            pictureFile( file );
        }

        public override void UpdateAeAf()
        {
            CurrentCamera?.UpdateAeAf();
        }
    }
}
