/*
 * Static lookup tables used by the OCR wrapper. OcrErrorMessages maps an error code to a default
 * message and falls back to the generic OCR error entry. EngineFontTypeExtensions holds four
 * predicates, each true for a fixed set of EngineFontType members; the sets overlap.
 * EngineLanguageNames turns ImGearOCRLanguage values into engine language names and joins a list
 * of them into one string, which EUD.G returns.
 */
namespace A {
	internal static class OcrErrorMessages {
		/// <summary>
		/// Holds messages for four codes. Other codes are handled by the fallback in B.
		/// </summary>
		private static System.Collections.Generic.Dictionary<ImageGear.Core.ImGearErrorCodes, string> _ErrorMessages = new System.Collections.Generic.Dictionary<ImageGear.Core.ImGearErrorCodes, string>() {
			{ ImageGear.Core.ImGearErrorCodes.OCRERROR, BVD.B(7039) },
			{ ImageGear.Core.ImGearErrorCodes.RUNNER_ERROR, BVD.B(7096) },
			{ ImageGear.Core.ImGearErrorCodes.RUNNER_READWRITE_ERROR, BVD.B(7173) },
			{ ImageGear.Core.ImGearErrorCodes.INVALID_LICENSE, BVD.B(7238) }
		};
		/// <summary>
		/// A code missing from the table is replaced by OCRERROR, so the method always returns that
		/// entry's message rather than throwing. The ImGearOCRException constructors that take only
		/// a code get their message here.
		/// </summary>
		internal static string B(ImageGear.Core.ImGearErrorCodes code) {
			if (!_ErrorMessages.ContainsKey (code))
				code = ImageGear.Core.ImGearErrorCodes.OCRERROR;
			return _ErrorMessages [code];
		}
	}
	/// <summary>
	/// Membership tests over EngineFontType. The sets overlap: C is true under both A and C, D
	/// under both B and D, Y under both A and D, and A and B under both B and C.
	/// </summary>
	internal static class EngineFontTypeExtensions {
		/// <summary>
		/// True for five members: C, V, Y, NB and WB. Any other value, including an undefined cast
		/// value, falls through to false.
		/// </summary>
		public static bool A(this EngineFontType value) {
			switch (value) {
			case EngineFontType.C:
			case EngineFontType.V:
			case EngineFontType.Y:
			case EngineFontType.NB:
			case EngineFontType.WB:
				return true;
			}
			return false;
		}
		/// <summary>
		/// True for four members: A, B, D and E.
		/// </summary>
		public static bool B(this EngineFontType value) {
			switch (value) {
			case EngineFontType.A:
			case EngineFontType.B:
			case EngineFontType.D:
			case EngineFontType.E:
				return true;
			default:
				return false;
			}
		}
		/// <summary>
		/// True for three members: A, B and C.
		/// </summary>
		public static bool C(this EngineFontType value) {
			switch (value) {
			case EngineFontType.A:
			case EngineFontType.B:
			case EngineFontType.C:
				return true;
			default:
				return false;
			}
		}
		/// <summary>
		/// True for twenty-six members, twelve single-letter and fourteen two-letter. Every other
		/// value returns false.
		/// </summary>
		public static bool D(this EngineFontType value) {
			switch (value) {
			case EngineFontType.D:
			case EngineFontType.H:
			case EngineFontType.I:
			case EngineFontType.J:
			case EngineFontType.K:
			case EngineFontType.L:
			case EngineFontType.M:
			case EngineFontType.O:
			case EngineFontType.Q:
			case EngineFontType.S:
			case EngineFontType.W:
			case EngineFontType.Y:
			case EngineFontType.CB:
			case EngineFontType.EB:
			case EngineFontType.GB:
			case EngineFontType.HB:
			case EngineFontType.SB:
			case EngineFontType.UB:
			case EngineFontType.XB:
			case EngineFontType.YB:
			case EngineFontType.BC:
			case EngineFontType.CC:
			case EngineFontType.EC:
			case EngineFontType.IC:
			case EngineFontType.LC:
			case EngineFontType.MC:
				return true;
			}
			return false;
		}
	}
	internal static class EngineLanguageNames {
		/// <summary>
		/// Unlike the error message table, this one has no fallback entry, so a language not listed
		/// makes B throw.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRLanguage, string> _LanguageNames = new System.Collections.Generic.Dictionary<ImageGear.OCR.ImGearOCRLanguage, string>() {
			{ ImageGear.OCR.ImGearOCRLanguage.CentralEurope, BVD.B(7300) },
			{ ImageGear.OCR.ImGearOCRLanguage.Cyrillic, BVD.B(7329) },
			{ ImageGear.OCR.ImGearOCRLanguage.WesternEurope, BVD.B(7346) },
			{ ImageGear.OCR.ImGearOCRLanguage.Turkish, BVD.B(7375) },
			{ ImageGear.OCR.ImGearOCRLanguage.Baltic, BVD.B(7390) },
			{ ImageGear.OCR.ImGearOCRLanguage.Afrikaans, BVD.B(7403) },
			{ ImageGear.OCR.ImGearOCRLanguage.Albanian, BVD.B(7422) },
			{ ImageGear.OCR.ImGearOCRLanguage.Andorra, BVD.B(7439) },
			{ ImageGear.OCR.ImGearOCRLanguage.Argentina, BVD.B(7454) },
			{ ImageGear.OCR.ImGearOCRLanguage.Australia, BVD.B(7473) },
			{ ImageGear.OCR.ImGearOCRLanguage.Austria, BVD.B(7492) },
			{ ImageGear.OCR.ImGearOCRLanguage.AzerbaijanCyrillic, BVD.B(7507) },
			{ ImageGear.OCR.ImGearOCRLanguage.AzerbaijanLatin, BVD.B(7548) },
			{ ImageGear.OCR.ImGearOCRLanguage.Basque, BVD.B(7583) },
			{ ImageGear.OCR.ImGearOCRLanguage.Belarusian, BVD.B(7596) },
			{ ImageGear.OCR.ImGearOCRLanguage.Belgium, BVD.B(7617) },
			{ ImageGear.OCR.ImGearOCRLanguage.Bosnian, BVD.B(7632) },
			{ ImageGear.OCR.ImGearOCRLanguage.Brazil, BVD.B(7659) },
			{ ImageGear.OCR.ImGearOCRLanguage.Bulgarian, BVD.B(7672) },
			{ ImageGear.OCR.ImGearOCRLanguage.Canada, BVD.B(7691) },
			{ ImageGear.OCR.ImGearOCRLanguage.Catalan, BVD.B(7704) },
			{ ImageGear.OCR.ImGearOCRLanguage.CentralAmerica, BVD.B(7719) },
			{ ImageGear.OCR.ImGearOCRLanguage.Chile, BVD.B(7750) },
			{ ImageGear.OCR.ImGearOCRLanguage.Colombia, BVD.B(7761) },
			{ ImageGear.OCR.ImGearOCRLanguage.Croatian, BVD.B(7778) },
			{ ImageGear.OCR.ImGearOCRLanguage.Czech, BVD.B(7795) },
			{ ImageGear.OCR.ImGearOCRLanguage.Danish, BVD.B(7806) },
			{ ImageGear.OCR.ImGearOCRLanguage.Dutch, BVD.B(7819) },
			{ ImageGear.OCR.ImGearOCRLanguage.English, BVD.B(7830) },
			{ ImageGear.OCR.ImGearOCRLanguage.Estonian, BVD.B(7845) },
			{ ImageGear.OCR.ImGearOCRLanguage.Faroese, BVD.B(7862) },
			{ ImageGear.OCR.ImGearOCRLanguage.Finnish, BVD.B(7877) },
			{ ImageGear.OCR.ImGearOCRLanguage.French, BVD.B(7892) },
			{ ImageGear.OCR.ImGearOCRLanguage.Frisian, BVD.B(7905) },
			{ ImageGear.OCR.ImGearOCRLanguage.German, BVD.B(7920) },
			{ ImageGear.OCR.ImGearOCRLanguage.GreatBritain, BVD.B(7933) },
			{ ImageGear.OCR.ImGearOCRLanguage.Greek, BVD.B(7960) },
			{ ImageGear.OCR.ImGearOCRLanguage.Guarani, BVD.B(7971) },
			{ ImageGear.OCR.ImGearOCRLanguage.Hani, BVD.B(7986) },
			{ ImageGear.OCR.ImGearOCRLanguage.Hungarian, BVD.B(7995) },
			{ ImageGear.OCR.ImGearOCRLanguage.Icelandic, BVD.B(8014) },
			{ ImageGear.OCR.ImGearOCRLanguage.Indonesian, BVD.B(8033) },
			{ ImageGear.OCR.ImGearOCRLanguage.Irish, BVD.B(8054) },
			{ ImageGear.OCR.ImGearOCRLanguage.Ireland, BVD.B(8065) },
			{ ImageGear.OCR.ImGearOCRLanguage.Italian, BVD.B(8080) },
			{ ImageGear.OCR.ImGearOCRLanguage.JapanLatinOnly, BVD.B(8095) },
			{ ImageGear.OCR.ImGearOCRLanguage.KazakhCyrillic, BVD.B(8128) },
			{ ImageGear.OCR.ImGearOCRLanguage.KazakhLatin, BVD.B(8159) },
			{ ImageGear.OCR.ImGearOCRLanguage.KirghizCyrillic, BVD.B(8184) },
			{ ImageGear.OCR.ImGearOCRLanguage.Kirundi, BVD.B(8217) },
			{ ImageGear.OCR.ImGearOCRLanguage.Latin, BVD.B(8232) },
			{ ImageGear.OCR.ImGearOCRLanguage.Latvian, BVD.B(8243) },
			{ ImageGear.OCR.ImGearOCRLanguage.Liechtenstein, BVD.B(8258) },
			{ ImageGear.OCR.ImGearOCRLanguage.Lithuanian, BVD.B(8285) },
			{ ImageGear.OCR.ImGearOCRLanguage.Luxembourg, BVD.B(8306) },
			{ ImageGear.OCR.ImGearOCRLanguage.Luxembourgish, BVD.B(8327) },
			{ ImageGear.OCR.ImGearOCRLanguage.Macedonian, BVD.B(8354) },
			{ ImageGear.OCR.ImGearOCRLanguage.Malay, BVD.B(8375) },
			{ ImageGear.OCR.ImGearOCRLanguage.Mexico, BVD.B(8386) },
			{ ImageGear.OCR.ImGearOCRLanguage.Netherlands, BVD.B(8399) },
			{ ImageGear.OCR.ImGearOCRLanguage.NewZealand, BVD.B(8422) },
			{ ImageGear.OCR.ImGearOCRLanguage.Norwegian, BVD.B(8445) },
			{ ImageGear.OCR.ImGearOCRLanguage.Polish, BVD.B(8464) },
			{ ImageGear.OCR.ImGearOCRLanguage.Portuguese, BVD.B(8477) },
			{ ImageGear.OCR.ImGearOCRLanguage.Quechua, BVD.B(8498) },
			{ ImageGear.OCR.ImGearOCRLanguage.RhaetoRomanic, BVD.B(8513) },
			{ ImageGear.OCR.ImGearOCRLanguage.Romanian, BVD.B(8542) },
			{ ImageGear.OCR.ImGearOCRLanguage.Russian, BVD.B(8559) },
			{ ImageGear.OCR.ImGearOCRLanguage.Rwanda, BVD.B(8574) },
			{ ImageGear.OCR.ImGearOCRLanguage.Scandinavia, BVD.B(8587) },
			{ ImageGear.OCR.ImGearOCRLanguage.SerbianCyrillic, BVD.B(8610) },
			{ ImageGear.OCR.ImGearOCRLanguage.SerbianLatin, BVD.B(8643) },
			{ ImageGear.OCR.ImGearOCRLanguage.Shona, BVD.B(8670) },
			{ ImageGear.OCR.ImGearOCRLanguage.Slovak, BVD.B(8681) },
			{ ImageGear.OCR.ImGearOCRLanguage.Slovenian, BVD.B(8694) },
			{ ImageGear.OCR.ImGearOCRLanguage.Somali, BVD.B(8713) },
			{ ImageGear.OCR.ImGearOCRLanguage.Sorbian, BVD.B(8726) },
			{ ImageGear.OCR.ImGearOCRLanguage.SouthAfrica, BVD.B(8741) },
			{ ImageGear.OCR.ImGearOCRLanguage.SouthAmerica, BVD.B(8766) },
			{ ImageGear.OCR.ImGearOCRLanguage.Spanish, BVD.B(8793) },
			{ ImageGear.OCR.ImGearOCRLanguage.Swahili, BVD.B(8808) },
			{ ImageGear.OCR.ImGearOCRLanguage.Swedish, BVD.B(8823) },
			{ ImageGear.OCR.ImGearOCRLanguage.Switzerland, BVD.B(8838) },
			{ ImageGear.OCR.ImGearOCRLanguage.TajikCyrillic, BVD.B(8861) },
			{ ImageGear.OCR.ImGearOCRLanguage.TurkmenCyrillic, BVD.B(8890) },
			{ ImageGear.OCR.ImGearOCRLanguage.TurkmenLatin, BVD.B(8923) },
			{ ImageGear.OCR.ImGearOCRLanguage.Ukrainian, BVD.B(8950) },
			{ ImageGear.OCR.ImGearOCRLanguage.USA, BVD.B(8965) },
			{ ImageGear.OCR.ImGearOCRLanguage.UzbekCyrillic, BVD.B(8972) },
			{ ImageGear.OCR.ImGearOCRLanguage.UzbekLatin, BVD.B(9001) },
			{ ImageGear.OCR.ImGearOCRLanguage.Venezuela, BVD.B(9024) },
			{ ImageGear.OCR.ImGearOCRLanguage.Wolof, BVD.B(9043) },
			{ ImageGear.OCR.ImGearOCRLanguage.Xhosa, BVD.B(9054) },
			{ ImageGear.OCR.ImGearOCRLanguage.Zulu, BVD.B(9065) },
			{ ImageGear.OCR.ImGearOCRLanguage.ChineseSimplified, BVD.B(9074) },
			{ ImageGear.OCR.ImGearOCRLanguage.ChineseTraditional, BVD.B(9111) },
			{ ImageGear.OCR.ImGearOCRLanguage.ChineseHongKong, BVD.B(9150) },
			{ ImageGear.OCR.ImGearOCRLanguage.Japanese, BVD.B(9195) },
			{ ImageGear.OCR.ImGearOCRLanguage.Korean, BVD.B(9212) },
			{ ImageGear.OCR.ImGearOCRLanguage.Thai, BVD.B(9225) }
		};
		/// <summary>
		/// Uses the dictionary indexer, so a language missing from the table throws
		/// KeyNotFoundException.
		/// </summary>
		internal static string B(ImageGear.OCR.ImGearOCRLanguage language) {
			return _LanguageNames [language];
		}
		/// <summary>
		/// Maps each language in order and keeps duplicates. For example, two languages give the
		/// first name, the separator, then the second name. An empty array gives an empty string,
		/// and a null array throws at Length.
		/// </summary>
		internal static string C(ImageGear.OCR.ImGearOCRLanguage [] languages) {
			string [] names = new string[languages.Length];
			for (int i = 0; i < languages.Length; i++)
				names [i] = B (languages [i]);
			// The separator is a fixed string placed between names, not after the last one.
			return string.Join (BVD.B(7297), names);
		}
	}
}
