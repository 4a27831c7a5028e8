using System;
using System.IO;
using System.Text;

namespace ImageGear.Web.Utility
{
    /// <summary>
    /// Conversion helpers between streams, strings and byte arrays
    /// </summary>
    internal static class Extension
    {
        #region Utility Extension()
        #region Convenience/Conversion Methods
        /// <summary>
        /// Convert a stream to a byte array
        /// </summary>
        /// <param name="stream">Stream to convert to a byte array</param>
        /// <returns>A new byte array with bytes copied from the contents of stream</returns>
        public static byte[] StreamToBytes(Stream stream)
        {
            // A single Read may return fewer bytes than requested, so the tail of the array can
            // stay zero on streams that deliver data in parts; Length requires a seekable stream.
            byte[] returnBytes = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(returnBytes, 0, returnBytes.Length);
            return returnBytes;
        }

        /// <summary>
        /// Convert a stream to a string representation
        /// </summary>
        /// <param name="stream">Stream to convert to a string</param>
        /// <returns>A new string with bytes copied from the contents of stream</returns>
        public static string StreamToString(Stream stream)
        {
            return Encoding.UTF8.GetString(StreamToBytes(stream));
        }

        /// <summary>
        /// Convert an array of bytes into a new stream
        /// </summary>
        /// <param name="byteCopy">Bytes to stream copy</param>
        /// <returns>A new stream from the copy of the byte array</returns>
        public static MemoryStream BytesToStream(byte[] byteCopy)
        {
            // The stream is rewound, so it can be read at once from offset 0.
            MemoryStream returnStream = new MemoryStream();
            returnStream.Write(byteCopy, 0, byteCopy.Length);
            returnStream.Seek(0, SeekOrigin.Begin);
            return returnStream;
        }

        /// <summary>
        /// Convert a string into a newly created memory stream
        /// </summary>
        /// <param name="strCopy">The string to copy into a new stream and return</param>
        /// <returns>A new stream from a string copy</returns>
        public static MemoryStream StringToStream(string strCopy)
        {
            return BytesToStream(Encoding.UTF8.GetBytes(strCopy));
        }

        /// <summary>
        /// Copy a byte array into a stream of a specified type
        /// </summary>
        /// <param name="byteCopy">Array of bytes to copy</param>
        /// <param name="returnStream">Stream to populate from bytes</param>
        /// <typeparam name="T">Must be subclass of stream</typeparam>
        /// <returns>The returnStream object with bytes copied from the input array of bytes</returns>
        public static T BytesToStream<T>(byte[] byteCopy, T returnStream) where T : Stream
        {
            returnStream.Seek(0, SeekOrigin.Begin);
            // Setting the length first drops any old bytes beyond the new data in a reused stream.
            returnStream.SetLength(byteCopy.Length);
            returnStream.Write(byteCopy, 0, byteCopy.Length);
            long seek = returnStream.Seek(0, SeekOrigin.Begin);
            return returnStream;
        }

        /// <summary>
        /// Convert a string to a stream of a specified type
        /// </summary>
        /// <param name="strCopy">String to copy</param>
        /// <param name="returnStream">Stream to populate from the string</param>
        /// <typeparam name="T">Must be subclass of stream</typeparam>
        /// <returns>The returnStream object with bytes copied from the string</returns>
        public static T StringToStream<T>(string strCopy, T returnStream) where T : Stream
        {
            return BytesToStream<T>(Encoding.UTF8.GetBytes(strCopy), returnStream);
        }

        /// <summary>
        /// Copy stream to a stream of a specified type
        /// </summary>
        /// <param name="streamCopy">Stream containing bytes to copy into returnStream</param>
        /// <param name="returnStream">Stream to populate with bytes from streamCopy</param>
        /// <typeparam name="T">Must be subclass of stream</typeparam>
        /// <returns>The returnStream object with bytes copied from streamCopy</returns>
        /// <remarks>
        /// The buffer size is 256K.
        /// </remarks>
        public static T StreamToStream<T>(Stream streamCopy, T returnStream) where T : Stream
        {
            const int BUFFER_SIZE = 256 * 1024;
            byte[] byteBuffer = new byte[BUFFER_SIZE];
            // Both streams are rewound at the end, so the source can be read again and the result
            // is ready to read from 0.
            streamCopy.Seek(0, SeekOrigin.Begin);
            returnStream.Seek(0, SeekOrigin.Begin);
            returnStream.SetLength(0);
            int readCount;
            while ((readCount = streamCopy.Read(byteBuffer, 0, byteBuffer.Length)) != 0)
            {
                returnStream.Write(byteBuffer, 0, readCount);
            }
            long seek = streamCopy.Seek(0, SeekOrigin.Begin);
            returnStream.Flush();
            long seek2 = returnStream.Seek(0, SeekOrigin.Begin);
            return returnStream;
        }

        public static void Trace(string format, params object[] args)
        {
        }

      #endregion
        #endregion
    }
}
