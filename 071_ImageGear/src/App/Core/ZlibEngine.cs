using System;
using System.IO;
using System.IO.Compression;

namespace App.Core
{
    /// <summary>
    /// Zlib streams of the TIFF and PNG codecs, handing the deflate work on to
    /// System.IO.Compression. The callers read and write the two-byte zlib header and the Adler-32
    /// trailer themselves; the engine moves the raw deflate data in between.
    /// Inflate: Init on a stream, then Process decodes up to a count of bytes and reports how many
    /// are ready, and Read takes them out. The compressed bytes come from the stream, or from an
    /// input callback when one is set (PNG data spread over several chunks).
    /// Deflate: Init on the output stream, WriteByte for the header, BeginDeflate names the rows
    /// (pulled through a callback) or a data buffer, Process compresses them all, Flush writes the
    /// trailer and End hands the last output on. Output goes to the stream, or to a flush handler
    /// when one is set (PNG cuts it into chunks).
    /// </summary>
    internal class ZlibEngine
    {
        internal enum ZlibCode
        {
            Ok = 0,
            Inflate = 1,
            Deflate = 2,
            Uninitialized = 3,
            DataError = 4,
        }

        /// <summary>
        /// The window size in bits (8 to 15), as read from the zlib header.
        /// </summary>
        internal enum WindowSize
        {
            Maximum = 15,
        }

        /// <summary>
        /// Fills output[offset..offset+count) with the uncompressed row index.
        /// </summary>
        internal delegate int OutputCallback(ref DeflateState state, int index, byte[] output, int offset, int count);

        /// <summary>
        /// Takes compressed output data[offset..offset+count) for the stream given to Init.
        /// </summary>
        internal delegate void ProgressHandler(Palettes.BinaryStream output, byte[] data, int offset, int count, object userState);

        /// <summary>
        /// State handed to the row callback: the caller's object, and the Adler-32 of the rows
        /// pulled so far (Pending), which the caller writes as the trailer.
        /// </summary>
        internal class DeflateState
        {
            public object UserState;
            public int Pending = 1;
        }

        /// <summary>
        /// Running Adler-32 of the uncompressed data of a deflate stream.
        /// </summary>
        internal class Adler
        {
            internal uint Value = 1;

            public long Compute()
            {
                return Value;
            }
        }

        internal struct ZStream
        {
            public ZlibCode Status;
            public long OutputSize;
            public long StartOffset;
            public DeflateState Deflater;
            internal Session State;

            public Adler Checksum
            {
                get { return State != null ? State.Checksum : null; }
            }

            public void BeginDeflate(int rowLength, int blockRows, int rowCount, int width, object userState, OutputCallback callback, byte[] data, int dataLength)
            {
                State.BeginRows(rowLength, rowCount, callback, data, dataLength);
                if (Deflater != null)
                {
                    Deflater.UserState = userState;
                }
                State.Rows = Deflater;
            }

            public void WriteByte(byte value)
            {
                State.Emit(new byte[] { value }, 0, 1);
            }

            /// <summary>
            /// Writes value as four big-endian bytes: the zlib trailer.
            /// </summary>
            public void Flush(int value)
            {
                State.Emit(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
            }

            public void SetHandler(ProgressHandler handler, object userState)
            {
                if (State != null)
                {
                    State.Handler = handler;
                    State.HandlerState = userState;
                }
            }
        }

        /// <summary>
        /// What one zlib stream holds between calls.
        /// </summary>
        internal class Session
        {
            internal Palettes.BinaryStream Stream;
            internal bool Deflating;
            internal CompressionLevel Level;
            internal int BufferSize;
            // inflate
            internal Func<byte[], int, int, int> Input;
            internal long InputLimit;
            internal DeflateStream Inflater;
            internal byte[] Pending = new byte[0];
            internal int PendingStart;
            internal int PendingCount;
            internal bool Ended;
            // deflate
            internal OutputCallback RowCallback;
            internal DeflateState Rows;
            internal int RowLength;
            internal int RowCount;
            internal byte[] Data;
            internal int DataLength;
            internal bool Compressed;
            internal Adler Checksum = new Adler();
            internal MemoryStream Output = new MemoryStream();
            internal ProgressHandler Handler;
            internal object HandlerState;

            internal void BeginRows(int rowLength, int rowCount, OutputCallback callback, byte[] data, int dataLength)
            {
                RowLength = rowLength;
                RowCount = rowCount;
                RowCallback = callback;
                Data = data;
                DataLength = dataLength;
            }

            /// <summary>
            /// Adds compressed output; a full buffer goes on to the handler at once.
            /// </summary>
            internal void Emit(byte[] data, int offset, int count)
            {
                Output.Write(data, offset, count);
                if (Handler != null && Output.Length >= BufferSize)
                {
                    Drain();
                }
            }

            internal void Drain()
            {
                int count = (int)Output.Length;
                if (count == 0)
                {
                    return;
                }
                byte[] bytes = Output.GetBuffer();
                if (Handler != null)
                {
                    Handler(Stream, bytes, 0, count, HandlerState);
                }
                else
                {
                    Stream.Write(bytes, 0, count);
                }
                Output.SetLength(0);
            }

            internal int Compress()
            {
                if (Compressed)
                {
                    return 0;
                }
                Compressed = true;
                MemoryStream sink = new MemoryStream();
                using (DeflateStream deflate = new DeflateStream(sink, Level, true))
                {
                    if (RowCallback != null)
                    {
                        byte[] row = new byte[RowLength];
                        for (int index = 0; index < RowCount; index++)
                        {
                            Array.Clear(row, 0, row.Length);
                            DeflateState state = Rows;
                            RowCallback(ref state, index, row, 0, RowLength);
                            Checksum.Value = UpdateAdler(Checksum.Value, row, 0, RowLength);
                            deflate.Write(row, 0, RowLength);
                        }
                    }
                    else if (Data != null)
                    {
                        Checksum.Value = UpdateAdler(Checksum.Value, Data, 0, DataLength);
                        deflate.Write(Data, 0, DataLength);
                    }
                }
                if (Rows != null)
                {
                    Rows.Pending = (int)Checksum.Value;
                }
                Emit(sink.GetBuffer(), 0, (int)sink.Length);
                return (int)sink.Length;
            }

            /// <summary>
            /// Decodes until count bytes are ready or the deflate data ends.
            /// </summary>
            internal void Decode(long count)
            {
                if (Inflater == null)
                {
                    Inflater = new DeflateStream(new InputPump(this), CompressionMode.Decompress, true);
                }
                if (PendingStart > 0 && PendingCount > 0)
                {
                    Buffer.BlockCopy(Pending, PendingStart, Pending, 0, PendingCount);
                }
                PendingStart = 0;
                if (Pending.Length < count)
                {
                    Array.Resize(ref Pending, (int)count);
                }
                while (PendingCount < count && !Ended)
                {
                    int read = Inflater.Read(Pending, PendingCount, (int)count - PendingCount);
                    if (read <= 0)
                    {
                        Ended = true;
                    }
                    PendingCount += Math.Max(read, 0);
                }
            }

            internal long Take(byte[] buffer, long position, long count)
            {
                long n = Math.Min(Math.Min(count, PendingCount), buffer.Length - position);
                if (n <= 0)
                {
                    return 0;
                }
                Array.Copy(Pending, PendingStart, buffer, position, n);
                PendingStart += (int)n;
                PendingCount -= (int)n;
                return n;
            }
        }

        /// <summary>
        /// The compressed input of an inflate session as a Stream: from the input callback when
        /// one is set, else from the session's stream, at most InputLimit bytes when that is set.
        /// </summary>
        private class InputPump : Stream
        {
            private readonly Session session;
            private long consumed;

            public InputPump(Session session)
            {
                this.session = session;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (session.Input != null)
                {
                    return Math.Max(session.Input(buffer, offset, count), 0);
                }
                if (session.InputLimit > 0)
                {
                    count = (int)Math.Min(count, session.InputLimit - consumed);
                }
                if (count <= 0)
                {
                    return 0;
                }
                int read = session.Stream.Read(buffer, offset, count);
                consumed += Math.Max(read, 0);
                return Math.Max(read, 0);
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { return consumed; } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }

        public static void Init(ref ZStream stream, Palettes.BinaryStream source, ZlibCode mode, int level, WindowSize windowBits, int bufferSize, int memoryLevel)
        {
            Session session = new Session();
            session.Stream = source;
            session.Deflating = mode == ZlibCode.Deflate;
            session.Level = level == 0 ? CompressionLevel.NoCompression : level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            session.BufferSize = bufferSize > 0 ? bufferSize : 16384;
            stream.State = session;
            stream.OutputSize = session.BufferSize;
            stream.Status = ZlibCode.Ok;
        }

        /// <summary>
        /// Inflate: decodes until count bytes are ready (fewer at the end of the data) and sets
        /// available to how many are.
        /// </summary>
        public static void Process(ref ZStream stream, long count, ref long available)
        {
            available = 0;
            if (stream.State == null || stream.Status != ZlibCode.Ok)
            {
                return;
            }
            try
            {
                stream.State.Decode(count);
            }
            catch (InvalidDataException)
            {
                stream.Status = ZlibCode.DataError;
            }
            available = Math.Min(stream.State.PendingCount, count);
        }

        /// <summary>
        /// Deflate: compresses all the rows (or the data buffer) named by BeginDeflate; written is
        /// the compressed length.
        /// </summary>
        public static void Process(ref ZStream stream, int count, ref int written)
        {
            written = stream.State.Compress();
        }

        /// <summary>
        /// Copies ready bytes into buffer at position: count of them, at most as many as are ready
        /// and fit.
        /// </summary>
        public static void Read(ref ZStream stream, byte[] buffer, long position, long count)
        {
            if (stream.State != null)
            {
                stream.State.Take(buffer, position, count);
            }
        }

        public static void End(ref ZStream stream)
        {
            Session session = stream.State;
            if (session == null)
            {
                return;
            }
            if (session.Deflating)
            {
                session.Compress();
                session.Drain();
            }
            else if (session.Inflater != null)
            {
                session.Inflater.Dispose();
            }
            stream.State = null;
            stream.Status = ZlibCode.Uninitialized;
        }

        /// <summary>
        /// Adler-32 of data[offset..offset+count) continued from adler (start with 1).
        /// </summary>
        internal static uint UpdateAdler(uint adler, byte[] data, int offset, int count)
        {
            uint a = adler & 0xFFFF;
            uint b = adler >> 16;
            for (int i = 0; i < count; i++)
            {
                a = (a + data[offset + i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static uint[] crcTable;

        /// <summary>
        /// CRC-32 (the PNG and zlib polynomial) of data[offset..offset+count) continued from crc,
        /// without the final inversion: start with all ones and invert the end result.
        /// </summary>
        internal static uint UpdateCrc(uint crc, byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = 0; i < count; i++)
            {
                crc = crcTable[(crc ^ data[offset + i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
