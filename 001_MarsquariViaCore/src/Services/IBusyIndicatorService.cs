/*
 * Declares a busy indicator that is shown with a message over a parent control and closed
 * afterwards.
 */
namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface IBusyIndicatorService : IService
    {
        void SetParent( System.Windows.Forms.Control parent );
        void Show( string message );
        void Close();
    }
}
