/*
 * Declares the printing module's user settings and their defaults: whether printing and the
 * preview are on, the orientation, the number of copies, the printer name and the preview window's
 * placement. Every access goes through the one synchronized Default instance.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace Mars.Printing
{
    /// <summary>
    /// The printing module's settings, kept by PrintingSettingsProvider in the module's own file.
    /// </summary>
    [SettingsProvider( typeof( PrintingSettingsProvider ) )]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized( new Settings() );

        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool PrintingEnabled { get { return (bool)this["PrintingEnabled"]; } set { this["PrintingEnabled"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool ShowPreview { get { return (bool)this["ShowPreview"]; } set { this["ShowPreview"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool Landscape { get { return (bool)this["Landscape"]; } set { this["Landscape"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "1" )]
        public int Copies { get { return (int)this["Copies"]; } set { this["Copies"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "" )]
        public string PrinterName { get { return (string)this["PrinterName"]; } set { this["PrinterName"] = value; } }

        /// <summary>
        /// PrintPreviewForm acts only on Maximized; any other stored state reopens the preview as
        /// Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "Normal" )]
        public FormWindowState PreviewFormWindowState { get { return (FormWindowState)this["PreviewFormWindowState"]; } set { this["PreviewFormWindowState"] = value; } }

        /// <summary>
        /// This is applied only when PreviewFormSize is not empty. Both values stay 0, 0 until the
        /// preview first closes.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Point PreviewFormLocation { get { return (Point)this["PreviewFormLocation"]; } set { this["PreviewFormLocation"] = value; } }

        /// <summary>
        /// The default 0, 0 equals Size.Empty, which PrintPreviewForm reads as no saved placement.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Size PreviewFormSize { get { return (Size)this["PreviewFormSize"]; } set { this["PreviewFormSize"] = value; } }
    }
}
