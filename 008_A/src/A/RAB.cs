namespace A
{
    /// <summary>
    /// The array helpers under the short names the codec calls: the core's App.ByteConversion.ArrayCodec
    /// (A packs values into bytes in a byte order, O fills, L/M/N unpack a row of samples from bytes).
    /// </summary>
    internal static class RAB
    {
        public static byte[] A(int length, ushort[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackUShorts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, short[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackShorts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, uint[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackUInts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, int[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackInts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, float[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackFloats(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, double[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackDoubles(length, values, start, (App.ByteConversion.DrawMode)order); }

        public static void O(byte[] array, byte value) { App.ByteConversion.ArrayCodec.FillBytes(array, value); }
        public static void O(byte[] array, int start, int count, byte value) { App.ByteConversion.ArrayCodec.FillByteRange(array, start, count, value); }
        public static void O(int[] array, int value) { App.ByteConversion.ArrayCodec.FillInts(array, value); }
        public static void O(uint[] array, uint value) { App.ByteConversion.ArrayCodec.FillUInts(array, value); }
        public static void O(double[] array, double value) { App.ByteConversion.ArrayCodec.FillDoubles(array, value); }

        public static void L(byte[] destination, int offset, int count, byte[] source, ushort? mask, ushort? bits, ABB order) { App.ByteConversion.ArrayCodec.UnpackBytesMasked(destination, offset, count, source, mask, bits, (App.ByteConversion.DrawMode)order); }
        public static void M(short[] destination, int offset, int count, byte[] source, ushort? mask, ushort? bits, ABB order) { App.ByteConversion.ArrayCodec.UnpackShortsMasked(destination, offset, count, source, mask, bits, (App.ByteConversion.DrawMode)order); }
        public static void N(int[] destination, int offset, int count, byte[] source, ABB order) { App.ByteConversion.ArrayCodec.UnpackIntsByOrder(destination, offset, count, source, (App.ByteConversion.DrawMode)order); }
    }
}
