using System;
using System.Reactive.Linq;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.UI;
using Mars.quariVia.Core.UI.InfoBar;
using Mars.quariVia.Ps;

namespace Gui.Ps
{
    /// <summary>
    /// The PS camera program's main window: the camera's battery level in the info bar, and the
    /// camera settings form shown again on connection when it was open before.
    /// </summary>
    public class MainFormPresenter : MainFormPresenterBase
    {
        public IInfoBarControls InfoBar { get; set; }

        protected override void Shown()
        {
            Observable.Interval( TimeSpan.FromSeconds( 10 ) ).ObserveOn( UIScheduler ).Subscribe( _ => ShowBatteryLevel() );
        }

        protected override void CameraConnected( bool connected )
        {
            base.CameraConnected( connected );
            if ( connected && Settings.Default.CameraSettingsVisible ) { CameraSettingsUI.Show(); }
        }

        protected override void UpdateInterfaceInternal( bool enable, bool allowCameraOperations )
        {
            ShowBatteryLevel();
        }

        private void ShowBatteryLevel()
        {
            var camera = ( (ApplicationController)ApplicationController ).CurrentCamera;
            InfoBar.BatteryLevelStatus.Text = camera == null ? "" : "Battery " + camera.BatteryLevel + "%";
        }
    }
}
