namespace ImageGear.Formats.JPEG2K
{
  using System;
  using ImageGear.Core;
  using Grading;


  /// <summary><para>Contains general methods required to use ImageGear for JPEG 2000 
  /// format.</para></summary>
  /// <include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/summary/para[@id='Description']/*"/>
  /// <remarks><include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/remarks[@id='AllowEmpty']/*"/></remarks>
  /// <qualifier><include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/qualifier[@id='Basic']/*"/></qualifier>
  /// <seealso class="ImGearJPEG2KProperties"/>
  /// <seealso class="ImGearJPEG2KModeRecommendation">Mode Recommendation</seealso>
  /// <language name="C#">public class ImGearJPEG2K</language>
  public sealed class ImGearJPEG2K
  {
    // Since this class contains only static methods it should have a private constructor
    // to prevent an implicit constructor.
    private ImGearJPEG2K() {}

    /// <summary>The name of the pixel-based tolerance parameter, as the web renderer (011) sets it.</summary>
    public static readonly string PIXEL_BASED_TOLERANCE = "PixelBasedTolerance";
    
    /// <summary>
    /// Option block filled by ReadParameters. Padding, Tiled and Reserved are never taken from the
    /// format parameters; ReadParameters always sets them to 0, false and 0.
    /// </summary>
    internal class Jpeg2KOptions : A.BY
    {
      public int Identifier;
      public ImGearJPEG2KModes Mode;
      public ImGearJPEG2KType FileFormat;
      public ImGearJPEG2KFilters Filter;
      public bool Enabled;
      public ImGearJPEG2KProgressionOrders ProgressionOrder;
      public int Layers;
      public int ResolutionLevels;
      public ImGearJPEG2KCodeBlockStyles CodeBlockStyle;
      public double[] LayerRates;
      public int Resolution;
      public double TargetRatio;
      public int CodeBlockWidth, CodeBlockHeight;
      public int PrecinctWidth;
      public int PrecinctHeight;
      public int Padding;
      public bool Tiled;
      public int Reserved;
      public int Threads;
      public ImGearJPEG2KCpuOptimizationMode CpuOptimization;
    } // class Jpeg2KOptions.

    /// <summary>
    /// Flat all-int copy of Jpeg2KOptions, plus the compression type and image index. Enums and the
    /// bool become ints, and only the count of LayerRates is carried, not the rates.
    /// </summary>
    internal struct NativeOptions
    {
      public int Identifier;
      public int Mode;
      public int FileFormat;
      public int Filter;
      public int Enabled;
      public int ProgressionOrder;
      public int Layers;
      public int ResolutionLevels;
      public int CodeBlockStyle;
      public int LayerRateCount;
      public int Resolution;
      public double TargetRatio;
      public int CodeBlockWidth;
      public int CodeBlockHeight;
      public int PrecinctWidth;
      public int PrecinctHeight;
      public int Padding;
      public int Threads;
      public int CpuOptimization;
      public int Compression;
      public int ImageIndex;

      /// <summary>
      /// Options.LayerRates must not be null, because its Length is read here. ReadParameters fills
      /// it from the parameter that ApplyDefaults sets to an empty array.
      /// </summary>
      public NativeOptions(ImGearJPEG2K.Jpeg2KOptions Options,
        ImGearJPEG2KCompressions CompressionType, int Index)
      {
        Identifier = Options.Identifier;
        Mode = (int)Options.Mode;
        FileFormat = (int)Options.FileFormat;
        Filter = (int)Options.Filter;
        // Convert.ToInt32 maps true to 1 and false to 0.
        Enabled = Convert.ToInt32(Options.Enabled);
        ProgressionOrder = (int)Options.ProgressionOrder;
        Layers = Options.Layers;
        ResolutionLevels = Options.ResolutionLevels;
        CodeBlockStyle = (int)Options.CodeBlockStyle;
        // An empty LayerRates array gives a count of 0.
        LayerRateCount = Options.LayerRates.Length;
        Resolution = Options.Resolution;
        TargetRatio = Options.TargetRatio;
        CodeBlockWidth = Options.CodeBlockWidth;
        CodeBlockHeight = Options.CodeBlockHeight;
        PrecinctWidth = Options.PrecinctWidth;
        PrecinctHeight = Options.PrecinctHeight;
        Padding = Options.Padding;
        Threads = Options.Threads;
        CpuOptimization = (int)Options.CpuOptimization;
        Compression = (int)CompressionType;
        ImageIndex = Index;
      }
    } // struct NativeOptions.
    
    /// <summary>
    /// Registers one control parameter per option. Each name index here must match the index that
    /// ReadParameters looks up. A parameter added here without a matching read is never passed on,
    /// and a read without a matching default has no parameter to find.
    /// </summary>
    internal static void ApplyDefaults(ImGearFormatParameters FormatParameters)
    {
      // Resolution defaults to 0.
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(231), 0));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(250), ImGearJPEG2KFilters.AUTO));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(277), ImGearJPEG2KType.FILE_FORMAT));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(298), 0));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(325), 0));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(344), 0));
      // Layers defaults to -1.
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(365), -1));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(392), ImGearJPEG2KModes.FAST));
      // TargetRatio defaults to -1.0. It is stored as a double literal because ReadParameters
      // unboxes it with a (double) cast.
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(401), -1.0));
      // ResolutionLevels defaults to 64.
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(434), 64));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(461), true));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(484), ImGearJPEG2KProgressionOrders.LRCP));
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(517), ImGearJPEG2KCodeBlockStyles.ALL_OFF));
      // LayerRates defaults to an empty Double[] rather than null, so NativeOptions can read its
      // Length.
      FormatParameters.Add(
        new ImGearControlParameter(StringTable.ReadString(546), new Double[0]));
      // PrecinctWidth, PrecinctHeight and Threads all default to 0.
      FormatParameters.Add(new ImGearControlParameter(StringTable.ReadString(573), 0));
      FormatParameters.Add(new ImGearControlParameter(StringTable.ReadString(592), 0));
      FormatParameters.Add(new ImGearControlParameter(StringTable.ReadString(613), 0));
      FormatParameters.Add(new ImGearControlParameter(StringTable.ReadString(650), 
        ImGearJPEG2KCpuOptimizationMode.EnableAll));
    } // ApplyDefaults.

    /// <summary>
    /// Each value is unboxed with a cast that must match the boxed type exactly. If a parameter is
    /// set to a value of another type, for example a long instead of an int, or a float instead of
    /// a double, the cast throws InvalidCastException. The same happens if a lookup finds no
    /// parameter and returns null.
    /// </summary>
    internal static A.BY ReadParameters(ImGearFormatParameters FormatParameters)
    {
      ImGearJPEG2K.Jpeg2KOptions Options = new ImGearJPEG2K.Jpeg2KOptions();
      Options.Resolution = (int)FormatParameters.GetByName(StringTable.ReadString(231)).Value;
      Options.Filter = (ImGearJPEG2KFilters)FormatParameters.GetByName(StringTable.ReadString(250)).Value;
      Options.FileFormat = (ImGearJPEG2KType)FormatParameters.GetByName(StringTable.ReadString(277)).Value;
      Options.Identifier = (int)FormatParameters.GetByName(StringTable.ReadString(298)).Value;
      Options.CodeBlockWidth = (int)FormatParameters.GetByName(StringTable.ReadString(325)).Value;
      Options.CodeBlockHeight = (int)FormatParameters.GetByName(StringTable.ReadString(344)).Value;
      Options.Layers = (int)FormatParameters.GetByName(StringTable.ReadString(365)).Value;
      Options.Mode = (ImGearJPEG2KModes)FormatParameters.GetByName(StringTable.ReadString(392)).Value;
      // This needs a boxed double, which is why the default is written as -1.0 and not -1.
      Options.TargetRatio = (double)FormatParameters.GetByName(StringTable.ReadString(401)).Value;
      Options.ResolutionLevels = (int)FormatParameters.GetByName(StringTable.ReadString(434)).Value;
      Options.Enabled = (Boolean)FormatParameters.GetByName(StringTable.ReadString(461)).Value;
      Options.ProgressionOrder =
        (ImGearJPEG2KProgressionOrders)FormatParameters.GetByName(StringTable.ReadString(484)).Value;
      Options.CodeBlockStyle =
        (ImGearJPEG2KCodeBlockStyles)FormatParameters.GetByName(StringTable.ReadString(517)).Value;
      Options.PrecinctWidth = (int)FormatParameters.GetByName(StringTable.ReadString(573)).Value;
      Options.PrecinctHeight = (int)FormatParameters.GetByName(StringTable.ReadString(592)).Value;
      // Padding and Tiled have no control parameter and are always fixed here.
      Options.Padding = 0;
      Options.Tiled = false;
      Options.LayerRates = (Double[])FormatParameters.GetByName(StringTable.ReadString(546)).Value;
      Options.Reserved = 0;
      Options.Threads = (int)FormatParameters.GetByName(StringTable.ReadString(613)).Value;
      Options.CpuOptimization =
        (ImGearJPEG2KCpuOptimizationMode)FormatParameters.GetByName(StringTable.ReadString(650)).Value;
      return Options;
    } // ReadParameters.

    /// <summary><para>Creates and initializes the single instance of the JPEG 2000 format.
    /// This allows you to use the JPEG 2000 format in ImageGear for .NET.</para></summary>
    /// <remarks>This method should only be called once by an application. If it is called 
    /// multiple times an exception is thrown.</remarks>
    /// <include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/method[@name='CreateJP2Format']/return_SEE_FORMAT_INITIALIZATION_IMGEARJPEG2K/*"/>
    /// <seealso class="ImGearFormatInitialization">ImGearJPEG2K</seealso>
    /// <seealso class="ImGearJPEG2KProperties"/>
    public static IImGearFormat CreateJP2Format()
    {
      // An empty path goes to the overload below. There it is handed to
      // Jpeg2kNative.ReportErrorMessage together with any explicit path.
      return CreateJP2Format("");
    } // CreateJP2Format.

    /// <summary><para>Creates and initializes the JPEG 2000 format. This allows you to 
    /// use the JPEG 2000 format in ImageGear for .NET.</para></summary>
    /// <param name="libraryPath"><para>Its value is a string containing the path to the 
    /// additional format library (DLL).</para>
    /// <para>If this parameter is empty format library will be search in standard 
    /// Windows locations.</para></param>
    /// <remarks>This method should only be called once by an application. If it is called 
    /// multiple times an exception is thrown.</remarks>
    /// <include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/method[@name='CreateJP2Format']/return_SEE_FORMAT_INITIALIZATION_IMGEARJPEG2K/*"/>
    /// <seealso class="ImGearFormatInitialization">ImGearJPEG2K</seealso>
    /// <seealso class="ImGearJPEG2KProperties"/>
    public static IImGearFormat CreateJP2Format(String libraryPath)
    {
      // The licence check comes first, so no native library work or format creation happens
      // without the JPEG_2000_FORMAT feature.
      ImGearLicense.J(ImGearLicenseFeature.JPEG_2000_FORMAT, StringTable.ReadString(689));
      Jpeg2kNative.ReportErrorMessage(libraryPath);
      // This overload returns Jpeg2000Format. CreateJPXFormat differs only in returning
      // Jpeg2KFormat.
      return Jpeg2000Format.CreateFormat();
    } // CreateJP2Format.

    /// <summary><para>Creates and initializes the single instance of the JPEG 2000 format.
    /// This allows you to use the JPEG 2000 format in ImageGear for .NET.</para></summary>
    /// <remarks>This method should only be called once by an application. If it is called 
    /// multiple times an exception is thrown.</remarks>
    /// <include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/method[@name='CreateJPXFormat']/return_SEE_FORMAT_INITIALIZATION_IMGEARJPEG2K/*"/>
    /// <seealso class="ImGearFormatInitialization">ImGearJPEG2K</seealso>
    /// <seealso class="ImGearJPEG2KProperties"/>
    public static IImGearFormat CreateJPXFormat()
    {
      // An empty path goes to the overload below, the same way as for CreateJP2Format.
      return CreateJPXFormat("");
    } // CreateJPXFormat.

    /// <summary><para>Creates and initializes the JPEG 2000 format. This allows you to 
    /// use the JPEG 2000 format in ImageGear for .NET.</para></summary>
    /// <param name="libraryPath"><para>Its value is a string containing the path to the 
    /// additional format library (DLL).</para>
    /// <para>If this parameter is empty format library will be search in standard 
    /// Windows locations.</para></param>
    /// <remarks>This method should only be called once by an application. If it is called 
    /// multiple times an exception is thrown.</remarks>
    /// <include file="ExtendedComments.xml" path="topic/class[@name='ImGearJPEG2K']/method[@name='CreateJPXFormat']/return_SEE_FORMAT_INITIALIZATION_IMGEARJPEG2K/*"/>
    /// <seealso class="ImGearFormatInitialization">ImGearJPEG2K</seealso>
    /// <seealso class="ImGearJPEG2KProperties"/>
    public static IImGearFormat CreateJPXFormat(String libraryPath)
    {
      // This has the same licence feature and order of steps as CreateJP2Format.
      ImGearLicense.J(ImGearLicenseFeature.JPEG_2000_FORMAT, StringTable.ReadString(689));
      Jpeg2kNative.ReportErrorMessage(libraryPath);
      return Jpeg2KFormat.Create();
    } // CreateJPXFormat.

    /// <summary>
    /// Works only when XMP parsing is requested. It looks for an Exif label tree whose byte order
    /// leaf holds the 16-byte GUID in App.ByteConversion.XmpCodec.ExtensionTrailer. It then decodes the stream leaf in that tree
    /// and puts the decoded tree in the stream leaf's place. Any null or mismatch at any level
    /// leaves the metadata unchanged.
    /// </summary>
    internal static void ReplaceXmpTree(ImGearMetadataTree TempMetadata,
      ImGearLoadOptions LoadOptions, int ExifLabel, int ExifByteOrderTag,
      int ExifByteOrderValue, ImGearMetadataFormats NewFormat, int NewLabel)
    {
      if (LoadOptions != null)
      {
        if (LoadOptions.ParseXMP)
        {
          if (TempMetadata != null)
          {
            // The loop returns straight after changing the collection, so enumeration never goes
            // on over a modified collection.
            foreach (ImGearMetadataNode DescriptionCandidate in TempMetadata.Children)
            {
              if (DescriptionCandidate is ImGearMetadataTree &&
                  DescriptionCandidate.Tag == ExifLabel)
              {
                // We found Exif label. Inside the Exif label we should look for Exif byte 
                // order tag.
                ImGearMetadataTree ExifLabelCandidate =
                  (ImGearMetadataTree)DescriptionCandidate;
                ImGearMetadataLeaf ExifByteOrderTagCandidate =
                  ExifLabelCandidate.Children.LookUpLeaf(ExifByteOrderTag);

                if (ExifByteOrderTagCandidate != null)
                {
                  // Exif byte order value must have a Guid native type, namely, 
                  // ExifByteOrderGuid.
                  if (ExifByteOrderTagCandidate.Data != null &&
                      ExifByteOrderTagCandidate.NativeType is ImGearNativeDataTypes &&
                      (ImGearNativeDataTypes)
                        ExifByteOrderTagCandidate.NativeType ==
                          ImGearNativeDataTypes.GUID)
                  {
                    // Exif byte order value must be equal to ExifByteOrderGuid.
                    if (ExifByteOrderTagCandidate.Data is Byte[])
                    {
                      Byte[] ByteOrderGuidCandidate =
                        (Byte[])ExifByteOrderTagCandidate.Data;

                      // The length is checked before the loop so the 16 indexed reads cannot go
                      // out of range.
                      if (ByteOrderGuidCandidate.Length == 16)
                      {
                        Boolean ByteOrderGuidFound = true;
                        
                        for (int i = 0; i < 16; i++)
                        {
                          // Bytes are compared one by one, and the first difference ends the
                          // match.
                          if (ByteOrderGuidCandidate[i] != App.ByteConversion.XmpCodec.ExtensionTrailer[i])
                          {
                            ByteOrderGuidFound = false;
                            break;
                          }
                        }

                        if (ByteOrderGuidFound)
                        {
                          // From here the variable holds the stream leaf, not the byte order leaf.
                          ExifByteOrderTagCandidate =
                            ExifLabelCandidate.Children.LookUpLeaf(
                              ExifByteOrderValue);

                          if (ExifByteOrderTagCandidate != null &&
                              ExifByteOrderTagCandidate.Data != null &&
                              ExifByteOrderTagCandidate.NativeType is
                                ImGearNativeDataTypes &&
                              (ImGearNativeDataTypes)
                                ExifByteOrderTagCandidate.NativeType ==
                                  ImGearNativeDataTypes.STREAM)
                          {
                            // Get the metadata tree as a stream;
                            if (ExifByteOrderTagCandidate.Data is Byte[])
                            {
                              // The stream is opened read-only, so decoding cannot write into the
                              // leaf's byte array.
                              Byte[] ExifData =
                                ((Byte[])ExifByteOrderTagCandidate.Data);

                              try
                              {
                                ImGearMetadataTree Buffer =
                                  (ImGearMetadataTree)App.ByteConversion.XmpCodec.
                                    ReadMetadata(new System.IO.MemoryStream(ExifData,
                                      false));
                                if (Buffer != null)
                                {
                                  // The decoded tree takes the caller's format and tag so that it
                                  // replaces the Exif data in the new format.
                                  Buffer.Format = NewFormat;
                                  Buffer.Tag = NewLabel;
                                  
                                  // Delete the old Exif label, byte order tag, byte 
                                  // order value and create a new Exif label with nodes 
                                  // from Buffer.
                                  int FindIndex =
                                    ExifLabelCandidate.Children.IndexOf(
                                      ExifByteOrderTagCandidate);
                                  // Only the stream leaf is removed; the GUID leaf stays in the
                                  // label tree. An index of 0 is not replaced, and neither is -1
                                  // (not found). In those cases the loop goes on to the next
                                  // candidate.
                                  if (FindIndex > 0)
                                  {
                                    ExifLabelCandidate.Children.RemoveAt(
                                      FindIndex);
                                    ExifLabelCandidate.Children.Add(Buffer);
                                    return;
                                  }
                                }
                              } // try
                              catch (Exception)
                              {
                                // A decoding failure only raises a warning. Loading goes on, and
                                // the search moves on to later children.
                                ImGearWarning.D(
                                  ImGearErrorCodes.WRONG_METADATA_PARAMETER,
                                  StringTable.ReadString(702));
                              } // catch
                            } // Stream.
                          }   // Find EXIF byte order parameter.
                        }     // Check EXIF byte order parameter.
                      }       // Check byte order length.
                    }         // Native type instead of Guid.
                  }           // Check byte order tag.
                }             // EXIF class.
              }               // Metadata search.
            }                 // FOR.
          }                   // TempMetadata.
        }                     // ParseXMP.
      }                       // LoadOptions.
    }                         // ReplaceXmpTree.    

    /// <summary>
    /// Fills ExifMetadata from the format buffer, the page metadata and the page size, in that
    /// order. It then serialises ExifMetadata to bytes. ExifMetadata is changed in place.
    /// </summary>
    private static Byte[] BuildExifData(ImGearMetadataTree ExifMetadata,
      ImGearRasterPage Page, App.Core.ConversionContext SizeData, ImGearFormats LeadBuffer)
    {
      App.ByteConversion.XmpCodec.SetMimeType(ExifMetadata, LeadBuffer);
      App.ByteConversion.XmpCodec.ApplyTiffFromHead(ExifMetadata, ((ImGearPage)Page).Metadata);
      App.ByteConversion.XmpCodec.ApplyExifFromHead(ExifMetadata, ((ImGearPage)Page).Metadata);
      App.ByteConversion.XmpCodec.ApplyPageProperties(ExifMetadata, (ImGearPage)Page, SizeData);

      return App.ByteConversion.XmpCodec.ToXmlBytes(ExifMetadata);
    } // BuildExifData.
    
    /// <summary>
    /// Temporarily replaces the page's metadata child for saving and returns the original child.
    /// The caller must pass that child to RestoreMetadataChild afterwards, or the page keeps the
    /// substituted tree.
    /// </summary>
    internal static ImGearMetadataNode InjectMetadataNode(ImGearRasterPage Page, App.Core.ConversionContext SizeData,
      int ExifUUID, int ExifByteOrderGuidLabel, int ExifByteOrderTag,
      ImGearMetadataFormats NewFormat, ImGearFormats LeadBuffer,
      int ReservedLabel)
    {
      // Since new metadata should be added into a temporarily created pyramid 'for' 
      // metadata operating, we should temporarily replace the current node of metadata 
      // tree with a clone node.
      ImGearMetadataNode ReturnValue = ((ImGearPage)Page).Metadata.Child;
      
      // When the existing child is already a tree in the target format, it is cloned so the Exif
      // rewrite below changes the clone and not the returned original.
      if (ReturnValue != null &&
          ReturnValue is ImGearMetadataTree &&
          ReturnValue.Format == NewFormat)
      {
        ((ImGearPage)Page).Metadata.Child = ReturnValue.Clone();
        
        // Trying to get already existed new metadata (i.e. old Exif metadata).
        ImGearMetadataTree TempMetadata = App.ByteConversion.XmpCodec.FindXmpNode(((ImGearPage)Page).Metadata);
        // If there is no Exif data, the clone is left as it is.
        if (TempMetadata != null)
        {
          // Get the new metadata tree as a stream.
          Byte[] ByteData = ImGearJPEG2K.BuildExifData(TempMetadata, Page, SizeData, LeadBuffer);
          // The tree's own tag is used for the stream leaf, and not a GUID label.
          ImGearMetadataLeaf ExifByteOrderData =
            new ImGearMetadataLeaf(NewFormat, ExifByteOrderTag, ByteData,
              ImGearNativeDataTypes.STREAM, false);
          
          // Reset the old metadata tree with a new one.
          ImGearMetadataTree ParentContainer =
            (ImGearMetadataTree)TempMetadata.Parent;
          // The Exif tree is swapped for a single stream leaf holding its serialised bytes. The
          // parent is assumed to be a tree, and the cast throws otherwise.
          ParentContainer.Children.Remove(TempMetadata);
          ParentContainer.Children.Add(ExifByteOrderData);
        }
      } // EXIF exists.
      else
      {
        // The source metadata is in another format, so Exif is wrapped in a new UUID tree under a
        // fresh root.
        ImGearMetadataTree TempMetadata = App.ByteConversion.XmpCodec.FindXmpNode(((ImGearPage)Page).Metadata);

        // No EXIF tree in original file. Create one.
        if (TempMetadata != null)
        {
          // Cloning keeps BuildExifData from changing the page's original Exif tree.
          TempMetadata =
            (ImGearMetadataTree)TempMetadata.Clone();
            
          Byte[] ByteData =
            ImGearJPEG2K.BuildExifData(TempMetadata, Page, SizeData, LeadBuffer);

          ImGearMetadataLeaf ExifStreamData =
            new ImGearMetadataLeaf(NewFormat, ExifByteOrderTag, ByteData,
              ImGearNativeDataTypes.STREAM, false);

          ImGearMetadataTree ExifUUIDMetadataTree =
            new ImGearMetadataTree(NewFormat, ExifUUID);

          // Put byte order "Guid" into Exif UUID.
          ImGearMetadataLeaf ExifByteOrderGuid =
            new ImGearMetadataLeaf(NewFormat, ExifByteOrderGuidLabel,
            App.ByteConversion.XmpCodec.ExtensionTrailer, ImGearNativeDataTypes.GUID, false);

          // The GUID leaf is added before the stream leaf. ReplaceXmpTree only replaces a stream
          // leaf at an index greater than 0.
          int Index = ExifUUIDMetadataTree.Children.Add(ExifByteOrderGuid);
          Index = ExifUUIDMetadataTree.Children.Add(ExifStreamData);
          
          ((ImGearPage)Page).Metadata.Child =
            new ImGearMetadataTree(NewFormat, (int)NewFormat);
          Index =
            ((ImGearMetadataTree)((ImGearPage)Page).Metadata.Child).Children.Add(ExifUUIDMetadataTree);
        }
        else
        {
          // No reason to tree search if we encounter a clean file.
          ((ImGearPage)Page).Metadata.Child =
            new ImGearMetadataTree(NewFormat, (int)NewFormat);
        }
      }

      // This may be null when the page had no metadata child. RestoreMetadataChild then sets the
      // child back to null.
      return (ReturnValue);
    } // InjectMetadataNode.

    /// <summary>
    /// Puts back the child returned by InjectMetadataNode. It writes only when the child has
    /// changed.
    /// </summary>
    internal static void RestoreMetadataChild(ImGearRasterPage Page, ImGearMetadataNode Node)
    {
      if (((ImGearPage)Page).Metadata.Child != Node)
      {
        ((ImGearPage)Page).Metadata.Child = Node;
      }
    } // RestoreMetadataChild.
  } // class ImGearJPEG2K.
}
