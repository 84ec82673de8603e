/*
 * Read-only description of one program, set through the constructor: its device and product kind,
 * the byte code its licence is checked with, and its modules' settings. Bootstrapper passes
 * AppCode to the licence check and, at start, calls each module's profile callback.
 */
using Mars.Common.Profiles;

namespace Mars.quariVia.Core
{
    public enum DeviceType
    {
        Pc,
        Analog
    }

    public enum ProductType
    {
        Ps,
        Wdm
    }

    /// <summary>What a program is: its camera kind, product, licence code and its modules' settings.</summary>
    public class ApplicationInformation
    {
        public ApplicationInformation( DeviceType deviceType, ProductType productType, byte appCode, ModuleAppSettings[] modulesSettings )
        {
            DeviceType = deviceType;
            ProductType = productType;
            AppCode = appCode;
            ModulesSettings = modulesSettings;
        }

        public DeviceType DeviceType { get; }
        public ProductType ProductType { get; }
        public byte AppCode { get; }
        public ModuleAppSettings[] ModulesSettings { get; }
    }
}
