/*
 * Declares the P/Invoke entry points into the native DWF library and the parameter object the DWF
 * format passes around. The native side works through opaque handles: CreateReader returns a
 * reader handle that the page calls take and DestroyReader releases, and CreateWriter returns a
 * writer handle used by WriteContent and FlushInternalBuffer until DestroyWriter. The error calls
 * GetErrorCount, GetError and ClearErrors take no handle, so their error list is not tied to any
 * reader or writer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

using A;

namespace ImageGear.Formats.DWF {
    internal class DWFEngine {
	    internal const string DWFLibName = "igdwfnu.dll";
        /// <summary>
        /// Built once from two KSD.B values; ImGearDWF.CreateFormatInternal passes the caller's
        /// library path to its E member.
        /// </summary>
        internal static TBB m_userPath = 
            new TBB(
                KSD.B(32157),
                KSD.B(32133));

        /// <summary>
        /// Returns nonzero when the given bytes are recognised; DoDetect passes exactly 12 bytes.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFDetect")]
        internal static extern int Detect(
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] bitstream,
            Int32 nLen);

        /// <summary>
        /// The third argument receives DWFParams.nPageNum, which holds the value of the format's
        /// first control parameter.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFCreateReader")]
        internal static extern IntPtr CreateReader(
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] bitstream,
            Int32 nLen, Int32 pdfEngine);

        [DllImport(DWFLibName, EntryPoint = "DWFDestroyReader")]
        internal static extern void DestroyReader(IntPtr m_Native);

        [DllImport(DWFLibName, EntryPoint = "DWFGetPageCount")]
        internal static extern Int32 GetPageCount(IntPtr m_Native);

        /// <summary>
        /// Both ref values are written by the call; DoLoadPage treats type 0 as raster and anything
        /// else as vector, and uses the size as the byte count for ReadRasterPage.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFGetPageType")]
        internal static extern void GetPageType(IntPtr m_Native, Int32 nPageIndex, 
            ref Int32 nPageDataType, ref Int32 nPageDataSize);

        [DllImport(DWFLibName, EntryPoint = "DWFReadRasterPage")]
        internal static extern void ReadRasterPage(
            IntPtr m_Native, Int32 nPageIndex, 
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] buffer, Int32 nLen);

        /// <summary>
        /// pSrc receives a pointer that DoLoadPage stores in the vector page rather than releasing;
        /// nWidth and nHeight give that page's size.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFReadVectorPage")]
        internal static extern void ReadVectorPage(IntPtr m_Native, Int32 nPageIndex, 
            ref IntPtr pSrc, ref Int32 nWidth, ref Int32 nHeight);

        /// <summary>
        /// m_Native is a vector script pointer here, or zero for a raster page whose BMP bytes come
        /// in buffer with nLen.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFCreateWriter")]
        internal static extern IntPtr CreateWriter(
            IntPtr m_Native, Int32 nWidth, Int32 nHeight, 
            Int32 nFormat, 
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] buffer, Int32 nLen);
        [DllImport(DWFLibName, EntryPoint = "DWFDestroyWriter")]
        internal static extern IntPtr DestroyWriter(IntPtr m_Native);

        /// <summary>
        /// Returns the byte length of the output, which DoSavePage then copies out through
        /// FlushInternalBuffer.
        /// </summary>
        [DllImport(DWFLibName, EntryPoint = "DWFWriteContent")]
        internal static extern Int32 WriteContent(IntPtr m_Native);

        [DllImport(DWFLibName, EntryPoint = "DWFFlushInternalBuffer")]
        internal static extern void FlushInternalBuffer(IntPtr m_Native, 
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] buffer, Int32 nOffset, Int32 size);

        [DllImport(DWFLibName, EntryPoint = "DWFGetErrorCount")]
        internal static extern Int32 GetErrorCount();

        [DllImport(DWFLibName, EntryPoint = "DWFGetError")]
        internal static extern Int32 GetError(Int32 nMessageAt, ref Int32 nMessageLen, 
            [MarshalAs(UnmanagedType.LPArray)]
            byte[] recievedErrorMessage, Int32 nMaxMessageLen);

        [DllImport(DWFLibName, EntryPoint = "DWFClearErrors")]
        internal static extern void ClearErrors();
    }/* DWFEngine */

    /// <summary>
    /// Filled by DWFFormat.PP from the control parameters: nPageNum goes to CreateReader, and
    /// image_format picks the writer's format code in DoSavePage.
    /// </summary>
    internal class DWFParams : BY {
        #region Members
        public Int32       nPageNum;
        public ImGearFormats image_format;
        #endregion

        // constructor:
        public DWFParams() {
        }/* DWFParams */
    };
}/* namespace ImageGear.Formats.DWF */
