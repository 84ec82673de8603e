using System.Configuration;

namespace Mars.Common.Options
{
    /// <summary>A page of the options dialog: the named settings of one module under a title.</summary>
    public interface IOptionPage
    {
        string Title { get; }
        ApplicationSettingsBase Settings { get; }
        string[] SettingNames { get; }
    }
}
