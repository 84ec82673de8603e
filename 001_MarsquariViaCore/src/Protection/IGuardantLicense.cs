namespace Mars.quariVia.Core.Protection
{
    /// <summary>
    /// Declares a license query by a one-byte program identifier.
    /// </summary>
    public interface IGuardantLicense
    {
        bool GetLicense( byte ProgId );
    }
}
