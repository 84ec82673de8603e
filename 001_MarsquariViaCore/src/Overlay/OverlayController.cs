/*
 * The owner receives the chosen drawing method, or null, through SetOverlay, and current remembers
 * which one is shown.
 */
using System.Drawing;
using Mars.Common.Controls;

namespace Mars.quariVia.Core.Overlay
{
    /// <summary>
    /// Draws a grid (thirds) or a cross-hair over the live view. Choosing the shown one again
    /// takes it off; choosing the other one replaces it.
    /// </summary>
    class OverlayController
    {
        private readonly IHasOverlay owner;
        private DrawOverlay current;

        public OverlayController( IHasOverlay owner )
        {
            this.owner = owner;
        }

        public void SelectGrid() { Select( DrawGrid ); }
        public void SelectCrossHair() { Select( DrawCrossHair ); }

        private void Select( DrawOverlay overlay )
        {
            // Delegates made from the same static method compare equal, so choosing the grid while
            // it is shown yields null.
            current = current == overlay ? null : overlay;
            owner.SetOverlay( current );
        }

        private static void DrawGrid( Graphics g, Rectangle b )
        {
            for ( int i = 1; i < 3; i++ )
            {
                // For example, bounds 300 wide starting at Left 10 give vertical lines at x 110
                // and 210.
                g.DrawLine( Pens.White, b.Left + b.Width * i / 3, b.Top, b.Left + b.Width * i / 3, b.Bottom );
                g.DrawLine( Pens.White, b.Left, b.Top + b.Height * i / 3, b.Right, b.Top + b.Height * i / 3 );
            }
        }

        private static void DrawCrossHair( Graphics g, Rectangle b )
        {
            // Each arm is a tenth of the shorter side, so a 640×480 bounds gives arms of 48
            // pixels.
            int x = b.Left + b.Width / 2, y = b.Top + b.Height / 2, arm = System.Math.Min( b.Width, b.Height ) / 10;
            g.DrawLine( Pens.Red, x - arm, y, x + arm, y );
            g.DrawLine( Pens.Red, x, y - arm, x, y + arm );
        }
    }
}
