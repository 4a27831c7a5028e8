using System.Collections;

using ImageGear.Core;
using ImageGear.Formats;


namespace A
{
  /// <summary>
  /// Microsoft Paint (MSP) bitmaps class. Read only, no save!
  /// </summary>
  internal class MspFormat : LY
  {
    #region Private Constants
    private const int COMPRESSION_NONE = 1;
    private const int COMPRESSION_RLE = 2;

    private const int V1_KEY1 = 0x6144;			// version 1 signature, first word
    private const int V1_KEY2 = 0x4D6E;			// version 1 signature, second word

    private const int V2_KEY1 = 0x694C;			// version 2 signature, first word
    private const int V2_KEY2 = 0x536E;			// version 2 signature, second word

    #endregion

    #region Constructor
    /// <summary>
    /// Class constructor.
    /// </summary>
    public MspFormat ()
    {
      SetLocals ();
    }	// MspFormat

    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the options that can be changed while saving in this file format. 
    /// This instance is used to create dynamical options GUI in 
    /// ImageGear Pro TWAIN GUI set.
    /// </summary>
    /// <param name="gr">Target image.</param>
    /// <param name="oo">Generic options.</param>
    /// <param name="cmpr">Compression to be used.</param>
    /// <param name="so">Saving options class.</param>
    /// <param name="fForTWAIN">True if the method was called for TWAIN.</param>
    /// <returns>Options information.</returns>
    public override XY GQ (
      ImGearRasterPage gr, BY oo, 
      ImGearCompressions cmpr, 
      ImGearSaveOptions so, 
      bool fForTWAIN)
    {
      ArrayList list = new ArrayList ();
      list.Add (new EZ (
        ImGearColorSpaceIDs.I, 8, 
        0, null));
      return (GZ.U (gr, list, so, fForTWAIN));
    }	// GQ

    /// <summary>
    /// Creates a raster page based on the IFD information.
    /// </summary>
    /// <param name="ifd">Initialized IFD.</param>
    /// <returns>New raster page.</returns>
    public override ImGearRasterPage UP (IY ifd)
    {
      Ifd	d = (Ifd) ifd;
      // One channel of depth 1 gives the monochrome page that the file format holds.
      int[]	ints = { 1 };
      ImGearResolution	res = new ImGearResolution ();
      res.Units		= ImGearResolutionUnits.INCHES;
      // The header aspect fields are not used here; the page always gets 300 by 300 dots per inch.
      res.XNumerator	= res.YNumerator = 300;
      res.XDenominator	= res.YDenominator = 1;
      ImGearRasterPage rp = 
        new ImGearRasterPage (d.Header.Width, d.Header.Height, 
        new ImGearColorSpace (ImGearColorSpaceIDs.I), ints, false);
      rp.DIB.ImageResolution = res;
      // AL is only set when metadata was requested and the checksum matched; otherwise a null
      // child is attached here.
      rp.Metadata.Child = (ImGearMetadataNode) d.AL;
      return (rp);
    }	// UP

    /// <summary>
    /// Determines if the stream is a valid file in this file format.
    /// </summary>
    /// <param name="dis">Source DataInfo.</param>
    /// <returns>True if the stream is in this file format.</returns>
    public override bool JP (VDB dis)
    {
      // At least four bytes are needed for the two signature words; a shorter stream is rejected
      // before anything is read.
      if (!dis.KB (4))
        return false;
      // Signature and header words are little-endian 16-bit values. JP sets the byte order on the
      // shared reader, and RP and TP depend on it.
      dis.BC = ABB.LITTLE_ENDIAN;
      int n1 = dis.DC ();
      int n2 = dis.DC ();
      if (n1 == V1_KEY1 && n2 == V1_KEY2 ||
        n1 == V2_KEY1 && n2 == V2_KEY2)
        return (true);
      return (false);
    }	// JP

    /// <summary>
    /// Reads the IFD information.
    /// </summary>
    /// <param name="dis">DataInfo that contains information about the compressed data.</param>
    /// <param name="pageNo">Page number.</param>
    /// <param name="fReadMetadata">True if metadata should be read.</param>
    /// <param name="so">Generic open options.</param>
    /// <returns>Initialized IFD.</returns>
    public override IY  RP (VDB dis, int pageNo, bool fReadMetadata, BY so)
    {
      short[]		mods = new short[3];
      Ifd		ifd = new Ifd ();
      // The header is always read from offset 0, whatever position JP left the stream at.
      dis.OB (0, RDB.Begin);
      ifd.Header.Key1	= dis.DC ();
      // Every header word, the checksum included, is folded into the XOR. With a stored checksum
      // equal to the XOR of the first twelve words, checker ends at zero.
      int checker = ifd.Header.Key1;
      ifd.Header.Key2	= dis.DC ();
      checker ^= ifd.Header.Key2;
      ifd.Header.Width	= dis.DC ();
      checker ^= ifd.Header.Width;
      ifd.Header.Height	= dis.DC ();
      checker ^= ifd.Header.Height;
      ifd.Header.XAspect	= dis.DC ();
      checker ^= ifd.Header.XAspect;
      ifd.Header.YAspect	= dis.DC ();
      checker ^= ifd.Header.YAspect;
      ifd.Header.XAspectPrinter	= dis.DC ();
      checker ^= ifd.Header.XAspectPrinter;
      ifd.Header.YAspectPrinter	= dis.DC ();
      checker ^= ifd.Header.YAspectPrinter;
      ifd.Header.PrinterWidth	= dis.DC ();
      checker ^= ifd.Header.PrinterWidth;
      ifd.Header.PrinterHeight	= dis.DC ();
      checker ^= ifd.Header.PrinterHeight;
      ifd.Header.XAspectCorr	= dis.DC ();
      checker ^= ifd.Header.XAspectCorr;
      ifd.Header.YAspectCorr	= dis.DC ();
      checker ^= ifd.Header.YAspectCorr;
      ifd.Header.Checksum	= dis.DC ();
      checker ^= ifd.Header.Checksum;
      // The last three words are padding; they are read so the stream ends at byte 32, where the
      // line table or the pixel data starts, and they are left out of the checksum.
      mods [0]	= dis.DC ();
      mods [1]	= dis.DC ();
      mods [2]	= dis.DC ();
      ifd.Header.Padding	= mods;
      //the header words including the checksum XOR to zero in a valid file
      if (checker == 0)
      {
        // Only the version 1 signature means uncompressed data. Any other signature that passes
        // the checksum is treated as RLE, because JP has already limited the signatures to these
        // two pairs.
        if (ifd.Header.Key1 == V1_KEY1 && ifd.Header.Key2 == V1_KEY2)
          ifd.Header.Compression = COMPRESSION_NONE;
        else
          ifd.Header.Compression = COMPRESSION_RLE;
        if (fReadMetadata)
        {
          // The tree is given nine as its second argument, while fourteen leaves, 1800 to 1813,
          // are added below, one for each header field in file order.
          ifd.AL = new ImGearMetadataTree (ImGearMetadataFormats.MSP, 9);
          int i =		ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1800, ifd.Header.Key1, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1801, ifd.Header.Key2, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1802, ifd.Header.Width, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1803, ifd.Header.Height, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1804, ifd.Header.XAspect, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1805, ifd.Header.YAspect, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1806, ifd.Header.XAspectPrinter, ImGearNativeDataTypes.INT16, false));
          int x =		ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1807, ifd.Header.YAspectPrinter, ImGearNativeDataTypes.INT16, false));
          int y =		ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1808, ifd.Header.PrinterWidth, ImGearNativeDataTypes.INT16, false));
          int hl =	ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1809, ifd.Header.PrinterHeight, ImGearNativeDataTypes.INT16, false));
          int hr =	ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1810, ifd.Header.XAspectCorr, ImGearNativeDataTypes.INT16, false));
          int vr =	ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1811, ifd.Header.YAspectCorr, ImGearNativeDataTypes.INT16, false));
          ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1812, ifd.Header.Checksum, ImGearNativeDataTypes.INT16, false));
          // The padding words are stored as one INT16 array leaf, not as three separate leaves.
          int rem =	ifd.AL.Children.Add (new ImGearMetadataLeaf (ImGearMetadataFormats.MSP, 
            1813, ifd.Header.Padding, ImGearNativeDataTypes.INT16ARRAY, false));
        }
      }
      return (ifd);
    }	// RP

    /// <summary>
    /// Gets generic open options.
    /// </summary>
    /// <returns>Generic open options.</returns>
    public override BY PP ()
    {
      // Returning null means this format takes no open options; MspOpenOptions is never created.
      return (null);
    }	// PP

    /// <summary>
    /// Gets the number of pages in the file. Returns 1.
    /// </summary>
    /// <param name="dis">Source stream.</param>
    /// <param name="so">Generic open options.</param>
    /// <returns>Number of pages in the file. Returns 1.</returns>
    public override int WO (VDB dis, BY so)
    {
      // A file always holds a single page, so the stream is not read to count pages.
      return (1);
    }	// WO

    /// <summary>
    /// Writes image data. Writing files in this format is not supported, 
    /// so this method does nothing.
    /// </summary>
    /// <param name="rp">Raster page to write.</param>
    /// <param name="dos">Target stream.</param>
    /// <param name="pageOffset">Page offset.</param>
    /// <param name="compression">Compression.</param>
    /// <param name="mode">Saving mode.</param>
    /// <param name="so">Saving options.</param>
    /// <param name="roDICOM">Generic save options.</param>
    public override void EQ(ImGearRasterPage rp, VDB dos, 
      int pageOffset, ImGearCompressions compression, ImGearSavingModes mode, 
      ImGearSaveOptions so, BY roDICOM)
    {
    }	// EQ

    #endregion

    #region Private Methods
    /// <summary>
    /// Sets up local fields.
    /// </summary>
    private void SetLocals ()
    {
      A = ImGearFormats.MSP;
      B = MOB.B (6095);
      C = MOB.B (6095);
      D = MOB.B (6102);
    }	// SetLocals

    #region RLE unpacking

    /// <summary>
    /// Unpack the strip received as a parameter
    /// </summary>
    /// <returns>unpacked strip as a byte array</returns>
    private byte [] UnpackByteRuns(
      byte [] data,       //the strip as a byte array
      int lineCount       //line count
      )
    {
      // The output buffer is always lineSize bytes long, whatever the compressed input holds.
      byte [] result = new byte [lineCount];      //result buffer

      int srcPosition = 0;  //position in source
      int tgtPosition = 0;  //position in target

      byte count;           //repeat count
      byte value;           //repeat value

      int lenData = data.Length;

      // lineCount counts output bytes still free in the line, not lines, and decoding stops when
      // it reaches zero or when the input runs out.
      while(lineCount > 0)
      {
        if(lenData == 0)      //reached end of input data
          break;

        // A zero byte starts a three-byte run record: marker, repeat count, repeat value. For
        // example 00 05 FF writes five 0xFF bytes.
        if(data[srcPosition] == 0)      //if the next byte is a marker
        {
          if(lenData < 3)               //but no room in source buffer to read the value and the data byte after it
            break;                      //abort

          lenData -= 3;               //otherwise take three bytes off the data count

          count = data[++srcPosition];    //read repeat count,
          value = data[++srcPosition];    //and value

          // Stopping on an oversized count keeps tgtPosition inside result; the rest of the line
          // is left as zero bytes.
          if(count > lineCount)          //if the repeat count is so big so as to exceed the buffer size
            break;                      //there must be something wrong, --> abort

          for(int i=0; i<count; i++)   //otherwise copy the value into the destination buffer
            result[tgtPosition++]=value;

          lineCount -= count;        //decrement line count (remaining buffer size) on the output buffer
          srcPosition++;
        }  
        else      //next byte in source buffer is a count (no repeat marker)
        {
          // A nonzero first byte is a literal count: that many bytes follow and are copied
          // unchanged. For example 03 AA BB CC writes AA BB CC and uses four input bytes.
          count = data[srcPosition++];    //get repeat count and adjust source position

          if(count > lineCount)            //if the repeat count is so big so as to exceed the buffer size
            break;                        //abort

          // The literal needs count+1 bytes of input. Since the test uses >=, a literal that
          // exactly fills the remaining input is also rejected, which stops decoding of that line.
          if(count >= lenData)             //if the source buffer does not hold the count byte plus the literal bytes
            break;                        //abort

          for(int i = 0 ; i<count; i++)  //otherwise copy the data from source to destination buffer
            result[tgtPosition++] = data[srcPosition++];

          lineCount -= count;       //decrement line count (remaining buffer size) on the output buffer
          lenData -= count+1;       //on the input buffer, decrement size as well, take the count plus one byte off (count)
        }
      }
      return result;
    }	// UnpackByteRuns

    #endregion

    /// <summary>
    /// Read Microsoft Paint bitmap image. Reads data from input streams (which can be multiple file streams as well)
    /// into [DIB].
    /// </summary>
    /// <param name="rp">Raster page to read to.</param>
    /// <param name="dis">Stream to read from.</param>
    /// <param name="ifd">Info on how the data is organized in streams.</param>
    public override void TP(ImGearRasterPage rp, VDB dis, IY ifd)
    {
      int		lineSize;     	//size of line in bytes
      byte [] 	strip;        	//strip data

      Ifd		dd = (Ifd) ifd;
      short []	stripByteCounts = new short [dd.Header.Height];

      //raster lines are padded to byte boundaries                                     
      lineSize = (rp.DIB.Width * rp.DIB.BitDepth + 7 & ~7) >> 3;

      //prepare the strip array information if RLE unpacking is gonna take place
      if(dd.Header.Compression == COMPRESSION_RLE)
      { 
        // The per-line byte count table (one word per line, Height entries) follows the 32-byte
        // header directly and must be read in full before any line data.
        for (int i=0; i < dd.Header.Height;i++)
          stripByteCounts[i] = dis.DC();
      }

      KBB dst = (KBB)rp.DIB;
      int[] pLine = GDB.O(dst.Width);

      // Lines are stored top to bottom, and line i goes to row i of the DIB.
      for (int i=0; i < dd.Header.Height;i++)    //read each strip
      {
        if (dd.Header.Compression == COMPRESSION_RLE)
        {
          // Each RLE line is read as exactly srcSize bytes taken from its own table entry, so the
          // stream position stays aligned with the next line even when unpacking stops early.
          int srcSize = (ushort) stripByteCounts[i];    //strip byte counts are unsigned words
          byte [] src = new byte[srcSize];    //size of data to read and unpack
          dis.MB(src, 0, srcSize);
          //read from input streams into src[]
          strip = new byte[lineSize];
          // UnpackByteRuns returns a fresh buffer of lineSize bytes, so the allocation just above
          // is replaced; any tail the runs did not fill stays zero.
          strip = UnpackByteRuns (src, lineSize);
        }
        else
        {
          strip = new byte[lineSize];
          dis.MB(strip, 0, lineSize);
        }
        // The bytes of one line are expanded into one value per pixel and then packed into row i
        // of the destination.
        GDB.R(strip, 0, pLine, dst.Width);
        dst.D[i] = GDB.P(pLine);
      }
    }	// TP

    #endregion

    #region Private Classes
    /// <summary>
    /// Contains IFD information.
    /// </summary>
    private class Ifd : IY
    {
      public MspHeader Header;

      #region Public Properties

      /// <summary>
      /// Gets compression type.
      /// </summary>
      public override ImGearCompressions ZK
      {
        get
        {
          ImGearCompressions	comp = ImGearCompressions.UNKNOWN;
          switch (Header.Compression)
          {
          case COMPRESSION_NONE:
            comp = ImGearCompressions.NONE;
            break;
          case COMPRESSION_RLE:
            comp = ImGearCompressions.RLE;
            break;
          }
          return (comp);
        }
      }	// ZK

      #endregion
    }	// class Ifd
    /// <summary>
    /// Generic open options class.
    /// </summary>
    private class MspOpenOptions : BY
    {

    }	// class MspOpenOptions

    /// <summary>
    /// File header structure
    /// </summary>
    private struct MspHeader
    {
      public int Key1;              //first signature word
      public int Key2;              //second signature word
      public int Width;             //image width
      public int Height;            //image height, number of lines
      public int XAspect;
      public int YAspect;
      public int XAspectPrinter;
      public int YAspectPrinter;
      public int PrinterWidth;
      public int PrinterHeight;
      public int XAspectCorr;
      public int YAspectCorr;
      public int Checksum;
      public short[] Padding;
      /// <summary>
      /// Compression is not read from the file. RP derives it from the signature, and it stays zero
      /// when the checksum fails.
      /// </summary>
      public int Compression;       //compression type
    }	// struct MspHeader
    #endregion
  }	// MspFormat
}	// namespace A
