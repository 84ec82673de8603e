/*
 * Guards administrator actions with a password stored as a Base64 SHA-256 hash in the application
 * settings, and keeps the locked-mode and lock-on-exit flags there too. Each flag change is saved
 * at once and pushed through a BehaviorSubject, so subscribers get the current value on
 * subscribing and every later change. Unlocking and changing the password go through
 * RequestAdminRights, which prompts via the messaging service; locking and the lock-on-exit switch
 * need no password.
 */
using System;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.Core.Services
{
    /// <summary>
    /// The administrator's password (kept as a SHA-256 hash; none set means everyone is admin),
    /// the locked mode that keeps the settings from being changed, and locking on exit.
    /// </summary>
    class AuthorizationService : IAuthorizationService
    {
        private readonly IMessagingService messaging;
        /// <summary>
        /// Seeded from the saved settings, so a new subscriber first receives the state the
        /// application started with or last changed to.
        /// </summary>
        private readonly BehaviorSubject<bool> lockedModeChanged = new BehaviorSubject<bool>( Settings.Default.LockedMode );
        private readonly BehaviorSubject<bool> lockOnExitChanged = new BehaviorSubject<bool>( Settings.Default.LockOnExit );

        public AuthorizationService( IMessagingService messaging )
        {
            this.messaging = messaging;
        }

        public static string Hash( string password )
        {
            using ( var sha = SHA256.Create() )
            {
                // The UTF-8 bytes hash to 32 bytes, which give a 44-character Base64 string; this
                // is the form stored in AdminPassword and compared against.
                return Convert.ToBase64String( sha.ComputeHash( Encoding.UTF8.GetBytes( password ) ) );
            }
        }

        public bool RequestAdminRights()
        {
            // An empty stored hash means no password is set, so rights are granted without a
            // prompt.
            if ( string.IsNullOrEmpty( Settings.Default.AdminPassword ) ) { return true; }
            string password;
            // Cancelling the dialog denies rights without showing an error.
            if ( !messaging.InputDialog( "Password", "Administrator's password:", out password ) ) { return false; }
            if ( Hash( password ) == Settings.Default.AdminPassword ) { return true; }
            messaging.Error( "Wrong password." );
            return false;
        }

        public bool LockedMode
        {
            get { return Settings.Default.LockedMode; }
            set
            {
                // Setting the current value again saves nothing and notifies no one.
                if ( value == Settings.Default.LockedMode ) { return; }
                Settings.Default.LockedMode = value;
                Settings.Default.Save();
                lockedModeChanged.OnNext( value );
            }
        }

        public IObservable<bool> LockedModeChanged { get { return lockedModeChanged; } }

        public void ChangePassword()
        {
            if ( !RequestAdminRights() ) { return; }
            string password;
            if ( !messaging.InputDialog( "New password", "New administrator's password (empty for none):", out password ) ) { return; }
            // Empty input clears the password, after which RequestAdminRights grants rights to
            // everyone.
            Settings.Default.AdminPassword = password.Length == 0 ? "" : Hash( password );
            Settings.Default.Save();
        }

        public void ToggleLockedMode()
        {
            // Only leaving locked mode asks for the password; entering it does not.
            if ( LockedMode && !RequestAdminRights() ) { return; }
            LockedMode = !LockedMode;
        }

        public bool LockOnExit { get { return Settings.Default.LockOnExit; } }

        public IObservable<bool> LockOnExitChanged { get { return lockOnExitChanged; } }

        public void ToggleLockOnExit()
        {
            Settings.Default.LockOnExit = !Settings.Default.LockOnExit;
            Settings.Default.Save();
            lockOnExitChanged.OnNext( Settings.Default.LockOnExit );
        }

        public void HandleApplicationExit()
        {
            if ( LockOnExit ) { LockedMode = true; }
        }
    }
}
