/*
 * Supports the dialogs with five helpers. Two wrappers build sorted format lists for open and save
 * file dialogs, with the catch-all UNKNOWN entry always first. One scales a page into a thumbnail
 * bitmap. Small text, enum and byte helpers convert user input and buffers. A registry helper
 * walks a backslash-separated key path, creating any missing keys, and returns the last key open.
 */
using ImageGear.Core;
using ImageGear.Formats;

using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
  /// <summary>
  /// One entry of a loading-format list: the format ID, the display name used by ToString, and a
  /// "name|pattern" filter segment.
  /// </summary>
  internal class IGLoadingFormat : IComparable
  {
    public readonly ImGearFormats ID;
    public readonly string Name;
    public readonly string Filter;

    /// <summary>
    /// The UNKNOWN entry reports itself as smaller than any other entry, so Sort places it first; other
    /// entries order by Filter, which begins with FullName.
    /// </summary>
    public int CompareTo(Object obj)
    {
      if (this.ID == Formats.ImGearFormats.UNKNOWN)
        return (((IGLoadingFormat)obj).ID == Formats.ImGearFormats.UNKNOWN) ? 0 : -1;
      if (((IGLoadingFormat)obj).ID == Formats.ImGearFormats.UNKNOWN)
        return 1;
      // String.CompareTo is culture-sensitive, so the order of the non-UNKNOWN entries follows the
      // current culture's string rules.
      return this.Filter.CompareTo(((IGLoadingFormat)obj).Filter);
    }

    public override string ToString()
    {
      return this.Name;
    }

    /// <summary>
    /// The null-format entry becomes "All Files (*.*)". Every registered filter adds one entry, and
    /// after Sort the list starts with "All Files" and the rest are alphabetical by filter text.
    /// </summary>
    public static IGLoadingFormat[] GetAvailable()
    {
      ArrayList list = new ArrayList();
      list.Add(new IGLoadingFormat(null));
      foreach (IImGearFormat format in ImGearFileFormats.Filters)
      {
        list.Add(new IGLoadingFormat(format));
      }
      list.Sort();
      return (IGLoadingFormat[])list.ToArray(typeof(IGLoadingFormat));
    }

    /// <summary>
    /// With a null format this builds the UNKNOWN entry. Otherwise, if FullName were "Tagged Image"
    /// and DefaultExtension "*.tif", Filter would be "Tagged Image (*.tif)|*.tif".
    /// </summary>
    private IGLoadingFormat(IImGearFormat format)
    {
      if (format == null)
      {
        this.ID = Formats.ImGearFormats.UNKNOWN;
        this.Name = "All Files (*.*)";
        this.Filter = this.Name + "|*.*";
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(format.FullName); sb.Append(" ("); sb.Append(format.DefaultExtension); sb.Append(")|"); sb.Append(format.DefaultExtension);
        this.ID = format.FormatId;
        this.Name = format.FullName;
        this.Filter = sb.ToString();
      }
    }
  }

  /// <summary>
  /// Saving counterpart of IGLoadingFormat, with the same ordering. Name is taken from the filter
  /// text the library supplies, not from a format object.
  /// </summary>
  internal class IGSavingFormat : IComparable
  {
    public readonly ImGearSavingFormats ID;
    public readonly string Name;
    public readonly string Filter;

    public int CompareTo(Object obj)
    {
      if (this.ID == Formats.ImGearSavingFormats.UNKNOWN)
        return (((IGSavingFormat)obj).ID == Formats.ImGearSavingFormats.UNKNOWN) ? 0 : -1;
      if (((IGSavingFormat)obj).ID == Formats.ImGearSavingFormats.UNKNOWN)
        return 1;
      return this.Filter.CompareTo(((IGSavingFormat)obj).Filter);
    }

    public override string ToString()
    {
      return this.Name;
    }

    /// <summary>
    /// Only formats the library reports as savable for this page under the given conversion mode
    /// are listed. UNKNOWN is dropped from the library's list unless addUnknown is true.
    /// </summary>
    public static IGSavingFormat[] GetAvailable(ImGearPage page, bool addUnknown, ImGearRasterConversionModes rasterConversionMode)
    {
      ArrayList list = new ArrayList();
      foreach (ImGearSavingFormats format in ImGearFileFormats.GetSavingFormats(page, rasterConversionMode))
      {
        if (addUnknown || (format != Formats.ImGearSavingFormats.UNKNOWN))
        {
          list.Add(new IGSavingFormat(format));
        }
      }
      list.Sort();
      return (IGSavingFormat[])list.ToArray(typeof(IGSavingFormat));
    }

    /// <summary>
    /// Unlike the page overload, this one adds UNKNOWN itself. It adds PDF and EPS only for PDF
    /// documents, and each only when the matching loading filter is registered. For any other
    /// document type, the list holds at most UNKNOWN.
    /// </summary>
    public static IGSavingFormat[] GetAvailable(ImGearDocument doc, bool addUnknown)
    {
      ArrayList list = new ArrayList();
      if (addUnknown)
      {
        list.Add(new IGSavingFormat(Formats.ImGearSavingFormats.UNKNOWN));
      }
      if (doc is Formats.PDF.ImGearPDFDocument)
      {
        foreach (IImGearFormat format in ImGearFileFormats.Filters)
        {
          if (format.FormatId == Formats.ImGearFormats.PDF)
          {
            list.Add(new IGSavingFormat(Formats.ImGearSavingFormats.PDF));
          }
          if (format.FormatId == Formats.ImGearFormats.PDFEPS)
          {
            list.Add(new IGSavingFormat(Formats.ImGearSavingFormats.EPS));
          }
        }
      }
      // The XPS check matches on type name text, so any document type whose name contains that
      // text qualifies.
      if (doc.GetType().Name.IndexOf("ImGearXPSDocument") >= 0)
      {
          foreach (IImGearFormat format in ImGearFileFormats.Filters)
          {
              if (format.FormatId == Formats.ImGearFormats.XPS)
              {
                  list.Add(new IGSavingFormat(Formats.ImGearSavingFormats.XPS));
              }
          }
      }

      list.Sort();
      return (IGSavingFormat[])list.ToArray(typeof(IGSavingFormat));
    }

    /// <summary>
    /// Name is the filter text before the first '|', or the whole filter if there is none. For
    /// example, "PDF (*.pdf)|*.pdf" gives "PDF (*.pdf)".
    /// </summary>
    private IGSavingFormat(ImGearSavingFormats id)
    {
      this.ID = id;
      this.Filter = ImGearFileFormats.GetSavingFilter(this.ID);
      int num = this.Filter.IndexOf('|');
      this.Name = (-1 == num) ? this.Filter : this.Filter.Substring(0, num);
    }
  }

  internal sealed class IGThumbnail
  {
    public static Bitmap Create(ImGearPage page, int width, int height, Color backColor, int ppmX, int ppmY)
    {
      // Uses nearest-neighbor interpolation by default.
      return Create(page, width, height, backColor, ppmX, ppmY, Processing.ImGearInterpolationOptions.GetDefault(Processing.ImGearInterpolations.NEAREST_NEIGHBOR));
    }

    /// <summary>
    /// d1 and d2 are source-to-target scale factors. For w=800 and width=100, d1=8, so the target
    /// rectangle width w/d1 is 100. Vector pages are rasterized first, and then the sizes and
    /// factors are recomputed from the raster. Pages that are still not raster give null.
    /// </summary>
    public static Bitmap Create(ImGearPage page, int width, int height, Color backColor, int ppmX, int ppmY, Processing.ImGearInterpolationOptions interpolation)
    {
      int w = page.DIB.Width;
      int h = page.DIB.Height;
      double d1 = ((double)w) / ((double)width);
      double d2 = ((double)h) / ((double)height);
      if (page is ImGearVectorPage)
      {
        if (page is Formats.PDF.ImGearPDFPage)
        {
          Formats.PDF.ImGearPDFPage pdf = (Formats.PDF.ImGearPDFPage)page;
          // The PDF resolution is 72/d, raised by adding 0.99 before truncation. A 612-unit-wide
          // page at width 100 gives d1=6.12, 72/6.12≈11.76, and the result is 12.
          page = pdf.Rasterize(page.DIB.BitDepth, (int)(72 / d1 + 0.99), (int)(72 / d2 + 0.99));
        }
        else
        {
          page = ((ImGearVectorPage)page).Rasterize();
        }
        w = page.DIB.Width;
        h = page.DIB.Height;
        d1 = ((double)w) / ((double)width);
        d2 = ((double)h) / ((double)height);
      }
      if (!(page is ImGearRasterPage))
      {
        return null;
      }
      ImGearRectangle rep = new ImGearRectangle(w, h);
      ImGearRectangle rect = new ImGearRectangle((int)(w / d1), (int)(h / d2));
      ImGearRGBQuad bkColor = new ImGearRGBQuad(((int)backColor.R), ((int)backColor.G), ((int)backColor.B));
      // The whole page rectangle is resampled into the thumbnail-sized rectangle with the chosen
      // interpolation, using backColor as the background.
      return Processing.ImGearRasterProcessing.ExportUntracked((ImGearRasterPage)page, rep, rect, rect, interpolation, bkColor, ppmX, ppmY);
    }
  }

  internal sealed class IGControlHelper
  {
    /// <summary>
    /// Keeps only characters char.IsDigit accepts, which include Unicode decimal digits from other
    /// scripts. For example, "12a-3" gives "123".
    /// </summary>
    public static string FilterDigis(string sourceText)
    {
      StringBuilder destText = new StringBuilder();
      foreach (char c in sourceText)
      {
        if (char.IsDigit(c)) destText.Append(c);
      }
      return destText.ToString();
    }

    /// <summary>
    /// Items are boxed enum values, so the combo box shows their names. Selecting index 0 requires
    /// the enum to have at least one value.
    /// </summary>
    public static void FillWithEnumValues(ComboBox comboBox, Type enumType)
    {
      comboBox.Items.Clear();
      foreach (object value in Enum.GetValues(enumType))
      {
        comboBox.Items.Add(value);
      }
      comboBox.SelectedIndex = 0;
    }
  }

  internal sealed class IGConverter
  {
    /// <summary>
    /// The "[" alone makes the length 1, so the separator is written only before the second and
    /// later items. {1,2} gives "[1, 2]" and an empty array gives "[]".
    /// </summary>
    public static string ArrayToString(Array array)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("[");
      foreach (object val in array)
      {
        if (1 < sb.Length) sb.Append(", ");
        sb.Append(val.ToString());
      }
      sb.Append("]");
      return sb.ToString();
    }

    /// <summary>
    /// Any dataType that is not an ImGearNativeDataTypes value returns the text unchanged. The
    /// Convert calls use the current culture and can throw on malformed or out-of-range text, for
    /// example "300" for UINT8.
    /// </summary>
    public static object TextToData(string text, object dataType)
    {
      if (dataType is ImGearNativeDataTypes)
      {
        switch ((ImGearNativeDataTypes)dataType)
        {
        case ImGearNativeDataTypes.STRING:
          return text;
        case ImGearNativeDataTypes.INT8:
          // Convert.ToChar needs a string of exactly one character and returns that char.
          return Convert.ToChar(text);
        case ImGearNativeDataTypes.UINT8:
          return Convert.ToByte(text);
        case ImGearNativeDataTypes.INT16:
          return Convert.ToInt16(text);
        case ImGearNativeDataTypes.UINT16:
          return Convert.ToUInt16(text);
        case ImGearNativeDataTypes.INT32:
          return Convert.ToInt32(text);
        case ImGearNativeDataTypes.UINT32:
          return Convert.ToUInt32(text);
        case ImGearNativeDataTypes.BOOL:
          return Convert.ToBoolean(text);
        case ImGearNativeDataTypes.RAW_DATA:
          return text;
        case ImGearNativeDataTypes.RATIONAL_INT32:
        case ImGearNativeDataTypes.RATIONAL_UINT32:
          // Both rational types are parsed by the same ImGearRationalInt parser.
          return ImGearRationalInt.FromString(text);
        case ImGearNativeDataTypes.FLOAT:
          return Convert.ToSingle(text);
        case ImGearNativeDataTypes.DOUBLE:
          return Convert.ToDouble(text);
        case ImGearNativeDataTypes.VARIABLE_UINT:
          // VARIABLE_UINT is parsed as a byte.
          return Convert.ToByte(text);
        case ImGearNativeDataTypes.INT64:
          return Convert.ToInt64(text);
        case ImGearNativeDataTypes.UINT64:
          return Convert.ToUInt64(text);
        default:
          return text;
        }
      }
      return text;
    }

    // In big-endian order buffer[offset] is the most significant byte.
    public static int ToInt32(byte[] buffer, int offset, IGByteOrder byteOrder)
    {
      // The checks reject a negative offset and any buffer with fewer than four bytes left from
      // offset.
      if (0 > offset)
      {
        ImGearException.ThrowError(ImGearErrorCodes.FF_ERR_BAD_ARG, "Incorrect offset.", offset);
      }
      if (buffer.Length - offset < 4)
      {
        ImGearException.ThrowError(ImGearErrorCodes.FF_ERR_BAD_ARG, "End of buffer is reached.");
      }
      if (byteOrder == IGByteOrder.BigEndian)
      {
        // For bytes 01 02 03 04, this gives 0x01020304, and the little-endian branch gives
        // 0x04030201. A top byte of 0x80 or more yields a negative int.
        return (((((buffer[offset] << 24) | (buffer[offset + 1] << 16)) | (buffer[offset + 2] << 8)) | buffer[offset + 3]));
      }
      else
      {
        return (((((buffer[offset + 3] << 24) | (buffer[offset + 2] << 16)) | (buffer[offset + 1] << 8)) | buffer[offset]));
      }
    }

    public static uint ToUInt32(byte[] buffer, int offset, IGByteOrder byteOrder)
    {
      // Reinterprets the signed result's bits, so bytes FF 00 00 00 in big-endian order give
      // 4278190080 rather than a negative value.
      return (uint)ToInt32(buffer, offset, byteOrder);
    }
  }

  /// <summary>
  /// The returned key belongs to the caller. The caller's rootKey is also closed during the walk,
  /// and keyName is used only in error messages.
  /// </summary>
  internal class IGRegistryAccess
  {

    static public Microsoft.Win32.RegistryKey GetRegistryKey( Microsoft.Win32.RegistryKey rootKey, string keyPath, string keyName, bool forWrite )
    {
      // rootForClose is the parent of currentKey. It is kept open so that a missing child can be
      // created after reopening the parent for writing.
      Microsoft.Win32.RegistryKey rootForClose = null, retKey = null, currentKey = null;
      int  nIndex;
      string[] names;
      bool   bNeedCreate = false;
      Microsoft.Win32.RegistryKey ret = null;
      try
      {

        names = keyPath.Split(new char[] {'\\'});
        currentKey = rootKey;

        for( nIndex = 0; nIndex < names.Length; nIndex++ )
        {
          if( bNeedCreate )
          {
            // Once one component was missing, each remaining component is created outright instead
            // of opened.
            retKey = currentKey.CreateSubKey( names[nIndex] );
            if( retKey == null )
              ImGearException.ThrowError( ImGearErrorCodes.FF_ERR_FAILED_TO_WRITE_REGISTRY, string.Format( "Failure to get {0}\\{1} registry value.", keyPath, keyName ) );

            currentKey.Close();
            currentKey = retKey;
            retKey = null;
            continue;
          }
          // Only the final component is opened writable, and only when forWrite is true.
          // Intermediate keys are opened read-only.
          bool writable = (nIndex == names.Length-1) && forWrite;
          retKey = currentKey.OpenSubKey( names[nIndex], writable );
          if( retKey == null )
          {
            // A missing first component is created directly under rootKey.
            if( nIndex == 0 )
            {
              retKey = currentKey.CreateSubKey( names[0] );
              if( retKey == null )
                ImGearException.ThrowError( ImGearErrorCodes.FF_ERR_FAILED_TO_WRITE_REGISTRY, string.Format( "Failure to get {0}\\{1} registry value.", keyPath, keyName ) );

              currentKey.Close();
              currentKey = retKey;
              retKey = null;
            }
            else
            {
              // A read-only parent cannot create children, so it is closed and reopened writable
              // from its own parent before the missing key is created.
              currentKey.Close();
              currentKey = null;
              retKey = rootForClose.OpenSubKey( names[nIndex-1], true ); // We know, that rootForClose is not null here
              if( retKey == null )
                ImGearException.ThrowError( ImGearErrorCodes.FF_ERR_FAILED_TO_WRITE_REGISTRY, string.Format( "Failure to get {0}\\{1} registry value.", keyPath, keyName ) );

              rootForClose.Close();
              rootForClose = null;
              currentKey = retKey.CreateSubKey( names[nIndex] );
              if( currentKey == null )
                ImGearException.ThrowError( ImGearErrorCodes.FF_ERR_FAILED_TO_WRITE_REGISTRY, string.Format( "Failure to get {0}\\{1} registry value.", keyPath, keyName ) );

              retKey.Close();
              retKey = null;

            }
            bNeedCreate = true;
            continue;
          }
          if( nIndex == names.Length-1 )
          {
            if (nIndex != 0)
            {
              rootForClose.Close();
              rootForClose = null;
            }
            // The opened last key is the result. Its parent, and at depth one the root, is closed
            // here.
            ret = retKey;
            currentKey.Close();
            continue;
          }

          if( rootForClose != null )
          {
            rootForClose.Close();
          }
          rootForClose = currentKey;
          currentKey = retKey;
          retKey = null;
        }
        // If creation was needed, the last created key is the result. For "A\B\C" with C missing,
        // this returns the newly created C.
        if( bNeedCreate )
          ret = currentKey;
      }
      catch(Exception exp)
      {
        // Any failure closes whatever keys are still held and rethrows under the registry-write
        // error code with the original message.
        if( rootForClose != null )
                rootForClose.Close();
        if( currentKey != null )
                currentKey.Close();
        if( retKey != null )
                retKey.Close();
        ImGearException.ThrowError( ImGearErrorCodes.FF_ERR_FAILED_TO_WRITE_REGISTRY, exp.Message );
      }
      return ret;
    }
  }
}
