/*
 * Writes the preview frame size and the live view's fit scale into the info bar, or clears both
 * when there is nothing to measure.
 */
using Mars.quariVia.Core.UI.InfoBar;

namespace Mars.quariVia.Core.UI
{
    /// <summary>Puts the camera's frame size and the live view's scale into the info bar.</summary>
    public class CommonInfoUpdater
    {
        private readonly IInfoBarControls infoBar;
        private readonly IMainFormPresenter presenter;

        public CommonInfoUpdater( IInfoBarControls infoBar, IMainFormPresenter presenter )
        {
            this.infoBar = infoBar;
            this.presenter = presenter;
        }

        public void Update()
        {
            // An empty frame size is checked first, which also keeps the ratios below from
            // dividing by zero.
            if ( !presenter.IsCameraConnected || presenter.PreviewFrameSize.IsEmpty )
            {
                infoBar.PreviewSizeStatus.Text = infoBar.PreviewScaleStatus.Text = "";
                return;
            }
            var frame = presenter.PreviewFrameSize;
            var view = presenter.LiveViewSize;
            // The fit scale is the smaller ratio: a 1920x1080 frame in a 960x720 view gives
            // min(0.5, 0.667) = 0.5, shown as "50%".
            double scale = System.Math.Min( (double)view.Width / frame.Width, (double)view.Height / frame.Height );
            infoBar.PreviewSizeStatus.Text = frame.Width + " x " + frame.Height;
            infoBar.PreviewScaleStatus.Text = (int)System.Math.Round( scale * 100 ) + "%";
        }
    }
}
