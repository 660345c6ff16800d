// Stand-in for the camera preview of the device-setup window: the DirectShow preview graph of a
// camera drawn into the window handle (a device and a renderer, which these machines lack). Here it
// throws when the camera is not in the device list, and otherwise only keeps the choice; it draws
// nothing.
using System;
using System.Linq;
using WPFMediaKit.DirectShow.Interop;

namespace UsabilityStudio.ServiceClasses
{
    /// <summary>
    /// The camera chosen for a window's preview. The camera comes from the DirectShow device list.
    /// </summary>
    public class VideoCapturePipeline
    {
        private string deviceName;
        private IntPtr ownerHandle;

        /// <summary>
        /// Drops the previous choice and keeps the named camera and the window handle; throws when no
        /// such camera is present.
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
