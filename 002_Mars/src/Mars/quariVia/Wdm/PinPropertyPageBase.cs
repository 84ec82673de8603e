using System;
using AForge.Video.DirectShow;
using Mars.quariVia.Wdm.Properties;

namespace Mars.quariVia.Wdm
{
    /// <summary>
    /// A format dialog of the device: the device is stopped while it shows, the resolutions it
    /// leaves are kept in the settings, and a device that was running starts again.
    /// </summary>
    public abstract class PinPropertyPageBase
    {
        protected abstract void DisplayFormatForm( IntPtr parentWindow, VideoCaptureDevice device );

        protected void ShowInternal( IntPtr parentWindow, VideoCaptureDevice device )
        {
            bool running = device.IsRunning;
            if ( running )
            {
                device.SignalToStop();
                device.WaitForStop();
            }
            try
            {
                DisplayFormatForm( parentWindow, device );
                if ( device.VideoResolution != null ) { Settings.Default.VideoResolution = device.VideoResolution.FrameSize; }
                if ( device.SnapshotResolution != null ) { Settings.Default.SnapshotResolution = device.SnapshotResolution.FrameSize; }
                Settings.Default.Save();
            }
            finally
            {
                if ( running ) { device.Start(); }
            }
        }
    }

    /// <summary>The device's own property page in place of the program's format dialog.</summary>
    public class NativePinPropertyPage : PinPropertyPageBase
    {
        protected override void DisplayFormatForm( IntPtr parentWindow, VideoCaptureDevice device )
        {
            device.DisplayPropertyPage( parentWindow );
        }

        public static void Show( IntPtr parentWindow, VideoCaptureDevice device )
        {
            new NativePinPropertyPage().ShowInternal( parentWindow, device );
        }
    }
}
