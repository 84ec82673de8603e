/*
 * Declares the camera commands; most come with an Is...Enabled query, and CaptureToClipboard has
 * none.
 */
namespace Mars.quariVia.Core.UI
{
    public interface ICameraCommandsHandler
    {
        void CaptureToFile();
        bool IsCaptureToFileEnabled { get; }
        void CaptureToTwain();
        bool IsCaptureToTwainEnabled { get; }
        void UpdateAeAf();
        bool IsUpdateAeAfEnabled { get; }
        void CaptureToClipboard();        
    }
}
