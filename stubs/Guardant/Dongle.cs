// Stand-in for the Guardant licence dongle: no dongle is attached here, so every program asks in
// vain and runs in demo mode.
namespace Guardant
{
    public static class Dongle
    {
        /// <summary>Whether the attached dongle holds a licence for the program with this code.</summary>
        public static bool HasLicense( byte programCode )
        {
            return false;
        }
    }
}
