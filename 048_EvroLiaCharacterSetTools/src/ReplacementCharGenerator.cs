using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using Rules = EvroLia.CharacterSetTools; // the rule tables (UnicodeBlockTools) stand in this namespace

namespace EvroLia.CharacterSetTools
{
    public partial class ReplacementCharGenerator
    {
        protected CharacterSet _charSet;

        protected List<Language> _languages;

        public ReplacementCharGenerator(CharacterSet charSet, List<Language> languages)
        {
            _charSet = charSet;
            _languages = languages;
        }

        /// <summary>
        /// Given a character with multiple character proposals and a language the method selects the best valid
        /// character proposal or the first alternative. Blue and green characters are replaced by black characters
        /// based on its eqivalets from the confusion table.
        /// This function cannot fix the OCR error of character with just one character proposal with a bad code.
        /// </summary>
        public List<Character> FindReplacementCharList(Character inputCharacter)
        {
            var resultList = new List<Character>();
            if (inputCharacter.Proposals.Count > 0)
            {
                char inputCharCode = inputCharacter.Proposals[0].Code;
                // Only the first proposal is checked against the character set; the other
                // proposals never decide whether the character is kept.
                if (_charSet.Contains(inputCharCode))
                {
                    resultList.Add(inputCharacter);
                    return resultList;
                }
                else
                {
                    //get code from equivalence table
                    char[] bestMatch = CodeEquivalents.GetBestEquivalentFromCharSet(inputCharCode, _charSet);
                    // A null result means the equivalence table has no entry within the character
                    // set for this code.
                    if (bestMatch != null)
                    {
                        //symbol found, replace ..
                        //generate character copy and change its code and confidence
                        GenerateValidReplacementSymbolsList(inputCharacter, resultList, bestMatch);
                        return resultList;
                    }
                    else
                    {
                        //no symbol found, reject?
                        if (!Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(inputCharCode))
                        {
                            //store into productively used char
                            GenerateRejectSymbolList(inputCharacter, resultList);
                        }
                    }
                }
            }
            return resultList;
        }

        private void GenerateValidReplacementSymbolsList(Character inputCharacter, List<Character> resultList, char[] altCodeSequence)
        {
            // Every replacement takes the confidence of the original first proposal, so a split
            // into several characters does not lower the score of each part.
            CodeConfidence confValue = inputCharacter.Proposals[0].CodeConfidence;
            FontSource fSource;
            FontProperty fProperty;
            FindSuitableFont(inputCharacter, altCodeSequence, out fSource, out fProperty);
            if (altCodeSequence.Length == 1)
            {
                Character character = new Character(inputCharacter.Geometry);
                CharacterProposal prop = new CharacterProposal(altCodeSequence[0], Source.V_FROM_REPLACEMENT, confValue, fProperty, fSource);
                character.AddChild(prop);
                resultList.Add(character);
            }
            else
            {
                // A sequence of n codes splits the box into n horizontal pieces, one per code. The
                // loop relies on getting exactly that many pieces back; more pieces would index
                // past the end of the code sequence.
                var replacementPolygonList = inputCharacter.Geometry.nSplitHorizontally(altCodeSequence.Length);
                int alternativeCounter = 0;
                foreach (var replacementPolygon in replacementPolygonList)
                {
                    Character character = new Character(replacementPolygon);
                    CharacterProposal prop = null;
                    prop = new CharacterProposal(altCodeSequence[alternativeCounter], Source.V_FROM_REPLACEMENT, confValue, fProperty, fSource);
                    character.AddChild(prop);
                    resultList.Add(character);
                    alternativeCounter++;
                }
            }
        }

        private void GenerateRejectSymbolList(Character inputCharacter, List<Character> resultList)
        {
            // The rejected character is the input object itself, changed in place, not a copy.
            inputCharacter.MakeToReject();
            resultList.Add(inputCharacter);
        }
    }
}
