/*
 * Declares the contract for reading the parsed command-line parameters and the raw command-line
 * string, along with the window modes a launch can request.
 */
namespace Mars.quariVia.Core.CommandLine
{
    public interface ICommandLineService
    {
        CommandLineParameters Parameters { get; }
        string CommandLine { get; }

    }

    public enum WindowMode
    {
        Default,
        Normal,
        Compact
    }
}
