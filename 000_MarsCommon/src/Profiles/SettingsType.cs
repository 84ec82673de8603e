namespace Mars.Common.Profiles
{
    /// <summary>
    /// Config settings are a module's options; User settings are what the program keeps of its
    /// windows between runs.
    /// </summary>
    public enum SettingsType
    {
        Config,
        User
    }
}
