namespace ImageGear.TWAIN
{
    /// <summary>
    /// The error texts of the TWAIN layer. Their words are not in the repository: each text is a
    /// stable token made from its own name.
    /// </summary>
    internal static class TW_USERINTERFACE_DEF_CS
    {
        internal const string cInvalidProgramming_2 = "TW_USERINTERFACE_DEF_CS.cInvalidProgramming_2";
        internal const string cNotEnoughMemory = "TW_USERINTERFACE_DEF_CS.cNotEnoughMemory";
        internal const string cinvalidCXType = "TW_USERINTERFACE_DEF_CS.cinvalidCXType";
        internal const string cwrongSeqInit_wMsg = "TW_USERINTERFACE_DEF_CS.cwrongSeqInit_wMsg";
    }
}
