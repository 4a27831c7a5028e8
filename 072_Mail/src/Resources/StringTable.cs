namespace Resources
{
    /// <summary>
    /// The assembly's hidden-string table. Its encrypted data is not in the repository, so each getter
    /// returns a stable token made from its own name instead of the text.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetString0() => "StringTable.GetString0";
        internal static string GetString1() => "StringTable.GetString1";
        internal static string GetString2() => "StringTable.GetString2";
        internal static string GetString3() => "StringTable.GetString3";
        internal static string GetString4() => "StringTable.GetString4";
        internal static string GetString5() => "StringTable.GetString5";
        internal static string GetString6() => "StringTable.GetString6";
        internal static string GetString7() => "StringTable.GetString7";
        internal static string GetString8() => "StringTable.GetString8";
        internal static string GetString9() => "StringTable.GetString9";
        internal static string GetString10() => "StringTable.GetString10";
        internal static string GetString11() => "StringTable.GetString11";
        internal static string GetString12() => "StringTable.GetString12";
        internal static string GetString13() => "StringTable.GetString13";
        internal static string GetString14() => "StringTable.GetString14";
        internal static string GetString15() => "StringTable.GetString15";
        internal static string GetString16() => "StringTable.GetString16";
        internal static string GetString17() => "StringTable.GetString17";
        internal static string GetString18() => "StringTable.GetString18";
        internal static string GetString19() => "StringTable.GetString19";
        internal static string GetString20() => "StringTable.GetString20";
        internal static string GetString21() => "StringTable.GetString21";
        internal static string GetString22() => "StringTable.GetString22";
        internal static string GetString23() => "StringTable.GetString23";
        internal static string GetString24() => "StringTable.GetString24";
        internal static string GetString25() => "StringTable.GetString25";
        internal static string GetString26() => "StringTable.GetString26";
        internal static string GetString27() => "StringTable.GetString27";
        internal static string GetString28() => "StringTable.GetString28";
        internal static string GetString29() => "StringTable.GetString29";
        internal static string GetString30() => "StringTable.GetString30";
        internal static string GetString31() => "StringTable.GetString31";
        internal static string GetString32() => "StringTable.GetString32";
        internal static string GetString33() => "StringTable.GetString33";
        internal static string GetString34() => "StringTable.GetString34";
        internal static string GetString35() => "StringTable.GetString35";
        internal static string GetString36() => "StringTable.GetString36";
        internal static string GetString37() => "StringTable.GetString37";
        internal static string GetString38() => "StringTable.GetString38";
        internal static string GetString39() => "StringTable.GetString39";
        internal static string GetString40() => "StringTable.GetString40";
        internal static string GetString41() => "StringTable.GetString41";
        internal static string GetString42() => "StringTable.GetString42";
        internal static string GetString46() => "StringTable.GetString46";
        internal static string GetString47() => "StringTable.GetString47";
        internal static string GetString52() => "StringTable.GetString52";
    }
}
