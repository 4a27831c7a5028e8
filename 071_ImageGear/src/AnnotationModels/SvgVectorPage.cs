/*
 * Holds an SVG document as one string and builds that string from raster pages by stacking them
 * top to bottom, each embedded as a base64 PNG image element. FromRasterPage wraps a single page
 * in the array that FromRasterPages takes. The finished markup goes through the constructor into
 * ClearDocument, and WriteTo later writes it out as UTF-8 bytes. ParentPage returns the page
 * itself, which is how the SVG format handler recognizes a page that already carries SVG text.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using ImageGear.Core;
using ImageGear.Formats;
using App.ByteConversion;
using Palettes;
using Resources;

namespace AnnotationModels
{
    internal class SvgVectorPage : ImGearVectorPage
    {
        /// <summary>
        /// Backing field for ClearDocument; its private setter is called only from the constructor,
        /// so the markup does not change for the life of the page.
        /// </summary>
        private String fileContent;

        public SvgVectorPage(String content)
        {
            this.ClearDocument = content;
        }

        public String ClearDocument
        {
            get
            {
                return fileContent;
            }
            private set
            {
                fileContent = value;
            }
        }

        internal override Permissions Capabilities()
        {
                return Permissions.None;
        }

        /// <summary>
        /// Returning itself lets SvgFormatHandler's "ParentPage() as SvgVectorPage" test succeed,
        /// so such a page is saved by writing its stored text directly.
        /// </summary>
        internal override ImGearVectorPage ParentPage()
        {
                return this;
        }
        
        public static Boolean IsSupported(BinaryStream file)
        {
            return false;
        }

        public static SvgVectorPage ReadFrom(BinaryStream file)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.SvgLoadNotImplemented());
            return null;
        }

        public static SvgVectorPage FromRasterPage(ImGearRasterPage image)
        {
            return FromRasterPages(new ImGearRasterPage[] { image });
        }

        public static SvgVectorPage FromRasterPages(ImGearRasterPage[] image)
        {
            // EncodingStringWriter reports UTF-8 instead of StringWriter's UTF-16, so the
            // declaration that WriteStartDocument emits names UTF-8, which matches the bytes
            // WriteTo produces.
            EncodingStringWriter writer = new EncodingStringWriter(System.Text.Encoding.UTF8);
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            xmlSettings.NewLineChars = Environment.NewLine;
            Int32 x = 0;
            Int32 y = 0;
            Int32 startX = x;
            Int32 startY = y;
            Int32 width = 0;
            Int32 height = 0;
            XmlWriter xw = null;
            // The first pass only measures. Pages stack vertically, so height is the sum of the
            // non-null page heights and width is the widest page; for example, pages of 100x50 and
            // 80x30 give width 100 and height 80.
            foreach (ImGearRasterPage image1 in image)
            {
                if (image1 != null)
                {
                    x = startX;
                    y += image1.DIB.Height;
                    height = y - startY;
                    width = Math.Max(width, image1.DIB.Width);                    
                }
            }
            try
            {
                // The root is written only after both sizes are known, because its width and
                // height attributes must come before any child element.
                xw = XmlWriter.Create(writer, xmlSettings);
                xw.WriteStartDocument();
                xw.WriteStartElement(ResourceStrings.SvgElementName(), ResourceStrings.SvgNamespace());
                // Binds XlinkPrefix to XlinkNamespace once on the root element, so the href
                // attributes written below in that namespace can use the prefix.
                xw.WriteAttributeString(ResourceStrings.XmlnsPrefix(), ResourceStrings.XlinkPrefix(), null, ResourceStrings.XlinkNamespace());
                xw.WriteAttributeString(ResourceStrings.WidthAttribute(), width.ToString());
                xw.WriteAttributeString(ResourceStrings.HeightAttribute(), height.ToString());
                // Resets the cursor so the second pass places each image at the offsets the first
                // pass measured.
                x = startX;
                y = startY;
                foreach (ImGearRasterPage image1 in image)
                {
                    if (image1 != null)
                    {
                        x = startX;
                        using (MemoryStream pngContent = new MemoryStream())
                        {
                            // Each page is encoded to PNG in memory as page index 0, then turned
                            // into base64 text for a data URI.
                            ImGearFileFormats.SavePage(image1, pngContent, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PNG, null);
                            String png = Convert.ToBase64String(pngContent.ToArray());                        
                            xw.WriteStartElement(ResourceStrings.ImageElementName());
                            // Offsets equal to 0 are left out. x never moves from startX (0), and
                            // y is 0 only for the first drawn page; with the pages above, the
                            // second image gets y=50 and no x attribute.
                            if (x != 0)
                            {
                                xw.WriteAttributeString(ResourceStrings.XAttribute(), x.ToString());
                            }
                            if (y != 0)
                            {
                                xw.WriteAttributeString(ResourceStrings.YAttribute(), y.ToString());
                            }
                            xw.WriteAttributeString(ResourceStrings.WidthAttribute(), image1.DIB.Width.ToString());
                            xw.WriteAttributeString(ResourceStrings.HeightAttribute(), image1.DIB.Height.ToString());
                            // The href sits in the xlink namespace and holds PngDataUriPrefix
                            // followed by the base64 PNG, so each image travels inside the SVG
                            // text itself.
                            xw.WriteAttributeString(ResourceStrings.XlinkPrefix(), ResourceStrings.HrefAttribute(), ResourceStrings.XlinkNamespace(), ResourceStrings.PngDataUriPrefix() + png);
                            xw.WriteEndElement();
                            y += image1.DIB.Height;
                        }
                    }
                }
                xw.WriteEndElement();
                xw.WriteEndDocument();
                // Flush pushes buffered output into the string writer before ToString reads it.
                // The finally block then disposes the XmlWriter whether or not writing succeeded.
                xw.Flush();
                return new SvgVectorPage(writer.ToString());
            }
            finally
            {
                if (xw != null)
                {
                    xw.Dispose();
                }
            }
        }
        
        public void WriteTo(BinaryStream file)
        {
            // A missing stream, base stream or document text makes this call do nothing, and no
            // error is raised.
            if (file == null ||
                file.BaseStream == null ||
                this.ClearDocument == null)
            {
                return;
            }
            // Encoding.UTF8.GetBytes emits no byte-order mark, so the output starts directly with
            // the XML declaration.
            file.WriteBytes(System.Text.Encoding.UTF8.GetBytes(this.ClearDocument));
        }

        public override ImageGear.Core.ImGearPage Clone()
        {
            return new SvgVectorPage(this.ClearDocument.Clone() as String);
        }

        internal override void SetBounds(IRectangleSource bounds)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.SetBoundsNotImplemented());
        }

        internal override void SetResolution(IFloatProperties resolution)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.SetResolutionNotImplemented());
        }

        internal override void SetRegion(int startXDevice, int startYDevice, int endXDevice, int endYDevice)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.SetRegionNotImplemented());
        }

        internal override void ApplyOptions(IRectangleProperties options)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.ApplyOptionsNotImplemented());
        }

        public override ImGearRasterPage Rasterize()
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.RasterizeNotImplemented());
            return null;
        }

        public override ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.RasterizeNotImplemented());
            return null;
        }

        public ImGearRasterPage RasterizeWithResolution(Double multX, Double multY)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.RasterizeNotImplemented());
            return null;
        }

        public ImGearRasterPage RasterizeRegion(ImGearDoublePoint scrollPosition, ImGearSize size, Double multX, Double multY, Int32 backgroundColor)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.RasterizeNotImplemented());
            return null;
        }

        internal override ImGearRasterPage RasterizeAt(int bitDepth, double multX, double multY)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.RasterizeNotImplemented());
            return null;
        }
    }
}
