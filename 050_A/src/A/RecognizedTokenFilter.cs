namespace A
{
    using ImageGear.Core;
    using ImageGear.OCR;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Methods for filtering recognized tokens.
    /// </summary>
    static class RecognizedTokenFilter
    {
        ///////////////////////////////////////////////////////////////
        //    Character Filtering and Dictionary Filtering methods
        ///////////////////////////////////////////////////////////////

        /// <summary>
        /// Filters characters from the specified Tokens with the specified filter settings.
        /// </summary>
        public static RecognitionResult Filter(ImGearOCRFilter iGFilter, string iGPlusFilter,
              List<string> iGDictionary, RecognitionResult iTokens)
        {
            // If default filter only, just return the tokens.
            if (iGFilter == ImGearOCRFilter.DEFAULT)
            {
                // This compares to the empty literal, so a null plus string does not take this
                // early return and goes on to build a matcher.
                if (iGPlusFilter == "")
                {
                    // Count is read directly, so a null dictionary throws here when the filter is
                    // DEFAULT and the plus string is empty.
                    if (iGDictionary.Count == 0)
                    {
                        // Returns the caller's own instance rather than a clone, so changes to the
                        // result also change the input.
                        return (iTokens);
                    }
                }
            }

            // Create a new list for filtered characters and clone preserving timing.
            // Instead of using a group of Filters, Matchers are used. Each Matcher
            // has the same method to be used anywhere in the following Supertoken
            // structures.
            MTD<PTD> theMatcher = RecognizedTokenFilter.CreateMatcher(iGFilter, iGPlusFilter, iGDictionary);
            // The clone keeps the top-level token data, and only its major-group list is rebuilt
            // below.
            RecognitionResult cloneToken = iTokens.Clone();
            // The list is emptied so it can be refilled in the same order as the source groups.
            cloneToken.P.Clear();                   // This make the filtered result empty.

            // Filter chracter based on theFilter
            foreach (RecognizedRegion theMajor in iTokens.P)
            {
                // Create a new Major Group and add it to theFilteredToken
                // This Major Group will be filled with filtered Minor Group.
                RecognizedRegion aMajor = new RecognizedRegion();
                // First level down
                foreach (RecognizedParagraph theMinor in theMajor.I)
                {
                    // Groups are always added even when every character inside them is rejected,
                    // so the nesting and counts of groups stay as in the input and only leaf
                    // characters drop out.
                    RecognizedParagraph aMinor = new RecognizedParagraph();
                    // Second level down.
                    foreach (RecognizedLine theSmall in theMinor.I)
                    {
                        RecognizedLine aSmall = new RecognizedLine();
                        // Next level down. Character.           
                        foreach (CharacterRun theCharacter in theSmall.I)
                        {
                            CharacterRun aCharacter = new CharacterRun();
                            // Last level - Character token.
                            foreach (CharacterBox iOCRCharacter in theCharacter.Y)
                            {
                                CharacterBox character = iOCRCharacter;

                                // Is IpcCharacter filtered?
                                PTD IpcCharacter = new CharacterToken(character);
                                // A character is kept when any active matcher accepts it; with no
                                // active matchers every character is kept.
                                if (theMatcher.E(IpcCharacter))
                                {
                                    // Yes. add it to filtered list of tokens.
                                    aCharacter.Y.Add(character);
                                }
                            }
                            aSmall.I.Add(aCharacter);
                        }
                        aMinor.I.Add(aSmall);
                    }
                    aMajor.I.Add(aMinor);
                }
                cloneToken.P.Add(aMajor);
            }

            // Return Accepted Filtered Tokens.
            return (cloneToken);
        }

        private class CharacterToken : PTD
        {
            private CharacterBox mTrampoline;
            internal CharacterToken(CharacterBox iGCharacter)
            {
                this.IpcCharacter = iGCharacter;
            }

            private CharacterBox IpcCharacter
            {
                get { return (this.mTrampoline); }
                set { this.mTrampoline = value; }
            }

            public char B()
            {
                // Matching works on the single char that VUD.B returns for the character's U
                // value.
                return (VUD.B(IpcCharacter.RtUtf8));
            }
        }

        /// <summary>
        /// Returns a Matcher from the character filter and the dictionary filter.
        /// </summary>
        internal static MTD<PTD> CreateMatcher(ImGearOCRFilter iGOCRFilter, String iGPlus, 
                List<String> iGDictionary)
        {
            // Analyze the Filter Set and Create a list of individual filters....
            List<MTD<PTD>> theFilters = new List<MTD<PTD>>();

            // Each flag bit adds one matcher. They are joined by AnyOfMatcher with OR, so setting more bits
            // keeps more characters, not fewer.
            if ((iGOCRFilter & ImGearOCRFilter.DIGIT) != 0)
            {
                theFilters.Add(new DigitMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.UPPERCASE) != 0)
            {
                theFilters.Add(new UppercaseMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.LOWERCASE) != 0)
            {
                theFilters.Add(new LowercaseMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.PUNCTUATION) != 0)
            {
                theFilters.Add(new PunctuationMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.SPACE) != 0)
            {
                theFilters.Add(new WhiteSpaceMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.MISCELLANEOUS) != 0)
            {
                theFilters.Add(new SymbolMatcher());
            }

            if ((iGOCRFilter & ImGearOCRFilter.PLUS) != 0)
            {
                // PLUS with a null or empty string adds no matcher. If PLUS is the only bit set,
                // the matcher list is empty and every character passes.
                if (!String.IsNullOrEmpty(iGPlus))
                {
                    theFilters.Add(new PlusCharacterMatcher(iGPlus));
                }
            }

            if ((iGOCRFilter & ImGearOCRFilter.USER_DICT) != 0)
            {
                // USER_DICT is checked here with a flag test, separately from the dictionary count
                // checked in Filter.
                theFilters.Add(new DictionaryCharacterMatcher(iGDictionary));
            }

            // The combined matcher accepts a character if any one of the matchers accepts it.
            return (new AnyOfMatcher<PTD>(theFilters));
        }
    }
}
