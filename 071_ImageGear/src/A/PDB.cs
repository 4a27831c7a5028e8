/*
 * Makes a forward-only source stream readable with random access. A BackgroundReader thread pulls
 * the source in 8192-byte chunks into a SharedBuffer, whose MemoryWindow holds up to 1 MiB of the
 * newest bytes and moves the oldest to a temporary file when a chunk would not fit. Read and seek
 * calls on PDB block on the buffer's events until the bytes they need have arrived or the source
 * has ended. The SharedBuffer object is the lock both threads use, and position is a logical
 * offset into everything read so far. Writes through IB and assignments to JB raise an error.
 */
using System;
using System.IO;
using ImageGear.Core;

namespace A
{
    class PDB : VDB
    {
        Stream stream;
        long position;
        int readChunkSize = 8192;
        int bufferCapacity = 1048576;
        bool disposed;
        bool ownsStream;
        SharedBuffer data;
        BackgroundReader reader;
        byte[] singleByte;
        /// <summary>
        /// The reader thread starts here, so the source is consumed from the moment the wrapper
        /// exists, before any read is requested.
        /// </summary>
        public PDB(Stream stream, ABB byteOrder, bool ownsStream) : base(byteOrder) {
            data = new SharedBuffer(bufferCapacity);
            this.stream = stream;
            reader = new BackgroundReader(this.stream, data, readChunkSize);
            reader.Start();
            singleByte = new byte[1];
            this.ownsStream = ownsStream;
        }
        ~PDB() {
        }
        internal override void EB() {
            OB(0L, RDB.A);
            stream.SetLength(0L);
        }
        /// <summary>
        /// The returned stream is the same one the background thread is still reading from.
        /// </summary>
        public override Stream FB {
            get {
                if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
                HB();
                return stream;
            }
        }
        public override long GB {
            get {
                return position;
            }
            // Goes through OB, so a position past the end of a finished source is clamped to its
            // length.
            set {
                OB(value, RDB.A);
            }
        }
        public override void HB() {
        }
        public override void IB(byte[] buffer, int offset, int count) {
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, TFB.B(9278));
        }
        public override long JB {
            // Blocks until the source has been read to its end, because the total length is not
            // known before then.
            get {
                if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
                data.WaitForEnd();
                return data.Length;
            }
            set {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, TFB.B(9278));
            }
        }
        /// <summary>
        /// length is an absolute end offset. Returns true at once when that many bytes are
        /// buffered; otherwise it waits and returns true only if the source reaches that length
        /// before ending.
        /// </summary>
        public override bool KB(long length) {
            if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
            if (data.Length >= length) { return true; }
            if (WaitFor(length) == length) { return true; }
            return false;
        }
        bool IsAvailable(long end) {
            if (end <= data.Length) { return true; }
            if (data.IsComplete) { return true; }
            return false;
        }
        /// <summary>
        /// Returns end if it is buffered, or the final length when the source ended first: end 5000
        /// on a 3000-byte source gives 3000.
        /// </summary>
        long ClampToAvailable(long end) {
            if (end <= data.Length) { return end; }
            if (data.IsComplete) { return data.Length; }
            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TFB.B(54420));
            return 0;
        }
        /// <summary>
        /// Loops because dataArrived is an auto-reset event that may be set for a chunk smaller
        /// than needed; each wake re-checks until the range is buffered or the source has finished.
        /// </summary>
        long WaitFor(long end) {
            if (end < 0) {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            for (bool ready = IsAvailable(end); !ready; ready = IsAvailable(end)) {
                data.WaitForData();
            }
            return ClampToAvailable(end);
        }
        public override byte LB() {
            if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
            // Fast path: while nothing has spilled, buffer index equals stream position, so the
            // byte is read directly while the buffer lock is held.
            lock (data) {
                if (!data.HasSpilled && position + 1 <= data.Length) {
                    return data.Buffer[position++];
                }
            }
            MB(singleByte, 0, 1);
            return singleByte[0];
        }
        /// <summary>
        /// Strict read: getting fewer than count bytes because the source ended raises
        /// EndOfStreamException.
        /// </summary>
        public override void MB(byte[] buffer, int offset, int count) {
            if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
            if (NB(buffer, offset, count) < count) {
                throw new EndOfStreamException();
            }
        }
        public override int NB(byte[] buffer, int offset, int count) {
            if (disposed) { throw new ObjectDisposedException(GetType().ToString()); }
            if (count < 0) {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            long end = position + count;
            // Direct copy is valid only before any spill, because a spill shifts the array and
            // breaks the index-to-position mapping, so the check and copy hold the buffer lock.
            lock (data) {
                if (!data.HasSpilled && end <= data.Length) {
                    Array.Copy(data.Buffer, (int)position, buffer, offset, count);
                    position += count;
                    return count;
                }
            }
            // Slow path: waits for the range, then copies what exists, from the spill file and the
            // memory window, under the buffer lock. With position 100, count 50 and a source
            // ending at 120, 20 bytes are copied and position becomes 120.
            long available = WaitFor(end);
            SharedBuffer sync = data;
            System.Threading.Monitor.Enter(sync);
            try {
                data.Read(position, buffer, offset, (int)(available - position));
            } finally {
                System.Threading.Monitor.Exit(sync);
            }
            int read = (int)(available - position);
            position = available;
            return read;
        }
        /// <summary>
        /// Origin RDB.C adds offset to the full length, which waits for the whole source; RDB.B
        /// adds it to the current position; any other origin takes offset as absolute. The result
        /// is clamped, so OB(-4, RDB.C) on a 1000-byte source lands on 996 and a target past the
        /// end lands on the end.
        /// </summary>
        public override long OB(long offset, RDB origin) {
            if (disposed) {
                throw new ObjectDisposedException(GetType().ToString());
            }
            long target = origin == RDB.C ? JB + offset : origin == RDB.B ? position + offset : offset;
            position = WaitFor(target);
            return position;
        }
        /// <summary>
        /// Marking the buffer complete first sets both events, releasing readers blocked in WaitFor
        /// and letting the reader thread stop at its next loop check, before the stream is closed
        /// and the spill file deleted.
        /// </summary>
        protected override void PB(bool disposing) {
            if (!disposed) {
                try {
                    if (disposing) {
                        if (data != null) {
                            lock (data) {
                                data.IsComplete = true;
                            }
                        }
                        if (ownsStream && stream != null) {
                            stream.Close();
                        }
                        stream = null;
                        if (data != null) {
                            lock (data) {
                                data.Dispose();
                            }
                        }
                    }
                    disposed = true;
                } finally {
                    base.PB(disposing);
                }
            }
        }
        /// <summary>
        /// Byte store shared by both threads. length counts every committed byte, including those
        /// moved to the spill file, so it is the logical size read so far; dataArrived wakes one
        /// waiter per Set, while endReached stays set once signalled.
        /// </summary>
        class SharedBuffer : IDisposable
        {
            MemoryWindow memory;
            TempFileStore spill;
            System.Threading.AutoResetEvent dataArrived;
            System.Threading.ManualResetEvent endReached;
            bool finished;
            long length = 0;
            bool disposed;
            public SharedBuffer(int capacity) {
                memory = new MemoryWindow(capacity);
                spill = new TempFileStore();
                dataArrived = new System.Threading.AutoResetEvent(false);
                endReached = new System.Threading.ManualResetEvent(false);
            }
            ~SharedBuffer() {
                Dispose(false);
            }
            public void Dispose() {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
            void Dispose(bool disposing) {
                if (!disposed) {
                    if (disposing) {
                        if (spill != null) {
                            spill.Dispose();
                        }
                        spill = null;
                    }
                }
                disposed = true;
            }
            public long Length {
                get {
                    return length;
                }
            }
            public void WaitForData() {
                dataArrived.WaitOne();
            }
            /// <summary>
            /// Returns at once when finished is set; otherwise blocks until the IsComplete setter
            /// signals endReached.
            /// </summary>
            public void WaitForEnd() {
                if (finished) {
                    return;
                }
                endReached.WaitOne();
            }
            public bool IsComplete {
                get {
                    return finished;
                }
                // Both events are set whatever value is assigned, so waiters wake and re-check.
                set {
                    finished = value;
                    endReached.Set();
                    dataArrived.Set();
                }
            }
            /// <summary>
            /// Bytes below the window's start come from the spill file and the rest from memory; a
            /// shortfall across both means the range was not in the buffer, which raises an
            /// internal failure.
            /// </summary>
            public void Read(long position, byte[] buffer, int offset, int count) {
                int fromFile = 0;
                if (position < memory.StartOffset) {
                    fromFile = spill.Read(position, buffer, offset, count);
                }
                int fromMemory = 0;
                if (fromFile < count) {
                    fromMemory = memory.Read((int)position + fromFile, buffer, offset + fromFile, count - fromFile);
                }
                if (fromFile + fromMemory < count) {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
                }
            }
            public byte[] Buffer {
                get {
                    return memory.Buffer;
                }
            }
            /// <summary>
            /// Frees room for count more bytes by moving exactly count of the oldest bytes to the
            /// spill file, then returns the offset where the reader should write. With the 1 MiB
            /// window full, an 8192-byte chunk spills 8192 bytes, Used drops to 1,040,384 and that
            /// becomes the write offset.
            /// </summary>
            public int Reserve(int count) {
                if (memory.WouldOverflow(count)) {
                    memory.Spill(spill.Writer, count);
                }
                return memory.Used;
            }
            /// <summary>
            /// Called after the bytes are in the array, so readers see the larger length only once
            /// the data is there.
            /// </summary>
            public void Commit(int count) {
                memory.Advance(count);
                length += count;
                dataArrived.Set();
            }
            /// <summary>
            /// StartOffset only grows, so once this is true it stays true and the direct-index fast
            /// paths in LB and NB stay off from then on.
            /// </summary>
            public bool HasSpilled {
                get {
                    return memory.StartOffset > 0;
                }
            }
            /// <summary>
            /// Array of the newest bytes: index i holds logical position startOffset + i, and used
            /// counts the valid bytes from the front.
            /// </summary>
            class MemoryWindow
            {
                byte[] buffer;
                int used;
                long startOffset = 0;
                public MemoryWindow(int capacity) {
                    buffer = new byte[capacity];
                }
                public int Used {
                    get {
                        return used;
                    }
                }
                public int Read(long position, byte[] target, int offset, int count) {
                    long index = position - startOffset;
                    int available = (int)Math.Min(used - index, count);
                    if (available <= 0) {
                        return 0;
                    }
                    Array.Copy(buffer, (int)index, target, offset, available);
                    return available;
                }
                public byte[] Buffer {
                    get {
                        return buffer;
                    }
                }
                public long StartOffset {
                    get {
                        return startOffset;
                    }
                }
                /// <summary>
                /// Shifts within the same array rather than allocating a new one, so the array
                /// reference the reader thread captured stays valid.
                /// </summary>
                public void Spill(Stream target, int count) {
                    target.Write(buffer, 0, count);
                    Array.Copy(buffer, count, buffer, 0, used - count);
                    used -= count;
                    startOffset += count;
                }
                public bool WouldOverflow(int count) {
                    if (used + count > buffer.Length) {
                        return true;
                    }
                    return false;
                }
                public void Advance(int count) {
                    used += count;
                }
            }
            /// <summary>
            /// Temporary file for spilled bytes, created on first access to Writer; reads use a
            /// second handle, which is why the writer allows read sharing and the reader opens with
            /// ReadWrite sharing.
            /// </summary>
            class TempFileStore : IDisposable
            {
                string path;
                Stream writer;
                Stream reader;
                bool disposed = false;
                public TempFileStore() {
                }
                ~TempFileStore() {
                    Dispose(false);
                }
                public void Dispose() {
                    Dispose(true);
                    System.GC.SuppressFinalize(this);
                }
                protected void Dispose(bool disposing) {
                    if (!disposed) {
                        if (writer != null) {
                            writer.Close();
                        }
                        writer = null;
                        if (reader != null) {
                            reader.Close();
                        }
                        reader = null;
                        if (path != null) {
                            File.Delete(path);
                        }
                        path = null;
                    }
                    disposed = true;
                }
                public void Flush() {
                    if (disposed) {
                        throw new ObjectDisposedException(GetType().ToString());
                    }
                    if (writer != null) {
                        writer.Flush();
                    }
                }
                public int Read(long position, byte[] buffer, int offset, int count) {
                    if (disposed) {
                        throw new ObjectDisposedException(GetType().ToString());
                    }
                    if (reader == null) {
                        reader = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                    // Spilled bytes may still sit in the writer's buffer, so the writer is flushed
                    // when the file is too short for the requested range.
                    if (reader.Length < position + count) {
                        Flush();
                    }
                    reader.Seek(position, SeekOrigin.Begin);
                    return reader.Read(buffer, offset, count);
                }
                public Stream Writer {
                    get {
                        if (disposed) {
                            throw new ObjectDisposedException(GetType().ToString());
                        }
                        if (writer == null) {
                            path = Path.GetTempFileName();
                            writer = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                        }
                        return writer;
                    }
                }
            }
        }
        /// <summary>
        /// Producer thread: reserves room under the buffer lock, reads from the source with the
        /// lock released so consumers can proceed, then commits under the lock.
        /// </summary>
        class BackgroundReader
        {
            Stream source;
            int chunkSize;
            long totalRead = 0;
            System.Threading.Thread thread;
            SharedBuffer data;
            public BackgroundReader(Stream source, SharedBuffer data, int chunkSize) {
                this.source = source;
                this.data = data;
                this.chunkSize = chunkSize;
                thread = new System.Threading.Thread(Run);
            }
            public void Start() {
                thread.Start();
            }
            void Run() {
                int read = 0;
                // Captured once; Spill moves data inside this same array, so the reference never
                // goes stale.
                byte[] buffer = data.Buffer;
                int offset = 0;
                bool done = false;
                while (!done) {
                    SharedBuffer sync = data;
                    System.Threading.Monitor.Enter(sync);
                    try {
                        if (data.IsComplete) {
                            break;
                        }
                        offset = data.Reserve(chunkSize);
                    } finally {
                        System.Threading.Monitor.Exit(sync);
                    }
                    try {
                        // Reads straight into the shared array at the reserved offset, past the
                        // committed bytes, where consumers do not look until Commit.
                        read = source.Read(buffer, offset, chunkSize);
                    } catch (System.Net.WebException ex) {
                        // A closed connection, or any other failure of the source, is treated as
                        // end of data so waiting readers are released.
                        if (ex.Status == System.Net.WebExceptionStatus.ConnectionClosed) {
                            read = 0;
                        } else {
                            read = 0;
                        }
                    } catch (IOException) {
                        read = 0;
                    } catch (ObjectDisposedException) {
                        read = 0;
                    }
                    sync = data;
                    System.Threading.Monitor.Enter(sync);
                    try {
                        data.Commit(read);
                        // A zero read, from a real end of source or a caught failure, ends the
                        // loop and marks the buffer complete, signalling the events that blocked
                        // readers wait on.
                        if (read == 0) {
                            done = true;
                            data.IsComplete = true;
                            continue;
                        }
                        totalRead += read;
                    } finally {
                        System.Threading.Monitor.Exit(sync);
                    }
                }
            }
        }
    }
}
