/*
 * A settings window that mirrors one camera's parameters in a zoom slider and five drop-down
 * lists, and sends the user's changes back through the camera's SetParam. SetCamera binds a
 * camera: it fills the lists with InitializeValues, then LoadProperty selects the camera's current
 * values. Camera-side changes and disposal can arrive on another thread, so they are marshalled to
 * the UI thread before the form reloads or unbinds. The isAcceptUserInput flag separates
 * programmatic selection from user edits, so loading values never echoes them back to the camera.
 */
using System;
using System.Windows.Forms;
using Mars.quariVia.Ps;
using Mars.quariVia.Ps.Camera;
using System.Collections.Generic;

namespace Gui.Ps
{
    public partial class CameraSettingsForm : Form, ICameraSettingsForm
    {
        public CameraSettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Owner keeps this tool window tied to the given form.
        /// </summary>
        public CameraSettingsForm(Form owner) : this()
        {
            Owner = owner;
        }

        /// <summary>
        /// Detaches both handlers from the previous camera before switching, so an old camera can
        /// no longer drive this form. Passing null only detaches and leaves user input off until
        /// LoadProperty runs for a camera again; the controls keep their last values.
        /// </summary>
        public void SetCamera(AbstractCamera camera)
        {
            // Any selection change raised while the camera is being swapped must not reach
            // SetParam, because camera may still point to the old object.
            isAcceptUserInput = false;
            if (this.camera != null)
            {
                this.camera.ParametersData.PropertyChangedByCamera -= ParametersData_PropertyChangedByCamera;
                this.camera.Disposed -= CameraDisposed;
            }

            this.camera = camera;

            if (this.camera != null)
            {
                this.camera.Disposed += CameraDisposed;
                this.camera.ParametersData.PropertyChangedByCamera += ParametersData_PropertyChangedByCamera;
                // InitializeValues must run before LoadProperty, because a value can only be
                // selected once the list holds it.
                InitializeValues();
                LoadProperty();
            }
        }

        void CameraDisposed(object sender, System.EventArgs e)
        {
            if (InvokeRequired)
            {
                // Events may be raised on a non-UI thread; BeginInvoke queues this same handler on
                // the form's thread and returns at once.
                BeginInvoke(new EventHandler(CameraDisposed), new object[] {sender, e});
                return;
            }

            SetCamera(null);
        }

        void ParametersData_PropertyChangedByCamera(object sender, System.EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(ParametersData_PropertyChangedByCamera), new object[] {sender, e});
                return;
            }

            // Reloading turns user input off while it runs, so values pushed by the camera are not
            // sent straight back to it.
            LoadProperty();
        }

        void InitializeValues()
        {
            // The slider runs from 0 to MaxZoom; setting Maximum first keeps the later Value
            // assignment in range.
            this.tbZoom.Maximum = this.camera.ParametersData.MaxZoom;

            // For example, MaxZoom 12 gives LargeChange 2 and TickFrequency 2. MaxZoom 3 gives 0,
            // so LargeChange falls back to 1 and ticks are drawn at every step.
            var largeChange = this.camera.ParametersData.MaxZoom/5;
            this.tbZoom.LargeChange = largeChange > 0 ? largeChange : 1;
            this.tbZoom.TickFrequency = tbZoom.Maximum < 10 ? 1 : tbZoom.Maximum/5;

            cbResolution.Items.Clear();
            cbResolution.Items.AddRange(this.camera.ParametersData.ResolutionList.Parameters.ToArray());

            cbImageQuality.Items.Clear();
            cbImageQuality.Items.AddRange(this.camera.ParametersData.ImageQualityList.Parameters.ToArray());

            cbWhiteBalance.Items.Clear();
            cbWhiteBalance.Items.AddRange(this.camera.ParametersData.WhiteBalanceList.Parameters.ToArray());

            cbFlashMode.Items.Clear();
            cbFlashMode.Items.AddRange(this.camera.ParametersData.FlashModeList.Parameters.ToArray());

            cbRedEyeCorr.Items.Clear();
            cbRedEyeCorr.Items.AddRange(camera.ParametersData.RedEyeLampList.Parameters.ToArray());
        }

        /// <summary>
        /// カメラにImageQualityでSuperfineを扱う機能があれば画質の項目に表示する。
        /// なければ表示しない。
        /// </summary>
        void RealizeSuperfine()
        {
            // User input is still off when this runs, so a Superfine setting that is replaced here
            // must be sent to the camera explicitly.
            if (camera.ParametersData.Resolution_Camera == 0 || camera.ParametersData.Resolution_Camera == 1)
            {
                if (camera.ParametersData.ImageQuality_Gui == "Superfine")
                {
                    // カメラでSuperfineを選んでいるときはFineにしておく
                    cbImageQuality.SelectedItem = "Fine";
                    camera.SetParam(ParametersData.ParametersId.ImageQuality, cbImageQuality.SelectedItem.ToString());
                }
                cbImageQuality.Items.Remove("Superfine");
                return;
            }

            // In the other case, the list is rebuilt from the camera's full quality list and the
            // previous selection is restored by its text.
            var selectedQuality = cbImageQuality.SelectedItem.ToString();
            cbImageQuality.Items.Clear();
            cbImageQuality.Items.AddRange(camera.ParametersData.ImageQualityList.Parameters.ToArray());
            cbImageQuality.SelectedItem = selectedQuality;
        }

        void LoadProperty()
        {
            isAcceptUserInput = false;
            // Setting Value from code does not raise Scroll, so the zoom label is refreshed
            // explicitly further down.
            tbZoom.Value = camera.ParametersData.Zoom_Gui;
            cbImageQuality.SelectedItem = camera.ParametersData.ImageQuality_Gui;
            cbWhiteBalance.SelectedItem = camera.ParametersData.WhiteBalance_Gui;
            cbFlashMode.SelectedItem = camera.ParametersData.FlashMode_Gui;

            try
            {
                // Assigning SelectedItem can throw here; the exception is swallowed so the
                // remaining values still load.
                cbResolution.SelectedItem = camera.ParametersData.Resolution_Gui;
            }
            catch
            {
                // 解像度のコンボボックスに表示されない解像度でカメラの電源が入っていたとき。
            }

            // This runs after the resolution has been selected, because it branches on the
            // camera's current resolution.
            RealizeSuperfine();

            UpdateZoomLabel();
            cbRedEyeCorr.SelectedItem = camera.ParametersData.RedEyeLamp_Gui;

            // User input is turned on only now, after every control holds the camera's state.
            isAcceptUserInput = true;
        }

        bool isAcceptUserInput;

        /// <summary>
        /// Starting with an empty delegate lets OnCmdKey raise the event without a null check. A
        /// subscriber that sets Handled stops the base key processing.
        /// </summary>
        public event KeyEventHandler CmdKey = delegate { };

        void cbResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAcceptUserInput)
            {
                camera.SetParam(ParametersData.ParametersId.Resolution, cbResolution.SelectedItem.ToString());
            }
        }

        void cbImageQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAcceptUserInput)
            {
                camera.SetParam(ParametersData.ParametersId.ImageQuality, cbImageQuality.SelectedItem.ToString());
            }
        }

        void cbWhiteBalance_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAcceptUserInput)
            {
                camera.SetParam(ParametersData.ParametersId.WhiteBalance, cbWhiteBalance.SelectedItem.ToString());
            }
        }

        void cbFlashMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAcceptUserInput)
            {
                camera.SetParam(ParametersData.ParametersId.FlashMode, cbFlashMode.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Nothing is sent while input is off, for example during LoadProperty.
        /// </summary>
        void SendZoom()
        {
            if (isAcceptUserInput)
            {
                camera.SetParam(ParametersData.ParametersId.Zoom, tbZoom.Value);
                UpdateZoomLabel();
            }
        }

        /// <summary>
        /// The zoom is sent only when the mouse or key is released, not on each step of a drag.
        /// </summary>
        void tbZoom_MouseUp(object sender, MouseEventArgs e)
        {
            SendZoom();
        }

        void tbZoom_KeyUp(object sender, KeyEventArgs e)
        {
            SendZoom();
        }

        /// <summary>
        /// While the slider is being dragged, only the label follows it; the camera is not updated.
        /// </summary>
        void tbZoom_Scroll(object sender, EventArgs e)
        {
            UpdateZoomLabel();
        }

        void UpdateZoomLabel()
        {
            lblZoom.Text = tbZoom.Value.ToString();
        }

        /// <summary>
        /// Locking only disables the six input controls; it does not change isAcceptUserInput.
        /// </summary>
        public void SetLocked(bool locked)
        {
            var controls = new Control[]
            {
                tbZoom,
                cbFlashMode,
                cbImageQuality,
                cbResolution,
                cbWhiteBalance,
                cbRedEyeCorr
            };

            foreach (var control in controls)
            {
                control.Enabled = !locked;
            }
        }

        void cbRedEyeCorr_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAcceptUserInput == false)
            {
                return;
            }
            // The same selected text is sent under two parameter IDs, RedEyeLamp and
            // RedEyeLamp_save.
            camera.SetParam(ParametersData.ParametersId.RedEyeLamp, cbRedEyeCorr.SelectedItem.ToString());
            camera.SetParam(ParametersData.ParametersId.RedEyeLamp_save, cbRedEyeCorr.SelectedItem.ToString());
        }

        #region Properties

        AbstractCamera camera;

        #endregion
    }
}
