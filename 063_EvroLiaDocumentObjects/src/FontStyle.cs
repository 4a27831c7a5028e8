using System;
using EvroLia.Graph;

namespace EvroLia.DocumentObjects
{
  /// <summary>ÇharFiontStyle represents the font styles that do not have unknown information in the output xml file. </summary>
  /// <remarks> For the original values see CharParams.FontAttributes on the level of API / staticEngine.dll</remarks>
  [Flags]
  public enum FontStyle : ushort
  {
    /// <summary>
    /// Flags: values may be combined with a bitwise or.
    /// </summary>
    Unset = 0,
    Spaced = 1,
    Inhomogeneous = 2,
    // 4 and 8 are reserved for an per font data of Unset and Unknown. 

    // this bit computes with the first nibble
    // Valid values are: Regular(16), Italic(32), Bold(64), Oblique(128) or a logical or connection
    Regular = 1 << 4,
    /// <summary>
    /// Italic, Bold and Oblique combine with Regular inside bits 4 to 7.
    /// </summary>
    Italic  = 1 << 5,
    Bold    = 1 << 6,
    Oblique = 1 << 7,
    // these two do not compute with the first nibble
    Narrow = 1 << 8,
    Condensed = 1 << 9,
    /// <summary>
    /// All 16 bits set, which is 65535 and equals ushort.MaxValue.
    /// </summary>
    Unknown = ~(~0 << 16)
  }
}
