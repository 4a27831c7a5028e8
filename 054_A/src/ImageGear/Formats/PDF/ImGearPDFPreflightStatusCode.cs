/*
 * Five preflight outcomes, Fixed through Unfixable, numbered zero to four.
 */
namespace ImageGear.Formats.PDF
{
  public enum ImGearPDFPreflightStatusCode
  {
    Fixed = 0,
    Warning = 1,
    Fixable = 2,
    Failed = 3,
    Unfixable = 4,
  }
}
