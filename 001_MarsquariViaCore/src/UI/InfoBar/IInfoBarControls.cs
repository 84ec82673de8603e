/*
 * Exposes the info bar items that show shot size, preview size, scale and battery level.
 */
using System.Windows.Forms;

namespace Mars.quariVia.Core.UI.InfoBar
{
    public interface IInfoBarControls
    {
        ToolStripItem ShotSizeStatus { get; }
        ToolStripItem PreviewSizeStatus { get; }
        ToolStripItem PreviewScaleStatus { get; }
        ToolStripItem BatteryLevelStatus { get; }
    }
}
