/*
 * KKC format handler for DOCX that saves and loads whole ImGearWordDocument instances but renders
 * no single page. JP recognizes sources through HOC.E, and OP saves through the document's PB. The
 * JQ overloads load from a path or a byte array.
 */
using A;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.InternalFormats;
using ImageGear.Formats.InternalFormats.Raster;
using ImageGear.Formats.Office;
using System;

namespace A
{
  internal class XMC : KKC
  {
    internal XMC()
      : base(new ImGearWordDocument())
    {
    }

    /// <summary>
    /// Alternative to the default constructor: the given loader goes to the base class instead of a
    /// new ImGearWordDocument.
    /// </summary>
    internal XMC(
      IOfficeDocumentLoader loader)
      : base(loader)
    {
    }

    public override BY PP() => (BY) new WordSettings();

    /// <summary>
    /// A null source is rejected before HOC.E is asked to check for kind HOC.BOC.C.
    /// </summary>
    public override bool JP(YDB source) => source != null && HOC.E(source, HOC.BOC.C);

    public override ImGearRasterPage LP(YDB source, int pageNumber, MY context, BY settings) => (ImGearRasterPage) null;

    /// <summary>
    /// Single-page loading is not supported; ThrowError always runs, so the null return is not
    /// expected to be reached.
    /// </summary>
    public override ImGearPage KP(YDB source, int pageNumber, MY context, BY settings)
    {
      ImGearException.ThrowError(ImGearErrorCodes.NotSupported, NOC.B(6807));
      return (ImGearPage) null;
    }

    /// <summary>
    /// Reports -1 rather than a page count.
    /// </summary>
    public override int WO(YDB source, BY settings) => -1;

    public override void OP(
      ImGearDocument document,
      YDB target,
      int pageIndex,
      ImGearCompressions compression,
      ImGearSavingModes mode,
      ImGearSaveOptions saveOptions,
      BY settings)
    {
      // Only an ImGearWordDocument can be saved; any other document gets NotSupportedException
      // before anything is written.
      if (!(document is ImGearWordDocument imGearWordDocument))
        throw new NotSupportedException(NOC.B(7045));
      imGearWordDocument.PB(target, pageIndex, mode, saveOptions);
    }

    internal override ImGearDocument JQ(
      string path,
      int start,
      int count,
      long option,
      bool firstFlag,
      bool secondFlag)
    {
      return ImGearWordDocument.KB((ImGearWordDocument) null, path, start, count, option);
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
      return WPB.IB(data, length, start, count, option);
    }

    /// <summary>
    /// Both branches set the format to DOCX and differ only in the four strings assigned.
    /// </summary>
    internal override void IQ(bool primary)
    {
      if (primary)
      {
        this.A = ImGearFormats.DOCX;
        this.B = NOC.B(7211);
        this.C = NOC.B(7220);
        this.D = NOC.B(7281);
        this.F = NOC.B(7294);
      }
      else
      {
        this.A = ImGearFormats.DOCX;
        this.B = NOC.B(7438);
        this.C = NOC.B(7445);
        this.D = NOC.B(7504);
        this.F = NOC.B(7515);
      }
    }

    private class WordSettings : BY
    {
    }
  }
}
