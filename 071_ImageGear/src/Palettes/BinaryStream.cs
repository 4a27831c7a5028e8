/*
 * Abstract base for binary readers and writers over a System.IO.Stream. Create picks the concrete
 * type by seekability: ReadAheadStream for non-seekable streams and SeekableBinaryStream
 * otherwise. The file and memory helpers always mark their stream as owned. Typed reads and writes
 * pass values through a per-instance ten-byte scratch array and convert them with EndianConverter
 * using the current ByteOrder. Subclasses supply positioning, ReadFully, Read and Write, and
 * dispose logic chains through ReleaseResources.
 */
using ImageGear.Core;

namespace Palettes
{
    internal abstract class BinaryStream : System.IDisposable
    {
        /// <summary>
        /// Set once in the static constructor from BitConverter.IsLittleEndian.
        /// </summary>
        protected static readonly global::App.ByteConversion.DrawMode DefaultByteOrder;

        /// <summary>
        /// Set to 10 bytes in the static constructor, which exceeds the largest typed value of 8
        /// bytes.
        /// </summary>
        private static readonly int ScratchSize;

        /// <summary>
        /// Set to 4096; used as the FileStream buffer size and the initial capacity of
        /// CreateInMemory's MemoryStream.
        /// </summary>
        private static readonly int BufferSize;

        private global::App.ByteConversion.DrawMode byteOrder;

        /// <summary>
        /// Holds the bytes of one typed value at a time. Concurrent typed calls on one instance
        /// would share it, and it is set to null by ReleaseResources.
        /// </summary>
        private byte[] scratch;

        internal abstract void Truncate();

        [System.Runtime.CompilerServices.SpecialName]
        public abstract System.IO.Stream BaseStream();

        [System.Runtime.CompilerServices.SpecialName]
        public abstract long Position();

        [System.Runtime.CompilerServices.SpecialName]
        public abstract void Position(long value);

        [System.Runtime.CompilerServices.SpecialName]
        public abstract long Length();

        [System.Runtime.CompilerServices.SpecialName]
        public abstract void Length(long value);

        public abstract bool HasAtLeast(long length);

        public abstract long Seek(long offset, Compression origin);

        public abstract void Flush();

        public abstract void ReadFully(byte[] buffer, int offset, int count);

        public abstract int Read(byte[] buffer, int offset, int count);

        public abstract void Write(byte[] buffer, int offset, int count);

        internal System.Collections.Generic.Dictionary<string, object> Metadata = new System.Collections.Generic.Dictionary<string, object>();

        protected BinaryStream(global::App.ByteConversion.DrawMode byteOrder)
        {
            this.byteOrder = byteOrder;
            
            // Allocated once per instance so typed reads and writes need no allocation per call.
            this.scratch = new byte[BinaryStream.ScratchSize];
            
        }

        /// <summary>
        /// Uses the default byte order and does not take ownership, so the caller still closes the
        /// stream.
        /// </summary>
        public static BinaryStream OpenStream(System.IO.Stream stream)
        {
            
            return BinaryStream.OpenStreamDefault(stream);
            
        }

        public static BinaryStream OpenStreamDefault(System.IO.Stream stream)
        {
            
            return BinaryStream.Create(stream, BinaryStream.DefaultByteOrder, false);
        }

        public static BinaryStream OpenStreamOwned(System.IO.Stream stream, bool ownsStream)
        {
            
            return BinaryStream.Create(stream, BinaryStream.DefaultByteOrder, ownsStream);
        }

        public static BinaryStream Create(System.IO.Stream stream, global::App.ByteConversion.DrawMode byteOrder, bool ownsStream)
        {
            // Reading CanSeek first means a null stream throws NullReferenceException here.
            if (!stream.CanSeek)
            {
                
                return new HistoryActions.ReadAheadStream(stream, byteOrder, ownsStream);
            }
            
            return new HistoryActions.SeekableBinaryStream(stream, byteOrder, ownsStream);
        }

        public static BinaryStream OpenFile(string path, TextAlign mode, Interpolation access, LineJoin share)
        {
            // The three enum arguments are cast straight to FileMode, FileAccess and FileShare, so
            // their numeric values must match.
            System.IO.FileStream fileStream = new System.IO.FileStream(path, (System.IO.FileMode)mode, (System.IO.FileAccess)access, (System.IO.FileShare)share, BinaryStream.BufferSize);
            // Ownership is passed on, so disposing the result closes the file.
            return BinaryStream.OpenStreamOwned(fileStream, true);
        }

        public static BinaryStream FromBuffer(byte[] buffer, int offset, int count, Interpolation access)
        {
            // The MemoryStream works over the caller's array segment, so writes change that array;
            // it is writable unless access equals Interpolation.A.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buffer, offset, count, !(Interpolation.A == access));
            return BinaryStream.OpenStreamOwned(memoryStream, true);
        }

        public static BinaryStream FromBytes(byte[] buffer)
        {
            // Wraps the caller's array, so writes go into it, and the stream cannot grow past its
            // length.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buffer);
            return BinaryStream.OpenStreamOwned(memoryStream, true);
        }

        public static BinaryStream CreateInMemory()
        {
            // An expandable MemoryStream starting at BufferSize capacity, owned by the result.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(BinaryStream.BufferSize);
            return BinaryStream.OpenStreamOwned(memoryStream, true);
        }

        ~BinaryStream()
        {
            // The finalizer path passes false, so overrides must not touch other managed objects
            // on this path.
            this.ReleaseResources(false);
        }

        internal void CopyTo(BinaryStream target)
        {
            // Copies the whole source. It seeks to offset 0 from Compression.B and takes the
            // resulting position as the byte count, then returns to offset 0 from Compression.A.
            this.Seek(0L, Compression.B);
            // The position is cast to int, so a length above int.MaxValue wraps to a wrong count.
            int length = (int)this.Position();
            
            this.Seek(0L, Compression.A);
            // ReadBytes returns zero-filled data instead of throwing if fewer bytes are available
            // than counted.
            byte[] data = this.ReadBytes(length);
            
            target.Flush();
            // Data lands at the target's current position, not at its start; the flushes before
            // and after push buffered bytes through.
            target.WriteBytes(data);
            target.Flush();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public global::App.ByteConversion.DrawMode ByteOrder()
        {
            return this.byteOrder;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ByteOrder(global::App.ByteConversion.DrawMode value)
        {
            this.byteOrder = value;
        }

        /// <summary>
        /// Virtual so a subclass can read straight from its stream; SeekableBinaryStream overrides
        /// it.
        /// </summary>
        public virtual byte ReadByte()
        {
            
            this.ReadFully(this.scratch, 0, 1);
            
            
            return this.scratch[0];
        }

        public sbyte ReadSByte()
        {
            
            this.ReadFully(this.scratch, 0, 1);
            
            
            return (sbyte)this.scratch[0];
        }

        public short ReadInt16()
        {
            
            this.ReadFully(this.scratch, 0, 2);
            
            
            // Multi-byte integer reads fill the scratch bytes first, then decode them in the
            // instance's current byte order.
            return global::App.ByteConversion.EndianConverter.ReadInt16(this.scratch, 0, this.byteOrder);
        }

        public ushort ReadUInt16()
        {
            
            this.ReadFully(this.scratch, 0, 2);
            
            
            return global::App.ByteConversion.EndianConverter.ReadUInt16(this.scratch, 0, this.byteOrder);
        }

        public int ReadInt32()
        {
            
            this.ReadFully(this.scratch, 0, 4);
            
            
            return global::App.ByteConversion.EndianConverter.ReadInt32(this.scratch, 0, this.byteOrder);
        }

        public uint ReadUInt32()
        {
            
            this.ReadFully(this.scratch, 0, 4);
            
            
            return global::App.ByteConversion.EndianConverter.ReadUInt32(this.scratch, 0, this.byteOrder);
        }

        public long ReadInt64()
        {
            
            this.ReadFully(this.scratch, 0, 8);
            
            
            return global::App.ByteConversion.EndianConverter.ReadInt64(this.scratch, 0, this.byteOrder);
        }

        public ulong ReadUInt64()
        {
            
            this.ReadFully(this.scratch, 0, 8);
            
            
            return global::App.ByteConversion.EndianConverter.ReadUInt64(this.scratch, 0, this.byteOrder);
        }

        public float ReadSingle()
        {
            
            this.ReadFully(this.scratch, 0, 4);
            
            
            // Unlike the integer reads, no byte order is passed, so ByteOrder does not affect
            // floating-point values.
            return global::App.ByteConversion.EndianConverter.ReadSingle(this.scratch, 0);
        }

        public double ReadDouble()
        {
            
            this.ReadFully(this.scratch, 0, 8);
            
            
            return global::App.ByteConversion.EndianConverter.ReadDouble(this.scratch, 0);
        }

        public byte[] ReadBytes(int count)
        {
            // The array is allocated before the check, so a short stream still yields count bytes,
            // all zero.
            byte[] data = new byte[count];
            
            // With length 100, position 95 and count 10, the test 105 >= 100 fails. The method
            // returns ten zero bytes and leaves the position at 95 without throwing.
            if (this.HasAtLeast(this.Position() + count))
            {
                
                this.ReadFully(data, 0, count);
            }
            return data;
        }

        public void ReadInt16Array(short[] values, int offset, int count)
        {
            // Each element is a separate read; if offset + count overruns the array, earlier
            // elements are already consumed when the exception hits.
            for (int index = 0; index < count; index++)
            {
                
                values[offset + index] = this.ReadInt16();
            }
        }

        public void ReadInt32Array(int[] values, int offset, int count)
        {
            for (int index = 0; index < count; index++)
            {
                
                values[offset + index] = this.ReadInt32();
            }
        }

        public void WriteByte(byte value)
        {
            
            this.scratch[0] = value;
            
            // Single bytes need no byte-order conversion and go straight from the scratch buffer.
            this.Write(this.scratch, 0, 1);
        }

        public void WriteSByte(sbyte value)
        {
            
            this.scratch[0] = (byte)value;
            
            this.Write(this.scratch, 0, 1);
        }

        public void WriteInt16(short value)
        {
            
            // The value is encoded into the scratch bytes in the current byte order before being
            // written.
            global::App.ByteConversion.EndianConverter.WriteInt16(value, this.scratch, 0, this.byteOrder);
            
            this.Write(this.scratch, 0, 2);
        }

        public void WriteUInt16(ushort value)
        {
            
            global::App.ByteConversion.EndianConverter.WriteUInt16(value, this.scratch, 0, this.byteOrder);
            
            this.Write(this.scratch, 0, 2);
        }

        public void WriteInt32(int value)
        {
            
            global::App.ByteConversion.EndianConverter.WriteInt32(value, this.scratch, 0, this.byteOrder);
            
            this.Write(this.scratch, 0, 4);
        }

        public void WriteUInt32(uint value)
        {
            
            global::App.ByteConversion.EndianConverter.WriteUInt32(value, this.scratch, 0, this.byteOrder);
            
            this.Write(this.scratch, 0, 4);
        }

        public void WriteInt64(long value)
        {
            
            global::App.ByteConversion.EndianConverter.WriteInt64(value, this.scratch, 0, this.byteOrder);
            
            this.Write(this.scratch, 0, 8);
        }

        public void WriteSingle(float value)
        {
            
            // As with ReadSingle, no byte order is passed for floating-point writes.
            global::App.ByteConversion.EndianConverter.WriteSingle(value, this.scratch, 0);
            
            this.Write(this.scratch, 0, 4);
        }

        public void WriteDouble(double value)
        {
            
            global::App.ByteConversion.EndianConverter.WriteDouble(value, this.scratch, 0);
            
            this.Write(this.scratch, 0, 8);
        }

        public void WriteBytes(byte[] data)
        {
            
            // A null array throws NullReferenceException when its length is read.
            this.Write(data, 0, data.Length);
        }

        public void WriteInt16Array(short[] values, int offset, int count)
        {
            // One Write call per element, each reusing the first two scratch bytes.
            for (int index = 0; index < count; index++)
            {
                
                global::App.ByteConversion.EndianConverter.WriteInt16(values[offset + index], this.scratch, 0, this.byteOrder);
                
                this.Write(this.scratch, 0, 2);
            }
        }

        public void WriteInt32Array(int[] values, int offset, int count)
        {
            // One Write call per element, each reusing the first four scratch bytes.
            for (int index = 0; index < count; index++)
            {
                
                global::App.ByteConversion.EndianConverter.WriteInt32(values[offset + index], this.scratch, 0, this.byteOrder);
                
                this.Write(this.scratch, 0, 4);
            }
        }

        public void Dispose()
        {
            
            // Releases with disposing true, then stops the finalizer so resources are not released
            // a second time.
            this.ReleaseResources(true);
            
            System.GC.SuppressFinalize(this);
            
        }

        /// <summary>
        /// The base only drops the scratch buffer; SeekableBinaryStream calls it from a finally
        /// block after handling its own stream.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            
            this.scratch = null;
        }

        static BinaryStream()
        {
            
            BinaryStream.ScratchSize = 10;
            
            BinaryStream.BufferSize = 4096;
            
            // The default byte order is DrawNone on little-endian machines and DrawAlt otherwise.
            BinaryStream.DefaultByteOrder = System.BitConverter.IsLittleEndian ? global::App.ByteConversion.DrawMode.DrawNone : global::App.ByteConversion.DrawMode.DrawAlt;
            
        }
    }
}
