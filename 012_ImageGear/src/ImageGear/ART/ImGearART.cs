/*
 * Static entry points that move ART annotation pages in and out of storage and burn them into an
 * image. Saving to a stream dispatches on ImGearARTSaveType to either the legacy binary writer or
 * XML storage. Loading from a stream detects legacy binary, WANG or XML content, and the last two
 * paths return the stream to its starting position. Pages tied to an ImGearPage go into a raster
 * page's metadata tree and userData, or are bound to a vector page, and LoadPage(ImGearPage) reads
 * them back. BurnIn draws the image and its marks into a 24-bit bitmap and returns that as a new
 * raster page.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Xml.Serialization;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Formats.Vector;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
    /// <summary>
    /// Allows apps to load, save, and burn-in ART annotations.
    /// </summary>
    public class ImGearART
    {
        #region fields

        internal const string ART30DataKey = "ART30Data";
        internal const string ART30CountKey = "ART30Count";

        // metadata tag that holds the ART data of a raster page
        private const int ART30DataTag = 32932;

        /// <summary>
        /// The component's own strings (captions and messages of its dialogs), read by number.
        /// </summary>
        internal static readonly LocalStrings Local = new LocalStrings();

        /// <summary>
        /// String table read by number; the texts are hidden, so each number answers its token "#n".
        /// </summary>
        internal sealed class LocalStrings
        {
            internal string this[int index]
            {
                get { return "#" + index; }
            }
        }

        #endregion fields

        #region construction/destruction

        /// <summary>
        /// Default constructor
        /// </summary>
        internal ImGearART()
        {
            LicenseRead();
        }

        #endregion construction/destruction

        #region public

        #region properties

        /// <summary>
        /// Static backing fields, so each setting applies to every page in the application domain
        /// rather than to one instance.
        /// </summary>
        static private bool s_bDisablePPM = false;
        static private bool s_bAppearanceMode = false;
        static private bool s_bRulerAppearanceMode = false;
        static private bool s_bFontScaling = false;

        /// <summary>
        /// Gets or sets a Boolean specifying whether to write out ART files in PPM format. A PPM-format
        /// ART file enables simple viewers to display stamp marks. The default value of DisablePPM is false.
        /// </summary>
        public static bool DisablePPM
        {
            set { s_bDisablePPM = value; }
            get { return s_bDisablePPM; }
        }

        /// <summary>
        /// Enables the pre-ImageGear 16.0 way of scaling font size on the image resolution rather than on the screen resolution.
        /// </summary>
        public static bool IsLegacyFontScalingEnabled
        {
            set { s_bFontScaling = value; }
            get { return s_bFontScaling; }
        }

        /// <summary>
        /// Gets or sets a Boolean specifying whether annotations should be rendered according to legacy(pre-ImageGear 14.1) appearance mode.
        /// </summary>
        public static bool IsLegacyAppearanceModeEnabled
        {
            set { s_bAppearanceMode = value; }
            get { return s_bAppearanceMode; }
        }

        /// <summary>
        /// Gets or sets a Boolean specifying whether ruler annotations should be rendered according to legacy(pre-ImageGear 14.1) appearance mode.
        /// </summary>
        public static bool IsLegacyRulerAppearanceModeEnabled
        {
            set { s_bRulerAppearanceMode = value; }
            get { return s_bRulerAppearanceMode; }
        }

        #endregion properties

        #region methods


        #region internal

        static internal ART30.Annotation.FrmMarginSetup CreateMarginDialog(IImGearARTActions actions)
        {
            return new ART30.Annotation.FrmMarginSetup();
        }

        /// <summary>
        /// Creates a font whose size is emSize in world units, reads its LOGFONT height, and scales
        /// that height by horzRes / imgWidth. Example: lfHeight 40, horzRes 300, imgWidth 600 gives
        /// 300 * 40 / 600 = 20. The height is used with whatever sign ToLogFont returns.
        /// </summary>
        static internal float ConvertToPixels(string fontName, float emSize, float horzRes, float imgWidth)
        {
            Font font = new Font(fontName, emSize, GraphicsUnit.World);

            ART30.WindowsAPI.LOGFONT lf = new ART30.WindowsAPI.LOGFONT();

            font.ToLogFont(lf);
            return horzRes * lf.lfHeight / imgWidth;
        }

        /// <summary>
        /// Works in the opposite direction to ConvertToPixels. emSize, truncated to an int, becomes
        /// the LOGFONT height, a font is made from it, and the result is imgWidth * font.Size /
        /// horzRes. Example: font.Size 20, imgWidth 600, horzRes 300 gives 40.
        /// </summary>
        static internal float ScaleFontSize(string fontName, float emSize, float horzRes, float imgWidth)
        {
            ART30.WindowsAPI.LOGFONT lf = new ART30.WindowsAPI.LOGFONT();
            lf.lfHeight = (int)emSize;
            lf.lfFaceName = fontName;

            Font font = null;
            try
            {
                font = ART30.WindowsAPI.LogFonts.FromLogFont(lf);
            }
            catch (Exception)
            {
                // If the requested face makes font creation throw, the call is retried once with a
                // face name taken from the resource strings; a second failure propagates to the
                // caller.
                lf.lfFaceName = ImGearResources.GetImGearString(2448);
                font = ART30.WindowsAPI.LogFonts.FromLogFont(lf);
            }

            return imgWidth * font.Size / horzRes;
        }

        static internal void LicenseRead()
        {
            ImGearLicense.CheckFeature(ImGearLicenseFeature.ART, ImGearResources.GetImGearString(2726));
        }

        /// <summary>The licence feature check a new mark runs (LicenseRead).</summary>
        static internal void GlobalInitialize()
        {
            LicenseRead();
        }

        /// <summary>The licence feature check a page runs before it takes a mark (LicenseRead).</summary>
        static internal void CheckEval()
        {
            LicenseRead();
        }

        #endregion internal

        #region public

        /// <summary>
        /// Writes one page in the chosen format. A type value not listed in the switch writes
        /// nothing, but the page is still flagged as unchanged afterwards.
        /// </summary>
        public static void SavePage(
            ImGearARTPage artPage,
            Stream stream,
            int pageNumber,
            ImGearSavingModes saveMode,
            ImGearARTSaveType type)
        {

            switch (type)
            {
                case ImGearARTSaveType.LEGACY:
                case ImGearARTSaveType.WANG:
                    // LEGACY and WANG share the legacy binary writer, and only WANG sets its
                    // compress argument.
                    SavePageLegacy(artPage, stream, pageNumber, saveMode, ImGearARTSaveType.WANG == type);
                    break;
                case ImGearARTSaveType.XML:
                    new A.ArtXmlStorage().SavePage(artPage, stream, saveMode, pageNumber);
                    break;
            }
            artPage.MarksChangedNoAccessCheck = false;
        }


        /// <summary>
        /// Legacy binary is tested first, and its loader is called without restoring the stream
        /// position. The WANG and XML paths put the position back where it started.
        /// </summary>
        public static ImGearARTPage LoadPage(Stream stream, int pageNumber)
        {
            if (A.ARTReader.IsValidDataStream(stream))
            {
                return LoadPageLegacy(stream, pageNumber);
            }
            else
            {
                ImGearARTPage artPage = null;

                // reposition the stream when exiting the function
                long pos = stream.Position;

                if (ART30.WANG.PageSerializer.IsWangPage(stream))
                {
                    ART30.WANG.PageSerializer ps = new ART30.WANG.PageSerializer();
                    artPage = ps.LoadPage(stream, pageNumber);
                }
                else
                {
                    artPage = new A.ArtXmlStorage().LoadPage(stream, pageNumber);
                }

                stream.Position = pos;

                return artPage;
            }
        }

        /// <summary>
        /// Same dispatch as the two-argument overload, but events are handed to the WANG or XML
        /// loader; the legacy path never receives them. The finally block restores the position
        /// even if loading throws.
        /// </summary>
        public static ImGearARTPage LoadPage(Stream stream, int pageNumber, ImGearARTLoadEvents events)
        {
            if (A.ARTReader.IsValidDataStream(stream))
            {
                return LoadPageLegacy(stream, pageNumber);
            }
            else
            {
                // reposition the stream when exiting the function
                long pos = stream.Position;
                try
                {
                    if (ART30.WANG.PageSerializer.IsWangPage(stream))
                    {
                        ART30.WANG.PageSerializer ps = new ART30.WANG.PageSerializer();
                        ps.LoadEvents = events;
                        ImGearARTPage artPage = ps.LoadPage(stream, pageNumber);
                        return artPage;
                    }
                    else
                    {
                        A.ArtXmlStorage ps = new A.ArtXmlStorage();
                        ps.LoadEvents = events;
                        return ps.LoadPage(stream, pageNumber);
                    }	
                }
                finally {
                    stream.Position = pos;
                }     
            }
        }
        #endregion public

        #region private

        /// <summary>
        /// Rebuilds a multi-page legacy file around one page. The new page is exported into a
        /// memory buffer and any trailing pages of the existing file are copied after it. The
        /// buffer is then written just past the pages kept at the front, and finally the page count
        /// is updated. A pagesCountToLoad of -1 makes the copy loop run zero times.
        /// </summary>
        static internal void SavePageLegacy(
            ImGearARTPage artPage,
            Stream stream,
            int pageNumber,
            ImGearSavingModes saveMode,
            bool compress
            )
        {
            long initStreamPos = stream.Position;

            // Holds the existing file's page offsets, sizes and count, and is read before anything
            // is written. Null is treated as a file with no pages.
            A.ARTReader.ImageListInfo reader = A.ARTReader.GetImageListInfo(stream);

            int first = 0;
            int pagesCountToKeep = -1;
            int firstPageToLoad = 0;
            int pagesCountToLoad = -1;

            // Example with a 5-page file and pageNumber 2. REPLACE keeps pages 0 and 1, drops page
            // 2 and copies pages 3 and 4 (firstPageToLoad 3, count 2). INSERT keeps 0 and 1 and
            // copies 2 to 4 (count 3). APPEND keeps all 5 and copies none. OVERWRITE keeps and
            // copies nothing, so the file ends up holding only the new page.
            switch (saveMode)
            {
                case ImGearSavingModes.OVERWRITE:
                    {
                        pagesCountToKeep = -1;
                        pagesCountToLoad = -1;
                        break;
                    }
                case ImGearSavingModes.REPLACE:
                    {
                        if (reader != null && pageNumber < reader.Length)
                        {
                            first = 0;
                            pagesCountToKeep = pageNumber - first;
                            firstPageToLoad = pagesCountToKeep + 1;
                            pagesCountToLoad = reader.Length - firstPageToLoad;
                            break;
                        }
                    }
                    // If pageNumber is at or past the last page, or there is no existing page
                    // list, control falls through to APPEND and the page goes after all existing
                    // ones.
                    goto case ImGearSavingModes.APPEND;
                case ImGearSavingModes.INSERT:
                    {
                        if (reader != null && pageNumber < reader.Length)
                        {
                            first = 0;
                            pagesCountToKeep = pageNumber - first;
                            firstPageToLoad = pagesCountToKeep;
                            pagesCountToLoad = reader.Length - firstPageToLoad;
                            break;
                        }
                    }
                    goto case ImGearSavingModes.APPEND;
                case ImGearSavingModes.APPEND:
                    {
                        int count = (reader != null) ? reader.Length : 0;

                        first = 0;
                        pagesCountToKeep = count;
                        firstPageToLoad = pagesCountToKeep;
                        pagesCountToLoad = -1;
                        break;
                    }
            }

            A.ARTReader img = new A.ARTReader();
            MemoryStream imageStream = new MemoryStream();

            // save what we need
            img.ExportARTFile(artPage, imageStream, 0, saveMode, compress);

            int resultingPageCount = 1; // saved page above

            // loading the pages that follow the saved one
            for (int i = 0; i < pagesCountToLoad; ++i)
            {
                int pageIndex = firstPageToLoad + i;
                // Trailing pages are copied from their old offsets into the buffer before the
                // stream is written, because the rewrite can land over their old bytes.
                int offset = reader.offsetInLocationArray[pageIndex];
                byte[] loaded = new byte[reader.sizeArray[pageIndex]];

                stream.Position = offset;
                int cb = stream.Read(loaded, 0, loaded.Length);
                imageStream.Write(loaded, 0, loaded.Length);

                ++resultingPageCount;
            }

            int binaryWritten = 0;

            stream.Position = initStreamPos;

            // placing leading
            if (pagesCountToKeep > 0)
            {
                // Kept pages stay where they are, and writing resumes at the end of the last one.
                // Example: offset 1000 plus size 200 puts the new data at 1200.
                int lastPageIndex = first + pagesCountToKeep - 1;
                int endOfLastPage = reader.offsetInLocationArray[lastPageIndex] + reader.sizeArray[lastPageIndex];
                stream.Position = endOfLastPage;
                binaryWritten += pagesCountToKeep;
            }

            // writing all we loaded
            byte[] buffer = new byte[4096];
            // The buffer's position equals the number of bytes written to it, so it is taken as
            // the copy length before rewinding to 0.
            long lengthToCopy = imageStream.Position;
            imageStream.Position = 0;
            while (lengthToCopy > 0)
            {
                int cb = imageStream.Read(buffer, 0, buffer.Length);
                stream.Write(buffer, 0, cb);
                lengthToCopy -= cb;
            }

            // Total = kept pages + the new page + copied trailing pages; for the REPLACE example
            // that is 2 + 1 + 2 = 5.
            binaryWritten += resultingPageCount;

            // save the stream position
            long currentPosition = stream.Position;

            // update page count
            stream.Position = initStreamPos;
            // The count is written with the stream back at the file's start position, only once
            // the final total is known. The position is then restored to the end of the written
            // data.
            A.ARTReader.SetMaxNoAnnoPages(stream, binaryWritten);

            // restore the stream position
            stream.Position = currentPosition;
        }

        /// <summary>
        /// Imports the numbered page from a legacy binary stream into a new page. The changed flag
        /// is then cleared so that a freshly loaded page does not report modifications.
        /// </summary>
        static internal ImGearARTPage LoadPageLegacy(
            Stream stream,
            int pageNumber)
        {
            A.ARTReader img = new A.ARTReader();
            ImGearARTPage artPage = new ImGearARTPage();

            img.ImportARTFile(artPage, stream, pageNumber);
            artPage.MarksChangedNoAccessCheck = false;

            return artPage;
        }

        /// <summary>
        /// For a raster page, the exported ART data becomes a UINT8 metadata leaf under
        /// ART30DataTag, and userData receives the result of A.F.CreateXMLPage. For a vector page,
        /// Bind is given two values built from the ART page instead. Other page types get nothing,
        /// but the changed flag is still cleared.
        /// </summary>
        public static void SavePage(
            ImGearARTPage artPage,
            ImGearPage page
            )
        {
            ImGearMetadataFormats metaDataFormat = 0;
            object data = null;
            int metadataTag = 0;
            if (page is ImGearRasterPage)
            {
                A.VDB stream = A.VDB.ZB();

                A.ARTReader img = new A.ARTReader();
                img.ExportINFOBlockInfo(artPage, stream, null, false);
                stream.OB(0, A.RDB.End);
                int streamLength = (int)stream.GB;
                stream.OB(0, A.RDB.Begin);

                byte[] buffer = stream.LC(streamLength);

                metaDataFormat = ImGearMetadataFormats.UNKNOWN;
                data = buffer;
                metadataTag = ART30DataTag;
                ImGearMetadataNode node = page.Metadata.Child;
                // The leaf is stored only when the first child of the metadata exists and is a
                // tree. Otherwise the exported bytes are dropped, but userData is still set.
                if (node != null)
                {
                    if (node is ImGearMetadataTree)
                    {
                        ImGearMetadataTree metaTree = (ImGearMetadataTree)node;
                        // Removing the old leaf first means saving the same page twice leaves only
                        // one leaf for the tag.
                        metaTree.Children.Remove(metadataTag);
                        ImGearMetadataLeaf newLeaf = new ImGearMetadataLeaf(
                            metaDataFormat, metadataTag, data, ImGearNativeDataTypes.UINT8, false);
                        metaTree.Children.Add(newLeaf);
                    }
                }

                page.userData = A.F.CreateXMLPage(artPage);
            }
            else if (page is ImGearVectorPage)
            {
                ((ImGearVectorPage)page).Bind(
                    A.F.CreateXMLPage(artPage),
                    A.F.CreateColorPage(artPage));
            }

            artPage.MarksChangedNoAccessCheck = false;
        }

        /// <summary>
        /// Returns null when there is no metadata tree, or when the tree has neither an ART leaf
        /// nor usable vector user data. A page that is found gets MarksChanged cleared, whereas the
        /// save and legacy load paths set MarksChangedNoAccessCheck.
        /// </summary>
        public static ImGearARTPage LoadPage(ImGearPage page)
        {
            ImGearARTPage artPage = null;

            ImGearMetadataNode node = page.Metadata.Child;
            if (node != null)
            {
                if (node is ImGearMetadataTree)
                {
                    ImGearMetadataTree metaTree = (ImGearMetadataTree)node;
                    ImGearMetadataNode leaf = metaTree.Children.LookUp(ART30DataTag);
                    // An ART leaf is imported whatever the page type; for a page that is not
                    // raster, the raster argument is passed as null.
                    if (leaf != null && leaf is ImGearMetadataLeaf)
                    {
                        byte[] data = (byte[])((ImGearMetadataLeaf)leaf).Data;
                        A.VDB stream = A.VDB.YB(data, 0, data.Length, A.TDB.Read);

                        A.ARTReader img = new A.ARTReader();
                        artPage = new ImGearARTPage();
                        ImGearRasterPage rasterPage = null;
                        if (page is ImGearRasterPage)
                        {
                            rasterPage = page as ImGearRasterPage;
                        }
                        img.ImportINFOBlock(artPage, stream, (int)stream.JB, null, rasterPage);
                    }
                    else if (page is ImGearVectorPage)
                    {
                        object xmlMarkList = ((ImGearVectorPage)page).GetUserData();
                        if (xmlMarkList is ImageGear.ART.XML.ImGearARTPageXML)
                        {
                            artPage = new A.F().CreateARTPageBase((ImageGear.ART.XML.ImGearARTPageXML)xmlMarkList);
                        }
                    }
                }
            }
            if (artPage != null)
            {
                artPage.MarksChanged = false;
            }
            return artPage;
        }

        // Burn-in functions

        public static ImGearPage BurnIn(
            ImGearPage page,
            ImGearARTPage artPage,
            ImGearARTBurnInOptions burnOptions,
            int[] groupIndexes)
        {
            // Renders into a 24-bit bitmap the size of the page's DIB. The bitmap is cleared to
            // black, the page image is drawn unless BLACK_DRAFT is set, the selected mark groups
            // are burned in, and the bitmap becomes a new raster page. An ArgumentException from
            // the Bitmap constructor is rethrown as OutOfMemoryException, the same as a real
            // out-of-memory failure.
            int imgWidth = page.DIB.Width;
            int imgHeight = page.DIB.Height;
            Bitmap bitmap = null;
            try
            {
                bitmap = new Bitmap(imgWidth, imgHeight, PixelFormat.Format24bppRgb);
            }
            catch (OutOfMemoryException _e)
            {
                throw new OutOfMemoryException(ImGearResources.GetImGearString(2479), _e);
            }
            catch (ArgumentException _e)
            {
                throw new OutOfMemoryException(ImGearResources.GetImGearString(2479), _e);
            }
            catch (Exception _e)
            {
                // Any other failure is reported through ImGearException.Throw with a miscellaneous
                // error code and a resource string as its message.
                ImGearException.Throw(ImGearErrorCodes.E_MISC_ERROR, ImGearResources.GetImGearString(2570), _e);
            }

            Graphics graphics = Graphics.FromImage(bitmap);
            // With BLACK_DRAFT set the image is not drawn, so the marks are burned onto this black
            // background.
            graphics.Clear(Color.Black);

            ImGearPageDisplay display = new ImGearPageDisplay();
            display.Page = page;
            display.Layout.UseImageResolution = false;
            display.UseLegacyAnnoSettings = true;

            // Its client rectangle is exactly the image at the origin, so the display draws the
            // full page into the bitmap.
            IImGearScrollableView view = new ScrollableView(imgWidth, imgHeight);
            try
            {
                if ((ImGearARTBurnInOptions.BLACK_DRAFT & burnOptions) == 0)
                    display.Draw(view, graphics);
            }
            catch (OutOfMemoryException _e)
            {
                throw new OutOfMemoryException(ImGearResources.GetImGearString(2479), _e);
            }
            catch (ArgumentException _e)
            {
                throw new OutOfMemoryException(ImGearResources.GetImGearString(2479), _e);
            }
            catch (Exception _e)
            {
                ImGearException.Throw(ImGearErrorCodes.E_MISC_ERROR, ImGearResources.GetImGearString(2570), _e);
            }

            A.HAB drawingObject = new A.HAB(graphics, view);
            drawingObject.AB = bitmap;
            // burnOptions and groupIndexes pass through unchanged; BurnInMarks draws onto the same
            // bitmap and view the image was rendered with.
            artPage.BurnInMarks(page, bitmap, view, display, drawingObject, burnOptions, groupIndexes);

            ImGearPage pageRet = (ImGearPage)ImGearRasterPage.CreateFromImage(bitmap);
            // The new page takes the source page's resolution, because the bitmap it was created
            // from carries only pixels.
            pageRet.DIB.ImageResolution = page.DIB.ImageResolution;

            return pageRet;
        }

        #endregion private

        #endregion methods

        #endregion public

        #region nested classes

        /// <summary>
        /// Fixed view for off-screen rendering. Scroll bars report hidden and disabled, the scroll
        /// setters do nothing, and only ClientRectangle carries real data.
        /// </summary>
        private class ScrollableView : IImGearScrollableView
        {
            public ImGearRectangle m_ClientRectangle;

            public ScrollableView(int width, int height)
            {
                m_ClientRectangle = new ImGearRectangle(0, 0, width, height);
            }

            // IImGearScrollableView methods
            public void GetScrollParams(ImGearScrollBarType sbType, ref ImGearScrollInfo SI)
            {
            }

            public void SetScrollParams(ImGearScrollBarType sbType, ImGearScrollInfo SI, bool bReadraw)
            {
            }

            public bool IsScrollBarVisible(ImGearScrollBarType sbType)
            {
                return false;
            }

            public bool IsScrollBarEnabled(ImGearScrollBarType sbType)
            {
                return false;
            }

            public void ShowScrollBar(ImGearScrollBarType sbType, bool bState)
            {
            }

            public void EnableScrollBar(ImGearScrollBarType sbType, bool bState)
            {
            }

            public ImGearSize GetScrollBarDimensions(ImGearScrollBarType sbType)
            {
                // Zero dimensions, consistent with IsScrollBarVisible returning false.
                return new ImGearSize();
            }

            // IImGearScrollableView properties
            public ImGearRectangle ClientRectangle
            {
                get { return m_ClientRectangle; }
            }
        }

        #endregion nested classes
    }
}
