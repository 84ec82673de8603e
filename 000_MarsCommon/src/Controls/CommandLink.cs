using System.Drawing;
using System.Windows.Forms;

namespace Mars.Common.Controls
{
    /// <summary>Draws on a live view over the frame, in the surface's client coordinates.</summary>
    public delegate void DrawOverlay( Graphics graphics, Rectangle bounds );

    /// <summary>A command button of the side panel; HeaderText is its caption.</summary>
    public class CommandLink : Button
    {
        public CommandLink()
        {
            FlatStyle = FlatStyle.Flat;
            TextAlign = ContentAlignment.MiddleLeft;
        }

        public string HeaderText
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
