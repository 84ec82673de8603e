/*
 * Defines the database collection, which xUnit runs with parallelization turned off, so its tests
 * never run alongside other collections against the shared database.
 */
using Xunit;

namespace Renrato.Tests
{
    [CollectionDefinition( "database", DisableParallelization = true )]
    public class DatabaseCollection { }
}
