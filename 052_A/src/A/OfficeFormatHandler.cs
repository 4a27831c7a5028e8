/*
 * Gives the three document kinds a shared loading path and leaves saving unsupported. MP and WO
 * read options from the source's O dictionary. They then hand either the file name of a FileStream
 * or the bytes of a memory copy to the subclass's JQ overloads or to LNC calls. WO opens a handle,
 * asks for the page count, optionally drops hidden pages and closes the handle once it is set.
 * ImGearOffice, in a second namespace, calls Initialize, creates a handler and then calls IQ(true)
 * on it.
 */
using MY = App.Core.PageMode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
  internal abstract class OfficeFormatHandler : HY
  {
    /// <summary>
    /// The factory passed to the constructor, exposed through WPB.
    /// </summary>
    private readonly IOfficeDocumentFactory implementation;
    public IOfficeDocumentFactory WPB
    {
      get
      {
        return implementation;
      }
    }
    internal enum OfficeDocumentKind
    {
      A = 0,
      B = 1,
      C = 2
    }
    internal OfficeFormatHandler(IOfficeDocumentFactory A)
    {
      implementation = A;
    }
    internal abstract void IQ(bool A);
    internal abstract ImageGear.Core.ImGearDocument JQ(string path, int pageIndex, int pageCount, long loadOptions, bool includeHidden, bool additionalOption);
    internal abstract ImageGear.Core.ImGearDocument JQ(byte[] data, long dataSize, int pageIndex, int pageCount, long loadOptions, bool includeHidden, bool additionalOption);
    public override void OP(ImageGear.Core.ImGearDocument A, VDB B, int C, ImageGear.Formats.ImGearCompressions D, ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G)
    {
      // Saving a document or a page calls ThrowError with code 2, and CP answers false for every
      // page.
      ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)(2), LOC.B(142));
    }
    public override void NP(ImageGear.Core.ImGearPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D, ImageGear.Formats.ImGearSavingModes E, ImageGear.Formats.ImGearSaveOptions F, BY G)
    {
      ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)(2), LOC.B(302));
    }
    public override bool CP(ImageGear.Core.ImGearPage A, ImageGear.Formats.ImGearCompressions B, ImageGear.Formats.ImGearSaveOptions C)
    {
      return false;
    }
    public override ImageGear.Core.ImGearDocument MP(VDB A, int B, int C, MY D, BY E)
    {
      if (A == null)
      {
        return null;
      }
      object option = null;
      // A boolean true under LOC.B(454) rejects the load; a missing key or a non-boolean value
      // lets it go on.
      if ((A.O.TryGetValue(LOC.B(454), out option)) && option is bool && (bool)option)
      {
        throw new NotSupportedException(LOC.B(501));
      }
      // When a key is absent the defaults are DefaultOfficeTimeout, hidden pages included, and the
      // extra flag off. Present values are cast directly, so a value of the wrong type throws
      // InvalidCastException.
      long loadOptions = ImGearLoadOptions.DefaultOfficeTimeout;
      if (A.O.ContainsKey(LOC.B(622)))
      {
        loadOptions = (long)A.O[LOC.B(622)];
      }
      bool includeHidden = true;
      if (A.O.ContainsKey(LOC.B(669)))
      {
        includeHidden = (bool)A.O[LOC.B(669)];
      }
      bool additionalOption = false;
      if (A.O.ContainsKey(LOC.B(714)))
      {
        additionalOption = (bool)A.O[LOC.B(714)];
      }
      System.IO.MemoryStream memoryStream;
      byte[] data;
      // A FileStream is loaded from its path, so its position and the bytes already read from it
      // play no part here.
      if (A.FB is System.IO.FileStream)
      {
        System.IO.FileStream fileStream = A.FB as System.IO.FileStream;
        return JQ(fileStream.Name, B, C, loadOptions, includeHidden, additionalOption);
      }
      memoryStream = ToMemoryStream(A);
      try
      {
        // GetBuffer avoids a copy but throws UnauthorizedAccessException when the buffer cannot be
        // exposed, in which case ToArray copies it. The buffer can be longer than the data, so
        // Length is passed as the size.
        data = memoryStream.GetBuffer();
      }
      catch (UnauthorizedAccessException)
      {
        data = memoryStream.ToArray();
      }
      return JQ(data, memoryStream.Length, B, C, loadOptions, includeHidden, additionalOption);
    }
    public override int WO(VDB A, BY B)
    {
      if (A == null)
      {
        return -1;
      }
      IntPtr handle = IntPtr.Zero;
      try
      {
        long loadOptions = ImGearLoadOptions.DefaultOfficeTimeout;
        if (A.O.ContainsKey(LOC.B(622)))
        {
          loadOptions = (long)A.O[LOC.B(622)];
        }
        bool includeHidden = true;
        if (A.O.ContainsKey(LOC.B(669)))
        {
          includeHidden = (bool)A.O[LOC.B(669)];
        }
        int result = 0;
        if (A.FB is System.IO.FileStream)
        {
          // The code treats any nonzero result from these calls as failure, and a handle left at
          // zero also yields -1.
          result = LNC.L((A.FB as System.IO.FileStream).Name, ref handle, loadOptions);
        }
        else
        {
          System.IO.MemoryStream memoryStream = ToMemoryStream(A);
          byte[] data;
          try
          {
            data = memoryStream.GetBuffer();
          }
          catch (UnauthorizedAccessException)
          {
            data = memoryStream.ToArray();
          }
          result = LNC.M(data, (int)memoryStream.Length, ref handle, loadOptions);
        }
        if ((result != 0) || (handle == IntPtr.Zero))
        {
          return -1;
        }
        short pageCount = 0;
        result = LNC.R(handle, ref pageCount);
        if (result != 0)
        {
          return -1;
        }
        // When hidden pages are excluded, each page is queried and only pages not marked hidden
        // are counted; for example 5 pages with 2 hidden give 3. A failed query gives -1.
        if (!includeHidden)
        {
          int visibleCount = 0;
          bool isHidden = false;
          for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
          {
            result = LNC.T(handle, pageIndex, ref isHidden);
            if (result != 0)
            {
              return -1;
            }
            if (!isHidden)
            {
              visibleCount++;
            }
          }
          pageCount = (short)visibleCount;
        }
        return pageCount;
      }
      catch (Exception)
      {
        return -1;
      }
      finally
      {
        // Once the handle is set, it is closed on every path, including the -1 returns and
        // exceptions; the close result is not checked.
        if (handle != IntPtr.Zero)
        {
          int closeResult = LNC.Q(handle);
        }
      }
    }
    internal static string XPB(string A)
    {
      // Base64 of the 16 GUID bytes is 24 characters ending in two padding characters, which
      // Remove drops, leaving 22. The two replacements swap the characters from LOC.B(769) and
      // LOC.B(775) for LOC.B(772).
      string uniquePart = System.Convert.ToBase64String(Guid.NewGuid().ToByteArray());
      uniquePart = uniquePart.Remove(uniquePart.Length - 2);
      uniquePart = uniquePart.Replace(LOC.B(769), LOC.B(772));
      uniquePart = uniquePart.Replace(LOC.B(775), LOC.B(772));
      return System.IO.Path.GetTempPath() + A + uniquePart + LOC.B(778);
    }
    private System.IO.MemoryStream ToMemoryStream(VDB source)
    {
      // An existing MemoryStream is returned as is, with its position unchanged; any other stream
      // is copied from its current position to the end, and the copy is rewound.
      if (source.FB is System.IO.MemoryStream)
      {
        return (System.IO.MemoryStream)source.FB;
      }
      System.IO.MemoryStream result = new System.IO.MemoryStream();
      byte[] buffer = new byte[4096];
      int read;
      while ((read = source.FB.Read(buffer, 0, buffer.Length)) != 0)
      {
        result.Write(buffer, 0, read);
      }
      long position = result.Seek(0L, SeekOrigin.Begin);
      return result;
    }
    internal class EmptyDocumentFactory : IOfficeDocumentFactory
    {
      public EmptyDocumentFactory()
      {
      }
      /// <summary>
      /// Returns null for every input.
      /// </summary>
      public ImGearDocument IB(byte[] Data, long DataSize, int PageNo, int PageSize, long Options)
      {
        return null;
      }
    }
  }
}

namespace ImageGear.Formats.Office
{
  public static class ImGearOffice
  {
    private static readonly object SyncRoot = new object();
    private static string pdfResourcePath = null;
    public static string PDFResourcePath
    {
      get
      {
        lock (SyncRoot)
        {
          return pdfResourcePath;
        }
      }
      set
      {
        // A path that is not an existing directory, null included, is stored as null.
        if (!System.IO.Directory.Exists(value))
        {
          value = null;
        }
        lock (SyncRoot)
        {
          pdfResourcePath = value;
        }
      }
    }
    public static void Initialize()
    {
      // Runs the same setup with a null path.
      Initialize(null);
    }
    public static void Initialize(string path)
    {
      global::A.RNC.C(path);
    }
    public static IImGearFormat CreateWordFormat()
    {
      Initialize();
      // Only the Word handler is given a factory object. Each Create method runs Initialize first
      // and returns a handler on which IQ(true) has already been called.
      global::A.WordFormatHandler format = new global::A.WordFormatHandler(new ImGearWordDocument());
      format.IQ(true);
      return format;
    }
    public static IImGearFormat CreateRTFFormat()
    {
      Initialize();
      global::A.RtfFormatHandler format = new global::A.RtfFormatHandler();
      format.IQ(true);
      return format;
    }
    public static IImGearFormat CreateExcelFormat()
    {
      Initialize();
      global::A.ExcelFormatHandler format = new global::A.ExcelFormatHandler();
      format.IQ(true);
      return format;
    }
    public static IImGearFormat CreatePowerPointFormat()
    {
      Initialize();
      global::A.PowerPointFormatHandler format = new global::A.PowerPointFormatHandler();
      format.IQ(true);
      return format;
    }
  }
}
