/*
 * Declares the camera settings window contract, with a stream that reports its visibility and
 * methods to show, close, lock or hide it.
 */
using System;
namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface ICameraSettingsUI : IService
    {
        IObservable<bool> FormVisible { get; }
        void Show();
        void Close();
        void SetLocked( bool locked );
        void SetVisible( bool visible );
    }
}
