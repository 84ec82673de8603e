using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Mars.quariVia.Core.Processing
{
    /// <summary>
    /// A frame being processed: Source is the camera's picture, Preview the one the processors
    /// change and that is shown or captured, PropertyItems the source file's metadata.
    /// </summary>
    public class ProcessorContext<TImageInfo>
    {
        public Bitmap Source { get; set; }
        public Bitmap Preview { get; set; }
        public TImageInfo ImageInfo { get; set; }
        public IEnumerable<PropertyItem> PropertyItems { get; set; }
    }

    /// <summary>A step the Worker runs on frames of the modes it is for, while it is enabled.</summary>
    public abstract class ProcessorBase<TImageInfo>
    {
        protected ProcessorBase( ProcessorMode mode )
        {
            Mode = mode;
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
        public ProcessorMode Mode { get; set; }

        public abstract void Process( ProcessorContext<TImageInfo> context );

        public virtual void CameraPlayingStarted()
        {
        }
    }

    public static class CaptureResultExtensions
    {
        public static bool IsSuccessful( this CaptureResult result )
        {
            return result == CaptureResult.Success;
        }
    }
}
