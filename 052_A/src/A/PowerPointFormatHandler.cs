/*
 * Handles PowerPoint input. JP recognizes it through OfficeSchemaDetector. KP opens a file-backed
 * or memory-backed stream through LNC into a native handle. LoadPageDC then selects one page, has
 * LNC write it to a temporary file, loads that file as an ImGearPDFPage through the WNC manager's
 * J callback, and wraps it in an ImGearPowerPointPage. Native failures become ImGearExceptions
 * with DocumentLoadingError, except a file-open result of 13, which becomes ReadAccessDenied. KP's
 * finally releases the handle and LoadPageDC's finally deletes the temporary file, so both are
 * gone once a page is returned; saving and whole-document loads go to ImGearPowerPointDocument.
 */
using MY = App.Core.PageMode;
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using System.Runtime.InteropServices;
using System.IO;

namespace A
{
    internal class PowerPointFormatHandler : OfficeFormatHandler
    {
        internal PowerPointFormatHandler()
            : base(new EmptyDocumentFactory())
        {
        }

        /// <summary>
        /// Creates a new instance of the save parameters of this format.
        /// </summary>
        /// <returns>The save parameters created.</returns>
        public override BY PP()
        {
            // Returns a new empty SaveParams on each call; the type adds nothing to BY.
            return new SaveParams();
        }

        /// <summary>
        /// Recognizes whether the stream holds a document of this format.
        /// </summary>
        /// <param name="stream">The stream where the file resides.</param>
        /// <returns> <b>true</b> if the document recognized, or <b>false</b> if the document is not recognized.</returns>
        public override bool JP(VDB stream)
        {
            // A null stream is rejected before the schema check, so OfficeSchemaDetector.E is only
            // called with a real stream.
            return stream != null && OfficeSchemaDetector.E(stream, OfficeSchemaDetector.DetectedFormats.E);
        }

        /// <summary>
        /// Raster loading is not supported by this format.
        /// </summary>
        /// <param name="stream">The stream where the file resides.</param>
        /// <param name="countPages">The number of pages to load.</param>
        /// <param name="options">The options.</param>
        /// <param name="param">The load params.</param>
        /// <returns>Always <b>null</b>.</returns>
        public override ImGearRasterPage LP(VDB stream, int countPages, MY options, BY param)
        {
          return null;
        }

        /// <summary>
        /// Loads one page. The stream's FB is opened by its Name when it is a FileStream, or from
        /// its bytes when it is a MemoryStream. The native handle this yields is passed to
        /// LoadPageDC and released afterwards, and a null stream returns null instead of throwing.
        /// </summary>
        public override ImGearPage KP(VDB stream, int pageIndex, MY options, BY param)
        {
            if (stream == null)
            {
                return null;
            }
            
            // if no ForcedResolution, we take the default one
            long whiteResolution = ImGearLoadOptions.DefaultOfficeTimeout;
            // in loadOptions we may have another value
            if (((Dictionary<string, object>)stream.O).ContainsKey(LOC.B(622)))
            {
                whiteResolution = (long)((Dictionary<string, object>)stream.O)[LOC.B(622)];
            }

            // Stays IntPtr.Zero unless LNC.L or LNC.M fills it; the finally block calls LNC.Q only
            // on a non-zero handle.
            IntPtr handle = IntPtr.Zero;
            try
            {
                if (stream.FB is System.IO.FileStream)
                {
                    // Opens by path, so the native call reads the file itself rather than the
                    // FileStream's position or buffered contents.
                    int result = LNC.L((stream.FB as System.IO.FileStream).Name, ref handle, whiteResolution);
                    if (result != 0)
                    {
                        // A result of 13 is reported as ReadAccessDenied; every other non-zero
                        // result becomes DocumentLoadingError with the code formatted into the
                        // message.
                        if (result == 13)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.ReadAccessDenied,
                              string.Format(LOC.B(989)));
                        }
                        else
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                              string.Format(LOC.B(2034), result));
                        }
                    }
                    else
                    {
                        // A zero result that leaves the handle empty still counts as a failure and
                        // is reported with the fixed code 6.
                        if (handle == IntPtr.Zero)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                              string.Format(LOC.B(2034), 6));
                        }
                    }
                }                
                else if (stream.FB is System.IO.MemoryStream)
                {
                    System.IO.MemoryStream ms = stream.FB as System.IO.MemoryStream;
                    byte[] buffer;
                    try
                    {
                      // GetBuffer avoids a copy but throws UnauthorizedAccessException when the
                      // MemoryStream does not expose its buffer; ToArray then supplies a copy of
                      // the contents instead.
                      buffer = ms.GetBuffer();
                    }
                    catch (UnauthorizedAccessException)
                    {
                      buffer = ms.ToArray();
                    }
                    // ms.Length is passed with the buffer because GetBuffer can return an array
                    // longer than the data, e.g. a 10-byte stream whose buffer has a capacity of
                    // 256.
                    int result = LNC.M(buffer, (int)ms.Length, ref handle, whiteResolution);
                    if (result != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                          string.Format(LOC.B(2034), result));
                    }
                    else
                    {
                        if (handle == IntPtr.Zero)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                              string.Format(LOC.B(2034), 6));
                        }
                    }
                }

                // Called inside the try so the finally below releases the handle both when the
                // page loads and when an error is thrown.
                return LoadPageDC(handle, pageIndex, options, param);
            }
            catch (ImGearException)
            {
                // ImGearExceptions already carry a specific code, such as ReadAccessDenied, and
                // are rethrown as they are rather than rewrapped.
                throw;
            }
            catch (Exception e)
            {
                ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError, string.Format(LOC.B(2099), e.Message));
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    LNC.Q(handle);
                }
            }
            // Reached only when the catch block above completes without throwing.
            return null;
        }

        /// <summary>
        /// Only ImGearPowerPointDocument instances are saved; any other type, or null, throws
        /// NotSupportedException before SaveInternal is reached.
        /// </summary>
        public override void OP(ImGearDocument doc, VDB stream, int pageIndex, ImGearCompressions compression
          , ImGearSavingModes savingMode, ImGearSaveOptions options, BY param)
        {
            ImageGear.Formats.Office.ImGearPowerPointDocument powerPointDoc = doc as ImageGear.Formats.Office.ImGearPowerPointDocument;
            if (!(doc is ImageGear.Formats.Office.ImGearPowerPointDocument))
            {
                throw new NotSupportedException(LOC.B(2172));
            }
            powerPointDoc.SaveInternal(stream, pageIndex, savingMode, options);
        }

        internal override ImGearDocument JQ(string fileName, int countPages, int loadOption, long wmfCvtResolution, bool fromDLB, bool fromSaveDB)
        {
            // Calls the static GetInternal with a null ImGearPowerPointDocument and returns its
            // result.
            return ImageGear.Formats.Office.ImGearPowerPointDocument.GetInternal((ImageGear.Formats.Office.ImGearPowerPointDocument)null, fileName, countPages, loadOption, wmfCvtResolution);
        }

        internal override ImGearDocument JQ(byte[] buffer, long bufferSize, int countPages, int loadOption, long wmfCvtResolution, bool fromDLB, bool fromSaveDB)
        {
            // Same as the file-name overload, but forwards the buffer and bufferSize instead of a
            // path.
            return ImageGear.Formats.Office.ImGearPowerPointDocument.GetInternal((ImageGear.Formats.Office.ImGearPowerPointDocument)null, buffer, bufferSize, countPages, loadOption, wmfCvtResolution);
        }

        /// <summary>
        /// Turns an open native handle into a page. It checks pageIndex against LNC.R's page count,
        /// runs LNC.H, LNC.I and LNC.P, takes the file path LNC.O reports, and loads page 0 of that
        /// file as a PDF page through a WNC manager. The handle stays owned by the caller, which
        /// releases it.
        /// </summary>
        internal ImGearPage LoadPageDC(IntPtr handle, int pageIndex, MY options, BY param)
        {
            // PageHolder carries the loaded page out of the loader callback, since the TNC
            // delegate handed to WNC.J returns nothing.
            PageHolder holder = new PageHolder();
            string tempFile = string.Empty;
            holder.Page = null;
            try
            {
                {
                    // Page count
                    short numOfPages = 0;
                    int result = LNC.R(handle, ref numOfPages);
                    if (result != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                          string.Format(LOC.B(2034), result));
                    }
                    else
                    {
                        // Only an index above the count is refused here; the message reuses
                        // result, which is 0 on this branch.
                        if (pageIndex > numOfPages)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                              string.Format(LOC.B(2034), result));
                        }
                    }

                    LNC.H(handle, pageIndex);
                    LNC.I(handle, 1);
                    result = LNC.P(handle, 0);
                    if (result != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                          string.Format(LOC.B(2034), result));
                    }

                    IntPtr temp = IntPtr.Zero;
                    // O fills temp with a pointer to a UTF-16 string, which is read as the path of
                    // the file holding the selected page.
                    result = LNC.O(handle, ref temp);
                    if (result != 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                            string.Format(LOC.B(2034), result));
                    }
                    tempFile = Marshal.PtrToStringUni(temp);
                    PageLoader loader = new PageLoader();
                    loader.Holder = holder;
                    // Opened read-only and stored on loader so the inner finally can dispose it
                    // once the callback has run.
                    loader.Stream = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
                    try
                    {
                        WNC powerPointManager = WNC.G();
                        // The load runs inside the manager's J, the same route
                        // ImGearPowerPointPage uses for all later work on this page, and its
                        // result comes back through loader.Holder.
                        powerPointManager.J(new WNC.TNC(loader.Load));
                        if (loader.Holder.Page != null)
                        {
                            // The wrapper shares powerPointManager and gets index 0, so its
                            // ApplyOptions is active. On return the inner finally closes the
                            // stream and the outer finally deletes the temporary file.
                            return new ImageGear.Formats.Office.ImGearPowerPointPage(powerPointManager, loader.Holder.Page, 0);
                        }
                        else
                        {
                            // A null page after the callback is reported with the fixed code 8.
                            ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                              string.Format(LOC.B(1092), 8)); 
                        }
                    }
                    finally
                    {
                        if (loader.Stream != null)
                        {
                            loader.Stream.Dispose();
                        }
                    }
                }
            }
            catch (ImGearException)
            {
                throw;
            }
            catch (Exception e)
            {
                ImGearException.ThrowError(ImGearErrorCodes.DocumentLoadingError,
                  string.Format(LOC.B(1308), e.Message));
            }
            finally
            {
                // tempFile stays empty when an error occurs before LNC.O, so no deletion is
                // attempted; otherwise the file is removed whether the load succeeded or failed.
                if (!string.IsNullOrEmpty(tempFile))
                {
                    if (System.IO.File.Exists(tempFile))
                    {
                        System.IO.File.Delete(tempFile);
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Both branches set A to MsPowerPoint; currentOS only picks which four LOC strings fill B,
		/// C, D and F.
		/// </summary>
		internal override void IQ(bool currentOS)
		{
			if (currentOS)
			{
				this.A = ImGearFormats.MsPowerPoint;
				this.B = LOC.B(2362);
				this.C = LOC.B(2371);
				this.D = LOC.B(2444);
				this.F = LOC.B(2457);
			}
			else
			{
				this.A = ImGearFormats.MsPowerPoint;
				this.B = LOC.B(2605);
				this.C = LOC.B(2612);
				this.D = LOC.B(2685);
				this.F = LOC.B(2696);
			}
		}

        private class SaveParams : BY
        {
			public SaveParams()
            {
            }
        }

        private sealed class PageHolder
        {
            public ImGearPDFPage Page;
        }

        private sealed class PageLoader
        {
            public FileStream Stream;
            public PageHolder Holder;

            /// <summary>
            /// Reads the first page of Stream and casts it to ImGearPDFPage, so a page of another
            /// type makes the cast throw rather than leaving Page null.
            /// </summary>
            internal void Load()
            {
                Holder.Page = (ImGearPDFPage)ImGearFileFormats.LoadPage(Stream, 0);
            }
        }
    }
}
