/*
 * Classifies single characters by where they sit relative to the baseline, x-height and capital
 * height, and converts a measured character height into an estimated capital height and type size.
 * Init must run once before any query, because it fills the static reference lists the predicates
 * search; until then every list-based check returns false. The predicates combine three tests:
 * membership in those lists, char.IsUpper, and, for Thai, the block reported by UnicodeBlockTools
 * plus the Unicode category. GetCapitalHeightFromCharHeight chains the predicates in a fixed order
 * to pick a scaling ratio, and GetTypeSizeFromCapitalHeight turns the result into a type size.
 */
using System.Collections.Generic;
using System.Globalization;

namespace EvroLia.CharacterSetTools
{
  public static class FontMetricsHelper
  {
    /// <summary>
    /// These are fixed ratios between glyph measurements; in this class only
    /// PointSizeToCapitalHeight, UpperBaseToMiddleBase and the dot, comma and bracket ratios feed a
    /// calculation.
    /// </summary>
    public const double PointSizeToAverageBlackBox = 1.3;
    public const double CapitalHeightToAverageBlackBox = 0.78;
    public const double ThaiCapitalHeightToAverageBlackBox = 0.6;
    /// <summary>
    /// Multiplier from a baseline-to-x-height glyph's height to a capital height; for example, 20
    /// becomes 30.
    /// </summary>
    public const double UpperBaseToMiddleBase = 1.5;
    public const double UpperBaseToDecenderBase = 5.0;
    /// <summary>
    /// Multiplier from a capital height to a type size; for example, 30 becomes 41 after rounding.
    /// </summary>
    public const double PointSizeToCapitalHeight = 1.35;
    /// <summary>
    /// Dot, comma and bracket heights are expressed as fractions of the capital height, so
    /// GetCapitalHeightFromCharHeight divides by these values rather than multiplying.
    /// </summary>
    public const double DotSizeToCapitalHeight = 0.2;
    public const double CommaSizeToCapitalHeight = 0.3;
    public const double BracketSizeToCapitalHeight = 1.2;

    /// <summary>
    /// Lists characters that are not upper case but still sit on the baseline, so IsBaseLiner
    /// accepts them. These lists are filled only by Init and searched with a linear Contains.
    /// </summary>
    static List<char> _nonUpperCaseBaseLineReference = new List<char>();
    /// <summary>
    /// Lists upper-case characters that reach below the baseline. Both IsBaseLiner and
    /// IsCapitalHeightSymbol subtract these from the char.IsUpper test.
    /// </summary>
    static List<char> _nonBaseLinerUpperCaseReference = new List<char>();
    /// <summary>
    /// Thai characters that IsBaseLiner accepts. The test only applies when UnicodeBlockTools
    /// reports the Thai block.
    /// </summary>
    static List<char> _ThaiBaseLinerReference = new List<char>();
    /// <summary>
    /// Thai characters that IsCapitalHeightSymbol treats as reaching capital height. This is a
    /// subset of the Thai base-liner list.
    /// </summary>
    static List<char> _ThaiCapitalHeightReference = new List<char>();
    /// <summary>
    /// Lists Thai marks drawn below the base glyph. IsLowerSymbol accepts them and IsUpperSymbol
    /// excludes them.
    /// </summary>
    static List<char> _ThaiLowerVowelReference = new List<char>();
    /// <summary>
    /// Upper vowels, tones and signs each get their own list, so the IsUpperVowel, IsUpperTone and
    /// IsUpperSign tests can tell the kinds of upper mark apart.
    /// </summary>
    static List<char> _ThaiUpperVowelReference = new List<char>();
    static List<char> _ThaiUpperToneReference = new List<char>();
    static List<char> _ThaiUpperSignReference = new List<char>();
    /// <summary>
    /// Glyphs whose ink runs from the baseline to the x-height. This list decides the first branch
    /// of GetCapitalHeightFromCharHeight.
    /// </summary>
    static List<char> _baseToXHeightReference = new List<char>();
    /// <summary>
    /// Glyphs that reach from below the baseline up to the x-height. Punctuation such as ';' and
    /// ',' is included.
    /// </summary>
    static List<char> _descenderToXHeightReference = new List<char>();
    /// <summary>
    /// Glyphs that reach from below the baseline up to capital height. The list includes brackets,
    /// slashes and some lower-case letters with tall ascenders.
    /// </summary>
    static List<char> _descenderToCapitalHeightReference = new List<char>();
    /// <summary>
    /// Only IsDotHeightSymbol reads this list.
    /// </summary>
    static List<char> _dotHeightReference = new List<char>();
    /// <summary>
    /// Small marks whose height is measured against the comma ratio. Each of them also selects the
    /// comma branch of GetCapitalHeightFromCharHeight.
    /// </summary>
    static List<char> _commaHeightReference = new List<char>();
    /// <summary>
    /// Tall delimiters measured against the bracket ratio, including both ASCII and full-width
    /// forms.
    /// </summary>
    static List<char> _bracketHeightReference = new List<char>();

    /// <summary>
    /// Appends every reference character to the static lists. It has no guard, so a second call
    /// appends everything again; Contains gives the same answers, but the lists grow longer.
    /// Queries made before the first call find empty lists.
    /// </summary>
    public static void Init()
    {
      // These are lower-case letters without descenders, so IsBaseLiner treats them as sitting on
      // the baseline even though char.IsUpper is false for them.
      _nonUpperCaseBaseLineReference.Add('a');
      _nonUpperCaseBaseLineReference.Add('b');
      _nonUpperCaseBaseLineReference.Add('c');
      _nonUpperCaseBaseLineReference.Add('d');
      _nonUpperCaseBaseLineReference.Add('e');
      _nonUpperCaseBaseLineReference.Add('h');
      _nonUpperCaseBaseLineReference.Add('i');
      _nonUpperCaseBaseLineReference.Add('k');
      _nonUpperCaseBaseLineReference.Add('l');
      _nonUpperCaseBaseLineReference.Add('m');
      _nonUpperCaseBaseLineReference.Add('n');
      _nonUpperCaseBaseLineReference.Add('o');
      _nonUpperCaseBaseLineReference.Add('r');
      _nonUpperCaseBaseLineReference.Add('s');
      _nonUpperCaseBaseLineReference.Add('t');
      _nonUpperCaseBaseLineReference.Add('u');
      _nonUpperCaseBaseLineReference.Add('v');
      _nonUpperCaseBaseLineReference.Add('w');
      _nonUpperCaseBaseLineReference.Add('x');
      _nonUpperCaseBaseLineReference.Add('z');
      //Latin
      _nonUpperCaseBaseLineReference.Add('ä');
      _nonUpperCaseBaseLineReference.Add('ö');
      _nonUpperCaseBaseLineReference.Add('ü');
      //Cyrillic
      _nonUpperCaseBaseLineReference.Add('а');
      _nonUpperCaseBaseLineReference.Add('б');
      _nonUpperCaseBaseLineReference.Add('в');
      _nonUpperCaseBaseLineReference.Add('г');
      _nonUpperCaseBaseLineReference.Add('е');
      _nonUpperCaseBaseLineReference.Add('ж');
      _nonUpperCaseBaseLineReference.Add('з');
      _nonUpperCaseBaseLineReference.Add('и');
      _nonUpperCaseBaseLineReference.Add('й');
      _nonUpperCaseBaseLineReference.Add('к');
      _nonUpperCaseBaseLineReference.Add('л');
      _nonUpperCaseBaseLineReference.Add('м');
      _nonUpperCaseBaseLineReference.Add('н');
      _nonUpperCaseBaseLineReference.Add('о');
      _nonUpperCaseBaseLineReference.Add('п');
      _nonUpperCaseBaseLineReference.Add('с');
      _nonUpperCaseBaseLineReference.Add('т');
      _nonUpperCaseBaseLineReference.Add('х');
      _nonUpperCaseBaseLineReference.Add('ч');
      _nonUpperCaseBaseLineReference.Add('ш');
      _nonUpperCaseBaseLineReference.Add('ъ');
      _nonUpperCaseBaseLineReference.Add('ы');
      _nonUpperCaseBaseLineReference.Add('ь');
      _nonUpperCaseBaseLineReference.Add('э');
      _nonUpperCaseBaseLineReference.Add('ю');
      _nonUpperCaseBaseLineReference.Add('я');
      _nonUpperCaseBaseLineReference.Add('ѐ');
      _nonUpperCaseBaseLineReference.Add('ё');
      _nonUpperCaseBaseLineReference.Add('ѓ');
      _nonUpperCaseBaseLineReference.Add('є');
      _nonUpperCaseBaseLineReference.Add('ѕ');
      _nonUpperCaseBaseLineReference.Add('і');
      _nonUpperCaseBaseLineReference.Add('ї');
      //Greek
      _nonUpperCaseBaseLineReference.Add('ά');
      _nonUpperCaseBaseLineReference.Add('έ');
      _nonUpperCaseBaseLineReference.Add('ί');
      _nonUpperCaseBaseLineReference.Add('α');
      _nonUpperCaseBaseLineReference.Add('δ');
      _nonUpperCaseBaseLineReference.Add('ε');
      _nonUpperCaseBaseLineReference.Add('θ');
      _nonUpperCaseBaseLineReference.Add('ι');
      _nonUpperCaseBaseLineReference.Add('κ');
      _nonUpperCaseBaseLineReference.Add('λ');
      _nonUpperCaseBaseLineReference.Add('ν');
      _nonUpperCaseBaseLineReference.Add('ο');
      _nonUpperCaseBaseLineReference.Add('π');
      _nonUpperCaseBaseLineReference.Add('σ');
      _nonUpperCaseBaseLineReference.Add('τ');
      _nonUpperCaseBaseLineReference.Add('υ');
      _nonUpperCaseBaseLineReference.Add('ω');
      _nonUpperCaseBaseLineReference.Add('ϊ');
      _nonUpperCaseBaseLineReference.Add('ό');
      _nonUpperCaseBaseLineReference.Add('ύ');
      _nonUpperCaseBaseLineReference.Add('ώ');
      //Hebrew
      _nonUpperCaseBaseLineReference.Add('ל');

      // Upper-case letters with tails, cedillas, ogoneks or descending strokes. They are excluded
      // from both the baseline and capital-height results.
      _nonBaseLinerUpperCaseReference.Add('J');
      _nonBaseLinerUpperCaseReference.Add('Q');
      _nonBaseLinerUpperCaseReference.Add('Ç');
      _nonBaseLinerUpperCaseReference.Add('Ø');
      _nonBaseLinerUpperCaseReference.Add('Ą');
      _nonBaseLinerUpperCaseReference.Add('Ę');
      _nonBaseLinerUpperCaseReference.Add('Ģ');
      _nonBaseLinerUpperCaseReference.Add('Į');
      _nonBaseLinerUpperCaseReference.Add('Ķ');
      _nonBaseLinerUpperCaseReference.Add('Ļ');
      _nonBaseLinerUpperCaseReference.Add('Ņ');
      _nonBaseLinerUpperCaseReference.Add('Ş');
      _nonBaseLinerUpperCaseReference.Add('Ţ');
      _nonBaseLinerUpperCaseReference.Add('Ų');
      //Cyrillic
      _nonBaseLinerUpperCaseReference.Add('Џ');
      _nonBaseLinerUpperCaseReference.Add('Д');
      _nonBaseLinerUpperCaseReference.Add('Ц');
      _nonBaseLinerUpperCaseReference.Add('Щ');
      _nonBaseLinerUpperCaseReference.Add('Җ');
      _nonBaseLinerUpperCaseReference.Add('Қ');
      _nonBaseLinerUpperCaseReference.Add('Ң');
      _nonBaseLinerUpperCaseReference.Add('Ҫ');
      _nonBaseLinerUpperCaseReference.Add('Ҳ');
      _nonBaseLinerUpperCaseReference.Add('Ҷ');

      // Thai consonants, vowels written at base level, and Thai digits and punctuation that rest
      // on the baseline.
      _ThaiBaseLinerReference.Add('ก');
      _ThaiBaseLinerReference.Add('ข');
      _ThaiBaseLinerReference.Add('ฃ');
      _ThaiBaseLinerReference.Add('ค');
      _ThaiBaseLinerReference.Add('ฅ');
      _ThaiBaseLinerReference.Add('ฆ');
      _ThaiBaseLinerReference.Add('ง');
      _ThaiBaseLinerReference.Add('จ');
      _ThaiBaseLinerReference.Add('ฉ');
      _ThaiBaseLinerReference.Add('ช');
      _ThaiBaseLinerReference.Add('ซ');
      _ThaiBaseLinerReference.Add('ฌ');
      _ThaiBaseLinerReference.Add('ฑ');
      _ThaiBaseLinerReference.Add('ฒ');
      _ThaiBaseLinerReference.Add('ณ');
      _ThaiBaseLinerReference.Add('ด');
      _ThaiBaseLinerReference.Add('ต');
      _ThaiBaseLinerReference.Add('ถ');
      _ThaiBaseLinerReference.Add('ท');
      _ThaiBaseLinerReference.Add('ธ');
      _ThaiBaseLinerReference.Add('น');
      _ThaiBaseLinerReference.Add('บ');
      _ThaiBaseLinerReference.Add('ป');
      _ThaiBaseLinerReference.Add('ผ');
      _ThaiBaseLinerReference.Add('ฝ');
      _ThaiBaseLinerReference.Add('พ');
      _ThaiBaseLinerReference.Add('ฟ');
      _ThaiBaseLinerReference.Add('ภ');
      _ThaiBaseLinerReference.Add('ม');
      _ThaiBaseLinerReference.Add('ย');
      _ThaiBaseLinerReference.Add('ร');
      _ThaiBaseLinerReference.Add('ล');
      _ThaiBaseLinerReference.Add('ว');
      _ThaiBaseLinerReference.Add('ศ');
      _ThaiBaseLinerReference.Add('ษ');
      _ThaiBaseLinerReference.Add('ส');
      _ThaiBaseLinerReference.Add('ห');
      _ThaiBaseLinerReference.Add('ฬ');
      _ThaiBaseLinerReference.Add('อ');
      _ThaiBaseLinerReference.Add('ฮ');
      _ThaiBaseLinerReference.Add('ฯ');
      _ThaiBaseLinerReference.Add('า');
      _ThaiBaseLinerReference.Add('ำ');
      _ThaiBaseLinerReference.Add('เ');
      _ThaiBaseLinerReference.Add('แ');
      _ThaiBaseLinerReference.Add('โ');
      _ThaiBaseLinerReference.Add('ใ');
      _ThaiBaseLinerReference.Add('ไ');
      _ThaiBaseLinerReference.Add('๏');
      _ThaiBaseLinerReference.Add('๐');
      _ThaiBaseLinerReference.Add('๑');
      _ThaiBaseLinerReference.Add('๒');
      _ThaiBaseLinerReference.Add('๓');
      _ThaiBaseLinerReference.Add('๔');
      _ThaiBaseLinerReference.Add('๕');
      _ThaiBaseLinerReference.Add('๖');
      _ThaiBaseLinerReference.Add('๗');
      _ThaiBaseLinerReference.Add('๘');
      _ThaiBaseLinerReference.Add('๙');
      _ThaiBaseLinerReference.Add('๚');
      _ThaiBaseLinerReference.Add('๛');

      // Covers a narrower set than the base-liner list above; for example, the Thai digits are
      // absent, so they are base-liners but not capital-height symbols.
      _ThaiCapitalHeightReference.Add('ก');
      _ThaiCapitalHeightReference.Add('ข');
      _ThaiCapitalHeightReference.Add('ฃ');
      _ThaiCapitalHeightReference.Add('ค');
      _ThaiCapitalHeightReference.Add('ฅ');
      _ThaiCapitalHeightReference.Add('ฆ');
      _ThaiCapitalHeightReference.Add('ง');
      _ThaiCapitalHeightReference.Add('จ');
      _ThaiCapitalHeightReference.Add('ฉ');
      _ThaiCapitalHeightReference.Add('ฌ');
      _ThaiCapitalHeightReference.Add('ฑ');
      _ThaiCapitalHeightReference.Add('ฒ');
      _ThaiCapitalHeightReference.Add('ณ');
      _ThaiCapitalHeightReference.Add('ด');
      _ThaiCapitalHeightReference.Add('ต');
      _ThaiCapitalHeightReference.Add('ถ');
      _ThaiCapitalHeightReference.Add('ท');
      _ThaiCapitalHeightReference.Add('ธ');
      _ThaiCapitalHeightReference.Add('น');
      _ThaiCapitalHeightReference.Add('บ');
      _ThaiCapitalHeightReference.Add('ผ');
      _ThaiCapitalHeightReference.Add('พ');
      _ThaiCapitalHeightReference.Add('ภ');
      _ThaiCapitalHeightReference.Add('ม');
      _ThaiCapitalHeightReference.Add('ย');
      _ThaiCapitalHeightReference.Add('ร');
      _ThaiCapitalHeightReference.Add('ล');
      _ThaiCapitalHeightReference.Add('ว');
      _ThaiCapitalHeightReference.Add('ษ');
      _ThaiCapitalHeightReference.Add('ห');
      _ThaiCapitalHeightReference.Add('อ');
      _ThaiCapitalHeightReference.Add('ฮ');
      _ThaiCapitalHeightReference.Add('ฯ');
      _ThaiCapitalHeightReference.Add('า');
      _ThaiCapitalHeightReference.Add('เ');
      _ThaiCapitalHeightReference.Add('แ');
      _ThaiCapitalHeightReference.Add('๚');
      _ThaiCapitalHeightReference.Add('๛');

      // Each of these is a combining mark. That matters because IsLowerSymbol and IsUpperSymbol
      // first require the NonSpacingMark category before checking this list.
      _ThaiLowerVowelReference.Add('ุ');
      _ThaiLowerVowelReference.Add('ู');
      _ThaiLowerVowelReference.Add('ฺ');

      // IsUpperVowel accepts these combining marks when they are also in the Thai block and in the
      // NonSpacingMark category.
      _ThaiUpperVowelReference.Add('ั');
      _ThaiUpperVowelReference.Add('ิ');
      _ThaiUpperVowelReference.Add('ี');
      _ThaiUpperVowelReference.Add('ึ');
      _ThaiUpperVowelReference.Add('ื');
      _ThaiUpperVowelReference.Add('็');

      // Thai tone marks drawn above the base glyph, read only by IsUpperTone.
      _ThaiUpperToneReference.Add('่');
      _ThaiUpperToneReference.Add('้');
      _ThaiUpperToneReference.Add('๊');
      _ThaiUpperToneReference.Add('๋');

      // Thai upper signs, read only by IsUpperSign.
      _ThaiUpperSignReference.Add('์');
      _ThaiUpperSignReference.Add('ํ');
      _ThaiUpperSignReference.Add('๎');

      // Latin, Cyrillic, Greek and Hebrew glyphs that fill the space between the baseline and the
      // x-height. For these, GetCapitalHeightFromCharHeight scales the measured height by
      // UpperBaseToMiddleBase.
      _baseToXHeightReference.Add('a');
      _baseToXHeightReference.Add('c');
      _baseToXHeightReference.Add('e');
      _baseToXHeightReference.Add('m');
      _baseToXHeightReference.Add('n');
      _baseToXHeightReference.Add('o');
      _baseToXHeightReference.Add('r');
      _baseToXHeightReference.Add('s');
      _baseToXHeightReference.Add('u');
      _baseToXHeightReference.Add('v');
      _baseToXHeightReference.Add('w');
      _baseToXHeightReference.Add('x');
      _baseToXHeightReference.Add('z');
      //Latin
      _baseToXHeightReference.Add('æ');
      _baseToXHeightReference.Add('ı');
      //Cyrillic
      _baseToXHeightReference.Add('а');
      _baseToXHeightReference.Add('в');
      _baseToXHeightReference.Add('г');
      _baseToXHeightReference.Add('е');
      _baseToXHeightReference.Add('ж');
      _baseToXHeightReference.Add('з');
      _baseToXHeightReference.Add('и');
      _baseToXHeightReference.Add('к');
      _baseToXHeightReference.Add('л');
      _baseToXHeightReference.Add('м');
      _baseToXHeightReference.Add('н');
      _baseToXHeightReference.Add('о');
      _baseToXHeightReference.Add('п');
      _baseToXHeightReference.Add('с');
      _baseToXHeightReference.Add('т');
      _baseToXHeightReference.Add('х');
      _baseToXHeightReference.Add('ч');
      _baseToXHeightReference.Add('ш');
      _baseToXHeightReference.Add('ъ');
      _baseToXHeightReference.Add('ы');
      _baseToXHeightReference.Add('ь');
      _baseToXHeightReference.Add('э');
      _baseToXHeightReference.Add('ю');
      _baseToXHeightReference.Add('я');
      _baseToXHeightReference.Add('љ');
      _baseToXHeightReference.Add('њ');
      _baseToXHeightReference.Add('ə');
      _baseToXHeightReference.Add('һ');
      //Cyrillic
      _baseToXHeightReference.Add('ә');
      _baseToXHeightReference.Add('ө');
      //Greek
      _baseToXHeightReference.Add('α');
      _baseToXHeightReference.Add('ε');
      _baseToXHeightReference.Add('ι');
      _baseToXHeightReference.Add('κ');
      _baseToXHeightReference.Add('ν');
      _baseToXHeightReference.Add('ο');
      _baseToXHeightReference.Add('π');
      _baseToXHeightReference.Add('σ');
      _baseToXHeightReference.Add('τ');
      _baseToXHeightReference.Add('υ');
      _baseToXHeightReference.Add('ω');
      //Hebrew
      _baseToXHeightReference.Add('א');
      _baseToXHeightReference.Add('ב');
      _baseToXHeightReference.Add('ג');
      _baseToXHeightReference.Add('ד');
      _baseToXHeightReference.Add('ה');
      _baseToXHeightReference.Add('ו');
      _baseToXHeightReference.Add('ז');
      _baseToXHeightReference.Add('ח');
      _baseToXHeightReference.Add('ט');
      _baseToXHeightReference.Add('י');
      _baseToXHeightReference.Add('כ');
      _baseToXHeightReference.Add('ם');
      _baseToXHeightReference.Add('מ');
      _baseToXHeightReference.Add('נ');
      _baseToXHeightReference.Add('ס');
      _baseToXHeightReference.Add('ע');
      _baseToXHeightReference.Add('פ');
      _baseToXHeightReference.Add('צ');
      _baseToXHeightReference.Add('ר');
      _baseToXHeightReference.Add('ש');
      _baseToXHeightReference.Add('ת');

      // ',' is in this list and also in the comma list. GetCapitalHeightFromCharHeight never reads
      // this list, so a comma still falls through to its comma branch.
      _descenderToXHeightReference.Add('g');
      _descenderToXHeightReference.Add('p');
      _descenderToXHeightReference.Add('q');
      _descenderToXHeightReference.Add('y');
      _descenderToXHeightReference.Add(';');
      _descenderToXHeightReference.Add(',');
      //Latin
      _descenderToXHeightReference.Add('ç');
      _descenderToXHeightReference.Add('ą');
      _descenderToXHeightReference.Add('ę');
      _descenderToXHeightReference.Add('ņ');
      _descenderToXHeightReference.Add('ş');
      _descenderToXHeightReference.Add('ų');
      _descenderToXHeightReference.Add('¿');
      //Cyrillic
      _descenderToXHeightReference.Add('д');
      _descenderToXHeightReference.Add('р');
      _descenderToXHeightReference.Add('у');
      _descenderToXHeightReference.Add('ц');
      _descenderToXHeightReference.Add('щ');
      _descenderToXHeightReference.Add('џ');
      _descenderToXHeightReference.Add('җ');
      _descenderToXHeightReference.Add('қ');
      _descenderToXHeightReference.Add('ң');
      _descenderToXHeightReference.Add('ү');
      _descenderToXHeightReference.Add('ұ');
      _descenderToXHeightReference.Add('ҳ');
      _descenderToXHeightReference.Add('ҷ');
      //Greek
      _descenderToXHeightReference.Add('γ');
      _descenderToXHeightReference.Add('η');
      _descenderToXHeightReference.Add('ς');
      _descenderToXHeightReference.Add('φ');
      _descenderToXHeightReference.Add('χ');
      _descenderToXHeightReference.Add('ψ');
      //Hebrew
      _descenderToXHeightReference.Add('ך');
      _descenderToXHeightReference.Add('ן');
      _descenderToXHeightReference.Add('ף');
      _descenderToXHeightReference.Add('ץ');
      _descenderToXHeightReference.Add('ק');

      // Q, Ç, Ø and several Cyrillic capitals are both here and in the non-base-liner upper-case
      // list. Membership here does not alter IsBaseLiner or IsCapitalHeightSymbol.
      _descenderToCapitalHeightReference.Add('Q');
      _descenderToCapitalHeightReference.Add('j');
      _descenderToCapitalHeightReference.Add('@');
      _descenderToCapitalHeightReference.Add('$');
      _descenderToCapitalHeightReference.Add('§');
      _descenderToCapitalHeightReference.Add('/');
      _descenderToCapitalHeightReference.Add('\\');
      _descenderToCapitalHeightReference.Add('(');
      _descenderToCapitalHeightReference.Add(')');
      _descenderToCapitalHeightReference.Add('[');
      _descenderToCapitalHeightReference.Add(']');
      _descenderToCapitalHeightReference.Add('}');
      _descenderToCapitalHeightReference.Add('{');

      // Upper-case Latin letters with marks below. These are followed by lower-case letters that
      // carry descenders and ascenders or accents above.
      _descenderToCapitalHeightReference.Add('Ç');
      _descenderToCapitalHeightReference.Add('Ø');
      //Latin
      _descenderToCapitalHeightReference.Add('ý');
      _descenderToCapitalHeightReference.Add('þ');
      _descenderToCapitalHeightReference.Add('ÿ');
      _descenderToCapitalHeightReference.Add('Ą');
      _descenderToCapitalHeightReference.Add('Ę');
      _descenderToCapitalHeightReference.Add('ğ');
      _descenderToCapitalHeightReference.Add('Ģ');
      _descenderToCapitalHeightReference.Add('ģ');
      _descenderToCapitalHeightReference.Add('Į');
      _descenderToCapitalHeightReference.Add('į');
      _descenderToCapitalHeightReference.Add('Ķ');
      _descenderToCapitalHeightReference.Add('ķ');
      _descenderToCapitalHeightReference.Add('Ķ');
      _descenderToCapitalHeightReference.Add('Ļ');
      _descenderToCapitalHeightReference.Add('ļ');
      _descenderToCapitalHeightReference.Add('Ņ');
      _descenderToCapitalHeightReference.Add('Ş');
      _descenderToCapitalHeightReference.Add('Ţ');
      _descenderToCapitalHeightReference.Add('ţ');
      _descenderToCapitalHeightReference.Add('Ų');
      //Cyrillic
      _descenderToCapitalHeightReference.Add('Џ');
      _descenderToCapitalHeightReference.Add('Д');
      _descenderToCapitalHeightReference.Add('Ц');
      _descenderToCapitalHeightReference.Add('Щ');
      _descenderToCapitalHeightReference.Add('ф');
      _descenderToCapitalHeightReference.Add('ђ');
      _descenderToCapitalHeightReference.Add('ј');
      _descenderToCapitalHeightReference.Add('ў');
      _descenderToCapitalHeightReference.Add('Җ');
      _descenderToCapitalHeightReference.Add('Қ');
      _descenderToCapitalHeightReference.Add('Ң');
      _descenderToCapitalHeightReference.Add('Ҳ');
      _descenderToCapitalHeightReference.Add('Ҷ');
      _descenderToCapitalHeightReference.Add('ӯ');
      //Greek
      _descenderToCapitalHeightReference.Add('ή');
      _descenderToCapitalHeightReference.Add('β');
      _descenderToCapitalHeightReference.Add('ξ');

      // Short marks such as dashes, dots, quotes and degree signs, in both ASCII and full-width or
      // CJK forms. GetCapitalHeightFromCharHeight converts their height with
      // CommaSizeToCapitalHeight.
      _commaHeightReference.Add('-');
      _commaHeightReference.Add('.');
      _commaHeightReference.Add('_');
      _commaHeightReference.Add('~');
      _commaHeightReference.Add('·');
      _commaHeightReference.Add('－');
      _commaHeightReference.Add('．'); // full width full stop
      _commaHeightReference.Add('～');
      _commaHeightReference.Add('･');
      _commaHeightReference.Add('"');
      _commaHeightReference.Add('\'');
      _commaHeightReference.Add(',');
      _commaHeightReference.Add('°');
      _commaHeightReference.Add('‘');
      _commaHeightReference.Add('’');
      _commaHeightReference.Add('‚');
      _commaHeightReference.Add('‛');
      _commaHeightReference.Add('“');
      _commaHeightReference.Add('”');
      _commaHeightReference.Add('„');
      _commaHeightReference.Add('‟');
      _commaHeightReference.Add('、');
      _commaHeightReference.Add('。');
      _commaHeightReference.Add('،');
      _commaHeightReference.Add('＂');
      _commaHeightReference.Add('＇');
      _commaHeightReference.Add('，');
      _commaHeightReference.Add('｡');
      _commaHeightReference.Add('､');

      // '(' through '}' also appear in the descender-to-capital list, but
      // GetCapitalHeightFromCharHeight reads only this bracket list for them.
      _bracketHeightReference.Add('(');
      _bracketHeightReference.Add(')');
      _bracketHeightReference.Add('[');
      _bracketHeightReference.Add(']');
      _bracketHeightReference.Add('{');
      _bracketHeightReference.Add('}');
      _bracketHeightReference.Add('|');
      _bracketHeightReference.Add('（');
      _bracketHeightReference.Add('）');
      _bracketHeightReference.Add('［');
      _bracketHeightReference.Add('］');
      _bracketHeightReference.Add('｛');
      _bracketHeightReference.Add('｝');
      _bracketHeightReference.Add('（');
      _bracketHeightReference.Add('｜');
    }

    /// <summary>
    /// Returns true when the glyph rests on the baseline. Upper case counts unless the letter is
    /// listed as non-base-liner; other characters count only if they are in the lower-case
    /// reference list; Thai characters need to be in the Thai list. For example, 'A' and 'a' give
    /// true, while 'J', 'g' and '(' give false.
    /// </summary>
    public static bool IsBaseLiner(char code)
    {
      var result = false;
      // char.IsUpper is a category test, so upper-case letters from any script pass here without
      // being listed.
      if (char.IsUpper(code))
      {
        result = true;
        // This check runs only inside the upper-case branch. Non-upper characters in this list,
        // which do not exist in the data, would not reach it.
        if (_nonBaseLinerUpperCaseReference.Contains(code))
          result = false;
      }
      else if (_nonUpperCaseBaseLineReference.Contains(code))
        result = true;
      // Thai characters are not upper case and are absent from the lower-case list, so by this
      // point their result is always false. The block test combined with the Thai list therefore
      // decides their result on its own.
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (!result) && _ThaiBaseLinerReference.Contains(code))
        result = true;
      return result;
    }
    /// <summary>
    /// Returns true only when the character is in the base-to-x-height list; this is a plain
    /// Contains lookup.
    /// </summary>
    public static bool IsBaseToXHeighter(char code)
    {
      var result = false;
      if (_baseToXHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Returns true only for members of the descender-to-x-height list.
    /// </summary>
    public static bool IsDescenderToXHeighter(char code)
    {
      var result = false;
      if (_descenderToXHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Returns true only for members of the descender-to-capital-height list. This list is
    /// independent of the non-base-liner upper-case list, so 'Q' is true both here and as a
    /// non-base-liner.
    /// </summary>
    public static bool IsDescenderToCapitalHeight(char code)
    {
      var result = false;
      if (_descenderToCapitalHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Works like IsBaseLiner but without the lower-case list. A non-upper character can only be
    /// true through the Thai capital-height list, so 'b' gives false even though it has an
    /// ascender.
    /// </summary>
    public static bool IsCapitalHeightSymbol(char code)
    {
      var result = false;
      if (char.IsUpper(code))
      {
        result = true;
        if (_nonBaseLinerUpperCaseReference.Contains(code))
          result = false;
      }
      // The result is false for every Thai character up to this point, so membership in the Thai
      // capital-height list alone decides it.
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (!result) && _ThaiCapitalHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// For Thai combining marks, returns true for any mark that is not a lower vowel. The result
    /// therefore covers upper vowels, tones and signs without consulting their lists. Every
    /// character outside the Thai block, or any Thai character that is not a NonSpacingMark, gives
    /// false.
    /// </summary>
    public static bool IsUpperSymbol(char code)
    {
      var result = false;
      // Both conditions must hold, so a Thai spacing vowel, even one drawn partly above the line,
      // is never an upper symbol.
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (char.GetUnicodeCategory(code) == UnicodeCategory.NonSpacingMark))
      {
        if (_ThaiLowerVowelReference.Contains(code))
          result = false;
        else
          result = true;
      }
      return result;
    }

    /// <summary>
    /// Marks a small set of Thai characters as core symbols: the Thai decimal digits plus eight
    /// code points listed explicitly. Characters outside the Thai block always give false.
    /// </summary>
    public static bool IsCoreSymbol(char code)
    {
      var result = false;
      if (UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai)
      {
        // The category test catches all Thai characters in the DecimalDigitNumber category without
        // listing them, so the explicit list only adds the other code points.
        if (char.GetUnicodeCategory(code) == UnicodeCategory.DecimalDigitNumber)
          result = true;
        else if ((code == '\u0E0A') ||
                  (code == '\u0E0B') ||
                  (code == '\u0E28') ||
                  (code == '\u0E2A') ||
                  (code == '\u0E2E') ||
                  (code == '\u0E30') ||
                  (code == '\u0E3F') ||
                  (code == '\u0E4F'))
          result = true;
      }
      return result;
    }

    /// <summary>
    /// Returns true only for a Thai NonSpacingMark that is also in the upper-sign list.
    /// </summary>
    public static bool IsUpperSign(char code)
    {
      var result = false;
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (char.GetUnicodeCategory(code) == UnicodeCategory.NonSpacingMark) && _ThaiUpperSignReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Follows the same three-part test as IsUpperSign but checks the tone list, so a single mark
    /// can pass at most one of the tone, sign and vowel tests as the lists stand.
    /// </summary>
    public static bool IsUpperTone(char code)
    {
      var result = false;
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (char.GetUnicodeCategory(code) == UnicodeCategory.NonSpacingMark) && _ThaiUpperToneReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Requires the Thai block, the NonSpacingMark category and membership in the upper-vowel list.
    /// </summary>
    public static bool IsUpperVowel(char code)
    {
      var result = false;
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (char.GetUnicodeCategory(code) == UnicodeCategory.NonSpacingMark) && _ThaiUpperVowelReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// This is the complement of IsUpperSymbol among Thai NonSpacingMarks. It returns true only for
    /// a listed lower vowel, and false for every other character.
    /// </summary>
    public static bool IsLowerSymbol(char code)
    {
      var result = false;
      if ((UnicodeBlockTools.GetBlock(code) == UnicodeBlock.Thai) && (char.GetUnicodeCategory(code) == UnicodeCategory.NonSpacingMark))
      {
        if (_ThaiLowerVowelReference.Contains(code))
          result = true;
        else
          result = false;
      }
      return result;
    }

    /// <summary>
    /// Returns true only when the character is in the dot-height list;
    /// GetCapitalHeightFromCharHeight checks this before the comma test.
    /// </summary>
    public static bool IsDotHeightSymbol(char code)
    {
      var result = false;
      if (_dotHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Returns true only for members of the comma-height list, which is filled by Init.
    /// </summary>
    public static bool IsCommaHeightSymbol(char code)
    {
      var result = false;
      if (_commaHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Returns true only for members of the bracket-height list, whether in ASCII or full-width
    /// form.
    /// </summary>
    public static bool IsBracketHeightSymbol(char code)
    {
      var result = false;
      if (_bracketHeightReference.Contains(code))
        result = true;
      return result;
    }

    /// <summary>
    /// Scales a capital height by PointSizeToCapitalHeight and rounds half up by adding 0.5 before
    /// the int cast. For example, 30 gives 40.5 + 0.5 = 41. The cast truncates toward zero, so for
    /// negative input the added 0.5 does not round symmetrically; for example, -10 gives -13.
    /// </summary>
    public static int GetTypeSizeFromCapitalHeight(int capHeight)
    {
      var result = (int)((capHeight * PointSizeToCapitalHeight) + 0.5);
      return result;
    }

    /// <summary>
    /// to estimate the capital height from the height of different types of character
    /// </summary>
    public static int GetCapitalHeightFromCharHeight(int charHeight, char code)
    {
      // The branches are tried in this order: x-height glyphs, then dots, then commas, then
      // brackets. The first one that matches picks the ratio, so a character in several lists
      // takes the earliest branch. Worked examples: 'a' at 20 gives 20 × 1.5 + 0.5 = 30.5, so 30;
      // '.' at 6 gives 6 / 0.3 + 0.5, so 20; '(' at 24 gives 24 / 1.2 + 0.5, so 20. Arabic
      // characters return -1, so callers have to handle a negative result. Any other character
      // returns its height unchanged, treating it as already capital height.
      int result;
      if (FontMetricsHelper.IsBaseToXHeighter(code))
        result = (int)((FontMetricsHelper.UpperBaseToMiddleBase * charHeight) + 0.5);
      else if (FontMetricsHelper.IsDotHeightSymbol(code))
        result = (int)(charHeight / DotSizeToCapitalHeight + 0.5);
      else if (FontMetricsHelper.IsCommaHeightSymbol(code))
        result = (int)(charHeight / CommaSizeToCapitalHeight + 0.5);
      else if (FontMetricsHelper.IsBracketHeightSymbol(code))
        result = (int)(charHeight / BracketSizeToCapitalHeight + 0.5);
      else
      {
        var blk = UnicodeBlockTools.GetBlock(code);
        // -1 stands apart from every height computed from a non-negative input, so callers can
        // tell that no estimate was made for the Arabic and Arabic Supplement blocks.
        if ((blk == UnicodeBlock.Arabic) || (blk == UnicodeBlock.ArabicSupplement))
          result = -1;
        else
          result = charHeight;
      }
      return result;
    }
  }
}
