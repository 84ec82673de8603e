/*
 * Messenger keyed by any object, so one instance can carry unrelated message kinds.
 */
namespace Nordevo.Framework.Core.Messaging
{
    public class GeneralMessenger : Messenger<object>
    {
    }
}
