/*
 * Chooses which dialog edits a capture device's format. The saved UseNativeCameraFormatDialog
 * setting sends Show to the native pin property page; otherwise it goes to the custom form-based
 * page.
 */
using AForge.Video.DirectShow;
using Mars.quariVia.Wdm.Properties;
using System;

namespace Mars.quariVia.Wdm.Gui
{
    public class CameraFormatUI
    {
        public static void Show(IntPtr parent, VideoCaptureDevice device)
        {
            // The setting is read on every call, so a change takes effect the next time Show runs.
            if (Settings.Default.UseNativeCameraFormatDialog)
            {
                ShowNativePinPropertyPage(parent, device);
            }
            else
            {
                ShowCustomPinPropertyPage(parent, device);
            }
        }

        private static void ShowNativePinPropertyPage(IntPtr parent, VideoCaptureDevice device)
        {
            NativePinPropertyPage.Show(parent, device);
        }

        private static void ShowCustomPinPropertyPage(IntPtr parent, VideoCaptureDevice device)
        {
            CustomPinPropertyPage.Show(parent, device);
        }
    }
}
