/*
 * Handles Word documents in the Office format pipeline. By default it uses an ImGearWordDocument
 * as its document factory, and a second constructor accepts any factory. It recognises streams
 * through DOC.E with kind DOC.WNC.C. It returns -1 from WO, and page loading either returns null
 * or raises not-implemented. Saving goes to ImGearWordDocument.PB. A path source is opened with
 * ImGearWordDocument.KB and a byte source with WPB.IB. Both creation overloads ignore option1 and
 * option2.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using System;

namespace A
{
  internal class UMC : OfficeFormatHandler
  {
    internal UMC()
      : base((IOfficeDocumentFactory) new ImGearWordDocument())
    {
    }

    internal UMC(IOfficeDocumentFactory handler)
      : base(handler)
    {
    }

    public override BY PP()
    {
      return (BY) new UMC.WordOptions();
    }

    public override bool JP(VDB stream)
    {
      // Short-circuits on null, so DOC.E never sees a null stream.
      return stream != null && DOC.E(stream, DOC.WNC.C);
    }

    public override ImGearRasterPage LP(VDB stream, int pageIndex, MY context, BY options)
    {
      return (ImGearRasterPage) null;
    }

    public override ImGearPage KP(VDB stream, int pageIndex, MY context, BY options)
    {
      ImGearException.ThrowError(ImGearErrorCodes.GENERAL_NOT_IMPLEMENTED, JOC.B(6807));
      return (ImGearPage) null;
    }

    public override int WO(VDB stream, BY options)
    {
      return -1;
    }

    public override void OP(ImGearDocument document, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
    {
      ImGearWordDocument imGearWordDocument = document as ImGearWordDocument;
      // A null document or any other document type throws before PB is called.
      if (!(document is ImGearWordDocument))
        throw new NotSupportedException(JOC.B(7045));
      imGearWordDocument.PB(stream, pageIndex, savingMode, saveOptions);
    }

    internal override ImGearDocument JQ(string source, int start, int count, long size, bool option1, bool option2)
    {
      // The null first argument means no existing document is passed in.
      return ImGearWordDocument.KB((ImGearWordDocument) null, source, start, count, size);
    }

    internal override ImGearDocument JQ(byte[] data, long length, int start, int count, long size, bool option1, bool option2)
    {
      return WPB.IB(data, length, start, count, size);
    }

    internal override void IQ(bool alternate)
    {
      if (alternate)
      {
        // Only B, C, D and F differ between the two branches; A is MS_WORD in both.
        this.A = ImGearFormats.MS_WORD;
        this.B = JOC.B(7211);
        this.C = JOC.B(7220);
        this.D = JOC.B(7281);
        this.F = JOC.B(7294);
      }
      else
      {
        this.A = ImGearFormats.MS_WORD;
        this.B = JOC.B(7438);
        this.C = JOC.B(7445);
        this.D = JOC.B(7504);
        this.F = JOC.B(7515);
      }
    }

    /// <summary>
    /// An empty options type, returned fresh by each PP call.
    /// </summary>
    private class WordOptions : BY
    {
    }
  }
}
