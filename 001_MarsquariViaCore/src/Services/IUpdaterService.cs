/*
 * Declares an update check, optionally gated by date.
 */
namespace Mars.quariVia.Core.Services
{
    public interface IUpdaterService : IService
    {
        void CheckUpdate( bool checkDate );
    }
}
