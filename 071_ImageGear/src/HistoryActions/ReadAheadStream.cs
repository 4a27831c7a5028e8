/*
 * Turns a forward-only source stream into a seekable, read-only stream by copying it on a
 * background thread while callers read. BackgroundReader pulls fixed-size chunks from the source
 * into a ReadAheadBuffer and signals after each commit. The buffer keeps the newest bytes in a
 * MemoryChunk array and spills the oldest to a TempFileBuffer when the array would overflow.
 * ReadAheadStream keeps one absolute read position, blocks in WaitForBytes until the requested
 * bytes exist or the source has ended, and locks on the buffer object, just as the reader thread
 * does, whenever it touches the chunk array.
 */
using System;

using System.IO;
using System.Threading;
using ImageGear.Core;
using Palettes;
using App.ByteConversion;

namespace HistoryActions
{
    /// <summary>
    /// Read-only stream over a copy that a background thread keeps filling; Write and setting
    /// Length raise an INVALID_TYPE error.
    /// </summary>
    internal class ReadAheadStream : BinaryStream
    {
        #region Protected fields

        private Stream baseStream;
        /// <summary>
        /// Absolute offset of the next byte to return, counted from the start of the source stream
        /// and not from any array index.
        /// </summary>
        private Int64 position;

        /// <summary>
        /// Shared with the background reader; the same object also serves as the lock both threads
        /// take around chunk access.
        /// </summary>
        ReadAheadBuffer buffer;
        BackgroundReader reader;
        /// <summary>
        /// One-byte scratch array that ReadByte passes to ReadFully on its slow path.
        /// </summary>
        byte[] singleByte;
        bool disposed;
        bool ownsStream;
        /// <summary>
        /// Each background read asks the source for up to 8192 bytes; the in-memory window holds
        /// 1048576 bytes before older data goes to the temp file.
        /// </summary>
        int readChunkSize = 8 * 1024, bufferSize = 1024 * 1024;

        #endregion

        #region ctor, dtor

        /// <summary>
        /// The reader thread starts here, so the source is being consumed before the constructor
        /// returns; isOwner decides whether disposal closes the source.
        /// </summary>
        public ReadAheadStream(Stream stream, DrawMode res, bool isOwner)
            : base(res)
        {
            buffer = new ReadAheadBuffer(bufferSize);
            baseStream = stream;

            reader = new BackgroundReader(baseStream, buffer, readChunkSize);
            reader.Start();

            singleByte = new byte[1];
            ownsStream = isOwner;
        }

        ~ReadAheadStream()
        {
        }

        #endregion // ctor, dtor

        #region Public methods

        /// <summary>
        /// Rewinds the read position to 0 first, then empties the underlying stream.
        /// </summary>
        internal override void Truncate()
        {
            Seek(0, Compression.Begin);
            baseStream.SetLength(0);
        }

        #region Stream

        /// <summary>
        /// Flush does nothing in this class, so this call only returns the wrapped stream after the
        /// disposed check.
        /// </summary>
        public override Stream BaseStream()
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            Flush();
            return baseStream;
        }

        public override Int64 Position()
        {
            return position;
        }

        /// <summary>
        /// Setting the position is a seek from the start, so it can block and is clamped to the
        /// stream's end just as Seek is.
        /// </summary>
        public override void Position(Int64 value)
        {
            Seek(value, Compression.Begin);
        }

        public override void Flush()
        {
        }

        public override void Write(byte[] buffer, int offset, int size)
        {
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, Resources.ResourceStrings.rn());
        }

        /// <summary>
        /// Blocks until the background reader has reached the end of the source, so on a slow
        /// source this waits for the entire download.
        /// </summary>
        public override Int64 Length()
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            buffer.WaitForFinish();
            return buffer.GetTotalWritten();
        }

        public override void Length(Int64 value)
        {
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, Resources.ResourceStrings.rn());
        }

        /// <summary>
        /// Answers from the byte count already written when it can; otherwise waits, and returns
        /// false only if the source ended with fewer bytes than requested.
        /// </summary>
        public override Boolean HasAtLeast(Int64 requestedBytesCount)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            if (buffer.GetTotalWritten() >= requestedBytesCount)
                return true;

            if (WaitForBytes(requestedBytesCount) == requestedBytesCount)
                return true;

            return false;
        }

        #endregion

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// True when enough bytes are in, or when no more will ever come; WaitForBytes uses it as
        /// its loop condition.
        /// </summary>
        bool IsAvailable(Int64 bytesCount)
        {
            if (bytesCount <= buffer.GetTotalWritten())
                return true;

            if (buffer.IsEndOfData())
                return true;

            return false;
        }

        /// <summary>
        /// Called after the wait loop, where IsAvailable already holds, so one of the first two
        /// branches returns; at end of data the result can be smaller than requested.
        /// </summary>
        Int64 GetAvailable(Int64 requestedBytesCount)
        {
            // stream has requested amount of bytes
            if (requestedBytesCount <= buffer.GetTotalWritten())
                return requestedBytesCount;

            // if stream is complete, return what was read
            if (buffer.IsEndOfData())
                return buffer.GetTotalWritten();

            // Nothing in this stream
            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.rO());

            return 0;
        }

        /// <summary>
        /// Blocks until requestedBytesCount bytes exist or the source is done, and returns the
        /// smaller of the request and what exists; for example, a request for 150 on a 100-byte
        /// source returns 100.
        /// </summary>
        Int64 WaitForBytes(Int64 requestedBytesCount)
        {
            if (requestedBytesCount < 0)
            {
                // The parameter has an invalid value.
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }

            bool hasRequestedDataAlready = IsAvailable(requestedBytesCount);
            // Each pass sleeps on the buffer's events and then re-tests, because a wake-up only
            // means some data or the end arrived, not necessarily enough.
            for (; hasRequestedDataAlready == false; hasRequestedDataAlready = IsAvailable(requestedBytesCount))
            {
                // Give thread the time to do something.
                buffer.WaitForData();
            }

            return GetAvailable(requestedBytesCount);
        }

        #endregion // Private methods

        #region Stream interpretation

        /// <summary>Read one byte as an UInt8 value</summary>
        public override Byte ReadByte()
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            // wait till there is one byte available
            if (buffer.HasBufferedData() || position + 1 > buffer.GetTotalWritten())
                ReadFully(singleByte, 0, 1);

            else
            {   // reading from memory
                // Fast path: while nothing has spilled to the temp file, the chunk array starts at
                // stream offset 0, so the absolute position is also the array index.
                lock (buffer)
                {
                    // Re-tested under the lock because the reader may spill between the unlocked
                    // check and here; after a spill the array is shifted and position no longer
                    // indexes it.
                    if (buffer.HasBufferedData() == false)
                    {
                        byte[] dst = buffer.GetChunkBuffer();
                        return dst[position++];
                    }
                }
                // Reached only when a spill happened after the unlocked check; the general path
                // maps the position across file and memory.
                ReadFully(singleByte, 0, 1);
            }

            return singleByte[0];
        }

        public override void ReadFully(byte[] data, int start, int len)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            // Read returns fewer than len only when the source ended first, which ReadFully turns
            // into EndOfStreamException.
            Int64 bytesRead = Read(data, start, len);
            if (bytesRead < len)
            {
                throw new EndOfStreamException();
            }
        }

        public override int Read(byte[] data, int start, int len)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            if (len < 0)
            {
                // The parameter has an invalid value.
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }

            // Absolute offset one past the last requested byte; this is what has to be available
            // before the copy.
            Int64 endPos = position + len;

            lock (buffer)
            {
                // Same direct-index shortcut as ReadByte: valid only while no bytes have spilled
                // and all requested bytes are already written.
                if (buffer.HasBufferedData() == false && endPos <= buffer.GetTotalWritten())
                {
                    Array.Copy(buffer.GetChunkBuffer(), position, data, start, len);
                    position += len;

                    return len;
                }
            }

            // The wait may return less than endPos at end of data, so this can be shorter than
            // len; for example position 90, len 20 on a 100-byte source gives 10.
            int actuallyAdded = (int)(WaitForBytes(endPos) - position);
            lock (buffer)
            {
                // Locked so the reader thread cannot flush and shift the chunk array during the
                // copy.
                buffer.ReadAt(position, data, start, actuallyAdded);
            }

            position += actuallyAdded;

            return actuallyAdded;
        }

        #endregion // Stream interpretation

        public override Int64 Seek(Int64 offset, Compression origin)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().ToString());

            // End is relative to the full length, so seeking from the end waits for the whole
            // source to be read.
            Int64 requestedPosition =
                    origin == Compression.End ? Length() + offset :
                        origin == Compression.Current ? position + offset : offset;

            // A target past the end is clamped to the total byte count once the source finishes,
            // and a negative target raises PARAMETER_HAS_INVALID_VALUE.
            position = WaitForBytes(requestedPosition);

            return position;
        }

        /// <summary>
        /// After this runs, the disposed flag makes the public members throw
        /// ObjectDisposedException; the base release runs even if closing or buffer disposal
        /// throws.
        /// </summary>
        protected override void ReleaseResources(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // A source passed with isOwner false is left open for its caller.
                        if (ownsStream == true && baseStream != null)
                        {
                            baseStream.Close();
                        }
                        baseStream = null;
                        // Disposing the buffer disposes its temp file, which closes it and deletes
                        // it from disk.
                        if (buffer != null)
                        {
                            buffer.Dispose();
                        }
                    }
                    disposed = true;
                }
                finally
                {
                    base.ReleaseResources(disposing);
                }
            }
        }

        #region <AutoBuffer>

        /// <summary>
        /// Stores every byte read so far: the newest in one fixed array and the older ones in a
        /// temp file, plus events that wake waiting readers.
        /// </summary>
        private class ReadAheadBuffer : IDisposable
        {
            #region Private fields

            MemoryChunk chunk;
            TempFileBuffer tempFile;

            /// <summary>
            /// Auto-reset, so each commit wakes one wait; finishedEvent is manual-reset and stays
            /// set once the end is reached, so later waits return at once.
            /// </summary>
            AutoResetEvent dataEvent;
            ManualResetEvent finishedEvent;
            bool endOfData;
            /// <summary>
            /// Total bytes committed since the start; its value before a read's end offset decides
            /// whether that read can proceed.
            /// </summary>
            long totalWritten;
            bool disposed;

            #endregion

            #region Public methods

            public ReadAheadBuffer(int size)
            {
                chunk = new MemoryChunk(size);
                tempFile = new TempFileBuffer();

                dataEvent = new AutoResetEvent(false);
                finishedEvent = new ManualResetEvent(false);
            }

            ~ReadAheadBuffer()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The temp file is disposed only on an explicit Dispose; on the finalizer path it is
            /// left to its own finalizer.
            /// </summary>
            void Dispose(bool disposing)
            {
                if (disposed == false)
                {
                    if (disposing == true)
                    {
                        if (tempFile != null)
                        {
                            tempFile.Dispose();
                        }
                        tempFile = null;
                    }
                }

                disposed = true;
            }

            #region Internal members

            internal long GetTotalWritten()
            {
                return totalWritten;
            }

            /// <summary>
            /// Returns on the next commit or at the end of data, whichever comes first.
            /// </summary>
            internal void WaitForData()
            {
                WaitHandle.WaitAny(new WaitHandle[] { dataEvent, finishedEvent });
            }

            /// <summary>
            /// The flag check skips the wait when the end is already known; otherwise it waits for
            /// SetEndOfData.
            /// </summary>
            internal void WaitForFinish()
            {
                if (endOfData) return;

                finishedEvent.WaitOne();
            }

            internal bool IsEndOfData()
            {
                return endOfData;
            }

            /// <summary>
            /// Sets the finished event as well, which wakes every thread waiting in WaitForData or
            /// WaitForFinish.
            /// </summary>
            internal void SetEndOfData(bool value)
            {
                endOfData = value;

                finishedEvent.Set();
            }

            /// <summary>
            /// Copies len bytes starting at an absolute offset, taking the part below the chunk's
            /// start from the temp file and the rest from memory.
            /// </summary>
            internal void ReadAt(long position, byte[] data, int start, int len)
            {
                int fromFile = 0;

                // Example: with startOffset 8192, a read at 8000 for 400 bytes gets at most 192
                // bytes from the file, which holds offsets 0 to 8191.
                if (position < chunk.GetStartOffset())
                {
                    fromFile = tempFile.ReadAt(position, data, start, len);
                }

                int fromMemory = 0;
                if (fromFile < len)
                {
                    // Continues where the file part stopped: in that example it copies 208 bytes
                    // from absolute offset 8192 into the destination after the first 192.
                    fromMemory = chunk.CopyOut((int)position + fromFile, data, start + fromFile, len - fromFile);
                }

                // A shortfall here means the bytes were counted as written but not found in either
                // store, which raises INTERNAL_FAILURE.
                if (fromFile + fromMemory < len)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
                }
            }

            internal byte[] GetChunkBuffer()
            {
                return chunk.GetData();
            }

            /// <summary>
            /// When the next read of sizeNeeded bytes would not fit, exactly sizeNeeded of the
            /// oldest bytes move to the temp file; the return value is the array index where the
            /// reader writes next.
            /// </summary>
            internal int ReserveSpace(int sizeNeeded)
            {
                if (chunk.WouldOverflow(sizeNeeded) == true)
                {
                    chunk.FlushTo(tempFile.GetWriteStream(), sizeNeeded);
                }

                return chunk.GetCount();
            }

            /// <summary>
            /// Makes bytes the reader has already written into the array count, updates the total,
            /// and wakes one waiter.
            /// </summary>
            internal void Commit(int readed)
            {
                chunk.Advance(readed);

                totalWritten = totalWritten + readed;

                dataEvent.Set();
            }

            /// <summary>
            /// True once any bytes have moved to the temp file, after which array indexes no longer
            /// equal stream offsets.
            /// </summary>
            internal bool HasBufferedData()
            {
                if (chunk.GetStartOffset() > 0) return true;
                return false;
            }

            #endregion // Internal members

            #endregion // Public methods

            #region <Buffer>

            /// <summary>
            /// Fixed array holding stream bytes from startOffset to startOffset plus count; the
            /// reader thread writes straight into this array.
            /// </summary>
            private class MemoryChunk
            {
                byte[] data;

                int count;

                /// <summary>
                /// Absolute stream offset of data[0]; it grows by the amount flushed each time the
                /// oldest bytes move to the temp file.
                /// </summary>
                long startOffset;

                public MemoryChunk(int size)
                {
                    data = new byte[size];
                }

                #region Public methods

                #region Public properties

                /// <summary>数据长度</summary>
                public int GetCount()
                {
                    return count;
                }

                /// <summary>
                /// Converts the absolute position to an array index; example: startOffset 8192,
                /// count 1040384, position 10000 gives index 1808 and up to 1038576 bytes.
                /// </summary>
                public int CopyOut(long position, byte[] dest, int offsetInDest, int countToCopy)
                {
                    long relativeOffset = position - startOffset;

                    int num = (int)Math.Min(count - relativeOffset, countToCopy);
                    // Zero or negative when the position is at or past the bytes held, so nothing
                    // is copied.
                    if (num <= 0)
                    {
                        return 0;
                    }

                    Array.Copy(data, (int)relativeOffset, dest, offsetInDest, num);

                    return num;
                }

                public byte[] GetData()
                {
                    return data;
                }

                public Int64 GetStartOffset()
                {
                    return startOffset;
                }

                #endregion // Public properties

                /// <summary>清除数据</summary>
                public void FlushTo(Stream output, int countToFlush)
                {
                    // Example: with count 1048576 and 8192 to flush, the first 8192 bytes go to
                    // the file, the rest shift to index 0, count becomes 1040384 and startOffset
                    // grows by 8192.
                    output.Write(data, 0, countToFlush);
                    Array.Copy(data, countToFlush, data, 0, count - countToFlush);
                    count -= countToFlush;
                    startOffset += countToFlush;
                }

                /// <summary>
                /// True when count plus sizeNeeded exceeds the array length; with a 1 MB array and
                /// 8 KB reads this first happens once the array is full.
                /// </summary>
                public bool WouldOverflow(int sizeNeeded)
                {
                    if ((count + sizeNeeded) > data.Length)
                        return true;

                    return false;
                }

                public void Advance(int added)
                {
                    count += added;
                }

                #endregion // Public methods
            }

            #endregion // <Buffer>

            #region <Extract>

            /// <summary>
            /// Disk store for bytes flushed out of the memory chunk, with separate handles for
            /// appending and for random reads; the file is created on the first spill.
            /// </summary>
            private class TempFileBuffer : IDisposable
            {
                String path;
                System.IO.Stream writeStream;
                System.IO.Stream readStream;

                bool disposed;

                public TempFileBuffer()
                {
                }

                ~TempFileBuffer()
                {
                    Release(false);
                }

                public void Dispose()
                {
                    Release(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Runs the same cleanup from Dispose and the finalizer: closes both handles and
                /// deletes the file if one was created.
                /// </summary>
                protected void Release(bool disposing)
                {
                    if (disposed == false)
                    {
                        if (writeStream != null)
                        {
                            writeStream.Close();
                        }
                        writeStream = null;

                        if (readStream != null)
                        {
                            readStream.Close();
                        }
                        readStream = null;

                        if (path != null)
                        {
                            File.Delete(path);
                        }

                        path = null;
                    }

                    disposed = true;
                }

                #region Public methods

                #region Public method

                public void Flush()
                {
                    if (disposed == true)
                    {
                        throw new ObjectDisposedException(GetType().ToString());
                    }

                    if (writeStream != null)
                    {
                        writeStream.Flush();
                    }
                }

                /// <summary>
                /// False when nothing has spilled yet, since then no write stream exists.
                /// </summary>
                public bool IsLongerThan(int dataOffset)
                {
                    if (disposed == true)
                    {
                        throw new ObjectDisposedException(GetType().ToString());
                    }

                    if (writeStream == null)
                    {
                        return false;
                    }

                    return writeStream.Length > dataOffset;
                }

                public int ReadAt(long dataOffset, byte[] dest, int offseInDest, int count)
                {
                    if (disposed == true)
                    {
                        throw new ObjectDisposedException(GetType().ToString());
                    }

                    // The read handle opens with ReadWrite sharing because the write handle is
                    // still open on the same file.
                    if (readStream == null)
                    {
                        readStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    }

                    // Flushes the write handle when the file looks shorter than the range asked
                    // for, so that buffered bytes reach the file before this read.
                    if (readStream.Length < (dataOffset + count))
                    {
                        Flush();
                    }

                    readStream.Seek(dataOffset, System.IO.SeekOrigin.Begin);

                    return readStream.Read(dest, offseInDest, count);
                }

                public System.IO.Stream GetWriteStream()
                {
                    if (disposed == true)
                    {
                        throw new ObjectDisposedException(GetType().ToString());
                    }

                    // First call creates the temp file; the write handle permits shared reading so
                    // that ReadAt can open its own handle later.
                    if (writeStream == null)
                    {
                        path = System.IO.Path.GetTempFileName();
                        writeStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
                    }

                    return writeStream;
                }

                #endregion // Public method

                #endregion // Public methods
            }

            #endregion // <Extract>
        }

        #endregion // </AutoBuffer>

        #region <AutoReadThread>

        /// <summary>
        /// Thread body that copies the source into the ReadAheadBuffer until a read returns 0 or
        /// throws.
        /// </summary>
        private class BackgroundReader
        {
            #region Private fields

            Stream input;
            Int32 chunkSize;
            Int64 totalRead;
            Thread thread;
            ReadAheadBuffer output;

            #endregion

            public BackgroundReader(Stream input, ReadAheadBuffer output, int maxBufferReadSize)
            {
                this.input = input;
                this.output = output;
                chunkSize = maxBufferReadSize;
                thread = new Thread(Run);
            }

            #region Public methods

            public void Start()
            {
                thread.Start();
            }

            /// <summary>
            /// Each pass reserves room under the lock, reads outside it so waiting readers are not
            /// blocked during I/O, then commits under the lock.
            /// </summary>
            void Run()
            {
                int byteReaded = 0;

                // The same array as the chunk's storage; FlushTo shifts data within it, so the
                // offsets from ReserveSpace stay valid.
                byte[] readBuffer = output.GetChunkBuffer();
                int offset = 0;
                bool readCompleted = false;

                while (readCompleted != true)
                {
                    try
                    {
                        // read
                        lock (output)
                        {
                            offset = output.ReserveSpace(chunkSize);
                        }

                        // A short read is normal; only the returned count is committed, and 0
                        // means the source has ended.
                        byteReaded = input.Read(readBuffer, offset, chunkSize);
                    }
                    catch (System.Net.WebException ex)
                    {
                        // A closed connection counts the same as a normal end of stream. Every
                        // other web error also ends the data.
                        if (ex.Status == System.Net.WebExceptionStatus.ConnectionClosed)
                        {
                            // Both branches of this web-error check, and the general catch below,
                            // treat any failure as end of data rather than letting the thread die
                            // with readers blocked.
                            byteReaded = 0;
                        }
                        else
                        {
                            byteReaded = 0;
                        }
                    }
                    catch (Exception)
                    {
                        byteReaded = 0;
                    }

                    lock (output)
                    {
                        // Committing 0 bytes still fires the data event; SetEndOfData then marks
                        // the end so that waiting readers stop looping and take what exists.
                        output.Commit(byteReaded);
                        if (byteReaded == 0)
                        {
                            readCompleted = true;
                            output.SetEndOfData(true);
                        }
                        else
                        {
                            // keep track of count
                            this.totalRead += byteReaded;
                        }
                    }
                }
            }

            #endregion // Public methods
        }

        #endregion // <AutoReadThread>
    }
}
