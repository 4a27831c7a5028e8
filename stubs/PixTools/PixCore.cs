// Stand-in for the absent scanning SDK (namespace PixTools.PixCore): drivers, pipes, pages, tags and
// exceptions, with only the members the scan-loop library 066 calls. Pages are System.Drawing bitmaps;
// the file drivers read and write real image files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;

namespace PixTools.PixCore
{
    /// <summary>Base of the SDK's exceptions.</summary>
    [Serializable]
    public class PixException : Exception
    {
        public PixException() : base() { }
        public PixException(string message) : base(message) { }
        public PixException(string message, Exception innerException) : base(message, innerException) { }
        protected PixException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The feeder (or a file) has no more pages.</summary>
    [Serializable]
    public class PixFeederEmptyException : PixException
    {
        public PixFeederEmptyException() : base() { }
        public PixFeederEmptyException(string message) : base(message) { }
        protected PixFeederEmptyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>Paper is stuck in the scanner.</summary>
    [Serializable]
    public class PixPaperJamException : PixException
    {
        public PixPaperJamException() : base() { }
        public PixPaperJamException(string message) : base(message) { }
        protected PixPaperJamException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public enum DriverType
    {
        Scan,
        File,
        Image
    }

    public enum SideSource
    {
        ADF,
        FlatbedSingleSided,
        File,
        Image
    }

    public enum TagId
    {
        FlipFlop,
        ColorFormat,
        Compression
    }

    public enum ColorFormat
    {
        BlackWhite,
        Gray8,
        Rgb24
    }

    /// <summary>The stand-in saves uncompressed pages only.</summary>
    public enum PixCompression
    {
        None
    }

    public enum PixFileType
    {
        Tiff,
        Bmp
    }

    [Flags]
    public enum PixFileTypeFeatures
    {
        None = 0,
        MultiPage = 1
    }

    public enum OpenFileMode
    {
        /// <summary>Creates the file, replacing one of the same name.</summary>
        ModeCreate,
        /// <summary>Creates the file, or opens an existing one to append pages to it.</summary>
        ModeCreateAppendMultipage
    }

    public enum PageInsertMode
    {
        InsertAfter
    }

    /// <summary>A driver setting.</summary>
    public abstract class Tag
    {
        protected Tag(TagId id) { Id = id; }

        public TagId Id { get; private set; }

        public object Value { get { return GetValue(); } }

        protected abstract object GetValue();
    }

    public class Tag<T> : Tag
    {
        public Tag(TagId id, T value) : base(id) { Value = value; }

        public new T Value { get; set; }

        protected override object GetValue() { return Value; }
    }

    public class DriverInfo
    {
        internal DriverInfo(DriverType driverType) { DriverType = driverType; }

        public DriverType DriverType { get; private set; }
    }

    /// <summary>The device-level driver under a DriverWrapper.</summary>
    public class IsisDriver
    {
        internal IsisDriver(DriverType driverType) { DriverInfo = new DriverInfo(driverType); }

        public DriverInfo DriverInfo { get; private set; }
    }

    /// <summary>A page (one side of a sheet) coming out of a pipe.</summary>
    public class PageSide
    {
        internal PageSide(PixImage image, SideSource source)
        {
            PrimaryStream = image;
            SideSource = source;
        }

        public PixImage PrimaryStream { get; private set; }

        public SideSource SideSource { get; private set; }

        /// <summary>The sheet is a job separator rather than a page.</summary>
        public bool HWSeparator { get; internal set; }
    }

    /// <summary>An image held in memory.</summary>
    public class PixImage
    {
        internal PixImage(Bitmap bitmap, ColorFormat colorFormat)
        {
            Bitmap = bitmap;
            ColorFormat = colorFormat;
        }

        internal Bitmap Bitmap { get; private set; }

        public ColorFormat ColorFormat { get; private set; }

        internal static ColorFormat ColorFormatOf(Bitmap bitmap)
        {
            switch (bitmap.PixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    return ColorFormat.BlackWhite;
                case PixelFormat.Format8bppIndexed:
                    return ColorFormat.Gray8;
                default:
                    return ColorFormat.Rgb24;
            }
        }

        /// <summary>A copy of this image in the given color format.</summary>
        internal PixImage ConvertTo(ColorFormat colorFormat)
        {
            Bitmap result;
            if (colorFormat == ColorFormat.Rgb24)
            {
                result = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.DrawImage(Bitmap, 0, 0, Bitmap.Width, Bitmap.Height);
                }
            }
            else
            {
                result = new Bitmap(Bitmap.Width, Bitmap.Height,
                    colorFormat == ColorFormat.BlackWhite ? PixelFormat.Format1bppIndexed : PixelFormat.Format8bppIndexed);
                if (colorFormat == ColorFormat.Gray8)
                {
                    ColorPalette palette = result.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    result.Palette = palette;
                }
                BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, result.PixelFormat);
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < result.Height; y++)
                {
                    Array.Clear(row, 0, row.Length);
                    for (int x = 0; x < result.Width; x++)
                    {
                        Color c = Bitmap.GetPixel(x, y);
                        int gray = (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
                        if (colorFormat == ColorFormat.Gray8)
                        {
                            row[x] = (byte)gray;
                        }
                        else if (gray >= 128)
                        {
                            row[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                    }
                    System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
                result.UnlockBits(data);
            }
            return new PixImage(result, colorFormat);
        }
    }

    /// <summary>
    /// A driver: a source of pages (scanner, file reader, image) or a destination (image, file writer),
    /// with its settings as tags.
    /// </summary>
    public abstract class DriverWrapper : IDisposable
    {
        private readonly Dictionary<TagId, Tag> m_Tags = new Dictionary<TagId, Tag>();

        internal DriverWrapper(DriverType driverType)
        {
            IsisDriver = new IsisDriver(driverType);
            SetTag(new Tag<ColorFormat>(TagId.ColorFormat, ColorFormat.Rgb24));
            SetTag(new Tag<PixCompression>(TagId.Compression, PixCompression.None));
        }

        public IsisDriver IsisDriver { get; private set; }

        public bool TagExists(TagId id)
        {
            return m_Tags.ContainsKey(id);
        }

        public Tag GetTag(TagId id)
        {
            Tag tag;
            if (!m_Tags.TryGetValue(id, out tag))
            {
                throw new PixException("The driver has no tag " + id + ".");
            }
            return tag;
        }

        public void SetTag(Tag tag)
        {
            m_Tags[tag.Id] = tag;
        }

        public ColorFormat ColorFormat
        {
            get { return ((Tag<ColorFormat>)GetTag(TagId.ColorFormat)).Value; }
            set { ((Tag<ColorFormat>)GetTag(TagId.ColorFormat)).Value = value; }
        }

        public Tag<PixCompression> Compression
        {
            get { return (Tag<PixCompression>)GetTag(TagId.Compression); }
        }

        /// <summary>Hands out the next page; a driver that is no source throws.</summary>
        internal virtual PageSide ReadPage()
        {
            throw new PixException(GetType().Name + " is not a page source.");
        }

        /// <summary>Takes a page and returns the page as it came out.</summary>
        internal virtual PageSide WritePage(PageSide page)
        {
            throw new PixException(GetType().Name + " is not a page destination.");
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>Runs one page from a source driver into a destination driver.</summary>
    public class PipeProcess : IDisposable
    {
        private DriverWrapper m_Source;
        private DriverWrapper m_Destination;

        public PipeProcess(DriverWrapper source, DriverWrapper destination)
        {
            m_Source = source;
            m_Destination = destination;
        }

        public PageSide Run()
        {
            if (m_Source == null)
            {
                throw new ObjectDisposedException("PipeProcess");
            }
            return m_Destination.WritePage(m_Source.ReadPage());
        }

        public void Dispose()
        {
            m_Source = null;
            m_Destination = null;
        }
    }

    /// <summary>Destination that hands the page on as an image in memory.</summary>
    public class ToPixImageDriver : DriverWrapper
    {
        public ToPixImageDriver() : base(DriverType.Image) { }

        internal override PageSide WritePage(PageSide page)
        {
            return page;
        }
    }

    /// <summary>Source that hands out the image set in PixImage, once per run.</summary>
    public class FromPixImageDriver : DriverWrapper
    {
        public FromPixImageDriver() : base(DriverType.Image) { }

        public PixImage PixImage { get; set; }

        internal override PageSide ReadPage()
        {
            if (PixImage == null)
            {
                throw new PixException("No image is set.");
            }
            return new PageSide(PixImage, SideSource.Image);
        }
    }

    /// <summary>Source that reads the pages of an image file, one per run.</summary>
    public class ReadFileDriver : DriverWrapper
    {
        private readonly string m_FileName;
        private int m_NextPage;

        public ReadFileDriver(string fileName) : base(DriverType.File)
        {
            m_FileName = fileName;
        }

        internal override PageSide ReadPage()
        {
            Bitmap page;
            try
            {
                using (Image image = Image.FromFile(m_FileName))
                {
                    int count = image.GetFrameCount(FrameDimension.Page);
                    if (m_NextPage >= count)
                    {
                        throw new PixFeederEmptyException("No more pages in " + m_FileName + ".");
                    }
                    image.SelectActiveFrame(FrameDimension.Page, m_NextPage);
                    page = new Bitmap(image);
                }
            }
            catch (PixException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new PixException("Cannot read " + m_FileName + ".", e);
            }
            m_NextPage++;
            return new PageSide(new PixImage(page, PixImage.ColorFormatOf(page)), SideSource.File);
        }
    }

    /// <summary>What a file type can hold.</summary>
    public class FileTypeInfo
    {
        internal FileTypeInfo(string fileExtension, PixFileTypeFeatures features, ImageFormat format)
        {
            FileExtension = fileExtension;
            Features = features;
            Format = format;
        }

        public string FileExtension { get; private set; }

        public PixFileTypeFeatures Features { get; private set; }

        internal ImageFormat Format { get; private set; }
    }

    /// <summary>Destination that writes pages to an image file.</summary>
    public class WriteFileDriver : DriverWrapper
    {
        private static readonly Dictionary<PixFileType, FileTypeInfo> s_FileTypes = new Dictionary<PixFileType, FileTypeInfo>
        {
            { PixFileType.Tiff, new FileTypeInfo("tif", PixFileTypeFeatures.MultiPage, ImageFormat.Tiff) },
            { PixFileType.Bmp, new FileTypeInfo("bmp", PixFileTypeFeatures.None, ImageFormat.Bmp) },
        };

        /// <summary>Pages of the open file, written out again as each page is added.</summary>
        private readonly List<PixImage> m_Pages = new List<PixImage>();
        private OpenFileMode m_Mode;

        public WriteFileDriver() : base(DriverType.File) { }

        public static IDictionary<PixFileType, FileTypeInfo> SupportedFileTypes
        {
            get { return s_FileTypes; }
        }

        /// <summary>
        /// Turns the wanted color format and compression into ones the file type can save: both types keep the
        /// color format; the stand-in writes no compression.
        /// </summary>
        public static void ApproximateSaveSettings(PixFileType fileType, ColorFormat color, PixCompression compression,
            out ColorFormat approxColor, out PixCompression approxCompression)
        {
            approxColor = color;
            approxCompression = PixCompression.None;
        }

        public string FileName { get; private set; }

        public PixFileType FileType { get; private set; }

        public PageInsertMode InsertMode { get; set; }

        public void OpenFile(string fileName, PixFileType fileType, OpenFileMode mode)
        {
            CloseFile();
            FileName = fileName;
            FileType = fileType;
            m_Mode = mode;
            if (mode == OpenFileMode.ModeCreateAppendMultipage && File.Exists(fileName))
            {
                // Keep the pages already in the file; new ones go after them.
                ReadFileDriver reader = new ReadFileDriver(fileName);
                try
                {
                    while (true)
                    {
                        m_Pages.Add(reader.ReadPage().PrimaryStream);
                    }
                }
                catch (PixFeederEmptyException)
                {
                }
            }
        }

        public void CloseFile()
        {
            m_Pages.Clear();
            FileName = null;
        }

        internal override PageSide WritePage(PageSide page)
        {
            if (FileName == null)
            {
                throw new PixException("No file is open for writing.");
            }
            PixImage image = page.PrimaryStream.ConvertTo(ColorFormat);
            if (m_Mode == OpenFileMode.ModeCreate)
            {
                m_Pages.Clear();
            }
            m_Pages.Add(image);
            Save();
            return new PageSide(image, page.SideSource);
        }

        private void Save()
        {
            FileTypeInfo info = s_FileTypes[FileType];
            if (info.Format.Guid != ImageFormat.Tiff.Guid)
            {
                m_Pages[m_Pages.Count - 1].Bitmap.Save(FileName, info.Format);
                return;
            }
            TiffWriter.Write(FileName, m_Pages);
        }

        public override void Dispose()
        {
            CloseFile();
        }
    }

    /// <summary>
    /// Writes pages as a multipage baseline TIFF, uncompressed (libgdiplus cannot add pages to a TIFF).
    /// </summary>
    internal static class TiffWriter
    {
        internal static void Write(string fileName, IList<PixImage> pages)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (BinaryWriter w = new BinaryWriter(fs))
            {
                w.Write((byte)'I');
                w.Write((byte)'I');
                w.Write((ushort)42);
                long nextIfdPointer = fs.Position;
                w.Write(0u);
                foreach (PixImage page in pages)
                {
                    Bitmap bitmap = page.Bitmap;
                    int width = bitmap.Width;
                    int height = bitmap.Height;
                    int samples = page.ColorFormat == ColorFormat.Rgb24 ? 3 : 1;
                    int bits = page.ColorFormat == ColorFormat.BlackWhite ? 1 : 8;
                    int rowBytes = (width * samples * bits + 7) / 8;
                    byte[] pixels = Pixels(bitmap, page.ColorFormat, rowBytes);

                    uint stripOffset = (uint)fs.Position;
                    w.Write(pixels);
                    uint extraOffset = (uint)fs.Position;
                    w.Write(72u); w.Write(1u);          // resolution 72/1
                    w.Write((ushort)8); w.Write((ushort)8); w.Write((ushort)8);
                    if ((fs.Position & 1) != 0) w.Write((byte)0);

                    uint ifd = (uint)fs.Position;
                    fs.Position = nextIfdPointer;
                    w.Write(ifd);
                    fs.Position = ifd;
                    w.Write((ushort)12);
                    Entry(w, 256, 4, 1, (uint)width);
                    Entry(w, 257, 4, 1, (uint)height);
                    Entry(w, 258, 3, (uint)samples, samples == 3 ? extraOffset + 8 : (uint)bits);
                    Entry(w, 259, 3, 1, 1);
                    Entry(w, 262, 3, 1, samples == 3 ? 2u : 1u);
                    Entry(w, 273, 4, 1, stripOffset);
                    Entry(w, 277, 3, 1, (uint)samples);
                    Entry(w, 278, 4, 1, (uint)height);
                    Entry(w, 279, 4, 1, (uint)pixels.Length);
                    Entry(w, 282, 5, 1, extraOffset);
                    Entry(w, 283, 5, 1, extraOffset);
                    Entry(w, 296, 3, 1, 2);
                    nextIfdPointer = fs.Position;
                    w.Write(0u);
                }
            }
        }

        private static void Entry(BinaryWriter w, ushort tag, ushort type, uint count, uint value)
        {
            w.Write(tag);
            w.Write(type);
            w.Write(count);
            w.Write(value);
        }

        /// <summary>Rows top to bottom: 1-bit black-is-zero, 8-bit gray, or 8-bit RGB.</summary>
        private static byte[] Pixels(Bitmap bitmap, ColorFormat colorFormat, int rowBytes)
        {
            byte[] pixels = new byte[rowBytes * bitmap.Height];
            PixelFormat format = colorFormat == ColorFormat.Rgb24 ? PixelFormat.Format24bppRgb :
                colorFormat == ColorFormat.Gray8 ? PixelFormat.Format8bppIndexed : PixelFormat.Format1bppIndexed;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * rowBytes, rowBytes);
                    if (colorFormat == ColorFormat.Rgb24)
                    {
                        for (int x = y * rowBytes; x < (y + 1) * rowBytes; x += 3)
                        {
                            byte b = pixels[x];
                            pixels[x] = pixels[x + 2];
                            pixels[x + 2] = b;
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return pixels;
        }
    }
}
