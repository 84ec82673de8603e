/*
 * Declares an internal contract for receiving a DrawOverlay to draw with.
 */
using Mars.Common.Controls;

namespace Mars.quariVia.Core.Overlay
{
    interface IHasOverlay
    {
        void SetOverlay( DrawOverlay overlay );
    }
}
