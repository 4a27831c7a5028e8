/*
 * Plugs SVG into the format framework. The constructor fills the format identity fields, and
 * loading defers to SvgVectorPage.IsSupported and ReadFrom. When saving, raster pages, whether a
 * single page or a document of them, are converted with SvgVectorPage.FromRasterPage(s) and
 * written. A vector page is written from the SvgVectorPage that its ParentPage returns, and
 * SavePage otherwise hands it to HandlesRegion with the SVG format code. CanSave applies the same
 * page-type checks to decide whether a save can go ahead.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using Palettes;
using AnnotationModels;
using Resources;

namespace ColorTransforms
{
    internal class SvgFormatHandler : FormatBase
    {
        public SvgFormatHandler()
        {
            InitializeValues();
        }

        /// <summary>
        /// Each call returns a new SvgLoadContext, which carries no settings.
        /// </summary>
        public override LoadParameters CreateLoadState()
        {
            return new SvgLoadContext();
        }

        /// <summary>
        /// One SVG string forms one page, so a recognized stream reports one page and any other
        /// stream reports zero.
        /// </summary>
        public override Int32 GetPageCount(BinaryStream file, LoadParameters state)
        {
            if (!this.IsFormat(file))
            {
                return 0;
            }
            return 1;
        }

        public override Boolean IsFormat(BinaryStream file)
        {
            return SvgVectorPage.IsSupported(file);
        }

        public override ImageGear.Core.ImGearPage LoadPage(BinaryStream file, Int32 pageIndex, PageMode pageMode, LoadParameters state)
        {
            return SvgVectorPage.ReadFrom(file);
        }

        public override ImageGear.Core.ImGearRasterPage LoadRasterPage(BinaryStream file, Int32 pageIndex, PageMode pageMode, LoadParameters state)
        {
            return null;
        }
               
        public override ImageGear.Core.ImGearDocument LoadDocument(BinaryStream file, int firstPageIndex, int pagesToLoad, PageMode pageMode, LoadParameters state)
        {
            SvgVectorPage page = SvgVectorPage.ReadFrom(file);
            // A null page from ReadFrom yields no document at all rather than an empty one.
            if (page == null)
            {
                return null;
            }
            ImGearDocument doc = new ImGearDocument();
            doc.Pages.Add(page);
            return doc;
        }
                
        public override Boolean CanSave(ImageGear.Core.ImGearPage page, ImageGear.Formats.ImGearCompressions compression, ImGearSaveOptions saveOptions)
        {
            SvgVectorPage file = null;
            // A raster page is judged by converting it with FromRasterPage, which encodes it as
            // PNG; the page counts as savable when that conversion yields a page.
            if (page is ImGearRasterPage)
            {
                file = SvgVectorPage.FromRasterPage((ImGearRasterPage)page);
            }
            else if (page is ImGearVectorPage)
            {
                // A vector page whose CanSaveAs(SVG) is true is accepted at once; otherwise it
                // counts as savable only when its ParentPage is an SvgVectorPage.
                ImGearVectorPage vectorPage = page as ImGearVectorPage;
                if (vectorPage == null)
                {
                    return false;
                }
                else if (vectorPage.CanSaveAs(ImGearSavingFormats.SVG))
                {
                    return true;
                }
                file = vectorPage.ParentPage() as SvgVectorPage;

            }
            if (file == null)
            {
                return false;
            }
            return true;
        }
                               
        public override void SavePage(ImageGear.Core.ImGearPage page, BinaryStream file, Int32 pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions options, LoadParameters state)
        {
            // Raster pages are checked first because they need converting; the resulting SVG is
            // written straight to the stream.
            if (page is ImGearRasterPage)
            {
                SvgVectorPage.FromRasterPage((ImGearRasterPage)page).WriteTo(file);
                return;
            }
            ImGearVectorPage vectorPage = page as ImGearVectorPage;
            if (vectorPage == null)
            {
                return;
            }
            SvgVectorPage svgFile = vectorPage.ParentPage() as SvgVectorPage;
            if (svgFile != null)
            {
                svgFile.WriteTo(file);
            }
            else
            {
                // A vector page with no SVG text of its own is passed to HandlesRegion, with the
                // saving mode and the SVG format given as integers.
                vectorPage.HandlesRegion(file, pageIndex, (int)savingMode, (int)ImGearSavingFormats.SVG);
            }
        }

        public override void SaveDocument(ImGearDocument document, BinaryStream file, int firstPageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, LoadParameters state)
        {
            // An empty document writes nothing.
            if (document.Pages.Count == 0)
            {
                return;
            }
            // The first page decides the path. In the raster path, pages that are not raster
            // become null entries, which FromRasterPages skips; raster pages of 100x50 and 80x30
            // become one SVG that is 100 wide and 80 high.
            if (document.Pages[0] is ImGearRasterPage)
            {
                ImGearRasterPage[] pages = new ImGearRasterPage[document.Pages.Count];
                for (int i = 0; i < pages.Length; i++)
                {
                    pages[i] = document.Pages[i] as ImGearRasterPage;
                }
                SvgVectorPage.FromRasterPages(pages).WriteTo(file);
                return;
            }
            // In the vector path only the first page is looked at, and it is written only when its
            // ParentPage is an SvgVectorPage.
            ImGearVectorPage vectorPage = document.Pages[0] as ImGearVectorPage;
            if (vectorPage == null)
            {
                return;
            }
            SvgVectorPage svgFile = vectorPage.ParentPage() as SvgVectorPage;
            if (svgFile != null)
            {
                svgFile.WriteTo(file);
                return;
            }
        }


        private void InitializeValues()
        {
            // These are inherited FormatBase fields that identify the format; the constructor sets
            // them before any other member can run.
            formatId = ImGearFormats.SVG;
            formatName = ResourceStrings.SvgFormatName();
            fullFormatName = ResourceStrings.SvgFullFormatName();
            defaultExtension = ResourceStrings.SvgDefaultExtension();
            mimeType = ResourceStrings.SvgMimeType();
        }

        private class SvgLoadContext : LoadParameters
        {
            public SvgLoadContext()
            {
            }
        }          
    }
}
