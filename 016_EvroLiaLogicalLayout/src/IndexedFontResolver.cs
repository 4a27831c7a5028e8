using System;
using System.Collections.Generic;

using EvroLia.DocumentObjects;
using EvroLia.CharacterSetTools;
using EvroLia.Messaging;



namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// An object of this class processes IndexedFonts for the current document.
    /// For credible OCR information different prerequisites hold compared to pure eText documents:
    /// 1) OCR processing does not manage to assign a unique indexed font for each PDF character
    /// 2) Codes found by the OCR engine are not always correct
    /// 3) PitchStatistics are available only for OCR processed documents
    /// 
    /// 
    /// This class is supposed to be called after all adjustments have been made on paragraph level and before any font processing has
    /// been undertaken
    /// </summary>
    public class IndexedFontResolver
    {
        /// <summary>
        /// This maps pdf indexedFonts to frequency statistics for OCR processed documents in which each PDF indexed font is counted 
        /// for each font family which has been mentioned as OCR contribution.
        /// </summary>
        private Dictionary<FontFamily, Dictionary<FontFamily, ulong>> _indexedFontToFontNameStatistics;
        /// <summary>
        /// Holds the indexedFonts and the number of unique PDF contributions for OCR processed documents.
        /// </summary>
        private Dictionary<FontFamily, ulong> _uniquePDFCharactersWithGivenIndexedFont;
        /// <summary>
        /// This maps pdf indexedFonts to a counter of pitch occurrences for OCR processed documents 
        /// </summary>
        private Dictionary<FontFamily, ulong> _indexedFontToPitchStatistics;
        /// <summary>
        /// Has the same number as _uniquePDFCharactersWithGivenIndexedFont but counts only the synchronized character occurrences, 
        /// i.e. those which have as PDF code proposal also an OCR proposal sharing the same code.
        /// </summary>
        private Dictionary<FontFamily, ulong> _synchronizedUniquePDFCharactersWithGivenIndexedFont;
        /// <summary>
        /// This maps pDf indexedFonts to the characterSet of all character codes
        /// </summary>
        private Dictionary<FontFamily, CharacterSet> _fontIndexToCharacterSet;


        /// <summary>
        /// This maps pdf indexedFonts to known fonts and is filled during processing
        /// </summary>
        private Dictionary<FontFamily, FontPlusSource> _indexedFontToKnownFont = new Dictionary<FontFamily, FontPlusSource>();

        /// <summary>
        /// Minimum share of the most frequent OCR font among all synchronized proposals for a certain result.
        /// </summary>
        private const double TotalThreshold = 0.1;
        /// <summary>
        /// Contains the languages to be used for finding character set related libraries
        /// </summary>
        private List<Language> _languages = new List<Language>();


        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="languages">The user languages to be used for character set related processing</param>
        public IndexedFontResolver(List<Language> languages)
        {
            // All statistics maps start empty and accumulate across GenerateStatistics calls until
            // ResetStatistics clears them.
            this._indexedFontToFontNameStatistics = new Dictionary<FontFamily, Dictionary<FontFamily, ulong>>();
            this._uniquePDFCharactersWithGivenIndexedFont = new Dictionary<FontFamily, ulong>();
            this._indexedFontToPitchStatistics = new Dictionary<FontFamily, ulong>();
            this._synchronizedUniquePDFCharactersWithGivenIndexedFont = new Dictionary<FontFamily, ulong>();
            this._fontIndexToCharacterSet = new Dictionary<FontFamily, CharacterSet>();

            this._languages = languages;
        }

        /// <summary>
        /// This method performs the calculation of the final indexed font for each character of each textblock of the document.
        /// In the case that OCR data is available the indexed font is determined by comparing the PDF indexedFont contributions
        /// with the OCR contributions. In the case that pure eText is available a character set is analysed and then a font
        /// that supports this character set without containing unknown characters is selected.
        /// </summary>
        /// <param name="doc">Document to be processed</param>
        /// <param name="withOCRVote">true if ocr data is available.</param>
        public void ProcessIndexedFonts(Document doc, bool withOCRVote = false)
        {
            //process statistics...
            GenerateStatistics(doc, withOCRVote);
            //select best indexedFont based on these statistics
            if (withOCRVote)
                ResolveAllIndexedFonts_CaseOCRInfoAvailable();
            else
                ResolveAllIndexedFonts_CasePureEText();
            //with the resolved indexedFonts switch all machine/indexed fonts to font with real names; assign an OCR source if applicable.
            ResolveCharacterFonts(doc);
        }

        
        /// <summary>
        /// A public method for generating statistics for a given document. In the case that OCR data is available
        /// this data is analysed and frequency counts will be recorded for all related characters. If pure eText
        /// is available then a character set will be reconstructed.
        /// </summary>
        /// <param name="doc">Document to be processed</param>
        /// <param name="withOCRVote">true if ocr data is available</param>
        public void GenerateStatistics(Document doc, bool withOCRVote)
        {
            // Only TextBlocks contribute; other block types are skipped.
            foreach (Page page in doc.Pages)
                foreach (IBlock iblock in page.Blocks)
                {
                    TextBlock block = iblock as TextBlock;
                    if (block != null)
                        foreach (TextLine line in block.TextLines)
                            foreach (TextLineSegment seg in line.TextLineSegments)
                            {
                                // Pitch is decided per segment, so all its characters share the
                                // flag; zero or negative Pitch counts as unpitched.
                                bool pitch = (seg.Pitch > 0);

                                GenerateStatistics(seg.Characters, withOCRVote, pitch);
                            }
                }
        }

        /// <summary>
        /// Public method for generating statistics out of a character list by assuming Pdf data as well as OCR data in
        /// the case OCR data does actually occur.
        /// </summary>
        /// <param name="characters"></param>
        /// <param name="withOCRVote"></param>
        /// <param name="pitch"></param>
        public void GenerateStatistics(List<Character> characters, bool withOCRVote, bool pitch = false)
        {
            // Statistics add to what earlier calls collected and nothing is cleared here, so
            // feeding the same characters twice counts them twice.
            if (withOCRVote)
            {
                foreach (Character character in characters)
                    this.UpdateStatisticsWithCharacterData_CaseOCRInfoAvailable(character, pitch);
            }
            else
            {
                foreach (Character character in characters)
                    UpdateStatisticsWithCharacterData_CasePureEText(character);
            }
        }

        /// <summary>
        /// Main routine for font estimation for OCR processed documents: This routine has to be called after the necessary
        /// statistics have been computed. For each character of each pdf indexedFont for which statistics is available
        /// the best indexed font from OCR contributions is estimated
        /// </summary>
        public Dictionary<FontFamily, FontPlusSource> ResolveAllIndexedFonts_CaseOCRInfoAvailable()
        {

            // Keys here are only indexed fonts seen on characters with a single PDF proposal. A
            // font seen only on characters with several PDF proposals has a character set but no
            // entry, and ResolveCharacterFonts later sets it to Unknown.
            foreach (FontFamily fontIndex in this._indexedFontToFontNameStatistics.Keys)
            {
                // final calculation of the highest frequency named font for a given indexed font
                // Various methods for more sophisticated selection are applied
                // Also controls if the font frequencies are close enough so that a hard decision can be made...
                FontPlusSource knownFont = this.EvaluateFontFrequencyList(fontIndex);
                // add to dictionary
                this._indexedFontToKnownFont.Add(fontIndex, knownFont);
            }

            // Add throws on a key that is already resolved, so this resolution may run only once
            // per resolver.
            return this._indexedFontToKnownFont;
        }

        /// <summary>
        /// Method for resolving fonts with the pure eText approach: The character set for a given indexedFont
        /// is processed in order to find the first font in a given list of fonts capable of supporting such
        /// character set.
        /// </summary>
        public Dictionary<FontFamily, FontPlusSource> ResolveAllIndexedFonts_CasePureEText()
        {
            // Every indexed font that has a character set gets an entry here. A font that no
            // candidate supports maps to Unknown with source Unknown_Default.
            foreach (FontFamily indexedFont in this._fontIndexToCharacterSet.Keys)
            {
                // character set processing...
                // private use area will not be utilized for this task, since all codes which would profit from Arial/TNR font based icons are lost.
                FontFamily font = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenCharSet(
                    this._fontIndexToCharacterSet[indexedFont], this._languages, false);
                FontSource fontSource = (font == FontFamily.Unknown) ? FontSource.Unknown_Default : FontSource.EText;
                var fontPlusSource = new FontPlusSource(font, fontSource);
                // add to dictionary
                this._indexedFontToKnownFont.Add(indexedFont, fontPlusSource);
            }

            return this._indexedFontToKnownFont;
        }

        /// <summary>
        /// Method for resetting all statistics. This method should not be deleted because it is needed for certain
        /// debugging purposes.
        /// </summary>
        public void ResetStatistics()
        {
            // Only the gathered statistics are cleared; resolutions already stored in
            // _indexedFontToKnownFont stay.
            this._fontIndexToCharacterSet.Clear();
            this._indexedFontToFontNameStatistics.Clear();
            this._indexedFontToPitchStatistics.Clear();
            this._synchronizedUniquePDFCharactersWithGivenIndexedFont.Clear();
            this._uniquePDFCharactersWithGivenIndexedFont.Clear();
        }
        /// <summary>
        /// Main subroutine for updating statistics by taking OCR data into account
        /// </summary>
        /// <param name="character">Input Character.</param>
        /// <param name="pitch">Indicates, if the pitch variable of the character's TextLineSegment was > 0.</param>
        private void UpdateStatisticsWithCharacterData_CaseOCRInfoAvailable(Character character, bool pitch)
        {
            // special prerequisite: some characters have no proposals because they are unreadable (solid black rectangle)..
            var numberOfPDFProposals = character.GetNumberOfProposalsOfSource(Source.PDF);
            // Characters with no PDF proposal, such as unreadable ones, fall through both branches
            // and are ignored.
            if (numberOfPDFProposals == 1)
            {
                CharacterProposal pdfProposal = character.GetBestProposalOfSource(Source.PDF);

                // An empty font list is treated as a data error and raised as a Hint rather than
                // skipped.
                if (pdfProposal.FontProperties.Count == 0)
                    throw new Hint(HintType.IndexOutOfRange_VariableShouldNotBeEmpty_SeeStacktrace);
                FontFamily PDFFontFamily = pdfProposal.FontProperties[0].FontFamily;

                // only indexedFonts can be processed properly, unicode charpos will be determined by the OCR engine, detour 1 not possible
                if (!FontFamilyHelper.IsIndexedMachineFont(PDFFontFamily))
                    return;

                // update from now on can be classified into 
                //  - statistics for unique PDF infos (character.GetNumberOfProposalsOfSource(Source.Pdf) == 1)
                //  - statistics for OCR-processed (character.GetNumberOfProposalsOfSource(Source.Pdf) > 1)
                ProcessIndexedMachineFontOfUniquePDFProposal(character, pitch, pdfProposal, PDFFontFamily);
            }
            else if (numberOfPDFProposals > 1)
            {
                // in this case no direct pitch update is needed...
                CharacterProposal pdfProposal = character.GetBestProposalOfSource(Source.PDF);
                // With several PDF proposals only the best one contributes its code to the
                // character set. No unique count, pitch count or OCR vote is recorded, so such
                // characters never create a name-statistics entry.
                if (pdfProposal.FontProperties.Count == 0)
                    throw new Hint(HintType.IndexOutOfRange_VariableShouldNotBeEmpty_SeeStacktrace);
                FontFamily PDFFontFamily = pdfProposal.FontProperties[0].FontFamily;
                if (FontFamilyHelper.IsIndexedMachineFont(PDFFontFamily))
                    AddPDFProposalToFontSpecificCodeCollection(PDFFontFamily, pdfProposal);
            }
        }

        /// <summary>
        /// Attention: we don't write PDF font info here because PDF reports also unicode fonts...
        /// 
        /// </summary>
        /// <param name="character"></param>
        /// <param name="pitch"></param>
        /// <param name="pdfProposal"></param>
        /// <param name="PDFFontFamily"></param>
        private void ProcessIndexedMachineFontOfUniquePDFProposal(Character character, bool pitch, CharacterProposal pdfProposal, FontFamily PDFFontFamily)
        {
            // manage  pdfIndexedFont key
            if (this._uniquePDFCharactersWithGivenIndexedFont.ContainsKey(PDFFontFamily))
            {
                // This count and the pitch count grow together in this method, so the pitch count
                // can never exceed it; TryToFindCertainBestFont relies on that when subtracting
                // the two unsigned values.
                this._uniquePDFCharactersWithGivenIndexedFont[PDFFontFamily]++;
            }
            else
            {
                this._uniquePDFCharactersWithGivenIndexedFont.Add(PDFFontFamily, 1);
            }
            // PDF V: pitch
            if (pitch)
                if (this._indexedFontToPitchStatistics.ContainsKey(PDFFontFamily))
                {
                    this._indexedFontToPitchStatistics[PDFFontFamily]++;
                }
                else
                {
                    this._indexedFontToPitchStatistics.Add(PDFFontFamily, 1);
                }

            // OCR V: Process each proposal of each character..
            // process all character proposals
            
            foreach (CharacterProposal codeProposal in character.Proposals)
            {
                // The PDF proposal's code goes into the character set, which the resolution step
                // later reads by this same key without checking for it.
                if (codeProposal.CodeSource == Source.PDF)
                {
                    // Character processing
                    this.AddPDFProposalToFontSpecificCodeCollection(PDFFontFamily, codeProposal);
                }
                else
                {
                    // OCR processing
                    this.ProcessNonPDFProposal(pdfProposal, PDFFontFamily, codeProposal);
                }
            }
            // initialize _indexedFontToFontNameStatistics IRREGARDLESS of availability of any OCR contributions
            // One Source.Unknown_Default should suffice for lack of OCR infos..
            if (!this._indexedFontToFontNameStatistics.ContainsKey(PDFFontFamily))
            {
                // The dummy Unknown vote gives the font a key even when no OCR proposal matched
                // its code, so the OCR resolution loop still visits it. It is added only when no
                // matching OCR proposal created the entry first.
                var dummyDict = new Dictionary<FontFamily, ulong>();
                dummyDict.Add(FontFamily.Unknown, 1);
                this._indexedFontToFontNameStatistics.Add(PDFFontFamily, dummyDict);
            }
        }

        /// <summary>
        /// This routine collects characters in font-specific code collections. The collections are intended to be used for resolving
        /// the indexed font after statistical analysis is completed.
        /// </summary>
        /// <param name="PDFFontFamily">Indexed Font</param>
        /// <param name="codeProposal">Character proposal to be analysed</param>
        private void AddPDFProposalToFontSpecificCodeCollection(FontFamily PDFFontFamily, CharacterProposal codeProposal)
        {
            // in case of PDF the Characterset is actually calculated of all unique code
            // however this charset may contain also icon/graphic code such as Webding/Symbol fonts integration
            if (this._fontIndexToCharacterSet.ContainsKey(PDFFontFamily))
            {
                this._fontIndexToCharacterSet[PDFFontFamily].Add(codeProposal.Code);
            }
            else
            {
                // The first code seen for a font creates its set; later codes are added to it.
                var set = new CharacterSet(codeProposal.Code, codeProposal.Code);
                this._fontIndexToCharacterSet.Add(PDFFontFamily, set);
            }
        }


        /// <summary>
        /// Records OCR font votes for an indexed font. An OCR proposal whose code differs from the
        /// PDF proposal is ignored entirely. Each matching proposal raises the synchronized count
        /// by one and casts one vote per usable font property, so one character can vote for
        /// several fonts.
        /// </summary>
        private void ProcessNonPDFProposal(CharacterProposal associatedPdfProposal, FontFamily PDFFontFamily, CharacterProposal codeProposal)
        {
            // only codes are taken: i.e., if there are different codes within a single character, only the OCR proposal
            // with the same code will be used for statistics
            if (associatedPdfProposal.Code != codeProposal.Code)
                return;

            if (this._synchronizedUniquePDFCharactersWithGivenIndexedFont.ContainsKey(PDFFontFamily))
            {
                this._synchronizedUniquePDFCharactersWithGivenIndexedFont[PDFFontFamily]++;
            }
            else
            {
                this._synchronizedUniquePDFCharactersWithGivenIndexedFont.Add(PDFFontFamily, 1);
            }

            // initialize _indexedFontToFontNameStatistics
            if (!this._indexedFontToFontNameStatistics.ContainsKey(PDFFontFamily))
            {
                // Created empty so votes can be added; if every OCR font turns out useless it
                // stays empty, and the caller then does not add the dummy Unknown vote.
                Dictionary<FontFamily, ulong> dummyDict = new Dictionary<FontFamily, ulong>();
                this._indexedFontToFontNameStatistics.Add(PDFFontFamily, dummyDict);
            }

            // do NOT cumulate FontSource in statistics - this could really disrupt results...

            // get the font name of the OCR proposal
            foreach (IFontProperty fontPropertyOCR in codeProposal.FontProperties)
            {
                FontFamily fontFamilyOCR              = fontPropertyOCR.FontFamily;
                bool isUselessOCRFont         = IsUselessOCRFont(fontFamilyOCR);

                if (isUselessOCRFont)
                    continue;
                // do NOT write unknown fonts as well as handwriting fonts into the statistics...

                // add the name of the font to the statistics of the indexedFont
                var dic_FontFamilyToFrequencyCount = this._indexedFontToFontNameStatistics[PDFFontFamily];
                if (dic_FontFamilyToFrequencyCount.ContainsKey(fontFamilyOCR))
                {
                    dic_FontFamilyToFrequencyCount[fontFamilyOCR]++;
                }
                else
                {
                    dic_FontFamilyToFrequencyCount.Add(fontFamilyOCR, 1);
                }
            }
        }

        /// <summary>
        /// Handwriting, Unknown, Default and a zero enum value never count as votes.
        /// </summary>
        private static bool IsUselessOCRFont(FontFamily OCRFontFamily)
        {
            bool isUselessOCRFont = false;
            if (FontFamilyHelper.IsHandwriting(OCRFontFamily))
            {
                // do NOT write unknown fonts as well as handwriting fonts into the statistics...
                isUselessOCRFont = true;
            }
            else if ((OCRFontFamily == FontFamily.Unknown)
                || ((ushort)OCRFontFamily == 0)
                || (OCRFontFamily == FontFamily.Default)
            )
            {
                isUselessOCRFont = true;
            }
            return isUselessOCRFont;
        }

        /// <summary>
        /// Main subroutine for updating statistics without taking OCR data into account
        /// The character set underlying an indexedFont of a character is enriched by the unicode content of the 
        /// character.
        /// Basically all characters which consist of a single code, no OCR support and are written by an indexed font are taken.
        /// </summary>
        /// <param name="character">Character to be processed.</param>
        private void UpdateStatisticsWithCharacterData_CasePureEText(Character character)
        {
            // for pure eText each character has exactly one proposal
            if (character.Proposals.Count != 1)
                throw new Hint(HintType.IndexOutOfRange_VariableShouldNotBeEmpty_SeeStacktrace);

            // Index 0 is the only proposal. Characters with more or fewer proposals, or with other
            // than one font property, raise a Hint instead of being counted.
            CharacterProposal pdfProposal = character.Proposals[0];

            if (pdfProposal.FontProperties.Count != 1)
                throw new Hint(HintType.IndexOutOfRange_VariableShouldNotBeEmpty_SeeStacktrace);

            FontFamily PDFFontFamily = pdfProposal.FontProperties[0].FontFamily;

            // only indexedFonts can be processed properly...
            if (!FontFamilyHelper.IsIndexedMachineFont(PDFFontFamily))
                return;

            this.AddPDFProposalToFontSpecificCodeCollection(PDFFontFamily, pdfProposal);
        }



        /// <summary>
        /// Auxiliary method for the estimation of a font based on the font statistics gathered from all OCR information.
        /// For each PDF indexedFont separately the highest frequency statistics allows us to select a font with OCR information.
        /// </summary>
        /// <param name="indexedFont">indexed font to be estimated from Font name statistics</param>
        /// <returns></returns>
        private FontPlusSource EvaluateFontFrequencyList(FontFamily indexedFont)
        {
            FontPlusSource fontPlusSource;

            // first sort the list of font - look for the highest frequency
            var list = this._indexedFontToFontNameStatistics[indexedFont];
            var sortedList = new List<KeyValuePair<FontFamily, ulong>>();
            // The indexer above throws for a missing key, but this method is only called with keys
            // of the statistics map.
            if (list != null)
                this.SortFontFrequencyList(list, ref sortedList);


            // Only the chosen font and source are returned; the certainty flag is not consulted
            // here.
            this.TryToFindCertainBestFont(indexedFont, sortedList, out fontPlusSource);


            return fontPlusSource;

        }

        /// <summary>
        /// Sorting routine for statistically sorting a list of FontFamilies in case we find no clear certain maximum of all frequencies.
        /// This method is needed by EvaluateFontFrequencyList.
        /// </summary>
        /// <param name="inputList">Font frequency statistics</param>
        /// <param name="outputList">Font frequencies sorted by descending frequency</param>
        private void SortFontFrequencyList(Dictionary<FontFamily, ulong> inputList,
            ref List<KeyValuePair<FontFamily, ulong>> outputList)
        {
            // Copies into a new list and bubble-sorts by descending count. Swaps happen only on a
            // strictly larger count, so equal counts keep their enumeration order. Example:
            // enumerated as A:2, B:5, C:2, the list becomes B:5, A:2, C:2.
            outputList = new List<KeyValuePair<FontFamily, ulong>>();

            foreach (var pair in inputList)
                outputList.Add(pair);

            bool redo;
            int loopMaximum;
            redo = true;
            loopMaximum = outputList.Count;
            // Passes repeat until one makes no swap; an empty or single-entry list finishes after
            // one pass.
            while (redo)
            {
                redo = false;
                for (int i = 0; i < loopMaximum - 1; i++)
                {
                    if (outputList[i + 1].Value > outputList[i].Value)
                    {
                        KeyValuePair<FontFamily, ulong> dummy = outputList[i];
                        outputList[i] = outputList[i + 1];
                        outputList[i + 1] = dummy;
                        redo = true;
                    }
                }
            }
        }

        /// <summary>
        /// This method analyses the main statistic contribution for each indexed font and determines the certainty corresponding to available OCR data.
        /// In the case that there is no such certainty to be had, it returns false and performs an auxiliary selection routine.
        /// </summary>
        /// <param name="indexedFont">Font in question.</param>
        /// <param name="frequencyList">List of font frequencies (output of the statistics analysis engine).</param>
        /// <param name="fontPlusSource">Chosen font and its source.</param>
        /// <returns>True iff we can resolve the given indexed font with certainty.</returns>
        private bool TryToFindCertainBestFont(FontFamily indexedFont, List<KeyValuePair<FontFamily, ulong>> frequencyList, out FontPlusSource fontPlusSource)
        {
            // Starts as Unknown with Unknown_Default, so the fallback keeps that source when no
            // font supports the character set.
            fontPlusSource = new FontPlusSource(FontFamily.Unknown, FontSource.Unknown_Default);
            bool pitch = false;
            bool hasCertainResult = true;
            
            // evaluate pitch statistics
            if ((this._uniquePDFCharactersWithGivenIndexedFont.ContainsKey(indexedFont))
                && (this._indexedFontToPitchStatistics.ContainsKey(indexedFont)))
            {
                // Pitch wins only by strict majority of single-PDF characters: 7 pitched of 10
                // gives 7 > 3 and true, while 5 of 10 gives false. If either count is missing,
                // pitch stays false.
                ulong indexedFontPitch = this._indexedFontToPitchStatistics[indexedFont];
                ulong indexedFontNotPitch
                    = this._uniquePDFCharactersWithGivenIndexedFont[indexedFont] - indexedFontPitch;

                pitch = (indexedFontPitch > indexedFontNotPitch);
            }


            // evaluate character set statistics 
            // if so far there is no font with OCR statistics, we try to find the first one 
            // that supports the underlying character set
            bool extremeCorpografticFont = false;
            // An empty list, or a top entry not known by name, sends the font straight to the
            // character-set lookup, and the result is reported as uncertain.
            if (frequencyList == null || frequencyList.Count == 0)
                extremeCorpografticFont = true;
            else if (!FontFamilyHelper.IsMachineFontKnownByName(frequencyList[0].Key))
                extremeCorpografticFont = true;
            if (extremeCorpografticFont)
            {
                FontFamily font = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenCharSet(
                    this._fontIndexToCharacterSet[indexedFont], this._languages, pitch);
                fontPlusSource.FontFamily = font;
                if (font != FontFamily.Unknown)
                    fontPlusSource.FontSource = FontSource.EText;
                hasCertainResult = false;
                return hasCertainResult;
            }

            // if there is a FontName with OCR statistics, we access it...
            hasCertainResult = this.TryToFindCertainBestFontFromOCRSuggestions(indexedFont, frequencyList, ref fontPlusSource, pitch);

            return hasCertainResult;
        }

        /// <summary>
        /// This method analyses the main statistic contribution for each indexed font and determines the certainty corresponding to available OCR data.
        /// In the case that there is no such certainty to be had, it returns false and performs an auxiliary selection routine.
        /// </summary>
        /// <param name="indexedFont">Font in question.</param>
        /// <param name="frequencyList">List of font frequencies (output of the statistics analysis engine).</param>
        /// <param name="fontPlusSource">Chosen font and its source.</param>
        /// <param name="pitch">Indicates, if the line, the character is located in, has pitch.</param>
        /// <returns>True iff we can resolve the given indexed font with certainty.</returns>
        private bool TryToFindCertainBestFontFromOCRSuggestions(FontFamily indexedFont,
            List<KeyValuePair<FontFamily, ulong>> frequencyList,
            ref FontPlusSource fontPlusSource, bool pitch)
        {
            // The share of the most frequent font is measured against this total
            ulong totalThreshold = this.GetTotalNumberOfSynchronizedProposals(indexedFont);
            bool supportsCharacterSet = false;
             
            //
            // PART THREE Identify the FontFamily with highest frequency that supports the character set
            bool hasCertainResult = true;
            FontFamily resFontFamily = FontFamily.Default;
            // Fonts are tried in descending vote order. Names not known as machine fonts are
            // skipped, and the first font whose range covers all codes of the indexed font wins
            // with source OCR.
            for (int i = 0; i < frequencyList.Count; i++)
            {
                resFontFamily = frequencyList[i].Key;
                
                if (!FontFamilyHelper.IsMachineFontKnownByName(resFontFamily))
                    continue;

                supportsCharacterSet = InstallationIndependentFontFamilyCharSetChecker.SupportsCharSet(this._fontIndexToCharacterSet[indexedFont], resFontFamily);

                // character set must be in the range of the given font...
                if (supportsCharacterSet)
                {
                    // Certainty needs the first-ranked entry to hold at least 10% of all votes,
                    // including any dummy Unknown vote. Example: 3 of 40 votes gives 0.075, so the
                    // font is still chosen but reported uncertain. The sum includes this entry, so
                    // the divisor is never zero.
                    if (((double)frequencyList[0].Value) / totalThreshold < TotalThreshold)
                        hasCertainResult = false;

                    fontPlusSource.FontFamily = resFontFamily;
                    fontPlusSource.FontSource = FontSource.OCR;
                    break;
                }
            }
            // Reached when no voted font supports the character set, including when every voted
            // name was skipped; the character-set lookup then decides, using the dominant pitch.
            if (!supportsCharacterSet)
            {
                // option1: use pitch statistics - lot of code for not even a single word..
                // option2: use character set statistics
                resFontFamily = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenCharSet(this._fontIndexToCharacterSet[indexedFont], this._languages, pitch);
                fontPlusSource.FontFamily = resFontFamily;
                fontPlusSource.FontSource = (resFontFamily == FontFamily.Unknown) ? FontSource.Unknown_Default : FontSource.EText;
                hasCertainResult = false;
            }
            
            return hasCertainResult;
            
        }



        /// <summary>
        /// This method calculates the total number of synchronized character counts of a given IndexedFont, i.e., 
        /// the number of characters per indexedFont for which both PDF and OCR contributions are available.
        /// </summary>
        /// <param name="indexedFont">Indexed Font in question</param>
        /// <returns>Count of characters with synchronized contribution</returns>
        private ulong GetTotalNumberOfSynchronizedProposals(FontFamily indexedFont)
        {
            // Sums votes rather than characters: a single OCR proposal with two usable font
            // properties adds two. This is the divisor of the certainty share.
            ulong resultCount = 0;
            var fontCountHistogram = this._indexedFontToFontNameStatistics[indexedFont];
            foreach (var fontNameCountPair in fontCountHistogram)
            {
                resultCount = resultCount + fontNameCountPair.Value;
            }

            return resultCount;
        }

        /// <summary>
        /// Generic Routine for Combining PDF with OCR contribution 
        /// </summary>
        /// <param name="doc"></param>
        private void ResolveCharacterFonts(Document doc)
        {
            // Only PDF proposals whose first font is an indexed machine font are rewritten; OCR
            // proposals and named PDF fonts keep their fonts.
            foreach (Page page in doc.Pages)
                foreach (IBlock iblock in page.Blocks)
                {
                    TextBlock block = iblock as TextBlock;
                    if (block != null)
                        foreach (TextLine line in block.TextLines)
                            foreach (TextLineSegment seg in line.TextLineSegments)
                                foreach (Character character in seg.Characters)
                                {
                                    foreach (CharacterProposal codeProposal in character.Proposals) 
                                    {
                                        if (codeProposal.CodeSource == Source.PDF)
                                        {
                                            // TextProcess
                                            if (codeProposal.FontProperties == null || codeProposal.FontProperties.Count == 0)
                                                throw new IndexOutOfRangeException();
                                            // The cast requires the first font property to be a
                                            // FontProperty; another implementation throws
                                            // InvalidCastException.
                                            FontProperty fontProperty = (FontProperty)codeProposal.FontProperties[0];

                                            if (FontFamilyHelper.IsIndexedMachineFont(fontProperty.FontFamily))
                                            {
                                                bool knownFont = false;
                                                // Indexed fonts without a resolution become Unknown
                                                // with source Unknown_Default. In the OCR path, for
                                                // example, fonts seen only on characters with
                                                // several PDF proposals have no resolution.
                                                if (this._indexedFontToKnownFont.ContainsKey(fontProperty.FontFamily))
                                                {
                                                    FontPlusSource newFont = this._indexedFontToKnownFont[fontProperty.FontFamily];
                                                    fontProperty.FontFamily = newFont.FontFamily;
                                                    codeProposal.FontSource = newFont.FontSource;
                                                    knownFont = true;
                                                }

                                                if (!knownFont)
                                                {
                                                    fontProperty.FontFamily = FontFamily.Unknown;
                                                    codeProposal.FontSource = FontSource.Unknown_Default;
                                                }

                                            }

                                        }
                                    }

                                }

                }
        }

    }
}
