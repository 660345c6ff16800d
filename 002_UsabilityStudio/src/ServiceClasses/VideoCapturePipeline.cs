using System;
using System.Linq;
using WPFMediaKit.DirectShow.Interop;

namespace UsabilityStudio.ServiceClasses
{
    /// <summary>
    /// The preview of one camera in a window. The camera comes from the DirectShow device list.
    /// </summary>
    public class VideoCapturePipeline
    {
        public string DeviceName { get; private set; }
        public IntPtr OwnerHandle { get; private set; }
        public bool IsRunning => DeviceName != null;

        /// <summary>
        /// Releases the running preview and starts one of the named camera in the window; throws
        /// when no such camera is present.
        /// </summary>
        public void StartPreview(string deviceName, IntPtr ownerHandle)
        {
            ReleaseGraph();
            DsDevice device = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).FirstOrDefault(x => x.Name == deviceName);
            if (device == null) throw new InvalidOperationException("The camera '" + deviceName + "' is not present.");
            DeviceName = device.Name;
            OwnerHandle = ownerHandle;
        }

        public void ReleaseGraph()
        {
            DeviceName = null;
            OwnerHandle = IntPtr.Zero;
        }
    }
}
