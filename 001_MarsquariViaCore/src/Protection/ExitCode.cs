/*
 * Process exit codes, with zero as None and negative values for failures.
 */
namespace Mars.quariVia.Core.Protection
{
    public enum ExitCode
    {
        TimeoutStartingService = -3,
        CouldNotStartService = -2,
        UnknownError = -1,
        None = 0
    }
}
