using System;
using Teigha.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// Options for saving a CAD page as PDF, put in the page's SaveOptions under the PDF key; the page hands them to
    /// the engine's PDF export (PopulateParams).
    /// </summary>
    public class CADPDFSaveOptions
    {
        /// <summary>The PDF version written, in the order 1.3 to 1.7.</summary>
        public enum PDFVersionOption
        {
            PDFv1_3,
            PDFv1_4,
            PDFv1_5,
            PDFv1_6,
            PDFv1_7,
        }

        /// <summary>How the model is exported: as 2D drawing or as 3D (PRC) content.</summary>
        public enum PRCModeOption
        {
            Disabled2D,
            Enabled3D,
        }

        public PDFVersionOption PDFVersion { get; set; } = PDFVersionOption.PDFv1_5;

        public string Title { get; set; } = "";
        public string Author { get; set; } = "";
        public string Subject { get; set; } = "";
        public string Keywords { get; set; } = "";
        public string Creator { get; set; } = "";
        public string Producer { get; set; } = "";

        /// <summary>Resolution of hatches exported as images.</summary>
        public ushort HatchDPI { get; set; } = 72;

        /// <summary>Resolution of the geometry.</summary>
        public ushort GeometryDPI { get; set; } = 600;

        public PRCModeOption PRCMode { get; set; } = PRCModeOption.Disabled2D;
        public bool PRCAllInSingleView { get; set; }
        public bool ZoomToExtents { get; set; } = true;
        public bool EmbedFonts { get; set; }
        public bool SHXTextAsGeomtery { get; set; }
        public bool TTFTextAsGeomtery { get; set; }
        public bool OptimizeGeometry { get; set; }
        public bool EnableLayers { get; set; }
        public bool IncludeOffLayers { get; set; }
        public bool UseHLR { get; set; }
        public bool Encoded { get; set; }
        public bool IncludeHyperLinks { get; set; }

        /// <summary>The page background as 0xAARRGGBB.</summary>
        public uint BackgroundColor { get; set; } = 0xFFFFFFFF;

        /// <summary>Hands the options to the engine's export parameters.</summary>
        internal void PopulateParams(PDFExportParams parameters)
        {
            parameters.setVersion((int)PDFVersion);
            parameters.setTitle(Title);
            parameters.setAuthor(Author);
            parameters.setSubject(Subject);
            parameters.setKeywords(Keywords);
            parameters.setCreator(Creator);
            parameters.setProducer(Producer);
            parameters.setHatchDPI(HatchDPI);
            parameters.setGeomDPI(GeometryDPI);
            parameters.setPRCMode((int)PRCMode);
            parameters.setPRCAllInSingleView(PRCAllInSingleView);
            parameters.setZoomToExtents(ZoomToExtents);
            parameters.setEmbedFonts(EmbedFonts);
            parameters.setSHXTextAsGeometry(SHXTextAsGeomtery);
            parameters.setTTFTextAsGeometry(TTFTextAsGeomtery);
            parameters.setOptimizeGeometry(OptimizeGeometry);
            parameters.setEnableLayers(EnableLayers);
            parameters.setIncludeOffLayers(IncludeOffLayers);
            parameters.setUseHLR(UseHLR);
            parameters.setEncoded(Encoded);
            parameters.setIncludeHyperlinks(IncludeHyperLinks);
            parameters.setBackground(BackgroundColor);
        }
    }
}
