namespace A
{
    // The readable names the XPM filter (020's XpmFormat) reads and writes the stream by, each forwarding
    // the short-named member it stands for.
    abstract partial class VDB
    {
        public long Position { get { return GB; } set { GB = value; } }

        public long Length { get { return JB; } }

        public long Seek(long offset, RDB origin) { return OB(offset, origin); }

        public byte GetByte() { return LB(); }

        public byte[] GetBytes(int count) { return LC(count); }

        public void PutByte(byte value) { IB(value); }

        public void PutBytes(byte[] buffer) { IB(buffer); }
    }
}
