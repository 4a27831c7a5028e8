using System;

namespace EvroLia.DocumentObjects
{
  ///<summary>Contains possible values of fonts </summary>
  public static class FontConstants
  {
    /// <summary>
    /// Zero means no family-style value has been given.
    /// </summary>
    public const uint UnsetFontFamilyStyle = 0;

    /// <summary>
    /// Lower 17 bits all set, separate from the unset value of zero.
    /// </summary>
    public const uint UnknownFontFamilyStyle = 131071;

    /// <summary>
    /// Marks a unit whose parts have differing font sizes.
    /// </summary>
    public const Int32 InhomogeneousFontSize = -2;
  }
}
