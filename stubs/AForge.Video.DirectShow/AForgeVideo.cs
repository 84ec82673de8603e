// Stand-in for AForge.Video's frame events, used by the DirectShow stand-in's cameras.
using System;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs( Bitmap frame ) { Frame = frame; }
        public Bitmap Frame { get; }
    }

    public delegate void NewFrameEventHandler( object sender, NewFrameEventArgs eventArgs );

    public enum ReasonToFinishPlaying
    {
        EndOfStreamReached,
        StoppedByUser,
        DeviceLost,
        VideoSourceError
    }

    public delegate void PlayingFinishedEventHandler( object sender, ReasonToFinishPlaying reason );
}
