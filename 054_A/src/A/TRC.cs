/*
 * Interface with one read-only property returning an ImGearPDFPage.
 */
using A;
using ImageGear.Formats.PDF;

namespace A
{
  internal interface TRC
  {
    ImGearPDFPage TC { get; }
  }
}
