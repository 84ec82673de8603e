/*
 * Internal outcome of an activation data check: Ok, a specific invalid item, or None.
 */
namespace Mars.quariVia.Core.Protection
{
    internal enum CheckActivationDataResult
    {
        None,
        Ok,
        InvalidSerialNumber,
        InvalidActivationCode,
        InvalidAuthenticationCode,
        InvalidHardwareId,
    }
}
