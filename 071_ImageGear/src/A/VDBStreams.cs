namespace A
{
    /// <summary>
    /// The readable stream over what a short-named VDB reads: the same underlying stream, position and byte
    /// order, for the readable codecs the parts call on a VDB (the TIFF and JPEG codecs under their short names).
    /// </summary>
    internal static class VDBStreams
    {
        public static Palettes.BinaryStream Readable(VDB stream)
        {
            Palettes.BinaryStream readable = Palettes.BinaryStream.Create(stream.FB, (App.ByteConversion.DrawMode)(int)stream.BC, false);
            readable.Position(stream.GB);
            return readable;
        }

        /// <summary>Takes back the byte order the readable codec has set (it reads the TIFF byte-order mark).</summary>
        public static void TakeByteOrder(VDB stream, Palettes.BinaryStream readable)
        {
            stream.BC = (ABB)(int)readable.ByteOrder();
        }
    }
}
