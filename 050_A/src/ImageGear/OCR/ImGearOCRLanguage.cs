namespace ImageGear.OCR
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0, as held by an unset field, is not a named
    /// member. Each member is an exact number rather than a bit, so values cannot be combined with
    /// OR. The members cover every number from 1 to 100 exactly once.
    /// </summary>
    public enum ImGearOCRLanguage
    {
        /// <summary>
        /// English.
        /// </summary>
        English = 1,

        /// <summary>
        /// German.
        /// </summary>
        German = 2,

        French = 3,

        Danish = 4,

        Dutch = 5,

        Finnish = 6,

        Italian = 7,

        Norwegian = 8,

        Portuguese = 9,

        Spanish = 10,

        Swedish = 11,

        /// <summary>
        ///	Albanian.
        /// </summary>
        Albanian = 12,

        Andorra = 13,

        Argentina = 14,

        Australia = 15,

        Austria = 16,

        /// <summary>
        ///	AzerbaijanCyrillic not supported currently.
        /// </summary>
        AzerbaijanCyrillic = 17,

        /// <summary>
        ///	Azerbaijani.
        /// </summary>
        AzerbaijanLatin = 18,

        /// <summary>
        ///	Basque.
        /// </summary>
        Basque = 19,

        /// <summary>
        ///	Belarussian not supported currently.
        /// </summary>
        Belarusian = 20,

        Bosnian = 21,

        Brazil = 22,

        /// <summary>
        ///	Bulgarian.
        /// </summary>
        Bulgarian = 23,

        /// <summary>
        ///	Catalan.
        /// </summary>
        Catalan = 24,

        CentralAmerica = 25,

        Chile = 26,

        Colombia = 27,

        Croatian = 28,

        /// <summary>
        ///	Czech.
        /// </summary>
        Czech = 29,

        /// <summary>
        ///	Estonian.
        /// </summary>
        Estonian = 30,

        /// <summary>
        ///	Faroese.
        /// </summary>
        Faroese = 31,

        Frisian = 32,

        Guarani = 33,

        /// <summary>
        ///	Simplified Chinese.
        /// </summary>
        Hani = 34,

        /// <summary>
        ///	Hungarian.
        /// </summary>
        Hungarian = 35,

        /// <summary>
        ///	Icelandic.
        /// </summary>
        Icelandic = 36,

        /// <summary>
        ///	Indonesian.
        /// </summary>
        Indonesian = 37,

        /// <summary>
        ///	Irish.
        /// </summary>
        Irish = 38,

        /// <summary>
        ///	Russian.
        /// </summary>
        Russian = 39,

        /// <summary>
        ///	Latin letters of Simplified Chinese.
        /// </summary>
        JapanLatinOnly = 40,

        /// <summary>
        ///	Kazakh Cyrillic.
        /// </summary>
        KazakhCyrillic = 41,

        /// <summary>
        ///	Kazakh Latin.
        /// </summary>
        KazakhLatin = 42,

        /// <summary>
        ///	Kirghiz.
        /// </summary>
        KirghizCyrillic = 43,

        /// <summary>
        ///	Kirundi.
        /// </summary>
        Kirundi = 44,

        /// <summary>
        ///	Latvian.
        /// </summary>
        Latvian = 45,

        Liechtenstein = 46,

        /// <summary>
        ///	Lithuanian.
        /// </summary>
        Lithuanian = 47,

        Luxembourgish = 48,

        /// <summary>
        ///	Macedonian.
        /// </summary>
        Macedonian = 49,

        /// <summary>
        ///	Malay.
        /// </summary>
        Malay = 50,

        Mexico = 51,

        Netherlands = 52,

        NewZealand = 53,

        /// <summary>
        ///	Polish.
        /// </summary>
        Polish = 54,

        Quechua = 55,

        RhaetoRomanic = 56,

        /// <summary>
        ///	Romanian.
        /// </summary>
        Romanian = 57,

        Rwanda = 58,

        /// <summary>
        ///	Serbian in Cyrillic.
        /// </summary>
        SerbianCyrillic = 59,

        /// <summary>
        ///	Serbian Latin and Serbo-Croatian (Latin).
        /// </summary>
        SerbianLatin = 60,

        /// <summary>
        ///	Shona.
        /// </summary>
        Shona = 61,

        /// <summary>
        ///	Slovak.
        /// </summary>
        Slovak = 62,

        /// <summary>
        ///	Slovenian.
        /// </summary>
        Slovenian = 63,

        /// <summary>
        ///	Somali.
        /// </summary>
        Somali = 64,

        Sorbian = 65,

        SouthAfrica = 66,

        /// <summary>
        ///	Swahili.
        /// </summary>
        Swahili = 67,

        /// <summary>
        ///	Tajik.
        /// </summary>
        TajikCyrillic = 68,

        /// <summary>
        ///	Ottoman Turkish.
        /// </summary>
        Turkish = 69,

        /// <summary>
        ///	Turkmen Cyrillic.
        /// </summary>
        TurkmenCyrillic = 70,

        /// <summary>
        ///	Turkmen Latin.
        /// </summary>
        TurkmenLatin = 71,

        /// <summary>
        ///	Ukrainian.
        /// </summary>
        Ukrainian = 72,

        /// <summary>
        /// USA (73) falls in the same numeric run as the single languages. Nothing in the numbering
        /// separates country members from language members.
        /// </summary>
        USA = 73,

        /// <summary>
        ///	UzbekCyrillic not supported currently.
        /// </summary>
        UzbekCyrillic = 74,

        /// <summary>
        ///	Uzbek.
        /// </summary>
        UzbekLatin = 75,

        Venezuela = 76,

        Wolof = 77,

        Xhosa = 78,

        Zulu = 79,

        /// <summary>
        ///	Simplified Chinese (PRC and Singapore).
        /// </summary>
        ChineseSimplified = 80,

        /// <summary>
        ///	Traditional Chinese (Taiwan).
        /// </summary>
        ChineseTraditional = 81,

        /// <summary>
        ///	Traditional Chinese (Hong Kong).
        /// </summary>
        ChineseHongKong = 82,

        /// <summary>
        ///	Japanese.
        /// </summary>
        Japanese = 83,

        /// <summary>
        ///	Korean.
        /// </summary>
        Korean = 84,

        /// <summary>
        ///	Thai.
        /// </summary>
        Thai = 85,

        /// <summary>
        ///	Combined language solution: Some controls set of Western European languages.
        /// </summary>
        WesternEurope = 86,

        /// <summary>
        /// Belgium is 87, between the combined WesternEurope (86) and CentralEurope (88). A new
        /// member must take an unused number above 100 so that no existing value is duplicated or
        /// shifted.
        /// </summary>
        Belgium = 87,

        /// <summary>
        ///	Combined language solution: Some controls set of Central European languages.
        /// </summary>
        CentralEurope = 88,

        /// <summary>
        /// Canada is declared between 88 and 89 but has the explicit value 92. Every member has its
        /// own number, so moving a declaration never changes any value. Changing a number does
        /// change what previously stored or exchanged integers mean.
        /// </summary>
        Canada = 92,

        /// <summary>
        ///	Combined language solution: Some controls set of Cyrillic languages.
        /// </summary>
        Cyrillic = 89,

        /// <summary>
        /// GreatBritain is 94 but is declared before Ireland (93). Any code that iterates
        /// Enum.GetValues gets the members sorted by number, not in the order they are declared
        /// here.
        /// </summary>
        GreatBritain = 94,

        /// <summary>
        /// Ireland is 93. It sits after GreatBritain and before Greek (95). Keep both numbers
        /// unchanged if these lines are reordered.
        /// </summary>
        Ireland = 93,

        /// <summary>
        ///	Combined language solution: Some controls set of Greek languages.
        /// </summary>
        Greek = 95,

        /// <summary>
        ///	Combined language solution: Some controls set of Latin languages.
        /// </summary>
        Latin = 96,

        Luxembourg = 97,

        /// <summary>
        /// Switzerland is 100, the largest value, even though 98 and 99 are declared after it. A
        /// range check on this type needs the bounds 1 to 100, not the first and last members in
        /// the file.
        /// </summary>
        Switzerland = 100,

        /// <summary>
        ///	Combined language solution: Some controls set of North European languages.
        /// </summary>
        Scandinavia = 98,

        /// <summary>
        ///	Combined language solution: Some controls set of South Latin languages.
        /// </summary>
        SouthAmerica = 99,

        /// <summary>
        ///Combined language solution: Some controls set of Baltic languages.
        /// </summary>
        Baltic = 90,

        /// <summary>
        ///Afrikaans.
        /// </summary>
        Afrikaans = 91
    }
}
