/*
 * Base for the Office format handlers. It turns the stream and option dictionary of a YDB into
 * calls on the abstract LoadDocument overloads, and counts pages through ONC calls. Options are
 * looked up in streamIoInfo.O under keys from OfficeResourceHelper.GetString, with defaults when a
 * key is absent. A FileStream is handled by its file name, and any other stream through a byte
 * array taken from a MemoryStream. The save overrides OP and NP always report
 * NotSupportedMethodError and CP always returns false, so nothing can be saved through this class.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    internal abstract class OfficeFormatBase : HY
    {
        internal enum OfficeFormatType
        {
            Word = 0,
            PowerPoint = 1,
            Excel = 2
        }

        #region Abstract members

        /// <summary>
        /// Receives whether the input was detected as a zip package or as XML text;
        /// OfficeFormatDetector.IsSupported calls it before it picks a detection path.
        /// </summary>
        internal abstract void SetXmlMarkup(bool hasXmlMarkup);

        internal abstract ImGearDocument LoadDocument(string filename, int iStartPage, 
            int iEndPage, long lLoadOptions, bool useFirstAvailableFont, 
            bool useImpliedRenderingIntent);

        internal abstract ImGearDocument LoadDocument(byte[] fileData, 
            long actualFileSize, int iStartPage, int iEndPage, 
            long lLoadOptions, bool useFirstAvailableFont, 
            bool useImpliedRenderingIntent);

        #endregion

        private readonly IOfficeDocumentLoader _loader;

        internal OfficeFormatBase(IOfficeDocumentLoader loader)
        {
            _loader = loader;
        }

        public IOfficeDocumentLoader Loader
        {
            get
            {
                return _loader;
            }
        }

        /// <summary>
        /// Saving a whole document always reports NotSupportedMethodError, with a message taken
        /// from the resource table.
        /// </summary>
        public override void OP(ImGearDocument document, YDB streamIoInfo, 
            int startPage, ImGearCompressions compression, 
            ImGearSavingModes savingMode, 
            ImGearSaveOptions saveOptions, BY progressInfo)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupportedMethodError, 
                OfficeResourceHelper.GetString(142));
        }

        /// <summary>
        /// Saving a single page is refused the same way.
        /// </summary>
        public override void NP(ImGearPage page, YDB streamIoInfo, 
            int startPage, ImGearCompressions compression, 
            ImGearSavingModes savingMode, 
            ImGearSaveOptions saveOptions, BY progressInfo)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NotSupportedMethodError, 
                OfficeResourceHelper.GetString(302));
        }

        /// <summary>
        /// Reports for every page, compression and option set that the page cannot be saved.
        /// </summary>
        public override bool CP(ImGearPage page, ImGearCompressions compression, 
            ImGearSaveOptions saveOptions)
        {
            return false;
        }

        /// <summary>
        /// Gathers load options from streamIoInfo.O and hands the data to one of the LoadDocument
        /// overloads; a null streamIoInfo gives null.
        /// </summary>
        public override ImGearDocument MP(YDB streamIoInfo, int startPage, 
            int endPage, MY loadInfo, BY progressInfo)
        {
            if (streamIoInfo == null)
            {
                return null;
            }

            Object unGroupObject;
            // Only a boxed true under this key is refused with NotSupportedException. A missing
            // key, false or a non-bool value lets loading go on.
            if (streamIoInfo.O.TryGetValue(OfficeResourceHelper.GetString(454), out unGroupObject) && 
                unGroupObject is bool && (bool)unGroupObject)
            {
                throw new NotSupportedException(OfficeResourceHelper.GetString(501));
            }

            // Defaults to ImGearLoadOptions.R. A stored value is unboxed straight to long, so it
            // must be a boxed long; a boxed int would raise InvalidCastException.
            long loadOptions = ImGearLoadOptions.R;
            if (streamIoInfo.O.ContainsKey(OfficeResourceHelper.GetString(622)))
            {
                loadOptions = (long)streamIoInfo.O[OfficeResourceHelper.GetString(622)];
            }

            // Default is the first available font on and implied rendering intent off; values
            // stored under these keys must be boxed bools.
            bool useFirstAvailableFont = true;
            if (streamIoInfo.O.ContainsKey(OfficeResourceHelper.GetString(669)))
            {
                useFirstAvailableFont = (bool)streamIoInfo.O[OfficeResourceHelper.GetString(669)];
            }

            bool useImpliedRenderingIntent = false;
            if (streamIoInfo.O.ContainsKey(OfficeResourceHelper.GetString(714)))
            {
                useImpliedRenderingIntent = (bool)streamIoInfo.O[OfficeResourceHelper.GetString(714)];
            }

            // For a FileStream only the path is used, so the file is opened again by name and the
            // stream's current position plays no part.
            if (streamIoInfo.FB is FileStream)
            {
                var stream = streamIoInfo.FB as FileStream;
                return LoadDocument(stream.Name, startPage, endPage, loadOptions, 
                    useFirstAvailableFont, useImpliedRenderingIntent);
            }
            else
            {
                MemoryStream ms = ReadToMemoryStream(streamIoInfo);
                byte[] fileData;
                try
                {
                    // GetBuffer avoids a copy but throws UnauthorizedAccessException when the
                    // MemoryStream does not expose its buffer; ToArray then copies. GetBuffer can
                    // return more bytes than the content, which is why ms.Length is passed as the
                    // real size.
                    fileData = ms.GetBuffer();
                }
                catch (UnauthorizedAccessException)
                {
                    fileData = ms.ToArray();
                }
                return LoadDocument(fileData, ms.Length, startPage, endPage, loadOptions, 
                    useFirstAvailableFont, useImpliedRenderingIntent);
            }
        }

        /// <summary>
        /// Returns the page count, or -1 in any of these cases: a null streamIoInfo, a nonzero
        /// result from any ONC call, a zero handle, or any exception.
        /// </summary>
        public override int WO(YDB streamIoInfo, BY progressInfo)
        {
            if (streamIoInfo == null)
            {
                return -1;
            }

            var hDocument = IntPtr.Zero;
            try
            {
                // Load Office document
                short pageCount = 0;
                long loadOptions = ImGearLoadOptions.R;
                if (streamIoInfo.O.ContainsKey(OfficeResourceHelper.GetString(622)))
                {
                    loadOptions = (long)streamIoInfo.O[OfficeResourceHelper.GetString(622)];
                }

                bool useFirstAvailableFont = true;
                if (streamIoInfo.O.ContainsKey(OfficeResourceHelper.GetString(669)))
                {
                    useFirstAvailableFont = (bool)streamIoInfo.O[OfficeResourceHelper.GetString(669)];
                }

                int result = 0;

                // Same split as in MP: a FileStream goes by its name, anything else by a byte
                // array whose length is cast to int.
                if (streamIoInfo.FB is FileStream)
                {
                    #region Stream initialized from file

                    result = ONC.L(((FileStream)streamIoInfo.FB).Name, 
                        ref hDocument, loadOptions);

                    #endregion
                }
                else
                {
                    #region Stream initialized from memory stream

                    MemoryStream ms = ReadToMemoryStream(streamIoInfo);

                    byte[] fileData;
                    try
                    {
                        fileData = ms.GetBuffer();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        fileData = ms.ToArray();
                    }

                    result = ONC.M(fileData, (int)ms.Length, ref hDocument, 
                        loadOptions);

                    #endregion
                }

                if (result != 0 || hDocument == IntPtr.Zero)
                {
                    return -1;
                }

                result = ONC.R(hDocument, ref pageCount);
                if (result != 0)
                {
                    return -1;
                }

                // With useFirstAvailableFont false, only pages for which ONC.T leaves isEmptyPage
                // false are counted; e.g. 5 pages with 2 flagged give 3.
                if (!useFirstAvailableFont)
                {
                    // filter empty pages
                    int nbPageCount = 0;
                    bool isEmptyPage = false;
                    for (int page = 0; page < pageCount; page++)
                    {
                        result = ONC.T(hDocument, page, ref isEmptyPage);
                        if (result != 0)
                        {
                            return -1;
                        }
                        if (!isEmptyPage)
                        {
                            nbPageCount++;
                        }
                    }
                    pageCount = (short)nbPageCount;
                }

                return pageCount;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                // Runs on every exit, the early -1 returns included, whenever a handle was
                // obtained.
                if (hDocument != IntPtr.Zero)
                {
                    ONC.Q(hDocument);
                }
            }
        }

        /// <summary>
        /// Builds a unique temp file name. The 16 GUID bytes give 24 base64 characters; the last 2
        /// are padding and are cut, leaving 22. Two characters from the resource table are then
        /// replaced, and a suffix from the table is appended. Path.GetTempPath ends with a
        /// separator, so prefix is joined directly.
        /// </summary>
        internal static string GetTempFilePath(string prefix)
        {
            string tempGuid = Convert.ToBase64String(Guid.NewGuid().ToByteArray()); 
            tempGuid = tempGuid.Remove(tempGuid.Length - 2);
            tempGuid = tempGuid.Replace(OfficeResourceHelper.GetString(769), OfficeResourceHelper.GetString(772));
            tempGuid = tempGuid.Replace(OfficeResourceHelper.GetString(775), OfficeResourceHelper.GetString(772));
            return Path.GetTempPath() + prefix + tempGuid + OfficeResourceHelper.GetString(778);
        }

        /// <summary>
        /// A MemoryStream is returned itself, without a copy and with its position untouched. Any
        /// other stream is copied from its current position to the end in 4096-byte chunks, then
        /// rewound so the copy starts at 0.
        /// </summary>
        private MemoryStream ReadToMemoryStream(YDB streamIoInfo)
        {
            if (streamIoInfo.FB is MemoryStream)
            {
                return (MemoryStream)streamIoInfo.FB;
            }

            MemoryStream stream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int bytesRead;
            while ((bytesRead = streamIoInfo.FB.Read(buffer, 0, buffer.Length)) != 0)
            {
                stream.Write(buffer, 0, bytesRead);
            }
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        #region Nested type: EmptyLoader

        /// <summary>
        /// A loader that loads nothing, for formats that need an IOfficeDocumentLoader but have none.
        /// </summary>
        internal class EmptyLoader : IOfficeDocumentLoader
        {
            public EmptyLoader()
            {
            }

            public ImGearDocument Load(byte[] fileInMemory, 
                long fileSize, int startPage, int endPage, long lLoadOptions)
            {
                return null;
            }
        }

        #endregion
    }
}
