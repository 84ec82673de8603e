using Mars.Common.Interfaces;

namespace Mars.quariVia.Core.Processing
{
    /// <summary>
    /// Declares where a fully processed capture goes; Worker calls Receive once after every
    /// processing pass.
    /// </summary>
    [ServiceMeta( RegisterSelf = true )]
    public interface ICaptureDestination : IService
    {
        void Receive<TImageInfo>( ProcessorContext<TImageInfo> context );
    }
}
