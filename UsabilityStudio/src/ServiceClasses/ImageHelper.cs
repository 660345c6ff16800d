using System;
using System.Drawing;
using System.IO;

namespace UsabilityStudio.ServiceClasses
{
    public class ImageHelper
    {
        /// <summary>
        /// Saves the audio of the AVI file as a wave file; nothing when there is no AVI file.
        /// </summary>
        public static void ExtractAudio(string aviPath, string wavePath)
        {
            if (!File.Exists(aviPath)) return;
            new AviFile().ExtractAudio(aviPath, wavePath);
        }

        /// <summary>
        /// A copy of the frame drawn anew, which replaces the given frame; null when the frame
        /// can't be drawn.
        /// </summary>
        public static Bitmap FixBrokenBitmap(Bitmap frame)
        {
            try
            {
                Bitmap copy = new Bitmap(frame.Width, frame.Height, frame.PixelFormat);
                using (Graphics graphics = Graphics.FromImage(copy))
                {
                    graphics.DrawImage(frame, 0, 0, frame.Width, frame.Height);
                }
                frame.Dispose();
                return copy;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
