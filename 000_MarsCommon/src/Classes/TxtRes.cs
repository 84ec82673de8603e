namespace Mars.Common.Classes
{
    /// <summary>Texts that the Mars programs share.</summary>
    public static class TxtRes
    {
        public const string DemoMode = "Demo mode";
        public const string CannotDeleteFile = "Cannot delete the file {0}.";
    }
}
