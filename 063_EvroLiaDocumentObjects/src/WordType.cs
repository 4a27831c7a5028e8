namespace EvroLia.DocumentObjects
{
  ///<summary>Type of the  str </summary>
  public enum WordType
  {
    /// <summary>
    /// Zero is the default for a word kind that has not been determined.
    /// </summary>
    Unknown = 0,
    Mixed,
    UppercaseLetters,
    LowercaseLetters,
    Capitalized,
    OtherLetters,
    MixedUpperLowercaseLetters,
    MixedEuropeanNonEuropeanLetters,
    DecimalDigitNumbers,
    NonSpaceSeparators,
    Spaces,
    // Word kinds the geometry postprocessing names.
    SingleWordLatin,
    TextLine,
  }
}
