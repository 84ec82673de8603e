/*
 * Declares user messaging. The dialog variants return a bool answer, and InputDialog also returns
 * the text typed. Worker uses Error for files it cannot load.
 */
using System.Windows.Forms;

namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface IMessagingService : IService
    {
        void Info( string message );
        void Error( string message );
        void Warn( string message );
        bool ErrorDialog( string message );
        bool WarnDialog( string message );
        bool InputDialog( string title, string description, out string input );
    }
}
