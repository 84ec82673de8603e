using Mars.quariVia.Core.CommandLine;

namespace Mars.quariVia.Core.Messaging
{
    /// <summary>
    /// Declares an internal handler that consumes a CommandLineMessage.
    /// </summary>
    interface ICommandLineMessageHandler
    {
        void Handle( CommandLineMessage message );
    }
}
