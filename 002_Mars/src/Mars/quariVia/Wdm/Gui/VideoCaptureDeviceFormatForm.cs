/*
 * Dialog for picking a capture resolution and, optionally, a snapshot resolution or video-frame
 * capture for a DirectShow device. Callers set VideoDevice, ConfigureSnapshots, UseVideoForCapture
 * and the current sizes before showing it. Load fills the combos from the device's capabilities
 * and preselects the matching sizes. OK writes the selections to the device and back into these
 * properties for the caller to read.
 */
using AForge.Video.DirectShow;
using Mars.quariVia.Wdm.Gui.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mars.quariVia.Wdm.Gui
{
    public partial class VideoCaptureDeviceFormatForm : Form
    {
        public VideoCaptureDeviceFormatForm()
        {
            InitializeComponent();
            // This must follow InitializeComponent because the setter touches controls that exist
            // only after it. By default the snapshot controls are hidden until a caller sets true.
            ConfigureSnapshots = false;
        }

        public VideoCaptureDevice VideoDevice { get; set; }
        public bool UseVideoForCapture { get; set; }
        /// <summary>
        /// With the 0 x 0 default, no capability normally matches, so the first video entry ends up
        /// selected.
        /// </summary>
        public System.Drawing.Size CaptureSize { get; set; } = new System.Drawing.Size(0, 0);
        public System.Drawing.Size SnapshotSize { get; set; } = new System.Drawing.Size(0, 0);
        /// <summary>
        /// Maps the displayed "W x H" text to the first capability with that size. okButton_Click
        /// uses it to turn the selected string back into a capability.
        /// </summary>
        private readonly Dictionary<string, VideoCapabilities> videoCapabilitiesDictionary = new Dictionary<string, VideoCapabilities>();

        private bool configureSnapshots;
        public bool ConfigureSnapshots
        {
            get
            {
                return configureSnapshots;
            }

            set
            {
                configureSnapshots = value;
                snapshotsLabel.Visible = value;
                snapshotResolutionsCombo.Visible = value;
            }
        }

        private void VideoCaptureDeviceForm_Load(object sender, EventArgs e)
        {
            this.Text = Resources.Main_CameraFormat;

            try
            {
                // A missing device shows the not-found warning and disables OK. The combos stay
                // empty, so OK can never run without a device.
                if (VideoDevice == null)
                    throw new ApplicationException();
            }
            catch (ApplicationException)
            {
                lblWarning.Text = Resources.VideoCaptureDeviceForm_CameraDeviceNotFound;
                lblWarning.Visible = true;
                okButton.Enabled = false;
                return;
            }

            EnumerateSupportedFrameSizes(VideoDevice);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // When the device reports no capabilities, the dictionary is empty and the "not
            // supported" placeholder in the combo is never looked up.
            if (videoCapabilitiesDictionary.Count != 0)
            {
                // The video combo holds plain strings, the same text used as dictionary keys.
                var capability = videoCapabilitiesDictionary[(string)videoResolutionsCombo.SelectedItem];
                VideoDevice.VideoResolution = capability;
                CaptureSize = capability.FrameSize;
            }

            if (configureSnapshots)
            {
                // CollectSnapshotCapabilities always sets SelectedIndex, so an item is selected.
                // The placeholder entries have a null Capability and take the else branch.
                var snapshotResolution = (SnapshotResolution)snapshotResolutionsCombo.SelectedItem;

                if (snapshotResolution.Capability != null)
                {
                    var capability = snapshotResolution.Capability;
                    VideoDevice.ProvideSnapshots = true;
                    VideoDevice.SnapshotResolution = capability;
                    SnapshotSize = capability.FrameSize;
                    // Picking a real snapshot size turns video capture off; the "use video" entry
                    // turns it back on.
                    UseVideoForCapture = false;
                }
                else
                {
                    VideoDevice.ProvideSnapshots = false;
                    UseVideoForCapture = true;
                }
            }
        }

        private void EnumerateSupportedFrameSizes(VideoCaptureDevice videoDevice)
        {
            // The wait cursor is restored in finally even if reading the capabilities throws.
            Cursor = Cursors.WaitCursor;

            // Clearing first keeps a repeated load from duplicating entries.
            videoResolutionsCombo.Items.Clear();
            snapshotResolutionsCombo.Items.Clear();

            videoCapabilitiesDictionary.Clear();

            try
            {
                CollectVideoCapabilities(videoDevice);
                CollectSnapshotCapabilities(videoDevice);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void CollectVideoCapabilities(VideoCaptureDevice videoDevice)
        {
            var videoCapabilities = videoDevice.VideoCapabilities;
            int currentIndex = 0;

            foreach (var videoCapability in videoCapabilities)
            {
                string item = $@"{videoCapability.FrameSize.Width} x {videoCapability.FrameSize.Height}";
                // A device can report the same frame size more than once. Only the first one
                // becomes a combo item and a dictionary entry.
                if (!videoResolutionsCombo.Items.Contains(item))
                {
                    if (CaptureSize == videoCapability.FrameSize)
                    {
                        // Count is read before the Add, so it equals the new item's index. For
                        // example, with items ["1280 x 720"], a matching 640 x 480 gets index 1.
                        currentIndex = videoResolutionsCombo.Items.Count;
                    }

                    videoResolutionsCombo.Items.Add(item);
                }

                if (!videoCapabilitiesDictionary.ContainsKey(item))
                {
                    videoCapabilitiesDictionary.Add(item, videoCapability);
                }
            }

            if (videoCapabilities.Length == 0)
            {
                // The placeholder keeps SelectedIndex 0 valid when the list would otherwise be
                // empty.
                videoResolutionsCombo.Items.Add(Resources.NotSupported);
            }

            videoResolutionsCombo.SelectedIndex = currentIndex;
        }

        private void CollectSnapshotCapabilities(VideoCaptureDevice videoDevice)
        {
            if (configureSnapshots)
            {
                var snapshotCapabilities = videoDevice.SnapshotCapabilities;
                // -1 means no size matched. The +1 applied later, after the "use video" entry is
                // inserted, then selects that entry at index 0.
                int currentSnapshotResolutionIndex = -1;

                foreach (var snapshotCapability in snapshotCapabilities)
                {
                    var snapshotResolution = new SnapshotResolution(snapshotCapability);

                    if (!snapshotResolutionsCombo.Items.Contains(snapshotResolution))
                    {
                        // A size is preselected only when the caller did not ask for video
                        // capture.
                        if (!UseVideoForCapture && SnapshotSize == snapshotCapability.FrameSize)
                        {
                            currentSnapshotResolutionIndex = snapshotResolutionsCombo.Items.Count;
                        }

                        snapshotResolutionsCombo.Items.Add(snapshotResolution);
                    }
                }

                if (snapshotCapabilities.Length == 0)
                {
                    snapshotResolutionsCombo.Items.Add(new SnapshotsUnavailable());
                    snapshotResolutionsCombo.Enabled = false;
                    // The disabled placeholder is selected so okButton_Click reads a null
                    // Capability and enables video capture.
                    snapshotResolutionsCombo.SelectedIndex = 0;
                }
                else
                {
                    snapshotResolutionsCombo.Items.Insert(0, new UseVideoForCapture());
                    // Inserting at 0 shifts every index by one. A match found at 2 becomes
                    // selection 3.
                    snapshotResolutionsCombo.SelectedIndex = currentSnapshotResolutionIndex + 1;
                }
            }
        }

        #region Windows Form Designer generated code
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
