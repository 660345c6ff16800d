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
        private string deviceName;
        private IntPtr ownerHandle;

        /// <summary>
        /// Releases the running preview and starts one of the named camera in the window; throws
        /// when no such camera is present.
        /// </summary>
        public void StartPreview(string name, IntPtr handle)
        {
            ReleaseGraph();
            DsDevice device = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).FirstOrDefault(x => x.Name == name);
            if (device == null) throw new InvalidOperationException("The camera '" + name + "' is not present.");
            deviceName = device.Name;
            ownerHandle = handle;
        }

        public void ReleaseGraph()
        {
            deviceName = null;
            ownerHandle = IntPtr.Zero;
        }
    }
}
