/*
 * Adapts a seekable System.IO.Stream to the BinaryStream base. The constructor rejects
 * non-seekable sources. It wraps the source in a BufferedStream unless the source is already a
 * BufferedStream, MemoryStream or FileStream. Each public member throws ObjectDisposedException
 * after disposal and otherwise forwards to the held stream. On dispose, the stream is closed when
 * this object owns it and only flushed otherwise.
 */
using System;
using System.IO;
using ImageGear.Core;

namespace HistoryActions
{
	internal class SeekableBinaryStream : Palettes.BinaryStream
	{
		private System.IO.Stream stream;

		private bool disposed;

		private bool ownsStream;

		public SeekableBinaryStream(System.IO.Stream source, global::App.ByteConversion.DrawMode byteOrder, bool owns) : base(byteOrder)
		{
			// Non-seekable sources are reported with PARAMETER_HAS_INVALID_VALUE;
			// BinaryStream.Create sends such streams to ReadAheadStream instead.
			if (!source.CanSeek)
			{
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.ro());
			}

			if (IsBuffered(source))
			{
				stream = source;
			}
			else
			{
				// When wrapped, the field holds the BufferedStream, so closing it in
				// ReleaseResources also closes the source.
				stream = new BufferedStream(source);
			}
			
			ownsStream = owns;
		}
		/// <summary>
		/// The finalizer body is empty. The base finalizer still runs afterward and calls
		/// ReleaseResources(false), which only sets the disposed flag here.
		/// </summary>
		~SeekableBinaryStream()
		{
		}

		protected override void ReleaseResources(bool disposing)
		{
			if (!disposed)
			{
				try
				{
					// The held stream is touched only on an explicit Dispose; from the finalizer
					// path it is left alone.
					if (disposing)
					{
						if (ownsStream && stream != null)
						{
							stream.Close();
						}
						else if (stream != null)
						{
							stream.Flush();
						}
						stream = null;
					}
					
					disposed = true;
				}
				finally
				{
					// The base call sits in finally, so the scratch buffer is released even if
					// Close or Flush throws.
					base.ReleaseResources(disposing);
				}
			}
		}

		internal override void Truncate()
		{
			// The position is reset first, then the length is set to zero, so later writes start
			// at offset 0.
			Seek(0L, Palettes.Compression.A);
			
			stream.SetLength(0L);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override System.IO.Stream BaseStream()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			// Buffered writes are flushed before the stream is handed out, so a caller reading it
			// directly sees all written bytes.
			Flush();
			
			return stream;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override long Position()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			return stream.Position;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void Position(long value)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			
			stream.Position = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override long Length()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			return stream.Length;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void Length(long value)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			
			stream.SetLength(value);
		}

		public override bool HasAtLeast(long length)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			// The check compares the total length, so callers pass an absolute end offset, as
			// ReadBytes does with Position() + count.
			return Length() >= length;
		}

		public override long Seek(long offset, Palettes.Compression origin)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			
			// The Compression value is cast straight to SeekOrigin, so the two enums must share
			// numeric values.
			return stream.Seek(offset, (System.IO.SeekOrigin)origin);
		}

		public override void Flush()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			
			stream.Flush();
		}

		public override byte ReadByte()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			int num = stream.ReadByte();
			// ReadByte on System.IO.Stream returns -1 at end of data; here that becomes
			// EndOfStreamException instead of a value.
			if (num == -1)
			{
				throw new EndOfStreamException();
			}

			return (byte)num;
		}

		public override void ReadFully(byte[] buffer, int offset, int count)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			// Read may return fewer bytes than asked, so the loop repeats until count bytes
			// arrive. For count 10, reads of 6 and then 4 finish with n = 10. A zero-byte read
			// before that throws EndOfStreamException. With count 0, the first read returns 0, n
			// equals count, and the loop ends without throwing.
			int n = 0;
			do
			{
				int num = stream.Read(buffer, offset + n, count - n);
				if (num == 0 && n != count)
				{
					throw new EndOfStreamException();
				}
				n += num;
			}
			while (n < count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			return stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}
			
			stream.Write(buffer, offset, count);
		}

		private static bool IsBuffered(System.IO.Stream source)
		{
			// These three types are treated as buffered already and are used without an extra
			// BufferedStream.
			return source is System.IO.BufferedStream || source is System.IO.MemoryStream || source is System.IO.FileStream;
		}
	}
}
