using System;
using App.Core;

namespace A
{
	/// <summary>
	/// Zlib streams of the PNG and TIFF codecs, handing the deflate work on to the core's
	/// App.Core.ZlibEngine (System.IO.Compression). The callers read and write the two-byte zlib
	/// header and the Adler-32 trailer themselves; the engine moves the raw deflate data in between.
	/// The static methods return the number of errors met (0 = none).
	/// Inflate: Z (mode B) on a stream; KB decodes until a count of bytes is ready and says how many
	/// are, LB copies them out. The compressed bytes come from the stream, at most RVB.OB of them
	/// when that is set, or from the input callback RVB.RB when one is set.
	/// Deflate: Z (mode A) on the output stream; NC writes the header bytes, UC names the rows
	/// (pulled through a callback) or a data buffer, MB compresses them, OC writes the trailer and
	/// AB ends the stream. Output goes to the stream, or to the flush callback set with IC.
	/// </summary>
	internal class SVB
	{
		/// <summary>
		/// State of a stream: C idle or ended (the default), A deflating, B inflating.
		/// </summary>
		internal enum EVB
		{
			C = 0,
			A = 1,
			B = 2,
		}

		/// <summary>
		/// The window size in bits (8 to 15), as read from the zlib header.
		/// </summary>
		internal enum FVB
		{
			A = 15,
			I = 15,
		}

		/// <summary>
		/// Fills data[offset..offset+size) with the uncompressed row.
		/// </summary>
		internal delegate int LVB(ref PVB state, int row, byte[] data, int offset, int size);

		/// <summary>
		/// Takes the compressed output output.H[output.G..output.D).
		/// </summary>
		internal delegate int NVB(ref QVB output);

		/// <summary>
		/// Reads up to count compressed bytes into buffer at offset and returns how many it read.
		/// </summary>
		internal delegate int MVB(ref RVB stream, byte[] buffer, int offset, long count);

		/// <summary>
		/// A reader of compressed input, kept in RVB.QB for the input callback.
		/// </summary>
		internal interface OVB
		{
		}

		/// <summary>
		/// The row source of a deflate stream: the caller's object (N), the row length (I), and the
		/// Adler-32 of the rows compressed (O), which the caller writes as the trailer.
		/// </summary>
		internal class PVB : ZlibEngine.DeflateState
		{
			public int I;

			public object N
			{
				get { return UserState; }
				set { UserState = value; }
			}

			public int O
			{
				get { return Pending; }
			}
		}

		/// <summary>
		/// Compressed output handed to the flush callback: bytes H[G..D), F of them, for the stream
		/// A, with the caller's object J. The callback moves G up to D once they are written.
		/// </summary>
		internal struct QVB
		{
			public VDB A;
			public byte[] H;
			public int G;
			public int D;
			public int F;
			public object J;
		}

		/// <summary>
		/// Holds a stream while the engine runs the input callback on it.
		/// </summary>
		internal class HVB
		{
			public RVB Stream;
		}

		internal struct RVB
		{
			public EVB A;

			/// <summary>
			/// The stream given to Z.
			/// </summary>
			public VDB C;

			/// <summary>
			/// The engine's buffer size.
			/// </summary>
			public int G;

			/// <summary>
			/// Compressed bytes to read from the stream when there is no input callback (0: up to
			/// the end of the deflate data).
			/// </summary>
			public long OB;

			/// <summary>
			/// The input callback's own state.
			/// </summary>
			public object QB;

			public MVB RB;

			public bool TB;

			public PVB V;

			internal ZlibEngine.ZStream Engine;

			internal HVB Holder;

			/// <summary>
			/// Clears the stream: idle, no engine, no callbacks.
			/// </summary>
			public void EC()
			{
				this = default(RVB);
			}

			/// <summary>
			/// Writes one byte to the compressed output (the zlib header).
			/// </summary>
			public bool NC(byte value)
			{
				if (Engine.State == null)
				{
					return false;
				}
				Engine.WriteByte(value);
				return true;
			}

			/// <summary>
			/// Writes value as four big-endian bytes (the zlib trailer).
			/// </summary>
			public bool OC(int value)
			{
				if (Engine.State == null)
				{
					return false;
				}
				Engine.Flush(value);
				return true;
			}

			/// <summary>
			/// Sends the compressed output to handler; null sends it to the stream again.
			/// </summary>
			public void IC(NVB handler, object userState)
			{
				VDB target = C;
				if (handler == null)
				{
					Engine.SetHandler(delegate (Palettes.BinaryStream output, byte[] data, int offset, int count, object state)
					{
						target.IB(data, offset, count);
					}, null);
					return;
				}
				Engine.SetHandler(delegate (Palettes.BinaryStream output, byte[] data, int offset, int count, object state)
				{
					QVB chunk = new QVB();
					chunk.A = target;
					chunk.H = data;
					chunk.G = offset;
					chunk.D = offset + count;
					chunk.F = count;
					chunk.J = state;
					handler(ref chunk);
				}, userState);
			}

			/// <summary>
			/// Names what to compress: rowCount rows of rowLength bytes pulled through callback
			/// (with userState in V.N), or else data[0..dataLength).
			/// </summary>
			public void UC(int rowLength, int blockRows, int rowCount, int width, object userState, LVB callback, byte[] data, int dataLength)
			{
				ZlibEngine.OutputCallback rows = null;
				if (callback != null)
				{
					rows = delegate (ref ZlibEngine.DeflateState state, int index, byte[] output, int offset, int count)
					{
						PVB source = state as PVB;
						return callback(ref source, index, output, offset, count);
					};
				}
				if (V != null)
				{
					V.I = rowLength;
				}
				Engine.Deflater = V;
				Engine.BeginDeflate(rowLength, blockRows, rowCount, width, userState, rows, data, dataLength);
			}
		}

		/// <summary>
		/// Sets up an inflate (mode B) or deflate (mode A) stream on source.
		/// </summary>
		public static int Z(ref RVB stream, VDB source, EVB mode, int level, FVB windowBits, int bufferSize, int memoryLevel)
		{
			bool deflate = mode == EVB.A;
			ZlibEngine.Init(ref stream.Engine, null, deflate ? ZlibEngine.ZlibCode.Deflate : ZlibEngine.ZlibCode.Inflate, level, (ZlibEngine.WindowSize)windowBits, bufferSize, memoryLevel);
			stream.C = source;
			stream.G = (int)stream.Engine.OutputSize;
			if (deflate)
			{
				stream.IC(null, null);
				stream.A = EVB.A;
			}
			else
			{
				HVB holder = new HVB();
				stream.Holder = holder;
				long limit = stream.OB;
				long consumed = 0;
				stream.Engine.State.Input = delegate (byte[] buffer, int offset, int count)
				{
					if (holder.Stream.RB != null)
					{
						return holder.Stream.RB(ref holder.Stream, buffer, offset, count);
					}
					if (limit > 0)
					{
						count = (int)Math.Min(count, limit - consumed);
					}
					if (count <= 0)
					{
						return 0;
					}
					int read = source.NB(buffer, offset, count);
					consumed += Math.Max(read, 0);
					return read;
				};
				stream.A = EVB.B;
			}
			return stream.Engine.Status == ZlibEngine.ZlibCode.Ok ? 0 : 1;
		}

		/// <summary>
		/// Inflate: decodes until count bytes are ready, or the data ends; available is how many are.
		/// </summary>
		public static int KB(ref RVB stream, long count, ref long available)
		{
			HVB holder = stream.Holder;
			if (holder == null || stream.Engine.State == null)
			{
				available = 0;
				return 1;
			}
			holder.Stream = stream;
			ZlibEngine.Process(ref holder.Stream.Engine, count, ref available);
			stream = holder.Stream;
			holder.Stream = default(RVB);
			if (stream.Engine.Status != ZlibEngine.ZlibCode.Ok)
			{
				stream.A = EVB.C;
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Inflate: copies count ready bytes into buffer at position. The stream goes idle when the
		/// data has ended and nothing is left.
		/// </summary>
		public static int LB(ref RVB stream, byte[] buffer, long position, long count)
		{
			ZlibEngine.Read(ref stream.Engine, buffer, position, count);
			ZlibEngine.Session session = stream.Engine.State;
			if (session != null && session.Ended && session.PendingCount == 0)
			{
				stream.A = EVB.C;
			}
			return 0;
		}

		/// <summary>
		/// Deflate: compresses all that UC named; written is the compressed length.
		/// </summary>
		public static int MB(ref RVB stream, int count, ref int written)
		{
			ZlibEngine.Process(ref stream.Engine, count, ref written);
			return 0;
		}

		/// <summary>
		/// Ends the stream: a deflate stream hands its last output on.
		/// </summary>
		public static int AB(ref RVB stream)
		{
			ZlibEngine.End(ref stream.Engine);
			stream.A = EVB.C;
			stream.Holder = null;
			return 0;
		}

		/// <summary>
		/// Adler-32 of data[offset..offset+count) continued from adler (start with 1).
		/// </summary>
		public static int TB(int adler, byte[] data, int offset, int count)
		{
			return (int)ZlibEngine.UpdateAdler((uint)adler, data, offset, count);
		}

		/// <summary>
		/// CRC-32 continued from crc (start with -1), not inverted at the end.
		/// </summary>
		public static int UB(int crc, byte[] data, int offset, int count)
		{
			return (int)ZlibEngine.UpdateCrc((uint)crc, data, offset, count);
		}
	}
}
