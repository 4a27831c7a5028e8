// Written from the e-mail formats' calls: the format base they override, the input they read from,
// the format info and load parameters they pass on. Only the members those callers use.
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace C
{
    internal enum ImGearSeekOrigin
    {
        Begin = SeekOrigin.Begin,
        Current = SeekOrigin.Current,
        End = SeekOrigin.End
    }

    /// <summary>
    /// The stream a format reads from.
    /// </summary>
    internal class ImGearInputSource
    {
        public ImGearInputSource(Stream stream)
        {
            DataStream = stream;
        }

        public Stream DataStream { get; private set; }

        public long Length
        {
            get { return DataStream.Length; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return DataStream.Read(buffer, offset, count);
        }

        public long Seek(long offset, ImGearSeekOrigin origin)
        {
            return DataStream.Seek(offset, (SeekOrigin)origin);
        }
    }

    internal abstract class ImGearFormatBase : IImGearFormat
    {
        public virtual ImGearFormats FormatId { get { return ImGearFormats.UNKNOWN; } }
        public virtual string Name { get { return GetType().Name; } }
        public virtual string FullName { get { return GetType().FullName; } }
        public virtual string DefaultExtension { get { return string.Empty; } }
        public virtual string MIMEType { get { return string.Empty; } }
        public bool DetectionEnabled { get; set; }
        public ImGearFormatParameters Parameters { get { return null; } }

        public abstract bool TestSignature(ImGearInputSource context);
        public abstract B.ImGearFormatInfo CreateFormatInfo();
        public abstract int GetCapabilities(ImGearInputSource context, B.ImGearFormatInfo formatInfo);
        public abstract bool CanSavePage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions);
        public abstract ImGearDocument LoadDocument(ImGearInputSource context, int firstPage, int lastPage, h.ImGearLoadParams loadParams,
                                                    B.ImGearFormatInfo formatInfo);
        public abstract ImGearPage LoadPage(ImGearInputSource context, int pageNumber, h.ImGearLoadParams loadParams,
                                            B.ImGearFormatInfo formatInfo);
    }
}

namespace B
{
    /// <summary>
    /// What a format learns of its input before loading; the e-mail formats keep nothing in it.
    /// </summary>
    internal class ImGearFormatInfo
    {
    }
}

namespace h
{
    /// <summary>
    /// Parameters of one load; the e-mail formats ignore them.
    /// </summary>
    internal class ImGearLoadParams
    {
    }
}
