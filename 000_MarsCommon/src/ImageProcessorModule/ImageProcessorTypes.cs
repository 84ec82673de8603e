using System;

namespace ImageProcessorModule
{
    /// <summary>How the crop frame is found: the user places it (Manual), the face detector places it
    /// (Auto), or the detector places it and the user confirms it (AutoConfirm).</summary>
    public enum ImageProcessorMode
    {
        Manual = 0,
        Auto = 1,
        AutoConfirm = 2
    }

    public enum ImageProcessorResult
    {
        None,
        Success,
        Fail,
        CloseApp
    }

    public class ImageProcessorEventArgs : EventArgs
    {
        public ImageProcessor ImageProcessor { get; set; }
    }
}
