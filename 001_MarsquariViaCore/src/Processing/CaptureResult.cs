/*
 * Outcome of a capture as returned by Worker; CloseApp comes from the processing dialog.
 */
namespace Mars.quariVia.Core.Processing
{
    public enum CaptureResult
    {
        Success,
        Fail,
        CloseApp
    }
}
