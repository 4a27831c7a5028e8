/*
 * Writes the compressed pixel data and the optional metadata chunks of a PNG stream. NEB runs the
 * pixel path: it opens a deflate stream on the output, feeds it rows through the QIB callback, and
 * lets the RIB callback cut the compressed bytes into CRC-checked chunks; at the end it writes a
 * closing chunk with no data. SIB compresses a whole byte array in memory and is used for embedded
 * colour profiles. The remaining methods each read one metadata entry, or the page's palette,
 * transparency or pixels, turn it into big-endian bytes and pass it with a chunk name to REB. When
 * an entry is missing or has the wrong type, most of them post an INVALID_METADATA warning and
 * write nothing.
 */
using System;
using System.Collections.Generic;
using ImageGear.Formats;
using ImageGear.Core;

namespace A {
/// <summary>
///  Writes Portable Network Graphics (PNG) image data and metadata chunks.
/// </summary>
internal partial class GZB: LY
{

#region NE
/// <summary>
/// Compresses the pixel rows of _dib into the stream and returns the deflate status, 0 on success.
/// The order matters: the row source and chunk sink must be registered on zstream before the two
/// header bytes and the MB call, and both are detached only after OC and AB have ended the stream.
/// The closing chunk is written even when the deflate setup fails.
/// </summary>
private int NEB(YDB _stream, ImGearPage _page, ref YYB _info, EZB _options, XY _codecData,
  ImGearDIB _dib)
{
  int tc = 0;
  int th = 0;
  int status = 0, dib_rows, rs;

  // The strip mode is set to a fixed count of one row per strip before the switch, so the switch
  // always takes the fixed-count case.
  _options.JB.A = ImGearPNGStrip.STRIP_FIXED_COUNT;
  _options.JB.C = 1; 

  // A compression level outside 0..9 falls back to 6; for example -1 or 12 becomes 6, while 0 and
  // 9 are kept.
  if ((_options.JB.D) < 0 || (_options.JB.D) > 9) 
         _options.JB.D = 6;

 switch(_options.JB.A)
  {
    case ImGearPNGStrip.STRIP_FIXED_COUNT:  
        // When _info.B is zero, th and tc are forced to 1, so the math below never divides by
        // zero.
        if (_info.B == 0)
        {
           th = 1;
           tc = 1;
        }
        else
        {
          // The strip height is kept between 1 and _info.B. With C set to 1 and _info.B = 480, th
          // = 1 and tc = 480 / 1 = 480.
          th = Math.Max(_options.JB.C, 1);
          th = Math.Min(th, _info.B);
          tc = _info.B / th;
        }
        break;

    // Here tc is the number of rows that fit in buffer size B, at least 1, and th rounds up. For
    // example, 400 rows at tc = 64 gives th = (400 + 63) / 64 = 7.
    case ImGearPNGStrip.STRIP_FIXED_BUFFER: 
         tc = Math.Max(_options.JB.B / XHB(_dib.Width, _dib.BitDepth), 1);
         th = (_info.B + tc - 1) / tc;
         break;
  }

  dib_rows = ILB(ref _info, _dib, null);
 
  // rs, the count handed to VVB.MB, is the row count from ILB multiplied by the strip count worked
  // out above.
  rs = dib_rows * tc;

  if (status == 0)
  {
     VVB.UVB zstream = new VVB.UVB();
     int flush = 0;
     short check = 0;
     byte[] header = new byte[4];
     
    // Opens the deflate stream at the chosen level with a 16384-byte buffer; any other result than
    // 0 skips the whole pixel path.
    status = VVB.Z(ref zstream, _stream, VVB.HVB.A, 
                    _options.JB.D, VVB.IVB.A, 16384, 5);

    if (status == 0)
    {
        CZB po_def = default(CZB);
        VVB.SVB po_defl = new VVB.SVB();              
        bool fixed_palette;
        // po_def holds the per-write state; the object passed below is what QIB and RIB later cast
        // back to CZB.
        fixed_palette = po_def.F(_stream, 
                                 ref _info, 
                                 _dib, 
                                 FB, 
                                 _codecData);     
        zstream.V = po_defl;
        // Registers QIB as the source of row data, with po_def as the state object QIB reads
        // through _state.N.
        zstream.UC(dib_rows,  
                   200,    
                   _dib.Height, 
                   _dib.Width, 
                   (object)po_def, 
                   new VVB.OVB(QIB),
                   null, 0);  

        // Registers RIB as the sink that turns each full output buffer into chunks.
        zstream.IC(new VVB.QVB(RIB), 
                   (object)po_def);
     
        // Builds the two stream-header bytes so that the 16-bit value is a multiple of 31, as the
        // zlib header check needs: 30912 % 31 = 5, so 31 - 5 = 26 is added, giving 30938 = 31 ×
        // 998. If the remainder were 0, a full 31 would be added, and the result would still
        // divide evenly.
        check = 30912; 
        check = (short)((check & 0xFFFF) + ((short)(31 - check % 31) & 0xFFFF)); 
        
        // The header goes out high byte first, then low byte, through the same zstream that
        // compresses the rows, so it lands at the front of the compressed data.
        header[0] = (byte)(check >> 8);                        
        bool BIT16 =
                zstream.NC(header[0]);                               
        header[1] = (byte)((check) & 0xFF);                              
                 zstream.NC( header[1]);  
      
        // MB pulls rs rows through QIB and compresses them; its status adds to the setup status,
        // so any nonzero result survives to the return value.
        status += VVB.MB(ref zstream, rs, ref flush); 
      
        // Writes the stream trailer from zstream.V.O before AB ends the stream.
        bool CM = zstream.OC(zstream.V.O);
             VVB.AB(ref zstream);   
      
       po_def.G();
       // The callbacks and state are detached only after the stream has ended, so no callback runs
       // on a released po_def.
       zstream.IC(null, null);
       zstream.V = null;
    }
 }

 // Writes the closing chunk, with a null payload of length 0, after the pixel data whether or not
 // compression worked.
 WYB chunk = default(WYB); 
 chunk.E( LBB.A( JFC.B( 6613 )), null, 0 );                                 
 chunk.F(_stream);  
  return status;
}

/// <summary>
/// Row-source callback for the deflate stream: it fetches raster row _row of the image held in the
/// CZB state and lets HEB copy at most _count bytes into _buffer from _offset. It returns the
/// number of bytes HEB reports, or 0 when there is no state.
/// </summary>
private static int QIB(ref VVB.SVB _state, int _row, byte[] _buffer, int _offset, int _count)
{
  int written = 0;
  if (_state != null)
  {
    // The state object is the CZB given to UC in NEB; the cast fails if some other object is
    // registered there.
    CZB writer = (CZB)_state.N;
    ImGearArrayRef raster = writer.E.K(writer.C, _row, writer.E);
    written += HEB(writer.B, _buffer, _offset, _count, raster);
  }
  return written;
}

/// <summary>
/// Output callback: it splits the pending compressed bytes in _state.H into chunks no larger than
/// writer.D and writes each with SEB. It then marks the buffer as drained and returns 1.
/// </summary>
private static int RIB(ref VVB.TVB _state)
{
  int result = 1;
  CZB writer = (CZB)_state.J;
  // The pending byte count is D minus G, for example 20000 - 0 = 20000.
  int remaining = _state.D - _state.G;
  byte[] data = _state.H;
  int offset = 0;
  // With maxChunk 8192, 20000 pending bytes go out as three chunks of 8192, 8192 and 3616 bytes.
  int maxChunk = writer.D;
  int size = 0;
  int crc = 0;
  byte[] chunkName = LBB.A( JFC.B( 6604 ));
  while (remaining > 0)
  {
    size = Math.Min(maxChunk, remaining);
    // The CRC-32 starts at -1, covers the 4-byte chunk name and then this slice of data, and is
    // inverted at the end, as PNG chunk CRCs require.
    crc = VVB.UB(-1, chunkName, 0, 4);
    crc = VVB.UB(crc, data, offset, size);
    crc = ~crc;
    SEB(_state.A, chunkName, data, offset, size, crc);
    offset += size;
    remaining -= size;
  }
  // Setting G equal to D and F to 0 tells the stream that the whole buffer has been used and may
  // be refilled from the start.
  _state.G = _state.D;
  _state.F = 0;
  return result;
}

/// <summary>
/// Compresses _source into a complete in-memory deflate stream (header, data, Adler-32 trailer) at
/// the level set in _options, and returns an array trimmed to the bytes actually written. A
/// 100000-byte source gets a 112564-byte scratch buffer (100000 + 12500 + 64) before trimming.
/// </summary>
private static byte[] SIB(byte[] _source, EZB _options)
{
// The scratch buffer is at least 8192 bytes and leaves room for incompressible input to grow,
// plus the header and trailer.
byte[] data = new byte[Math.Max(_source.Length + (_source.Length >> 3) + 64, 8192)];
                    

UAB.O(data, (byte)0);

int avail_in = 0;
short check;
byte [] header = new byte[4];

// The output stream writes into data itself and is big-endian, so multi-byte values such as the
// trailer are stored high byte first.
YDB output = YDB.YB( data, 0,
  data.Length, WDB.Write );

output.BC = DBB.LA_ENDIAN_BIG;

VVB.UVB zstream = new VVB.UVB();

zstream.EC(); 

int status = VVB.Z(ref zstream, output, VVB.HVB.A, 
                    _options.JB.D, VVB.IVB.A, 16384, 5);
// No row callbacks are set; the whole _source array is handed over as the input block instead.
zstream.UC(0,  
           0,    
           0, 
           0, 
           null, 
           null,
           _source, _source.Length);  

// The Adler-32 checksum starts at 1 and is computed over the uncompressed source; OC writes it as
// the trailer.
int adler = 1; 
adler = VVB.TB(adler, _source, 0, _source.Length); 
      
// Same header arithmetic as in NEB: 30912 is raised by 26 to 30938, a multiple of 31, and sent
// high byte first.
check = 30912; 
check = (short)((check & 0xFFFF) + ((short)(31 - check % 31) & 0xFFFF)); 
        
header[0] = (byte)(check >> 8);                        
bool BIT16 = zstream.NC(header[0]);                               
header[1] = (byte)((check) & 0xFF);                              
zstream.NC( header[1]);    
            
VVB.MB(ref zstream, _source.Length, ref avail_in);   
bool CM = zstream.OC(adler);
VVB.AB(ref zstream);   
 zstream.IC(null, null);
 zstream.V = null;
// The stream's position GB is the number of bytes written; data is cut to that length so no unused
// zero bytes remain.
int end = (int)output.GB;

data = (byte[])UAB.K(data, end);

return data;
 }

/// <summary>
/// Writes two 4-byte big-endian values taken from the OFFSETX and OFFSETY leaves of _tree into
/// _buffer, at _start and at _start + 4. A value that is missing, not a leaf, or an array leaves
/// its 4 bytes as they were, so in YIB's zeroed buffer it reads as 0.
/// </summary>
private static void TIB(ImGearMetadataTree _tree, ref byte[] _buffer, int _start)
{
  ImGearMetadataLeaf obj = null;             

  ImGearMetadataNode child = _tree.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_OFFSETX);
  if (child != null && child is ImGearMetadataLeaf)
  {
    obj = (ImGearMetadataLeaf)child;

    if (obj != null)
    {
      if (!(obj.Data is Array))
      {
        FBB.O(WEB(obj.Data), _buffer, _start, DBB.LA_ENDIAN_BIG);
      }
    }
  }

  child = _tree.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_OFFSETY);
  if (child != null && child is ImGearMetadataLeaf)
  {
    obj = (ImGearMetadataLeaf)child;

    if (obj != null)
    {
      if (!(obj.Data is Array))
      {
        FBB.O(WEB(obj.Data), _buffer, _start + 4,  DBB.LA_ENDIAN_BIG);
      }
    }
  }
}

/// <summary>
/// Writes the histogram chunk from a PNG metadata leaf holding ushort values, each stored as 2
/// big-endian bytes, so 256 entries make a 512-byte payload. The else pairs with the type check,
/// not the null check: a missing leaf is ignored quietly, while a leaf of the wrong type or data
/// raises a warning.
/// </summary>
private static void UIB(XYB _writer, ImGearMetadataHead _head)
{
  if (_head != null)                                             
    if ((_head).Format == ImGearMetadataFormats.PNG)    
      if (_head.Child != null)                            
        if (_head.Child is ImGearMetadataTree)
        { 
          ImGearMetadataLeaf _leaf = ((ImGearMetadataTree)_head.Child).Children.L
                      (ImGearPNGTagIDs.IMG_PNG_HIST);
          if (_leaf != null) 
                  if (_leaf.NativeType is ImGearNativeDataTypes   
                     && (ImGearNativeDataTypes) _leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_USHORT
                      && _leaf.Data != null && _leaf.Data is ushort[])
           {
                      ushort[] _data = (ushort[])_leaf.Data;
                      byte[] _rawdata = new byte[_data.Length * 2];
                      for (int i = 0; i < _data.Length; i++) {
                          FBB.O(_data[i], _rawdata, i * 2, DBB.LA_ENDIAN_BIG);
                      }
                      byte[] chunkName = LBB.A( JFC.B( 6801 ));
                      int status = REB(_writer, chunkName, _rawdata, _rawdata.Length);
                      }
                    else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                             JFC.B( 12390));
        }
}

/// <summary>
/// Builds the histogram chunk from the pixels when the page is palette-based, has a palette, and
/// its PNG metadata holds a histogram entry. It counts how many pixels use each palette index,
/// reading one byte per pixel.
/// </summary>
private static void UIB(XYB _writer, ImGearPage _page)
{
  if (_page.Metadata != null)                                         
   if (( _page.Metadata).Format == ImGearMetadataFormats.PNG)     
    if (_page.Metadata.Child != null)                               
     if (_page.Metadata.Child.Format == ImGearMetadataFormats.PNG)  
      if (_page.Metadata.Child is ImGearMetadataTree)
       if (_page.DIB != null)                                    
        if (_page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.PALETTE)
         if (_page.DIB.Palette != null)                         
          if (((ImGearMetadataTree)_page.Metadata.Child).Children.L
                                (
                                      ImGearPNGTagIDs.IMG_PNG_HIST
                                      
                                ) != null)                      
            {
              // There is one counter per palette entry. Pixel bytes that are outside the row array
              // or not below the palette length are skipped.
              ulong[] counts = new ulong[_page.DIB.Palette.Length];            
              for (int y = 0; y < _page.DIB.Height; y++)         
              {               
                ImGearArrayRef row = _page.DIB.GetRaster(y);     
                byte[] rowData = row.Content as byte[];          
                if (rowData != null)                             
                {
                  for (int x = 0; x < _page.DIB.Width; x++)      
                  {
                    // Each pixel is read as the byte at row.Offset + x, so the count assumes one
                    // index byte per pixel.
                    int i = row.Offset + x;        
                    if (i >= 0 && i < rowData.Length)               
                    {
                      byte b = rowData[i];       
                      if (b < counts.Length)             
                        counts[(int)b] += 1;                                     
                    }
                  }
                }
              }
              ulong max = 0;
              foreach (ulong count in counts)                        
              {
                if (count > max) max = count;
                        }

              // Counts must fit in 16 bits. If the largest count is 131070, scale becomes 65535 /
              // 131070 = 0.5, so that entry becomes 65535 and the others shrink in proportion.
              // With max up to 65535 the counts are written unchanged.
              double scale = 1;                                      

              if (max > ushort.MaxValue)
                scale = 65535d / max;

              byte[] rawData = new byte[counts.Length * 2];                     
              for (int i = 0; i < counts.Length; i++)
                      {
                FBB.O((ushort)(counts[i] * scale), rawData, i * 2, DBB.LA_ENDIAN_BIG);
                      }
              byte[] chunkName = LBB.A( JFC.B( 6801 ));
              int status = REB(_writer, chunkName, rawData, rawData.Length);
            }
}

/// <summary>
/// Returns the 1-based position of the highest set bit, which is the number of bits needed to hold
/// the value. For 44 (binary 101100) the last set bit seen is bit 5, so it returns 6; for 0 it
/// returns 0; for 255 it returns 8.
/// </summary>
private static byte VIB(byte _pasIn)
{
    byte byteANDRes = 0;
    byte i = 0;
    while (i < 8)
    {
        if ((_pasIn & 0x01) == 0x01)
            byteANDRes = (byte)(i + 1);
        i++;
        _pasIn = (byte)(_pasIn >> 1);
    }
    return byteANDRes;
}

/// <summary>
/// Returns three bytes giving, for red, green and blue, the largest bit count VIB finds over all
/// palette entries. Red values 3 and 100 give 2 and 7, so red gets 7; an empty palette gives 0, 0,
/// 0.
/// </summary>
private static byte[] WIB(ImGearRGBQuad[] _pasQuad)
{
    byte[] rawData = new byte[3];
    foreach(ImGearRGBQuad cColor in _pasQuad)
    {
        byte byteRes = VIB(cColor.Red);
        if (byteRes > rawData[0])
            rawData[0] = byteRes;
        byteRes = VIB(cColor.Green);
        if (byteRes > rawData[1])
            rawData[1] = byteRes;
        byteRes = VIB(cColor.Blue);
        if (byteRes > rawData[2])
            rawData[2] = byteRes;
    }
    return rawData;
}

/// <summary>
/// Writes the significant-bits chunk when the real channel depths differ from info.C. Case A uses
/// one channel and D uses two, and both are written only when a depth is below info.C. Cases B and
/// E use three and four channel depths, case C measures the palette with WIB, and these three are
/// dropped when every entry equals info.C.
/// </summary>
private static void XIB(YYB info, ImGearPage page, ImGearRGBQuad[] _pasQuad)
{
  byte[] rawData = null;                               
  switch (info.G)
  {
    case BZB.A:                       
      if (page.DIB.ChannelDepths[0] < info.C)        
        rawData = new byte[] { (byte) page.DIB.ChannelDepths[0] };
      break;
    case BZB.B: 
      rawData = new byte[]
      { 
        (byte) page.DIB.ChannelDepths[0], (byte) page.DIB.ChannelDepths[1],  (byte)page.DIB.ChannelDepths[2]
      };                                                                           
      if (rawData[0] == info.C && rawData[1] == info.C && rawData[2] ==  info.C)
        rawData = null;                              
      break;

    case BZB.C: 
      rawData = WIB(_pasQuad);
      if (rawData[0] == info.C && rawData[1] == info.C && rawData[2] == info.C)
        rawData = null;                              
      break;

    case BZB.D: 
      if (page.DIB.ChannelDepths[0] < info.C || page.DIB.ChannelDepths[1] < info.C)            
        rawData = new byte[] { (byte) page.DIB.ChannelDepths[0], (byte) page.DIB.ChannelDepths[1]};
      break;

    case BZB.E: 
      rawData = new byte[] 
      { 
        (byte) page.DIB.ChannelDepths[0], (byte) page.DIB.ChannelDepths[1],
        (byte) page.DIB.ChannelDepths[2], (byte) page.DIB.ChannelDepths[3]
      };                                                                           
      if (rawData[0] == info.C && rawData[1] == info.C && rawData[2] == info.C
          && rawData[3] == info.C)
        rawData = null;                              
      break;
  }

  // rawData stays null for any color type not listed and when the depths match, so no chunk is
  // written then.
  if (rawData != null)                            
                {
        byte[] chunkName = LBB.A( JFC.B( 6783 ));
              int status = REB(info.H, chunkName, rawData, rawData.Length);
              }
}

/// <summary>
/// Writes the 32-byte chromaticity chunk from the CHROMA subtree, with each child subtree giving an
/// X and Y pair of 4-byte big-endian values. The four known children fill bytes 0, 8, 16 and 24,
/// and any that are absent stay zero. The cast of _head.Child expects a tree or null.
/// </summary>
private static void YIB(XYB _writer, ImGearMetadataHead _head)
{
  ImGearMetadataTree _tree = (ImGearMetadataTree)_head.Child;     
  if (_tree == null) 
          return;

  ImGearMetadataNode child = _tree.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_CHROMA);

  if (child != null)                                   
  {
    if (child is ImGearMetadataTree               
                                 && child.Format == ImGearMetadataFormats.PNG)
    {
      // The buffer is zeroed first so that missing entries are written as 0 rather than left
      // undefined.
      byte[] rawData = new byte[32];
                                                                 
      UAB.O( rawData, (byte)0);
      ImGearMetadataTree chroma = (ImGearMetadataTree)child;                        
       child = chroma.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_RED_X); 
      
      if (child != null && child is ImGearMetadataTree)           
      {
        TIB((ImGearMetadataTree)child, 
                       ref rawData, 0);       
      }
      child = chroma.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_RED_y);

      if (child != null && child is ImGearMetadataTree)           
      {
        TIB((ImGearMetadataTree)child, 
                     ref rawData, 8);       
      }
 
      child = chroma.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_GREEN_X);
      if (child != null && child is ImGearMetadataTree)           
      {
        TIB((ImGearMetadataTree)child, 
                     ref rawData, 16);       
      }
      child = chroma.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_GREEN_Y);

      if (child != null && child is ImGearMetadataTree)           
      {
        TIB((ImGearMetadataTree)child, 
                     ref rawData, 24);       
      }
      byte[] chunkName = LBB.A( JFC.B( 6747 ));
      int status = REB(_writer, chunkName, rawData, rawData.Length);
   }
 }
}

/// <summary>
/// Writes the 4-byte gamma chunk from the GAMA leaf, converted by WEB and stored big-endian. An
/// array value or a missing leaf writes nothing.
/// </summary>
private static void ZIB(XYB _writer, ImGearMetadataHead _head)
{
  byte [] rawData = new byte[4];
  ImGearMetadataTree _tree = (ImGearMetadataTree)_head.Child;     
  if (_tree == null)
    return;

  ImGearMetadataNode child = _tree.Children.LookUp((int)ImGearPNGTagIDs.IMG_PNG_GAMA);

  if (child != null)                                   
    if (child is ImGearMetadataLeaf               
                               && child.Format == ImGearMetadataFormats.PNG)     
    {                         
        ImGearMetadataLeaf _leaf = (ImGearMetadataLeaf)child;
      if (!(_leaf.Data is Array))              
      {
        FBB.O(WEB(_leaf.Data), rawData,  0, DBB.LA_ENDIAN_BIG);
        byte[] chunkName = LBB.A( JFC.B( 6738 ));
        int status = REB(_writer, chunkName, rawData, rawData.Length);
        }
      }
}

/// <summary>
/// Writes the one-byte sRGB chunk from a UBYTE leaf. As in UIB, the else pairs with the type check:
/// a missing leaf is skipped quietly, and a leaf with the wrong type raises a warning.
/// </summary>
private static void AJB(XYB _writer, ImGearMetadataHead _head)
{
  if (_head != null)                                              
   if ((_head).Format == ImGearMetadataFormats.PNG)      
    if (_head.Child != null)                              
     if (_head.Child is ImGearMetadataTree)
     { 
      ImGearMetadataLeaf _leaf = ((ImGearMetadataTree)_head.Child).Children.L
                                         (ImGearPNGTagIDs.IMG_PNG_SRGB);
       if (_leaf != null) 
        if (_leaf.NativeType is ImGearNativeDataTypes   
                && (ImGearNativeDataTypes) _leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_UBYTE
                                  && _leaf.Data != null
                                  && _leaf.Data is byte)
          {
             byte[] rawData = new byte[1] {(byte)_leaf.Data};
            byte[] chunkName = LBB.A( JFC.B( 6756 ));
            int status = REB(_writer, chunkName, rawData, 1);
            }
          else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                             JFC.B( 12698));
    }
}

/// <summary>
/// Shared warning used by CJB, DJB and EJB when a background value has the wrong type or shape.
/// </summary>
private static void BJB()
{
    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                JFC.B( 12978));
}

/// <summary>
/// Encodes a background value as one 2-byte big-endian ushort. It returns null after a warning when
/// the leaf is not USHORT or the data is not a single ushort.
/// </summary>
private static byte[] CJB(ImGearMetadataLeaf _leaf)
{
    byte[] rawData = null;

    if ((ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_USHORT)
    {
        if (_leaf.Data is ushort)
        {
            ushort val = (ushort)_leaf.Data;
            rawData = new byte[2];
            FBB.O(val, rawData, 0,  DBB.LA_ENDIAN_BIG);
                   
        }
        else
        { BJB(); }
    }
    else
    { BJB(); }
    return rawData;
}

/// <summary>
/// Encodes a background value as exactly three ushorts, 6 bytes big-endian. An array of any other
/// length, or another type, gives null and a warning.
/// </summary>
private static byte[] DJB(ImGearMetadataLeaf _leaf)
{
    byte[] rawData = null;

    if ((ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_USHORT)
    {
        if (_leaf.Data is ushort[] && ((ushort[])_leaf.Data).Length == 3)
        {
            
            ushort[] val = (ushort[])_leaf.Data;
            rawData = new byte[6];
            for (int i = 0; i < 3; i++)
                FBB.O(val[i], rawData, i * 2,
                                  DBB.LA_ENDIAN_BIG);
        }
        else
        { BJB(); }
    }
    else
    { BJB(); }

    return rawData;
}

/// <summary>
/// Encodes a background value as a single byte. It returns null after a warning when the leaf is
/// not UBYTE or its data is not one byte.
/// </summary>
private static byte[] EJB(ImGearMetadataLeaf _leaf)
{
    byte[] rawData = null;
    if ((ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_UBYTE)
    {
        if (_leaf.Data is byte)
        {
            rawData = new byte[1] {(byte)_leaf.Data};
        }
        else
        { BJB(); }
    }
    else
    { BJB(); }

    return rawData;
}

/// <summary>
/// Writes the background chunk, choosing the encoding by color type: A and D use one ushort, B and
/// E three ushorts, and C one byte. An unknown type, or a null from the helper, writes nothing.
/// </summary>
private static void FJB(XYB _writer, ImGearMetadataHead _head, BZB _colorType)
{
  if (_head != null)                                              
   if ((_head).Format == ImGearMetadataFormats.PNG)    
    if (_head.Child != null)                              
     if (_head.Child is ImGearMetadataTree)
     { 
      ImGearMetadataLeaf _leaf = ((ImGearMetadataTree)_head.Child).Children.L
                                         (ImGearPNGTagIDs.IMG_PNG_TAG_BACKGROUND);
       if (_leaf != null && _leaf.NativeType is ImGearNativeDataTypes   
                && _leaf.Data != null)
             {
               byte[] rawData = null;
               switch (_colorType)
               {
                   
                 case BZB.A:
                 case BZB.D:
                            rawData = CJB(_leaf);
                              break;
                      
                 case BZB.B:
                     case BZB.E:
                              rawData = DJB(_leaf);
                              break;

                case BZB.C: 
                  rawData = EJB(_leaf);
                        break;
                }         
                       
                       if (rawData != null && rawData.Length > 0)
                         {
                           byte[] chunkName = LBB.A( JFC.B( 6774 ));
                         int status = REB(_writer, chunkName, rawData, rawData.Length);
                       }
                   }
     }
}

/// <summary>
/// Returns the leaf's string as bytes from LBB.A, cut to maxLength characters with a warning when
/// it is longer. A missing leaf or a leaf that is not a CHAR string gives a warning and an empty
/// array, not null. The name argument starts each warning message.
/// </summary>
private static byte[] GJB(ImGearMetadataLeaf _leaf, int maxLength, string name)
{
    byte[] rawData = new byte[0];

    if (_leaf != null)
    {
        if (_leaf.NativeType is ImGearNativeDataTypes
            && (ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_CHAR
            && _leaf.Data != null)
        {
            if (_leaf.Data is string)
            {
                string val = (string)_leaf.Data;
                if (val.Length > maxLength)
                {
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, name + JFC.B( 13130));
                    val = val.Substring(0, maxLength);
                }
                rawData = LBB.A(val);
                return rawData;
            }
        }
        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, name + JFC.B( 13284));
    }
    else
    { ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, name + JFC.B( 13422)); }

    return rawData;
}

/// <summary>
/// Returns the leaf's own byte array, not a copy, when the leaf has native type UM and holds at
/// least one byte; otherwise it warns and returns null.
/// </summary>
private static byte[] HJB(ImGearMetadataLeaf _leaf)
{
    byte[] rawData = null;

    if (_leaf != null)
    {
        if (_leaf.NativeType is ImGearNativeDataTypes
            && (ImGearNativeDataTypes)_leaf.NativeType == (ImGearNativeDataTypes)UM
            && _leaf.Data != null)
        {
            if (_leaf.Data is byte[])
            {
                if (((byte[])_leaf.Data).Length > 0)
                {
                    rawData = (byte[])_leaf.Data;
                    return rawData;
                }
            }
        }
        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                           JFC.B( 13535));   
    }
    else 
    { ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                           JFC.B( 13687));   
    }

    return rawData;
}

/// <summary>
/// Writes a profile chunk for each ICCP subtree in the PNG metadata that holds a valid profile. The
/// payload is the name, a zero byte, another zero byte, then the profile compressed by SIB. A
/// subtree without profile bytes is skipped after HJB's warning.
/// </summary>
private static void IJB(XYB _writer, ImGearMetadataHead _head, EZB _options)
{
  if (_head != null && (_head).Format == ImGearMetadataFormats.PNG)      
    if (_head.Child != null && _head.Child is ImGearMetadataTree)
    { 
          foreach (ImGearMetadataNode _node in ((ImGearMetadataTree)_head.Child).Children)
          {  
            if (_node.Tag == (int)ImGearPNGTagIDs.IMG_PNG_ICCP && _node is ImGearMetadataTree)
            {
              ImGearMetadataTree _tree = (ImGearMetadataTree)_node;

              byte[] rawData = HJB(_tree.Children.L(ImGearPNGTagIDs.IMG_PNG_ICCP_PROFILE));
              if (rawData != null)
              {
                byte[] keyword = GJB(_tree.Children.L(ImGearPNGTagIDs.IMG_PNG_ICCP_PROFILE_NAME), QM, JFC.B( 13808));
                if (keyword != null)
                {
                  // The profile bytes are compressed before assembly, so a 3000-byte profile is
                  // stored as the SIB output, not as the raw bytes.
                  rawData = SIB(rawData, _options);

                                                                 
                  List<byte> vData = new List<byte>();
                  vData.AddRange(keyword);
                  vData.Add(0);
                  vData.Add(0);
                  vData.AddRange(rawData);
                  byte[] chunkName = LBB.A( JFC.B( 6765 ));
                  int status = REB(_writer, chunkName, vData.ToArray(), vData.Count);
                }
              }
            }
          }
    }
}

/// <summary>
/// Writes a profile chunk from the color profile in the codec data, laid out as the name cut to QM
/// bytes, two zero bytes, then the compressed profile. With no profile, or no profile bytes,
/// nothing is written.
/// </summary>
private static void IJB(XYB _writer, XY pcodec_data, EZB _options)
{
  byte[] keyData;                        

  if (pcodec_data.B.A == null)           
    return;

  if (pcodec_data.B.A.ProfileData == null) 
    return;

  ImGearColorProfile profile = pcodec_data.B.A;

  byte[] vData = LBB.A(profile.C);
  if (vData.Length > QM)
  {
    vData = (byte[])UAB.K(vData, QM);
  }

  // The array grows by two bytes, which are then set to zero. A 10-byte name becomes 12 bytes, and
  // the compressed profile is copied in from index 12.
  vData = (byte[])UAB.K(vData,vData.Length + 2);
  UAB.O(vData, vData.Length - 2, 2, (byte)0);

  int index = vData.Length;                                 
  byte[] keyData2 = profile.ProfileData;
  keyData2 = SIB(keyData2, _options);

  vData = (byte[])UAB.K(vData, vData.Length + keyData2.Length);

  Array.Copy(keyData2, 0, vData, index, keyData2.Length);

  keyData = vData;
  if (keyData != null)
  {
    byte[] chunkName = LBB.A( JFC.B( 6765 ));
    int status = REB(_writer, chunkName, keyData, keyData.Length);
    }
}

/// <summary>
/// Writes the transparency chunk when the page has transparency and the codec data flag D is set.
/// For palette images it writes one alpha byte per entry; for gray and RGB it writes the key color
/// as 16-bit samples through UEB.
/// </summary>
private static void JJB(XYB _writer, XY pcodec_data, ImGearPage page)
{
  if (page.Transparency != null) 
    if (pcodec_data.D)           
    {
      byte[] chunkName = LBB.A( JFC.B( 6729 ));

      if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.PALETTE)
      {
        if (page.DIB.Palette != null)
        {
                  ImGearRGBQuad[] palette = page.DIB.Palette;
          byte[] rawData = new byte[palette.Length];          
          int last = palette.Length;
          bool first = false;                                      
          // The scan runs from the last entry down, so the first match seen is the highest
          // matching index. Entries that match the display color get alpha 0, and all others get
          // 255.
          for (int i = palette.Length - 1; i >= 0; i--)
                  {
                    ImGearRGBQuad pal_entery = palette[i];
            if (page.Transparency.DisplayColor.Red == pal_entery.Red && page.Transparency.DisplayColor.Green ==
                    pal_entery.Green && page.Transparency.DisplayColor.Blue == pal_entery.Blue)
                      { 
              rawData[i] = 0;                  
              if (!first)                                      
                          {
                // last is one past the highest matching entry, and only that many bytes are
                // written. In a 16-entry palette with matches at 3 and 9, last is 10 and the
                // opaque entries 10 to 15 are left out. With no match, all 16 bytes of 255 are
                // written.
                last = i + 1;
                first = true;
              }
            }
            else
            {
              rawData[i] = 255; 
            }                    
                  }
          int status = REB(_writer, chunkName, rawData, last);
          }
    }
    else
    {
      // Gray images write one 2-byte big-endian sample made by UEB from the red component of the
      // display color and the first channel depth.
      if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.GRAY)  
      {    
        short k = UEB(page.Transparency.DisplayColor.Red, page.DIB.ChannelDepths[0]);
              byte[] rawData_1 = new byte[2];
        FBB.O(k, rawData_1, 0, 
                                         DBB.LA_ENDIAN_BIG);
        int status = REB(_writer, chunkName, 
                        rawData_1, rawData_1.Length);
        
      } 
      else if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.RGB)
      {
        byte[] rawData_2 = new byte[6];
        // RGB images write three 2-byte big-endian samples, one each for red, green and blue, 6
        // bytes in all.
        FBB.O(UEB(page.Transparency.DisplayColor.Red,
                      page.DIB.ChannelDepths[0]), rawData_2, 0, DBB.LA_ENDIAN_BIG);
        FBB.O(UEB(page.Transparency.DisplayColor.Green,
                            page.DIB.ChannelDepths[1]), rawData_2, 2, DBB.LA_ENDIAN_BIG);
        FBB.O(UEB(page.Transparency.DisplayColor.Blue,
                      page.DIB.ChannelDepths[0]), rawData_2, 4, DBB.LA_ENDIAN_BIG);
        int status = REB(_writer, chunkName, rawData_2, rawData_2.Length);
      }
    }
    }
}

/// <summary>
/// Returns the leaf's string when it is a CHAR string. Otherwise it warns and returns the default
/// text from JFC.B, so the result is never null.
/// </summary>
private static string KJB(ImGearMetadataLeaf _leaf)
{
    string rawData = JFC.B( 13817);

    if (_leaf != null)
    {
        if (_leaf.NativeType is ImGearNativeDataTypes
            && (ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_CHAR
            && _leaf.Data != null)
        {
            if (_leaf.Data is string)
            {
                rawData = (string)_leaf.Data;
                return rawData;
            }
        }
        ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                   JFC.B( 13830));   
    }
    else 
    { ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                   JFC.B( 14036));   
    }

    return rawData;
}

/// <summary>
/// Returns 8 when the leaf's data converts to the number 8, and 16 in every other case. A leaf that
/// is not a single UBYTE byte still gets converted, after a warning. A missing leaf or missing data
/// also gives 16, with a warning, and a failed conversion is swallowed and leaves 16.
/// </summary>
private static byte LJB(ImGearMetadataLeaf _leaf)
{
    byte result = 16;
    if (_leaf != null)
    {
        if (_leaf.Data != null)
        {
            if (!(_leaf.NativeType is ImGearNativeDataTypes
                    && (ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_UBYTE
                    && _leaf.Data is byte))
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                 JFC.B( 14222));

            try
            {
                if (Convert.ToUInt64(_leaf.Data) == 8)
                {
                    result = 8;
                }
            }
            catch (Exception) { }
        }
        else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                 JFC.B( 14446));
    }
    else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                 JFC.B( 14594));
    return result;
}

/// <summary>
/// Reads a tagged leaf as a byte: the value converts to a long and is clamped to 0..255, so 300
/// becomes 255 and -4 becomes 0. A missing leaf or a failed conversion gives 0. A wrong type warns
/// but is still converted.
/// </summary>
private static byte MJB(ImGearMetadataTree _tree, ImGearPNGTagIDs _tag)
{
    byte result = 0;
    ImGearMetadataLeaf _leaf = _tree.Children.L(_tag);
    if (_leaf != null)
    {
        if (!(_leaf.NativeType is ImGearNativeDataTypes 
                    && (ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_UBYTE
                        && _leaf.Data != null && _leaf.Data is byte))
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                 JFC.B( 14774));
                   
        try
        {
            long tmp = Convert.ToInt64(_leaf.Data);
            if (tmp < 0) tmp = 0;
            if (tmp > 255) tmp = 255;
            result = (byte)tmp;
        }
        catch (Exception) { }
    }
    else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                   JFC.B( 14879)); 
    return result;
}

/// <summary>
/// Reads a tagged leaf as a ushort through Convert.ToInt64 with the same clamping as MJB. A missing
/// leaf or a failed conversion gives 0, and a type other than USHORT warns but is still converted.
/// </summary>
private static ushort NJB(ImGearMetadataTree _tree, ImGearPNGTagIDs _tag)
{
    ushort result = 0;
    ImGearMetadataLeaf _leaf = _tree.Children.L(_tag);
    if (_leaf != null)
    {
        if (!(_leaf.NativeType is ImGearNativeDataTypes
                    && (ImGearNativeDataTypes)_leaf.NativeType == ImGearNativeDataTypes.IMG_NDT_USHORT
                        && _leaf.Data != null && _leaf.Data is ushort))
                    ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA,
                                JFC.B( 14774));

        try
        {
            long tmp = Convert.ToInt64(_leaf.Data);
            if (tmp < 0) tmp = 0;
            if (tmp > 255) tmp = 255;
            result = (ushort)tmp;
        }
        catch (Exception) { }
    }
    else ImGearWarning.D(ImGearErrorCodes.INVALID_METADATA, 
                                   JFC.B( 15009));
    return result;
}

/// <summary>
/// Builds a 6-byte significant-bits payload: red, green, blue and reserved as one byte each at
/// offsets 0 to 3, then alpha as a 2-byte big-endian value at offsets 4 and 5.
/// </summary>
private static byte[] OJB(ImGearMetadataTree _tree)
{
    byte[] result = new byte[6];
    result[0] = MJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_RED);
    result[1] = MJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_GREEN);
    result[2] = MJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_BLUE);
    result[3] = MJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_RESERVED);
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_ALPHA), result, 4, DBB.LA_ENDIAN_BIG);
    return result;
}

/// <summary>
/// Builds a 10-byte payload with the five values red, green, blue, reserved and alpha, each a
/// 2-byte big-endian value at offsets 0, 2, 4, 6 and 8.
/// </summary>
private static byte[] PJB(ImGearMetadataTree _tree)
{
    byte[] result = new byte[10];
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_RED), result, 0, DBB.LA_ENDIAN_BIG);
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_GREEN), result, 2, DBB.LA_ENDIAN_BIG);
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_BLUE), result, 4, DBB.LA_ENDIAN_BIG);
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_RESERVED), result, 6, DBB.LA_ENDIAN_BIG);
    FBB.O(NJB(_tree, ImGearPNGTagIDs.IMG_PNG_TRUSEBIT_ALPHA), result, 8, DBB.LA_ENDIAN_BIG);
    return result;
}

#endregion NE

}    // class GZB
}    // namespace A
