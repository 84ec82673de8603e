/*
 * Declares a sink for status-text updates.
 */
namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface IStatusService : IService
    {
        void Update( string status );
    }
}
