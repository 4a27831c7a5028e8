using System;

namespace EvroLia.DocumentObjects
{
  /// <summary>Attribute tells what kind of fontsys where used.
  /// </summary>
  public enum FontSource : byte
  {
    /// <summary>
    /// Zero is the default for a source that has not been set.
    /// </summary>
    Unset = 0,

    // 0 => not relevant for MES, e.g. IntelligentOCR, String
    ///<summary> The fontFamily information retrieved from PDF file. PDF values are always stored as Unknown,UnknownMachineprint,or IndexedMachineFont1-50 in Fontfamily.</summary>
    /// <remarks>If the engine is a machine printed font {1,2,4000...4050}</remarks>
    Unknown = 1,

    ///<summary>Mapped from PDF FSTYPE=29</summary>
    /// <remarks>If the engine is a machine printed font {1,2,4000...4050}</remarks>
    Electronic = 2,

    ///<summary>If the returned font could be resolved to a handprinting font => not electronic anyway which means Family should be set to 0. No source tag. </summary>
    OCR = 3,

    /// <summary>
    /// Applies when an OCR font was used where the electronic font is unknown.
    /// </summary>
    OCRForUnknownElectronic = 4,

    /// <summary>
    /// Applies when the font information was set by replacement.
    /// </summary>
    Replacement = 5,

    /// <remarks> Only for intelligentOCR</remarks>
    Mixed = 6,

    // Names the layout, text sync and character set parts use.
    Machine = 7,
    Handwritten = 8,
    Undecided = 9,
    MachineAsHandwritten = 10,
    Word = 11,
    Indeterminable = 12,
    LOCALLY_AVAILABLE = 13,
    POOL_EMBEDDED = 14,
    PDF = 15,
    UNKNOWN = Unknown,
    Unknown_Default = Unknown,
    EText = Electronic,
    GivenByOCR = OCR
  }
}
