/*
 * Implements the DWF format on top of the native calls in DWFEngine. The overrides WO, JP, KP, MP
 * and NP each take the static syncRoot lock and delegate to a Do method, so these calls are
 * serialized with each other and with the factory in ImGearDWF. Loading copies the stream into a
 * managed buffer, opens a reader on it and turns each page into either a decoded raster page or a
 * vector page that keeps the native script pointer. Saving sends a vector script or BMP-encoded
 * raster bytes to a native writer and copies its output to the stream in 4096-byte pieces.
 */
using MY = App.Core.PageMode;
using System;
using System.IO;
using System.Security.Permissions;
using System.Windows;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

using A;

namespace ImageGear.Formats.DWF {
    internal class DWFFormat : HY {
        internal DWFFormat() {
            InitializeBase();
            InitializeControlParameters();
        }/* DWFFormat */

        /// <summary>
        /// Static, so one lock covers every DWFFormat instance and ImGearDWF.CreateDWFFormat.
        /// </summary>
        public static object syncRoot = new object();

        #region Initialization function
        void InitializeBase() {
            this.A = ImageGear.Formats.ImGearFormats.FF_DWF;
            this.B = KSD.B(32150);
            this.C = KSD.B(32180);
            this.D = KSD.B(32215);
        }/* InitializeBase */
        
        /// <summary>
        /// The first parameter (default 512) feeds DWFParams.nPageNum, and the second (default
        /// FF_PNG) feeds image_format. PP looks both up by the same KSD.B keys, so the keys here
        /// and there must match.
        /// </summary>
        void InitializeControlParameters() {
            this.G.B(new ImGearControlParameter(
                KSD.B(32226),
                512));
            this.G.B(new ImGearControlParameter(
                KSD.B(32237),
                (int)ImGearFormats.FF_PNG      // 14
            ));
        }/* InitializeControlParameters */
        #endregion

        #region Virtual functions
        /// <summary>
        /// Builds a fresh DWFParams from the current control parameter values on each call. The
        /// stored value must be a boxed Int32, or the unboxing cast throws InvalidCastException.
        /// </summary>
        public override BY PP() {
            return ( new DWFParams() {
                nPageNum = (int)(Int32)(G.GetByName(
                    KSD.B(32226)).Value),   
                image_format = (ImageGear.Formats.ImGearFormats)
                    ((int)(Int32)G.GetByName(KSD.B(32237)).Value)
            });
        }

        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public override int WO(VDB stream, BY _params) {
            lock (syncRoot) {
                return DoGetPageCount(stream, _params);
            }
        }/* WO */

        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public override bool JP(VDB stream) {
            lock (syncRoot) {
                return DoDetect(stream);
            }
        }/* JP */

        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearPage KP(VDB stream, int page_index, 
            MY saveLoadAssignment, BY _params) {
            lock (syncRoot) {
                // Passes a null buffer, so DoLoadPage copies the stream itself.
                return DoLoadPage(stream, page_index,
                    saveLoadAssignment, _params, null);
            }
        }/* KP */

        public override ImGearRasterPage LP(VDB stream, 
            int page_index, MY saveLoadAssignment, BY _params) {
            return null;
        }

        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearDocument MP(VDB stream, int start_page,
            int nPageCount, MY saveLoadAssignment, BY _params) {
            // For a negative count DoLoadDocument calls WO, which takes syncRoot again; Monitor
            // locks are reentrant, so the same thread does not block.
            lock (syncRoot) { 
                return DoLoadDocument(
                    stream, 
                    start_page,
                    nPageCount,
                    saveLoadAssignment,
                    _params);
            }
        }

        public override Boolean CP(ImGearPage page,
            ImGearCompressions compression, ImGearSaveOptions file_save_options) {
            return true;            
        }/* CP */

        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public override void NP(ImGearPage page, VDB stream,
            int start_page, ImGearCompressions compression, ImGearSavingModes saving_mode,
            ImGearSaveOptions file_save_options, BY _params) {
            lock (syncRoot) {
                DoSavePage(page, stream, start_page,
                    compression, saving_mode, file_save_options, _params);
            }
        }

        public override void OP(ImGearDocument page, VDB stream,
            int start_page, ImGearCompressions compression, ImGearSavingModes saving_mode,
            ImGearSaveOptions file_save_options, BY _params) {

            ImGearException.ThrowError(ImGearErrorCodes.FRW_ERR_NOT_IMPLEMENTED);
        } /* OP */
        #endregion

        /// <summary>
        /// Reports only the most recent native error: with three queued errors it fetches index 2.
        /// The 1024-byte buffer is offered with a limit of 1023, and the message is converted by
        /// NativeResultConverter.B and thrown as FRW_ERR_LIB_LAYER. With no errors it returns
        /// without doing anything.
        /// </summary>
        void DoCheckErrorCondition() {            
            int nErrorCount = DWFEngine.GetErrorCount();

            if (nErrorCount > 0) {             
                Int32 nMessageLenL = 0;
                byte[] sMessageL = new byte[1024];
                Int32 nRetL = DWFEngine.GetError(nErrorCount - 1, ref nMessageLenL, sMessageL, 
                    sMessageL.Length-1);

                ImGearException.ThrowError(
                    ImGearErrorCodes.FRW_ERR_LIB_LAYER,
                    NativeResultConverter.B(sMessageL));
            }
        }/* DoCheckErrorCondition */

        ImGearDocument DoLoadDocument(VDB stream, int start_page, 
            int count_pages, MY saveLoadAssignment, BY _params) {
            ImGearDocument documentL = new ImGearDocument();  
            Int32 i;
            
            // A negative count means all pages; the count comes from WO.
            if (count_pages < 0)
                count_pages = WO(stream, _params);
            
            // The stream is copied once here, and the same buffer is handed to every DoLoadPage
            // call; each page still opens and destroys its own native reader.
            byte[] bitstreamL = new byte[stream.JB];
            stream.MB(bitstreamL, 0, bitstreamL.Length);       
           
            // Pages are requested from start_page onward: with start_page 2 and a count of 3, the
            // indexes are 2, 3 and 4. A null page is left out, so the document can hold fewer
            // pages than requested.
            for (i = 0; i < count_pages; i++) {
                ImGearPage pageL = DoLoadPage(
                    stream, 
                    i + start_page,
                    saveLoadAssignment,
                    _params,
                    bitstreamL);

                if (pageL != null)
                    documentL.Pages.Add(pageL);
            }
            return documentL;
        }

        ImGearPage DoLoadPage(VDB stream, int start_page,
            MY saveLoadAssignment, BY _params, byte[] bitstreamBuff) {
            ImGearPage pageL = null;
            IntPtr pContextL = System.IntPtr.Zero;
            IntPtr pScriptL  = System.IntPtr.Zero;

            try {
                // Clears errors left by earlier calls, so DoCheckErrorCondition only sees errors
                // from this page.
                DWFEngine.ClearErrors();

                // Throws InvalidCastException if _params is not a DWFParams; the catch below turns
                // that into FRW_ERR_LIB_LAYER.
                DWFParams paramsL = (DWFParams)_params;

                // Called from KP, the buffer is null and the stream is copied here; called from
                // DoLoadDocument, the shared copy is reused.
                if (bitstreamBuff == null) {
                    bitstreamBuff = new byte[stream.JB];
                    stream.MB(bitstreamBuff, 0, bitstreamBuff.Length);
                }
                
                pContextL = DWFEngine.CreateReader(bitstreamBuff, bitstreamBuff.Length, paramsL.nPageNum);

                Int32 nPageDataTypeL = 0;
                Int32 nPageDataSizeL = 0;
                DWFEngine.GetPageType(pContextL, start_page, ref nPageDataTypeL, ref nPageDataSizeL);

                if (nPageDataTypeL == 0) {   // 0 - raster,            1 - vector
                    // The raster bytes are handed to ImGearFileFormats.LoadPage as a memory
                    // stream, and page 0 of that stream becomes the result.
                    byte[] rasterL = new byte[nPageDataSizeL];
                    DWFEngine.ReadRasterPage(pContextL, start_page, rasterL, nPageDataSizeL);
                    pageL = ImGearFileFormats.LoadPage(new MemoryStream(rasterL), 0);


                    // Errors are checked after decoding, so a native error is thrown even when the
                    // bytes did decode into a page.
                    DoCheckErrorCondition();
                } else {
                    // A vector page gets an 8-8-8 sRGB DIB of the size the reader reports; no
                    // pixels are drawn here, and only the script pointer is attached below.
                    Int32[] channelsL = new Int32[3] { 8, 8, 8};
                    Int32 iWidthL = 0;
                    Int32 iHeightL = 0;

                    DWFEngine.ReadVectorPage(pContextL, start_page, ref pScriptL, 
                        ref iWidthL, ref iHeightL);
                    DoCheckErrorCondition();

                    pageL = new ImGearVectPage(
                        iWidthL,
                        iHeightL,
                        new ImGearColorSpace(ImGearColorSpaceIDs.ICGEAR_COLOR_SPACE_SRGB),
                        channelsL);
                    ((ImGearVectPage)pageL).VectorData.A = pScriptL;
                }

            } catch (System.Exception ex) {
                    // On any failure, a script pointer already obtained is passed to LPD.F,
                    // because no page will hold it; after a successful load it stays with the
                    // page.
                    if (pScriptL != System.IntPtr.Zero) 
                        LPD.F(pScriptL);

                // ImGearExceptions, including those from DoCheckErrorCondition, pass through; any
                // other exception is replaced by FRW_ERR_LIB_LAYER with a fixed message.
                if (ex is ImGearException)
                    throw ex;

                ImGearException.ThrowError(
                    ImGearErrorCodes.FRW_ERR_LIB_LAYER, 
                    KSD.B(32260));
            } finally {
                // The reader is destroyed on success and on failure alike; the vector page keeps
                // only the script pointer, not the reader.
                if (pContextL != System.IntPtr.Zero)
                    DWFEngine.DestroyReader(pContextL);
            }
            
            return pageL;
        }

        void DoSavePage(ImGearPage page, VDB stream, int start_page,
            ImGearCompressions compression, ImGearSavingModes saving_mode,
            ImGearSaveOptions file_save_options, BY _params) {
            ImGearLicense.G(true);

            IntPtr pScriptL  = System.IntPtr.Zero;
            byte[] bitstreamL = null;
            int iBitstreamLen = 0;
            IntPtr pContextL = System.IntPtr.Zero;

            try {
                DWFEngine.ClearErrors();

                // A vector page supplies its script pointer and no bytes, and a raster page
                // supplies BMP bytes and a zero pointer. A page of neither kind reaches
                // CreateWriter with both empty.
                if (page is ImGearVectPage) {
                    pScriptL = ((ImGearVectPage)page).VectorData.A;
                    if (pScriptL == IntPtr.Zero) {                        
                        ImGearException.ThrowError(ImGearErrorCodes.FRW_ERR_INVALID_PARAMETER,
                            KSD.B(32291));
                    }
                } else if (page is ImGearRasterPage) {
                    // The page passed through ImGearLicense.H is what gets encoded, not the
                    // caller's page object.
                    ImGearRasterPage rasterPage = (ImGearRasterPage)ImGearLicense.H(page);

                    MemoryStream mem = new MemoryStream();

                    ImGearFileFormats.SavePage(rasterPage, mem, 0, ImGearSavingModes.ISM_DEFAULT, ImGearSavingFormats.FF_BMP);
                    // GetBuffer returns the MemoryStream's underlying array, and that array's
                    // Length becomes iBitstreamLen.
                    bitstreamL = mem.GetBuffer();

                    if (bitstreamL == null || bitstreamL.Length == 0)
                        ImGearException.ThrowError(
                            ImGearErrorCodes.FRW_ERR_INVALID_PARAMETER,
                            KSD.B(32334));

                    iBitstreamLen = bitstreamL.Length;
                }
                Int32 nFormat = 0;
                // Maps the chosen ImGearFormats value to the writer's format code. Any value not
                // listed gets the same code as FF_PNG, which is also the control parameter's
                // default.
                switch (((DWFParams)_params).image_format) {
                    case ImGearFormats.FF_BMP:
                        nFormat = 2;//BMP;
                        break;
                    case ImGearFormats.FF_CALS:
                        nFormat = 4;//CALS;
                        break;
                    case ImGearFormats.FF_JPEG:
                        nFormat = 14;//JPEG;
                        break;
                    case ImGearFormats.FF_JPEG2000:
                        nFormat = 21;//JPEG2000;
                        break;
                    case ImGearFormats.FF_PCX:
                        nFormat = 31;//PCX;
                        break;
                    case ImGearFormats.FF_PNG:
                        nFormat = 33;//PNG;
                        break;
                    case ImGearFormats.FF_TIFF_G4:
                        nFormat = 39;//TIFF_G4;
                        break;
                    case ImGearFormats.FF_TIFF_J:
                        nFormat = 40;//TIFF_J;
                        break;
                    default:    // FF_PNG                                      
                        nFormat = 33;//PNG;
                        break;
                }

                // The DIB size is sent for both page kinds; for a vector page it is the size the
                // page was loaded at or last resized to.
                pContextL = DWFEngine.CreateWriter(pScriptL, page.DIB.Width, page.DIB.Height, nFormat, bitstreamL, iBitstreamLen);                
                Int32 length = DWFEngine.WriteContent(pContextL);

                byte[] outputBuffer = new byte[4096]; 

                Int32 offset = 0;
                // Copies WriteContent's length in chunks of up to 4096 bytes. For a length of
                // 10000, the pieces are 4096, 4096 and 1808 at offsets 0, 4096 and 8192, after
                // which the remainder is 0 and the loop stops. A length of zero or less writes
                // nothing.
                while (true) {
                    Int32 bytesRead = (length - offset >= outputBuffer.Length) ? outputBuffer.Length : (length - offset);

                    if (bytesRead <= 0)
                        break;

                    DWFEngine.FlushInternalBuffer(pContextL, outputBuffer, offset, bytesRead);
                    offset += bytesRead;

                    stream.IB(outputBuffer, 0, bytesRead);
                };
    
                // Checked only after the output is written, so bytes may already be in the stream
                // when an error is thrown.
                DoCheckErrorCondition();

            } catch (System.Exception ex) {
                if (ex is ImGearException)
                    throw ex;

                ImGearException.ThrowError(
                    ImGearErrorCodes.FRW_ERR_LIB_LAYER, 
                    KSD.B(32260));
            } finally {
                // The writer is destroyed whether or not writing succeeded; a vector page's script
                // pointer is left with the page.
                if (pContextL != System.IntPtr.Zero)
                    DWFEngine.DestroyWriter(pContextL);
            }
            return;
        }/* DoSavePage */

        /// <summary>
        /// Needs more than 12 bytes, so a stream of exactly 12 bytes is reported as not DWF. Only
        /// 12 bytes taken through stream.MB go to the native check; no reader is created and the
        /// error list is not cleared.
        /// </summary>
        Boolean DoDetect(VDB stream) {
            try {
                if (stream.JB > 12) {
                    byte[] bitstreamL = new byte[12];
                    stream.MB(bitstreamL, 0, bitstreamL.Length);

                    return DWFEngine.Detect(bitstreamL, bitstreamL.Length) != 0;
                }
            } catch (EndOfStreamException endOfStreamException) {
                throw endOfStreamException;
            } catch (System.Exception) {                
                return false;
            }

            return false;
        }/* DoDetect */

        /// <summary>
        /// Follows the same clear, open, check and destroy order as DoLoadPage, but asks the reader
        /// only for its page count. Failures throw, so 0 is returned only when the reader itself
        /// reports 0.
        /// </summary>
        Int32 DoGetPageCount(VDB stream, BY _params) {                
            Int32 nPageCountL = 0;
            IntPtr pContextL = System.IntPtr.Zero;

            try {
                DWFEngine.ClearErrors();

                DWFParams paramsL = (DWFParams)_params;

                byte[] bitstreamL = new byte[stream.JB];
                stream.MB(bitstreamL, 0, bitstreamL.Length);

                pContextL = DWFEngine.CreateReader(bitstreamL, bitstreamL.Length, paramsL.nPageNum);
                nPageCountL = DWFEngine.GetPageCount(pContextL);

                DoCheckErrorCondition();
            }
            catch (System.Exception ex) {
                if (ex is ImGearException)
                    throw ex;

                ImGearException.ThrowError(
                    ImGearErrorCodes.FRW_ERR_LIB_LAYER, 
                    KSD.B(32413));
            } finally {
                if (pContextL != System.IntPtr.Zero)
                    DWFEngine.DestroyReader(pContextL);
            }
            return nPageCountL;
        }/* DoGetPageCount */
    }
}
