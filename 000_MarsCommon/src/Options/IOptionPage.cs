using System.Configuration;

namespace Mars.Common.Options
{
    /// <summary>A page of the options dialog: one module's settings under a title.</summary>
    public interface IOptionPage
    {
        string Title { get; }
        ApplicationSettingsBase Settings { get; }
    }
}
