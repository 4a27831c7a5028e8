/*
 * Registers a group of extra raster formats with two filter collections once a license call
 * returns, and implements PSB detection over the PSD format and a GEM raster reader. Loading a GEM
 * file runs from signature check (JP) to header parsing (RP), where a palette and a
 * plane-count-specific reader delegate are chosen, then to page creation (UP) and raster decoding
 * (TP) through that delegate. All GEM row decoders share one run-length parser whose subclasses
 * turn bit planes into pixels through per-plane and end-of-line hooks. Message and name text is
 * looked up by offset in a byte table that MOB loads once from an embedded resource, which
 * ResourceUnpacker may decrypt and inflate under a shared lock.
 */
using System;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats
{
 /// <summary>
 /// Only holds the static registration routine and has no instance state.
 /// </summary>
 public sealed class ImGearAdvancedFormats
 {
  private ImGearAdvancedFormats()
  {
  }

  /// <summary>
  /// Initialize the formats in this file
  /// </summary>
  public static void Initialize()
  {

   // The license call comes first, so filters are added only after it returns.
   ImGearLicense.J(ImGearLicenseFeature.FORMATS_ADV,
    A.MOB.B (3715));

   // add to the supported file formats
   AddToFilters(ImGearFileFormats.Filters);

   // AddToFilters builds new format objects on each call, so this second collection gets its own
   // instances rather than sharing those added above.
   AddToFilters(ImGearFileFormats.P);
  }
  // add to the file format filters
  private static void AddToFilters(ImGearFileFilters filters)
  {
   filters.Add(new A.PsdFormat());
   filters.Add(new A.PsbFormat());
   filters.Add(new A.PcxFormat());
   filters.Add(new A.DcxFormat());
   filters.Add(new A.ALB());
   filters.Add(new A.PnmFormat());
   filters.Add(new A.RasterLineBitmapFormat());
   filters.Add(new A.MspFormat());
   filters.Add(new A.ScitexCtFormat());
   filters.Add(new A.SgiFormat());
   filters.Add(new A.IlbmFormat());
   filters.Add(new A.DNB());
   filters.Add(new A.CalFormat());
   filters.Add(new A.RGB());
   filters.Add(new A.SunFaxFormat());
   filters.Add(new A.Sun3cFaxFormat());
   filters.Add(new A.SgifFormat());
   filters.Add(new A.MatFormat());
   filters.Add(new A.IKB());
   filters.Add(new A.GemFormat());
   filters.Add(new A.VMB());
   filters.Add(new A.XwdFormat());
   filters.Add(new A.InterpressFormat());
   filters.Add(new A.INB());
   filters.Add(new A.XpmFormat());
   filters.Add(new A.IocaFormat());
   filters.Add(new A.RJB());
   filters.Add(new A.LabelDocumentFormat());
   filters.Add(new A.TgaFormat());
   filters.Add(new A.CgpFormat());
  }
 }
}
namespace A {
using ImageGear.Core;
using ImageGear.Formats;
/// <summary>
/// Reuses the PSD reader and writer, changing only the identity strings, the signature test and the
/// variant value passed to the shared save routine.
/// </summary>
internal class PsbFormat : PsdFormat {
  public PsbFormat() {
  }
  /// <summary>
  /// Each text field is fetched from the string table by byte offset.
  /// </summary>
  internal override void IQ() {
   this.A = ImGearFormats.IMG_FF_PSB;
   B = MOB.B (3678);
   C = MOB.B (3685);
   D = MOB.B (3704);
  }
  public override bool JP(VDB stream) {
   bool flag = false;
   // The signature is read only when KB(4L) succeeds; otherwise detection reports false.
   if (stream.KB(4L)) {
    byte[] signature = stream.LC(6);
    // Bytes 0 to 3 must match the fixed signature and byte 5 must be 2; byte 4 is not examined, so
    // a stream whose byte 5 is 1 is rejected here.
    if (signature[0] == 56 && signature[1] == 66 && signature[2] == 80 && signature[3] == 83 && signature[5] == 2) {
     flag = true;
    }
   }
   return flag;
  }
  public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
   // Passes 2 as the variant to the shared PSD save routine, the same value the signature test
   // requires at byte 5.
   KR(page, stream, pageIndex, compression, savingMode, saveOptions, options, 2);
  }
}
/// <summary>
/// Reads GEM images only; this class's own save-data hook returns null, and WO returns 1 for any
/// stream.
/// </summary>
internal class GemFormat : LY {
  public GemFormat() {
   InitializeInfo();
   InitializeOptions();
  }
  /// <summary>
  /// Returns null for any input; EQ below calls the base implementation, not this override.
  /// </summary>
  public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool extra) {
   return null;
  }
  /// <summary>
  /// Builds an empty page sized LineWidth by LineCount; the pixels are filled later by TP.
  /// </summary>
  public override ImGearRasterPage UP(IY header) {
   GemFormat.GemHeader gemHeader = (GemFormat.GemHeader)header;
   // One channel whose depth is the plane count, so a 4-plane file yields a single 4-bit channel.
   int[] panels = new int[1] { gemHeader.Planes };
   ImGearColorSpace colorspace = new ImGearColorSpace(ImGearColorSpaceIDs.IMG_CS_GRAY);
   // ColorModel 1 selects an indexed page; any other value, including the 0 that Read stores for
   // 8-word headers, keeps gray.
   if (gemHeader.ColorModel == 1) {
    colorspace = new ImGearColorSpace(ImGearColorSpaceIDs.IMG_CS_INDEXED);
   }
   ImGearRasterPage page = new ImGearRasterPage(gemHeader.LineWidth, gemHeader.LineCount, colorspace, panels, false);
   ImGearResolution resolution = default(ImGearResolution);
   resolution.Units = ImGearResolutionUnits.NO_ABS;
   // A default struct has zero denominators; setting them to 1 with zero numerators records a zero
   // resolution with no absolute units.
   resolution.XNumerator = resolution.YNumerator = 0;
   resolution.XDenominator = resolution.YDenominator = 1;
   page.DIB.ImageResolution = resolution;
   page.Metadata.Child = (ImGearMetadataNode)gemHeader.AL;
   return page;
  }
  public override bool JP(VDB stream) {
   bool flag = false;
   // Only the length of this array matters; it is replaced by the array LC returns.
   byte[] signature = new byte[4];
   signature = stream.LC(signature.Length);
   // Accepts only 0, 1, 0 followed by 8 or 9; these four bytes overlap the Version and
   // HeaderLength fields that Read takes first, and 8 and 9 are the two header lengths Read tells
   // apart.
   if (signature[0] == 0 && signature[1] == 1) {
    if (signature[2] == 0) {
     if (signature[3] == 9 || signature[3] == 8) {
      flag = true;
     }
    }
   }
   return flag;
  }
  public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options) {
   // The byte order must be set before Read, because every header field is a two-byte value.
   stream.BC = ABB.B;
   GemFormat.GemHeader header = new GemFormat.GemHeader();
   header.Read(stream);
   if (loadMetadata) {
    // Six leaves numbered 0 to 5 store Version, HeaderLength, Planes, PatternLength, LineWidth and
    // LineCount; pixel size and ColorModel are not stored.
    header.AL = new ImGearMetadataTree(ImGearMetadataFormats.GEM, 36);
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 0, header.Version, ImGearNativeDataTypes.IMG_INT4, true));
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 1, header.HeaderLength, ImGearNativeDataTypes.IMG_INT4, true));
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 2, header.Planes, ImGearNativeDataTypes.IMG_INT4, true));
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 3, header.PatternLength, ImGearNativeDataTypes.IMG_INT4, true));
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 4, header.LineWidth, ImGearNativeDataTypes.IMG_INT4, true));
    header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GEM, 5, header.LineCount, ImGearNativeDataTypes.IMG_INT4, true));
   }
   // The cases below write 2, 16 and 256 entries, so they need C to return at least that many for
   // 1, 4 and 8 planes.
   int paletteSize = PaletteTools.C(header.Planes);
   header.CL = new ImGearRGBQuad[paletteSize];
   short planes = header.Planes;
   switch (planes) {
     case 1:
      header.ReadRaster = new GemFormat.RasterReader(this.ReadMonochrome);
      // Entry 0 becomes 255*(1-0) = 255 in every component and entry 1 becomes 0, so a clear bit
      // shows white and a set bit black.
      for (int i=0;i<2;i++)
      {
       header.CL[i].Red = (byte)(255*(1-i));
       header.CL[i].Green = (byte)(255*(1-i));
       header.CL[i].Blue = (byte)(255*(1-i));
      }
      break;
     case 4:
      header.ReadRaster = new GemFormat.RasterReader(this.ReadPlanar4);
      // A fixed 16-entry table set one component at a time; entry 0 ends as (255,255,255) and
      // entry 15 as (0,0,0).
      header.CL[0].Red = 255; header.CL[1].Red = 255; header.CL[2].Red = 000;
       header.CL[3].Red = 255; header.CL[4].Red = 000; header.CL[5].Red = 255; header.CL[6].Red = 000;
       header.CL[7].Red = 218; header.CL[8].Red = 109; header.CL[9].Red = 182;
       header.CL[10].Red = 000; header.CL[11].Red = 182; header.CL[12].Red = 000;
       header.CL[13].Red = 182; header.CL[14].Red = 000; header.CL[15].Red = 000;
      header.CL[0].Green = 255; header.CL[1].Green = 000; header.CL[2].Green = 255;
       header.CL[3].Green = 255; header.CL[4].Green = 000; header.CL[5].Green = 000; header.CL[6].Green = 255;
       header.CL[7].Green = 218; header.CL[8].Green = 109; header.CL[9].Green = 000;
       header.CL[10].Green = 182; header.CL[11].Green = 182; header.CL[12].Green = 000;
       header.CL[13].Green = 000; header.CL[14].Green = 182; header.CL[15].Green = 000;
      header.CL[0].Blue = 255; header.CL[1].Blue = 000; header.CL[2].Blue = 000;
       header.CL[3].Blue = 000; header.CL[4].Blue = 255; header.CL[5].Blue = 255;
       header.CL[6].Blue = 255; header.CL[7].Blue = 218; header.CL[8].Blue = 109;
       header.CL[9].Blue = 000; header.CL[10].Blue = 000; header.CL[11].Blue = 000;
       header.CL[12].Blue = 182; header.CL[13].Blue = 182; header.CL[14].Blue = 182;
       header.CL[15].Blue = 000; break;
     case 8:
      header.ReadRaster = new GemFormat.RasterReader(this.ReadPlanar8);
      // An inverted gray ramp: index 0 maps to 255 and index 255 to 0.
      for (int i=0;i<256;i++)
      {
       header.CL[i].Red = (byte)(255-i);
       header.CL[i].Green = (byte)(255-i);
       header.CL[i].Blue = (byte)(255-i);
      }
       break;
     default:
      // Any other plane count, such as 2, is reported as not supported.
      ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_NOTSUPPORTED, MOB.B (3768));
      break;
   }
   return header;
  }
  public override BY PP() {
   return null;
  }
  public override int WO(VDB stream, BY options) {
   return 1;
  }
  public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
   // Uses the base save-data builder and disposes its result; a null result is reported as an
   // invalid parameter, with the compression value included.
   using (XY saveData = base.GQ(page, options, compression, saveOptions)) {
    if (saveData == null) {
     ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDPARAMETERVALUE, MOB.B (31), 10, (int)compression);
    }
   }
  }
  private void InitializeOptions() {
  }
  private void InitializeInfo() {
   this.A = ImGearFormats.IMG_FF_GEM;
   B = MOB.B (3847);
   C     = MOB.B (3854);
   D = MOB.B (3899);
  }
  /// <summary>
  /// Rounds the bit count up to a multiple of 32 before converting to bytes; width 10 at 4 bits
  /// gives 40, rounded to 64, which is 8 bytes.
  /// </summary>
  private static int GetStride(int width, int bitsPerPixel) {
   return (width * bitsPerPixel + 31 & ~31) >> 3;
  }
  private void ReadMonochrome(ImGearRasterPage page, VDB stream, GemFormat.GemHeader header) {
   KBB dib = (KBB)((ImGearPage)page).DIB;
   // One bit per pixel rounded up to whole bytes, so a width of 10 needs 2 bytes.
   int bytesPerLine = header.LineWidth+7 >> 3;
   GemRawRleDecoder decoder = new GemRawRleDecoder(((ImGearPage)page).DIB.BitDepth, bytesPerLine, header.PatternLength);
   byte[] data = new byte[bytesPerLine];
   int row = 0;
   // A single decoded line may fill several rows; the inner loop also stops at Height so a large
   // repeat count cannot write past the last row.
   while (row<((ImGearPage)page).DIB.Height)
   {
    decoder.DB(stream, data, 0, ((ImGearPage)page).DIB.Width);
    for (int repeat=0;repeat<decoder.LineRepeat && row<((ImGearPage)page).DIB.Height;repeat++)
    {
     // Each repeat derives runs again from the same decoded bytes, so every repeated row holds the
     // same content.
     int[] lengths = GDB.O(dib.Width);
     GDB.R(data, 0, lengths, dib.Width);
     dib.D[row] = GDB.P(lengths);
     row++;
    }
   }
  }
  /// <summary>
  /// The decoder unpacks four planes into one packed 4-bit line in data, which is then moved into
  /// the row's raster.
  /// </summary>
  private void ReadPlanar4(ImGearRasterPage page, VDB stream, GemFormat.GemHeader header) {
   int bytesPerPlane = header.LineWidth+7 >> 3;
   int stride = GetStride(((ImGearPage)page).DIB.Width,4);
   GemPlanar4RleDecoder decoder = new GemPlanar4RleDecoder(((ImGearPage)page).DIB.BitDepth, bytesPerPlane, header.PatternLength, stride);
   LBB dib = (LBB)((ImGearPage)page).DIB;
   byte[] data = new byte[((ImGearPage)page).DIB.Width];
   int row = 0;
   while (row < ((ImGearPage)page).DIB.Height)
   {
    ImGearArrayRef raster = dib.GetRaster(row);
    decoder.DB(stream, data, 0, ((ImGearPage)page).DIB.Width);
    // ProcessPlane uses the repeat count to copy one plane's bits into the following planes, so it
    // is reset here and every row is decoded from the stream.
    decoder.LineRepeat = 1;
    GDB.EB(data, 0, (byte[]) raster.Content, raster.Offset, dib.Width);
    row++;
   }
  }
  /// <summary>
  /// Same flow as the 4-plane reader, except each pixel takes one byte and the decoded line is
  /// copied directly.
  /// </summary>
  private void ReadPlanar8(ImGearRasterPage page, VDB stream, GemFormat.GemHeader header) {
   int bytesPerPlane = header.LineWidth+7 >> 3;
   int stride = GetStride(((ImGearPage)page).DIB.Width,8);
   GemPlanar8RleDecoder decoder = new GemPlanar8RleDecoder(((ImGearPage)page).DIB.BitDepth, bytesPerPlane, header.PatternLength, stride);
   LBB dib = (LBB)((ImGearPage)page).DIB;
   byte[] data = new byte[((ImGearPage)page).DIB.Width];
   for (int row = 0; row < ((ImGearPage)page).DIB.Height; row++) {
    ImGearArrayRef raster = dib.GetRaster(row);
    byte[] target = (byte[]) raster.Content;
    decoder.DB(stream, data, 0, ((ImGearPage)page).DIB.Width);
    decoder.LineRepeat = 1;
    Array.Copy(data, 0, target, raster.Offset, dib.Width);
   }
  }
  /// <summary>
  /// Uses the reader RP chose, so RP must have run on this same header first.
  /// </summary>
  public override void TP(ImGearRasterPage page, VDB stream, IY header) {
   GemFormat.GemHeader gemHeader = (GemFormat.GemHeader)header;
   gemHeader.ReadRaster(page, stream, gemHeader);
  }
  /// <summary>
  /// Fields are listed in the order Read fills them from the stream.
  /// </summary>
  private class GemHeader : IY {
   public GemHeader() {
   }
   public short Version;

   public short HeaderLength;

   public short Planes;

   public short PatternLength;

   public short PixelWidth;

   public short PixelHeight;

   public short LineWidth;

   public short LineCount;

   public short ColorModel;

   public GemFormat.RasterReader ReadRaster;

   public void Read(VDB stream) {
    this.Version = stream.DC();
    this.HeaderLength = stream.DC();
    this.Planes = stream.DC();
    this.PatternLength = stream.DC();
    this.PixelWidth = stream.DC();
    this.PixelHeight = stream.DC();
    this.LineWidth = stream.DC();
    this.LineCount = stream.DC();
    // ColorModel is read only for a 9-word header; an 8-word header leaves it 0, which UP treats
    // as gray.
    if (this.HeaderLength == 9) {
     this.ColorModel = stream.DC();
    }
    else {
     this.ColorModel = 0;
    }
   }
   /// <summary>
   /// GEM data is always reported as run-length compressed.
   /// </summary>
   public override ImGearCompressions ZK {
    get {
     return ImGearCompressions.RLE;
    }
   }
  }
  private delegate void RasterReader(ImGearRasterPage page, VDB stream, GemFormat.GemHeader hdr);
}
}
namespace A {
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Runtime.CompilerServices;

/// <summary>
/// Holds the string table loaded once from the embedded resource; B reads a length-prefixed string
/// at a byte offset.
/// </summary>
internal class MOB {
  internal static readonly byte[] A;

  static MOB() {
   if (MOB.A == null) {
    // The base64 text is converted to UTF-8 to form the manifest resource name.
    string b64 = "SW1hZ2VHZWFyLkZvcm1hdHMuQWR2YW5jZWRJbWFnZUdlYXIuRm9ybWF0cy5BZHZhbmNlZA==";
    byte[] bin = System.Convert.FromBase64String(b64);
    b64 = System.Text.Encoding.UTF8.GetString(bin, 0, bin.Length);

    Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(b64);

    // The resource stream goes through Unpack, which may decrypt and inflate it before the bytes
    // are stored.
    MOB.A = ResourceUnpacker.Unpack (s);
   }

  }
  public MOB()
  {
  }

  internal static string B(int  A ) {
   
      int i;
     // The length prefix takes 1, 2 or 4 bytes: a clear top bit gives a 7-bit length, the pattern
     // 10 gives 14 bits over two bytes, and 11 gives 30 bits over four bytes. For example, 0x81
     // 0x00 gives (1 << 8) | 0 = 256.
     if( ( MOB.A[A] & 128 ) == 0 ) {
        i = (int) MOB.A[A];
        A++;
     }
     else {
        if( ( MOB.A[A] & 64 ) == 0 ) {
           i = (int)(   (uint)MOB.A[A] - 128 ) << 8;
           i = (int) (  i | ( (int) MOB.A[A + 1] ) );
           A += 2;
        }
        else {
           i = (int)(  (uint)MOB.A[A] - 192 ) << 24;
           i |= (int) (  (uint)MOB.A[A + 1] << 16 );
                 i |=   (int)(  (uint)MOB.A[A + 2] << 8 );
           i |= (int) MOB.A[A + 3];
           A += 4;
        }
     }
     // A zero length yields an empty string without reading any text.
     if( i < 1 ) {
        return string.Empty;
     }
     string s;
     // The length counts bytes of UTF-16 text, so a prefix of 10 gives 5 characters; interning
     // makes repeated lookups return one instance.
     s = System.Text.Encoding.Unicode.GetString( MOB.A, A, i );
     s = string.Intern(s);
      return s;
 }

  internal static string GetString(int A) {
   return B(A);
  }

}
}
namespace A {
using System;
using ImageGear.Core;
using ImageGear.Formats;

/// <summary>
/// Shared run-length parser for GEM lines; subclasses decide through ProcessPlane and FinishLine
/// how each decoded plane becomes pixel data.
/// </summary>
internal abstract class GemRleDecoder : TZ {
 public abstract void ProcessPlane();
 public abstract void FinishLine();
 public int Planes;

 public int BytesPerPlane;

 public int PatternLength;

 /// <summary>
 /// Set by a repeat code inside a line and reset to 1 at the start of each DB call.
 /// </summary>
 public byte LineRepeat = 1;

 public int Plane;

 public byte[] Line;

 public int Width;

 /// <summary>
 /// Packed-pixel buffer for planar subclasses; it is null for the single-plane decoder.
 /// </summary>
 public byte[] Packed;

 public GemRleDecoder() {
 }

 public GemRleDecoder(int planes, int bytesPerPlane, int patternLength) {
  this.Planes = planes;
  this.BytesPerPlane = bytesPerPlane;
  this.PatternLength = patternLength;
 }

 /// <summary>
 /// Each plane is decoded into the same start of the buffer, so ProcessPlane must take that plane's
 /// bits before the next plane overwrites them.
 /// </summary>
 public override void DB(VDB stream, byte[] buffer, int offset, int width) {
  byte code;
  int position = 0;

  this.LineRepeat = 1;
  this.Line = buffer;
  this.Width = width;
  if (Packed != null) {
   // Cleared for each line because the planar ProcessPlane methods only OR bits into it.
   RAB.O(this.Packed, 0);
  }
  this.Plane = 0;
  while (this.Plane < this.Planes) {
   position = 0;
   while (position < this.BytesPerPlane) {
    code = stream.LB();
    // Code 128 introduces a literal run: a count byte followed by that many raw bytes; a zero
    // count or one past the buffer end is rejected.
    if (code == 128) {
     int count = stream.LB();
     if (count == 0 || count > buffer.Length - offset - position) {
      ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDFILEFORMAT, MOB.B (3910));
     }
     stream.MB(buffer, offset + position, count);
     position += count;
    }
    else {
     if ( code > 0) {
      byte fill;
      // Codes 129 to 255 fill with 255 and 1 to 127 fill with 0, in both cases for the low seven
      // bits' worth of bytes; 130 writes two bytes of 255.
      if ((code & 128) > 0) {
       fill = 255;
      }
      else {
       fill = 0;
      }
      byte count = (byte) (code & 127);

      if ((int)count > buffer.Length - offset - position) {
       ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDFILEFORMAT, MOB.B (3910));
      }
      RAB.O(buffer, offset + position, (int)count, fill);
      position = (int) (position + count);
     }
     else {
      code = stream.LB();
      if (code > 0) {
       // A zero byte followed by n repeats a PatternLength-byte pattern n times: each pass copies
       // it and seeks back, and the final seek skips it once. With PatternLength 2 and n = 3, six
       // bytes are written and the stream advances two.
       for (int i=0, n=code; i<n; i++)
       {
        if (this.PatternLength < 0 || this.PatternLength > buffer.Length - offset - position) {
         ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDFILEFORMAT, MOB.B (3910));
        }
        stream.MB(buffer, offset + position, this.PatternLength);
        stream.OB((long) -this.PatternLength, RDB.Current);
        position += this.PatternLength;
       }
       stream.OB((long) this.PatternLength, RDB.Current);
      }
      else {
       code = stream.LB();
       // A third zero byte must be followed by 255 and then the repeat count, which is stored in
       // LineRepeat.
       if (code == 0) {
        code = stream.LB();
        if (code == 255) {
         this.LineRepeat = stream.LB();
        }
        else {
         ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDFILEFORMAT, MOB.B (3910));
         break;
        }
       }
      }
     }
    }
   }
   // Runs once per plane after that plane's bytes are in the buffer; a subclass may advance Plane
   // itself.
   this.ProcessPlane();
   this.Plane++;
  }
  this.FinishLine();
 }
}
}
namespace A {
using System;
using ImageGear.Core;
using ImageGear.Formats;

/// <summary>
/// For a single plane the decoded bytes are already the final line, so both hooks do nothing.
/// </summary>
internal class GemRawRleDecoder : A.GemRleDecoder {
 public GemRawRleDecoder() {
 }

 public GemRawRleDecoder(int planes, int bytesPerPlane, int patternLength) {
  this.Planes = planes;
  this.BytesPerPlane = bytesPerPlane;
  this.PatternLength = patternLength;
 }

 public override void ProcessPlane() {
 }

 public override void FinishLine() {
 }
}
}
namespace A {
using System;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Runtime.CompilerServices;

/// <summary>
/// Turns a resource stream into a byte array, decrypting and/or inflating it as the first byte's
/// flags request. Shared static buffers are reused, and the lock serializes callers.
/// </summary>
internal class ResourceUnpacker {

  static ResourceUnpacker() {
   ResourceUnpacker.DecryptCapacity = Int32.MaxValue;
   ResourceUnpacker.InflateCapacity = Int32.MinValue;
   ResourceUnpacker.DecryptBuffer = new MemoryStream(0);
   ResourceUnpacker.InflateBuffer = new MemoryStream(0);
   ResourceUnpacker.SyncRoot = new Object();
  }

  private static readonly Object SyncRoot;

  private static readonly int DecryptCapacity;

  private static readonly int InflateCapacity;

  private static readonly MemoryStream DecryptBuffer;

  private static readonly MemoryStream InflateBuffer;

  public ResourceUnpacker() {
  }

  private static byte[] GetPublicKeyToken(Assembly assembly) {
   try {
    string str = assembly.FullName;
    // Parses the 16 hex digits after the token label from the assembly's full name; a missing
    // label, a null token or a parse error yields null.
    int index = str.IndexOf("PublicKeyToken=");
    if (index < 0) {
     index = str.IndexOf("publickeytoken=");
    }
    if (index < 0) {
     return null; 
    }
    index += 15;
    if (str[index]=='n' || str[index]=='N')
    {
     return null;
    }
    string value = str.Substring(index, 16);
    long num = Int64.Parse(value, NumberStyles.HexNumber);
    byte[] array = BitConverter.GetBytes(num);
    // Reversed so that, on a little-endian machine, the bytes follow the hex text:
    // 0123456789abcdef gives 01 23 45 67 89 ab cd ef.
    System.Array.Reverse(array);
    return array;
   }
   catch {
   }
   return null;
  }

  internal static byte[] Unpack(Stream input) {
   byte[] result;
   lock (ResourceUnpacker.SyncRoot) {
     // Flag value 2 requests DES decryption and value 8 requests inflation; both may be set.
     ushort flags = (ushort) input.ReadByte();

     MemoryStream output = null;
     if ((flags & 2) != 0) {
      DESCryptoServiceProvider descrypto = new DESCryptoServiceProvider();
      byte[] IV = new byte[8];
      input.Read(IV, 0, 8);
      descrypto.IV = IV;
      byte[] key = new byte[8];
      input.Read(key, 0, 8);
      bool flag=true;
      for (int i=0; i<8; i++)
      {
       if (key[i]!=0)
       {
        flag = false;
        break;
       }
      }
      // When all eight key bytes read from the stream are zero, the key comes from the executing
      // assembly's public key token instead.
      if (flag)
      {
       key = ResourceUnpacker.GetPublicKeyToken(Assembly.GetExecutingAssembly());
      }
      descrypto.Key = key;
      if (ResourceUnpacker.DecryptBuffer == null) {
       if (ResourceUnpacker.DecryptCapacity == Int32.MaxValue) {
        ResourceUnpacker.DecryptBuffer.Capacity = (int) input.Length;
       }
       else {
        ResourceUnpacker.DecryptBuffer.Capacity = ResourceUnpacker.DecryptCapacity;
       }
      }
      ResourceUnpacker.DecryptBuffer.Position = 0L;
      ICryptoTransform cryptoTransform;
     cryptoTransform = descrypto.CreateDecryptor();
      int blockSize;
     blockSize = cryptoTransform.InputBlockSize;
      byte[] outputBuffer = new byte[cryptoTransform.OutputBlockSize];
      byte[] inputBuffer = new byte[cryptoTransform.InputBlockSize];
      int index1;
     // Full blocks are decrypted while more than one block remains, and the last is left for
     // TransformFinalBlock, which removes padding. With 8-byte blocks and 24 bytes left, the loop
     // handles two blocks and the final call the third.
     for (index1 = (int) input.Position; index1 + blockSize < (int) input.Length; index1 += blockSize) {
        input.Read(inputBuffer, 0, blockSize);

       int outputOffset;
       outputOffset = cryptoTransform.TransformBlock(inputBuffer, 0, blockSize, outputBuffer,
                0);
                ResourceUnpacker.DecryptBuffer.Write(outputBuffer, 0, outputOffset);
      }
      input.Read(inputBuffer, 0, (int) input.Length - index1);
      byte[] arr;
     arr = cryptoTransform.TransformFinalBlock(inputBuffer, 0, (int) input.Length -
              index1);
                ResourceUnpacker.DecryptBuffer.Write(arr, 0, arr.Length);
      // Later steps then read the decrypted bytes instead of the original stream.
      input = (Stream) ResourceUnpacker.DecryptBuffer;
      input.Position = 0L;
     output = ResourceUnpacker.DecryptBuffer;
     }
     if ((flags & 8) != 0) {
      try {
       if (ResourceUnpacker.InflateBuffer == null) {
        if (ResourceUnpacker.InflateCapacity == Int32.MinValue) {
         ResourceUnpacker.InflateBuffer.Capacity = (int) input.Length * 2;
        }
        else {
         ResourceUnpacker.InflateBuffer.Capacity = ResourceUnpacker.InflateCapacity;
        }
       }
       ResourceUnpacker.InflateBuffer.Position = 0L;
       DeflateStream defStream = new DeflateStream(input, CompressionMode.Decompress);
        int bufferSize = 1000;
       byte[] buf=new byte[bufferSize];

       int offset;
       // Reads 1000-byte chunks until a read returns fewer.
       do {
        offset = defStream.Read(buf, 0, bufferSize);
        if (offset > 0) {
         ResourceUnpacker.InflateBuffer.Write(buf, 0, offset);
        }
       }
       while (offset >= bufferSize);
        output = ResourceUnpacker.InflateBuffer;
      }
      catch (Exception) {
      }
     }
     if (output != null) {
      result = output.ToArray();
     }
     else {
        // With no flags set, the rest of the input is returned unchanged.
        byte[] array4 = new byte[input.Length - input.Position];
      input.Read(array4, 0, array4.Length);
      result = array4;
     }
  }
  return result; 
 }
}
}
namespace A {
using System;
using ImageGear.Core;
using ImageGear.Formats;

/// <summary>
/// Combines four bit planes into 4-bit pixels, two per byte, in Packed.
/// </summary>
internal class GemPlanar4RleDecoder : A.GemRleDecoder {
 public GemPlanar4RleDecoder(int planes, int bytesPerPlane, int patternLength, int stride) {
  this.Planes = planes;
  this.BytesPerPlane = bytesPerPlane;
  this.PatternLength = patternLength;
  this.Packed = new byte[stride];
 }

 public override void ProcessPlane() {
  int i = 0;
  // A repeat count read in this plane makes the same plane bits apply to the following planes too.
  while (i<this.LineRepeat && this.Plane<this.Planes)
  {
   for (int j=0; j<this.Packed.Length; j++)
   {
    ref byte target = ref this.Packed[j];
    byte current = target;
    byte bit;
    // Packed byte j takes line bits 2j and 2j+1. With Planes 4, plane 0 sets bits 7 and 3 and
    // plane 3 sets bits 4 and 0, so earlier planes are more significant in each nibble.
    if ((this.Line[j >> 2] & (128 >> (2 * j & 7))) <= 0) {
     bit = 0;
    }
    else {
     bit = 1;
    }
    target = (byte) ((int)current | ((int)bit << this.Planes - this.Plane + 3));
    this.Packed[j] |= (byte) (((this.Line[j >> 2] & (128 >> (2 * j + 1 & 7))) > 0 ? 1 : 0) << this.Planes - this.Plane - 1);
   }
   i++;
   this.Plane++;
  }
  // Undoes the final increment so that DB's own Plane++ lands on the next unprocessed plane.
  this.Plane--;
 }

 public override void FinishLine() {
  Array.Copy(this.Packed, 0, this.Line, 0, this.Packed.Length);
 }
}
}
namespace A {
using System;
using ImageGear.Core;
using ImageGear.Formats;

/// <summary>
/// Combines eight bit planes into one byte per pixel; line bit j goes to bit Planes-Plane-1 of
/// Packed[j], so plane 0 is the top bit.
/// </summary>
internal class GemPlanar8RleDecoder : A.GemRleDecoder {
 public GemPlanar8RleDecoder(int planes, int bytesPerPlane, int patternLength, int stride) {
  Planes = planes;
  BytesPerPlane = bytesPerPlane;
  PatternLength = patternLength;
  Packed = new byte[stride];
 }

 public override void ProcessPlane() {
  int i = 0;
  while (i < this.LineRepeat && this.Plane < this.Planes) {
   for (int j=0; j<this.Packed.Length; j++)
   {
    ref byte target = ref this.Packed[j];
    byte current = target;
    byte bit;
    if ((this.Line[j >> 3] & (128 >> (j & 7))) <= 0) {
     bit = 0;
    }
    else {
     bit = 1;
    }
    target = (byte) ((int) current | ((int) bit << (this.Planes - this.Plane - 1)));
   }
   i++;
   this.Plane++;
  }
  this.Plane--;
 }

 public override void FinishLine() {
  // Copies Line.Length bytes, so Packed must be at least as long as the line; a stride rounded up
  // from Width bytes meets this.
  Array.Copy(this.Packed, 0, this.Line, 0, this.Line.Length);
 }
}
}
