using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
  /// <summary>
  /// <para>Codec for a four-plane CMYK raster file format.</para>
  /// <para>Detects, reads and writes single-page files of this format.</para>
  /// </summary>
  internal class ScitexCtFormat : LY
  {
    private const int TagZoneType=4100;
    private const int TagZoneCount=4101;
    private const int TagUnits=4102;
    private const int TagPlaneCount=4103;
    private const int TagPlaneMask=4104;
    private const int TagHorizontalResolution=4105;
    private const int TagVerticalResolution=4106;
    private const int TagHeight=4107;
    private const int TagWidth=4108;
    private const int TagFlags=4109;

    /// <summary>
    ///	Default Constructor
    /// </summary>
    public ScitexCtFormat()
    {
      Initialize();
    }

    /// <summary>
    /// Gets the saving options for the save. Allows save with
    /// Unknown and None compressions only.
    /// </summary>
    /// <param name="Page">Image being saved to the file</param>
    /// <param name="Info">Contains the codec-specific save options to be verified</param>
    /// <param name="Compression">Compression Type</param>
    /// <param name="Options">Save options</param>
    /// <param name="Allocate">Indicates if codec should allocate page content</param>
    /// <returns>Saving Options</returns>
    public override XY
    GQ(ImGearRasterPage Page, BY Info, ImGearCompressions Compression,
      ImGearSaveOptions Options, bool Allocate)
    {
      if(Compression != ImGearCompressions.Unknown
        && Compression != ImGearCompressions.None) {
        return(null);
      }
      ArrayList AList=new ArrayList();
      AList.Add(new EZ(ImGearColorSpaceIDs.CMYK, 8, 0, null));
      return(GZ.U(Page, AList, Options, Allocate));
    }
    private void Initialize()
    {
      this.A=ImGearFormats.SCI_CT;
      B=MOB.B(7028);
      C=MOB.B(7035);
      D=MOB.B(7082);
    }
    /// <summary>Test if given stream has proper ScitexCtFormat file structure.</summary>
    ///	<param name="Stream">Stream to test.</param>
    ///	<returns>True or false.</returns>
    public override bool JP(VDB Stream)
    {
      if(!Stream.KB(80)) {
        return(false);
      }
      Stream.BC=ABB.LittleEndian;

      byte[] Bytes=Stream.LC(80);

      // Convert the bytes to a string and look for the header text
      string s=XLB.J(Bytes).ToLower();
      if(s.IndexOf(MOB.B(7093))>=0) {
        // If we find a match, verify that the ScitexCtFormat file format signature
        // checks out.
        long Pos=Stream.OB(80, RDB.Begin);  // Skip past the name block
        Bytes=Stream.LC(2);  // Read two bytes
        if((Bytes[0] == 'C') && (Bytes[1] == 'T')) {
          return(true);
        }
      }
      return(false);
    }

    /// <summary>
    /// Creates a new ScitexCtFormat page.
    /// </summary>
    /// <param name="Info">Info for the image
    /// </param>
    /// <returns>ImageGear Raster Page</returns>
    public override ImGearRasterPage UP(IY Info)
    {
      int[] SPP={
                  8, 8, 8, 8
                };
      ImGearColorSpace Space=new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
      PageInfo Package=(PageInfo)Info;

      return(new ImGearRasterPage(
        Package.Parameters.Width, Package.Parameters.Height,
        Space, SPP, false));
    }
    /// <summary>
    /// Returns the number of pages in the stream. ScitexCtFormat only has a max
    /// of one page.
    /// </summary>
    /// <param name="Stream">Stream
    /// </param>
    /// <param name="Info">The Codec Info object </param>
    /// <returns>Number of Pages in the Stream.
    /// </returns>
    public override int WO(VDB Stream, BY Info)
    {
      return(1);
    }
    private void PutBMBHeader(ImGearRasterPage Page, VDB Stream, int Count,
      SaveInfo Info)
    {
      PageInfo Package=new PageInfo();

      WDB FileSource=Stream as WDB;
      if(null!=FileSource) {
        if(((VDB)FileSource).FB is FileStream) {
          string Name=((FileStream)((VDB)FileSource).FB).Name;
          int SlashOffset=Name.LastIndexOf(MOB.B(7102));
          if(SlashOffset>=0) {
            Package.Name=XLB.K(Name.Remove(0, SlashOffset+1));
          }
        }
      }
      if (null==Package.Name) {
        Package.Name=XLB.K(MOB.B(7105));
      }
      Package.ZoneType=XLB.WLB.A;
      Package.ZoneCount=0;
      Package.Parameters.Units=1;
      Package.Parameters.PlaneCount=4;       // Four planes
      Package.Parameters.PlaneMask=XLB.L(15);
      Package.Parameters.HorizontalResolution=0.0;
      Package.Parameters.VerticalResolution=0.0;
      Package.Parameters.Height=Page.DIB.Height;
      Package.Parameters.Width=Page.DIB.Width;
      Package.Parameters.Flags=0;

      Stream.BC=ABB.LittleEndian;
      Stream.IB(Package.Name);                     //  ANSI text string

      long StartPos=Stream.OB(80, RDB.Begin);
      Stream.IB((short)Package.ZoneType);   // Zone Type
      XLB.P(Stream, Package.ZoneCount);           // Zone Count
      long CurPos=Stream.OB(1024, RDB.Begin);
      Stream.IB(Package.Parameters.Units);
      Stream.IB(Package.Parameters.PlaneCount);        // Plane Count
      Stream.IB((short)Package.Parameters.PlaneMask); // Plane Mask
      XLB.N(Stream, Package.Parameters.HorizontalResolution);         // Horizontal Resolution
      XLB.N(Stream, Package.Parameters.VerticalResolution);
      XLB.P(Stream, Package.Parameters.Height);         // Plane Height
      XLB.P(Stream,  Package.Parameters.Width);        // Plane Width
      Stream.IB(Package.Parameters.Flags);        // Flags

      StartPos=Stream.OB(2048, RDB.Begin);

      Info.Header=Package;
    }

    // This routine writes the image data to the ScitexCtFormat file
    private void PutBMBData(ImGearRasterPage Page, VDB Stream, SaveInfo Info,
      XY SavingOptions)
    {
      int x, y;
      int Width=Page.DIB.Width;
      int Height=Page.DIB.Height;
      int Modulo=Width;
      int PlaneExtent;

      if(0 != Modulo % 2) {
        ++Modulo;
      }
      PlaneExtent=Modulo+Modulo;
      int PlaneDist=PlaneExtent+Modulo;

      byte[] U=new byte[Modulo*4];
      for(y=0; y<Height; y++) {
        // Get a line of data
        ImGearArrayRef DataRef=SavingOptions.K(Page.DIB, y, SavingOptions);
        byte[] Data=(byte[])DataRef.Content;
        int pData=DataRef.Offset; //start at index pointed to by Offset
        for(x=0; x<Width; x++) {
          // Initialize the output buffer
          U[x]=(byte)(~Data[pData++]);
          U[x+Modulo]=(byte)(~Data[pData++]);
          U[x+PlaneExtent]=(byte)(~Data[pData++]);
          U[x+PlaneDist]=(byte)(~Data[pData++]);
        }
        // Write the data to the file
        Stream.IB(U);
      }
    }

    /// <summary>
    /// Open the file and put a file header in it. Only supports Unknown
    /// and None compressions.
    /// </summary>
    /// <param name="Page">Image page to save
    /// </param>
    /// <param name="Stream">File stream object
    /// </param>
    /// <param name="Count">Index of the page to save
    /// </param>
    /// <param name="Compression">Compression mode
    /// </param>
    /// <param name="Mode">Save mode
    /// </param>
    /// <param name="Options">Codec dependent options
    /// </param>
    /// <param name="Info">Codec Info Object for Save</param>
    public override void EQ(ImGearRasterPage Page, VDB Stream,
      int Count, ImGearCompressions Compression, ImGearSavingModes Mode,
      ImGearSaveOptions Options, BY Info)
    {
      // Setup defaults
      if(Compression==ImGearCompressions.Unknown) {
        Compression=ImGearCompressions.None;
      }
      SaveInfo MyInfo=(SaveInfo)Info;
      using(XY SavingOptions=base.GQ(Page, Info, Compression, Options)) {
        if(null==SavingOptions) {
          ImGearException.ThrowError(ImGearErrorCodes.BadCompression,
            MOB.B(31), (int)ImGearFormats.SCI_CT, (int)Compression);
        }
        // Write the header
        PutBMBHeader(Page, Stream, Count, MyInfo);
        // Write the data
        PutBMBData(Page, Stream, MyInfo, SavingOptions);
      }
    }

    /// <summary>
    /// Returns a Codec Info Object to pass into GetPageInfo.
    /// </summary>
    /// <returns><see cref="BY" />Codec Page Info</returns>
    public override BY
    PP()
    {
      return(new SaveInfo());
    }
    /// <summary>
    /// Gets the metadata for the given page.
    /// </summary>
    /// <param name="Stream">Istream
    /// </param>
    /// <param name="Count">Index of Page to retreive the page info for
    /// </param>
    /// <param name="AllocateMemory">True if page memory should be allocated - False If not.
    /// </param>
    /// <param name="Info"> The Codec Info object
    /// </param>
    /// <returns>Codec Metadata
    /// </returns>
    ///
    public override IY
    RP(VDB Stream, int Count, bool AllocateMemory, BY Info)
    {
      PageInfo Package=new PageInfo();

      long StartPos=Stream.OB(80, RDB.Begin);
      Package.ZoneType=(XLB.WLB)Stream.DC();
      Package.ZoneCount=XLB.O(Stream);
      long CurPos=Stream.OB(1024, RDB.Begin);
      Package.Parameters.Units=Stream.LB();
      Package.Parameters.PlaneCount=Stream.LB();
      Package.Parameters.PlaneMask=(ushort)Stream.DC();
      Package.Parameters.PlaneMask=XLB.L(Package.Parameters.PlaneMask);
      Package.Parameters.HorizontalResolution=XLB.M(Stream);
      Package.Parameters.VerticalResolution=XLB.M(Stream);
      Package.Parameters.Height=XLB.O(Stream);
      Package.Parameters.Width=XLB.O(Stream);
      Package.Parameters.Flags=Stream.LB();

      Package.AL=new ImGearMetadataTree(ImGearMetadataFormats.SCI_CT,
        (int)ImGearFormats.SCI_CT);
      if(AllocateMemory) {
        int bfIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagZoneType,
          Package.ZoneType, ImGearNativeDataTypes.Word, false));
        int giIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagZoneCount,
          Package.ZoneCount, ImGearNativeDataTypes.Word, false));
        int iIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagUnits,
          Package.Parameters.Units, ImGearNativeDataTypes.Byte, false));
        Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagPlaneCount,
          Package.Parameters.PlaneCount, ImGearNativeDataTypes.Byte, false));
        Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagPlaneMask,
          Package.Parameters.PlaneMask, ImGearNativeDataTypes.UInt, false));
        Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagHorizontalResolution,
          Package.Parameters.HorizontalResolution, ImGearNativeDataTypes.Double, false));
        int hIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagVerticalResolution,
          Package.Parameters.VerticalResolution, ImGearNativeDataTypes.Double, false));
        int yIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagHeight,
          Package.Parameters.Height, ImGearNativeDataTypes.Word, false));
        int dIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagWidth,
          Package.Parameters.Width, ImGearNativeDataTypes.Word, false));
        int ffIndex=Package.AL.Children.Add(
          new ImGearMetadataLeaf(ImGearMetadataFormats.SCI_CT, TagFlags,
          Package.Parameters.Flags, ImGearNativeDataTypes.Byte, false));
      }
      return(Package);
    }

    /// <summary>
    /// Loads the page from the stream.
    /// </summary>
    /// <param name="Page">Image page to be loaded into
    /// </param>
    /// <param name="Stream">Input data stream
    /// </param>
    /// <param name="Info">Codec Info Object
    /// </param>
    public override void TP(ImGearRasterPage Page, VDB Stream, IY Info)
    {
      int i, j, k;
      PageInfo MyInfo=(PageInfo)Info;

      int Width=MyInfo.Parameters.Width;
      short Plane=1;
      int Found=0;
      byte[] Planes=new byte[4];
      byte[] Planedata=null;
      byte[] Data=null;

      // Make sure only 4 planes are being decoded
      if(MyInfo.Parameters.PlaneCount>4) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidSpaceSamplesCount);
      }
      // Jump over the header in the ScitexCtFormat file
      if(2048!=Stream.OB(2048, RDB.Begin)) {
        ImGearException.ThrowError(ImGearErrorCodes.EOF);
      }
      // Compute the modulo size
      int Modulo=Width;
      if(0 != Modulo % 2) {
        Modulo++;
      }

      // Compute the maps for each plane
      for(i=0; i<MyInfo.Parameters.PlaneCount; i++) {
        if(0 != (Plane&MyInfo.Parameters.PlaneMask)) {
          Planes[Found]=(byte)(i);
          Found++;
        }
        Plane<<=1;
      }
      // Allocate a buffer to hold a single line
      int LineLength=Found*Modulo;

      // Compute the number of bytes per row
      int InLineWidth=(int)((((Page.DIB.Width*Page.DIB.BitDepth)+31)&-32)>>3);
      int PixelSize=4;
      Data=(byte[])Page.DIB.GetImage().Content;

      int realrow=0;
      if(0 != (MyInfo.Parameters.Flags&1)) {
        // if the image needs to be flipped, start a realrow at the last line
        // of the image
        realrow+=InLineWidth*(MyInfo.Parameters.Height-1);
      }

      // Read all lines
      for(i=0; i<MyInfo.Parameters.Height; i++) {
        // Read a line
        Planedata=(byte[])(Stream.LC(LineLength));
        if((null == Planedata) || (Planedata.Length!=LineLength)) {
          ImGearException.ThrowError(ImGearErrorCodes.BadFileContents);
        }

        // Update one bit in each of the relevant planes
        int Row=realrow;
        for(j=0; j<Width; j++) {
          int realcol;
          if(0 != (MyInfo.Parameters.Flags&2)) {
            // if the image needs to be flipped, start the column from the last
            // column in the image line.
            realcol=Width-1-j;
          }
          else {
            // normally you would index from the first column in the line
            realcol=j;
          }

          for(k=0; k<Found; k++) {
            Data[Row+Planes[k]]=(byte)(~Planedata[realcol]);
            realcol+=Modulo;
          }
          Row+=PixelSize;
        }
        if(0 != (MyInfo.Parameters.Flags&1)) {
          // if the image needs to be flipped, start at the line just above
          // the current line
          realrow-=InLineWidth;
        }
        else {
          // normally read lines starting on the first line
          realrow+=InLineWidth;
        }
      }
    }

    /// <summary>
    /// Private Holder routine for Codec Info
    /// </summary>
    private class PageInfo : IY
#region "holds data"
    {
      public int ZoneCount;
      public PlaneHeader Parameters;
      public XLB.WLB ZoneType;
      public byte[] Name;

      public PageInfo()
      {

      }

      public override ImGearCompressions ZK
      {
        get
        {
          return ImGearCompressions.None;
        }
      }

      public struct PlaneHeader
      {
        public byte Units, PlaneCount;
        public ushort PlaneMask;
        public double HorizontalResolution, VerticalResolution;
        public int Height, Width;
        public byte Flags;
      }
#endregion
    }

    private class SaveInfo : BY
    {
      public SaveInfo()
      {
        Header=null;
      }
      public PageInfo Header;
    }
  }
}
