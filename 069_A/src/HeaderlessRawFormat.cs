/*
 * Recognises raw files that have no header by their exact byte count. IdentifyModel reads GB after
 * an OB call with mode 2 and looks that value up in FileSizeTable. It settles the one size shared
 * by two models with a byte probe, then maps the entry's code to a CameraModel row. RP builds a
 * LeafImageInfo from that model, the size entry's make and model name, and per-model RGB gains
 * from GainTable. TP calls OB with the info's LE before handing decoding to the base class. JP
 * identifies a file only by running the same size lookup, and RP refuses any context whose A is
 * already set.
 */
using ImageGear.Core;
using ImageGear.Formats;
namespace A
{
  internal class HeaderlessRawFormat : CameraRawFormatBase
  {
    public HeaderlessRawFormat()
    {
      this.InitializeFormat();
    }
    /// <summary>
    /// set the format description
    /// </summary>
    private void InitializeFormat()
    {
      this. A = (ImageGear.Formats. ImGearFormats) 68;
      this. B = BUB.B(2967);
      this. C = BUB.B(2994);
      this. D = BUB.B(3047);
      this. E = true;
    }
    /// <summary>
    /// table of models
    /// </summary>
    private CameraRawFormatBase.CameraModel[] CreateModels()
    {
      // A fresh array is built on each IdentifyModel call. Row codes pair with FileSizeTable
      // codes, and for the simple rows the size works out from the row numbers: for 8-bit HH, 768
      // × 1024 × 8 / 8 = 786432, and for 10-bit NH, 1968 × 2664 × 10 / 8 = 6553440, each matching
      // its FileSizeTable size. JH, BI, CI, EI, FI and DI have size entries but no row here.
      return new CameraRawFormatBase.CameraModel[]{new CameraRawFormatBase.CameraModel(BUB.B(3054), "", CameraRawFormatBase.CameraModelCode.HH, 8, CameraRawFormatBase.SensorLayout.E, 768, 1024, 0, 0, 0, 0, 0, 0, 255, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3067), "", CameraRawFormatBase.CameraModelCode.IH, 8, CameraRawFormatBase.SensorLayout.E, 1040, 1392, 0, 0, 0, 0, 0, 0, 255, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3080), "", CameraRawFormatBase.CameraModelCode.KH, 8, CameraRawFormatBase.SensorLayout.E, 1958, 2588, 0, 0, 0, 0, 0, 0, 255, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3080), "", CameraRawFormatBase.CameraModelCode.LH, 16, CameraRawFormatBase.SensorLayout.E, 1958, 2588, 0, 0, 0, 0, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3093), "", CameraRawFormatBase.CameraModelCode.MH, 16, CameraRawFormatBase.SensorLayout.E, 2469, 3272, 0, 0, 0, 0, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3106), "", CameraRawFormatBase.CameraModelCode.NH, 10, CameraRawFormatBase.SensorLayout.D, 1960, 2616, 1968, 2664, 4, 4, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3135), "", CameraRawFormatBase.CameraModelCode.OH, 10, CameraRawFormatBase.SensorLayout.D, 1960, 2616, 1968, 2672, 8, 12, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3164), "", CameraRawFormatBase.CameraModelCode.TH, 10, CameraRawFormatBase.SensorLayout.D, 1960, 2616, 1968, 2672, 8, 12, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3195), "", CameraRawFormatBase.CameraModelCode.PH, 10, CameraRawFormatBase.SensorLayout.D, 2328, 3112, 2340, 3152, 12, 36, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3224), "", CameraRawFormatBase.CameraModelCode.QH, 10, CameraRawFormatBase.SensorLayout.D, 2472, 3288, 2484, 3344, 6, 12, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3253), "", CameraRawFormatBase.CameraModelCode.RH, 10, CameraRawFormatBase.SensorLayout.D, 2760, 3672, 2772, 3736, 6, 12, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3282), "", CameraRawFormatBase.CameraModelCode.SH, 10, CameraRawFormatBase.SensorLayout.D, 2472, 3298, 2480, 3336, 5, 6, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3311), "", CameraRawFormatBase.CameraModelCode.UH, 10, CameraRawFormatBase.SensorLayout.D, 2128, 2840, 2136, 2888, 8, 44, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3342), "", CameraRawFormatBase.CameraModelCode.W, 10, CameraRawFormatBase.SensorLayout.D, 2330, 3096, 2346, 3152, 6, 12, 31, 0, 1023, -0.5), new CameraRawFormatBase.CameraModel(BUB.B(3371), "", CameraRawFormatBase.CameraModelCode.X, 10, CameraRawFormatBase.SensorLayout.D, 1984, 2620, 1992, 2672, 6, 10, 31, 0, 1023, 0.45), new CameraRawFormatBase.CameraModel(BUB.B(3400), "", CameraRawFormatBase.CameraModelCode.Y, 10, CameraRawFormatBase.SensorLayout.D, 3016, 4024, 3048, 4104, 14, 52, 31, 0, 1023, -0.5), new CameraRawFormatBase.CameraModel(BUB.B(3429), "", CameraRawFormatBase.CameraModelCode.MB, 10, CameraRawFormatBase.SensorLayout.D, 1752, 2344, 1766, 2400, 12, 12, 31, 0, 1023, -0.5), new CameraRawFormatBase.CameraModel(BUB.B(3460), "", CameraRawFormatBase.CameraModelCode.NB, 12, CameraRawFormatBase.SensorLayout.D, 2758, 3680, 2772, 3720, 14, 8, 127, 0, 4095, -0.5), new CameraRawFormatBase.CameraModel(BUB.B(3460), "", CameraRawFormatBase.CameraModelCode.NB, 12, CameraRawFormatBase.SensorLayout.D, 2758, 3680, 2772, 3720, 14, 8, 127, 0, 4095, -0.5), new CameraRawFormatBase.CameraModel(BUB.B(3495), "", CameraRawFormatBase.CameraModelCode.VH, 12, CameraRawFormatBase.SensorLayout.D, 1928, 2568, 1928, 3852, 0, 0, 0, 0, 0, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3522), "", CameraRawFormatBase.CameraModelCode.WH, 12, CameraRawFormatBase.SensorLayout.D, 2142, 2844, 2142, 4288, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3549), "", CameraRawFormatBase.CameraModelCode.XH, 12, CameraRawFormatBase.SensorLayout.D, 2318, 3082, 2318, 4672, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3576), "", CameraRawFormatBase.CameraModelCode.YH, 12, CameraRawFormatBase.SensorLayout.D, 1544, 2058, 1544, 3136, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3603), "", CameraRawFormatBase.CameraModelCode.ZH, 12, CameraRawFormatBase.SensorLayout.D, 1931, 2570, 1931, 3904, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3628), "", CameraRawFormatBase.CameraModelCode.AI, 12, CameraRawFormatBase.SensorLayout.D, 1960, 2570, 1960, 3904, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3653), "", CameraRawFormatBase.CameraModelCode.GI, 12, CameraRawFormatBase.SensorLayout.D, 1926, 2580, 1926, 3904, 0, 0, 0, 0, 3967, 0.0), new CameraRawFormatBase.CameraModel(BUB.B(3678), "", CameraRawFormatBase.CameraModelCode.ME, 12, CameraRawFormatBase.SensorLayout.C, 1718, 2304, 1718, 2304, 0, 0, 0, 0, 0, 0.45), new CameraRawFormatBase.CameraModel(BUB.B(3705), "", CameraRawFormatBase.CameraModelCode.LE, 12, CameraRawFormatBase.SensorLayout.D, 1542, 2064, 1542, 2064, 0, 0, 0, 0, 0, 0.0)};
    }
    public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options, CY context, ImageGear.Formats.ImGearLoadOptions loadOptions)
    {
      // Any context with A set is refused, and unlike the other raw reader, context must be
      // non-null.
      if (context. A != null)
      {
        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core. ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, BUB.B(2317));
      }
      HeaderlessRawFormat.LeafImageInfo info = new HeaderlessRawFormat.LeafImageInfo();
      // The size lookup runs again here instead of reusing JP's result. An unknown size leaves TE
      // as CameraModelTable.B.
      info. TE = this.IdentifyModel(stream);
      info.CM();
      // The code is mapped back to its size entry. For TH this returns the TH entry, not OH,
      // because Find by code matches the code rather than the size.
      HeaderlessRawFormat.FileSizeEntry entry = HeaderlessRawFormat.FileSizeTable.Find(info. TE. C);
      info. ME = entry.Make;
      info. OE = entry.ModelName;
      // KE is fixed at 1 rather than read from the data.
      info. KE = 1;
      // Gains are keyed by the entry's model code. A code absent from GainTable returns the code-A
      // row, which the check skips, so PE keeps its earlier value.
      HeaderlessRawFormat.GainEntry gains = HeaderlessRawFormat.GainTable.Find(entry.Model);
      if (gains.Model != CameraRawFormatBase.CameraModelCode.A)
      {
        // The copy keeps later changes to PE out of the shared static table; the elements are
        // doubles, so the copy is independent.
        info. PE = (double[])gains.Gains.Clone();
      }
      if (readMetadata)
      {
        info.CreateExportMetadata();
      }
      CameraRawFormatBase.RawLoadOptions loadParameters = (CameraRawFormatBase.RawLoadOptions) options;
      info. UE = loadParameters. J;
      info. VE = loadParameters. K;
      info. WE = loadParameters. L;
      return info;
    }
    public override ImageGear.Core.ImGearRasterPage UP(IY imageInfo)
    {
      return base.UP(imageInfo);
    }
    private bool HasAlternateLayout(VDB stream)
    {
      // Probes one position in each of the first 100 rows at a stride of 3340 bytes: row 0 at
      // 3284, row 1 at 6624, row 99 at 333944. The first LB result above 15 returns true;
      // otherwise the method returns false after all 100 rows.
      for (int row = 0; row < 100; ++row)
      {
        // 3340 = 2672 × 10 / 8, the OH and TH rows' 2672 at 10 bits. row * 3340 is computed in
        // int, reaching at most 330660 before the widening cast.
        long position = stream.OB((long) (row * 3340 + 3284), (RDB)0);
        if (stream.LB() > 15)
        {
          return true;
        }
      }
      return false;
    }
    private CameraRawFormatBase.CameraModel IdentifyModel(VDB stream)
    {
      CameraRawFormatBase.CameraModelTable modelTable = new CameraRawFormatBase.CameraModelTable(this.CreateModels());
      // BC is set to 0, OB is called with mode 2, GB is taken as the size, and OB with mode 0
      // comes next, before any probing.
      stream. BC = (ABB)0;
      stream.OB(0L, (RDB)2);
      // Only an exact match counts, so a file one byte longer or shorter than its table size is
      // unknown.
      HeaderlessRawFormat.FileSizeEntry entry = HeaderlessRawFormat.FileSizeTable.Find(stream.GB);
      long position = stream.OB(0L, (RDB)0);
      if (entry.Model == CameraRawFormatBase.CameraModelCode.A)
      {
        return CameraRawFormatBase.CameraModelTable. B; // CameraModelCode.A is the "unknown" marker code found at the end of the array
      }
      // OH and TH share the size 6573120, and Find by size always returns OH, the earlier entry.
      // The byte probe is the only way to reach TH.
      if (entry.Model == CameraRawFormatBase.CameraModelCode.OH && this.HasAlternateLayout(stream))
      {
        entry = HeaderlessRawFormat.FileSizeTable.Find(CameraRawFormatBase.CameraModelCode.TH);
      }
      // Even with a size match, the code may have no CameraModel row (JH, BI, CI, EI, FI, DI);
      // unless C returns a code other than A, the method falls to B.
      CameraRawFormatBase.CameraModel model = modelTable.C(entry.Model);
      if (model. C != CameraRawFormatBase.CameraModelCode.A)
      {
        return model;
      }
      return CameraRawFormatBase.CameraModelTable. B;
    }
    private bool IsLeafFile(VDB stream)
    {
      return this.IdentifyModel(stream). C != CameraRawFormatBase.CameraModelCode.A;
    }
    /// <summary>
    /// Detection reruns the whole identification, probe included, and does not use the context.
    /// </summary>
    public override bool JP(VDB stream, ref CY context)
    {
      return this.IsLeafFile(stream);
    }
    public override BY PP()
    {
      return (CameraRawFormatBase.RawLoadOptions) base.PP();
    }
    /// <summary>
    /// Always reports one page, whatever the stream holds.
    /// </summary>
    public override int WO(VDB stream, BY options)
    {
      return 1;
    }
    public override void TP(ImageGear.Core.ImGearRasterPage page, VDB stream, IY imageInfo)
    {
      // imageInfo must be a LeafImageInfo. OB receives its LE with mode 0 just before the base
      // decode.
      long position = stream.OB((long) (imageInfo as HeaderlessRawFormat.LeafImageInfo).LE, (RDB)0);
      base.TP(page, stream, imageInfo);
    }
    public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool flag)
    {
      return null;
    }
    public override void EQ(ImageGear.Core.ImGearRasterPage page, VDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY options)
    {
    }
    /// <summary>
    /// Links a byte count to a model code, a make, a lookup key and a display name. RP copies Make
    /// into ME and ModelName into OE. OtherMaker is true for every row from BI onward.
    /// </summary>
    public struct FileSizeEntry
    {
      public long FileSize;
      public CameraRawFormatBase.CameraModelCode Model;
      public string Make;
      public string ModelKey;
      public string ModelName;
      public bool OtherMaker;
      public FileSizeEntry(long fileSize, CameraRawFormatBase.CameraModelCode model, string make, string modelKey, string modelName, bool otherMaker)
      {
        this.FileSize = fileSize;
        this.Model = model;
        this.Make = make;
        this.ModelKey = modelKey;
        this.ModelName = modelName;
        this.OtherMaker = otherMaker;
      }
    }
    private class FileSizeTable
    {
      public FileSizeTable()
      {
      }
      /// <summary>
      /// The last entry, with size 0 and code CameraModelCode.A, must stay last; both Find methods return it
      /// when nothing matches. Entries sharing a size or a model code are resolved in favour of the
      /// first one.
      /// </summary>
      private static HeaderlessRawFormat.FileSizeEntry[] Entries = new HeaderlessRawFormat.FileSizeEntry[]{new HeaderlessRawFormat.FileSizeEntry(786432L, CameraRawFormatBase.CameraModelCode.HH, BUB.B(8824), BUB.B(3054), BUB.B(8831), false), new HeaderlessRawFormat.FileSizeEntry(1447680L, CameraRawFormatBase.CameraModelCode.IH, BUB.B(8824), BUB.B(3067), BUB.B(8852), false), new HeaderlessRawFormat.FileSizeEntry(1920000L, CameraRawFormatBase.CameraModelCode.JH, BUB.B(8824), BUB.B(8873), BUB.B(8886), false), new HeaderlessRawFormat.FileSizeEntry(5067304L, CameraRawFormatBase.CameraModelCode.KH, BUB.B(8824), BUB.B(3080), BUB.B(8907), false), new HeaderlessRawFormat.FileSizeEntry(10134608L, CameraRawFormatBase.CameraModelCode.LH, BUB.B(8824), BUB.B(3080), BUB.B(8907), false), new HeaderlessRawFormat.FileSizeEntry(16157136L, CameraRawFormatBase.CameraModelCode.MH, BUB.B(8824), BUB.B(3093), BUB.B(8928), false), new HeaderlessRawFormat.FileSizeEntry(6553440L, CameraRawFormatBase.CameraModelCode.NH, BUB.B(1542), BUB.B(3106), BUB.B(8949), false), new HeaderlessRawFormat.FileSizeEntry(6573120L, CameraRawFormatBase.CameraModelCode.OH, BUB.B(1542), BUB.B(3135), BUB.B(8990), false), new HeaderlessRawFormat.FileSizeEntry(6573120L, CameraRawFormatBase.CameraModelCode.TH, BUB.B(1542), BUB.B(3164), BUB.B(9031), false), new HeaderlessRawFormat.FileSizeEntry(9219600L, CameraRawFormatBase.CameraModelCode.PH, BUB.B(1542), BUB.B(3195), BUB.B(9074), false), new HeaderlessRawFormat.FileSizeEntry(10341600L, CameraRawFormatBase.CameraModelCode.SH, BUB.B(1542), BUB.B(3282), BUB.B(9115), false), new HeaderlessRawFormat.FileSizeEntry(10383120L, CameraRawFormatBase.CameraModelCode.QH, BUB.B(1542), BUB.B(3224), BUB.B(9156), false), new HeaderlessRawFormat.FileSizeEntry(12945240L, CameraRawFormatBase.CameraModelCode.RH, BUB.B(1542), BUB.B(3253), BUB.B(9197), false), new HeaderlessRawFormat.FileSizeEntry(7710960L, CameraRawFormatBase.CameraModelCode.UH, BUB.B(1542), BUB.B(3311), BUB.B(9238), false), new HeaderlessRawFormat.FileSizeEntry(9243240L, CameraRawFormatBase.CameraModelCode.W, BUB.B(1542), BUB.B(3342), BUB.B(9281), false), new HeaderlessRawFormat.FileSizeEntry(6653280L, CameraRawFormatBase.CameraModelCode.X, BUB.B(1542), BUB.B(3371), BUB.B(9322), false), new HeaderlessRawFormat.FileSizeEntry(15636240L, CameraRawFormatBase.CameraModelCode.Y, BUB.B(1542), BUB.B(3400), BUB.B(9363), false), new HeaderlessRawFormat.FileSizeEntry(5298000L, CameraRawFormatBase.CameraModelCode.MB, BUB.B(1542), BUB.B(3429), BUB.B(9404), false), new HeaderlessRawFormat.FileSizeEntry(15467760L, CameraRawFormatBase.CameraModelCode.NB, BUB.B(1542), BUB.B(3460), BUB.B(9447), false), new HeaderlessRawFormat.FileSizeEntry(1976352L, CameraRawFormatBase.CameraModelCode.BI, BUB.B(9494), BUB.B(9505), BUB.B(9524), true), new HeaderlessRawFormat.FileSizeEntry(3217760L, CameraRawFormatBase.CameraModelCode.CI, BUB.B(9494), BUB.B(9555), BUB.B(9574), true), new HeaderlessRawFormat.FileSizeEntry(6218368L, CameraRawFormatBase.CameraModelCode.EI, BUB.B(9494), BUB.B(9605), BUB.B(9620), true), new HeaderlessRawFormat.FileSizeEntry(6054400L, CameraRawFormatBase.CameraModelCode.FI, BUB.B(9494), BUB.B(9647), BUB.B(9660), true), new HeaderlessRawFormat.FileSizeEntry(7530816L, CameraRawFormatBase.CameraModelCode.GI, BUB.B(9494), BUB.B(9685), BUB.B(9698), true), new HeaderlessRawFormat.FileSizeEntry(7684000L, CameraRawFormatBase.CameraModelCode.DI, BUB.B(9494), BUB.B(9723), BUB.B(9738), true), new HeaderlessRawFormat.FileSizeEntry(4948608L, CameraRawFormatBase.CameraModelCode.YH, BUB.B(9494), BUB.B(9765), BUB.B(9780), true), new HeaderlessRawFormat.FileSizeEntry(7542528L, CameraRawFormatBase.CameraModelCode.ZH, BUB.B(9494), BUB.B(9807), BUB.B(9820), true), new HeaderlessRawFormat.FileSizeEntry(7753344L, CameraRawFormatBase.CameraModelCode.AI, BUB.B(9494), BUB.B(9845), BUB.B(9858), true), new HeaderlessRawFormat.FileSizeEntry(7426656L, CameraRawFormatBase.CameraModelCode.VH, BUB.B(9494), BUB.B(9883), BUB.B(9898), true), new HeaderlessRawFormat.FileSizeEntry(9313536L, CameraRawFormatBase.CameraModelCode.WH, BUB.B(9494), BUB.B(9925), BUB.B(9940), true), new HeaderlessRawFormat.FileSizeEntry(10979200L, CameraRawFormatBase.CameraModelCode.XH, BUB.B(9494), BUB.B(9967), BUB.B(9982), true), new HeaderlessRawFormat.FileSizeEntry(5939200L, CameraRawFormatBase.CameraModelCode.ME, BUB.B(6671), BUB.B(10009), BUB.B(10020), true), new HeaderlessRawFormat.FileSizeEntry(4775936L, CameraRawFormatBase.CameraModelCode.LE, BUB.B(6671), BUB.B(10047), BUB.B(10058), true), new HeaderlessRawFormat.FileSizeEntry(0L, CameraRawFormatBase.CameraModelCode.A, "", "", "", false)};
      /// <summary>
      /// A linear scan in which the first exact match wins, and the final entry is the fallback. An
      /// input of 0 matches that final entry itself, with the same result as no match.
      /// </summary>
      public static HeaderlessRawFormat.FileSizeEntry Find(long fileSize)
      {
          foreach (var entry in FileSizeTable.Entries) {
            if (entry.FileSize == fileSize)
            {
              return entry;
            }
          }
        return FileSizeTable.Entries[FileSizeTable.Entries.Length - 1];
      }
      /// <summary>
      /// RP uses this to go from TE's code back to a size entry. Code A finds the final entry
      /// directly.
      /// </summary>
      public static HeaderlessRawFormat.FileSizeEntry Find(CameraRawFormatBase.CameraModelCode model)
      {
          foreach (var entry in FileSizeTable.Entries) {
            if (entry.Model == model)
            {
              return entry;
            }
          }
        return FileSizeTable.Entries[FileSizeTable.Entries.Length - 1];
      }
    }
    public struct GainEntry
    {
      public CameraRawFormatBase.CameraModelCode Model;
      public double[] Gains;
      public GainEntry(CameraRawFormatBase.CameraModelCode model, double[] gains)
      {
        this.Model = model;
        this.Gains = gains;
      }
    }
    private class GainTable
    {
      public GainTable()
      {
      }
      /// <summary>
      /// list of RGB gains for specific sensors
      /// </summary>
      private static HeaderlessRawFormat.GainEntry[] Entries = new HeaderlessRawFormat.GainEntry[]{new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.VH, new double[]{2.07, 1.0, 1.88}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.WH, new double[]{1.797, 1.0, 1.219}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.XH, new double[]{1.758, 1.0, 1.504}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.ZH, new double[]{2.529, 1.0, 1.185}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.AI, new double[]{1.52, 1.0, 1.316}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.YH, new double[]{1.631, 1.0, 1.106}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.GI, new double[]{1.34, 1.0, 1.672}), new HeaderlessRawFormat.GainEntry(CameraRawFormatBase.CameraModelCode.A, new double[]{1.0, 1.0, 1.0})};
      /// <summary>
      /// This is the same first-match scan as FileSizeTable, with the unity code-A row as fallback;
      /// RP treats a returned code A as having no gains. Each row's middle gain is 1.0; VH, for
      /// example, scales the first channel by 2.07 and the third by 1.88.
      /// </summary>
      public static HeaderlessRawFormat.GainEntry Find(CameraRawFormatBase.CameraModelCode model)
      {
          foreach (var entry in GainTable.Entries) {
            if (entry.Model == model)
            {
              return entry;
            }
          }
        return GainTable.Entries[GainTable.Entries.Length - 1];
      }
    }
    /// <summary>
    /// ZK reports NONE for every file.
    /// </summary>
    internal class LeafImageInfo : CameraRawFormatBase.CameraRawImageInfo
    {
      public LeafImageInfo()
      {
      }
      /// <summary>
      /// define metadata for export
      /// </summary>
      public void CreateExportMetadata()
      {
        // Unlike the other reader's export tree, this one has no source-metadata node: only the
        // FM(false) output and, when non-null, ZL's tree, with QE passed by ref.
        this. B = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.VPG, 1300);
        int headerIndex = this.B.Children.Add((ImageGear.Core.ImGearMetadataNode)this.FM(false));
        ImageGear.Core.ImGearMetadataTree extraTree = this.ZL(ref this. QE);
        if (extraTree != null)
        {
          this.B.Children.Add((ImageGear.Core.ImGearMetadataNode)extraTree);
        }
      }
      public override ImageGear.Formats.ImGearCompressions ZK
      {
        get
        {
          return ImageGear.Formats.ImGearCompressions.NONE;
        }
      }
    }
    private class LeafOptions : CameraRawFormatBase.RawLoadOptions
    {
      public LeafOptions()
      {
      }
    }
  }
}
