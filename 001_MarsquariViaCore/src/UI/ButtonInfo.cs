using System;
using Mars.Common.Controls;

namespace Mars.quariVia.Core.UI
{
    /// <summary>A side-panel button to build: its caption, click handler and what to do with the built button.</summary>
    public class ButtonInfo
    {
        public ButtonInfo( string caption, EventHandler handler, Action<CommandLink> configure )
        {
            Caption = caption;
            Handler = handler;
            Configure = configure;
        }

        public string Caption { get; }
        public EventHandler Handler { get; }
        public Action<CommandLink> Configure { get; }
    }
}
