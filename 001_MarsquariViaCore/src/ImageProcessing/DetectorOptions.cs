using ImageProcessorModule;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.Core.ImageProcessing
{
    /// <summary>Hands the core's face detection setting to the image processing module.</summary>
    public static class DetectorOptions
    {
        public static void Apply()
        {
            ImageProcessor.FaceDetectionEnabled = Settings.Default.EnableFaceDetection;
        }
    }
}
