// Stand-in for WPFMediaKit's DirectShow device list (a library not served here, and no cameras on
// these machines). It lists the devices that the run names in the environment variables
// STANDIN_VIDEO_INPUT_DEVICES, STANDIN_AUDIO_INPUT_DEVICES and STANDIN_VIDEO_COMPRESSORS
// (names separated by ';'), and none otherwise.
using System;
using System.Linq;

namespace WPFMediaKit.DirectShow.Interop
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11d0-BD43-00A0C911CE86");
        public static readonly Guid VideoCompressorCategory = new Guid("33D9A760-90C8-11d0-BD43-00A0C911CE86");
    }

    public class DsDevice
    {
        public string Name { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            string variable = category == FilterCategory.VideoInputDevice ? "STANDIN_VIDEO_INPUT_DEVICES"
                : category == FilterCategory.AudioInputDevice ? "STANDIN_AUDIO_INPUT_DEVICES"
                : category == FilterCategory.VideoCompressorCategory ? "STANDIN_VIDEO_COMPRESSORS" : null;
            string names = variable == null ? null : Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(names)) return new DsDevice[0];
            return names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(name => new DsDevice { Name = name.Trim() }).ToArray();
        }
    }
}
