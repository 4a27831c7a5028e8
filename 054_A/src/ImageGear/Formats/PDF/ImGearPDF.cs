using System;
using System.IO;
using System.Text;
using App.Pdf;
using SaveContext = Palettes.BinaryStream; using WriteFlags = Palettes.Compression;
using ImageGear.Core;
using ImageGear.Formats.PDF.Signatures;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Entry point of the PDF library: starts and stops the native engine, makes the PDF and PostScript filters,
    /// holds the trusted certificates and converts between doubles and the engine's 16.16 fixed-point values.
    /// </summary>
    public static class ImGearPDF
    {
        /// <summary>1.0 as a 16.16 fixed-point value.</summary>
        public const int FIXED_ONE = 0x10000;

        /// <summary>PDF user space unit: 72 per inch.</summary>
        internal const int PointsPerInch = 72;

        /// <summary>Environment variable the engine searches for its native parts while it is created.</summary>
        internal const string RUNTIME_RUNTIME_IDENTIFIERS = "PATH";

        internal static readonly string RUNTIME_PATH_SEPARATOR = Path.PathSeparator.ToString();

        /// <summary>Names of the PDF filter's resolution and smoothing parameters.</summary>
        public static readonly string RESOLUTION_X = hb.ResourceStrings.ResolutionXParameter();
        public static readonly string RESOLUTION_Y = hb.ResourceStrings.ResolutionYParameter();
        public static readonly string SMOOTHING = hb.ResourceStrings.SmoothingParameter();

        private static readonly object sync = new object();
        private static PdfEngine engine;
        private static PostScriptEngine psEngine;
        private static int initCount;
        private static readonly ImGearX509Certificate2Collection trustedCertificates = new ImGearX509Certificate2Collection();

        /// <summary>
        /// Certificates trusted when signatures are verified; every change is handed on to the engine.
        /// </summary>
        public static ImGearX509Certificate2Collection TrustedCertificates
        {
            get { return trustedCertificates; }
        }

        /// <summary>Starts the engine with its resources beside this assembly.</summary>
        public static void Initialize()
        {
            Initialize(DefaultResourcePath());
        }

        /// <summary>
        /// Starts the engine with its resources under <paramref name="resourcePath"/>. Calls nest: each needs its
        /// <see cref="Terminate"/>, and only the first creates the engine.
        /// </summary>
        public static void Initialize(string resourcePath)
        {
            lock (sync)
            {
                if (initCount == 0)
                {
                    engine = new PdfEngine(0, resourcePath, resourcePath, true);
                    PdfEngine.LoadTrustedCertificates();
                }
                initCount++;
            }
        }

        /// <summary>Stops the engine once every <see cref="Initialize()"/> has been matched.</summary>
        public static void Terminate()
        {
            lock (sync)
            {
                if (initCount == 0)
                    return;
                if (--initCount > 0)
                    return;
                if (psEngine != null)
                {
                    psEngine.Terminate();
                    psEngine.Dispose();
                    psEngine = null;
                }
                engine.Terminate();
                engine.Dispose();
                engine = null;
            }
        }

        /// <summary>Makes the PDF filter.</summary>
        public static IImGearFormat CreatePDFFormat()
        {
            return global::Core.PdfFormatHandler.Create();
        }

        /// <summary>Makes the PDF filter; the engine's own path is not needed to make it.</summary>
        public static IImGearFormat CreatePDFFormat(string modulePath)
        {
            return CreatePDFFormat();
        }

        /// <summary>
        /// Makes the filter for PostScript input: the PostScript engine is started to convert it to PDF, which
        /// the PDF filter then reads.
        /// </summary>
        public static IImGearFormat CreatePSFormat()
        {
            return CreatePSFormat(DefaultResourcePath());
        }

        public static IImGearFormat CreatePSFormat(string resourcePath)
        {
            lock (sync)
            {
                if (psEngine == null)
                {
                    psEngine = new PostScriptEngine(resourcePath, Path.GetTempPath());
                }
            }
            return global::Core.PdfFormatHandler.CreatePostScript();
        }

        public static double FixedToDouble(int value)
        {
            return value / (double)FIXED_ONE;
        }

        public static int DoubleToFixed(double value)
        {
            return (int)Math.Round(value * FIXED_ONE);
        }

        public static int IntToFixed(int value)
        {
            return value << 16;
        }

        public static int FixedRoundToInt(int value)
        {
            return (value + 0x8000) >> 16;
        }

        internal static short FixedRoundToShort(int value)
        {
            return (short)FixedRoundToInt(value);
        }

        /// <summary>The value of a Cos number, integer or fixed.</summary>
        internal static double NumericToDouble(ImGearPDFBasObj number)
        {
            ImGearPDFBasFixed fixedNumber = number as ImGearPDFBasFixed;
            if (fixedNumber != null)
                return FixedToDouble(fixedNumber.Value);
            return ((ImGearPDFBasInt)number).Value;
        }

        /// <summary>PDF resolution: user space units per inch.</summary>
        internal static int C()
        {
            return PointsPerInch;
        }

        /// <summary>The engine's boolean word: 1 for true, 0 for false.</summary>
        internal static ushort ToUINT16(bool value)
        {
            return (ushort)(value ? 1 : 0);
        }

        internal static ushort GetCONSTBOOL(bool value)
        {
            return ToUINT16(value);
        }

        internal static ushort PDF_ConvertMake(bool value)
        {
            return ToUINT16(value);
        }

        internal static ushort ToNativeBool(bool value)
        {
            return ToUINT16(value);
        }

        internal static ushort BoolToWord(bool value)
        {
            return ToUINT16(value);
        }

        /// <summary>
        /// Tells PDF from PostScript by the header within the first kilobyte ("%PDF-", "%!PS"); the stream is
        /// left where it was.
        /// </summary>
        internal static ImGearMetadataFormats DetectFormat(SaveContext stream)
        {
            long position = stream.Position();
            try
            {
                byte[] head = new byte[1024];
                int read = stream.Read(head, 0, head.Length);
                string text = Encoding.ASCII.GetString(head, 0, Math.Max(read, 0));
                if (text.Contains("%PDF-"))
                    return ImGearMetadataFormats.PDF;
                if (text.StartsWith("%!PS"))
                    return ImGearMetadataFormats.PS;
                return ImGearMetadataFormats.UNKNOWN;
            }
            finally
            {
                stream.Seek(position, WriteFlags.Begin);
            }
        }

        internal static ImGearMetadataFormats A(SaveContext stream)
        {
            return DetectFormat(stream);
        }

        /// <summary>The PDF filter saves PDF pages and raster pages, whatever the compression.</summary>
        internal static bool A(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options)
        {
            return page is ImGearPDFPage || page is ImGearRasterPage;
        }

        /// <summary>Converts PostScript input to a PDF file through the PostScript engine and returns its path.</summary>
        internal static string ConvertXfaToPdf(string path, int startPage, int endPage, string password, bool linearize)
        {
            return PostScript().ConvertFile(path, startPage, endPage, password, linearize);
        }

        internal static SaveContext ConvertXfaToPdf(SaveContext stream, int startPage, int endPage, string password, bool linearize)
        {
            return PostScript().ConvertStream(stream, startPage, endPage, password, linearize);
        }

        private static PostScriptEngine PostScript()
        {
            lock (sync)
            {
                if (psEngine == null)
                    psEngine = new PostScriptEngine(DefaultResourcePath(), Path.GetTempPath());
                return psEngine;
            }
        }

        private static string DefaultResourcePath()
        {
            return Path.GetDirectoryName(typeof(ImGearPDF).Assembly.Location);
        }
    }
}
