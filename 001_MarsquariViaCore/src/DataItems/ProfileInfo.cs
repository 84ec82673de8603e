/*
 * A read-only record of one stored profile: its name, the kinds of settings it holds, and when it
 * was stored.
 */
using System;
using Mars.Common.Profiles;

namespace Mars.quariVia.Core.DataItems
{
    public class ProfileInfo : IProfileInfo
    {
        public ProfileInfo( string name, SettingsType[] types, DateTime stored )
        {
            Name = name;
            Types = types;
            Stored = stored;
        }

        public string Name { get; }
        public SettingsType[] Types { get; }
        public DateTime Stored { get; }
    }
}
