/*
 * Declares help access and error reports that can be created or sent.
 */
using Mars.Common.Tools;

namespace Mars.quariVia.Core.Services
{
    public interface IHelpService : IService
    {
        void ShowHelpContent();
        void SendErrorReport();
        ErrorReport CreateErrorReport();
    }
}
