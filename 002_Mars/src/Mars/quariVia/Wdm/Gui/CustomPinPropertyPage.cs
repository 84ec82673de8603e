/*
 * Shows the form-based format dialog for a capture device and saves the user's
 * video-versus-snapshot choice. Show creates an instance and passes the window and device to the
 * inherited ShowInternal, and the DisplayFormatForm override builds the form.
 */
using AForge.Video.DirectShow;
using System;

namespace Mars.quariVia.Wdm.Gui
{
    public class CustomPinPropertyPage : PinPropertyPageBase
    {
        protected override void DisplayFormatForm(IntPtr parentWindow, VideoCaptureDevice device)
        {
            VideoCaptureDeviceFormatForm form = new VideoCaptureDeviceFormatForm
            {
                VideoDevice = device,
                ConfigureSnapshots = true,
                UseVideoForCapture = Wdm.Properties.Settings.Default.UseVideoForCapture
            };

            // The form is seeded with the device's current resolutions so its combos can preselect
            // them. When a resolution is null, the form keeps its 0 x 0 default.
            if (device.VideoResolution != null)
            {
                form.CaptureSize = device.VideoResolution.FrameSize;
            }

            if (device.SnapshotResolution != null)
            {
                form.SnapshotSize = device.SnapshotResolution.FrameSize;
            }

            form.ShowDialog();
            // This write-back happens after the dialog closes whatever its result. Only
            // okButton_Click changes the form's value, so on Cancel the value passed in is saved
            // again.
            Wdm.Properties.Settings.Default.UseVideoForCapture = form.UseVideoForCapture;
            Wdm.Properties.Settings.Default.Save();
        }

        public static void Show(IntPtr parentWindow, VideoCaptureDevice device)
        {
            new CustomPinPropertyPage().ShowInternal(parentWindow, device);
        }
    }
}
