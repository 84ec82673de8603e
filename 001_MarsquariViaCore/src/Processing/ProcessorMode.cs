/*
 * Bit flags that select the Worker passes a processor joins; Preview|Capturing (0x03) runs on
 * frames and captures but not post-process.
 */
using System;

namespace Mars.quariVia.Core.Processing
{
    [Flags]
    public enum ProcessorMode
    {
        None = 0x00,
        Preview = 0x01,
        Capturing = 0x02,
        CapturingPostProcess = 0x04,
    }
}
