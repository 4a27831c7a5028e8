/*
 * Read-only text properties: font size, direction, family, style flags and the combined
 * family-style value.
 */
namespace EvroLia.DocumentObjects
{
  public interface ITextProperty
  {
    int FontSize { get; }
    double Direction { get; }                // FontDirection
    FontFamily FontFamily { get; }
    FontStyle FontStyle { get; }
    uint FontFamilyStyle { get; }
  }
}
