/*
 * Wraps the Windows AVIFile library through P/Invoke to write bitmaps into a compressed AVI video
 * stream, to read video frames back as bitmaps or PNG files, and to copy or export audio streams.
 * Writing runs createFile, then WriteFrame once per frame, then closeFile. Random-access reading
 * runs extractFrameBegin, then extractFrame any number of times with the returned
 * ExtractFrameData, then extractFrameEnd. extractFrames, ExtractAudio and both addAudioStream
 * overloads do their work within a single call. The fields FileHandle, videoStream and
 * compressedVideoStream carry open handles between calls, and closeFile releases whichever are
 * nonzero before calling AVIFileExit.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using UsabilityStudio.ServiceClasses;

namespace UsabilityStudio
{
    /// <summary>
    /// Every open method writes FileHandle, so starting a second sequence on the same instance
    /// replaces the handle the first sequence would release.
    /// </summary>
    public class AviFile
    {
        //**************************************
        // BITMAP FILE HEADER Structure
        //**************************************
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPFILEHEADER
        {
            /// <summary>
            /// With Pack = 1 the five fields take 14 bytes (2+4+2+2+4) with no padding after
            /// bfType; Marshal.SizeOf reports this size when extractFrames and extractFrame compute
            /// bfOffBits.
            /// </summary>
            public Int16 bfType;
            public int bfSize;
            public Int16 bfReserved1;
            public Int16 bfReserved2;
            public int bfOffBits;
        }

        //**************************************
        // BITMAP INFO HEADER Structure
        //**************************************
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPINFOHEADER
        {
            /// <summary>
            /// Sequential layout gives 40 bytes, the value biSize receives from Marshal.SizeOf in
            /// createFile, extractFrames and extractFrameBegin.
            /// </summary>
            public Int32 biSize;
            public Int32 biWidth;
            /// <summary>
            /// A positive height declares rows stored bottom-up, which is why WriteFrame flips each
            /// bitmap vertically before writing it.
            /// </summary>
            public Int32 biHeight;
            public Int16 biPlanes;
            /// <summary>
            /// Values below 16 make extractFrames and extractFrame copy PALETTE_SIZE extra bytes
            /// after the header and move bfOffBits past them.
            /// </summary>
            public Int16 biBitCount;
            /// <summary>
            /// Zero means uncompressed RGB; every header built here leaves it at zero, describing
            /// raw input frames or requesting raw output frames.
            /// </summary>
            public Int32 biCompression;
            /// <summary>
            /// Count of pixel bytes; extractFrames and extractFrame size their copy from the value
            /// the decoder puts here.
            /// </summary>
            public Int32 biSizeImage;
            public Int32 biXPelsPerMeter;
            public Int32 biYPelsPerMeter;
            public Int32 biClrUsed;
            public Int32 biClrImportant;
        }

        //**************************************
        // AVISTREAMINFO Structure
        //**************************************
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AVISTREAMINFO
        {
            /// <summary>
            /// fccType and fccHandler hold four-character codes built by mmioFOURCC or
            /// mmioStringToFOURCC.
            /// </summary>
            public Int32 fccType;
            public Int32 fccHandler;
            public Int32 dwFlags;
            public Int32 dwCaps;
            public Int16 wPriority;
            public Int16 wLanguage;
            /// <summary>
            /// The readers here report dwRate alone as the frame rate, which equals frames per
            /// second when the file's dwScale is 1.
            /// </summary>
            public Int32 dwScale;
            public Int32 dwRate;
            public Int32 dwStart;
            public Int32 dwLength;
            public Int32 dwInitialFrames;
            public Int32 dwSuggestedBufferSize;
            public Int32 dwQuality;
            /// <summary>
            /// Bytes per audio sample; both addAudioStream overloads multiply the stream length by
            /// it to get a byte count, so a value of 0 gives a zero-byte copy.
            /// </summary>
            public Int32 dwSampleSize;
            /// <summary>
            /// createFile sets this to the whole bitmap, and extractFrameBegin reads the frame size
            /// back as right - left and bottom - top.
            /// </summary>
            public RECT rcFrame;
            public Int32 dwEditCount;
            public Int32 dwFormatChangeCount;
            /// <summary>
            /// ByValArray with SizeConst 64 marshals 64 UTF-16 units inline; an array of another
            /// length fails to marshal, so createFile allocates exactly 64.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public UInt16[] szName;
        }

        /// <summary>
        /// Fields are unsigned, so the subtractions in extractFrameBegin are done in uint before
        /// the cast to int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public uint left;
            public uint top;
            public uint right;
            public uint bottom;
        }

        //**************************************
        // PCMWAVEFORMAT structure
        //**************************************
        public struct PCMWAVEFORMAT
        {
            /// <summary>
            /// Without a StructLayout attribute the default sequential layout with natural
            /// alignment applies: the seven fields take 18 bytes and Marshal.SizeOf pads the struct
            /// to 20, the format size both addAudioStream overloads pass.
            /// </summary>
            public Int16 wFormatTag;
            public Int16 nChannels;
            public Int32 nSamplesPerSec;
            public Int32 nAvgBytesPerSec;
            public Int16 nBlockAlign;
            public Int16 wBitsPerSample;
            public Int16 cbSize;
        }

        //**************************************
        // AVIFILEINFO structure
        //**************************************
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AVIFILEINFO
        {
            /// <summary>
            /// Receives whole-file information from AVIFileInfo; szFileType needs 64 elements for
            /// the same SizeConst reason as AVISTREAMINFO.szName.
            /// </summary>
            public uint dwMaxBytesPerSec;// max. transfer rate
            public uint dwFlags;// the ever-present flags
            public uint dwCaps;
            public uint dwStreams;
            public uint dwSuggestedBufferSize;

            public uint dwWidth;
            public uint dwHeight;

            public uint dwScale;
            public uint dwRate;// dwRate / dwScale == samples/second
            public uint dwLength;

            public uint dwEditCount;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public UInt16[] szFileType;

        }
        //**************************************
        // AVICOMPRESSOPTIONS Structure
        //**************************************
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AVICOMPRESSOPTIONS
        {
            /// <summary>
            /// Passed by ref to AVIMakeCompressedStream in createFile; fccHandler picks the
            /// compressor, and lpFormat and lpParms point at unmanaged blocks of cbFormat and
            /// cbParms bytes that nothing in this class allocates or frees.
            /// </summary>
            public UInt32 fccType;
            public UInt32 fccHandler;
            public UInt32 dwKeyFrameEvery;
            public UInt32 dwQuality;
            public UInt32 dwBytesPerSecond;
            public UInt32 dwFlags;
            public IntPtr lpFormat;
            public UInt32 cbFormat;
            public IntPtr lpParms;
            public UInt32 cbParms;
            public UInt32 dwInterleaveEvery;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class AVICOMPRESSOPTIONS_CLASS
        {
            /// <summary>
            /// Same fields as AVICOMPRESSOPTIONS in a class; ExtractAudio passes it by ref to
            /// AVISaveV, and a class passed by ref marshals as a pointer to a pointer to its
            /// fields, the shape of a one-entry array of options pointers.
            /// </summary>
            public UInt32 fccType;
            public UInt32 fccHandler;
            public UInt32 dwKeyFrameEvery;
            public UInt32 dwQuality;
            public UInt32 dwBytesPerSecond;
            public UInt32 dwFlags;
            public IntPtr lpFormat;
            public UInt32 cbFormat;
            public IntPtr lpParms;
            public UInt32 cbParms;
            public UInt32 dwInterleaveEvery;

            public AVICOMPRESSOPTIONS ToStruct()
            {
                // Copies each field one to one; the pointer fields are copied as values, so both
                // objects then refer to the same unmanaged blocks.
                return new AVICOMPRESSOPTIONS
                {
                    fccType = this.fccType,
                    fccHandler = this.fccHandler,
                    dwKeyFrameEvery = this.dwKeyFrameEvery,
                    dwQuality = this.dwQuality,
                    dwBytesPerSecond = this.dwBytesPerSecond,
                    dwFlags = this.dwFlags,
                    lpFormat = this.lpFormat,
                    cbFormat = this.cbFormat,
                    lpParms = this.lpParms,
                    cbParms = this.cbParms,
                    dwInterleaveEvery = this.dwInterleaveEvery
                };
            }
        }

        /// <summary>
        /// Carries state from extractFrameBegin to extractFrame and extractFrameEnd. Being a
        /// struct, each call receives a copy, so changes extractFrame makes to FormatHeader never
        /// reach the caller's copy.
        /// </summary>
        public struct ExtractFrameData
        {
            /// <summary>
            /// Index from AVIStreamStart; extractFrame treats lower frame numbers as lying before
            /// the clip.
            /// </summary>
            public int FirstFrame;
            /// <summary>
            /// Stream length from AVIStreamLength, a count of frames rather than a last index.
            /// </summary>
            public int FrameCount;
            /// <summary>
            /// Raw dwRate of the stream, not divided by dwScale.
            /// </summary>
            public int frameRate;
            public BITMAPINFOHEADER FormatHeader;
            /// <summary>
            /// Get-frame object from AVIStreamGetFrameOpen held as an int; extractFrame decodes
            /// through it and extractFrameEnd closes it.
            /// </summary>
            public int FrameHandle;
            /// <summary>
            /// Set only at the end of extractFrameBegin; each early return leaves it false with
            /// only the fields filled before the failure.
            /// </summary>
            public bool isReady;
        }

        /// <summary>
        /// Open file handle shared by the open, write, read and close methods; 0 means none, which
        /// closeFile relies on to skip the release.
        /// </summary>
        public int FileHandle;
        /// <summary>
        /// Uncompressed video stream, created by createFile or taken from the file by
        /// extractFrameBegin, and released by closeFile.
        /// </summary>
        private IntPtr videoStream;
        /// <summary>
        /// Compressor that createFile wraps around videoStream; WriteFrame writes here, and
        /// closeFile releases it before videoStream.
        /// </summary>
        private IntPtr compressedVideoStream;
        /// <summary>
        /// Byte size of one frame, stride times height of the bitmap given to createFile;
        /// WriteFrame passes it for every frame, so later frames need that same size and pixel
        /// format.
        /// </summary>
        private int videoStreamBufferSize;
        private int width;
        private int height;
        /// <summary>
        /// Bits per pixel from convertPixelFormatToBitCount, copied into the stream's format
        /// header.
        /// </summary>
        private int ImageBitCount;

        // Bitmap magic cookie 
        public const int BMP_MAGIC_COOKIE = 19778;
        /// <summary>
        /// Bytes of palette assumed after the header when biBitCount is below 16, room for 256
        /// four-byte entries. Being a mutable static, a change affects every instance.
        /// </summary>
        public static int PALETTE_SIZE = 1024;
        // AVI Flags
        public const int AVICOMPRESSF_INTERLEAVE = 0x1;	// interleave
        public const int AVICOMPRESSF_DATARATE = 0x2;	// use a data rate
        public const int AVICOMPRESSF_KEYFRAMES = 0x4;	// use keyframes
        public const int AVICOMPRESSF_VALID = 0x8;	// has valid data?
        // dwFlags
        public const int AVIIF_KEYFRAME = 0x00000010;  // this frame is a key frame.

        //**************************************
        // AVIERR codes
        //**************************************
        public const uint AVIERR_UNSUPPORTED = 0x80044065;
        /// <summary>
        /// These are HRESULT failure codes held as uint; aviError casts the int result to uint
        /// before comparing, e.g. -2147205018 becomes 0x80044066, AVIERR_BADFORMAT.
        /// </summary>
        public const uint AVIERR_BADFORMAT = 0x80044066;
        public const uint AVIERR_MEMORY = 0x80044067;
        public const uint AVIERR_INTERNAL = 0x80044068;
        public const uint AVIERR_BADFLAGS = 0x80044069;
        public const uint AVIERR_BADPARAM = 0x8004406A;
        public const uint AVIERR_BADSIZE = 0x8004406B;
        public const uint AVIERR_BADHANDLE = 0x8004406C;
        public const uint AVIERR_FILEREAD = 0x8004406D;
        public const uint AVIERR_FILEWRITE = 0x8004406E;
        public const uint AVIERR_FILEOPEN = 0x8004406F;
        public const uint AVIERR_COMPRESSOR = 0x80044070;
        public const uint AVIERR_NOCOMPRESSOR = 0x80044071;
        public const uint AVIERR_READONLY = 0x80044072;
        public const uint AVIERR_NODATA = 0x80044073;
        public const uint AVIERR_BUFFERTOOSMALL = 0x80044074;
        public const uint AVIERR_CANTCOMPRESS = 0x80044075;
        public const uint AVIERR_USERABORT = 0x800440C6;
        public const uint AVIERR_ERROR = 0x800440C7;

        // mmioFOURCC
        public static readonly int streamtypeVIDEO = mmioFOURCC('v', 'i', 'd', 's');
        /// <summary>
        /// Like streamtypeVIDEO, each packs four characters into an int with the first in the low
        /// byte; 'v','i','d','s' gives 0x73646976.
        /// </summary>
        public static readonly int streamtypeAUDIO = mmioFOURCC('a', 'u', 'd', 's');
        public static readonly int streamtypeMIDI = mmioFOURCC('m', 'i', 'd', 's');
        public static readonly int streamtypeTEXT = mmioFOURCC('t', 'x', 't', 's');
        //**************************************
        // AVIFileOpen uMode
        //**************************************
        public const int OF_READ = 0x00000000;
        /// <summary>
        /// createFile combines OF_CREATE | OF_WRITE into 0x1001; OF_READ is 0, the mode every
        /// reader here uses.
        /// </summary>
        public const int OF_WRITE = 0x00000001;
        public const int OF_READWRITE = 0x00000002;
        public const int OF_CREATE = 0x00001000;

        

        //**************************************
        // DLL Functions
        //**************************************
        [DllImport("avifil32.dll", PreserveSig = true, SetLastError = true)]
        public static extern int AVIFileOpenW(
            ref int ppfile,
            [MarshalAs(UnmanagedType.LPWStr)] string szFile,
            int uMode,
            int lpHandler);

        /// <summary>
        /// The new stream's handle comes back through ppavi; createFile and both addAudioStream
        /// overloads pass a filled AVISTREAMINFO by ref.
        /// </summary>
        [DllImport("avifil32.dll", CharSet = CharSet.Unicode, EntryPoint = "AVIFileCreateStream", PreserveSig = true)]
        public static extern int AVIFileCreateStream(int pfile, out IntPtr ppavi, ref AVISTREAMINFO ptr_streaminfo);

        /// <summary>
        /// Wraps the source stream in a compressing stream built from the options; createFile
        /// passes the last argument as 0.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true, CharSet = CharSet.Auto)]
        public static extern int AVIMakeCompressedStream(
    out IntPtr ppsCompressed,
    IntPtr ppsSource,
    ref AVICOMPRESSOPTIONS ao,
    int dummy);

        /// <summary>
        /// Overload for video formats; the PCMWAVEFORMAT overload below serves audio. cbFormat is
        /// the byte size of the struct passed.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamSetFormat(
IntPtr pavi
, int lPos
, ref BITMAPINFOHEADER lpFormat
, int cbFormat);

        /// <summary>
        /// Closes a get-frame object; extractFrames and extractFrameEnd call it before the stream
        /// it reads from is released.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamGetFrameClose(
        int pGetFrameObj );

        /// <summary>
        /// A result of -1 is treated as failure by extractFrames and extractFrameBegin.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamLength(
    int pavi
);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamSetFormat(
            IntPtr pavi
            , int lPos
            , ref PCMWAVEFORMAT lpFormat
            , int cbFormat);

        /// <summary>
        /// Reads a stream's format into a BITMAPINFOHEADER; cbFormat goes in as the buffer size.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamReadFormat(
        IntPtr pavi
        , int lPos
        , ref BITMAPINFOHEADER lpFormat
        , ref int cbFormat);

        /// <summary>
        /// Overload with an int where the format buffer goes; passing 0 gives the library a null
        /// buffer, so it only reports the needed size in cbFormat.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamReadFormat(
        IntPtr pavi
        , int lPos
        , int empty
        , ref int cbFormat);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamReadFormat(
            IntPtr pavi
            , int lPos
            , ref PCMWAVEFORMAT lpFormat
            , ref int cbFormat);

        /// <summary>
        /// plBytes and plSamples receive the bytes and samples actually read; the two-file
        /// addAudioStream passes lSamples as -1 so the library fits as many samples as cbBuffer
        /// holds.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamRead(
IntPtr pavi
, int lStart
, int lSamples
, IntPtr lpBuffer
, int cbBuffer
, out int plBytes
, out int plSamples
);

        /// <summary>
        /// lSamples counts frames or samples while cbBuffer counts bytes; dwFlags takes
        /// AVIIF_KEYFRAME or 0, and every call here passes 0 for the last two arguments.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamWrite(
        IntPtr pavi
        , int lStart
        , int lSamples
    , IntPtr lpBuffer
        , int cbBuffer
        , int dwFlags
        , int dummy1, int dummy2);

        /// <summary>
        /// Builds a four-character code from a string through the ANSI entry point; every call here
        /// passes uFlags as 0.
        /// </summary>
        [DllImport("winmm.dll", PreserveSig = true, EntryPoint = "mmioStringToFOURCCA")]
        public static extern int mmioStringToFOURCC(
        string sz
        , int uFlags);


        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamRelease(IntPtr pavi);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIFileRelease(
            int pfile);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern void AVIFileExit();

        /// <summary>
        /// Each method here that opens a file calls AVIFileInit first; closeFile and the methods'
        /// exit paths call AVIFileExit.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern void AVIFileInit();

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIFileInfo(
            int pfile, ref AVIFILEINFO pfi, int lSize);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIFileGetStream(
            int pfile,
            out IntPtr ppavi,
            int fccType,
            int lParam);

        /// <summary>
        /// A result of -1 is treated as failure by the readers.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamStart(
            int pavi);

        /// <summary>
        /// bih describes the output format wanted from the decoder; the result is a get-frame
        /// object as an int, which the readers store without checking.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamGetFrameOpen(
            IntPtr pAVIStream,
            ref BITMAPINFOHEADER bih);

        /// <summary>
        /// Returns the address of a packed DIB, the decoder's BITMAPINFOHEADER followed by any
        /// palette and the pixel bytes, or 0 when the frame cannot be decoded.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamGetFrame(
            int pGetFrameObj,
            int lPos);

        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVIStreamInfo(
            IntPtr pAVIStream,
            ref AVISTREAMINFO psi,
            int lSize);

        /// <summary>
        /// Saves nStreams streams to szFile; ExtractAudio passes one stream and one options object,
        /// with 0 for the second and third arguments.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        public static extern int AVISaveV(
            String szFile,
            Int16 empty,
            Int16 lpfnCallback,
            Int16 nStreams,
            ref IntPtr ppavi,
            ref AVICOMPRESSOPTIONS_CLASS plpOptions
            );

        /// <summary>
        /// Casts the WPF Application.Current, which throws InvalidCastException when the running
        /// application is not an App.
        /// </summary>
        public static App CurrentApp => (App)System.Windows.Application.Current;
        /// <summary>
        /// Alias of FileHandle; the two-file addAudioStream reads the second instance's handle
        /// through it.
        /// </summary>
        public int File { get { return FileHandle; } set { FileHandle = value; } }

        /// <summary>
        /// Each char is cast to byte, so only its low 8 bits count; e.g. 'a','u','d','s' gives
        /// 0x73647561.
        /// </summary>
        static public int mmioFOURCC(char ch0, char ch1, char ch2, char ch3)
        {
            return ((byte)(ch0) | ((byte)(ch1) << 8) |
                ((byte)(ch2) << 16) | ((byte)(ch3) << 24));
        }

        //**************************************
        // Functions
        //**************************************
        public void closeFile()
        {
            // Releases the compressing stream before the source stream it wraps, and both before
            // the file, zeroing each handle so that a second call skips those releases;
            // AVIFileExit runs on every call.
            int res = 0;
            if (IntPtr.Zero != compressedVideoStream)
            {
                res = AVIStreamRelease(compressedVideoStream);
                this.compressedVideoStream = IntPtr.Zero;
            }
            if (IntPtr.Zero != videoStream)
            {
                res = AVIStreamRelease(videoStream);
                this.videoStream = IntPtr.Zero;
            }
            if (0 != FileHandle)
            {
                res = AVIFileRelease(FileHandle);
                FileHandle = 0;
            }
            AVIFileExit();
        }

        /// <summary>
        /// Reads the bit depth from the enum name: the digits after "Format".
        /// Format24bppRgb gives 24, Format32bppArgb 32 and Format8bppIndexed 8; names not starting
        /// with "Format" give -1.
        /// </summary>
        private int convertPixelFormatToBitCount(System.Drawing.Imaging.PixelFormat pixelFormat)
        {
            string pf = pixelFormat.ToString();

            if (!pf.StartsWith("Format"))
                return -1;
            // Substring(6, 2) takes the two characters after the prefix; for one-digit depths the
            // second is the 'b' of the suffix, which TrimEnd drops, e.g. Format1bppIndexed gives
            // "1b" and then 1.
            pf = pf.Substring(6, 2).TrimEnd('b');
            return short.Parse(pf);
        }

        public void WriteFrame(Bitmap frame, int frameNumber)
        {
            // A frame is written only when its number exceeds the last one written successfully;
            // lastFrameNumber starts at 0, so frame 0 and any repeated or earlier number are
            // ignored and the bitmap is left as passed in.
            if (lastFrameNumber < frameNumber)
            {
                try
                {
                    // Rotating 180 degrees and flipping horizontally amounts to a vertical flip,
                    // putting GDI+ top-down rows into the bottom-up order declared by the positive
                    // biHeight that createFile sets; it alters the caller's bitmap in place.
                    frame.RotateFlip(RotateFlipType.Rotate180FlipX);
                }
                catch (Exception)
                {
                    // When the flip throws, ImageHelper.FixBrokenBitmap supplies a replacement
                    // bitmap; a null result drops the frame without writing anything.
                    frame = ImageHelper.FixBrokenBitmap(frame);
                    if (frame != null)
                       frame.RotateFlip(RotateFlipType.Rotate180FlipX);
                    else
                      return;
                }
                // Locked read-only in the bitmap's own pixel format, so the bytes at Scan0 must
                // match the bit count and buffer size that createFile took from its bitmap.
                System.Drawing.Imaging.BitmapData bitmapData =

   frame.LockBits(
       new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
       System.Drawing.Imaging.ImageLockMode.ReadOnly,
       frame.PixelFormat);
                int res = 0;
                try
                {
                    // Writes one frame at position frameNumber through the compressor, so
                    // positions in the file follow the caller's numbering.
                    res = AVIStreamWrite(
                        compressedVideoStream,  // compressed stream pointer
                        frameNumber,               // position in the stream to put the frame
                        1,								// number of frames to write
                        bitmapData.Scan0,				// pointer to data
                        videoStreamBufferSize,			// size of this frame
                        0,							// flags....
                        0, 0);
                }
                catch (Exception) //if the frame is malformed.
                {
                    // An exception from the native call counts as a failed write, so
                    // lastFrameNumber stays unchanged and a later call with the same number is
                    // attempted again.
                    res = -1;
                }
                // The bits are unlocked and the bitmap disposed whether or not the write
                // succeeded, so the caller must not use the bitmap after this call.
                frame.UnlockBits(bitmapData);
                frame.Dispose();
                if (res == 0)
                    lastFrameNumber = frameNumber;
            }
        }

        /// <summary>
        /// Highest frame number written successfully; neither createFile nor closeFile resets it,
        /// so it carries over if the same instance writes another file.
        /// </summary>
        private int lastFrameNumber = 0;

        public void createFile(string fileName, int rate, Bitmap frame, AVICOMPRESSOPTIONS options)
        {
            // Must run before WriteFrame: it opens the file, creates the stream and its
            // compressor, and sets the format and buffer size that WriteFrame depends on.
            AVIFileInit();
            // Any file already at the path is deleted, so the AVI is created from scratch.
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName); // Delete old AVI file and create a new one
            int res = AVIFileOpenW(
                ref FileHandle,
                fileName,
                OF_CREATE | OF_WRITE, // Create a new file to write
                0);


            // The bitmap only supplies size and pixel format here; it is neither written as a
            // frame nor disposed.
            System.Drawing.Imaging.BitmapData bitmapData =
     frame.LockBits(
         new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
         System.Drawing.Imaging.ImageLockMode.ReadOnly,
         frame.PixelFormat);
            // Size of image
            videoStreamBufferSize = bitmapData.Stride * bitmapData.Height;
            // E.g. a 640 x 480 bitmap at 24 bits has a stride of 1920, giving a buffer size of
            // 921600 bytes.
            width = bitmapData.Width;
            height = bitmapData.Height;
            // A pixel format whose name lacks the Format prefix yields -1, which then goes into
            // biBitCount.
            ImageBitCount = convertPixelFormatToBitCount(frame.PixelFormat);
            frame.UnlockBits(bitmapData);
            // Constant frame rate
            // Video stream
            AVISTREAMINFO psi = new AVISTREAMINFO();
            psi.fccType = mmioStringToFOURCC("vids", 0); // video stream
            psi.fccHandler = mmioStringToFOURCC("XVID", 0); // handler for xvid 
            psi.dwFlags = 0x0;
            psi.dwCaps = 0x0;
            psi.wLanguage = 0;
            psi.wPriority = 0;
            psi.dwScale = 1; // dwRate / dwScale == samples/second
            psi.dwRate = rate; // dwRate / dwScale == samples/second
            psi.dwStart = 0;
            psi.dwLength = 0;
            psi.dwInitialFrames = 0;
            // The suggested buffer equals one uncompressed frame.
            psi.dwSuggestedBufferSize = videoStreamBufferSize;
            psi.dwQuality = -1; // Use default Quality
            psi.dwSampleSize = 0;
            psi.rcFrame.top = 0;
            psi.rcFrame.left = 0;
            psi.rcFrame.right = (uint)width;
            psi.rcFrame.bottom = (uint)height;
            psi.dwEditCount = 0;
            psi.dwFormatChangeCount = 0;
            // Allocated with 64 elements to satisfy the SizeConst marshalling of szName.
            psi.szName = new UInt16[64];
            // The new stream handle goes to videoStream, on which the compressed stream is built
            // next.
            res = AVIFileCreateStream(FileHandle, out videoStream, ref psi);

            // options selects the compressor; compressedVideoStream wraps videoStream and both
            // stay open until closeFile.
            res = AVIMakeCompressedStream(out compressedVideoStream, videoStream, ref options, 0);

            // Describe the compressed video
            // BITMAPINFOHEADER
            BITMAPINFOHEADER bitmapInfoHeader = new BITMAPINFOHEADER();
            // biSize is 40 for this layout, and biCompression stays 0, so the header describes the
            // uncompressed frames that WriteFrame hands to the compressor.
            bitmapInfoHeader.biSize = Marshal.SizeOf(bitmapInfoHeader);
            bitmapInfoHeader.biWidth = width;
            bitmapInfoHeader.biHeight = height;
            bitmapInfoHeader.biPlanes = 1;
            bitmapInfoHeader.biBitCount = (short)ImageBitCount;
            bitmapInfoHeader.biSizeImage = videoStreamBufferSize;

            // Write info for new stream
            res = AVIStreamSetFormat(
                compressedVideoStream,
                0,
                ref bitmapInfoHeader,
                bitmapInfoHeader.biSize);
        }


        //**************************************
        // Read Frames
        //**************************************
        public int extractFrames(string sFileAvi, out int frameRate)
        {
            // Exports each frame of the first video stream as a PNG named after the AVI path plus
            // "-" and the frame index, returning the stream length or -1 on failure; frameRate is
            // zeroed first so it has a value on every return.
            AVIFileInit();
            frameRate = 0;
            // Open AVI
            int res = AVIFileOpenW(
                ref FileHandle, // Pointer to File
                sFileAvi,  // File Path
                OF_READ, // Read only access
                0); // Must be 0 or NULL

            // On open failure any handle already written to FileHandle is released before
            // returning -1.
            if (res != 0)
            {
                // Could not open file
                if (FileHandle != 0) AVIFileRelease(FileHandle);
                return (-1);
            }

            // Get AVI Stream
            AVIFILEINFO info = new AVIFILEINFO();
            res = AVIFileInfo(
                FileHandle, // AVI file 
                ref info, // pointer to struct which receives AVI information
                Marshal.SizeOf(info)); // information size (max)

            IntPtr aviStream;
            // Takes the first video stream; a file without one fails here and returns -1.
            res = AVIFileGetStream(
                FileHandle, // AVI file 
                out aviStream, // stream (our new variable)
                streamtypeVIDEO, // Get Video stream out of the AVI file (there also audio streams and other ones)
                0); // instance stream 0 (first video stream, if we take #1 then we would get the next video stream of this file)

            if (res != 0)
            {
                // Operation failed
                AVIStreamRelease(aviStream); // close the stream
                AVIFileExit(); // Close engine
                return (-1);
            }

            // Get pointer of video stream
            AVISTREAMINFO streaminfo = new AVISTREAMINFO();
            AVIStreamInfo(aviStream, ref streaminfo, Marshal.SizeOf(streaminfo));
            frameRate = streaminfo.dwRate;
            // Number of frames in clip
            int lstart = AVIStreamStart(aviStream.ToInt32());
            if (-1 == lstart)
            {
                AVIStreamRelease(aviStream); // close the stream
                AVIFileExit(); // Close engine
                return (-1);
            }
            // The loop runs i from lstart up to lastframe - 1, covering lastframe - lstart frames;
            // with start 0 and length 100 that is frames 0 to 99.
            int lastframe = AVIStreamLength(aviStream.ToInt32());
            if (-1 == lastframe)
            {
                AVIStreamRelease(aviStream); // close the stream
                AVIFileExit(); // Close engine
                return (-1);
            }

            // Requests 24-bit uncompressed output; width and height stay 0, so the decoder chooses
            // the frame size.
            BITMAPINFOHEADER bih = new BITMAPINFOHEADER();
            bih.biBitCount = 24;
            bih.biClrImportant = 0;
            bih.biClrUsed = 0;
            bih.biCompression = 0;
            bih.biPlanes = 1;
            bih.biSize = Marshal.SizeOf(bih);
            bih.biXPelsPerMeter = 0;
            bih.biYPelsPerMeter = 0;
            // Rows of 3-byte pixels are rounded up to a multiple of four bytes, e.g. width 10
            // gives 30 + 3 = 33, masked to 32 bytes per row; with width and height still 0 here
            // the product is 0.
            bih.biSizeImage = ((((bih.biWidth * 3) + 3) & 0xFFFC) * bih.biHeight);
            int pgf = AVIStreamGetFrameOpen(aviStream, ref bih);

            int number = 0;
            for (int i = lstart; i < lastframe; i++)
            {
                // number counts from 0 relative to the stream start and goes to AVIStreamGetFrame,
                // while i names the output file.
                number = i - lstart;
                // Get a Frame
                int fp = AVIStreamGetFrame(pgf, number);

                // The decoded block starts with the decoder's own header, which replaces bih and
                // supplies the real size and bit count of this frame.
                bih = (BITMAPINFOHEADER)Marshal.PtrToStructure(new IntPtr(fp), bih.GetType());
                // Pointer at data
                byte[] data;
                int ptrDat = fp + Marshal.SizeOf(bih);
                // The copy starts right after the header and takes the palette region along with
                // the pixels for palettized depths.
                if (bih.biBitCount < 16)
                    data = new Byte[bih.biSizeImage + PALETTE_SIZE];
                else
                    data = new Byte[bih.biSizeImage];
                Marshal.Copy(new IntPtr(ptrDat), data, 0, data.Length);

                // make header
                byte[] header = new Byte[Marshal.SizeOf(bih)];
                // premier header
                IntPtr ptr = Marshal.AllocHGlobal(header.Length);
                // The header becomes bytes by marshalling it into unmanaged memory and copying it
                // back, freeing that memory at once.
                Marshal.StructureToPtr(bih, ptr, false);
                Marshal.Copy(ptr, header, 0, header.Length);
                Marshal.FreeHGlobal(ptr); // free memory


                // make FileHeader
                BITMAPFILEHEADER bf = new BITMAPFILEHEADER();
                bf.bfType = BMP_MAGIC_COOKIE; // BM
                bf.bfSize = 55 + bih.biSizeImage;
                bf.bfReserved1 = 0;
                bf.bfReserved2 = 0;
                // bfOffBits is 14 + 40 = 54 for frames of 16 bits or more, or 1078 with the
                // palette added, pointing at the first pixel byte.
                bf.bfOffBits = (Marshal.SizeOf(bih) + Marshal.SizeOf(bf));
                if (bih.biBitCount < 16)
                    bf.bfOffBits += PALETTE_SIZE;    // add palette size

                // Write bmp to mem
                BinaryWriter bw = new BinaryWriter(new MemoryStream());
                // BinaryWriter writes each field little-endian in order, reproducing the 14-byte
                // packed file header ahead of the info header and pixels.
                bw.Write(bf.bfType);
                bw.Write(bf.bfSize);
                bw.Write(bf.bfReserved1);
                bw.Write(bf.bfReserved2);
                bw.Write(bf.bfOffBits);
                bw.Write(header);
                bw.Write(data);
                // Create bitmap and save as file
                Bitmap b = (Bitmap)Bitmap.FromStream(bw.BaseStream);
                // Drawing into a new Bitmap gives an image that no longer depends on the memory
                // stream, which GDI+ needs kept open for a bitmap loaded from a stream; only after
                // that are b and the stream closed.
                Bitmap c = new Bitmap(b.Width, b.Height);
                Graphics g = Graphics.FromImage(c);
                g.DrawImage(b, 0, 0);
                g.Dispose();
                b.Dispose();
                // The PNG is saved from the 32-bit ARGB copy c, not from the decoded BMP.
                c.Save(sFileAvi + "-" + i.ToString() + ".png", System.Drawing.Imaging.ImageFormat.Png);
                c.Dispose();
                bw.Close();
            }
            // Close order is the get-frame object, then the stream, then closeFile for the file
            // handle and AVIFileExit.
            AVIStreamGetFrameClose(pgf);
            AVIStreamRelease(aviStream);
            closeFile();	// Releases the file and closes the engine
            // The stream length equals the number of PNG files written only when the stream starts
            // at 0.
            return (lastframe);
        }

        /// <summary>
        /// Saves the first audio stream of the AVI to waveFileName through AVISaveV; when the file
        /// opens but holds no audio stream, aviError shows its message and the file is still
        /// closed.
        /// </summary>
        public void ExtractAudio(string sFileAvi, string waveFileName)
        {
            AVIFileInit();
            // Open AVI
            int res = AVIFileOpenW(
                ref FileHandle, // Pointer to File
                sFileAvi,  // File Path
                OF_READ, // Read only access
                0); // Must be 0 or NULL

            // aviError returns true for any nonzero result and shows a message box only for the
            // codes it knows.
            if (aviError(res, "AVIFileOpenW", sFileAvi))
            {
                // Could not open file
                return;
            }
            // Get AVI Stream

            IntPtr p;
            res = AVIFileGetStream(
                FileHandle, // AVI file 
                out p, // stream (our new variable)
                streamtypeAUDIO, // Get Audio stream out of the AVI file (there also video streams and other ones)
                0); // instance stream 0 (first audio stream, if we take #1 then we would get the next audio stream of this file)
            if (!aviError(res, "AVIFileGetStream",""))
            {
                PCMWAVEFORMAT fmt = new PCMWAVEFORMAT();
                int cbfmt = Marshal.SizeOf(fmt);
                res = AVIStreamReadFormat(p, 0, ref fmt, ref cbfmt);

                AVISTREAMINFO psi = new AVISTREAMINFO();

                res = AVIStreamInfo(p, ref psi, Marshal.SizeOf(psi));

                // The options are a class so they can go by ref to AVISaveV; the pointer fields
                // are zero, so no format or parameter block is supplied.
                AVICOMPRESSOPTIONS_CLASS options = new AVICOMPRESSOPTIONS_CLASS();
                options.fccType = (uint)mmioStringToFOURCC("auds", 0);
                options.fccHandler = (uint)mmioStringToFOURCC("CAUD", 0);
                options.dwKeyFrameEvery = 0;
                options.dwQuality = 0;
                options.dwFlags = 0;
                options.dwBytesPerSecond = 0;
                options.lpFormat = new IntPtr(0);
                options.cbFormat = 0;
                options.lpParms = new IntPtr(0);
                options.cbParms = 0;
                options.dwInterleaveEvery = 0;

                // Saves one stream, the audio stream p, to the wave file path.
                AVISaveV(waveFileName, 0, 0, 1, ref p, ref options);

                AVIStreamRelease(p);
            }
            closeFile();
            AVIFileExit();	// Close engine
        }

        /// <summary>
        /// Opens the AVI for random frame access and returns the state extractFrame needs; the
        /// stream goes into the videoStream field so that closeFile, called by extractFrameEnd,
        /// releases it. Callers check isReady, since every failure path returns data with it false.
        /// </summary>
        public ExtractFrameData extractFrameBegin(string sFileAvi)
        {
            ExtractFrameData data = new ExtractFrameData();
            AVIFileInit();
            // Open AVI
            int res = AVIFileOpenW(
                ref FileHandle, // Pointer to File
                sFileAvi,  // File Path
                OF_READ, // Read only access
                0); // Must be 0 or NULL

            // This call only shows a message for known open errors; the return happens in the res
            // check that follows.
            if (aviError(res, "AVIFileOpenW", sFileAvi))
            {
                // Could not open file
            }
            if (res != 0)
            {
                // Could not open file
                if (FileHandle != 0) AVIFileRelease(FileHandle);
                return data;
            }
            // Get AVI Stream
            AVIFILEINFO info = new AVIFILEINFO();
            res = AVIFileInfo(
                FileHandle, // AVI file 
                ref info, // pointer to struct which receives AVI information
                Marshal.SizeOf(info)); // information size (max)

            // out videoStream stores the stream in the instance field rather than a local.
            res = AVIFileGetStream(
                FileHandle, // AVI file 
                out videoStream, // stream (our new variable)
                streamtypeVIDEO, // Get Video stream out of the AVI file (there also audio streams and other ones)
                0); // instance stream 0 (first video stream, if we take #1 then we would get the next video stream of this file)

            if (res != 0)
            {
                // Operation failed
                AVIStreamRelease(videoStream); // close the stream
                if (FileHandle != 0) AVIFileRelease(FileHandle);
                AVIFileExit(); // Close engine
				return data;
            }

            // Get pointer of video stream
            AVISTREAMINFO streaminfo = new AVISTREAMINFO();
            AVIStreamInfo(videoStream, ref streaminfo, Marshal.SizeOf(streaminfo));
            data.frameRate = streaminfo.dwRate;
            // Number of frames in clip
            data.FirstFrame = AVIStreamStart(videoStream.ToInt32());
            if (-1 == data.FirstFrame)
            {
                AVIStreamRelease(videoStream); // close the stream
                if (FileHandle != 0) AVIFileRelease(FileHandle);
                AVIFileExit(); // Close engine
				return data;
            }
            data.FrameCount = AVIStreamLength(videoStream.ToInt32());
            if (-1 == data.FrameCount)
            {
                AVIStreamRelease(videoStream); // close the stream
                if (FileHandle != 0) AVIFileRelease(FileHandle);
                AVIFileExit(); // Close engine
				return data;
            }

            // Same 24-bit uncompressed request as extractFrames, built inside data.FormatHeader so
            // the header travels with the returned data.
            data.FormatHeader = new BITMAPINFOHEADER();
            data.FormatHeader.biBitCount = 24;
            data.FormatHeader.biClrImportant = 0;
            data.FormatHeader.biClrUsed = 0;
            data.FormatHeader.biCompression = 0;
            data.FormatHeader.biPlanes = 1;
            data.FormatHeader.biSize = Marshal.SizeOf(data.FormatHeader);
            data.FormatHeader.biXPelsPerMeter = 0;
            data.FormatHeader.biYPelsPerMeter = 0;
            data.FormatHeader.biSizeImage = ((((data.FormatHeader.biWidth * 3) + 3) & 0xFFFC) * data.FormatHeader.biHeight);
            data.FrameHandle = AVIStreamGetFrameOpen(videoStream, ref data.FormatHeader);
            // The request above leaves the frame size to the decoder. The pink placeholder of
            // extractFrame takes its size from this header, so it gets the stream's frame size.
            data.FormatHeader.biWidth = (int)(streaminfo.rcFrame.right - streaminfo.rcFrame.left);
            data.FormatHeader.biHeight = (int)(streaminfo.rcFrame.bottom - streaminfo.rcFrame.top);
			data.isReady = true;
			return data;
        }


        /// <summary>
        /// Turns one decoded frame into a 32-bit Bitmap owned by the caller; frameNumber is
        /// absolute, and numbers below FirstFrame as well as frames that fail to decode or load
        /// give a pink placeholder. Needs data from a successful extractFrameBegin whose get-frame
        /// object is still open.
        /// </summary>
        public Bitmap extractFrame(int frameNumber, ExtractFrameData data)
        {
            // Get a Frame
            int frameNum = frameNumber - data.FirstFrame ;
            // frameNum only serves this range test; the decoder receives frameNumber itself.
            if (0 > frameNum)
            {
                // The placeholder size comes from FormatHeader, set by extractFrameBegin from
                // rcFrame, so a 640 x 480 stream gives a 640 x 480 pink image.
                Bitmap bitmap = new Bitmap(data.FormatHeader.biWidth,data.FormatHeader.biHeight);
                using (Graphics graph =	Graphics.FromImage(bitmap))
                {
                    var ImageSize = new Rectangle(0, 0, data.FormatHeader.biWidth, data.FormatHeader.biHeight);
                    graph.FillRectangle(Brushes.Pink, ImageSize);
                }
                return bitmap;
            }
            int fp = AVIStreamGetFrame(data.FrameHandle, frameNumber);
            // A frame the decoder cannot give comes back as 0 and gets the placeholder too.
            if (0 == fp)
                return extractFrame(data.FirstFrame - 1, data);

            // Overwrites only this call's copy of data, so placeholders later in this call use the
            // decoded frame's size while the caller's data keeps the rcFrame size.
            data.FormatHeader = (BITMAPINFOHEADER)Marshal.PtrToStructure(new IntPtr(fp), data.FormatHeader.GetType());
            // Pointer at data
            byte[] dat;
            int ptrDat = fp + Marshal.SizeOf(data.FormatHeader);
            // The copy takes the palette region as well for palettized depths.
            if (data.FormatHeader.biBitCount < 16)
                dat = new Byte[data.FormatHeader.biSizeImage + PALETTE_SIZE];
            else
                dat = new Byte[data.FormatHeader.biSizeImage];
            Marshal.Copy(new IntPtr(ptrDat), dat, 0, dat.Length);

            // make header
            byte[] header = new Byte[Marshal.SizeOf(data.FormatHeader)];
            // premier header
            IntPtr ptr = Marshal.AllocHGlobal(header.Length);
            // The header becomes bytes through unmanaged memory, freed right after the copy.
            Marshal.StructureToPtr(data.FormatHeader, ptr, false);
            Marshal.Copy(ptr, header, 0, header.Length);
            Marshal.FreeHGlobal(ptr); // free memory

            // make FileHeader
            BITMAPFILEHEADER bfile = new BITMAPFILEHEADER();
            bfile.bfType = BMP_MAGIC_COOKIE; // BM
            bfile.bfSize = 55 + data.FormatHeader.biSizeImage;
            bfile.bfReserved1 = 0;
            bfile.bfReserved2 = 0;
            // 54 bytes for frames of 16 bits or more, 1078 once the palette is added.
            bfile.bfOffBits = (Marshal.SizeOf(data.FormatHeader) + Marshal.SizeOf(bfile));
            if (data.FormatHeader.biBitCount < 16)
                bfile.bfOffBits += PALETTE_SIZE;    // add palette size

            // Write bmp to mem
            BinaryWriter bw = new BinaryWriter(new MemoryStream());
            bw.Write(bfile.bfType);
            bw.Write(bfile.bfSize);
            bw.Write(bfile.bfReserved1);
            bw.Write(bfile.bfReserved2);
            bw.Write(bfile.bfOffBits);
            bw.Write(header);
            bw.Write(dat);
			Bitmap b = null;
			try
			{
				// Decoding the in-memory BMP can throw on bad data; that case returns the
				// placeholder rather than propagating the exception.
				b = (Bitmap)Bitmap.FromStream(bw.BaseStream);
			}
			catch(Exception)
			{
					Bitmap bitmap = new Bitmap(data.FormatHeader.biWidth,data.FormatHeader.biHeight);
					using (Graphics graph =	Graphics.FromImage(bitmap))
					{
						var ImageSize = new Rectangle(0, 0, data.FormatHeader.biWidth, data.FormatHeader.biHeight);
						graph.FillRectangle(Brushes.Pink, ImageSize);
					}
					return bitmap;
			}
            Bitmap c = null;
			bool succeeded = false;
			try
			{
				// First attempt: copy into a fresh bitmap so the result no longer depends on the
				// memory stream.
				c = new Bitmap(b.Width, b.Height);
				using (Graphics g =	Graphics.FromImage(c))
				{
					g.DrawImage(b, 0, 0);
				}
				succeeded = true;
			}
			catch(Exception)
			{}
			// Second attempt, taken when the copy throws: round-trip b through a PNG file in the
			// common application path and the WPF PNG encoder, then copy the result again.
			if(!succeeded)
			{
				try
				{
					// The temporary file has a fixed name, so each fallback overwrites the
					// previous one.
					b.Save(AppPaths.CombineCommonPath("~tmp.png"), System.Drawing.Imaging.ImageFormat.Png);
					b.Dispose();
					var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
					// BitmapFrame.Create loads the saved PNG from its file URI, and the encoder
					// writes it to memory, where GDI+ decodes it once more.
					encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(AppPaths.CombineCommonPath("~tmp.png"))));
					using(var memoryStream = new System.IO.MemoryStream())
					{
						encoder.Save(memoryStream);
						using(System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream))
						{
							b = new Bitmap(image);
							c = new Bitmap(b.Width, b.Height);
							using (Graphics g =	Graphics.FromImage(c))
							{
								g.DrawImage(b, 0, 0);
							}
						}
						succeeded = true;
					}
				}
				catch(Exception)
				{}
			}
            // Every path reaching this line disposes b, including after the fallback replaced it
            // with a new Bitmap.
            b.Dispose();
            bw.Close();
			// c is null only when both attempts failed before assigning it; a bitmap created by an
			// attempt that failed later is returned as it is.
			if(c == null)
			{
                Bitmap bitmap = new Bitmap(data.FormatHeader.biWidth,data.FormatHeader.biHeight);
                using (Graphics graph =	Graphics.FromImage(bitmap))
                {
                    var ImageSize = new Rectangle(0, 0, data.FormatHeader.biWidth, data.FormatHeader.biHeight);
                    graph.FillRectangle(Brushes.Pink, ImageSize);
                }
                return bitmap;
			}
			return c;
        }

        /// <summary>
        /// Closes the get-frame object before closeFile releases the stream and file; bitmaps
        /// already returned by extractFrame are separate copies and stay usable.
        /// </summary>
        public void extractFrameEnd(ExtractFrameData data)
        {
            AVIStreamGetFrameClose(data.FrameHandle);
            closeFile();
        }


        /// <summary>
        /// Every handle starts at 0 or IntPtr.Zero, and nothing opens until one of the open methods
        /// runs.
        /// </summary>
        public AviFile()
        {
        }

        /// <summary>
        /// Reads the whole first audio stream into one unmanaged buffer and writes it back into the
        /// same file as a new stream with the same info and format, in a single write flagged as
        /// keyframe. It uses the local handle pAviFile, so the instance's FileHandle is left as it
        /// was.
        /// </summary>
        public void addAudioStream(string sFileAvi, int startAtFrameIndex)
        {
            AVIFileInit();

            int pAviFile = 0;
            int res = AVIFileOpenW(
    ref pAviFile, // Pointer to File
    sFileAvi,  // File Path
    OF_READWRITE, // Read/write access
    0); // Must be 0 or NULL

            IntPtr p;
            res = AVIFileGetStream(
                pAviFile, // AVI file 
                out p, // stream (our new variable)
                streamtypeAUDIO, // Get Audio stream out of the AVI file (there also video streams and other ones)
                0); // instance stream 0 (first audio stream, if we take #1 then we would get the next audio stream of this file)

            PCMWAVEFORMAT fmt = new PCMWAVEFORMAT();
            int cbfmt = Marshal.SizeOf(fmt);
            res = AVIStreamReadFormat(p, 0, ref fmt, ref cbfmt);

            AVISTREAMINFO psi = new AVISTREAMINFO();

            res = AVIStreamInfo(p, ref psi, Marshal.SizeOf(psi));

            // Byte count of the whole stream, e.g. 441000 samples of 4 bytes gives 1764000 bytes.
            int lastSample = AVIStreamLength(p.ToInt32()) * psi.dwSampleSize;

            // The buffer holds the whole stream at once, so memory use grows with the stream's
            // length; it is freed after the write.
            IntPtr buffer = Marshal.AllocHGlobal(lastSample);
            int copied = 0;
            int bufferSize = 0;
            AVIStreamRead(p, 0, lastSample, buffer, lastSample,  out bufferSize, out copied);

            // The source stream is released before the new stream is created, and p is reused for
            // the new handle.
            AVIStreamRelease(p);
            res = AVIFileCreateStream(pAviFile, out p, ref psi);

            res = AVIStreamSetFormat(p, 0, ref fmt, Marshal.SizeOf(fmt));

            // Both lSamples and cbBuffer receive the byte count here.
            res = AVIStreamWrite(p, 0, lastSample, buffer, lastSample,  AVIIF_KEYFRAME, 0, 0);


            AVIStreamRelease(p);
            Marshal.FreeHGlobal(buffer);
            AVIFileRelease(pAviFile);

            AVIFileExit();	// Close engine
        }

        /// <summary>
        /// Returns false only for a zero result and true for every other value, so callers use it
        /// as a failure test. A warning box appears only for known codes of AVIFileOpenW,
        /// AVIFileGetStream and AVIStreamRead, and other names or codes fail silently; param1 is
        /// appended to the message.
        /// </summary>
        private bool aviError(int res, string functionName, string param1)
        {
            if(res == 0)
                return false;
            // The cast keeps the bits, e.g. -2147205018 becomes 0x80044066, matching
            // AVIERR_BADFORMAT.
            uint aviResult = (uint)res;
            if("AVIFileOpenW" == functionName)
            {
                switch(aviResult)
                {
                    case AVIERR_BADFORMAT:
                        System.Windows.Forms.MessageBox.Show("The file couldn't be read, indicating a corrupt file or an unrecognized format.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_MEMORY:
                        System.Windows.Forms.MessageBox.Show("The file could not be opened because of insufficient memory.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_FILEREAD:
                        System.Windows.Forms.MessageBox.Show("A disk error occurred while reading the file.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_FILEOPEN:
                        System.Windows.Forms.MessageBox.Show("A disk error occurred while opening the file.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                }
            }
            if("AVIFileGetStream" == functionName)
            {
                switch(aviResult)
                {
                    case AVIERR_NODATA:
                        System.Windows.Forms.MessageBox.Show("The file does not contain a stream corresponding to the values of fccType and lParam.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_MEMORY:
                        System.Windows.Forms.MessageBox.Show("Not enough memory.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                }
            }
            if("AVIStreamRead" == functionName)
            {
                switch(aviResult)
                {
                    case AVIERR_MEMORY:
                        System.Windows.Forms.MessageBox.Show("There was not enough memory to complete the read operation.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_FILEREAD:
                        System.Windows.Forms.MessageBox.Show("A disk error occurred while reading the file.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    case AVIERR_BUFFERTOOSMALL:
                        System.Windows.Forms.MessageBox.Show("The buffer size cbBuffer was smaller than a single sample of data.\r\n" + param1, Properties.Resources.TextUsabilityStudio, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                }
            }
            return true;
        }
        /// <summary>
        /// Copies the first audio stream of fileNameAudio into fileNameVideo as a new stream, chunk
        /// by chunk, returning true only if every step and every read passed aviError. Each step
        /// runs only after the one before it succeeded, and whatever was opened is released at the
        /// end, whichever step failed.
        /// </summary>
        public bool addAudioStream(string fileNameVideo, string fileNameAudio, int position)
        {
            bool succeeded = true;
            AVIFileInit();
            // A second instance serves only to hold the audio file's handle in its FileHandle;
            // none of its own methods are called.
            AviFile instanceAudio = new AviFile();

            IntPtr soundStreamPtr = IntPtr.Zero;
            PCMWAVEFORMAT fmt = new PCMWAVEFORMAT();
            AVISTREAMINFO psi = new AVISTREAMINFO();
            IntPtr p = IntPtr.Zero;
            IntPtr buffer = IntPtr.Zero;
            // Open AVI
            int res = AVIFileOpenW(
                ref FileHandle, // Pointer to File
                fileNameVideo,  // File Path
                OF_READWRITE, // Read/write access
                0); // Must be 0 or NULL

            if(!aviError(res, "AVIFileOpenW", fileNameVideo))
            {
                res = AVIFileOpenW(
                    ref instanceAudio.FileHandle, // Pointer to File
                    fileNameAudio,  // File Path
                    OF_READWRITE, // Read/write access
                    0); // Must be 0 or NULL

                if(!aviError(res, "AVIFileOpenW", fileNameAudio))
                {
                    res = AVIFileGetStream(
                        instanceAudio.File, // AVI file 
                        out soundStreamPtr, // stream (our new variable)
                        streamtypeAUDIO, // Get Audio stream out of the AVI file (there also video streams and other ones)
                        0); // instance stream 0 (first audio stream, if we take #1 then we would get the next audio stream of this file)
                    if(!aviError(res, "AVIFileGetStream",""))
                    {
                        int cbfmt = Marshal.SizeOf(fmt);
                        res = AVIStreamReadFormat(soundStreamPtr, 0, ref fmt, ref cbfmt);
                        if(!aviError(res, "AVIStreamReadFormat",""))
                        {
                            res = AVIStreamInfo(soundStreamPtr, ref psi, Marshal.SizeOf(psi));
                            if(!aviError(res, "AVIStreamInfo",""))
                            {
                                // Byte count of the source stream, e.g. 10 seconds of 44.1 kHz
                                // 16-bit stereo is 441000 samples of 4 bytes, 1764000 bytes.
                                int lastSample = AVIStreamLength(soundStreamPtr.ToInt32()) * psi.dwSampleSize;
                                if(!aviError(res, "AVIStreamLength",""))
                                {
                                    // The new stream gets the source stream's info unchanged, so
                                    // rate, scale and sample size match.
                                    res = AVIFileCreateStream(FileHandle, out p, ref psi);
                                    if(!aviError(res, "AVIFileCreateStream", ""))
                                    {
                                        res = AVIStreamSetFormat(p, 0, ref fmt, Marshal.SizeOf(fmt));

                                        // Chunk size is one second of audio in bytes, e.g. 176400
                                        // for 44.1 kHz 16-bit stereo, so the 1764000-byte example
                                        // takes ten reads.
                                        int bytes = fmt.nAvgBytesPerSec;
                                        int samplesSkipped = 0;
                                        int samples = 1;
                                        // i counts bytes and samplesSkipped counts samples. The loop
                                        // ends once lastSample bytes are read or a read returns no
                                        // bytes, so a stream that yields less than its reported
                                        // length cannot keep the loop running.
                                        for(int i = 0; i < lastSample && 0 < samples;)
                                        {
                                            // A full chunk or the remainder; in the ten-read
                                            // example the last pass has 1764000 - 1587600 = 176400
                                            // bytes left, a full chunk again.
                                            int toCopy = i + bytes < lastSample ? bytes : lastSample - i;
                                            // The buffer is allocated and freed within each pass,
                                            // then reset to zero.
                                            buffer = Marshal.AllocHGlobal(toCopy);
                                            int copiedSamples = 0;
                                            // Passing -1 for lSamples lets the library read as
                                            // many whole samples as fit in toCopy bytes; the byte
                                            // count lands in samples and the sample count in
                                            // copiedSamples.
                                            res = AVIStreamRead(soundStreamPtr, samplesSkipped, -1, buffer, toCopy, out samples, out copiedSamples);
                                            if(!aviError(res, "AVIStreamRead", ""))
                                            {
                                                // Writes at the same sample position it read from,
                                                // copiedSamples samples totalling the byte count
                                                // held in samples, so the new stream's layout
                                                // follows the source.
                                                res = AVIStreamWrite(p, samplesSkipped, copiedSamples, buffer, samples, 0, 0, 0);
                                            }
                                            else
                                                succeeded = false;
                                            Marshal.FreeHGlobal(buffer);
                                            buffer = IntPtr.Zero;
                                            // samplesSkipped advances in samples as the next read
                                            // position while i advances in bytes; with 4-byte
                                            // samples each 176400-byte pass moves them by 44100
                                            // and 176400.
                                            samplesSkipped = samplesSkipped + copiedSamples;
                                            i = i + samples;
                                        }
                                    }
                                    else
                                        succeeded = false;
                                }
                                else
                                    succeeded = false;
                            }
                            else
                                succeeded = false;
                        }
                        else
                            succeeded = false;
                    }
                    else
                        succeeded = false;
                }
                else
                    succeeded = false;
            }
            else
                succeeded = false;

            // Cleanup order is the new stream, any leftover buffer, the source audio stream, the
            // audio file and the video file, and finally AVIFileExit.
            if(IntPtr.Zero != p)
                res = AVIStreamRelease(p);
  
            if(IntPtr.Zero != buffer)
                Marshal.FreeHGlobal(buffer);
                
            if(IntPtr.Zero != soundStreamPtr) // close the stream
                AVIStreamRelease(soundStreamPtr);
            if(0 != instanceAudio.File)
                AVIFileRelease(instanceAudio.File);
            if(0 != FileHandle)
                AVIFileRelease(FileHandle);

            AVIFileExit();	// Close engine

            return succeeded;
        }
    }

}
