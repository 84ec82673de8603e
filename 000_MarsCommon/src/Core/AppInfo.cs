/*
 * Reads the running program's product name and version from the entry assembly. ProductName falls
 * back to Windows Forms' own name when there is no entry assembly or it has no product attribute.
 * Version falls back to this library's assembly.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Mars.Common.Core
{
    /// <summary>The running program's product name and version.</summary>
    public static class AppInfo
    {
        public static string ProductName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                var product = entry == null ? null : (AssemblyProductAttribute)entry.GetCustomAttribute( typeof( AssemblyProductAttribute ) );
                return product != null ? product.Product : Application.ProductName;
            }
        }

        public static string Version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof( AppInfo ).Assembly;
                return entry.GetName().Version.ToString();
            }
        }
    }
}
