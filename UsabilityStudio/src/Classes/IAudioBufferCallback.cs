/*
 * Contract for a callback that receives a raw audio buffer with its source, sample time and
 * length, plus a progress bar.
 */
using System;
using System.Windows.Controls;

namespace UsabilityStudio.Classes
{
    public interface IAudioBufferCallback
    {
        int BufferCB(string source, double sampleTimeLine, IntPtr bufferPtr, int bufferLength, ProgressBar progressBar);
    }
}
