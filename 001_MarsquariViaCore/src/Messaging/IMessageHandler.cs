namespace Mars.quariVia.Core.Messaging
{
    /// <summary>
    /// Declares the commands a running instance reacts to: TWAIN mode, activation, capture,
    /// shutdown and compact mode.
    /// </summary>
    public interface IMessageHandler
    {
        void SetTwainMode();
        void Activate();
        void Capture();
        void Shutdown();
        
        void SetCompactMode( bool isCompactMode );
    }
}
