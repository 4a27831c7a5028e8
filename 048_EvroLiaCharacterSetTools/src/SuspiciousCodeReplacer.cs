using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using Rules = EvroLia.CharacterSetTools; // the rule tables (UnicodeBlockTools) stand in this namespace

namespace EvroLia.CharacterSetTools
{
    public class SuspiciousCodeReplacer
    {
        private const char FoundNothing = '\0';
        /// <summary>
        /// This field is static, so each new instance overwrites the language list that all
        /// instances use, including the static replacement method.
        /// </summary>
        protected static List<Language> _languages;

        public SuspiciousCodeReplacer(List<Language> languages)
        {
            _languages = languages;
        }

        public void ProcessSuspiciousCodes(Document doc, bool OCRInformationAvailable)
        {
            if (OCRInformationAvailable)
                UnifySuspiciousCodes(doc);
            else
                RemoveSuspiciousCodes(doc);
        }
        /// <summary>
        /// A list of characters can have multiple character proposals. The first character proposal is always the
        /// displayed code. The characters have different codes because the OCR engine is in doubt what Character
        /// belongs to which code. However, if we only deal with handwriting, all codes with the exception of
        /// the first code, i.e. the displayed code, are wrong and can be unified with the first code.
        /// </summary>
        public void UnifySuspiciousCodes(Document doc)
        {
            var suspiciousCodesToCharacters = GenerateSuspiciousCodesStatistics(doc);
            var finalTranslator = EvaluateSuspiciousCodeStatistics(suspiciousCodesToCharacters);

            // Replace suspicious code within document
            ReplaceSuspiciousCodes(suspiciousCodesToCharacters, finalTranslator);
        }

        private Dictionary<char, List<Character>> GenerateSuspiciousCodesStatistics(Document doc)
        {
            var suspiciousCodesToCharacters = new Dictionary<char, List<Character>>();
            // Run through the whole document gathering data about suspicious codes. These are alphabetic codes, which
            // code with unicode number bigger than 128.
            foreach (var page in doc.Pages)
            {
                foreach (var block in page.Blocks)
                {
                    var textBlock = block as TextBlock;
                    if (textBlock != null)
                    {
                        foreach (var tLine in textBlock.TextLines)
                        {
                            foreach (var tLineSegment in tLine.TextLineSegments)
                            {
                                foreach (var character in tLineSegment.Characters)
                                {
                                    UpdateDictionaryWithCharacterData(character, suspiciousCodesToCharacters);
                                }
                            }
                        }

                    }
                }
            }
            return suspiciousCodesToCharacters;
        }

        private void UpdateDictionaryWithCharacterData(Character inputCharacter, Dictionary<char, List<Character>> suspiciousCodesToCharacters)
        {
            if (inputCharacter.Proposals.Count > 0)
            {
                var firstCharacterProposal = inputCharacter.Proposals[0];
                // The reject test is run before the replace test, so a code that matches both is
                // handled as rejected.
                bool firstCharacterCodeShouldBetterBeReplaced = Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeRejected(firstCharacterProposal.Code);
                // Remove code from the list, if necessary. This changes the list length!
                if (firstCharacterCodeShouldBetterBeReplaced)
                {
                    // The first proposal is removed before the loop, so the loop below starts on
                    // the new first proposal.
                    inputCharacter.Proposals.RemoveAt(0);
                    // Run through the remaining first character codes to remove symbols which disturb.
                    for (int i = 0; i < inputCharacter.Proposals.Count; i++)
                    {
                        if (Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeRejected(inputCharacter.Proposals[i].Code))
                        {
                            inputCharacter.Proposals.RemoveAt(i);
                            // Stepping back keeps the index on the proposal that shifted into the
                            // removed slot, so two rejected codes in a row are both removed.
                            i--;
                        }
                    }
                    // After removing all danger characters the list can be empty. In this case mark it as invalid,
                    // i.e. Code == '\0'
                    if (inputCharacter.Proposals.Count == 0)
                    {
                        // A character is rejected only when no proposals are left. Otherwise its
                        // remaining proposals stay as they are and it is not added to the
                        // statistics.
                        inputCharacter.MakeToReject();
                        return;
                    }
                }
                else if (Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(firstCharacterProposal.Code))
                {
                    // The dictionary groups characters by their displayed code, so each suspicious
                    // code gets one translation shared by every character that shows it.
                    if (suspiciousCodesToCharacters.ContainsKey(firstCharacterProposal.Code))
                    {
                        suspiciousCodesToCharacters[firstCharacterProposal.Code].Add(inputCharacter);
                        return;
                    }
                    else
                    {
                        var charList = new List<Character>();
                        charList.Add(inputCharacter);
                        suspiciousCodesToCharacters.Add(firstCharacterProposal.Code, charList);
                    }
                }
            }
        }

        private Dictionary<char, char> EvaluateSuspiciousCodeStatistics(Dictionary<char, List<Character>> suspiciousCodesToCharacters)
        {
            var finalTranslator = new Dictionary<char, char>();
            foreach (var suspCode in suspiciousCodesToCharacters.Keys)
            {
                var charList = suspiciousCodesToCharacters[suspCode];
                // Gather alternatives from the found characters:
                var alternativeFrequencyList = new Dictionary<char, int>();

                foreach (var ch in charList)
                {
                    foreach (var prop in ch.Proposals)
                    {
                        // Only trusted alternatives are counted. The suspicious code itself and
                        // other replaceable codes never become a translation target. Each
                        // character adds one vote per matching proposal, so a code listed twice in
                        // one character counts twice.
                        if (prop.Code != suspCode && !Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(prop.Code))
                        {
                            if (alternativeFrequencyList.ContainsKey(prop.Code))
                            {
                                alternativeFrequencyList[prop.Code]++;
                            }
                            else
                            {
                                alternativeFrequencyList.Add(prop.Code, 1);
                            }
                        }
                    }
                }

                //find most frequent entry
                char maxChar = FindMostFrequentEntry(alternativeFrequencyList);

                //save the final translation of the suspicios code to the valid code:
                finalTranslator.Add(suspCode, maxChar);
            }
            return finalTranslator;
        }

        private char FindMostFrequentEntry(Dictionary<char, int> altDict)
        {
            // When no alternative was counted, the result stays '\0', and every character with
            // that code is rejected later.
            char maxChar = FoundNothing;
            int maxVal = -1;
            foreach (var e in altDict.Keys)
            {
                // A strict greater-than keeps the first key reached on a tie, so the winner
                // depends on the dictionary's enumeration order. For example, counts {'a':2,
                // 'o':2} give whichever key is enumerated first.
                if (altDict[e] > maxVal)
                {
                    maxVal = altDict[e];
                    maxChar = e;
                }
            }
            return maxChar;
        }

        private static void ReplaceSuspiciousCodes(Dictionary<char, List<Character>> codeCharListDictionary, Dictionary<char, char> finalTranslator)
        {
            foreach (var key in codeCharListDictionary.Keys)
            {
                char bestReplacement = finalTranslator[key];
                foreach (var character in codeCharListDictionary[key])
                {
                    if (character.Proposals.Count<1)
                    {
                        // Characters stored in the statistics always had at least one proposal.
                        // Both checks throw instead of guessing when that proposal or its font
                        // data is missing.
                        throw new System.IndexOutOfRangeException();
                    }
                    var fontPropertyList = character.Proposals[0].FontProperties;
                    if (character.Proposals[0].FontProperties == null || character.Proposals[0].FontProperties.Count < 1)
                    {
                        throw new System.IndexOutOfRangeException();
                    }
                    // Style and size come from the first font property of the displayed proposal,
                    // so the replacement keeps the visual size of the suspicious glyph.
                    FontStyle origStyle = fontPropertyList[0].FontStyle;
                    int origSize = fontPropertyList[0].FontSize;

                    if (bestReplacement != '\0')
                    {
                        ReplaceSuspiciousCodeWithBestAlternativeAndAssignSuitableFontFamily(bestReplacement, character, origStyle, origSize);
                    }
                    else
                    {
                        character.MakeToReject();
                    }
                }
            }
        }

        private const int ReplacementConfidence = 128;
        private static void ReplaceSuspiciousCodeWithBestAlternativeAndAssignSuitableFontFamily(char bestReplacement, Character character, FontStyle origStyle, int origSize)
        {
            int propCount = character.Proposals.Count;
            // The default confidence is used only when no proposal after the first is trusted.
            // Otherwise the first trusted alternative lends its total confidence, for example 200
            // instead of 128.
            int conf = ReplacementConfidence;
            //try to get the confidence of the first non-suspicious alternative and use it for bestReplacement, otherwise use default confidence
            for (int i = 1; i < propCount; i++)
                if (Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(character.Proposals[i].Code) == false)
                {
                    conf = character.Proposals[i].GetTotalConfidence();
                    break;
                }

            //Storage for the globally available character proposals
            var altList = new List<CharacterProposal>();
            // Proposals are removed from the end so the indexes left to remove do not shift. Only
            // index 0 remains after the loop.
            while (character.Proposals.Count > 1)
            {
                int last = character.Proposals.Count-1;
                if ((Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(character.Proposals[last].Code) == false) && (character.Proposals[last].Code != bestReplacement))
                {
                    // The best replacement is left out here because it is added again as the new
                    // first proposal, so it does not appear twice.
                    altList.Add(character.Proposals[last]);
                }
                character.RemoveChild(last);
            }
            // Why removing the last would have been a bug: the proposal "could have been replaced" would have been removed 
            character.RemoveChild(0);

            // Add exchanged character:
            var fSource = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenCharacter(bestReplacement, _languages, false);
            // Any font other than the standard serif family is treated as locally available; only
            // that family is marked as embedded from the pool.
            var fontSource = fSource != FontFamily.SerifStd ? FontSource.LOCALLY_AVAILABLE : FontSource.POOL_EMBEDDED;
            var prop = new CharacterProposal(bestReplacement, Source.V_FROM_REPLACEMENT, new CodeConfidence(conf), new FontProperty(fSource, origStyle, origSize), fontSource);
            character.AddChild(prop);

            // Add the alternatives
            int altCount = altList.Count;
            for (int i = 0; i < altCount; i++)
            {
                var alt = altList[i];
                // Each kept alternative is re-added one point lower so it ranks below its old
                // value. It is added after the replacement, in reverse of its original order
                // because the list was emptied from the end.
                var altProp = new CharacterProposal(alt.Code, alt.CodeSource, new CodeConfidence(alt.CodeConfidence.GetTotalConfidence() - 1), alt.FontProperties, alt.FontSource);
                character.AddChild(altProp);
            }
        }

        private static void RemoveSuspiciousCodes(Document doc)
        {
            foreach (var page in doc.Pages)
            {
                foreach (var block in page.Blocks)
                {
                    var textBlock = block as TextBlock;
                    if (textBlock != null)
                    {
                        foreach (var tLine in textBlock.TextLines)
                        {
                            foreach (var tLineSegment in tLine.TextLineSegments)
                            {
                                foreach (var character in tLineSegment.Characters)
                                {
                                    // A character with no proposals has no code to check and is
                                    // left as it is.
                                    if (character.Proposals.Count < 1)
                                        continue;
                                    var firstCharacterProposal = character.Proposals[0];
                                    var firstElementShouldBeRejected = false;
                                    if (Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeRejected(firstCharacterProposal.Code))
                                    {
                                        firstElementShouldBeRejected = true;
                                    }
                                    else if(Rules.UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced(firstCharacterProposal.Code))
                                    {
                                        // Without recognition detail, a code that should be
                                        // replaced cannot be unified with an alternative, so it is
                                        // rejected like a rejected code.
                                        firstElementShouldBeRejected = true;
                                    }
                                    if (firstElementShouldBeRejected)
                                    {
                                        character.MakeToReject();
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        private static void ReorderProposals(char bestReplacement, Character character, int confOfBestValidAlt, int posOfBestReplacement)
        {

            //Prepare objects for belief dictionaries and listfor temporary storage of suspicious alternatives
            var fPList = new List<IFontProperty>();
            var prop = new CharacterProposal(bestReplacement, Source.OCR, new CodeConfidence(confOfBestValidAlt), fPList, FontSource.UNKNOWN);

            //add the best valid alternative as a directly belonging proposal to the character and remove whatever was there before or remove the bad alternative otherwise
            character.AddChild(prop);
            if (posOfBestReplacement != -1) // an alternative was found and placed at the beginning, thus remove it at the other position
                character.RemoveChild(posOfBestReplacement);

            //remove all remaining alternatives and store them for later reinsertion to the end of the list as suspicious alternatives
            var suspiciousProposalList = new List<CharacterProposal>();
            // This empties the whole list, including the proposal just added, so every proposal is
            // re-added below with its confidence lowered by one.
            while (character.Proposals.Count > 0)
            {
                suspiciousProposalList.Add(character.Proposals[character.Proposals.Count - 1]);
                character.RemoveChild(character.Proposals.Count - 1);
            }

            //re-insert the bad alternative at the bottom of the list
            for (int i = 0; i < suspiciousProposalList.Count; i++)
            {
                var suspiciousProposal = suspiciousProposalList[i];
                var newProp = new CharacterProposal(suspiciousProposal.Code, suspiciousProposal.CodeSource, new CodeConfidence(suspiciousProposal.CodeConfidence.GetTotalConfidence() - 1), suspiciousProposal.FontProperties, FontSource.UNKNOWN);//lower the confidence of these symbols slightly to express, that they are less likely than the best alternative
                character.AddChild(newProp);
            }
        }
    }

}
