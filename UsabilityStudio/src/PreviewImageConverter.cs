using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace UsabilityStudio
{
    /// <summary>
    /// This converter is for retreiving the preview picture of a file,
    /// falling back to a placeholder picture when no file is given.
    /// </summary>
    public class PreviewImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert the name of the file into a picture.
        /// </summary>
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            String CurrentPath = (String)value;
            // With no file name, the bundled placeholder next to the entry executable is used
            // instead.
            if ((null == CurrentPath) || ("" == CurrentPath))
            {
                String assem = Assembly.GetEntryAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(assem);
                // CodeBase is a file URI with escaped characters such as %20, so it is unescaped
                // to get a usable path.
                String path = Uri.UnescapeDataString(uri.Path);
                CurrentPath = Path.GetDirectoryName(path) +
                    "\\Resources\\NoPreview.png";
            }
            // A missing file, including a missing placeholder, yields null and so no image.
            if (!File.Exists(CurrentPath))
                return null;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(CurrentPath, UriKind.RelativeOrAbsolute);
            // OnLoad reads the whole file during EndInit so the file is not kept locked
            // afterwards.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            // Skipping the image cache makes a changed file at the same path load fresh.
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Not supported; always returns null.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture) => null;
    }
}
