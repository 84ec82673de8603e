namespace Mars.Common.Messaging
{
    /// <summary>Receives messages from other processes once StartListening is called.</summary>
    public interface IMessageListener
    {
        void StartListening();
        void StopListening();
    }
}
