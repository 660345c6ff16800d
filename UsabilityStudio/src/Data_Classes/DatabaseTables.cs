/*
 * Plain data holders for capture frames, mouse steps, cursor states, key bindings and version
 * info, where JSON attributes give some properties lowercase names and keep image objects out of
 * serialization. CaptureFrame carries both a GDI bitmap and a WPF image. CreateImageSource must
 * run after FrameBitmap is set, because it builds FrameImage from that bitmap.
 */
using Newtonsoft.Json;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace UsabilityStudio.Data_Classes
{
    public class CaptureFrame
    {
        [JsonProperty(PropertyName = "state")]
        public long State { get; set; }
        [JsonIgnore]
        public System.Drawing.Bitmap FrameBitmap { get; set; }
        [JsonIgnore]
        public System.Windows.Media.ImageSource FrameImage { get; set; }
        [JsonProperty(PropertyName = "offsetX")]
        public int OffsetX { get; set; }
        [JsonProperty(PropertyName = "offsetY")]
        public int OffsetY { get; set; }
        public void CreateImageSource()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // FrameBitmap must be non-null here; encoding it as PNG into memory gives WPF a
                // stream it can decode.
                FrameBitmap.Save(memory, ImageFormat.Png);
                // Rewind the stream, because Save leaves the position at the end and the decoder
                // would read nothing.
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole image during EndInit, so FrameImage stays usable after
                // the using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                FrameImage= bitmapimage;
            }
        }
    }
    public class FrameState
    {
        public long state { get; set; }
        public int offsetX { get; set; }
        public int offsetY { get; set; }
    }
    public class MouseStep
    {
        public TimedMouseAction mouseAction { get; set; }
        public int Button { get; set; }
        public double posX { get; set; }
        public double posY { get; set; }
    }
    public class CursorState
    {
        public long state { get; set; }
        public System.Drawing.Image cursorImage { get; set; }
    }
    public class KeyBinding
    {
        public string Key { get; set; }
    }
    public class DataNewVersionInfo
    {
        [JsonProperty(PropertyName = "version")]
        public string versionValue { get; set; }
        [JsonProperty(PropertyName = "date")]
        public long versionDate { get; set; }
        
    }

}
