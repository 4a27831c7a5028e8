/*
 * Reads a camera raw format stored as TIFF. The TIFF filter parses the file's tag tree, and
 * IdentifyModel picks a model from that tree. If a preview tag holds a parseable TIFF,
 * IdentifyModel uses that tree instead, and it also captures an embedded TIFF byte block when the
 * marker tag is present. JP does detection: it parses the TIFF once and stores a clone of the tree
 * in context.A, so a later RP with the same context reuses that tree instead of parsing again. RP
 * fills a HasselbladImageInfo from the tree, TP decodes from the embedded bytes when they exist
 * and from the file otherwise, and ZP, BQ and AQ hand page work straight to the TIFF filter.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
namespace A
{
  internal class HasselbladRawFormat : CameraRawFormatBase
  {
    private const int EmbeddedTiffTag = 46275;
    /// <summary>
    /// The marker's own value is never read; its presence alone decides whether IdentifyModel looks
    /// up EmbeddedTiffTag for the embedded TIFF bytes.
    /// </summary>
    private const int EmbeddedTiffMarkerTag = 46279;
    /// <summary>
    /// Only a byte-array value under this tag is used: it is parsed as a TIFF, and a non-empty
    /// result replaces the tree used for model lookup.
    /// </summary>
    private const int PreviewTag = 50459;
    private const string ManufacturerName = "Hasselblad";
    /// <summary>
    /// table of supported models
    /// </summary>
    private CameraRawFormatBase.CameraModel[] models = {new CameraRawFormatBase.CameraModel(BUB.B(2946), "", CameraRawFormatBase.CameraModelCode.FJ, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 0, 0, 32767, -0.25), new CameraRawFormatBase.CameraModel(BUB.B(2953), "", CameraRawFormatBase.CameraModelCode.GJ, 0, CameraRawFormatBase.SensorLayout.B, 5444, 7248, 0, 0, 4, 7, 0, 0, 32000, -0.25), new CameraRawFormatBase.CameraModel(BUB.B(2960), "", CameraRawFormatBase.CameraModelCode.HJ, 0, CameraRawFormatBase.SensorLayout.B, 5502, 7328, 0, 0, 4, 41, 0, 0, 32000, -0.25)};
    public HasselbladRawFormat()
    {
      this.InitializeFormat();
    }
    /// <summary>
    /// set the format description
    /// </summary>
    private void InitializeFormat()
    {
      this. A = (ImageGear.Formats. ImGearFormats) 70;
      this. B = BUB.B(2842);
      this. C = BUB.B(2849);
      this. D = BUB.B(2902);
    }
    /// <summary>
    /// read header & optionally TIFF data.
    /// </summary>
    public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options, CY context, ImageGear.Formats.ImGearLoadOptions loadOptions)
    {
      // The metadata comes from the tree JP stored in context.A when there is one. Otherwise KMB
      // parses the stream from offset 0.
      ImageGear.Core.ImGearMetadataTree metadata = null;
      if (context != null && context. A != null)
      {
        metadata = (ImageGear.Core.ImGearMetadataTree) context. A. Child;
      }
      if (metadata == null)
      {
        metadata = ((SCC) (object) ImageGear.Formats.ImGearFileFormats.Filters. Get(ImageGear.Formats. ImGearFormats.TIF)). KMB(stream, 0L);
      }
      // With neither source, ThrowError is called with INVALID_HEADER_FOR_FORMAT; the steps below
      // dereference metadata.
      if (metadata == null)
      {
        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core. ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, BUB.B(2317));
      }
      HasselbladRawFormat.HasselbladImageInfo info = new HasselbladRawFormat.HasselbladImageInfo(stream);
      // Because metadata is passed by ref, a parseable preview TIFF replaces it here.
      // ReadExifParameters and CreateExportMetadata below then work on the preview's tree, not the
      // file's.
      info. TE = this.IdentifyModel(ref metadata, out info.EmbeddedTiff);
      info.ReadExifParameters(metadata);
      // LE holds the tag 273 value set by ReadExifParameters. TP decodes from a stream over the
      // embedded bytes instead of the file, so that offset is cleared.
      if (info.EmbeddedTiff != null)
      {
        // dcraw reports offset of TIFF image, we want the full stripbyte array
        info. LE = 0;
      }
      // After CM, a zero DE falls back to FE (tag 257) and a zero EE falls back to GE (tag 256),
      // both as read by ReadExifParameters.
      info.CM();
      if (info. DE == 0)
      {
        info. DE = info. FE;
      }
      if (info. EE == 0)
      {
        info. EE = info. GE;
      }
      if (readMetadata)
      {
        info.CreateExportMetadata((ImageGear.Core.ImGearMetadataTree) metadata.Clone());
      }
      // This is an explicit cast, so any BY that is not a RawLoadOptions throws
      // InvalidCastException. A null options passes the cast but fails on the J read.
      CameraRawFormatBase.RawLoadOptions loadParameters = (CameraRawFormatBase.RawLoadOptions) options;
      info. UE = loadParameters. J;
      info. VE = loadParameters. K;
      info. WE = loadParameters. L;
      return info;
    }
    /// <summary>
    /// reports TIFF metadata as ExtraTags container
    /// </summary>
    public override bool JP(VDB stream, ref CY context)
    {
      // context is dereferenced with no null check, so callers must pass a non-null context.
      if (context. A != null)
      {
        // recursive calls use the preserved TIFF as the parent node
        if (context. A.Format == ImageGear.Formats. ImGearMetadataFormats.TIF)
        {
          return this.IsHasselblad((ImageGear.Core.ImGearMetadataTree) context. A.Child);
        }
      }
      SCC tiffFilter = (SCC) (object) ImageGear.Formats.ImGearFileFormats.Filters. Get(ImageGear.Formats. ImGearFormats.TIF);
      if (tiffFilter. JP(stream, ref context))
      {
        // The signature check passes first; then page 0 is fully parsed with default options and a
        // fresh context, apart from the caller's.
        SCC.TagWriter tiffInfo = (SCC.TagWriter) tiffFilter. RP(stream, 0, true, tiffFilter. PP(), new CY(), new ImageGear.Formats.ImGearLoadOptions());
        if (tiffInfo. AL != null)
        {
          if (tiffInfo. AL.Children.Count > 0)
          {
            // The head wraps a clone of the parsed tree and is stored in context.A. A repeated JP
            // then takes the TIF branch above, and RP reuses the tree.
            ImageGear.Core.ImGearMetadataHead head = new ImageGear.Core.ImGearMetadataHead(ImageGear.Formats. ImGearMetadataFormats.TIF);
            head.Child = ((ImageGear.Core.ImGearMetadataNode) tiffInfo. AL).Clone();
            context. A = head;
            CameraRawFormatBase.LY(stream, context, 0L);
            return this.IsHasselblad(tiffInfo. AL);
          }
        }
      }
      // Reached when the TIFF check fails or the parsed tree is null or has no children.
      return false;
    }
    /// <summary>
    /// identify if processed by Hasselblad
    /// </summary>
    private bool IsHasselblad(ImageGear.Core.ImGearMetadataTree metadata)
    {
      byte[] embeddedTiff;
      // CameraModelCode.A marks an unrecognised model, so any other code means the file is accepted.
      return this.IdentifyModel(ref metadata, out embeddedTiff). C != CameraRawFormatBase.CameraModelCode.A;
    }
    /// <summary>
    /// read required metadata tags, determining which model
    /// </summary>
    private CameraRawFormatBase.CameraModel IdentifyModel(ref ImageGear.Core.ImGearMetadataTree metadata, out byte[] embeddedTiff)
    {
      // embeddedTiff stays null unless both the marker tag and the data tag exist and the data is
      // a byte array, because 'as' yields null for any other type.
      embeddedTiff = null;
      ImageGear.Core.ImGearMetadataLeaf leaf;
      string model = string.Empty;
      CameraRawFormatBase.CameraModelTable modelTable = new CameraRawFormatBase.CameraModelTable(this.models);
      leaf = CameraRawFormatBase.JY(metadata, EmbeddedTiffMarkerTag);
      if (leaf != null)
      {
        // read the TIFF that this file contains
        leaf = CameraRawFormatBase.JY(metadata, EmbeddedTiffTag);
        if (leaf != null)
        {
          embeddedTiff = leaf. Data as byte[];
        }
      }
      leaf = CameraRawFormatBase.JY(metadata, PreviewTag);
      // find any native preview image and use it to override the main tree
      if (leaf != null && leaf. Data is byte[])
      {
        SCC tiffFilter = (SCC) (object) ImageGear.Formats.ImGearFileFormats.Filters. Get(ImageGear.Formats. ImGearFormats.TIF);
        // The preview bytes are wrapped in a stream that is disposed after parsing; only the
        // parsed tree is kept.
        using (VDB previewStream = VDB.YB(leaf. Data as byte[]))
        {
          SCC.TagWriter previewInfo = (SCC.TagWriter) tiffFilter. RP(previewStream, 0, true, tiffFilter. PP(), new CY(), new ImageGear.Formats.ImGearLoadOptions());
          if (previewInfo. AL != null)
          {
            if (previewInfo. AL.Children.Count > 0)
            {
              // This reassigns the caller's ref argument, which RP relies on.
              metadata = previewInfo. AL;
            }
          }
        }
      }
      // The model string is tag 21 of the tree KY returns. A null tree, a missing tag or a
      // non-string value leaves model empty, so the prefix test below rejects it.
      ImageGear.Core.ImGearMetadataTree directory = CameraRawFormatBase.KY(metadata);
      if (directory != null)
      {
        leaf = CameraRawFormatBase.JY(directory, 21);
        if (leaf != null)
        {
          if (leaf. Data is string)
          {
            model = (string) leaf. Data;
          }
        }
      }
      if (!model.StartsWith(BUB.B(2925)))
      {
        return CameraRawFormatBase.CameraModelTable. B;
      }
      // remove the manufacturer prefix, if present
      if (model.Length > BUB.B(2925).Length + 1)
      {
        model = model.Remove(0, BUB.B(2925).Length + 1);
      }
      return modelTable.C(model);
    }
    /// <summary>
    /// apply the orientation read from the metadata
    /// </summary>
    public override ImageGear.Core.ImGearRasterPage UP(IY imageInfo)
    {
      // imageInfo must be a HasselbladImageInfo. The orientation stays TopLeft unless
      // ReadExifParameters found the Orientation tag.
      ImageGear.Core.ImGearRasterPage page = base.UP(imageInfo);
      page.Orientation = new ImageGear.Core.ImGearOrientation((imageInfo as HasselbladRawFormat.HasselbladImageInfo).OrientationMode);
      return page;
    }
    /// <summary>
    /// use wrapped TIFF to set image parameters
    /// </summary>
    public override void TP(ImageGear.Core.ImGearRasterPage page, VDB stream, IY imageInfo)
    {
      HasselbladRawFormat.HasselbladImageInfo info = imageInfo as HasselbladRawFormat.HasselbladImageInfo;
      // With embedded bytes, the base decoder reads a stream over that block, which is why RP
      // zeroed LE. The file stream's BC value is copied onto the new stream first.
      if (info.EmbeddedTiff != null)
      {
        using (VDB tiffStream = VDB.YB(info.EmbeddedTiff))
        {
          tiffStream. BC = stream. BC;
          base.TP(page, tiffStream, imageInfo);
        }
      }
      else
      {
        base.TP(page, stream, imageInfo);
      }
    }
    /// <summary>
    /// This page path skips raw decoding entirely: TiffPageInfo parses the stream as a plain TIFF,
    /// and BQ and AQ delegate to the TIFF filter's UP and TP.
    /// </summary>
    public override JY ZP(VDB stream, int pageIndex, bool readMetadata, BY options)
    {
      return new HasselbladRawFormat.TiffPageInfo(stream);
    }
    public override ImageGear.Core.ImGearRasterPage BQ(JY pageInfo)
    {
      HasselbladRawFormat.TiffPageInfo info = (HasselbladRawFormat.TiffPageInfo) pageInfo;
      return info.TiffFilter.UP(info.TiffInfo);
    }
    public override void AQ(ImageGear.Core.ImGearRasterPage page, VDB stream, JY pageInfo)
    {
      HasselbladRawFormat.TiffPageInfo info = (HasselbladRawFormat.TiffPageInfo) pageInfo;
      info.TiffFilter.TP(page, stream, info.TiffInfo);
    }
    /// <summary>
    /// Adds the embedded TIFF bytes and the orientation to the base fields. ZK reports JPEG
    /// whatever the data holds.
    /// </summary>
    internal class HasselbladImageInfo : CameraRawFormatBase.CameraRawImageInfo
    {
      /// <summary>
      /// embedded TIFF image data, if any
      /// </summary>
      public byte[] EmbeddedTiff;
      public ImageGear.Core.ImGearOrientationModes OrientationMode = ImageGear.Core.ImGearOrientationModes.TopLeft;
      public HasselbladImageInfo(VDB stream)
      {
      }
      public override ImageGear.Formats.ImGearCompressions ZK
      {
        get
        {
          return ImageGear.Formats.ImGearCompressions.JPEG;
        }
      }
      /// <summary>
      /// set parameters from the TIFF metadata
      /// </summary>
      public void ReadExifParameters(ImageGear.Core.ImGearMetadataTree metadata)
      {
        // The tag reads below run after NY. Where a tag is present, its value is what GE, FE, JE,
        // KE or LE finally hold.
        CameraRawFormatBase.NY(this, metadata);
        // The size and layout tags come from the SUB_IFDS child, not the top level. subDirectory
        // is null when that child is missing or is not a tree.
        ImageGear.Core.ImGearMetadataTree subDirectory = metadata. Children.M((System.Enum) ImageGear.Formats.ImGearTIFTagIDs.SUB_IFDS) as ImageGear.Core.ImGearMetadataTree;
        // 256, 257, 258, 277 and 273 are the TIFF ImageWidth, ImageLength, BitsPerSample,
        // SamplesPerPixel and StripOffsets tags.
        ImageGear.Core.ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(subDirectory, 256);
        if (leaf != null)
        {
          this. GE = SCC. WEB(leaf. Data);
        }
        leaf = CameraRawFormatBase.JY(subDirectory, 257);
        if (leaf != null)
        {
          this. FE = SCC. WEB(leaf. Data);
        }
        leaf = CameraRawFormatBase.JY(subDirectory, 258);
        if (leaf != null)
        {
          this. JE = SCC. WEB(leaf. Data);
        }
        leaf = CameraRawFormatBase.JY(subDirectory, 277);
        if (leaf != null)
        {
          this. KE = SCC. WEB(leaf. Data);
        }
        leaf = CameraRawFormatBase.JY(subDirectory, 273);
        if (leaf != null)
        {
          this. LE = SCC. WEB(leaf. Data);
        }
        // Unlike the tags above, Orientation is read from the top-level tree.
        leaf = metadata. Children.L((System.Enum) ImageGear.Formats.ImGearTIFTagIDs.Orientation);
        if (leaf != null)
        {
          this.OrientationMode = ((ImageGear.Core.ImGearOrientationModes) SCC. WEB(leaf. Data));
        }
        // Each of the first three rationals is inverted. For example, 0.5, 1.0 and 0.8 give PE =
        // 2.0, 1.0 and 1.25. Any other data type gives unity gains.
        leaf = CameraRawFormatBase.JY(metadata, 50728);
        if (leaf != null && leaf. Data is ImageGear.Core.ImGearRationalInt[])
        {
          ImageGear.Core.ImGearRationalInt[] neutral = leaf. Data as ImageGear.Core.ImGearRationalInt[];
          this. PE = new double[3]
            {
              1.0 / neutral[0].ToDouble(),
              1.0 / neutral[1].ToDouble(),
              1.0 / neutral[2].ToDouble()};
        }
        else
        {
          this. PE = new double[3]
            {
              1.0,
              1.0,
              1.0};
        }
        this. OE = BUB.B(2925) + BUB.B(4156) + this. TE. A;
      }
      /// <summary>
      /// define TIFF appended to native .3FR for export.
      /// </summary>
      public void CreateExportMetadata(ImageGear.Core.ImGearMetadataTree metadata)
      {
        // Children are added in a fixed order: FM(false) output, then the tree clone from RP, then
        // ZL's tree when it is non-null. ZL receives QE by ref.
        this. B = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.VPG, 1300);
        this.B.Children.Add((ImageGear.Core.ImGearMetadataNode)this.FM(false));
        int metadataIndex = this.B.Children.Add((ImageGear.Core.ImGearMetadataNode)metadata);
        ImageGear.Core.ImGearMetadataTree extraTree = this.ZL(ref this. QE);
        if (extraTree != null)
        {
          int extraIndex = this.B.Children.Add((ImageGear.Core.ImGearMetadataNode)extraTree);
        }
      }
    }
    /// <summary>
    /// Parses the whole stream as a TIFF when constructed, after OB is called with 0 and mode 0. ZK
    /// passes through the parsed TIFF's value.
    /// </summary>
    internal class TiffPageInfo : JY
    {
      public SCC.TagWriter TiffInfo;
      public SCC TiffFilter;
      public TiffPageInfo(VDB stream)
      {
        stream.OB(0L, (RDB)0);
        this.TiffFilter = (SCC) (object) ImageGear.Formats.ImGearFileFormats.Filters. Get(ImageGear.Formats. ImGearFormats.TIF);
        this.TiffInfo = (SCC.TagWriter) this.TiffFilter.RP(stream, 0, true, this.TiffFilter.PP(), new CY(), new ImageGear.Formats.ImGearLoadOptions());
      }
      public override ImageGear.Formats.ImGearCompressions ZK
      {
        get
        {
          return this.TiffInfo.ZK;
        }
      }
    }
  }
}
