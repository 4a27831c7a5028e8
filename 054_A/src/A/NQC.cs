/*
 * Interface with one read-only property returning an ImGearPDFDocument.
 */
using ImageGear.Formats.PDF;

namespace A
{
  internal interface NQC
  {
    ImGearPDFDocument SC { get; }
  }
}
