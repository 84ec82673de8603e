using System;

namespace Mars.Common.Profiles
{
    /// <summary>What a stored profile holds: its name, the kinds of settings in it and when it was stored.</summary>
    public interface IProfileInfo
    {
        string Name { get; }
        SettingsType[] Types { get; }
        DateTime Stored { get; }
    }
}
