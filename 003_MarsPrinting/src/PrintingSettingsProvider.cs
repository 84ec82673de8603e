/*
 * Ties the shared CoreSettingsProvider to the printing module's id.
 */
using Mars.Common.Profiles;

namespace Mars.Printing
{
    class PrintingSettingsProvider : CoreSettingsProvider
    {
        public PrintingSettingsProvider() : base(PrintingModuleAppSettings.PrintingModuleId) { }
    }
}
