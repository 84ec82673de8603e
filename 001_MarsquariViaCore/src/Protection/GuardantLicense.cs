namespace Mars.quariVia.Core.Protection
{
    /// <summary>Asks the Guardant dongle whether it holds a licence for the program's code.</summary>
    class GuardantLicense : IGuardantLicense
    {
        public bool GetLicense( byte ProgId )
        {
            return global::Guardant.Dongle.HasLicense( ProgId );
        }
    }
}
