/*
 * Handles Excel workbooks for the Office format pipeline and builds on an empty document factory.
 * Recognition goes through DOC.E with kind DOC.WNC.D. Raster loading returns null and page loading
 * raises a not-implemented error. Saving and both document-creation overloads are forwarded to
 * ImGearExcelBookDocument. IQ fills the inherited fields A, B, C, D and F from one of two sets of
 * JOC.B values.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using System;

namespace A
{
  /// <summary>
  /// Format handler for Excel workbooks, built on OfficeFormatHandler.EmptyDocumentFactory instead of a concrete document.
  /// </summary>
  internal class FNC : OfficeFormatHandler
  {
    internal FNC()
      : base((IOfficeDocumentFactory) new OfficeFormatHandler.EmptyDocumentFactory())
    {
    }

    public override BY PP()
    {
      // Returns a fresh ExcelOptions each call, so no options state is shared between callers.
      return (BY) new FNC.ExcelOptions();
    }

    public override bool JP(VDB stream)
    {
      // A null stream is rejected here, before DOC.E is reached.
      if (stream == null)
        return false;
      return DOC.E(stream, DOC.WNC.D);
    }

    public override ImGearRasterPage LP(VDB stream, int pageIndex, MY context, BY options)
    {
      return (ImGearRasterPage) null;
    }

    public override ImGearPage KP(VDB stream, int pageIndex, MY context, BY options)
    {
      // Only page-level loading is refused; whole documents are built through the JQ overloads
      // below.
      ImGearException.ThrowError(ImGearErrorCodes.GENERAL_NOT_IMPLEMENTED, JOC.B(7874));
      return (ImGearPage) null;
    }

    public override void OP(ImGearDocument document, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
    {
      ImGearExcelBookDocument imGearExcelBookDocument = document as ImGearExcelBookDocument;
      // Any document that isn't an ImGearExcelBookDocument, null included, ends in
      // NotSupportedException before PB is called.
      if (!(document is ImGearExcelBookDocument))
      {
        throw new NotSupportedException(JOC.B(8110));
      }
      imGearExcelBookDocument.PB(stream, pageIndex, savingMode, saveOptions);
    }

    internal override ImGearDocument JQ(string source, int start, int count, long size, bool option1, bool option2)
    {
      // All six arguments, option1 and option2 among them, are passed through unchanged.
      return ImGearExcelBookDocument.WB(source, start, count, size, option1, option2);
    }

    internal override ImGearDocument JQ(byte[] data, long length, int start, int count, long size, bool option1, bool option2)
    {
      return ImGearExcelBookDocument.WB(data, length, start, count, size, option1, option2);
    }

    internal override void IQ(bool alternate)
    {
      // Only B, C, D and F depend on alternate; A is MS_EXCEL in both branches.
      if (alternate)
      {
        this.A = ImGearFormats.MS_EXCEL;
        this.B = JOC.B(8272);
        this.C = JOC.B(8281);
        this.D = JOC.B(8344);
        this.F = JOC.B(8357);
      }
      else
      {
        this.A = ImGearFormats.MS_EXCEL;
        this.B = JOC.B(8489);
        this.C = JOC.B(8496);
        this.D = JOC.B(8557);
        this.F = JOC.B(8568);
      }
    }

    /// <summary>
    /// Carries no settings of its own; it exists so PP returns an Excel-specific BY.
    /// </summary>
    private class ExcelOptions : BY
    {
    }
  }
}
