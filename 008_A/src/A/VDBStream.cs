namespace A
{
    /// <summary>
    /// The codec's stream VDB as the core's stream Palettes.BinaryStream (its twin: the same members under
    /// readable names), so the core's JPEG classes read and write the codec's streams, pixel-data fragments
    /// (FragmentStream) included. Every member forwards to the VDB; the byte order is the BinaryStream's own.
    /// </summary>
    internal sealed class VDBStream : Palettes.BinaryStream
    {
        readonly VDB v;

        internal VDBStream(VDB v)
            : base((App.ByteConversion.DrawMode)v.BC)
        {
            this.v = v;
        }

        internal override void Truncate() { v.EB(); }
        public override System.IO.Stream BaseStream() { return v.FB; }
        public override long Position() { return v.GB; }
        public override void Position(long value) { v.GB = value; }
        public override long Length() { return v.JB; }
        public override void Length(long value) { v.JB = value; }
        public override bool HasAtLeast(long length) { return v.KB(length); }
        public override long Seek(long offset, Palettes.Compression origin) { return v.OB(offset, (RDB)origin); }
        public override void Flush() { v.HB(); }
        public override void ReadFully(byte[] buffer, int offset, int count) { v.MB(buffer, offset, count); }
        public override int Read(byte[] buffer, int offset, int count) { return v.NB(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { v.IB(buffer, offset, count); }
    }
}
