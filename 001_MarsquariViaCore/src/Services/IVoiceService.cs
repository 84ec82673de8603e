/*
 * Declares voice prompts with a countdown control placed next to an anchor control.
 */
using System.Windows.Forms;

namespace Mars.quariVia.Core.Services
{
    [ServiceMeta( Shared = true )]
    public interface IVoiceService : IService
    {
        void AddCountDownControl( Control parent, Control anchorControl );
        void Start();
        void RunInformant();
        void ResetInformant();
    }
}
