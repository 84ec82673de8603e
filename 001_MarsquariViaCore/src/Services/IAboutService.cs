/*
 * Declares a service that shows the about information.
 */
namespace Mars.quariVia.Core.Services
{
    public interface IAboutService : IService
    {
        void Show();
    }
}
