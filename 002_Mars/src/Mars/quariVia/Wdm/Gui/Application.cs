/*
 * Configures the application shell for analog devices. The QuariviaApplication base class calls
 * these overrides to get the app module, icon, code and module settings.
 */
using Mars.Common;
using Mars.Common.Logging;
using Mars.Common.Profiles;
using Mars.quariVia.Core;
using Mars.quariVia.Core.DataItems;
using Mars.quariVia.Wdm.Gui.Properties;
using System.Collections.Generic;
using System.Drawing;

namespace Mars.quariVia.Wdm.Gui
{
    public class Application : QuariviaApplication<CameraList, ApplicationController>
    {
        public Application() : base(DeviceType.Analog)
        {
        }

        protected override QuariviaModule<CameraList, ApplicationController> CreateAppModule()
        {
            return new WdmGuiModule(GetAppInfo());
        }

        protected override byte GetAppCode() => 119;

        protected override Icon GetAppIcon() => Resources.WEBCAM_icon;

        protected override ModuleAppSettings[] GetModulesSettings()
        {
            // The base class's settings are copied into a list first, and the WDM settings are
            // appended after them, so the base modules keep their order.
            return new List<ModuleAppSettings>(base.GetModulesSettings())
            {
                new WdmModuleAppSettings(),
            }.ToArray();
        }
    }
}
