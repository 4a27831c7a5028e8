using System;
using System.Runtime.InteropServices;

namespace A
{
    /// <summary>
    /// Contains all direct calls to the U3D native functions. There are no checks on valid input
    /// done by these methods, only checks of return values.
    /// </summary>
    internal class U3DNativeMethods
    {
        #region Constants & Delegates
        /// <summary>
        /// path to U3D library for .NET
        /// </summary>
        internal const string U3DNET_DLL_PATH = "igu3dnu.dll";
        #endregion

        #region Native Interfaces
        /// <summary>
        /// Delegations for U3D library callbacks.
        /// </summary>
        internal delegate void U3DCB_EXCHANGEBUFFERSIZE(uint nSize);

        /// <summary>
        /// Delegations for U3D library callbacks.
        /// </summary>
        internal delegate void U3DCB_EXCHANGEDATACALLBACK(byte nDataItem);

        /// <summary>
        /// Delegations for U3D library callbacks.
        /// </summary>
        internal delegate uint U3DCB_EXCHANGETEXDATACALLBACK([MarshalAs(UnmanagedType.LPArray)] ref byte[] lpOutBuffer);

        /// <summary>
        /// Delegations for U3D library callbacks.
        /// </summary>
        internal delegate uint U3DCB_EXCHANGETEXENCODCALLBACK(uint width, uint height, uint format,
            [MarshalAs(UnmanagedType.LPArray)] ref byte[] lpOutBuffer);

        /// <summary>
        /// Initializes the U3D engine.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_init")]
        internal static extern void U3D_init();

        /// <summary>
        /// Deinitializes the U3D engine.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_deinit")]
        internal static extern void U3D_deinit();

        /// <summary>
        /// Registers the CB_EXCHANGEBUFFERSIZE callback.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_register_setbufsize_proc")]
        internal static extern void U3D_register_setbufsize_proc(
            [MarshalAs(UnmanagedType.FunctionPtr)] U3DCB_EXCHANGEBUFFERSIZE pCallback);

        /// <summary>
        /// Registers the CB_EXCHANGEDATACALLBACK callback.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_register_addtexdata_proc")]
        internal static extern void U3D_register_addtexdata_proc([MarshalAs(UnmanagedType.FunctionPtr)] U3DCB_EXCHANGEDATACALLBACK pCallback);

        /// <summary>
        /// Registers the CB_EXCHANGETEXDATACALLBACK callback.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_register_parsetex_proc")]
        internal static extern void U3D_register_parsetex_proc([MarshalAs(UnmanagedType.FunctionPtr)] U3DCB_EXCHANGETEXDATACALLBACK pCallback);

        /// <summary>
        /// Registers the CB_EXCHANGETEXENCODCALLBACK callback.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_register_encodetex_proc")]
        internal static extern void U3D_register_encodetex_proc([MarshalAs(UnmanagedType.FunctionPtr)] U3DCB_EXCHANGETEXENCODCALLBACK pCallback);

        /// <summary>
        /// Loads a 3D file into memory for further processing.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_read_memory_dotnet")]
        internal static extern int U3D_read_memory_dotnet([MarshalAs(UnmanagedType.LPArray)] byte[] buf, int size, int nWidth, int nPages, float scale, ref VectorDrawParameters pResult);
        /// <summary>
        /// Writes the 3D file to a given format
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_write_dotnet")]
        internal static extern int U3D_write_dotnet(IntPtr u3dHandle, int fmt, ref IntPtr ptrOutBuf, ref int nBufSize);
        
        /// <summary>
        /// Copies date from the U3D buffer to the C#-readable one
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3DBUF_copyto")]
        internal static extern void U3DBUF_copyto(IntPtr ptrBuf, byte[] pBufOut, int nBufSize);

        /// <summary>
        /// Destroys U3D buffer
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3DBUF_destroy")]
        internal static extern void U3DBUF_destroy(IntPtr ptrBuf);
        
        /// <summary>
        /// The handle is passed as IntPtr.Zero by the only shown caller, so detection works only on
        /// the supplied header bytes.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_detect")]
        internal static extern int U3D_detect(IntPtr pIGU3D, [MarshalAs(UnmanagedType.LPArray)] byte[] buf, uint nBufSize);

        /// <summary>
        /// The license string is marshalled as ANSI. It must be set after U3D_init.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_set_license_info")]
        internal static extern int U3D_set_license_info([MarshalAs(UnmanagedType.LPStr)]String szLicense);

        /// <summary>
        /// Get the number of errors that the U3D library has detected during the last operation.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_get_error_count")]
        internal static extern int U3D_get_error_count();

        /// <summary>
        /// Fetches an error.
        /// </summary>
        [DllImport(U3DNET_DLL_PATH, EntryPoint = "U3D_get_error")]
        internal static extern int U3D_get_error(int nIndex, ref int nErrCode, byte[] lpDesription, int nBufferSize);

        #endregion

        #region Constructor & Destructor
        ///<summary>
        /// Default constructor.
        ///</summary>
        public U3DNativeMethods()
        {
        }
        #endregion

        /// <summary>
        /// The native library locator is shared statically. Its path is set before the first U3D
        /// call in CreateU3DFormat.
        /// </summary>
        internal static TBB NativeLibrary = new TBB(KSD.B(36702), KSD.B(32133));
    }
}
