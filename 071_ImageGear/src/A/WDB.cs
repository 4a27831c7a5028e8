/*
 * Concrete VDB for a seekable stream that hands each operation straight to that stream. The
 * constructor wraps the stream in a BufferedStream unless it is already a BufferedStream,
 * MemoryStream or FileStream. Every member throws ObjectDisposedException once the wrapper is
 * disposed, and disposing closes an owned stream or only flushes one the caller keeps.
 */
using System;
using System.IO;
using ImageGear.Core;

namespace A
{
    class WDB : VDB
    {
        bool disposed;
        bool ownsStream;
        Stream stream;
        public WDB(Stream stream, ABB byteOrder, bool ownsStream) : base(byteOrder) {
            // The VDB factories only send seekable streams here, so this check matters for direct
            // construction.
            if (!stream.CanSeek) {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, TFB.B(54531));
            }
            this.stream = IsBuffered(stream) ? stream : new BufferedStream(stream);
            this.ownsStream = ownsStream;
        }
        ~WDB() {
        }
        protected override void PB(bool disposing) {
            if (!disposed) {
                try {
                    if (disposing) {
                        if (ownsStream && stream != null) {
                            stream.Close();
                        } else if (stream != null) {
                            stream.Flush();
                        }
                        stream = null;
                    }
                    disposed = true;
                } finally {
                    base.PB(disposing);
                }
            }
        }
        internal override void EB() {
            OB(0L, RDB.A);
            stream.SetLength(0L);
        }
        /// <summary>
        /// Flushes first, so writes pending in the wrapper are pushed through before the caller
        /// uses the stream directly.
        /// </summary>
        public override Stream FB {
            get {
                if (disposed) {
                    throw new ObjectDisposedException(GetType().ToString());
                }
                HB();
                return stream;
            }
        }
        public override long GB {
            get {
                if (disposed) {
                    throw new ObjectDisposedException(GetType().ToString());
                }
                return stream.Position;
            }
            set {
                if (disposed) {
                    throw new ObjectDisposedException(GetType().ToString());
                }
                stream.Position = value;
            }
        }
        public override long JB {
            get {
                if (disposed) {
                    throw new ObjectDisposedException(GetType().ToString());
                }
                return stream.Length;
            }
            set {
                if (disposed) {
                    throw new ObjectDisposedException(GetType().ToString());
                }
                stream.SetLength(value);
            }
        }

        /// <summary>
        /// length is an absolute end offset compared with the total stream length, as LC passes GB
        /// + count.
        /// </summary>
        public override bool KB(long length) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            return JB >= length;
        }

        public override long OB(long offset, RDB origin) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            // RDB is cast directly to SeekOrigin, so its numeric values serve as the seek origins.
            return stream.Seek(offset, (SeekOrigin)origin);
        }

        public override void HB() {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            stream.Flush();
        }

        public override byte LB() {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            int value = stream.ReadByte();
            if (value == -1) {
                throw new System.IO.EndOfStreamException();
            }
            return (byte)value;
        }
        /// <summary>
        /// Loops because Read may return fewer bytes than asked; a zero read before count is
        /// reached means the stream ended. A count of 0 makes one Read of 0 bytes and returns
        /// without error.
        /// </summary>
        public override void MB(byte[] buffer, int offset, int count) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            int total = 0;
            do {
                int read = stream.Read(buffer, offset + total, count - total);
                if (read == 0 && total != count) {
                    throw new System.IO.EndOfStreamException();
                }
                total += read;
            } while (total < count);
        }

        /// <summary>
        /// A single Read that may return fewer than count without waiting, unlike PDB.NB, which
        /// waits for the whole range unless the source ends.
        /// </summary>
        public override int NB(byte[] buffer, int offset, int count) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            return stream.Read(buffer, offset, count);
        }

        public override void IB(byte[] buffer, int offset, int count) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            stream.Write(buffer, offset, count);
        }
        static bool IsBuffered(Stream stream) {
            if (!(stream is BufferedStream) && !(stream is System.IO.MemoryStream)) {
                return stream is System.IO.FileStream;
            }
            return true;
        }
    }
}
