/*
 * Adds a camera-format command to the main window, as an Alt+F3 menu item and a button, each
 * placed right after its camera-settings counterpart. Camera actions are routed to the
 * ApplicationController. CustomizeUI stores the main form handle, which the format and settings
 * dialogs then use as their parent window.
 */
using AForge.Video.DirectShow;
using Mars.Common.Controls;
using Mars.quariVia.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using Properties = Mars.quariVia.Wdm.Gui.Properties;

namespace Mars.quariVia.Wdm.Gui
{
    public class MainFormPresenter : MainFormPresenterBase
    {
        private MenuItemAdapter miCameraFormat;
        private CommandLink btnCameraFormat;
        private IntPtr parentHandle;

        protected override void CreateMainMenuItems()
        {
            base.CreateMainMenuItems();

            var index = menuView.Items.IndexOf(miCameraSettings);
            // The pre-increment inserts the item just after the settings item. If miCameraSettings
            // is absent, IndexOf gives -1 and the item lands at position 0.
            menuView.Items.Insert(++index, miCameraFormat = new MenuItemAdapter(
                Properties.Resources.Main_CameraFormat,
                null, (s, e) => ShowCameraFormat()) { ShortcutKeys = Keys.F3 | Keys.Alt });
        }

        protected override List<ButtonInfo> GetButtons()
        {
            var items = base.GetButtons();
            // The settings button is found by caption. With no match, FindIndex returns -1 and the
            // format button is inserted first.
            var index = items.FindIndex(x => x.Caption == Core.Properties.Resources.Main_CameraSettings);
            items.Insert(index + 1, new ButtonInfo(Properties.Resources.Main_CameraFormat,
                (s, e) => ShowCameraFormat(), b =>
            {
                // btnCameraFormat is only assigned when this callback runs, and
                // UpdateInterfaceInternal dereferences it.
                btnCameraFormat = b;
                // The ShowCameraSettingsButton setting selector is passed, so the format button
                // follows that setting rather than one of its own.
                ConfigureDynamicButton(btnCameraFormat, (Core.Properties.Settings s) => s.ShowCameraSettingsButton);
            }));
            return items;
        }

        protected override void CustomizeUI(IMainForm mainForm)
        {
            parentHandle = mainForm.Handle;
            // Pushes the current LiveViewSize to the controller once the form is available.
            SizeChanged();
        }

        private void ShowCameraFormat()
        {
            ((ApplicationController)ApplicationController)
                .ShowCameraFormat(device =>
                {
                    CameraFormatUI.Show(parentHandle, device);
                });
        }

        public override void ToggleCameraSettings()
        {
            ((ApplicationController)ApplicationController).ShowCameraSettings(parentHandle);
        }

        protected override void SizeChanged()
        {
            ((ApplicationController)ApplicationController).SetLiveViewSize(LiveViewSize);
        }

        protected override void UpdateInterfaceInternal(bool enabled, bool allowCameraOperations)
        {
            // Both controls require camera operations to be allowed and locked mode to be off.
            this.btnCameraFormat.Enabled = allowCameraOperations && !AuthService.LockedMode;
            this.miCameraFormat.Enabled = allowCameraOperations && !AuthService.LockedMode;
        }

        public override void UpdateAeAf()
        {
            try
            {
                // The UI is disabled while reconnecting, and the finally block re-enables it even
                // if ReconnectCamera throws.
                this.UpdateInterface(false);
                ReconnectCamera();
            }
            finally
            {
                this.UpdateInterface(true);
            }
        }
    }
}
