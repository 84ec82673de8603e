namespace Mars.Guardant.Services
{
    /// <summary>Set once the licence check let the program go on without a licence.</summary>
    public static class ProtectionStatus
    {
        public static bool DemoMode { get; set; }
    }
}
