/*
 * Read-only font description: family, style flags, combined family-style value and size.
 */
namespace EvroLia.DocumentObjects
{
  public interface IFontProperty
  {
    FontFamily FontFamily { get; }
    FontStyle FontStyle { get; }
    uint FontFamilyStyle { get; }
    int FontSize { get; }
  }
}
