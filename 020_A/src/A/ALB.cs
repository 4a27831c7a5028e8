namespace A
{
    /// <summary>
    /// A filter ImGearAdvancedFormats registers. Beside that registration only its nested QKB is used
    /// (the per-channel read position that the SGI filter (SgiFormat) keeps for each channel of an
    /// uncompressed, channel-planar image); nothing tells which format it reads or how, so it
    /// recognizes no file and reads and writes nothing (the format stays UNKNOWN).
    /// </summary>
    internal class ALB : LY
    {
        /// <summary>
        /// A remembered read position in a stream: E saves the current position, D goes back to the
        /// saved one. Made at the channel's first byte.
        /// </summary>
        internal class QKB
        {
            public VDB F;

            private long position;

            public QKB(VDB stream)
            {
                F = stream;
                position = stream.GB;
            }

            public void D()
            {
                F.OB(position, RDB.Begin);
            }

            public void E()
            {
                position = F.GB;
            }
        }
    }
}
