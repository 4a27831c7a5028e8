namespace A
{
    /// <summary>
    /// Holds QKB, the per-channel read position that the SGI filter (FMB) keeps for each channel of
    /// an uncompressed, channel-planar image.
    /// </summary>
    internal class ALB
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
