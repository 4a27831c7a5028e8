/*
 * Reads and writes U3D 3D files for the ImageGear format framework through a native library.
 * Detection, loading, saving and callback registration all run under the static SyncRoot lock,
 * which the U3D factory also takes while it initializes the library. When a native call reports
 * failure, the method fetches the last native error text and throws it. Four delegates registered
 * in the constructor give the library access to a shared texture buffer: SetBufferSize and
 * AddDataItem fill it, ParseTexture decodes it into a power-of-two texture, and EncodeTexture
 * packs it into an image file. PP builds the per-call options from the control parameters.
 */
using MY = App.Core.PageMode;
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

using ImageGear.Formats;
using ImageGear.Core;
using ImageGear.Vector;
using A;

namespace A
{
    /// <summary>
    ///	Contains all necessary functions to convert U3D files
    /// to the ImGear format.	
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    class ImGearU3DFormat : HY
    {
        #region properties & data members

        /// <summary>
        /// Synchronizes all access to the U3D library.
        /// </summary>
        public static object SyncRoot = new object();
        /// <summary>
        /// Texture bytes exchanged with the native library. SetBufferSize replaces this buffer,
        /// AddDataItem appends to it, and ParseTexture and EncodeTexture read it.
        /// </summary>
        private byte[] m_textureBuffer;
        /// <summary>
        /// Next write index into m_textureBuffer; it is reset to 0 whenever the buffer is replaced.
        /// </summary>
        private uint m_textureBufferPos;
        /// <summary>
        /// The delegates are kept in fields so they stay reachable as long as this object does. If
        /// they were collected, the native library would be left holding function pointers to freed
        /// thunks.
        /// </summary>
        internal U3DNativeMethods.U3DCB_EXCHANGEBUFFERSIZE m_setBufferSizeCallback;
        internal U3DNativeMethods.U3DCB_EXCHANGEDATACALLBACK m_addDataCallback;
        internal U3DNativeMethods.U3DCB_EXCHANGETEXDATACALLBACK m_parseTextureCallback;
        internal U3DNativeMethods.U3DCB_EXCHANGETEXENCODCALLBACK m_encodeTextureCallback;
        #endregion

        #region constructor & destructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImGearU3DFormat()
        {
            Initialize();
            InitializeControlParams();
            // The delegates must exist before RegisterCallbacks runs; otherwise null would be
            // passed to the native registration calls.
            m_setBufferSizeCallback = new U3DNativeMethods.U3DCB_EXCHANGEBUFFERSIZE(SetBufferSize);
            m_addDataCallback = new U3DNativeMethods.U3DCB_EXCHANGEDATACALLBACK(AddDataItem);
            m_parseTextureCallback = new U3DNativeMethods.U3DCB_EXCHANGETEXDATACALLBACK(ParseTexture);
            m_encodeTextureCallback = new U3DNativeMethods.U3DCB_EXCHANGETEXENCODCALLBACK(EncodeTexture);
            // Avoid IOE when called from different thread
            lock (SyncRoot)
            {
                // Registration shares the lock with detection, load and save, so it cannot
                // interleave with a native call already in progress.
                RegisterCallbacks();
            }
        }
        #endregion Constructor & Destructor

        #region Methods
        /// <summary>
        /// Registers the texture callbacks with the U3D library.
        /// </summary>
        internal void RegisterCallbacks()
        {
            // Any exception is swallowed, so the constructor still succeeds if registration fails,
            // and registration may then be partial or absent.
            try
            {
                U3DNativeMethods.U3D_register_setbufsize_proc(m_setBufferSizeCallback);
                U3DNativeMethods.U3D_register_addtexdata_proc(m_addDataCallback);
                U3DNativeMethods.U3D_register_parsetex_proc(m_parseTextureCallback);
                U3DNativeMethods.U3D_register_encodetex_proc(m_encodeTextureCallback);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// This method initializes the base class data fields with fixed values specific to the U3D format.
        /// </summary>
        private void Initialize()
        {
            // Set current object values for format
            A = ImGearFormats.RT_U3D;
            B = KSD.B(36695);
            C = KSD.B(36725); // defines a default file extension for the format. 
            D = KSD.B(36750); // supplies MIME type for HTTP/Internet
            F = KSD.B(36761);
        }

        private void InitializeControlParams()
        {
            // Defaults: the first parameter in G (0) becomes U3DOptions.PageCount, the second
            // (512) becomes U3DOptions.Width, and the float in H (1.0) becomes Scale.
            G.B(new ImGearControlParameter(KSD.B(36792), 0));
            G.B(new ImGearControlParameter(KSD.B(32226), 512));
            H.B(new ImGearControlParameter(KSD.B(36811), 1.0f));
        }

        /// <summary>
        /// This method allocates a new options structure to be loaded with information and passed to the 
        /// U3D functions. This is necessary because the options can be changed by the user's 
        /// application before this format is constructed. The default options are only used if this format
        /// option has not been set.
        /// </summary>
        public override BY PP()
        {
            // Values are read at call time, so parameter changes made after construction reach the
            // next load or save. The unboxing casts throw if a parameter's Value holds a different
            // type.
            U3DOptions cZ = new U3DOptions();
            cZ.PageCount = (int)G.GetByName(KSD.B(36792)).Value;
            cZ.Width = (int)G.GetByName(KSD.B(32226)).Value;
            cZ.Scale = (float)H.GetByName(KSD.B(36811)).Value;
            return cZ;
        }

        /// <summary>
        /// This method is called by the ImGearFileFormat class to determine if a file is in this format.
        /// </summary>
        /// <param name="B">IO stream.</param>
        /// <returns>Whether this is a U3D file.</returns>
        public override bool JP(VDB B)
        {
            // EndOfStreamException propagates to the caller. Any other failure is reported as a
            // plugin-format warning, and the stream is treated as not U3D.
            try
            {
                // Avoid IOE when called from different thread
                lock (SyncRoot)
                {
                    return DetectU3D(B);
                }
            }
            catch (EndOfStreamException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                ImGearWarning.D(ImGearErrorCodes.RT_PLUGIN_FORMAT_ERROR, ex.Message);
                return false;
            }
        }

        private bool DetectU3D(VDB B)
        {
            // A fixed 256-byte header window is passed to U3D_detect with its length; a nonzero
            // return means the stream is U3D.
            byte[] byData = new byte[256];
            B.MB(byData, 0, 256);

            bool isU3D = U3DNativeMethods.U3D_detect(System.IntPtr.Zero, byData, 256) != 0;
            B.OB(0, 0);       // seek back to the beginning of the file

            return isU3D;
        }

        /// <summary>
        /// This method is used to determine how many pages are in the file.
        /// </summary>
        /// <returns>Total number of image pages.</returns>
        public override int WO(VDB B, BY cZ)
        {
            // Always one page, without looking at the stream; the PageCount option reaches the
            // native reader separately.
            return 1;
        }

        public override ImGearRasterPage LP(VDB B, int index, MY attributes, BY cZ)
        {
            // U3D loads only as a vector page through KP, so no raster page is produced here.
            return null;
        }

        public override ImGearPage KP(VDB B, int index, MY attributes, BY cZ)
        {
            try
            {
                // Avoid IOE when called from different thread
                lock (SyncRoot)
                {
                    // LoadU3D throws ImGearException on native errors, and that exception is
                    // rethrown. Any other exception becomes a warning and a null page.
                    return LoadU3D(B, index, attributes, cZ);
                }
            }
            catch (ImGearException ige)
            {
                throw ige;
            }
            catch (System.Exception ex)
            {
                ImGearWarning.D(ImGearErrorCodes.RT_SHARPVECT_FAILED, ex.Message);
                return null;
            }
        }

        public override void NP(ImGearPage page, VDB B, int index, ImGearCompressions C, ImGearSavingModes D, ImGearSaveOptions E, BY cZ)
        {
            try
            {
                // Avoid IOE when called from different thread
                lock (SyncRoot)
                {
                    // Failures other than ImGearException are only reported as warnings, so the
                    // caller gets no exception and the stream may hold no output.
                    SaveU3D(page, B, index, C, D, E, cZ);
                }
            }
            catch (ImGearException ige)
            {
                throw ige;
            }
            catch (System.Exception ex)
            {
                ImGearWarning.D(ImGearErrorCodes.RT_SHARPVECT_FAILED, ex.Message);
            }
        }

        public override ImGearDocument MP(VDB B, int index, int count, MY attributes, BY cZ)
        {
            ImGearDocument document = new ImGearDocument();
            // Index and count are ignored: page 0 is always loaded, and whatever KP returns, null
            // included, is added as the only page.
            document.Pages.Add(KP(B, 0, attributes, cZ));

            return document;
        }

        public override void OP(ImGearDocument document, VDB B, int index, ImGearCompressions C, ImGearSavingModes D, ImGearSaveOptions E, BY cZ)
        {
            // This format does not support multipage saving,
            // so only the requested page of the document is written.
            if (document.Pages.Count > index)
            {
                // Nothing is written when index is past the last page. SaveU3D does not use its
                // index argument, so the 1 passed here has no effect on the output.
                NP(document.Pages[index], B, 1, C, D, E, cZ);
            }
        }

        public override bool CP(ImGearPage page, ImGearCompressions C, ImGearSaveOptions D)
        {
            // Every page is reported as savable; pages that are not ImGearVectPage are refused
            // only when SaveU3D runs.
            return true;
        }

        // Temporarily save vector page to U3D file
        private void SaveU3D(ImGearPage page, VDB B, int index, ImGearCompressions C, ImGearSavingModes D, ImGearSaveOptions E, BY cZ)
        {
            ImGearLicense.G(true);

            if (page is ImGearVectPage)
            {
                // A zero vector handle skips the write entirely, leaving the stream untouched and
                // raising no error.
                IntPtr ptrVectorDocument = ((ImGearVectPage)page).VectorData.A;
                if (ptrVectorDocument != System.IntPtr.Zero)
                {
                    U3DOptions tmpCZ = (U3DOptions)cZ;

                    System.IntPtr ptrOutBuf = System.IntPtr.Zero;
                    int nBufSize = 0;
                    // Width from the options is passed as the native fmt argument. On success, the
                    // library returns an unmanaged buffer and its size through the ref parameters.
                    int result = U3DNativeMethods.U3D_write_dotnet(ptrVectorDocument, tmpCZ.Width, ref ptrOutBuf, ref nBufSize);
                    if (result != 0)
                    {
                        int nErrCode = 0;
                        byte[] lpDescription = new byte[1024];
                        // The last recorded error (index count - 1) is fetched into a 1024-byte
                        // buffer, and its text becomes the thrown error message.
                        U3DNativeMethods.U3D_get_error((U3DNativeMethods.U3D_get_error_count() - 1), ref nErrCode, lpDescription, lpDescription.Length);
                        ImGearException.ThrowError(ImGearErrorCodes.RT_SHARPVECT_FAILED, NativeResultConverter.B(lpDescription));
                        return;
                    }
                    byte[] buf = new byte[nBufSize];
                    // Copy first, then destroy: after U3DBUF_destroy the native buffer can no
                    // longer be read.
                    U3DNativeMethods.U3DBUF_copyto(ptrOutBuf, buf, nBufSize);
                    U3DNativeMethods.U3DBUF_destroy(ptrOutBuf);

                    B.IB(buf, 0, buf.Length);
                }

            }
            else
            {
                // Raster pages and any other page type are refused with an invalid-pixel-format
                // error.
                ImGearException.ThrowError(ImGearErrorCodes.RT_INVALID_PIXEL_FORMAT, KSD.B(36834));
            }
        }

        private ImGearPage LoadU3D(VDB B, int index, MY attributes, BY cZ)
        {
            ImGearVectPage page = null;
            VectorDrawParameters u3DLoadResult = new VectorDrawParameters();

            U3DOptions tmpCZ = (U3DOptions)cZ;
            u3DLoadResult.F = IntPtr.Zero;
            u3DLoadResult.G = IntPtr.Zero;

            // read the document into a byte array and let U3D code detect it
            byte[] inBuff = new byte[B.FB.Length];
            // The whole stream length is read into memory for the native reader, which also
            // receives Width, PageCount and Scale from the options.
            int nBytesRead = B.FB.Read(inBuff, 0, inBuff.Length);

            int result = U3DNativeMethods.U3D_read_memory_dotnet(inBuff, inBuff.Length, tmpCZ.Width, tmpCZ.PageCount, tmpCZ.Scale, ref u3DLoadResult);

            if (result != 0)
            {
                int nErrCode = 0;
                byte[] lpDescription = new byte[1024];
                U3DNativeMethods.U3D_get_error((U3DNativeMethods.U3D_get_error_count() - 1), ref nErrCode, lpDescription, lpDescription.Length);
                ImGearException.ThrowError(ImGearErrorCodes.RT_SHARPVECT_FAILED, NativeResultConverter.B(lpDescription));
            }

            // create output page
            if (u3DLoadResult.F != IntPtr.Zero)
            {
                // A page is created only when the native result carries a nonzero handle in F;
                // otherwise null is returned. The page gets three 8-bit channels, the size fields
                // A and B, the color space id C, and F as its vector handle.
                int[] nBits = new int[3];
                for (int i = 0; i < nBits.Length; i++)
                    nBits[i] = 8;

                page = new ImGearVectPage(u3DLoadResult.A, u3DLoadResult.B, new ImGearColorSpace((ImGearColorSpaceIDs)u3DLoadResult.C), nBits);
                page.HB.A = u3DLoadResult.F;
            }

            return page;

        }

        /// <summary>
        /// Returns the smallest power of two not below value, found by doubling from 1. Example:
        /// 300 gives 512 and 200 gives 256, while 0 and 1 give 1. At most 31 doublings happen, so
        /// any value above 2^31 still yields 2^31 (2147483648).
        /// </summary>
        private static uint NextPowerOfTwo(uint value)
        {
            uint result = 1;
            for (uint j = 0; j < 31; ++j)
            {
                if (result >= value)
                    break;
                result = result << 1;
            }
            return result;
        }

        public void SetBufferSize(uint _nSize)
        {
            // Replaces any previous buffer, so texture data collected earlier is dropped.
            m_textureBuffer = new byte[_nSize];
            m_textureBufferPos = 0;
        }

        private void AddDataItem(byte nDataItem)
        {
            // Called once per byte. Writing past the size set by SetBufferSize throws
            // IndexOutOfRangeException, and calling it before SetBufferSize hits a null buffer.
            m_textureBuffer[m_textureBufferPos++] = nDataItem;
        }

        private uint ParseTexture([MarshalAs(UnmanagedType.LPArray)] ref byte[] lpOutBuffer)
        {
            // Decodes the collected bytes as any image ImageGear can load, taking its first page.
            ImGearPage page = ImGearFileFormats.LoadPage(new System.IO.MemoryStream(m_textureBuffer), 0);

            int _nWidth = page.DIB.Width;
            int _nHeight = page.DIB.Height;
            int _nBits = page.DIB.BitDepth;
            int _w, _h;
            _w = (int)NextPowerOfTwo((uint)_nWidth);
            _h = (int)NextPowerOfTwo((uint)_nHeight);
            byte[] lpRasterBuffer = new byte[4 * _nWidth];
            // The output holds 4 bytes per texel over the power-of-two size. For a 300x200 image
            // that is 4*512*256 = 524288 bytes, zero-filled.
            uint nOutSize = (uint)(4 * _w * _h);
            lpOutBuffer = new byte[nOutSize];

            ArrayList items = new ArrayList();

            // Rows are converted to 8-bit RGB with color matching enabled and profile handling
            // skipped before they are copied.
            items.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RT_COLORSPACE_RGB, 8, 0, null));
            App.Core.ConversionContext.SaveSettings convAttributes = new App.Core.ConversionContext.SaveSettings();
            convAttributes.UseColorMatch = true;
            convAttributes.ConversionMode = ImGearRasterConversionModes.RT_RASTER_CONVERSION_MAX_VALUE;
            convAttributes.Conversions = items;
            convAttributes.SkipProfile = true;
            App.Core.ConversionContext convitems = App.Core.ConversionMatcher.BuildSaveResult(page, convAttributes);
            int _nBpp = convitems.Depths.Length;

            for (int i = 0; i < _nHeight; ++i)
            {
                ImGearArrayRef _raster = App.Core.ConversionMatcher.GetRasterRef(page.DIB, i, convitems);
                byte[] lpData = (byte[])_raster.Content;
                int nOffset = _raster.Offset;
                // Each row starts at 4 * i * _w, so rows keep the padded texture stride. Bytes
                // right of the image width and below its height stay zero.
                int k = 4 * i * _w;
                for (int j = 0; j < 4 * _nWidth; ++j)
                {
                    lpOutBuffer[k++] = lpData[nOffset++];
                }
            }
            // Width goes into the high 16 bits and height into the low 16 bits; 512 and 256 give
            // (512 << 16) | 256 = 33554688.
            return (uint)((_w << 16) | _h);
        }

        private uint EncodeTexture(uint _nWidth, uint _nHeight, uint _nFormat, [MarshalAs(UnmanagedType.LPArray)] ref byte[] lpRGBDocument)
        {
            int[] _nBits = new int[4] { 8, 8, 8, 8 };
            ImGearPage page = new ImGearRasterPage((int)_nWidth, (int)_nHeight, new ImGearColorSpace(ImGearColorSpaceIDs.RT_COLORSPACE_RGB), _nBits, true);

            // The shared buffer is read as 4 bytes per pixel, row by row, into the new 8,8,8,8 RGB
            // raster page of the requested size.
            int k = 0;
            for (int i = 0; i < _nHeight; ++i)
            {
                ImGearArrayRef _raster = page.DIB.GetRaster(i);
                byte[] lpData = (byte[])_raster.Content;
                int nOffset = _raster.Offset;
                for (int j = 0; j < 4 * _nWidth; ++j)
                {
                    lpData[nOffset++] = m_textureBuffer[k++];
                }
            }

            // BMP is the default container; format codes 21 and 40 select JPEG and JPEG 2000.
            ImGearSavingFormats _nSavingFormat = ImGearSavingFormats.RT_BMP;
            if (_nFormat == 21/*YUV*/) _nSavingFormat = ImGearSavingFormats.RT_JPEG;
            if (_nFormat == 40/*HYBRID_COLOR_24*/) _nSavingFormat = ImGearSavingFormats.RT_JPEG_2000;

            MemoryStream ms = new MemoryStream();
            ImGearFileFormats.SavePage(page, ms, 0, ImGearSavingModes.RT_CREATE_OVERWRITE, _nSavingFormat);
            UInt32 _nDocSize = (uint)ms.Length;

            // The encoded file is returned through the ref array, and its byte length is the
            // return value.
            lpRGBDocument = new byte[_nDocSize];
            Int64 _seekResult = ms.Seek(0, System.IO.SeekOrigin.Begin);
            int _readBytesNumb = ms.Read(lpRGBDocument, 0, (int)_nDocSize);

            return _nDocSize;
        }

        private class U3DOptions : BY
        {
            /// <summary>
            /// Width is passed both to the native reader and as the format argument of the native
            /// writer.
            /// </summary>
            public int Width;
            public int PageCount;
            internal float Scale;

            public U3DOptions() { }
        }

        #endregion
    }
}
