/*
 * Classifies UTF-16 code units (single chars) by Unicode block, and builds character tests and
 * block ranges on top of that classification. GetBlock maps a char to a UnicodeBlock through an
 * ascending chain of upper bounds that repeat the enum values. Most char predicates call GetBlock
 * and then test block membership; IsUnihan and IsNonCharacter test raw code ranges instead. The
 * block predicates combine into IsCJK, and that, with IsThai, IsHebrew and IsArabic, decides
 * CompatibleBlock. The range helpers read a block's end from its own enum value and its start from
 * the preceding value in Enum.GetValues. The class has no fields; every member is static and works
 * only on its arguments.
 */
using System;
using System.Collections.Generic;

namespace EvroLia.CharacterSetTools
{
	public static class UnicodeBlockTools
	{
		/// <summary>
		/// Determines the Unicode block based on the character Unicode code.
		/// </summary>
		/// <param name="code">The character in question</param>
		/// <returns>The Unicode block, or Unicode.Unknown if the code has not been used</returns>
		public static UnicodeBlock GetBlock(char code)
		{
			UnicodeBlock block = UnicodeBlock.Unknown;
			// Each branch compares code with the inclusive upper bound of the next block, so the
			// first bound at or above code decides the result. For example, 1046 passes 1023
			// (GreekAndCoptic) and stops at 1279, giving Cyrillic. The bounds must stay ascending
			// and equal to the enum values, or GetBlockCharList and GetMinCode will disagree with
			// this method.
			if (code < 0)
			{
				block = UnicodeBlock.Unknown;
			}
			else if (code <= 127)
			{
				// Codes 0 through 127 land here, for instance 65 for 'A'.
				block = UnicodeBlock.BasicLatin;
			}
			else if (code <= 255)
			{
				block = UnicodeBlock.Latin1Supplement;
			}
			else if (code <= 383)
			{
				block = UnicodeBlock.LatinExtendedA;
			}
			else if (code <= 591)
			{
				block = UnicodeBlock.LatinExtendedB;
			}
			else if (code <= 687)
			{
				block = UnicodeBlock.IPAExtensions;
			}
			else if (code <= 767)
			{
				block = UnicodeBlock.SpacingModifierLetters;
			}
			else if (code <= 879)
			{
				block = UnicodeBlock.CombiningDiacriticalMarks;
			}
			else if (code <= 1023)
			{
				block = UnicodeBlock.GreekAndCoptic;
			}
			else if (code <= 1279)
			{
				block = UnicodeBlock.Cyrillic;
			}
			else if (code <= 1327)
			{
				block = UnicodeBlock.CyrillicSupplement;
			}
			else if (code <= 1423)
			{
				block = UnicodeBlock.Armenian;
			}
			else if (code <= 1535)
			{
				block = UnicodeBlock.Hebrew;
			}
			else if (code <= 1791)
			{
				block = UnicodeBlock.Arabic;
			}
			else if (code <= 1871)
			{
				block = UnicodeBlock.Syriac;
			}
			else if (code <= 1919)
			{
				block = UnicodeBlock.ArabicSupplement;
			}
			else if (code <= 1983)
			{
				block = UnicodeBlock.Thaana;
			}
			else if (code <= 2047)
			{
				block = UnicodeBlock.NKo;
			}
			else if (code <= 2111)
			{
				block = UnicodeBlock.Samaritan;
			}
			else if (code <= 2143)
			{
				block = UnicodeBlock.Mandaic;
			}
			else if (code <= 2303)
			{
				block = UnicodeBlock.ArabicExtendedA;
			}
			else if (code <= 2431)
			{
				block = UnicodeBlock.Devanagari;
			}
			else if (code <= 2559)
			{
				block = UnicodeBlock.Bengali;
			}
			else if (code <= 2687)
			{
				block = UnicodeBlock.Gurmukhi;
			}
			else if (code <= 2815)
			{
				block = UnicodeBlock.Gujarati;
			}
			else if (code <= 2943)
			{
				block = UnicodeBlock.Oriya;
			}
			else if (code <= 3071)
			{
				block = UnicodeBlock.Tamil;
			}
			else if (code <= 3199)
			{
				block = UnicodeBlock.Telugu;
			}
			else if (code <= 3327)
			{
				block = UnicodeBlock.Kannada;
			}
			else if (code <= 3455)
			{
				block = UnicodeBlock.Malayalam;
			}
			else if (code <= 3583)
			{
				block = UnicodeBlock.Sinhala;
			}
			else if (code <= 3711)
			{
				block = UnicodeBlock.Thai;
			}
			else if (code <= 3839)
			{
				block = UnicodeBlock.Lao;
			}
			else if (code <= 4095)
			{
				block = UnicodeBlock.Tibetan;
			}
			else if (code <= 4255)
			{
				block = UnicodeBlock.Myanmar;
			}
			else if (code <= 4351)
			{
				block = UnicodeBlock.Georgian;
			}
			else if (code <= 4607)
			{
				block = UnicodeBlock.HangulJamo;
			}
			else if (code <= 4991)
			{
				block = UnicodeBlock.Ethiopic;
			}
			else if (code <= 5023)
			{
				block = UnicodeBlock.EthiopicSupplement;
			}
			else if (code <= 5119)
			{
				block = UnicodeBlock.Cherokee;
			}
			else if (code <= 5759)
			{
				block = UnicodeBlock.UnifiedCanadianAboriginalSyllabics;
			}
			else if (code <= 5791)
			{
				block = UnicodeBlock.Ogham;
			}
			else if (code <= 5887)
			{
				block = UnicodeBlock.Runic;
			}
			else if (code <= 5919)
			{
				block = UnicodeBlock.Tagalog;
			}
			else if (code <= 5951)
			{
				block = UnicodeBlock.Hanunoo;
			}
			else if (code <= 5983)
			{
				block = UnicodeBlock.Buhid;
			}
			else if (code <= 6015)
			{
				block = UnicodeBlock.Tagbanwa;
			}
			else if (code <= 6143)
			{
				block = UnicodeBlock.Khmer;
			}
			else if (code <= 6319)
			{
				block = UnicodeBlock.Mongolian;
			}
			else if (code <= 6399)
			{
				block = UnicodeBlock.UnifiedCanadianAboriginalSyllabicsExtended;
			}
			else if (code <= 6479)
			{
				block = UnicodeBlock.Limbu;
			}
			else if (code <= 6527)
			{
				block = UnicodeBlock.TaiLe;
			}
			else if (code <= 6623)
			{
				block = UnicodeBlock.NewTaiLue;
			}
			else if (code <= 6655)
			{
				block = UnicodeBlock.KhmerSymbols;
			}
			else if (code <= 6687)
			{
				block = UnicodeBlock.Buginese;
			}
			else if (code <= 6831)
			{
				block = UnicodeBlock.ThaiTham;
			}
			else if (code <= 7039)
			{
				block = UnicodeBlock.Balinese;
			}
			else if (code <= 7103)
			{
				block = UnicodeBlock.Sundanese;
			}
			else if (code <= 7167)
			{
				block = UnicodeBlock.Batak;
			}
			else if (code <= 7247)
			{
				block = UnicodeBlock.Lepcha;
			}
			else if (code <= 7295)
			{
				block = UnicodeBlock.OlChiki;
			}
			else if (code <= 7375)
			{
				block = UnicodeBlock.SundaneseSupplement;
			}
			else if (code <= 7423)
			{
				block = UnicodeBlock.VedicExtensions;
			}
			else if (code <= 7551)
			{
				block = UnicodeBlock.PhoneticExtensions;
			}
			else if (code <= 7615)
			{
				block = UnicodeBlock.PhoneticExtensionsSupplement;
			}
			else if (code <= 7679)
			{
				block = UnicodeBlock.CombiningDiacriticalMarksSupplement;
			}
			else if (code <= 7935)
			{
				block = UnicodeBlock.LatinExtendedAdditional;
			}
			else if (code <= 8191)
			{
				block = UnicodeBlock.GreekExtended;
			}
			else if (code <= 8303)
			{
				block = UnicodeBlock.GeneralPunctuation;
			}
			else if (code <= 8351)
			{
				block = UnicodeBlock.SuperscriptsandSubscripts;
			}
			else if (code <= 8399)
			{
				block = UnicodeBlock.CurrencySymbols;
			}
			else if (code <= 8447)
			{
				block = UnicodeBlock.CombiningDiacriticalMarksforSymbols;
			}
			else if (code <= 8527)
			{
				block = UnicodeBlock.LetterlikeSymbols;
			}
			else if (code <= 8591)
			{
				block = UnicodeBlock.NumberForms;
			}
			else if (code <= 8703)
			{
				block = UnicodeBlock.Arrows;
			}
			else if (code <= 8959)
			{
				block = UnicodeBlock.MathematicalOperators;
			}
			else if (code <= 9215)
			{
				block = UnicodeBlock.MiscellaneousTechnical;
			}
			else if (code <= 9279)
			{
				block = UnicodeBlock.ControlPictures;
			}
			else if (code <= 9311)
			{
				block = UnicodeBlock.OpticalCharacterRecognition;
			}
			else if (code <= 9471)
			{
				block = UnicodeBlock.EnclosedAlphanumerics;
			}
			else if (code <= 9599)
			{
				block = UnicodeBlock.BoxDrawing;
			}
			else if (code <= 9631)
			{
				block = UnicodeBlock.BlockElements;
			}
			else if (code <= 9727)
			{
				block = UnicodeBlock.GeometricShapes;
			}
			else if (code <= 9983)
			{
				block = UnicodeBlock.MiscellaneousSymbols;
			}
			else if (code <= 10175)
			{
				block = UnicodeBlock.Dingbats;
			}
			else if (code <= 10223)
			{
				block = UnicodeBlock.MiscellaneousMathematicalSymbolsA;
			}
			else if (code <= 10239)
			{
				block = UnicodeBlock.SupplementalArrowsA;
			}
			else if (code <= 10495)
			{
				block = UnicodeBlock.BraillePatterns;
			}
			else if (code <= 10623)
			{
				block = UnicodeBlock.SupplementalArrowsB;
			}
			else if (code <= 10751)
			{
				block = UnicodeBlock.MiscellaneousMathematicalSymbolsB;
			}
			else if (code <= 11007)
			{
				block = UnicodeBlock.SupplementalMathematicalOperators;
			}
			else if (code <= 11263)
			{
				block = UnicodeBlock.MiscellaneousSymbolsandArrows;
			}
			else if (code <= 11359)
			{
				block = UnicodeBlock.Glagolitic;
			}
			else if (code <= 11391)
			{
				block = UnicodeBlock.LatinExtendedC;
			}
			else if (code <= 11519)
			{
				block = UnicodeBlock.Coptic;
			}
			else if (code <= 11567)
			{
				block = UnicodeBlock.GeorgianSupplement;
			}
			else if (code <= 11647)
			{
				block = UnicodeBlock.Tifinagh;
			}
			else if (code <= 11743)
			{
				block = UnicodeBlock.EthiopicExtended;
			}
			else if (code <= 11775)
			{
				block = UnicodeBlock.CyrillicExtendedA;
			}
			else if (code <= 11903)
			{
				block = UnicodeBlock.SupplementalPunctuation;
			}
			else if (code <= 12031)
			{
				block = UnicodeBlock.CJKRadicalsSupplement;
			}
			else if (code <= 12255)
			{
				block = UnicodeBlock.KangxiRadicals;
			}
			else if (code <= 12287)
			{
				block = UnicodeBlock.IdeographicDescriptionCharacters;
			}
			else if (code <= 12351)
			{
				block = UnicodeBlock.CJKSymbolsandPunctuation;
			}
			else if (code <= 12447)
			{
				block = UnicodeBlock.Hiragana;
			}
			else if (code <= 12543)
			{
				block = UnicodeBlock.Katakana;
			}
			else if (code <= 12591)
			{
				block = UnicodeBlock.Bopomofo;
			}
			else if (code <= 12687)
			{
				block = UnicodeBlock.HangulCompatibilityJamo;
			}
			else if (code <= 12703)
			{
				block = UnicodeBlock.Kanbun;
			}
			else if (code <= 12735)
			{
				block = UnicodeBlock.BopomofoExtended;
			}
			else if (code <= 12783)
			{
				block = UnicodeBlock.CJKStrokes;
			}
			else if (code <= 12799)
			{
				block = UnicodeBlock.KatakanaPhoneticExtensions;
			}
			else if (code <= 13055)
			{
				block = UnicodeBlock.EnclosedCJKLettersandMonths;
			}
			else if (code <= 13311)
			{
				block = UnicodeBlock.CJKCompatibility;
			}
			else if (code <= 19903)
			{
				// A char from 13312 through 19903 lands here, one jump wider than most blocks in
				// the chain.
				block = UnicodeBlock.CJKUnifiedIdeographsExtensionA;
			}
			else if (code <= 19967)
			{
				block = UnicodeBlock.YijingHexagramSymbols;
			}
			else if (code <= 40959)
			{
				block = UnicodeBlock.CJKUnifiedIdeographs;
			}
			else if (code <= 42127)
			{
				block = UnicodeBlock.YiSyllables;
			}
			else if (code <= 42191)
			{
				block = UnicodeBlock.YiRadicals;
			}
			else if (code <= 42239)
			{
				block = UnicodeBlock.Lisu;
			}
			else if (code <= 42559)
			{
				block = UnicodeBlock.Vai;
			}
			else if (code <= 42655)
			{
				block = UnicodeBlock.CyrillicExtendedB;
			}
			else if (code <= 42751)
			{
				block = UnicodeBlock.Bamum;
			}
			else if (code <= 42783)
			{
				block = UnicodeBlock.ModifierToneLetters;
			}
			else if (code <= 43007)
			{
				block = UnicodeBlock.LatinExtendedD;
			}
			else if (code <= 43055)
			{
				block = UnicodeBlock.SylotiNagri;
			}
			else if (code <= 43071)
			{
				block = UnicodeBlock.CommonIndicNumberForms;
			}
			else if (code <= 43135)
			{
				block = UnicodeBlock.Phagspa;
			}
			else if (code <= 43231)
			{
				block = UnicodeBlock.Saurashtra;
			}
			else if (code <= 43263)
			{
				block = UnicodeBlock.DevanagariExtended;
			}
			else if (code <= 43311)
			{
				block = UnicodeBlock.KayahLi;
			}
			else if (code <= 43359)
			{
				block = UnicodeBlock.Rejang;
			}
			else if (code <= 43391)
			{
				block = UnicodeBlock.HangulJamoExtendedA;
			}
			else if (code <= 43487)
			{
				block = UnicodeBlock.Javanese;
			}
			else if (code <= 43615)
			{
				block = UnicodeBlock.Cham;
			}
			else if (code <= 43647)
			{
				block = UnicodeBlock.MyanmarExtendedA;
			}
			else if (code <= 43743)
			{
				block = UnicodeBlock.TaiViet;
			}
			else if (code <= 43775)
			{
				block = UnicodeBlock.MeeteiMayekExtensions;
			}
			else if (code <= 43823)
			{
				block = UnicodeBlock.EthiopicExtendedA;
			}
			else if (code <= 44031)
			{
				block = UnicodeBlock.MeeteiMayek;
			}
			else if (code <= 55215)
			{
				block = UnicodeBlock.HangulSyllables;
			}
			else if (code <= 55295)
			{
				block = UnicodeBlock.HangulJamoExtendedB;
			}
			else if (code <= 56191)
			{
				// Chars 55296 through 56191 land here. A char is tested on its own, so a surrogate
				// pair is never combined into one supplementary code point.
				block = UnicodeBlock.HighSurrogates;
			}
			else if (code <= 56319)
			{
				block = UnicodeBlock.HighPrivateUseSurrogates;
			}
			else if (code <= 57343)
			{
				block = UnicodeBlock.LowSurrogates;
			}
			else if (code <= 63743)
			{
				// Codes 57344 through 63743 land here, the range IsPrivateUse reports.
				block = UnicodeBlock.PrivateUseArea;
			}
			else if (code <= 64255)
			{
				block = UnicodeBlock.CJKCompatibilityIdeographs;
			}
			else if (code <= 64335)
			{
				block = UnicodeBlock.AlphabeticPresentationForms;
			}
			else if (code <= 65023)
			{
				block = UnicodeBlock.ArabicPresentationFormsA;
			}
			else if (code <= 65039)
			{
				block = UnicodeBlock.VariationSelectors;
			}
			else if (code <= 65055)
			{
				block = UnicodeBlock.VerticalForms;
			}
			else if (code <= 65071)
			{
				block = UnicodeBlock.CombiningHalfMarks;
			}
			else if (code <= 65103)
			{
				block = UnicodeBlock.CJKCompatibilityForms;
			}
			else if (code <= 65135)
			{
				block = UnicodeBlock.SmallFormVariants;
			}
			else if (code <= 65279)
			{
				block = UnicodeBlock.ArabicPresentationFormsB;
			}
			else if (code <= 65519)
			{
				block = UnicodeBlock.HalfwidthandFullwidthForms;
			}
			else if (code <= 65535)
			{
				// Codes 65520 through 65535 land here, including 0xFFFE and 0xFFFF.
				block = UnicodeBlock.Specials;
			}
			else if (code > 65535)
			{
				block = UnicodeBlock.NotSupportedYet;
			}
			return block;
		}

		/// <summary>
		/// Returns true if the character is one which can be used for private use
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static bool IsPrivateUse(char code)
		{
			// This is true for 57344 through 63743 (0xE000 through 0xF8FF), the span between the
			// end of LowSurrogates and the PrivateUseArea bound.
			return GetBlock(code) == UnicodeBlock.PrivateUseArea;
		}

		/// <summary>
		/// Returns true if the character lies in the Specials block
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static bool IsSpecial(char code)
		{
			// This is true for 65520 through 65535, which includes the two values IsNonCharacter
			// also flags at the top of the range.
			return GetBlock(code) == UnicodeBlock.Specials;
		}

		/// <summary>
		/// Besides the three ideograph blocks, this counts Kanbun as Han. The block overload is
		/// private, while the char overload below is public.
		/// </summary>
		private static bool IsHanIdeograph(UnicodeBlock block)
		{
			switch (block)
			{
				case UnicodeBlock.Kanbun:
				case UnicodeBlock.CJKUnifiedIdeographsExtensionA:
				case UnicodeBlock.CJKUnifiedIdeographs:
				case UnicodeBlock.CJKCompatibilityIdeographs:
					return true;
				default:
					return false;
			}
		}
		public static bool IsHanIdeograph(char code)
		{
			return IsHanIdeograph(GetBlock(code));
		}

		/// <summary>
		/// This counts IdeographicDescriptionCharacters along with the radical and stroke blocks;
		/// IsCJK reuses this block test.
		/// </summary>
		public static bool IsRadicalOrStroke(UnicodeBlock block)
		{
			switch (block)
			{
				case UnicodeBlock.CJKRadicalsSupplement:
				case UnicodeBlock.KangxiRadicals:
				case UnicodeBlock.IdeographicDescriptionCharacters:
				case UnicodeBlock.CJKStrokes:
					return true;
				default:
					return false;
			}
		}
		public static bool IsRadicalOrStroke(char code)
		{
			return IsRadicalOrStroke(GetBlock(code));
		}

		public static bool IsChineseSpecific(UnicodeBlock block)
		{
			// Only the two Bopomofo blocks count as specific to Chinese.
			if (block == UnicodeBlock.Bopomofo || block == UnicodeBlock.BopomofoExtended)
			{
				return true;
			}
			return false;
		}
		public static bool IsChineseSpecific(char code)
		{
			return IsChineseSpecific(GetBlock(code));
		}

		public static bool IsJapaneseSpecific(UnicodeBlock block)
		{
			// Only Hiragana, Katakana and KatakanaPhoneticExtensions count as specific to
			// Japanese.
			switch (block)
			{
				case UnicodeBlock.Hiragana:
				case UnicodeBlock.Katakana:
				case UnicodeBlock.KatakanaPhoneticExtensions:
					return true;
				default:
					return false;
			}
		}
		public static bool IsJapaneseSpecific(char code)
		{
			return IsJapaneseSpecific(GetBlock(code));
		}

		public static bool IsKoreanSpecific(UnicodeBlock block)
		{
			// HangulJamoExtendedA and HangulJamoExtendedB are not among these cases, so chars in
			// those blocks return false.
			switch (block)
			{
				case UnicodeBlock.HangulJamo:
				case UnicodeBlock.HangulCompatibilityJamo:
				case UnicodeBlock.HangulSyllables:
					return true;
				default:
					return false;
			}
		}
		public static bool IsKoreanSpecific(char code)
		{
			return IsKoreanSpecific(GetBlock(code));
		}

		public static bool IsYi(UnicodeBlock block)
		{
			// Only YiSyllables and YiRadicals count, so Lisu and Vai, the blocks that follow them
			// in the enum, return false.
			if (block == UnicodeBlock.YiSyllables || block == UnicodeBlock.YiRadicals)
			{
				return true;
			}
			return false;
		}
		public static bool IsYi(char code)
		{
			return IsYi(GetBlock(code));
		}

		public static bool IsCJK(UnicodeBlock block)
		{
			// The result is the union of the group tests above plus two shared blocks. Blocks such
			// as CJKCompatibility, EnclosedCJKLettersandMonths, CJKCompatibilityForms and
			// YijingHexagramSymbols are in none of these groups and return false.
			if (IsHanIdeograph(block) || IsRadicalOrStroke(block) || IsChineseSpecific(block) || IsJapaneseSpecific(block) || IsKoreanSpecific(block) || IsYi(block) || block == UnicodeBlock.HalfwidthandFullwidthForms || block == UnicodeBlock.CJKSymbolsandPunctuation)
			{
				return true;
			}
			return false;
		}

		public static bool IsCJK(char code)
		{
			return IsCJK(GetBlock(code));
		}

		public static bool IsThai(UnicodeBlock block)
		{
			// Only the exact Thai block matches, so a Lao char is not Thai. CompatibleBlock relies
			// on this exact match.
			if (block == UnicodeBlock.Thai)
			{
				return true;
			}
			return false;
		}

		public static bool IsThai(char code)
		{
			return IsThai(GetBlock(code));
		}

		public static bool IsHebrew(UnicodeBlock block)
		{
			// Only the Hebrew block itself matches; Hebrew letters in AlphabeticPresentationForms
			// do not.
			if (block == UnicodeBlock.Hebrew)
			{
				return true;
			}
			return false;
		}

		public static bool IsArabic(UnicodeBlock block)
		{
			// Only the main Arabic block matches. ArabicSupplement, ArabicExtendedA and both
			// presentation-form blocks return false.
			if (block == UnicodeBlock.Arabic)
			{
				return true;
			}
			return false;
		}

		// unihan - character set (CJK block)
		// ranges from different plane
		public static bool IsUnihan(char code)
		{
			bool isunihan = false;

			// These bounds are tighter than the block bounds GetBlock uses. For example, 0x9FCD
			// (40909) lies in the CJKUnifiedIdeographs block, so IsHanIdeograph is true for it
			// while this method returns false. Kanbun chars are also outside every range here.
			if (code >= 0x3400 && code <= 0x4db5) // 13312-19893
			{
				isunihan = true;
			}
			else if (code >= 0x4e00 && code <= 0x9fcc) // 19968-40908
			{
				isunihan = true;
			}

			else if (code >= 0xf900 && code <= 0xfa6d)
			{
				isunihan = true;
			}
			else if (code >= 0xfa70 && code <= 0xfad9)
			{
				isunihan = true;
			}

			return isunihan;
		}

		public static bool IsOCR(char code)
		{
			// This is true for 9280 through 9311.
			return GetBlock(code) == UnicodeBlock.OpticalCharacterRecognition;
		}

		/// <summary>
		/// Returns true if the character is surrogate
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static bool IsSurrogate(char code)
		{
			bool isSurrogate = false;
			UnicodeBlock block = GetBlock(code);
			// The three blocks together span 55296 through 57343. Each half of a valid pair is
			// reported on its own, since only one char is examined.
			if (block == UnicodeBlock.LowSurrogates || block == UnicodeBlock.HighSurrogates || block == UnicodeBlock.HighPrivateUseSurrogates)
			{
				isSurrogate = true;
			}
			return isSurrogate;
		}

		/// <summary>
		/// Returns true if the character is nonCharacter
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public static bool IsNonCharacter(char code)
		{
			bool isnonCharacter = false;

			// 0xFDD0 through 0xFDEF lies inside ArabicPresentationFormsA as far as GetBlock is
			// concerned, so a block test cannot isolate it; that is why raw bounds are used here.
			if (code >= 0xfdd0 && code <= 0xfdef)
			{
				isnonCharacter = true;
			}
			else if (code == 0xfffe)
			{
				isnonCharacter = true;
			}
			else if (code == 0xFFFF)
			{
				isnonCharacter = true;
			}
			return isnonCharacter;
		}

		/// <summary>
		/// Returns true if the character is one which should be replaced by another
		/// </summary>
		/// <param name="code">A character which may need replacing</param>
		/// <returns>True if the character may need replacing</returns>
		public static bool IsCodeWhichShouldBetterBeReplaced(char code)
		{
			bool isbetterBeSolved = false;

			// Private-use is the only case that marks a char for replacement; surrogates and
			// noncharacters go to the rejection test instead.
			if (IsPrivateUse(code))
			{
				isbetterBeSolved = true;
			}
			return isbetterBeSolved;
		}

		/// <summary>
		/// Returns true if a code is one which should be rejected
		/// </summary>
		/// <param name="code">A character which may need rejecting</param>
		/// <returns>True if the character should be rejected</returns>
		public static bool IsCodeWhichShouldBetterBeRejected(char code)
		{
			bool isBetterBeRejected = false;
			// A char is rejected if it is a surrogate half, a noncharacter or in Specials. The
			// tests only OR together, so their order does not change the result. A supplementary
			// character taken from a string one char at a time is rejected through both of its
			// halves.
			if (IsSurrogate(code))
			{
				isBetterBeRejected = true;
			}
			else if (IsNonCharacter(code))
			{
				isBetterBeRejected = true;
			}
			else if (IsSpecial(code))
			{
				isBetterBeRejected = true;
			}
			return isBetterBeRejected;
		}

		/// <summary>
		/// Returns a list of all the characters in a block
		/// </summary>
		/// <param name="block">The block in question</param>
		/// <returns>A List containing all the characters in the block</returns>
		public static List<char> GetBlockCharList(UnicodeBlock block)
		{
			List<char> vchr = new List<char>();
			// For Unknown the method returns an empty list without scanning.
			if (block != UnicodeBlock.Unknown)
			{
				List<char> list = new List<char>();
				// The walk starts at the block's last code and steps down until GetBlock reports
				// another block. For BasicLatin, i reaches -1, and (char)-1 is 0xFFFF, which is
				// Specials, so the loop stops after 128 chars. For Bopomofo it runs from 12591
				// down to 12544, giving 48 chars. For NotSupportedYet the first char is already
				// 0xFFFF, so the list stays empty.
				for (int i = (int)block; GetBlock((char)i) == block; i--)
				{
					list.Add((char)i);
				}

				// Copying backwards turns the descending walk into ascending code order.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					vchr.Add(list[i]);
				}
			}

			return vchr;
		}

		/// <summary>
		/// Returns the maximum code point that could be in a block
		/// </summary>
		/// <param name="block">The block in question</param>
		/// <returns>The maximum code point in the block</returns>
		public static char GetMaxCode(UnicodeBlock block)
		{
			// The enum value is the block's inclusive last code, for example 1279 for Cyrillic.
			// The cast keeps only the low 16 bits.
			return (char)block;
		}

		/// <summary>
		/// Returns the minimum code point that could be in a block
		/// </summary>
		/// <param name="block">The block in question</param>
		/// <returns>The minimum code point in the block</returns>
		public static char GetMinCode(UnicodeBlock block)
		{
			// Enum.GetValues sorts by unsigned magnitude, so the array starts at BasicLatin and
			// ends with Unknown. The search below finds the block's position, and the value at the
			// previous index is the end of the block before it.
			Array values = Enum.GetValues(typeof(UnicodeBlock));
			int length = values.Length;
			int i = 0;
			// This is a linear scan over every member on each call.
			for (; i < length; i++)
			{
				if ((UnicodeBlock)values.GetValue(i) == block) break;
			}

			char minVal = '\0';
			// Index 0 means the block sorts first, which is BasicLatin, so its range begins at
			// code 0.
			if (i != 0)
			{
				minVal = (char)((int)(UnicodeBlock)values.GetValue(i - 1) + 1); // The minimum value is one more than the previous max value
			}
			return minVal;
		}

		/// <summary>
		/// Returns the character set of all the possible characters in a particular block
		/// </summary>
		/// <param name="block">The block in question</param>
		/// <returns>A CharacterSet containing the full range between the minimum and max values</returns>
		public static CharacterSet GetBlockCharSet(UnicodeBlock block)
		{
			// Both ends come from the enum: the start from the preceding member and the end from
			// the block's own value. For example, Cyrillic gives 1024 and 1279.
			char start = GetMinCode(block);
			char end = GetMaxCode(block);
			return new CharacterSet(start, end);
		}

		/// <summary>
		/// Determines whether two blocks (or individual characters within them) may be redefined
		/// </summary>
		/// <param name="block1">First block to compare</param>
		/// <param name="block2">Second block to compare</param>
		/// <returns>True if the two blocks are compatible; false if they are incompatible</returns>
		public static bool CompatibleBlock(UnicodeBlock block1, UnicodeBlock block2)
		{
			// The result starts as compatible; each rule below can only clear it.
			bool isCompatible = true;

			// The CJK status of the two blocks must match. Hiragana with CJKUnifiedIdeographs
			// stays compatible, while Hiragana with BasicLatin does not.
			if (IsCJK(block1) && !IsCJK(block2))
			{
				isCompatible = false;
			}
			else if (IsCJK(block2) && !IsCJK(block1))
			{
				isCompatible = false;
			}
			else if (IsThai(block1) != IsThai(block2))
			{
				// Thai matches only Thai, so Thai with Lao is incompatible.
				isCompatible = false;
			}
			else
			{
				// This point is reached only when both blocks agree on CJK and on Thai. If either
				// block is Hebrew, the other must be the identical block. Otherwise, if either is
				// Arabic, the same rule applies, so Arabic with ArabicSupplement is incompatible.
				// Any remaining pair, such as Cyrillic with BasicLatin, stays compatible.
				if (IsHebrew(block1) || IsHebrew(block2))
				{
					if (block1 != block2)
					{
						isCompatible = false;
					}
				}
				else if (IsArabic(block1) || IsArabic(block2))
				{
					if (block1 != block2)
					{
						isCompatible = false;
					}
				}
			}
			return isCompatible;
		}

		/// <summary>
		/// Determines whether the blocks of two characters may be considered incompatible
		/// </summary>
		/// <param name="code1">First of the two characters to consider</param>
		/// <param name="code2">Second of the two characters to consider</param>
		/// <returns>True if they are compatible, false if they are incompatible</returns>
		public static bool CompatibleBlock(char code1, char code2)
		{
			// Each char is reduced to its block first. For example, 97 and 1078 give BasicLatin
			// and Cyrillic, which the block rules treat as compatible.
			UnicodeBlock block1 = GetBlock(code1);
			UnicodeBlock block2 = GetBlock(code2);
			return CompatibleBlock(block1, block2);
		}
	}
}
