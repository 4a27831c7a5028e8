/*
 * Defines two enumerations: a numbered list of language identifiers, and a list of Unicode blocks
 * covering the 16-bit char range. Each UnicodeBlock value is the last code point of its block, and
 * the members are declared in ascending order. A block therefore starts one past the value of the
 * member before it. UnicodeBlockTools relies on this in two places: its chain of range tests
 * repeats these same bounds, and it reads block boundaries back from the enum values, so the enum
 * and that chain have to change together.
 */
namespace EvroLia.CharacterSetTools
{
	/// <summary>
	/// Every member has an explicit value, and 0 through 79 are each used once, so inserting a name
	/// anywhere leaves existing numbers unchanged. Reusing a number turns the new name into an
	/// alias of the old one.
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// Zero is also default(Language), so an unassigned Language field or array element reads
		/// as Unknown.
		/// </summary>
		Unknown = 0, // 0x0000
		Afrikaans = 1, // 0x0001 
		Albanian = 2, // 0x0002 
		AzerbaijaniCyrillic = 3, // 0x0003 
		AzerbaijaniLatin = 4, // 0x0004 
		Baltic = 5, // 0x0005 
		Basque = 6, // 0x0006 
		BosnianLatin = 7, // 0x0007 
		Bulgarian = 8, // 0x0008 
		Catalan = 9, // 0x0009 
		CentralEuropean = 10, // 0x000A 
		ChineseSimplified = 11, // 0x000B 
		ChineseTraditional = 12, // 0x000C 
		Croatian = 13, // 0x000D 
		Cyrillic = 14, // 0x000E 
		Czech = 15, // 0x000F 
		Danish = 16, // 0x0010 
		Dutch = 17, // 0x0011 
		English = 18, // 0x0012 
		Estonian = 19, // 0x0013 
		Faroese = 20, // 0x0014 
		Finnish = 21, // 0x0015 
		French = 22, // 0x0016 
		Frisian = 23, // 0x0017 
		German = 24, // 0x0018 
		Greek = 25, // 0x0019 
		Guarani = 26, // 0x001A 
		Hani = 27, // 0x001B
		Hungarian = 28, // 0x001C 
		Icelandic = 29, // 0x001D 
		Indonesian = 30, // 0x001E 
		Irish = 31, // 0x001F 
		Italian = 32, // 0x0020 
		Japanese = 33, // 0x0021 
		KazakhCyrillic = 34, // 0x0022 
		KazakhLatin = 35, // 0x0023 
		KirghizCyrillic = 36, // 0x0024 
		Kirundi = 37, // 0x0025 
		Korean = 38, // 0x0026 
		Latin = 39, // 0x0027 
		Latvian = 40, // 0x0028 
		Lithuanian = 41, // 0x0029 
		Luxembourgish = 42, // 0x002A 
		Macedonian = 43, // 0x002B 
		Malay = 44, // 0x002C 
		Norwegian = 45, // 0x002D 
		Polish = 46, // 0x002E 
		Portuguese = 47, // 0x002F 
		Quechua = 48, // 0x0030 
		RhaetoRomanic = 49, // 0x0031 
		Romanian = 50, // 0x0032 
		Russian = 51, // 0x0033 
		Rwanda = 52, // 0x0034
		SerbianCyrillic = 53, // 0x0035 
		SerbianLatin = 54, // 0x0036 
		Shona = 55, // 0x0037 
		Slovak = 56, // 0x0038 
		Slovenian = 57, // 0x0039 
		Somali = 58, // 0x003A 
		Sorbian = 59, // 0x003B 
		Spanish = 60, // 0x003C 
		Swahili = 61, // 0x003D 
		Swedish = 62, // 0x003E 
		TajikCyrillic = 63, // 0x003F 
		Turkish = 64, // 0x0040 
		TurkmenCyrillic = 65, // 0x0041 
		TurkmenLatin = 66, // 0x0042 
		UzbekCyrillic = 67, // 0x0043 
		UzbekLatin = 68, // 0x0044 
		WesternEuropean = 69, // 0x0045 
		Wolof = 70, // 0x0046 
		Xhosa = 71, // 0x0047 
		Zulu = 72, // 0x0048 
		Belarusian = 73, // 0x0049 
		Ukrainian = 74, // 0x004A 
		Thai = 75, // 0x004B 
		ChineseTraditionalHK = 76, // 0x004C 
		Vietnamese = 77, // 0x004D 
		Arabic = 78, // 0x004E 
		Hebrew = 79, // 0x004F 
		// names its users give: English by its code; the two right-to-left languages
		EN = English,
		/// <summary>
		/// LATIN_RIGHT carries Arabic's value 78 and is indistinguishable from Arabic in any
		/// comparison or switch.
		/// </summary>
		LATIN_RIGHT = Arabic,
		/// <summary>
		/// GREEK_RIGHT carries Hebrew's value 79 and is indistinguishable from Hebrew in any
		/// comparison or switch.
		/// </summary>
		GREEK_RIGHT = Hebrew,
	}

	/// <summary>
	/// An enum describing the different Unicode blocks (portions of the character set)
	/// </summary>
	public enum UnicodeBlock
	{
		/// <summary>
		/// As an unsigned number, -1 is larger than every other member, so Enum.GetValues lists
		/// Unknown last, after NotSupportedYet. GetMinCode depends on that ordering.
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// This is the first member with a real range, so the block covers 0 through 127.
		/// GetMinCode returns '\0' for it because no member sorts before it.
		/// </summary>
		BasicLatin = 127,
		Latin1Supplement = 255,
		LatinExtendedA = 383,
		LatinExtendedB = 591,
		IPAExtensions = 687,
		SpacingModifierLetters = 767,
		CombiningDiacriticalMarks = 879,
		/// <summary>
		/// This value is one less than Cyrillic's start. For example, GetMinCode(Cyrillic) reads
		/// 1023 from here and returns 1024.
		/// </summary>
		GreekAndCoptic = 1023,
		Cyrillic = 1279,
		CyrillicSupplement = 1327,
		Armenian = 1423,
		Hebrew = 1535,
		Arabic = 1791,
		Syriac = 1871,
		ArabicSupplement = 1919,
		Thaana = 1983,
		NKo = 2047,
		Samaritan = 2111,
		Mandaic = 2143,
		ArabicExtendedA = 2303,
		Devanagari = 2431,
		Bengali = 2559,
		Gurmukhi = 2687,
		Gujarati = 2815,
		Oriya = 2943,
		Tamil = 3071,
		Telugu = 3199,
		Kannada = 3327,
		Malayalam = 3455,
		Sinhala = 3583,
		Thai = 3711,
		Lao = 3839,
		Tibetan = 4095,
		Myanmar = 4255,
		Georgian = 4351,
		HangulJamo = 4607,
		Ethiopic = 4991,
		EthiopicSupplement = 5023,
		Cherokee = 5119,
		UnifiedCanadianAboriginalSyllabics = 5759,
		Ogham = 5791,
		Runic = 5887,
		Tagalog = 5919,
		Hanunoo = 5951,
		Buhid = 5983,
		Tagbanwa = 6015,
		Khmer = 6143,
		Mongolian = 6319,
		UnifiedCanadianAboriginalSyllabicsExtended = 6399,
		Limbu = 6479,
		TaiLe = 6527,
		NewTaiLue = 6623,
		KhmerSymbols = 6655,
		Buginese = 6687,
		ThaiTham = 6831,
		Balinese = 7039,
		Sundanese = 7103,
		Batak = 7167,
		Lepcha = 7247,
		OlChiki = 7295,
		SundaneseSupplement = 7375,
		VedicExtensions = 7423,
		PhoneticExtensions = 7551,
		PhoneticExtensionsSupplement = 7615,
		CombiningDiacriticalMarksSupplement = 7679,
		LatinExtendedAdditional = 7935,
		GreekExtended = 8191,
		GeneralPunctuation = 8303,
		SuperscriptsandSubscripts = 8351,
		CurrencySymbols = 8399,
		CombiningDiacriticalMarksforSymbols = 8447,
		LetterlikeSymbols = 8527,
		NumberForms = 8591,
		Arrows = 8703,
		MathematicalOperators = 8959,
		MiscellaneousTechnical = 9215,
		ControlPictures = 9279,
		OpticalCharacterRecognition = 9311,
		EnclosedAlphanumerics = 9471,
		BoxDrawing = 9599,
		BlockElements = 9631,
		GeometricShapes = 9727,
		MiscellaneousSymbols = 9983,
		Dingbats = 10175,
		MiscellaneousMathematicalSymbolsA = 10223,
		SupplementalArrowsA = 10239,
		BraillePatterns = 10495,
		SupplementalArrowsB = 10623,
		MiscellaneousMathematicalSymbolsB = 10751,
		SupplementalMathematicalOperators = 11007,
		MiscellaneousSymbolsandArrows = 11263,
		Glagolitic = 11359,
		LatinExtendedC = 11391,
		Coptic = 11519,
		GeorgianSupplement = 11567,
		Tifinagh = 11647,
		EthiopicExtended = 11743,
		CyrillicExtendedA = 11775,
		SupplementalPunctuation = 11903,
		CJKRadicalsSupplement = 12031,
		KangxiRadicals = 12255,
		IdeographicDescriptionCharacters = 12287,
		CJKSymbolsandPunctuation = 12351,
		Hiragana = 12447,
		Katakana = 12543,
		Bopomofo = 12591,

		HangulCompatibilityJamo = 12687,
		Kanbun = 12703,
		BopomofoExtended = 12735,
		CJKStrokes = 12783,

		KatakanaPhoneticExtensions = 12799,
		EnclosedCJKLettersandMonths = 13055,
		CJKCompatibility = 13311,

		/// <summary>
		/// This block runs from 13312, one past CJKCompatibility's 13311, up to 19903, a span of
		/// 6592 code points.
		/// </summary>
		CJKUnifiedIdeographsExtensionA = 19903,

		YijingHexagramSymbols = 19967,
		CJKUnifiedIdeographs = 40959,
		YiSyllables = 42127,
		YiRadicals = 42191,
		Lisu = 42239,
		Vai = 42559,
		CyrillicExtendedB = 42655,
		Bamum = 42751,
		ModifierToneLetters = 42783,
		LatinExtendedD = 43007,
		SylotiNagri = 43055,
		CommonIndicNumberForms = 43071,
		Phagspa = 43135,
		Saurashtra = 43231,
		DevanagariExtended = 43263,
		KayahLi = 43311,
		Rejang = 43359,
		HangulJamoExtendedA = 43391,
		Javanese = 43487,
		Cham = 43615,
		MyanmarExtendedA = 43647,
		TaiViet = 43743,
		MeeteiMayekExtensions = 43775,
		EthiopicExtendedA = 43823,
		MeeteiMayek = 44031,
		HangulSyllables = 55215,
		HangulJamoExtendedB = 55295,
		/// <summary>
		/// Together with the next two members, this covers 55296 through 57343. These values are
		/// halves of UTF-16 surrogate pairs rather than characters in their own right.
		/// </summary>
		HighSurrogates = 56191,
		HighPrivateUseSurrogates = 56319,
		LowSurrogates = 57343,
		PrivateUseArea = 63743,
		CJKCompatibilityIdeographs = 64255,
		AlphabeticPresentationForms = 64335,
		ArabicPresentationFormsA = 65023,
		VariationSelectors = 65039,
		VerticalForms = 65055,
		CombiningHalfMarks = 65071,
		CJKCompatibilityForms = 65103,
		SmallFormVariants = 65135,
		ArabicPresentationFormsB = 65279,
		HalfwidthandFullwidthForms = 65519,
		/// <summary>
		/// 65535 is the highest value a char can hold, so this block (65520 through 65535) closes
		/// the 16-bit range.
		/// </summary>
		Specials = 65535,
		/// <summary>
		/// This value exceeds the char range. Casting it to char in an unchecked context keeps the
		/// low 16 bits, which gives 65535.
		/// </summary>
		NotSupportedYet = 16777215 // use this for "other" supplementary plane blocks
	}
}
