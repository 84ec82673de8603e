/*
 * Items for the snapshot-resolution combo box. SnapshotResolution wraps a device capability and
 * shows its frame size. UseVideoForCapture and SnapshotsUnavailable carry a null Capability and
 * show localized text, and the format form reads a null Capability as "no snapshot resolution".
 */
using AForge.Video.DirectShow;
using Mars.quariVia.Wdm.Gui.Properties;

namespace Mars.quariVia.Wdm.Gui
{
    internal class SnapshotResolution
    {
        public VideoCapabilities Capability { get; }

        public SnapshotResolution(VideoCapabilities capability)
        {
            Capability = capability;
        }

        public override string ToString()
        {
            // This is the text the combo displays, e.g. "640 x 480".
            return $@"{Capability.FrameSize.Width} x {Capability.FrameSize.Height}";
        }
    }

    internal class UseVideoForCapture : SnapshotResolution
    {
        public UseVideoForCapture() : base(null)
        {
        }

        public override string ToString()
        {
            return Resources.UseVideoForCapture;
        }
    }

    internal class SnapshotsUnavailable : SnapshotResolution
    {
        public SnapshotsUnavailable() : base(null)
        {
        }

        public override string ToString()
        {
            return Resources.SnapshotsUnavailable;
        }
    }
}
