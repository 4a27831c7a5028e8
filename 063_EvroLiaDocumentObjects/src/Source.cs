using System;

namespace EvroLia.DocumentObjects
{
  /// <summary>Tells where a result came from.
  /// </summary>
  [Flags]
  public enum Source : ulong
  {
    /// <summary>
    /// Flags: one result may carry several sources, and zero means none is known.
    /// </summary>
    Unknown = 0UL,
    Dictionary = 1UL,
    ErrorModel = 2UL,
    PDF = 4UL,
    RosiMES = 8UL,
    ReplacementAlgorithm = 16UL,

    // Names the layout, text sync and character set parts use.
    Machinebox = 32UL,
    OCR = 64UL,
    TextSynchronizer = 128UL,
    Tool_Within_Character_Analysis = 256UL,
    ImprovementFromComparatorData = 512UL,
    V_FROM_REPLACEMENT = ReplacementAlgorithm,
  }
}
