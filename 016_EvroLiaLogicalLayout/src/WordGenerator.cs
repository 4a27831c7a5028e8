/*
 * Cuts a flat sequence of character proposals into words and appends them to a text line segment.
 * A new word starts at each change between letters and separators, between space and non-space
 * separators, and between letters from incompatible Unicode blocks. As a result, runs of spaces
 * and runs of punctuation become words of their own. In English, an apostrophe after O or G stays
 * inside the word, so names such as O'Neil remain whole.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.CharacterSetTools;

namespace EvroLia.LogicalLayout
{
    public class WordGenerator
    {
        private List<CharacterProposal> _inputCharProposalString;

        public WordGenerator(List<CharacterProposal> inputCharProposalString)
        {
            _inputCharProposalString = inputCharProposalString;
        }

        public void GenerateLogicalWordsOfSegment(TextLineSegment segment, Language currentLanguage)
        {
            List<CharacterProposal> _wordSymbols = new List<CharacterProposal>();
            // Placeholder whose Code is tested against 0 to spot the first symbol; that first cut
            // adds nothing because no symbols are gathered yet.
            CharacterProposal _lastSymbol = new CharacterProposal();
            int _posCounter=0;
            bool _isapostrophyAllowed = false;
            foreach (var _symbol in _inputCharProposalString)
            {
                _posCounter++;
                bool _endWord = false;

                // first symbol
                if (_lastSymbol.Code == 0)
                    _endWord = true;
                // separator
                else if (_symbol.IsSeparator())
                {
                    _isapostrophyAllowed = false;
                    if (!_lastSymbol.IsSeparator())
                        _endWord = true;
                    else if (!_lastSymbol.IsSpace() && _symbol.IsSpace())
                        _endWord = true;
                    else if (_lastSymbol.IsSpace() && !_symbol.IsSpace())
                        _endWord = true;
                    // The apostrophe needs at least two symbols after it. _posCounter is
                    // one-based, so for "O'Ne" (count 4) it is 2 and 3 < 4 holds, while for "O'N"
                    // the test fails.
                    if (_symbol.Code == '\'' && _posCounter + 1 < _inputCharProposalString.Count && currentLanguage == Language.EN && (_lastSymbol.Code == 'O' ||  _lastSymbol.Code == 'o' || _lastSymbol.Code == 'G' || _lastSymbol.Code == 'g'))
                    {
                        _endWord = false;
                        _isapostrophyAllowed = true; 
                    }
                }
                // end of normal character
                else if (!_symbol.IsSeparator() && _lastSymbol.IsSeparator())
                {
                    _endWord = true;
                    // A letter after an allowed apostrophe continues the word; the flag stays set
                    // until the next separator.
                    if (_lastSymbol.Code == '\'')
                    {
                        if (_isapostrophyAllowed)
                            _endWord = false;
                    }

                }
                // character block
                else if (!UnicodeBlockTools.CompatibleBlock(_lastSymbol.Code, _symbol.Code))
                {
                    _endWord = true;
                }

                if (_endWord)
                {
                    if (_wordSymbols.Count > 0)
                    {
                        Word _logChr = new Word(_wordSymbols);
                        segment.AddWord(_logChr);
                    }
                    _wordSymbols.Clear();
                }

                _wordSymbols.Add(_symbol);
                _lastSymbol = _symbol;
            }

            // Flushes the last word, since a cut only happens when a following symbol arrives.
            if (_wordSymbols.Count > 0)
            {
                Word _logChr = new Word(_wordSymbols);
                segment.AddWord(_logChr);
            }
        }
    }

}
