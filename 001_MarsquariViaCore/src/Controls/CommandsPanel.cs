/*
 * Owns a column of CommandLink buttons and lays them out itself. Every add, show, hide, resize or
 * visibility change reruns RepositionButtons.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Controls;

namespace Mars.quariVia.Core.Controls
{
    /// <summary>The side panel's command buttons, stacked from the top in the order they were added; hidden ones leave no gap.</summary>
    public class CommandsPanel : Panel
    {
        /// <summary>
        /// Every button is 40 px high with 4 px gaps, so the third visible button's top is 4 + 2 ×
        /// (40 + 4) = 92.
        /// </summary>
        private const int ButtonHeight = 40, Gap = 4;
        private bool borderedButtons;

        public CommandsPanel()
        {
            AutoScroll = true;
            Resize += ( s, e ) => RepositionButtons();
            VisibleChanged += ( s, e ) => RepositionButtons();
        }

        public bool BorderedButtons
        {
            get { return borderedButtons; }
            set
            {
                borderedButtons = value;
                // Restyles the buttons already added; AddPanelButton applies the same border to
                // later ones.
                foreach ( CommandLink button in Controls.OfType<CommandLink>() ) { button.FlatAppearance.BorderSize = value ? 1 : 0; }
            }
        }

        public CommandLink AddPanelButton( string caption, EventHandler handler, Action<CommandLink> configure )
        {
            var button = new CommandLink { HeaderText = caption };
            button.FlatAppearance.BorderSize = borderedButtons ? 1 : 0;
            button.Click += handler;
            Controls.Add( button );
            // configure runs after the button is added but before layout, so it may hide the
            // button and the layout will skip it.
            configure?.Invoke( button );
            RepositionButtons();
            return button;
        }

        public void HideButtons( params Control[] buttons )
        {
            foreach ( Control button in buttons ) { button.Visible = false; }
            RepositionButtons();
        }

        public void ShowButtons( params Control[] buttons )
        {
            foreach ( Control button in buttons ) { button.Visible = true; }
            RepositionButtons();
        }

        /// <summary>Stacks the visible buttons; while the panel is hidden every button reads as hidden, so it waits until shown.</summary>
        public void RepositionButtons()
        {
            if ( !Visible ) { return; }
            int top = Gap;
            foreach ( CommandLink button in Controls.OfType<CommandLink>().Where( b => b.Visible ) )
            {
                // Each button fills the client width less one gap on each side. AutoScroll lets
                // the stack scroll when it is taller than the panel.
                button.Bounds = new Rectangle( Gap, top, ClientSize.Width - 2 * Gap, ButtonHeight );
                top += ButtonHeight + Gap;
            }
        }
    }
}
