using App.Core;
using Palettes;

namespace PngCodec
{
    /// <summary>
    /// The zlib engine under the names the PNG codec calls it by; everything hands on to
    /// App.Core.ZlibEngine. The static methods return the number of errors met (0 = none).
    /// </summary>
    internal static class Inflater
    {
        /// <summary>
        /// A context's state (bjt) and the mode given at set-up: B idle (a zlib header is to be
        /// read next), A inflate, acf deflate, a an inflate stream under way.
        /// </summary>
        internal enum BlockType
        {
            B = 0,
            A = 1,
            acf = 2,
            a = 3,
        }

        /// <summary>
        /// Window size in bits, as read from the zlib header ((CMF >> 4) + 8).
        /// </summary>
        internal enum CodeType
        {
            E = 15,
            aem = 15,
        }

        /// <summary>
        /// What the input callback reads the compressed data from (kept in blh).
        /// </summary>
        internal interface InflateWindow
        {
        }

        internal delegate int InflateCallback(ref InflateContext context, byte[] buffer, int offset, long count);

        internal delegate int ZlibWriteCallback(ref ZlibOutputBuffer output, int row, byte[] buffer, int offset, int count);

        internal delegate int ZlibFlushCallback(ref ScanlineFilterState state);

        /// <summary>
        /// The row source of a deflate stream: the caller's object (bjk) and the Adler-32 of the
        /// rows compressed (F), which the caller writes as the trailer.
        /// </summary>
        internal class ZlibOutputBuffer : ZlibEngine.DeflateState
        {
            public object bjk
            {
                get { return UserState; }
                set { UserState = value; }
            }

            public int F
            {
                get { return Pending; }
            }
        }

        /// <summary>
        /// Compressed output handed to the flush callback: bytes bjq[b..bjp) for the stream bjm,
        /// with the caller's object bjs. The callback moves b up to bjp once they are written.
        /// </summary>
        internal struct ScanlineFilterState
        {
            public object bjs;
            public byte[] bjq;
            public int b;
            public int bjp;
            public int B;
            public BinaryStream bjm;
        }

        private class Holder
        {
            public InflateContext Context;
        }

        internal struct InflateContext
        {
            public BlockType bjt;
            /// <summary>Compressed bytes to read from the stream when there is no input callback.</summary>
            public long blf;
            public InflateWindow blh;
            public InflateCallback bli;
            public bool blk;
            public ZlibOutputBuffer bko;
            internal ZlibEngine.ZStream Stream;
            internal object HolderBox;

            /// <summary>
            /// Clears the context: idle, no stream, no callbacks.
            /// </summary>
            public void A()
            {
                this = default(InflateContext);
            }

            /// <summary>
            /// Writes one byte to the compressed output (the zlib header).
            /// </summary>
            public void A(byte value)
            {
                Stream.WriteByte(value);
            }

            /// <summary>
            /// Writes value as four big-endian bytes (the zlib trailer).
            /// </summary>
            public void B(int value)
            {
                Stream.Flush(value);
            }

            /// <summary>
            /// Sends the compressed output to callback instead of the stream; null sends it to the
            /// stream again.
            /// </summary>
            public void A(ZlibFlushCallback callback, object userState)
            {
                if (callback == null)
                {
                    Stream.SetHandler(null, null);
                    return;
                }
                Stream.SetHandler(delegate (BinaryStream output, byte[] data, int offset, int count, object state)
                {
                    ScanlineFilterState filterState = new ScanlineFilterState();
                    filterState.bjs = state;
                    filterState.bjq = data;
                    filterState.b = offset;
                    filterState.bjp = offset + count;
                    filterState.B = count;
                    filterState.bjm = output;
                    callback(ref filterState);
                }, userState);
            }

            /// <summary>
            /// Names what to compress: rowCount rows of rowLength bytes pulled through callback
            /// (with userState in bko.bjk), or else data[0..dataLength).
            /// </summary>
            public void A(int rowLength, int blockRows, int rowCount, int width, object userState, ZlibWriteCallback callback, byte[] data, int dataLength)
            {
                ZlibEngine.OutputCallback rows = null;
                if (callback != null)
                {
                    rows = delegate (ref ZlibEngine.DeflateState state, int index, byte[] output, int offset, int count)
                    {
                        ZlibOutputBuffer buffer = state as ZlibOutputBuffer;
                        return callback(ref buffer, index, output, offset, count);
                    };
                }
                Stream.Deflater = bko;
                Stream.BeginDeflate(rowLength, blockRows, rowCount, width, userState, rows, data, dataLength);
            }
        }

        /// <summary>
        /// Sets up an inflate (mode A) or deflate (mode acf) stream on stream.
        /// </summary>
        public static int A(ref InflateContext context, BinaryStream stream, BlockType mode, int level, CodeType windowBits, int bufferSize, int memoryLevel)
        {
            bool deflate = mode == BlockType.acf;
            ZlibEngine.Init(ref context.Stream, stream, deflate ? ZlibEngine.ZlibCode.Deflate : ZlibEngine.ZlibCode.Inflate, level, (ZlibEngine.WindowSize)windowBits, bufferSize, memoryLevel);
            if (!deflate)
            {
                Holder holder = new Holder();
                context.HolderBox = holder;
                context.Stream.State.InputLimit = context.blf;
                if (context.bli != null)
                {
                    context.Stream.State.Input = delegate (byte[] buffer, int offset, int count)
                    {
                        return holder.Context.bli(ref holder.Context, buffer, offset, count);
                    };
                }
                context.bjt = BlockType.a;
            }
            return context.Stream.Status == ZlibEngine.ZlibCode.Ok ? 0 : 1;
        }

        /// <summary>
        /// Inflate: decodes until count bytes are ready, or the data ends; available is how many
        /// are.
        /// </summary>
        public static int A(ref InflateContext context, long count, ref long available)
        {
            Holder holder = context.HolderBox as Holder;
            if (holder == null)
            {
                available = 0;
                return 1;
            }
            holder.Context = context;
            ZlibEngine.Process(ref holder.Context.Stream, count, ref available);
            context = holder.Context;
            holder.Context = default(InflateContext);
            return context.Stream.Status == ZlibEngine.ZlibCode.Ok ? 0 : 1;
        }

        /// <summary>
        /// Deflate: compresses all that A(rowLength, ...) named; written is the compressed length.
        /// </summary>
        public static int A(ref InflateContext context, int count, ref int written)
        {
            ZlibEngine.Process(ref context.Stream, count, ref written);
            return 0;
        }

        /// <summary>
        /// Inflate: copies count ready bytes into buffer at position. The context goes idle when
        /// the data has ended and nothing is left.
        /// </summary>
        public static int A(ref InflateContext context, byte[] buffer, long position, long count)
        {
            ZlibEngine.Read(ref context.Stream, buffer, position, count);
            ZlibEngine.Session session = context.Stream.State;
            if (session != null && session.Ended && session.PendingCount == 0)
            {
                context.bjt = BlockType.B;
            }
            return 0;
        }

        /// <summary>
        /// Ends the stream: a deflate stream hands its last output on.
        /// </summary>
        public static int A(ref InflateContext context)
        {
            ZlibEngine.End(ref context.Stream);
            context.bjt = BlockType.B;
            context.HolderBox = null;
            return 0;
        }

        /// <summary>
        /// Adler-32 of data[offset..offset+count) continued from adler (start with 1).
        /// </summary>
        public static int A(int adler, byte[] data, int offset, int count)
        {
            return (int)ZlibEngine.UpdateAdler((uint)adler, data, offset, count);
        }

        /// <summary>
        /// CRC-32 continued from crc (start with -1), not inverted at the end.
        /// </summary>
        public static int a(int crc, byte[] data, int offset, int count)
        {
            return (int)ZlibEngine.UpdateCrc((uint)crc, data, offset, count);
        }

        public static int UpdateCrc(int crc, byte[] data, int offset, int count)
        {
            return a(crc, data, offset, count);
        }
    }
}
