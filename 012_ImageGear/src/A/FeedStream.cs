using global::A;
using System;
using System.IO;
using System.Linq;

namespace A
{
    /// <summary>
    /// Growable stream that keeps its bytes in fixed-size feeds held in a jagged array. A position
    /// maps to a feed index and an offset inside that feed, so growing never copies byte data, only
    /// the table of feed references.
    /// </summary>
    internal class FeedStream : System.IO.Stream
    {
        /// <summary>
        ///  Size of a feed in bytes.
        /// </summary>
        readonly uint feedSize = 256  * 1024;

        /// <summary>
        /// Current feed index and offset inside it. Together they make up Position.
        /// </summary>
        uint _currentFeedIndex;
        uint _currentFeedPosition;

        /// <summary>
        /// Number of feeds in use, and how many bytes of the last one count toward Length.
        /// </summary>
        uint _totalFeeds;
        uint _lastFeedLength;

        /// <summary>
        /// Table of feed references. Slots past _totalFeeds can be null. Write fills them lazily
        /// and doubles the table when it runs out.
        /// </summary>
        byte[][] _feeds = new byte[100][];

        /// <summary>
        /// Initializes a new instance of <see cref="FeedStream"/> class.
        /// </summary>
        public FeedStream()
        {
        }
        /// <summary>
        /// Initializes a new instance of <see cref="FeedStream"/> class.
        /// </summary>
        public FeedStream(byte[][] array)
        {
            // The caller's array is used as it is, with no copy, so later writes land in the
            // caller's feeds. An empty array throws at the last-length line because it indexes
            // element -1.
            _feeds = array;
            _currentFeedIndex = 0;
            _currentFeedPosition = 0;

            _totalFeeds = (uint)array.Length;
            // Only the last feed may be shorter than feedSize. Its real array length becomes its
            // logical length.
            _lastFeedLength = (uint)array[array.Length-1].Length;
        }

        /// <summary>
        /// Returns a new outer array. The feed arrays before the last are shared, not cloned.
        /// </summary>
        public byte[][] Array 
        {
            get
            {
                if (_totalFeeds == 0)
                {
                    return new byte[0][];
                }

                byte[][] retVal = new byte[_totalFeeds][];
                // Copies the references of all feeds but the last. The last feed is handled below,
                // so it can be trimmed.
                System.Array.Copy(_feeds, retVal, _totalFeeds - 1);
                byte[] src;

                // A full last feed is shared as it is. A partial one is copied into an array
                // exactly _lastFeedLength long. For example, 300000 bytes gives feeds of 262144
                // and 37856 bytes.
                if (_lastFeedLength == feedSize)
                {
                    src = _feeds[_totalFeeds - 1];
                }
                else
                {
                    src = new byte[_lastFeedLength];
                    System.Array.Copy(_feeds[_totalFeeds - 1], src, _lastFeedLength);
                }

                retVal[_totalFeeds - 1] = src;
               

                return retVal;
            }
        }

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <returns>true if the stream supports reading; otherwise, false.</returns>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <returns>true if the stream supports seeking; otherwise, false.</returns>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <returns>true if the stream supports writing; otherwise, false.</returns>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device.
        /// </summary>
        /// <remarks>
        /// Not implemented.
        /// </remarks>
        public override void Flush()
        {
        }

        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the stream.
        /// </summary>
        /// <returns>A long value representing the length of the stream in bytes.</returns>
        public override long Length
        {
            get
            {
                long length = 0;

                // get length of all feeds
                if (_totalFeeds > 0)
                {
                    // Every feed but the last counts by its array length. The last counts by
                    // _lastFeedLength, because its array may be allocated larger than the data
                    // written to it.
                    for (int i = 0; i < (_totalFeeds - 1); i++)
                    {
                        length += _feeds[i].Length;
                    }

                    // add length of last feed
                    length += _lastFeedLength;
                }
                return length;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <returns>The current position within the stream.</returns>
        public override long Position
        {
            get
            {
                // Worked example: feed 2 at offset 100 gives 2 * 262144 + 100 = 524388.
                return feedSize * _currentFeedIndex + _currentFeedPosition;
            }
            set
            {
                // The inverse of the getter: 524388 / 262144 = 2 and 524388 % 262144 = 100. The
                // value is not checked against Length, so a later Read past the end returns 0.
                _currentFeedIndex = (uint)(value / (long)feedSize);
                _currentFeedPosition = (uint)(value % (long)feedSize);
            }
        }

        /// <summary>
        /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytersRemainingToRead = (int)count;
            int totalBytesRead = 0;

            // Stops either when the request is met or when the feeds run out. A short or zero
            // return marks the end of the data.
            while ((bytersRemainingToRead > 0) &&  (_currentFeedIndex < _totalFeeds))
            {
                // The amount is bounded by the data left in the current feed, so a single
                // request can span several feeds.
                uint feedLength = (_currentFeedIndex == _totalFeeds - 1) ? _lastFeedLength : (uint)_feeds[_currentFeedIndex].Length;
                if (_currentFeedPosition >= feedLength)
                {
                    break;
                }
                uint bytesToRead = (uint)Math.Min(bytersRemainingToRead , ( feedLength - _currentFeedPosition ) );
                System.Array.Copy(_feeds[_currentFeedIndex], _currentFeedPosition, buffer, offset, bytesToRead);
                
                offset = offset + (int)bytesToRead;
                _currentFeedPosition = _currentFeedPosition + bytesToRead;
                bytersRemainingToRead = bytersRemainingToRead - (int)bytesToRead;
                totalBytesRead = totalBytesRead + (int)bytesToRead;

                // Moves on to the start of the next feed once the current one is used up.
                if (_currentFeedPosition >= _feeds[_currentFeedIndex].Length)
                {
                    _currentFeedPosition = 0;
                    _currentFeedIndex = _currentFeedIndex + 1;
                }
            }
            return totalBytesRead;
        }


        /// <summary>
        /// When overridden in a derived class, sets the position within the current stream.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            long lOffset = this.Position;

            switch (origin)
            {
                case SeekOrigin.Begin:
                    lOffset = offset;
                    break;
                case SeekOrigin.Current:
                    lOffset += offset;
                    break;
                // Any unknown origin is treated like SeekOrigin.End.
                default:
                case SeekOrigin.End:
                    lOffset = this.Length + offset;
                    break;
            }

            this.Position = lOffset;
            return lOffset;
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current stream.
        /// </summary>
        public override void SetLength(long value)
        {
            long curLength = this.Length;

            long curPosition = this.Position;

            // Number of feeds needed, rounded up. For example, 300000 bytes is 1 whole feed plus a
            // remainder, so 2.
            uint newSize = (uint)(value / (long)feedSize);

            if (((uint)value % (long)feedSize) > 0)
            {
                newSize++;
            }

            // The feed table is enlarged by doubling, or further if the new size needs it.
            if (newSize > _feeds.Length)
            {
                byte[][] newFeeds = new byte[Math.Max(_feeds.Length * 2, (int)newSize)][];
                System.Array.Copy(_feeds, newFeeds, _totalFeeds);
                _feeds = newFeeds;
            }

            uint newLastLength = (newSize > 0) ? (uint)(value - (long)(newSize - 1) * feedSize) : 0;

            // Feeds past the new end are dropped and the rest of the new last feed is cleared, so a
            // later extension reads zeros.
            if (value < curLength)
            {
                for (uint i = newSize; i < _totalFeeds; i++)
                {
                    _feeds[i] = null;
                }
                if (newSize > 0)
                {
                    System.Array.Clear(_feeds[newSize - 1], (int)newLastLength, _feeds[newSize - 1].Length - (int)newLastLength);
                }
            }

            // Every feed up to the new end gets a full-size array. A shorter one keeps its bytes.
            for (uint i = 0; i < newSize; i++)
            {
                if ((_feeds[i] == null) || (_feeds[i].Length < feedSize))
                {
                    byte[] grown = new byte[feedSize];
                    if (_feeds[i] != null)
                    {
                        System.Array.Copy(_feeds[i], grown, _feeds[i].Length);
                    }
                    _feeds[i] = grown;
                }
            }

            _totalFeeds = newSize;
            _lastFeedLength = newLastLength;
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {

            while (count > 0)
            {

                // The table is full at the write index, so it is doubled and the existing
                // references are kept.
                if (_currentFeedIndex >= _feeds.Length)
                {
                    byte[][] newFeeds = new byte[_feeds.Length * 2][];
                    System.Array.Copy(_feeds, newFeeds, _feeds.Length);
                    _feeds = newFeeds;

                }

                // allocate new feed
                if (_feeds[_currentFeedIndex] == null)
                {
                    _feeds[_currentFeedIndex] = new byte[feedSize];
                }
                else if (_feeds[_currentFeedIndex].Length < feedSize)
                {
                    byte[] grown = new byte[feedSize];
                    System.Array.Copy(_feeds[_currentFeedIndex], grown, _feeds[_currentFeedIndex].Length);
                    _feeds[_currentFeedIndex] = grown;
                }

                // Writes no more than the room left in the current feed. The loop carries any rest
                // into the following feeds.
                long countToWrite = Math.Min(count, (feedSize - _currentFeedPosition));

                // copy bytes to current feed
                System.Array.Copy(buffer, offset,
                                                              _feeds[_currentFeedIndex], _currentFeedPosition,
                                        countToWrite);

                // decrease count by amount copied
                count -= (int)countToWrite;
                offset += (int)countToWrite;

                // update last feed length
                _currentFeedPosition += (uint)countToWrite;

                // The first bytes written into the feed after the used ones make it count as used.
                if ((_currentFeedPosition > 0) && (_currentFeedIndex == _totalFeeds))
                {
                    _totalFeeds = _currentFeedIndex + 1;
                    _lastFeedLength = 0;
                }

                if ((_currentFeedIndex + 1 == _totalFeeds) && (_currentFeedPosition > _lastFeedLength))
                {
                    _lastFeedLength = _currentFeedPosition;
                }

                // is feed full?
                if (_currentFeedPosition >= feedSize)
                {
                    _currentFeedPosition = 0;
                    _currentFeedIndex += 1;


                }
            }
        }

        #endregion
    }
}
