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

        // The short names of the metadata members and the detailed detection (EP WriteMetadata, FP ReadMetadata,
        // GP ReadPageMetadata, HP CopyMetadata, IP CopyPageMetadata, JP LoadDetailed); left alone they do what the
        // core's readable members do.
        public virtual void EP(VDB A, VDB B, ImageGear.Core.ImGearMetadataHead C) { ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI()); }
        public virtual ImageGear.Core.ImGearMetadataHead FP(VDB A, ImageGear.Formats.ImGearLoadOptions B) { return new ImageGear.Core.ImGearMetadataHead(); }
        public virtual ImageGear.Core.ImGearMetadataHead GP(VDB A, int B, ImageGear.Formats.ImGearLoadOptions C)
        {
            if (B < 0)
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PAGE_NOT_PRESENT, Resources.ResourceStrings.Si());
            return new ImageGear.Core.ImGearMetadataHead();
        }
        public virtual void HP(VDB A, VDB B, ImageGear.Core.ImGearMetadataHead C) { ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI()); }
        public virtual void IP(VDB A, VDB B, ImageGear.Core.ImGearMetadataHead C, int D) { ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI()); }
        public virtual bool JP(VDB A, ref CY B, BY C, ImageGear.Formats.ImGearLoadOptions D) { detectNotOverridden = true; return false; }

        // Set by the default JP(VDB, ref CY, ...): the format does not override it, so the core's detection runs.
        bool detectNotOverridden;

        public override bool LoadDetailed(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder info, App.Core.LoadParameters readParams, ImageGear.Formats.ImGearLoadOptions loadOptions)
        {
            CY c = info as CY ?? new CY();
            detectNotOverridden = false;
            bool result = JP(V(stream), ref c, (BY)readParams, loadOptions);
            if (detectNotOverridden)
                return base.LoadDetailed(stream, ref info, readParams, loadOptions);
            if (info == null || info is CY)
                info = c;
            return result;
        }

        public override void WriteMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata)
        {
            VDB v = V(reader);
            EP(V(stream), v, metadata);
            W(reader, v);
        }
        public override ImageGear.Core.ImGearMetadataHead ReadMetadata(Palettes.BinaryStream stream, ImageGear.Formats.ImGearLoadOptions loadOptions) { return FP(V(stream), loadOptions); }
        public override ImageGear.Core.ImGearMetadataHead ReadPageMetadata(Palettes.BinaryStream stream, int pageNumber, ImageGear.Formats.ImGearLoadOptions loadOptions) { return GP(V(stream), pageNumber, loadOptions); }
        public override void CopyMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata)
        {
            VDB v = V(reader);
            HP(V(stream), v, metadata);
            W(reader, v);
        }
        public override void CopyPageMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata, int pageNo)
        {
            VDB v = V(reader);
            IP(V(stream), v, metadata, pageNo);
            W(reader, v);
        }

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
    internal abstract partial class LY : ColorTransforms.RasterCodecBase
    {
        // The detailed detection (JP with the metadata holder: LoadDetailed) and the header read with state (RP with
        // six arguments: ReadHeaderWithState) under their short names; the other short names are in FormatBases.Raster.cs.
        // JP with the metadata holder only (DetectFormat) is the same detection without the load state and options.
        public virtual bool JP(VDB A, ref CY B, BY C, ImageGear.Formats.ImGearLoadOptions D) { return JP(A, ref B); }
        public virtual bool JP(VDB A, ref CY B) { detectNotOverridden = true; return false; }
        public virtual IY RP(VDB A, int B, bool C, BY D, CY E, ImageGear.Formats.ImGearLoadOptions F) { return RP(A, B, C, D); }
        // WP: SupportsTiling.
        public virtual bool WP(IY A) { return false; }
        public override bool SupportsTiling(App.Core.ImageDataBase info) { return WP(info as IY); }

        // Set by the default JP(VDB, ref CY, ...): the format does not override it, so the core's detection runs.
        bool detectNotOverridden;

        public override bool LoadDetailed(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder info, App.Core.LoadParameters readParams, ImageGear.Formats.ImGearLoadOptions loadOptions)
        {
            CY c = CY.Of(info);
            detectNotOverridden = false;
            bool result = JP(V(stream), ref c, (BY)readParams, loadOptions);
            if (detectNotOverridden)
                return base.LoadDetailed(stream, ref info, readParams, loadOptions);
            info = c;
            return result;
        }

        public override App.Core.ImageDataBase ReadHeaderWithState(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo, App.Core.MetadataHeadHolder tiledImageInfo, ImageGear.Formats.ImGearLoadOptions options)
        {
            VDB v = V(stream);
            IY info = RP(v, pageIndex, headerOnly, (BY)paletteInfo, CY.Of(tiledImageInfo), options);
            R(stream, v);
            return info;
        }
    }

    /// <summary>A page's header data: App.Core.ImageDataBase.</summary>
    internal abstract partial class IY : App.Core.ImageDataBase
    {
        /// <summary>The page's metadata tree, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearMetadataTree AL { get { return metadata; } set { metadata = value; } }

        /// <summary>The same metadata tree, under the second short name the camera RAW formats (069) set it by.</summary>
        internal ImageGear.Core.ImGearMetadataTree B { get { return metadata; } set { metadata = value; } }

        /// <summary>The page's palette, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearRGBQuad[] CL { get { return palette; } set { palette = value; } }

    }

    /// <summary>Thumbnail and embedded-image header data: Accessors.SharedImageData.</summary>
    internal abstract partial class JY : Accessors.SharedImageData
    {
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

        /// <summary>The holder the core hands in, as the one the format parts fill and read: itself, or a CY with its heads.</summary>
        internal static CY Of(App.Core.MetadataHeadHolder holder)
        {
            CY c = holder as CY;
            if (c == null)
            {
                c = new CY();
                if (holder != null)
                {
                    c.PrimaryHead = holder.PrimaryHead;
                    c.SecondaryHead = holder.SecondaryHead;
                }
            }
            return c;
        }
    }

    /// <summary>The conversion a page needs before it is saved: App.Core.ConversionContext.</summary>
    internal partial class XY : App.Core.ConversionContext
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
    internal abstract partial class TZ : App.ByteConversion.ScanlineDecoder
    {
    }

    /// <summary>The PackBits decoder base: Annotations.Model.PackBitsDecoderBase.</summary>
    internal abstract class KZ : Annotations.Model.PackBitsDecoderBase
    {
        protected KZ(bool monoChrome)
            : base(monoChrome)
        {
        }

        // The short names the parts' PackBits decoders override (EB Reset, FB ShouldContinue, GB GetRunLength: the
        // copy count, HB GetLiteralLength: the repeat count) and their decoding over the short-named stream VDB (DB).
        public abstract void EB();
        public abstract bool FB(sbyte A, long B);
        public abstract int GB(sbyte A);
        public abstract int HB(sbyte A);
        public abstract void DB(VDB A, byte[] B, int C, int D);

        public override void Reset() { EB(); }
        public override bool ShouldContinue(sbyte code, long currentInPosition) { return FB(code, currentInPosition); }
        public override int GetRunLength(sbyte code) { return GB(code); }
        public override int GetLiteralLength(sbyte code) { return HB(code); }
    }
}
