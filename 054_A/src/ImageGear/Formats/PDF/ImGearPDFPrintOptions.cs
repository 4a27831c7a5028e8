using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Options of printing a document, and of writing it as PostScript: page range, fitting, PostScript level and
    /// type, qualities, font embedding, image handling, and the stream the output goes to.
    /// </summary>
    public class ImGearPDFPrintOptions
    {
        /// <summary>First page to print, zero-based.</summary>
        public int StartPage { get; set; }

        /// <summary>Last page to print, zero-based; -1 for the last page of the document.</summary>
        public int EndPage { get; set; } = -1;

        public bool ShrinkToFit { get; set; }

        /// <summary>True when the output may hold binary data.</summary>
        public bool BinaryOK { get; set; }

        private ImGearPSLevel postScriptLevel = ImGearPSLevel.LEVEL_2;
        private ImGearPSType postScriptType = ImGearPSType.POSTSCRIPT;
        private global::Core.Quality transparencyQuality;
        private global::Core.Quality gradientQuality;
        private global::Core.Quality shadingQuality;
        private global::Core.Quality imageQuality;
        private global::Core.Quality lineArtQuality;
        private global::Core.Quality textQuality;
        private global::Core.Quality fontQuality;
        private global::Core.Quality patternQuality;
        private bool embedFonts;
        private bool embedType1;
        private bool embedTrueType;
        private bool downloadFonts;
        private bool colorAsGray;
        private bool addBlackWhite;
        private bool highQuality;
        private bool highResolution;
        private bool postScriptComments;
        private bool ignoreExtendedGState;
        private bool outputIntents;
        private bool textAsText;
        private bool softenRle;
        private bool softenInverted;
        private bool softenMonochrome;
        private bool rleWithIndexed;
        private bool bmpWithIndexed;
        private bool gifWithIndexed;
        private bool tiffWithIndexed;
        private bool plainText;
        private float scale = 100f;
        private global::Core.ToggleState pageCallback;
        private ImGearPDFStream outputStream;

        internal void SetPostScriptLevel(ImGearPSLevel value) { postScriptLevel = value; }
        internal void SetPostScriptType(ImGearPSType value) { postScriptType = value; }
        internal void SetTransparencyQuality(global::Core.Quality value) { transparencyQuality = value; }
        internal void SetGradientQuality(global::Core.Quality value) { gradientQuality = value; }
        internal void SetShadingQuality(global::Core.Quality value) { shadingQuality = value; }
        internal void SetImageQuality(global::Core.Quality value) { imageQuality = value; }
        internal void SetLineArtQuality(global::Core.Quality value) { lineArtQuality = value; }
        internal void SetTextQuality(global::Core.Quality value) { textQuality = value; }
        internal void SetFontQuality(global::Core.Quality value) { fontQuality = value; }
        internal void SetPatternQuality(global::Core.Quality value) { patternQuality = value; }
        internal void SetEmbedFonts(bool value) { embedFonts = value; }
        internal void SetEmbedType1(bool value) { embedType1 = value; }
        internal void SetEmbedTrueType(bool value) { embedTrueType = value; }
        internal void SetDownloadFonts(bool value) { downloadFonts = value; }
        internal void SetColorAsGray(bool value) { colorAsGray = value; }
        internal void SetAddBlackWhite(bool value) { addBlackWhite = value; }
        internal void SetHighQuality(bool value) { highQuality = value; }
        internal void SetHighResolution(bool value) { highResolution = value; }
        internal void SetPostScriptComments(bool value) { postScriptComments = value; }
        internal void SetIgnoreExtendedGState(bool value) { ignoreExtendedGState = value; }
        internal void SetOutputIntents(bool value) { outputIntents = value; }
        internal void SetTextAsText(bool value) { textAsText = value; }
        internal void SetSoftenRle(bool value) { softenRle = value; }
        internal void SetSoftenInverted(bool value) { softenInverted = value; }
        internal void SetSoftenMonochrome(bool value) { softenMonochrome = value; }
        internal void SetRleWithIndexed(bool value) { rleWithIndexed = value; }
        internal void SetBmpWithIndexed(bool value) { bmpWithIndexed = value; }
        internal void SetGifWithIndexed(bool value) { gifWithIndexed = value; }
        internal void SetTiffWithIndexed(bool value) { tiffWithIndexed = value; }
        internal void SetPlainText(bool value) { plainText = value; }
        internal void SetScale(float value) { scale = value; }
        internal void SetPageCallback(global::Core.ToggleState value) { pageCallback = value; }
        internal void SetOutputStream(ImGearPDFStream value) { outputStream = value; }

        internal WindowsOptions GetWindowsOptions()
        {
            WindowsOptions options = new WindowsOptions();
            Fill(options);
            return options;
        }

        internal LinuxOptions GetLinuxOptions()
        {
            LinuxOptions options = new LinuxOptions();
            Fill(options);
            return options;
        }

        private void Fill(LinuxOptions options)
        {
            options.StartPage = StartPage;
            options.EndPage = EndPage;
            options.ShrinkToFit = ShrinkToFit;
            options.BinaryOK = BinaryOK;
            options.PostScriptLevel = postScriptLevel;
            options.PostScriptType = postScriptType;
            options.TransparencyQuality = transparencyQuality;
            options.GradientQuality = gradientQuality;
            options.ShadingQuality = shadingQuality;
            options.ImageQuality = imageQuality;
            options.LineArtQuality = lineArtQuality;
            options.TextQuality = textQuality;
            options.FontQuality = fontQuality;
            options.PatternQuality = patternQuality;
            options.EmbedFonts = embedFonts;
            options.EmbedType1 = embedType1;
            options.EmbedTrueType = embedTrueType;
            options.DownloadFonts = downloadFonts;
            options.ColorAsGray = colorAsGray;
            options.AddBlackWhite = addBlackWhite;
            options.HighQuality = highQuality;
            options.HighResolution = highResolution;
            options.PostScriptComments = postScriptComments;
            options.IgnoreExtendedGState = ignoreExtendedGState;
            options.OutputIntents = outputIntents;
            options.TextAsText = textAsText;
            options.SoftenRle = softenRle;
            options.SoftenInverted = softenInverted;
            options.SoftenMonochrome = softenMonochrome;
            options.RleWithIndexed = rleWithIndexed;
            options.BmpWithIndexed = bmpWithIndexed;
            options.GifWithIndexed = gifWithIndexed;
            options.TiffWithIndexed = tiffWithIndexed;
            options.PlainText = plainText;
            options.Scale = scale;
            options.PageCallback = pageCallback;
            options.OutputStream = outputStream == null ? IntPtr.Zero : outputStream.NativeHandle;
        }

        /// <summary>The options as the engine's print entry point reads them on Linux.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class LinuxOptions
        {
            public int StartPage;
            public int EndPage;
            [MarshalAs(UnmanagedType.Bool)] public bool ShrinkToFit;
            [MarshalAs(UnmanagedType.Bool)] public bool BinaryOK;
            public ImGearPSLevel PostScriptLevel;
            public ImGearPSType PostScriptType;
            public global::Core.Quality TransparencyQuality;
            public global::Core.Quality GradientQuality;
            public global::Core.Quality ShadingQuality;
            public global::Core.Quality ImageQuality;
            public global::Core.Quality LineArtQuality;
            public global::Core.Quality TextQuality;
            public global::Core.Quality FontQuality;
            public global::Core.Quality PatternQuality;
            [MarshalAs(UnmanagedType.Bool)] public bool EmbedFonts;
            [MarshalAs(UnmanagedType.Bool)] public bool EmbedType1;
            [MarshalAs(UnmanagedType.Bool)] public bool EmbedTrueType;
            [MarshalAs(UnmanagedType.Bool)] public bool DownloadFonts;
            [MarshalAs(UnmanagedType.Bool)] public bool ColorAsGray;
            [MarshalAs(UnmanagedType.Bool)] public bool AddBlackWhite;
            [MarshalAs(UnmanagedType.Bool)] public bool HighQuality;
            [MarshalAs(UnmanagedType.Bool)] public bool HighResolution;
            [MarshalAs(UnmanagedType.Bool)] public bool PostScriptComments;
            [MarshalAs(UnmanagedType.Bool)] public bool IgnoreExtendedGState;
            [MarshalAs(UnmanagedType.Bool)] public bool OutputIntents;
            [MarshalAs(UnmanagedType.Bool)] public bool TextAsText;
            [MarshalAs(UnmanagedType.Bool)] public bool SoftenRle;
            [MarshalAs(UnmanagedType.Bool)] public bool SoftenInverted;
            [MarshalAs(UnmanagedType.Bool)] public bool SoftenMonochrome;
            [MarshalAs(UnmanagedType.Bool)] public bool RleWithIndexed;
            [MarshalAs(UnmanagedType.Bool)] public bool BmpWithIndexed;
            [MarshalAs(UnmanagedType.Bool)] public bool GifWithIndexed;
            [MarshalAs(UnmanagedType.Bool)] public bool TiffWithIndexed;
            [MarshalAs(UnmanagedType.Bool)] public bool PlainText;
            public float Scale;
            public global::Core.ToggleState PageCallback;
            public IntPtr OutputStream;
        }

        /// <summary>The options as the engine's print entry point reads them on Windows: the same fields.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class WindowsOptions : LinuxOptions
        {
        }
    }
}
