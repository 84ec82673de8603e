/*
 * Declares the presenter that is given the main form and reports connection state and frame sizes.
 */
using System.Drawing;

namespace Mars.quariVia.Core.UI
{
    public interface IMainFormPresenter
    {
        void SetMainForm( IMainForm form );        
        bool IsCameraConnected { get; }
        Size PreviewFrameSize { get; }
        Size LiveViewSize { get; }
    }
}
