using System;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Marks a class or interface that QuariviaModule registers in the container.
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// How a service is registered: Shared makes one instance for the program, RegisterSelf also
    /// registers the class as itself. Read from the class and from each of its interfaces.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Interface, Inherited = true )]
    public class ServiceMetaAttribute : Attribute
    {
        public bool Shared { get; set; }
        public bool RegisterSelf { get; set; }
    }
}
