/*
 * Abstract byte-order-aware reader and writer over a stream. Subclasses supply the raw reads,
 * writes, seeking, position and length, and this class builds typed reads and writes on top of
 * them by staging each value in a 10-byte scratch buffer that CBB converts using the current byte
 * order BC. The WB factories pick PDB for a stream that cannot seek and WDB for one that can, and
 * XB, YB and ZB open a file or memory stream and hand it over as owned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace A
{

    abstract partial class VDB : IDisposable
    {
        /// <summary>
        /// Set to 0 on a little-endian host and 1 otherwise; the WB overloads without a byte order
        /// use it.
        /// </summary>
        protected static readonly ABB J;
        /// <summary>
        /// 10 bytes is enough for the largest staged value, which is 8 bytes.
        /// </summary>
        static readonly int TempBufferSize;
        static readonly int StreamBufferSize;
        ABB byteOrder;
        byte[] tempBuffer;
        internal abstract void EB();
        public abstract Stream FB {
            get;
        }
        public abstract long GB {
            get;
            set;
        }
        public abstract long JB {
            get;
            set;
        }
        public abstract bool KB(long length);
        public abstract long OB(long offset, RDB origin);
        public abstract void HB();
        public abstract void MB(byte[] buffer, int offset, int count);
        public abstract int NB(byte[] buffer, int offset, int count);
        public abstract void IB(byte[] buffer, int offset, int count);
        internal Dictionary<string, object> O = new Dictionary<string, object>();
        protected VDB(ABB byteOrder) {
            this.byteOrder = byteOrder;
            tempBuffer = new byte[TempBufferSize];
        }
        static VDB() {
            J = (ABB)(BitConverter.IsLittleEndian ? 0 : 1);
            TempBufferSize = 10;
            StreamBufferSize = 4096;
        }
        public static VDB VB(Stream stream) {
            return WB(stream);
        }
        public static VDB WB(Stream stream) {
            return WB(stream, J, false);
        }
        public static VDB WB(Stream stream, bool ownsStream) {
            return WB(stream, J, ownsStream);
        }
        /// <summary>
        /// CanSeek alone decides the subclass; ownsStream is passed on so that the wrapper closes
        /// the stream on dispose only when it is true.
        /// </summary>
        public static VDB WB(Stream stream, ABB byteOrder, bool ownsStream) {
            if (!stream.CanSeek) {
                return new PDB(stream, byteOrder, ownsStream);
            }
            return new WDB(stream, byteOrder, ownsStream);
        }
        public static VDB XB(string path, SDB mode, TDB access, UDB share) {
            // SDB, TDB and UDB are cast straight to FileMode, FileAccess and FileShare, so their
            // numbers must match those enums; the file stream is owned and is closed with the
            // wrapper.
            return WB(new FileStream(path, (FileMode)mode, (FileAccess)access, (FileShare)share, StreamBufferSize), true);
        }
        public static VDB YB(byte[] data, int index, int count, TDB access) {
            // The memory stream is writable unless access equals TDB.A.
            return WB(new MemoryStream(data, index, count, TDB.A != access), true);
        }
        public static VDB YB(byte[] data) {
            return WB(new MemoryStream(data), true);
        }
        public static VDB ZB() {
            // Expandable memory stream with an initial capacity of 4096 bytes, owned by the
            // wrapper.
            return WB(new MemoryStream(StreamBufferSize), true);
        }
        ~VDB() {
            PB(false);
        }
        /// <summary>
        /// Copies this stream's contents into target: it seeks with RDB.C and offset 0, takes the
        /// resulting position as the length, rewinds and reads everything as one array, so the
        /// length must fit in an int. Target is flushed before and after the write.
        /// </summary>
        internal void AC(VDB target) {
            OB(0L, RDB.C);
            int length = (int)GB;
            OB(0L, RDB.A);
            byte[] contents = LC(length);
            target.HB();
            target.IB(contents);
            target.HB();
        }
        public ABB BC {
            get {
                return byteOrder;
            }
            set {
                byteOrder = value;
            }
        }
        public virtual byte LB() {
            MB(tempBuffer, 0, 1);
            return tempBuffer[0];
        }
        public sbyte CC() {
            MB(tempBuffer, 0, 1);
            return (sbyte)tempBuffer[0];
        }
        public short DC() {
            MB(tempBuffer, 0, 2);
            return CBB.C(tempBuffer, 0, byteOrder);
        }
        public ushort EC() {
            MB(tempBuffer, 0, 2);
            return CBB.F(tempBuffer, 0, byteOrder);
        }
        public int FC() {
            MB(tempBuffer, 0, 4);
            return CBB.G(tempBuffer, 0, byteOrder);
        }
        public uint GC() {
            MB(tempBuffer, 0, 4);
            return CBB.J(tempBuffer, 0, byteOrder);
        }
        public long HC() {
            MB(tempBuffer, 0, 8);
            return CBB.K(tempBuffer, 0, byteOrder);
        }
        public ulong IC() {
            MB(tempBuffer, 0, 8);
            return CBB.L(tempBuffer, 0, byteOrder);
        }
        /// <summary>
        /// Unlike the integer reads, the float and double conversions are given no byte order.
        /// </summary>
        public float JC() {
            MB(tempBuffer, 0, 4);
            return CBB.M(tempBuffer, 0);
        }
        public double KC() {
            MB(tempBuffer, 0, 8);
            return CBB.N(tempBuffer, 0);
        }
        /// <summary>
        /// If KB reports fewer than count bytes after the current position, the zero-filled array
        /// is returned without reading or moving. With GB at 10, count 6 and 12 bytes in all,
        /// KB(16) fails and six zeros come back.
        /// </summary>
        public byte[] LC(int count) {
            byte[] result = new byte[count];
            if (KB(GB + count)) {
                MB(result, 0, count);
            }
            return result;
        }
        /// <summary>
        /// Reads count values one at a time into values starting at offset, each with the current
        /// byte order.
        /// </summary>
        public void MB(short[] values, int offset, int count) {
            for (int i = 0; i < count; i++) {
                values[offset + i] = DC();
            }
        }
        public void MB(int[] values, int offset, int count) {
            for (int i = 0; i < count; i++) {
                values[offset + i] = FC();
            }
        }
        public void IB(byte value) {
            tempBuffer[0] = value;
            IB(tempBuffer, 0, 1);
        }
        public void IB(sbyte value) {
            tempBuffer[0] = (byte)value;
            IB(tempBuffer, 0, 1);
        }
        public void IB(short value) {
            CBB.O(value, tempBuffer, 0, byteOrder);
            IB(tempBuffer, 0, 2);
        }
        public void IB(ushort value) {
            CBB.O(value, tempBuffer, 0, byteOrder);
            IB(tempBuffer, 0, 2);
        }
        public void IB(int value) {
            CBB.O(value, tempBuffer, 0, byteOrder);
            IB(tempBuffer, 0, 4);
        }
        public void IB(uint value) {
            CBB.O(value, tempBuffer, 0, byteOrder);
            IB(tempBuffer, 0, 4);
        }
        public void IB(long value) {
            CBB.O(value, tempBuffer, 0, byteOrder);
            IB(tempBuffer, 0, 8);
        }
        public void IB(float value) {
            CBB.O(value, tempBuffer, 0);
            IB(tempBuffer, 0, 4);
        }
        public void IB(double value) {
            CBB.O(value, tempBuffer, 0);
            IB(tempBuffer, 0, 8);
        }
        public void IB(byte[] buffer) {
            IB(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes each element through the scratch buffer separately, making one IB call per value.
        /// </summary>
        public void IB(short[] values, int offset, int count) {
            for (int i = 0; i < count; i++) {
                CBB.O(values[offset + i], tempBuffer, 0, byteOrder);
                IB(tempBuffer, 0, 2);
            }
        }
        public void IB(int[] values, int offset, int count) {
            for (int i = 0; i < count; i++) {
                CBB.O(values[offset + i], tempBuffer, 0, byteOrder);
                IB(tempBuffer, 0, 4);
            }
        }
        public void Dispose() {
            PB(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Drops the scratch buffer; the subclasses override this to release their stream and call
        /// it last.
        /// </summary>
        protected virtual void PB(bool disposing) {
            tempBuffer = null;
        }
    }
}
