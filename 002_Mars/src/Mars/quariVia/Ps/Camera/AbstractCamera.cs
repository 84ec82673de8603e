using System;
using Mars.Common.Interfaces;

namespace Mars.quariVia.Ps.Camera
{
    public class CameraInfo : Mars.Common.Cameras.CameraInfo
    {
        public CameraInfo( string name ) : base( name, name ) { }
    }

    /// <summary>A connected PS camera: its parameters, viewfinder frames, shutter, AE/AF and battery.</summary>
    public abstract class AbstractCamera : ICamera<CameraInfo, ImageInfo>, IDisposable
    {
        public ParametersData ParametersData { get; protected set; }
        public abstract CameraInfo CameraInfo { get; }
        public abstract int BatteryLevel { get; }

        public event EventHandler<NewFrameEventArgs<CameraInfo, ImageInfo>> NewFrame;
        public event EventHandler<PlayingStartedEventArgs<CameraInfo, ImageInfo>> PlayingStarted;
        public event EventHandler Disposed;

        /// <summary>Sends a value to the camera: a list's text, or the zoom as a number.</summary>
        public abstract void SetParam( ParametersData.ParametersId id, object value );

        /// <summary>Takes a picture and writes it as a JPEG file.</summary>
        public abstract void Release( string jpegFile );

        public abstract void UpdateAeAf();

        protected void OnNewFrame( System.Drawing.Bitmap frame )
        {
            NewFrame?.Invoke( this, new NewFrameEventArgs<CameraInfo, ImageInfo> { Frame = frame, ImageInfo = new ImageInfo { FrameSize = frame.Size } } );
        }

        protected void OnPlayingStarted()
        {
            PlayingStarted?.Invoke( this, new PlayingStartedEventArgs<CameraInfo, ImageInfo> { CameraInfo = CameraInfo } );
        }

        public virtual void Dispose()
        {
            Disposed?.Invoke( this, EventArgs.Empty );
        }
    }
}
