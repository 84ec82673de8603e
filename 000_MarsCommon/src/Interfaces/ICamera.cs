using System;
using System.Drawing;

namespace Mars.Common.Interfaces
{
    /// <summary>
    /// A connected camera that delivers live frames; PlayingStarted comes once its stream runs.
    /// </summary>
    public interface ICamera<TCameraInfo, TImageInfo> where TCameraInfo : ICameraInfo
    {
        TCameraInfo CameraInfo { get; }
        event EventHandler<NewFrameEventArgs<TCameraInfo, TImageInfo>> NewFrame;
        event EventHandler<PlayingStartedEventArgs<TCameraInfo, TImageInfo>> PlayingStarted;
    }

    /// <summary>A live frame; the receiver copies what it keeps, the camera reuses the bitmap.</summary>
    public class NewFrameEventArgs<TCameraInfo, TImageInfo> : EventArgs
    {
        public Bitmap Frame { get; set; }
        public TImageInfo ImageInfo { get; set; }
    }

    public class PlayingStartedEventArgs<TCameraInfo, TImageInfo> : EventArgs
    {
        public TCameraInfo CameraInfo { get; set; }
    }
}
