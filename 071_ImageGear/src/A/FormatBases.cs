namespace A
{
    // The short names under which the other parts derive from the core's format framework. Each
    // is the readable core class it stands for (FormatBase, RasterCodecBase, ...), taken over by
    // derivation, so the framework is built once.

    /// <summary>The format handler base: AnnotationModels.FormatBase.</summary>
    internal abstract class HY : AnnotationModels.FormatBase
    {
        // The short names the parts' format handlers override (JP IsFormat, WO GetPageCount, KP LoadPage,
        // LP LoadRasterPage, MP LoadDocument, NP SavePage, OP SaveDocument, PP CreateLoadState, CP CanSave),
        // on the short-named stream VDB, and the fields A (formatId), B (formatName), C (defaultExtension),
        // D (mimeType), F (fullFormatName).
        public abstract bool JP(VDB A);
        public abstract int WO(VDB A, BY B);
        public abstract ImageGear.Core.ImGearPage KP(VDB A, int B, App.Core.PageMode C, BY D);
        public abstract ImageGear.Core.ImGearRasterPage LP(VDB A, int B, App.Core.PageMode C, BY D);
        public abstract ImageGear.Core.ImGearDocument MP(VDB A, int B, int C, App.Core.PageMode D, BY E);
        public abstract void NP(ImageGear.Core.ImGearPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D,
            ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G);
        public abstract void OP(ImageGear.Core.ImGearDocument A, VDB B, int C, ImageGear.Formats.ImGearCompressions D,
            ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G);
        public abstract BY PP();
        public abstract bool CP(ImageGear.Core.ImGearPage A, ImageGear.Formats.ImGearCompressions B, ImageGear.Formats.ImGearSaveOptions C);

        protected ImageGear.Formats.ImGearFormats A { get { return formatId; } set { formatId = value; } }
        protected string B { get { return formatName; } set { formatName = value; } }
        protected string C { get { return defaultExtension; } set { defaultExtension = value; } }
        protected string D { get { return mimeType; } set { mimeType = value; } }
        protected string F { get { return fullFormatName; } set { fullFormatName = value; } }
        protected ImageGear.Formats.ImGearFormatParameters G { get { return parameters; } }
        protected ImageGear.Formats.ImGearFormatParameters H { get { return saveParameters; } }

        // The short-named reader over the same stream, at the same position.
        static VDB V(Palettes.BinaryStream stream)
        {
            VDB v = VDB.WB(stream.BaseStream());
            v.GB = stream.Position();
            return v;
        }

        // Writes what the short-named writer holds and moves the stream to its end.
        static void W(Palettes.BinaryStream stream, VDB v)
        {
            v.HB();
            stream.Position(v.GB);
        }

        public override bool IsFormat(Palettes.BinaryStream stream) { return JP(V(stream)); }
        public override int GetPageCount(Palettes.BinaryStream stream, App.Core.LoadParameters loadOptions) { return WO(V(stream), (BY)loadOptions); }
        public override ImageGear.Core.ImGearPage LoadPage(Palettes.BinaryStream stream, int pageNumber, App.Core.PageMode allocator, App.Core.LoadParameters loadOptions) { return KP(V(stream), pageNumber, allocator, (BY)loadOptions); }
        public override ImageGear.Core.ImGearRasterPage LoadRasterPage(Palettes.BinaryStream stream, int pageNumber, App.Core.PageMode allocator, App.Core.LoadParameters loadOptions) { return LP(V(stream), pageNumber, allocator, (BY)loadOptions); }
        public override ImageGear.Core.ImGearDocument LoadDocument(Palettes.BinaryStream stream, int firstPage, int lastPage, App.Core.PageMode allocator, App.Core.LoadParameters loadOptions) { return MP(V(stream), firstPage, lastPage, allocator, (BY)loadOptions); }
        public override App.Core.LoadParameters CreateLoadState() { return PP(); }
        public override bool CanSave(ImageGear.Core.ImGearPage page, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions options) { return CP(page, compression, options); }

        public override void SavePage(ImageGear.Core.ImGearPage page, Palettes.BinaryStream stream, int destinationPageNumber, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions saveOptions, App.Core.LoadParameters loadOptions)
        {
            VDB v = V(stream);
            NP(page, v, destinationPageNumber, compression, mode, saveOptions, (BY)loadOptions);
            W(stream, v);
        }

        public override void SaveDocument(ImageGear.Core.ImGearDocument document, Palettes.BinaryStream stream, int lastPage, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions saveOptions, App.Core.LoadParameters loadOptions)
        {
            VDB v = V(stream);
            OP(document, v, lastPage, compression, mode, saveOptions, (BY)loadOptions);
            W(stream, v);
        }
    }

    /// <summary>The raster format base: ColorTransforms.RasterCodecBase.</summary>
    internal abstract class LY : ColorTransforms.RasterCodecBase
    {
        // The short names the parts' raster formats override, on the short-named stream VDB (PP CreateLoadState,
        // JP IsFormat / DetectFormat, WO GetPageCount, RP ReadHeader / ReadHeaderWithState, TP ApplyHeader,
        // UP CreatePage, ZP ReadThumbnailHeader, BQ CreateThumbnailPage, AQ WriteThumbnail, WP SupportsTiling,
        // GQ CreateWriter, EQ SavePage), and the fields A-D, F, G, H as on HY. Formats written on the readable
        // names (059) override those instead; the short ones that stand for abstract readable members are then
        // never called.
        public virtual BY PP() { throw new System.NotImplementedException(); }
        public virtual bool JP(VDB A) { throw new System.NotImplementedException(); }
        public virtual bool JP(VDB A, ref CY B) { return JP(A); }
        public virtual int WO(VDB A, BY B) { throw new System.NotImplementedException(); }
        public virtual IY RP(VDB A, int B, bool C, BY D) { throw new System.NotImplementedException(); }
        public virtual IY RP(VDB A, int B, bool C, BY D, CY E, ImageGear.Formats.ImGearLoadOptions F) { return RP(A, B, C, D); }
        public virtual void TP(ImageGear.Core.ImGearRasterPage A, VDB B, IY C) { throw new System.NotImplementedException(); }
        public virtual ImageGear.Core.ImGearRasterPage UP(IY A) { throw new System.NotImplementedException(); }
        public virtual JY ZP(VDB A, int B, bool C, BY D) { return null; }
        public virtual ImageGear.Core.ImGearRasterPage BQ(JY A) { return null; }
        public virtual void AQ(ImageGear.Core.ImGearRasterPage A, VDB B, JY C) { }
        public virtual bool WP(IY A) { return false; }
        public virtual XY GQ(ImageGear.Core.ImGearRasterPage A, BY B, ImageGear.Formats.ImGearCompressions C, ImageGear.Formats.ImGearSaveOptions D, bool E) { throw new System.NotImplementedException(); }
        public virtual void EQ(ImageGear.Core.ImGearRasterPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D,
            ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G) { throw new System.NotImplementedException(); }

        protected ImageGear.Formats.ImGearFormats A { get { return formatId; } set { formatId = value; } }
        protected string B { get { return formatName; } set { formatName = value; } }
        protected string C { get { return defaultExtension; } set { defaultExtension = value; } }
        protected string D { get { return mimeType; } set { mimeType = value; } }
        protected string F { get { return fullFormatName; } set { fullFormatName = value; } }
        protected ImageGear.Formats.ImGearFormatParameters G { get { return parameters; } }
        protected ImageGear.Formats.ImGearFormatParameters H { get { return saveParameters; } }

        // The short-named reader over the same stream, at the same position.
        static VDB V(Palettes.BinaryStream stream)
        {
            VDB v = VDB.WB(stream.BaseStream());
            v.GB = stream.Position();
            return v;
        }

        // Moves the stream to where the short-named reader or writer stopped (writing what it holds first).
        static void W(Palettes.BinaryStream stream, VDB v)
        {
            v.HB();
            stream.Position(v.GB);
        }

        public override App.Core.LoadParameters CreateLoadState() { return PP(); }
        public override bool IsFormat(Palettes.BinaryStream stream) { VDB v = V(stream); bool r = JP(v); W(stream, v); return r; }
        public override bool DetectFormat(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder info)
        {
            // formats written on the readable names (059) keep the readable detection (IsFormat)
            if (GetType().GetMethod("JP", new System.Type[] { typeof(VDB), typeof(CY).MakeByRefType() }).DeclaringType == typeof(LY))
                return base.DetectFormat(stream, ref info);
            CY c = info as CY;
            if (c == null)
            {
                c = new CY();
                if (info != null) { c.PrimaryHead = info.PrimaryHead; c.SecondaryHead = info.SecondaryHead; }
            }
            VDB v = V(stream);
            bool r = JP(v, ref c);
            W(stream, v);
            info = c;
            return r;
        }
        public override int GetPageCount(Palettes.BinaryStream stream, App.Core.LoadParameters loadOptions) { VDB v = V(stream); int r = WO(v, (BY)loadOptions); W(stream, v); return r; }
        public override App.Core.ImageDataBase ReadHeader(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo)
        { VDB v = V(stream); IY r = RP(v, pageIndex, headerOnly, (BY)paletteInfo); W(stream, v); return r; }
        public override App.Core.ImageDataBase ReadHeaderWithState(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo,
            App.Core.MetadataHeadHolder tiledImageInfo, ImageGear.Formats.ImGearLoadOptions options)
        {
            CY c = tiledImageInfo as CY;
            if (c == null)
            {
                c = new CY();
                if (tiledImageInfo != null) { c.PrimaryHead = tiledImageInfo.PrimaryHead; c.SecondaryHead = tiledImageInfo.SecondaryHead; }
            }
            VDB v = V(stream);
            IY r = RP(v, pageIndex, headerOnly, (BY)paletteInfo, c, options);
            W(stream, v);
            return r;
        }
        public override void ApplyHeader(ImageGear.Core.ImGearRasterPage dataContainer, Palettes.BinaryStream stream, App.Core.ImageDataBase info) { VDB v = V(stream); TP(dataContainer, v, (IY)info); W(stream, v); }
        public override ImageGear.Core.ImGearRasterPage CreatePage(App.Core.ImageDataBase info) { return UP((IY)info); }
        public override Accessors.SharedImageData ReadThumbnailHeader(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo)
        { VDB v = V(stream); JY r = ZP(v, pageIndex, headerOnly, (BY)paletteInfo); W(stream, v); return r; }
        public override ImageGear.Core.ImGearRasterPage CreateThumbnailPage(Accessors.SharedImageData h) { return BQ((JY)h); }
        public override void WriteThumbnail(ImageGear.Core.ImGearRasterPage dataContainer, Palettes.BinaryStream stream, Accessors.SharedImageData h) { VDB v = V(stream); AQ(dataContainer, v, (JY)h); W(stream, v); }
        public override bool SupportsTiling(App.Core.ImageDataBase info) { return WP(info as IY); }
        public override App.Core.ConversionContext CreateWriter(ImageGear.Core.ImGearRasterPage page, App.Core.LoadParameters paletteInfo, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSaveOptions options, bool dataPresent) { return GQ(page, (BY)paletteInfo, compression, options, dataPresent); }
        public override void SavePage(ImageGear.Core.ImGearRasterPage page, Palettes.BinaryStream stream, int page_index, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions options, App.Core.LoadParameters paletteInfo)
        { VDB v = V(stream); EQ(page, v, page_index, compression, mode, options, (BY)paletteInfo); W(stream, v); }
    }

    /// <summary>A page's header data: App.Core.ImageDataBase.</summary>
    internal abstract class IY : App.Core.ImageDataBase
    {
        /// <summary>The page's compression, under the short name the format parts override (ZK).</summary>
        public override ImageGear.Formats.ImGearCompressions Compression { get { return ZK; } }
        public virtual ImageGear.Formats.ImGearCompressions ZK { get { throw new System.NotImplementedException(); } }

        /// <summary>The page's metadata tree, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearMetadataTree AL { get { return metadata; } set { metadata = value; } }

        /// <summary>The page's palette, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearRGBQuad[] CL { get { return palette; } set { palette = value; } }
    }

    /// <summary>Thumbnail and embedded-image header data: Accessors.SharedImageData.</summary>
    internal abstract class JY : Accessors.SharedImageData
    {
        /// <summary>The compression, under the short name the format parts override (ZK).</summary>
        public override ImageGear.Formats.ImGearCompressions Compression { get { return ZK; } }
        public virtual ImageGear.Formats.ImGearCompressions ZK { get { throw new System.NotImplementedException(); } }
    }

    /// <summary>A document's page offsets and metadata: App.Core.PageIndex.</summary>
    internal abstract class KY : App.Core.PageIndex
    {
    }

    /// <summary>The metadata heads found while detecting a format: App.Core.MetadataHeadHolder.</summary>
    internal class CY : App.Core.MetadataHeadHolder
    {
        /// <summary>The primary head, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearMetadataHead A { get { return PrimaryHead; } set { PrimaryHead = value; } }
    }

    /// <summary>The conversion a page needs before it is saved: App.Core.ConversionContext.</summary>
    internal class XY : App.Core.ConversionContext
    {
    }

    /// <summary>A format's load and save parameters: App.Core.LoadParameters.</summary>
    internal class BY : App.Core.LoadParameters
    {
    }
}

namespace A
{
    /// <summary>A strip decoder: App.ByteConversion.ScanlineDecoder.</summary>
    internal abstract class TZ : App.ByteConversion.ScanlineDecoder
    {
    }

    /// <summary>The PackBits decoder base: Annotations.Model.PackBitsDecoderBase.</summary>
    internal abstract class KZ : Annotations.Model.PackBitsDecoderBase
    {
        protected KZ(bool monoChrome)
            : base(monoChrome)
        {
        }
    }
}
