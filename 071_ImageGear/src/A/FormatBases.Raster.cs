namespace A
{
    // The short names the parts' raster format handlers, page headers and strip decoders override,
    // each forwarding the readable core member it stands for.

    internal abstract partial class LY
    {
        // JP IsFormat, WO GetPageCount, PP CreateLoadState, RP ReadHeader, TP ApplyHeader, UP CreatePage,
        // EQ SavePage, GQ CreateWriter, CQ ReadDocumentHeader, ZP ReadThumbnailHeader, AQ WriteThumbnail,
        // BQ CreateThumbnailPage, on the short-named stream VDB. A handler that overrides the readable
        // members itself leaves these at their defaults.
        public virtual bool JP(VDB A) { return false; }
        public virtual int WO(VDB A, BY B) { return 0; }
        public virtual BY PP() { return null; }
        public virtual IY RP(VDB A, int B, bool C, BY D) { return null; }
        public virtual void TP(ImageGear.Core.ImGearRasterPage A, VDB B, IY C) { }
        public virtual ImageGear.Core.ImGearRasterPage UP(IY A) { return null; }
        public virtual void EQ(ImageGear.Core.ImGearRasterPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D,
            ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G) { }
        public virtual XY GQ(ImageGear.Core.ImGearRasterPage A, BY B, ImageGear.Formats.ImGearCompressions C, ImageGear.Formats.ImGearSaveOptions D, bool E) { return null; }
        public virtual KY CQ(VDB A, bool B, BY C) { return null; }
        public virtual JY ZP(VDB A, int B, bool C, BY D) { return null; }
        public virtual void AQ(ImageGear.Core.ImGearRasterPage A, VDB B, JY C) { }
        public virtual ImageGear.Core.ImGearRasterPage BQ(JY A) { return null; }

        protected ImageGear.Formats.ImGearFormats A { get { return formatId; } set { formatId = value; } }
        protected string B { get { return formatName; } set { formatName = value; } }
        protected string C { get { return defaultExtension; } set { defaultExtension = value; } }
        protected string D { get { return mimeType; } set { mimeType = value; } }
        protected string F { get { return fullFormatName; } set { fullFormatName = value; } }
        protected ImageGear.Formats.ImGearFormatParameters G { get { return parameters; } }
        protected ImageGear.Formats.ImGearFormatParameters H { get { return saveParameters; } }

        // The short-named reader over the same stream, at the same position and in the same byte order
        // (ABB has DrawMode's numbers), so an order a handler sets in one call (RP) holds in the next (TP).
        static VDB V(Palettes.BinaryStream stream)
        {
            VDB v = VDB.WB(stream.BaseStream());
            v.GB = stream.Position();
            v.BC = (ABB)stream.ByteOrder();
            return v;
        }

        // Moves the stream to where the short-named reader stands and takes over its byte order.
        static void R(Palettes.BinaryStream stream, VDB v)
        {
            stream.Position(v.GB);
            stream.ByteOrder((App.ByteConversion.DrawMode)v.BC);
        }

        // Writes what the short-named writer holds and moves the stream to its end.
        static void W(Palettes.BinaryStream stream, VDB v)
        {
            v.HB();
            stream.Position(v.GB);
        }

        public override bool IsFormat(Palettes.BinaryStream stream) { return JP(V(stream)); }
        public override int GetPageCount(Palettes.BinaryStream stream, App.Core.LoadParameters loadOptions) { return WO(V(stream), (BY)loadOptions); }
        public override App.Core.LoadParameters CreateLoadState() { return PP(); }

        public override App.Core.ImageDataBase ReadHeader(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo)
        {
            VDB v = V(stream);
            IY info = RP(v, pageIndex, headerOnly, (BY)paletteInfo);
            R(stream, v);
            return info;
        }

        public override void ApplyHeader(ImageGear.Core.ImGearRasterPage dataContainer, Palettes.BinaryStream stream, App.Core.ImageDataBase info)
        {
            VDB v = V(stream);
            TP(dataContainer, v, (IY)info);
            R(stream, v);
        }

        public override ImageGear.Core.ImGearRasterPage CreatePage(App.Core.ImageDataBase info) { return UP((IY)info); }

        public override void SavePage(ImageGear.Core.ImGearRasterPage page, Palettes.BinaryStream stream, int page_index, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSavingModes mode, ImageGear.Formats.ImGearSaveOptions options, App.Core.LoadParameters paletteInfo)
        {
            VDB v = V(stream);
            EQ(page, v, page_index, compression, mode, options, (BY)paletteInfo);
            W(stream, v);
        }

        public override App.Core.ConversionContext CreateWriter(ImageGear.Core.ImGearRasterPage page, App.Core.LoadParameters paletteInfo, ImageGear.Formats.ImGearCompressions compression,
            ImageGear.Formats.ImGearSaveOptions options, bool dataPresent)
        {
            return GQ(page, (BY)paletteInfo, compression, options, dataPresent);
        }

        public override App.Core.PageIndex ReadDocumentHeader(Palettes.BinaryStream stream, bool headerOnly, App.Core.LoadParameters paletteInfo)
        {
            VDB v = V(stream);
            KY index = CQ(v, headerOnly, (BY)paletteInfo);
            R(stream, v);
            return index;
        }

        public override Accessors.SharedImageData ReadThumbnailHeader(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters paletteInfo)
        {
            VDB v = V(stream);
            JY info = ZP(v, pageIndex, headerOnly, (BY)paletteInfo);
            R(stream, v);
            return info;
        }

        public override void WriteThumbnail(ImageGear.Core.ImGearRasterPage dataContainer, Palettes.BinaryStream stream, Accessors.SharedImageData h)
        {
            VDB v = V(stream);
            AQ(dataContainer, v, (JY)h);
            W(stream, v);
        }

        public override ImageGear.Core.ImGearRasterPage CreateThumbnailPage(Accessors.SharedImageData h) { return BQ((JY)h); }

        /// <summary>The conversion a page needs before it is saved, with its data present: CreateWriter.</summary>
        public XY GQ(ImageGear.Core.ImGearRasterPage A, BY B, ImageGear.Formats.ImGearCompressions C, ImageGear.Formats.ImGearSaveOptions D)
        {
            return (XY)CreateWriter(A, B, C, D);
        }
    }

    internal partial class XY
    {
        // The short names the format parts use: A the target colour space, B the colour profile (B.B its
        // palette), C the channel depths, K the row getter (called as K(dib, row, this)).
        internal ImageGear.Core.ImGearColorSpace A { get { return Space; } set { Space = value; } }
        internal ColorProfileData B { get { return Profile; } set { Profile = value; } }
        internal int[] C { get { return Depths; } set { Depths = value; } }
        internal App.Core.ProcessCallback K { get { return Layout; } set { Layout = value; } }
    }

    internal abstract partial class IY
    {
        /// <summary>The page's compression, under the short name the format parts use (a page that
        /// overrides Compression itself leaves it at its default).</summary>
        public virtual ImageGear.Formats.ImGearCompressions ZK { get { return default(ImageGear.Formats.ImGearCompressions); } }

        public override ImageGear.Formats.ImGearCompressions Compression { get { return ZK; } }
    }

    internal abstract partial class JY
    {
        /// <summary>The thumbnail's compression, under the short name the format parts use (a thumbnail
        /// that overrides Compression itself leaves it at its default).</summary>
        public virtual ImageGear.Formats.ImGearCompressions ZK { get { return default(ImageGear.Formats.ImGearCompressions); } }

        public override ImageGear.Formats.ImGearCompressions Compression { get { return ZK; } }
    }

    internal abstract partial class TZ
    {
        /// <summary>Decodes count bytes into output at offset, from the short-named stream VDB.</summary>
        public abstract void DB(VDB A, byte[] B, int C, int D);

        public override void Decode(Palettes.BinaryStream input, byte[] output, int offset, int count)
        {
            VDB v = VDB.WB(input.BaseStream());
            v.GB = input.Position();
            v.BC = (ABB)input.ByteOrder();
            DB(v, output, offset, count);
            input.Position(v.GB);
        }
    }
}
