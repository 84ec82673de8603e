/*
 * Declares the messenger service: it listens for messages, reports whether this process is a
 * secondary instance, and sends CommandLineParameters.
 */
using Mars.Common.Messaging;
using Mars.quariVia.Core.CommandLine;

namespace Mars.quariVia.Core.Messaging
{
    public interface IQuariviaMessenger : IMessageListener, IService
    {
        bool IsSecondaryInstance();
        void SendCommandLine( CommandLineParameters cmdLine );
    }
}
