using System.IO;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// The readable stream (Palettes.BinaryStream) over a VDB: every read, write and seek goes through the
    /// VDB itself, so the core's coders on BinaryStream work on the short-named streams, record-framed
    /// ones (GJB) included. Same byte order numbers (ABB, App.ByteConversion.DrawMode).
    /// </summary>
    internal sealed class VDBBinaryStream : Palettes.BinaryStream
    {
        private readonly VDB vdb;

        public VDBBinaryStream(VDB vdb)
            : base((App.ByteConversion.DrawMode)(int)vdb.BC)
        {
            this.vdb = vdb;
        }

        internal override void Truncate() { vdb.EB(); }
        public override Stream BaseStream() { return vdb.FB; }
        public override long Position() { return vdb.GB; }
        public override void Position(long value) { vdb.GB = value; }
        public override long Length() { return vdb.JB; }
        public override void Length(long value) { vdb.JB = value; }
        public override bool HasAtLeast(long length) { return vdb.KB(length); }
        public override long Seek(long offset, Palettes.Compression origin) { return vdb.OB(offset, (RDB)(int)origin); }
        public override void Flush() { vdb.HB(); }
        public override void ReadFully(byte[] buffer, int offset, int count) { vdb.MB(buffer, offset, count); }
        public override int Read(byte[] buffer, int offset, int count) { return vdb.NB(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { vdb.IB(buffer, offset, count); }
        public override byte ReadByte() { return vdb.LB(); }
    }

    /// <summary>
    /// The fax decoder (Accessors.FaxDecoder) under the short names its callers use, on a VDB:
    /// L Render, M RenderRegion, O Draw, P Redraw.
    /// </summary>
    internal class GWB : Accessors.FaxDecoder
    {
        public GWB(bool A, bool B)
            : base(A, B)
        {
        }

        public void L(VDB A, int B, ImGearDIB C, int D, int E, bool F, bool G, bool H)
        {
            Render(new VDBBinaryStream(A), B, C, D, E, F, G, H);
        }

        public void M(VDB A, int B, ImGearDIB C, int D, int E)
        {
            RenderRegion(new VDBBinaryStream(A), B, C, D, E);
        }

        public void O(VDB A, int B, ImGearDIB C, int D, int E)
        {
            Draw(new VDBBinaryStream(A), B, C, D, E);
        }

        public void P(VDB A, int B, ImGearDIB C, int D, int E)
        {
            Redraw(new VDBBinaryStream(A), B, C, D, E);
        }
    }

    /// <summary>
    /// A fax encoder (Accessors.FaxEncoderBase) under the short names its callers use, writing to a VDB:
    /// Q Open, R() Flush, R(bool) Close, S Apply (one run-length row).
    /// </summary>
    internal abstract class IWB
    {
        protected readonly VDBBinaryStream Output;

        protected Accessors.FaxEncoderBase Encoder;

        protected IWB(VDB output)
        {
            Output = new VDBBinaryStream(output);
        }

        public void Q()
        {
            Encoder.Open();
        }

        public void R()
        {
            Encoder.Flush();
        }

        public void R(bool A)
        {
            Encoder.Close(A);
        }

        public void S(VDB A, int[] B, int C, bool D)
        {
            Encoder.Apply(Output, B, C, D);
        }
    }

    /// <summary>The two-dimensional (Group 4) encoder: AnnotationModels.Group4Encoder.</summary>
    internal class JWB : IWB
    {
        public JWB(VDB A, bool B, bool C, int D)
            : base(A)
        {
            Encoder = new AnnotationModels.Group4Encoder(Output, B, C, D);
        }
    }

    /// <summary>The Group 3 encoder, first line one-dimensional: AnnotationModels.Group3Encoder.</summary>
    internal class KWB : IWB
    {
        public KWB(VDB A, bool B, bool C, int D)
            : base(A)
        {
            Encoder = new AnnotationModels.Group3Encoder(Output, B, C, D);
        }
    }

    /// <summary>The Group 3 encoder with alternating one- and two-dimensional lines: AnnotationModels.Group3KEncoder.</summary>
    internal class LWB : IWB
    {
        public LWB(VDB A, App.ByteConversion.ViewAlignment B, bool C, bool D, int E, int F)
            : base(A)
        {
            Encoder = new AnnotationModels.Group3KEncoder(Output, B, C, D, E, F);
        }
    }

    /// <summary>The one-dimensional (modified Huffman) encoder: AnnotationModels.T6Encoder.</summary>
    internal class MWB : IWB
    {
        public MWB(VDB A, bool B, bool C, int D, App.ByteConversion.ViewAlignment E, bool F, bool G)
            : base(A)
        {
            Encoder = new AnnotationModels.T6Encoder(Output, B, C, D, E, F, G);
        }
    }
}
