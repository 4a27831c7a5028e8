/*
 * Derives a representative font for a word from the font candidates of its symbols.
 * GenerateFontStatistics first prunes each symbol's candidates against the word's pitch, then
 * feeds what remains into a new FontStatistics object. DetermineRepresentativeFont builds that
 * statistic itself and turns its ranking into the word's FontProperties. The pruning edits the
 * symbols' candidate lists in place, so it also affects any later reader of them.
 */
using System;
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.CharacterSetTools;
using EvroLia.Geometry;

namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// Interface describing a font estimator based on the input DataTyp
    /// </summary>
    public interface IFontEstimator
    {
        IDocumentObjectWithFont Data { get; }
        List<IFontEstimator> LowerLevelEstimators { get; set; }
        void DetermineRepresentativeFont();
        void GenerateFontStatistics();
        void HomogenizeFont();
        string DataInfoToString();
    }


    /// <summary>
    /// Font estimator for Word objects
    /// </summary>
    public class WordFontEstimator : IFontEstimator
    {
        /// <summary>
        /// Both limits are passed unchanged to the family/style ranking in
        /// DetermineRepresentativeFont.
        /// </summary>
        public const float UnknownThreshold = 0;
        public const float RelativeToBestThreshold = 0;

        //fields
        protected Word _word;
        protected FontStatistics _fontStatistics;
        protected List<Language> _languages = new List<Language>();


        public WordFontEstimator(Word word, List<Language> languages)
        {
            _word = word;
            _languages = languages;
        }


        /// <summary>
        /// Word, to be evaluated, is the input data for the font estimator
        /// </summary>
        public IDocumentObjectWithFont Data
        {
            get { return _word; }
        }

        public List<IFontEstimator> LowerLevelEstimators
        {
            // The word estimator keeps no lower-level list: both accessors throw a Hint of type
            // Exception.
            get
            { throw new Messaging.Hint(Messaging.HintType.Exception); }
            set
            { throw new Messaging.Hint(Messaging.HintType.Exception); }
        }


        /// <summary>
        /// Get the FontStatistics object
        /// </summary>
        public FontStatistics FontStatistics { get { return _fontStatistics; } }


        /// <summary>
        /// Determine represenatative font for the stored Word object
        /// </summary>
        public void DetermineRepresentativeFont()
        {
            // Runs only when _word is set and IsNotFontProcessedFromPDFAtAll holds; otherwise
            // FontProperties and FontSource are left as they are.
            if (_word != null && _word.IsNotFontProcessedFromPDFAtAll())
            {
                GenerateFontStatistics();
                List<KeyValuePair<uint, ulong>> _mostRepFontList = _fontStatistics.GetSortedListOfMostRepresentativeFontFamilyStyles(UnknownThreshold, RelativeToBestThreshold);

                // export all fonts and sizes
                List<KeyValuePair<int, ulong>> _fSizsList = FontStatistics.GetFrequencySortedFontSizeList();

                // The single most frequent size is paired with every ranked family/style, or -1
                // when no size was counted. For example, sizes ranked [11, 9] and two ranked
                // styles give two FontProperty entries, both with size 11.
                int size = -1;
                if (_fSizsList.Count > 0)
                    size = _fSizsList[0].Key;
                foreach (var _kv in _mostRepFontList)
                {
                    FontProperty _fp = new FontProperty(_kv.Key, size);
                    // Entries are appended in ranking order, so the best-ranked family/style comes
                    // first among the added ones.
                    _word.FontProperties.Add(_fp);
                }
                _word.FontSource = FontSource.Word;
            }
        }


        /// <summary>
        /// Create FontStatistics for the stored word object
        /// </summary>
        public void GenerateFontStatistics()
        {
            // A fresh statistic is made on each call, so repeated calls do not add up counts.
            _fontStatistics = new FontStatistics();

            // collect all values of font properties (font family/ font style]/ font size) into statistic
            foreach (var symbl in _word.Symbols)
            {
                // Pruning runs before counting, so the statistic only sees candidates that fit the
                // pitch.
                CheckPitchConsistency(symbl, _word.Pitch);
                _fontStatistics.AddFontPropertyList(symbl.FontProperties);
            }
        }


        public void HomogenizeFont()
        {

        }


        /// <summary>
        /// Get information about the stored data object in a string
        /// </summary>
        public string DataInfoToString()
        {
            // Output: the word's first family/style/size if any, its FontSource, then each symbol
            // code followed by all its candidates in brackets.
            string _dataInfo = "Upper level: ";
            if (_word.FontProperties.Count > 0)
                _dataInfo += _word.FontProperties[0].FontFamily.ToString() + "/" + _word.FontProperties[0].FontStyle.ToString() + "/" + _word.FontProperties[0].FontSize.ToString();
            _dataInfo += " " + _word.FontSource.ToString() + " ";
            _dataInfo += "  Chars: ";
            foreach (var _symbol in _word.Symbols)
            {
                _dataInfo += _symbol.Code.ToString();
                foreach (var _fp in _symbol.FontProperties)
                    _dataInfo += " [" + _fp.FontFamily.ToString() + "/" + _fp.FontStyle.ToString() + "/" + _fp.FontSize.ToString() + "] ";
            }
            return _dataInfo;
        }


        /// <summary>
        /// With a positive pitch, known proportional fonts are dropped; otherwise known monospaced
        /// ones are. Fonts not known by name stay, and a symbol never loses its last candidate.
        /// </summary>
        private void CheckPitchConsistency(CharacterProposal symbol, int pitch)
        {
            if (pitch > 0)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries. Example: pitch 12
                // with [mono A, proportional B, proportional C] removes C, then B, and keeps A.
                for (int ix = symbol.FontProperties.Count - 1; ix >= 0; ix--)
                {
                    if (FontFamilyHelper.IsMachineFontKnownByName(symbol.FontProperties[ix].FontFamily) &&
                               !FontFamilyHelper.IsMonospaced(symbol.FontProperties[ix].FontFamily) && symbol.FontProperties.Count > 1)
                    {
                        symbol.FontProperties.RemoveAt(ix);
                    }
                }
            }
            else
            {
                for (int ix = symbol.FontProperties.Count - 1; ix >= 0; ix--)
                {
                    if (FontFamilyHelper.IsMachineFontKnownByName(symbol.FontProperties[ix].FontFamily) &&
                                FontFamilyHelper.IsMonospaced(symbol.FontProperties[ix].FontFamily) && symbol.FontProperties.Count > 1)
                    {
                        symbol.FontProperties.RemoveAt(ix);
                    }
                }
            }
        }
    }
}
