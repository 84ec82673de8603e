/*
 * Module type for this GUI that adds nothing of its own; it passes the application information to
 * QuariviaModule.
 */
using Mars.quariVia.Core;
using Mars.quariVia.Core.DataItems;

namespace Mars.quariVia.Wdm.Gui
{
    public class WdmGuiModule : QuariviaModule<CameraList, ApplicationController>
    {
        public WdmGuiModule(ApplicationInformation appInfo) : base(appInfo)
        {
        }
    }
}
