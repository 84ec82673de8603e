/*
 * Extends the camera commands with a camera settings toggle.
 */
using System.Windows.Forms;
using Mars.Common.Interfaces;

namespace Mars.quariVia.Core.UI
{
    public interface IQuariViaCommandsHandler : ICameraCommandsHandler
    {
        void ToggleCameraSettings();
    }
}
