using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>ImGearPDFStream is a class for dealing with a PDF content stream.</summary>
    public class ImGearPDFStream : ImGearPDFObject
    {
        #region External methods declaration

        [DllImport("igpdfnu")]
        private static extern System.IntPtr CASStream_Create();
        [DllImport("igpdfnu")]
        private static extern void CASStream_OpenFileForRead(System.IntPtr param0,
            System.IntPtr param1,
            ushort param2);
        [DllImport("igpdfnu")]
        private static extern void CASStream_OpenMemForRead(System.IntPtr param0,
            [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1,
            int param2);
        [DllImport("igpdfnu")]
        private static extern void CASStream_RegisterWriteProc(System.IntPtr param0,
            [MarshalAs(UnmanagedType.FunctionPtr)]WriteProc param1,
            [MarshalAs(UnmanagedType.FunctionPtr)]CleanUpProc param2,
            System.IntPtr param3);
        [DllImport("igpdfnu")]
        private static extern void CASStream_RegisterReadProc(System.IntPtr param0,
            [MarshalAs(UnmanagedType.FunctionPtr)]ReadProc param1,
            System.IntPtr param2);
        [DllImport("igpdfnu")]
        private static extern void CASStream_Close(System.IntPtr param0);
        [DllImport("igpdfnu")]
        private static extern void CASStream_Delete(System.IntPtr param0);
        [DllImport("igpdfnu")]
        private static extern int CASStream_Read(System.IntPtr param0, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1, int param2, int param3);
        [DllImport("igpdfnu")]
        private static extern int CASStream_Write(System.IntPtr param0, [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1, int param2, int param3);
        [DllImport("igpdfnu")]
        private static extern int CASStream_Flush(System.IntPtr param0);

        #endregion

        #region Delegates

        /// <summary>
        ///  Represents reading method for reading from a stream. It must be used when PDF stream can't be created from file or byte[].
        /// The method must fill in the input buffer and return the number of bytes read.
        /// </summary>
        /// <param name="buffer">The byte array which the stream will be read into.</param>
        /// <param name="userData">The user data object that was initially passed to the PDF Stream constructor.</param>
        /// <returns>Number of read bytes</returns>
        public delegate int ImGearPDFStreamReader(byte[] buffer, object userData);

        /// <summary>
        /// Represents writing method for writing to a stream. It must be used when PDF stream can't be created from file or byte[]
        /// The method must put the input buffer with data into stream and return the number of bytes written. 
        /// </summary>
        /// <param name="buffer">The byte array which the stream will be written from.</param>
        /// <param name="userData">The user data object that was initially passed to the PDF Stream constructor.</param>
        /// <returns>Number of written bytes</returns>
        public delegate int ImGearPDFStreamWriter(byte[] buffer, object userData);

        /// <summary>
        /// Represents clean-up method to be performed after stream access is finished. It must be used when PDF stream can't 
        /// be created from file or byte[]. 
        /// </summary>
        /// <param name="userData">The user data object that was initially passed to the PDF Stream constructor.</param>
        public delegate void ImGearPDFStreamCleanUp(object userData);

        #endregion
        //ReadProc callback
        private ReadProc m_readProc;
        //read callback method
        private ImGearPDFStreamReader m_reader;

        /// <summary>
        /// Native read procedure
        /// </summary>
        internal delegate int ReadProc(System.IntPtr userData, int size, System.IntPtr numBytes);
        /// <summary>
        /// Native cleanup callback. It receives the user-data pointer registered with the write
        /// procedure, which is always zero here.
        /// </summary>
        internal delegate void CleanUpProc(System.IntPtr userData);

        //WriteProc callbacks
        private WriteProc m_writeProc;
        /// <summary>
        /// The delegates are held in fields so they stay alive while native code may still call
        /// them. If they were collected, the function pointers would dangle.
        /// </summary>
        private CleanUpProc m_cleanUpProc;
        internal delegate int WriteProc(System.IntPtr userData, int size, System.IntPtr numBytes);


        //write callback method
        private ImGearPDFStreamWriter m_writer;
        //clean-up callback method
        private ImGearPDFStreamCleanUp m_cleanUp;

        //user data for callback
        private object m_userData;

        #region Constructors

        // used for internal purposes
        internal ImGearPDFStream(System.IntPtr param0)
        {
            NativeHandle = param0;
        }

        // used for internal purposes
        internal ImGearPDFStream(App.Pdf.CasFile param0, ushort param1)
        {
            try
            {
                NativeHandle = CASStream_Create();
                base.CheckNativeError(false);
                // The file is opened for reading. The meaning of param1 is left to the native
                // engine.
                CASStream_OpenFileForRead(NativeHandle, param0.NativeHandle, param1);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }


        /// <summary>
        /// Constructs an instance of an ImGearPDFStream as a stream from a byte[] buffer.
        /// </summary>
        /// <param name="byteArray">Byte array to create the stream from.</param>
        public ImGearPDFStream(System.Byte[] byteArray)
        {
            try
            {
                NativeHandle = CASStream_Create();
                base.CheckNativeError(false);
                // The managed array is pinned only for the length of this call.
                CASStream_OpenMemForRead(NativeHandle, byteArray, byteArray.Length);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }


        #region Read&Write callbacks

        private void OnCleanUp(System.IntPtr param0)
        {
            if (m_cleanUp != null)
            {
                // The managed cleanup callback is optional; without one nothing runs.
                m_cleanUp(m_userData);
            }
        }

        private int OnWrite(IntPtr param0,
            int param1,
            IntPtr param2)
        {
            // The native data is copied into a new managed array of exactly param1 bytes, and the
            // writer's return value goes back as the count written.
            byte[] temp = new byte[param1];
            System.Runtime.InteropServices.Marshal.Copy(param0, temp, 0, param1);
            return m_writer(temp, m_userData);
        }
        #endregion

        /// <summary>
        /// Constructs a writable instance of an ImGearPDFStream.
        /// </summary>
        /// <param name="writerCallback">Callback method used to write bytes to the stream.</param>
        /// <param name="cleanupCallback">Callback method used to clean-up</param>
        /// <param name="userData">The user data object that will be given to each call to the writerCallback and cleanupCallback.</param>
        public ImGearPDFStream(ImGearPDFStreamWriter writerCallback,
            ImGearPDFStreamCleanUp cleanupCallback,
            object userData)
        {
            try
            {
                // The wrappers are made before registration so the fields hold them before native
                // code gets the pointers.
                m_writeProc = new WriteProc(OnWrite);
                m_cleanUpProc = new CleanUpProc(OnCleanUp);

                m_writer = writerCallback;
                m_cleanUp = cleanupCallback;
                m_userData = userData;

                NativeHandle = CASStream_Create();
                base.CheckNativeError(false);
                // A zero user-data pointer is passed because the managed user data lives in
                // m_userData.
                CASStream_RegisterWriteProc(NativeHandle, m_writeProc, m_cleanUpProc, System.IntPtr.Zero);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }


        private int OnRead(IntPtr param0,
            int param1,
            IntPtr param2)
        {
            // The whole buffer of param1 bytes is copied back even when the reader fills fewer.
            // Native code should use only the returned count.
            byte[] temp = new byte[param1];
            int bytesRead = m_reader(temp, m_userData);
            System.Runtime.InteropServices.Marshal.Copy(temp, 0, param0, param1);
            return bytesRead;
        }

        /// <summary>
        /// Constructs a read-only instance of an ImGearPDFStream.
        /// </summary>
        /// <param name="readerCallback">Callback method used to read bytes from the stream.</param>
        /// <param name="userData">The user data object that will be given to each call to readerCallback.</param>
        public ImGearPDFStream(ImGearPDFStreamReader readerCallback, object userData)
        {
            try
            {
                m_readProc = new ReadProc(OnRead);
                m_reader = readerCallback;
                m_userData = userData;
                NativeHandle = CASStream_Create();
                base.CheckNativeError(false);
                CASStream_RegisterReadProc(NativeHandle, m_readProc, System.IntPtr.Zero);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }
        #endregion

        /// <summary>
        /// The stream is closed before it is deleted.
        /// </summary>
        internal override void ReleaseNative()
        {
            CASStream_Close(NativeHandle);
            CASStream_Delete(NativeHandle);
        }

        /// <summary>
        /// Reads itemCount items of itemSize bytes from the stream.
        /// </summary>
        /// <param name="itemCount">Number of items to read.</param>
        /// <param name="itemSize">Length in bytes of each item to be read.</param>
        /// <returns>Array of bytes read from the stream.</returns>
        public byte[] Read(int itemCount, int itemSize)
        {
            // The buffer is itemCount * itemSize bytes. A large product can overflow int. The
            // buffer is trimmed to the items actually read.
            byte[] buffer = new byte[itemCount * itemSize];
            try
            {
                int itemsRead = CASStream_Read(NativeHandle, buffer, itemCount, itemSize);
                base.CheckNativeError(false);
                if (itemsRead >= 0 && itemsRead * itemSize < buffer.Length)
                {
                    Array.Resize(ref buffer, itemsRead * itemSize);
                }
            }
            catch (Exception e)
            {
                base.ThrowNativeError(e);
            }
            return buffer;
        }

        /// <summary>
        /// Writes itemCount items of itemSize bytes to the stream.
        /// </summary>
        /// <param name="buffer">Pointer to buffer containing data.</param>
        /// <param name="itemCount">Number of items to write.</param>
        /// <param name="itemSize">Length in bytes of each item to be written.</param>
        public void Write(byte[] buffer, int itemCount, int itemSize)
        {
            try
            {
                CASStream_Write(NativeHandle, buffer, itemCount, itemSize);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                base.ThrowNativeError(e);
            }
        }

        /// <summary>
        /// Clears buffers for the stream and causes any buffered data to be written to the stream.
        /// </summary>
        /// <returns>Number of bytes flushed.</returns>
        public int Flush()
        {
            int flushed = 0;
            try
            {
                flushed = CASStream_Flush(NativeHandle);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                base.ThrowNativeError(e);
            }
            return flushed;
        }
    }
}
