/*
 * Declares the authorization service: admin-rights requests, locked mode and lock-on-exit flags
 * with change streams, and password change. Worker calls RequestAdminRights before letting the
 * processing dialog save default settings.
 */
using System.Reactive.Concurrency;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface IAuthorizationService : IService
    {
        bool RequestAdminRights();
        bool LockedMode { get; set; }
        IObservable<bool> LockedModeChanged { get; }
        void ChangePassword();
        void ToggleLockedMode();
        bool LockOnExit { get; }
        IObservable<bool> LockOnExitChanged { get; }
        void ToggleLockOnExit();
        void HandleApplicationExit();
    }
}
