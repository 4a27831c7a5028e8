/*
 * KKC format handler for PPTX that renders a page by handing the source to ONC, which returns a
 * handle. LoadPage reads a file path from that handle and opens the file as a PDF page on a ZNC
 * worker thread. It wraps the result in an ImGearPowerPointPage and deletes the file afterwards.
 * KP creates and frees the handle, and failures surface as ImGearException.
 */
using A;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.InternalFormats.Raster;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using System;
using System.IO;

namespace A
{
  internal class ZKC : KKC
  {
    internal ZKC()
      : base(new KKC.JKC())
    {
    }

    public override BY PP() => (BY) new PowerPointSettings();

    /// <summary>
    /// A null source never matches; otherwise HOC.E decides, using kind HOC.BOC.E.
    /// </summary>
    public override bool JP(YDB source) => source != null && HOC.E(source, HOC.BOC.E);

    public override ImGearRasterPage LP(YDB source, int pageNumber, MY context, BY settings) => (ImGearRasterPage) null;

    public override ImGearPage KP(YDB source, int pageNumber, MY context, BY settings)
    {
      if (source == null)
        return (ImGearPage) null;
      // Width starts at ImGearLoadOptions.R and is replaced when the source's O map holds the
      // NOC.B(622) key.
      long defPptSlideWidth = ImGearLoadOptions.R;
      if (source.O.ContainsKey(NOC.B(622)))
        defPptSlideWidth = (long) source.O[NOC.B(622)];
      IntPtr zero = IntPtr.Zero;
      try
      {
        // File streams reach ONC by name and memory streams by buffer; any other stream type
        // leaves the handle zero, and LoadPage then receives IntPtr.Zero.
        if (source.FB is FileStream)
        {
          int from = ONC.L((source.FB as FileStream).Name, ref zero, defPptSlideWidth);
          if (from != 0)
          {
            // Return code 13 becomes FileReadAccess, and any other nonzero code becomes
            // BadLoadSave with that code; a zero code with no handle is reported as code 6.
            if (from == 13)
              ImGearException.ThrowError(ImGearErrorCodes.FileReadAccess, string.Format(NOC.B(989), new object[0]));
            else
              ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) from));
          }
          else if (zero == IntPtr.Zero)
            ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) 6));
        }
        else if (source.FB is MemoryStream)
        {
          MemoryStream memoryStream = source.FB as MemoryStream;
          byte[] Buf;
          try
          {
            // GetBuffer avoids a copy but throws UnauthorizedAccessException when the buffer is
            // not exposable, so ToArray is the fallback; only Length bytes are passed, since
            // GetBuffer may return a longer array.
            Buf = memoryStream.GetBuffer();
          }
          catch (UnauthorizedAccessException)
          {
            Buf = memoryStream.ToArray();
          }
          int from1 = ONC.M(Buf, (int) memoryStream.Length, ref zero, defPptSlideWidth);
          if (from1 != 0)
            ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) from1));
          else if (zero == IntPtr.Zero)
            ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) 6));
        }
        return this.LoadPage(zero, pageNumber, context, settings);
      }
      catch (ImGearException)
      {
        // ImGearExceptions pass through unchanged; anything else is rewrapped as BadLoadSave
        // carrying the original message.
        throw;
      }
      catch (Exception ex)
      {
        ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2099), (object) ex.Message));
      }
      finally
      {
        // The handle is released on every exit, including after LoadPage has returned a page.
        if (zero != IntPtr.Zero)
          ONC.Q(zero);
      }
      return (ImGearPage) null;
    }

    public override void OP(
      ImGearDocument document,
      YDB target,
      int pageIndex,
      ImGearCompressions compression,
      ImGearSavingModes mode,
      ImGearSaveOptions saveOptions,
      BY settings)
    {
      if (!(document is ImGearPowerPointDocument pptDocument))
        throw new NotSupportedException(NOC.B(2172));
      pptDocument.PB(target, pageIndex, mode, saveOptions);
    }

    internal override ImGearDocument JQ(
      string path,
      int start,
      int count,
      long option,
      bool firstFlag,
      bool secondFlag)
    {
      return ImGearPowerPointDocument.MB((ImGearPowerPointDocument) null, path, start, count, option);
    }

    internal override ImGearDocument JQ(
      byte[] data,
      long length,
      int start,
      int count,
      long option,
      bool firstFlag,
      bool secondFlag)
    {
      return ImGearPowerPointDocument.MB((ImGearPowerPointDocument) null, data, length, start, count, option);
    }

    /// <summary>
    /// Needs a handle from ONC.L or ONC.M; the page comes back through PageHolder because the
    /// worker delegate returns nothing.
    /// </summary>
    internal ImGearPage LoadPage(IntPtr handle, int pageNumber, MY context, BY settings)
    {
      ZKC.PageHolder holder = new ZKC.PageHolder();
      holder.Page = (ImGearPDFPage) null;
      string path = string.Empty;
      try
      {
        short lPageCount = 0;
        int from1 = ONC.R(handle, ref lPageCount);
        // Fails on a nonzero count result or a pageNumber above the count; a pageNumber equal to
        // the count passes, e.g. count 5 accepts 5 and rejects 6.
        if (from1 != 0 || pageNumber > (int) lPageCount)
          ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) from1));
        int lWidth = ONC.H(handle, pageNumber);
        int lHeight = ONC.I(handle, 1);
        int from3 = ONC.P(handle, 0);
        if (from3 != 0)
          ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) from3));
        IntPtr Buf = IntPtr.Zero;
        int from5 = ONC.O(handle, ref Buf);
        if (from5 != 0)
          ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(2034), (object) from5));
        // ONC.O yields a pointer to a UTF-16 string used as the file path, which the finally block
        // later deletes.
        path = System.Runtime.InteropServices.Marshal.PtrToStringUni(Buf);
        using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
          ZNC pdfWorker = ZNC.G();
          // J blocks until PageLoader.Load has run on the worker and rethrows anything it threw,
          // so holder.Page is settled when the next line reads it.
          pdfWorker.J(new ZNC.WNC(new ZKC.PageLoader()
          {
            Source = fileStream,
            Result = holder
          }.Load));
          if (holder.Page != null)
            return (ImGearPage) new ImGearPowerPointPage(pdfWorker, holder.Page, 0);
          // A null page after loading is reported with code 8.
          ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(1092), (object) 8));
        }
      }
      catch (ImGearException)
      {
        throw;
      }
      catch (Exception ex)
      {
        ImGearException.ThrowError(ImGearErrorCodes.BadLoadSave, string.Format(NOC.B(1308), (object) ex.Message));
      }
      finally
      {
        // The file is deleted on success and failure alike, after the FileStream has been closed.
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
          File.Delete(path);
      }
      return (ImGearPage) null;
    }

    internal override void IQ(bool primary)
    {
      if (primary)
      {
        this.A = ImGearFormats.PPTX;
        this.B = NOC.B(2362);
        this.C = NOC.B(2371);
        this.D = NOC.B(2444);
        this.F = NOC.B(2457);
      }
      else
      {
        this.A = ImGearFormats.PPTX;
        this.B = NOC.B(2605);
        this.C = NOC.B(2612);
        this.D = NOC.B(2685);
        this.F = NOC.B(2696);
      }
    }

    private class PowerPointSettings : BY
    {
    }

    private sealed class PageHolder
    {
      public ImGearPDFPage Page;
    }

    private sealed class PageLoader
    {
      public FileStream Source;
      public ZKC.PageHolder Result;

      /// <summary>
      /// Loads page 0 of the opened file as a PDF page and stores it in the shared holder.
      /// </summary>
      internal void Load() => this.Result.Page = (ImGearPDFPage) ImGearFileFormats.D(this.Source, 0);
    }
  }
}
