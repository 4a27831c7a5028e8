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

    /// <summary>
    /// The e-mail formats' base, joined to the core's format base (HY) as the other parts' formats are: the core's
    /// detection and loading hand on to the members below; a message is one page and is not saved.
    /// </summary>
    internal abstract class ImGearFormatBase : A.HY
    {
        protected ImGearFormatBase()
        {
            B = GetType().Name;
            F = GetType().FullName;
            C = string.Empty;
            D = string.Empty;
        }

        static ImGearInputSource Input(A.VDB stream) { return new ImGearInputSource(stream.FB); }

        public override bool JP(A.VDB stream) { return TestSignature(Input(stream)); }
        public override int WO(A.VDB stream, A.BY options) { return 1; }
        public override ImGearPage KP(A.VDB stream, int pageNumber, App.Core.PageMode mode, A.BY options) { return LoadPage(Input(stream), pageNumber, null, CreateFormatInfo()); }
        public override ImGearDocument MP(A.VDB stream, int firstPage, int lastPage, App.Core.PageMode mode, A.BY options) { return LoadDocument(Input(stream), firstPage, lastPage, null, CreateFormatInfo()); }
        public override A.BY PP() { return new A.BY(); }
        public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options) { return CanSavePage(page, compression, options); }

        public override ImGearRasterPage LP(A.VDB stream, int pageNumber, App.Core.PageMode mode, A.BY options)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupportedMethodError);
            return null;
        }

        public override void NP(ImGearPage page, A.VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, A.BY parameters)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupportedMethodError);
        }

        public override void OP(ImGearDocument document, A.VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, A.BY parameters)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupportedMethodError);
        }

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
