using System.Collections.Generic;

using EvroLia.DocumentObjects;
using EvroLia.CharacterSetTools;
using EvroLia.Messaging;

namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// Estimates one TextLine's font. Per-word estimators feed line statistics, and the most
    /// frequent size with the ranked family and style pairs become the line's font properties.
    /// HomogenizeFont then evens out the words against them.
    /// </summary>
    public class LineFontEstimator : IFontEstimator
    {
        /// <summary>
        /// Both thresholds are passed to FontStatistics when ranking family and style pairs in
        /// DetermineRepresentativeFont.
        /// </summary>
        public const float UnknownThreshold = 0.0f;
        public const float RelativeToBestThreshold = 0.0f;

        /// <summary>
        /// Mimimum word percentage confirming evidence of bold font (used for 'emulated bold').
        /// </summary>
        private const double BoldThreshold = 0.4;


        protected TextLine _line;
        protected FontStatistics _fontStatistics;
        protected List<Language> _languages = new List<Language>();
        

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="line">The TextLine this font estimator will process.</param>
        /// <param name="languages">The Languages to be used for CharacterSet related processing.</param>
        public LineFontEstimator(TextLine line, List<Language> languages)
        {
            this._line = line;
            this.LowerLevelEstimators = new List<IFontEstimator>();
            this._languages = languages;
        }

        #region IFontEstimator Members

        public IDocumentObjectWithFont Data
        {
            get
            {
                return this._line;
            }
        }

        public List<IFontEstimator> LowerLevelEstimators
        {
            get;
            set;
        }

        public FontStatistics FontStatistics
        {
            get
            {
                return this._fontStatistics;
            }
        }

        /// <summary>
        /// The method determines the most likely font family of a given textbox.
        /// There are three cases to be distinguished;
        /// 1) Documents where no font information is provided. In this case we report
        /// an "unknown" font and move on; the document has to be subjected to deep 
        /// OCR analysis.
        /// 2) Documents where font information but no corresponding OCR data is provided,
        /// i.e., documents published with "text export"-allowed-permissions. In this case
        /// the fontFamily and associated fontInformation remain unchanged.
        /// 3) OCR-enhanced documents. 
        /// </summary>
        public void DetermineRepresentativeFont()
        {
            this.GenerateFontStatistics();
            // Every ranked family and style pair gets the single most frequent size. Pairs are
            // appended after any properties the line already holds, in ranking order.
            List<KeyValuePair<uint, ulong>> fontFamilyStyleStatistics = this._fontStatistics.GetSortedListOfMostRepresentativeFontFamilyStyles(UnknownThreshold, RelativeToBestThreshold);
            List<KeyValuePair<int, ulong>> fontSizeStatistics = this.FontStatistics.GetFrequencySortedFontSizeList();
            // A line whose words are all font-processed from the PDF contributes no sizes and ends
            // here with a Hint.
            if (fontSizeStatistics == null || fontSizeStatistics.Count == 0)
            {
                throw new Hint(HintType.LineFontEstimator_NoFontInformationAvailableForLine);
            }
            int fontSize = fontSizeStatistics[0].Key;
            foreach (KeyValuePair<uint, ulong> pair in fontFamilyStyleStatistics)
            {
                FontProperty fontProperty = new FontProperty(pair.Key, fontSize);
                this._line.FontProperties.Add(fontProperty);
            }
        }

        /// <summary>
        /// Method that runs the font statistics algorithm on the TextLine associated with this LineFontEstimator; since a TextLine consists of TextLineSegments which
        /// consist of words, this method calls all lower level algorithms with all data.
        /// </summary>
        public void GenerateFontStatistics()
        {
            // Statistics are rebuilt on each call, but estimators are appended to
            // LowerLevelEstimators without clearing, so this runs once per line.
            this._fontStatistics = new FontStatistics();
            foreach (TextLineSegment textlineSegment in this._line.TextLineSegments)
            {
                if (textlineSegment != null)
                {
                    foreach (Word currentWord in textlineSegment.Words)
                    {
                        // Only words not font-processed from the PDF are estimated and counted;
                        // HomogenizeFont later visits exactly these words.
                        if (currentWord.IsNotFontProcessedFromPDFAtAll())
                        {
                            WordFontEstimator wordFontEstimator = new WordFontEstimator(currentWord, this._languages);
                            this.LowerLevelEstimators.Add(wordFontEstimator);
                            // Word based font estimation...
                            wordFontEstimator.DetermineRepresentativeFont();
                            // Added after the word estimator ran, so the counts see the word's
                            // properties as they stand after estimation.
                            this._fontStatistics.AddFontPropertyList(currentWord.FontProperties);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method for combining PDF and OCR information. If PDF font infos are completely present this line remains unmodified.
        /// </summary>
        public void HomogenizeFont()
        {
            // Needs DetermineRepresentativeFont first: the OCR branch reads the line's first font
            // property and walks LowerLevelEstimators.
            if (this._line == null)
                return;

            // if the line is not yet done (not completely pdf-based)...

            if (!this._line.IsCompletelyFontProcessedFromPDF())
            {
                this.ProcessLineWithOCRContributions();
            }
        }

        /// <summary>
        /// Debugging information.
        /// </summary>
        /// <returns></returns>
        public string DataInfoToString()
        {            
            
            string str = "Upper level: ";
            if (_line.FontProperties.Count > 0)
            {
                str += _line.FontProperties[0].FontFamily.ToString() + "/" +
                    _line.FontProperties[0].FontStyle.ToString() + "/" +
                        _line.FontProperties[0].FontSize.ToString();
            }
            str += " " + _line.FontSource.ToString() + " ";
            return str;
        }

        #endregion

        /// <summary>
        /// Main routine for combining both PDF and OCR information...
        /// </summary>
        private void ProcessLineWithOCRContributions()
        {
            // Default property store cautiously...
            FontFamily defaultFontFamilyLine = this._line.FontProperties[0].FontFamily;
            // The parent block's style, when present and non-zero, is preferred over the line's
            // own style as the reference for style contrast.
            FontStyle defaultFontStyle = FontStyle.Unset;
            TextBlock textBlock = this._line.Parent as TextBlock;
            if (textBlock != null)
            {
                if (textBlock.FontProperties.Count > 0)
                    defaultFontStyle = textBlock.FontProperties[0].FontStyle;
            }


            // Best Contrast Font
            FontFamily bestContrastFontFamily = this.GetBestContrastFamily(this._line.FontProperties);

            // Initialize ResultsContainers for Style, Bold, Italic with width Contribution of line...
            FontStyle foundFontStyle = this._line.FontProperties[0].FontStyle;
            int foundFontSize = this._line.FontProperties[0].FontSize;
            // Writable WordControlString...
            var fontSource = this._line.FontSource;

            bool wordFontSupportsWord = false;

            // Check Words in this line
            foreach (IFontEstimator estimator in this.LowerLevelEstimators)
            {
                Word currentWord = estimator.Data as Word;
                // Spaces and words already font-processed from the PDF keep their fonts.
                if (currentWord != null && !currentWord.IsSpace() && currentWord.IsNotFontProcessedFromPDFAtAll())
                {
                    // as we travel along the line, we delete found families, styles and 
                    FontFamily resultingFontFamily = defaultFontFamilyLine;
                    // Start from the line's family, style and size; each is replaced only where
                    // the word differs enough. The result is inserted at the front of the word's
                    // font properties, so earlier entries move back by one.
                    FontStyle resultingFontStyle = foundFontStyle;
                    int resultingFontSize = foundFontSize;

                    // current word info
                    FontFamily wordFontFamily = currentWord.FontProperties[0].FontFamily;
                    FontStyle wordFontStyle = currentWord.FontProperties[0].FontStyle;
                    int wordFontSize = currentWord.FontProperties[0].FontSize;
                    wordFontSupportsWord = currentWord.HasValidFontInfo(out wordFontSupportsWord);

                    // can we really trust the PDF font....
                    bool machineFontTrustworthy = false;
                    // The word's PDF font counts as trustworthy only if it is known by name and
                    // covers every character of the word.
                    if (FontFamilyHelper.IsMachineFontKnownByName(wordFontFamily))
                    {
                        machineFontTrustworthy = InstallationIndependentFontFamilyCharSetChecker.SupportsWord(currentWord, wordFontFamily);
                    }
                    

                    // #3: first check: does the line font support the word? use line font...
                    // machine font check for "Other" not necessary
                    if (InstallationIndependentFontFamilyCharSetChecker.SupportsWord(currentWord, defaultFontFamilyLine))
                    {
                        // When the line font supports the word, an untrustworthy word font leaves
                        // the line font in place.
                        if (machineFontTrustworthy)
                        {
                            ProcessSupportedLineFont(defaultFontFamilyLine, bestContrastFontFamily, currentWord, wordFontFamily, ref resultingFontFamily);
                        }
                    }
                    else
                    {
                        // option1: use pitch statistics - lot of code for not even a single word..
                        // option2: use character set statistics
                        ProcessUnsupportedLineFont(currentWord, wordFontFamily, ref resultingFontFamily, machineFontTrustworthy);
                    }

                    // Total rejects are handled after the family decision: machine families become
                    // Unknown, handwriting becomes Arial, and the source is Unknown_Default.
                    if (currentWord.IsTotalReject())
                    {
                        resultingFontFamily = SetFontOfRejectWord(resultingFontFamily);
                        currentWord.FontSource = FontSource.Unknown_Default;
                    }

                    #region Font Style: Italic, Bold, etc.

                    // process contradicting FontStyle                                        
                    FontStyle contrastLineStyle = (((ushort)defaultFontStyle != 0) ? defaultFontStyle : this._line.FontProperties[0].FontStyle);
                    // The word's style replaces the line style only when the two contrast; a bold
                    // word must also pass IsCertainBoldWord.
                    if (FontStyleHelper.Contrast(wordFontStyle, contrastLineStyle))
                    {                        
                        bool boldFlag = true;
                        if (wordFontStyle == FontStyle.Bold)
                        {
                            boldFlag = IsCertainBoldWord(currentWord);
                        }

                        if (boldFlag)
                        {
                            resultingFontStyle = wordFontStyle;
                        }
                    }
                    #endregion

                    #region Font Size
                    // Font Size decision making
                    if (FontHelper.ContrastingSizes(wordFontSize, foundFontSize))
                    {
                        resultingFontSize = wordFontSize;
                    }
                    #endregion

                    #region Thai Heuristic
                    // Thai-like families with no word font are scaled by 1.6 and truncated: 10
                    // becomes 16, 11 becomes 17.
                    if (FontFamilyHelper.IsTypicalThai(resultingFontFamily)
                        && wordFontFamily == FontFamily.Unknown)
                    {
                        resultingFontSize = (int) (resultingFontSize * 1.6);
                    }

                    #endregion

                    // full stop, update one by one..
                    currentWord.FontProperties.Insert(0, new FontProperty(resultingFontFamily, resultingFontStyle, resultingFontSize));
                    
                }
            }
        }

        /// <summary>
        /// Only machine and handwriting families change; any other family passes through.
        /// </summary>
        private static FontFamily SetFontOfRejectWord(FontFamily inputWordFamily)
        {
            FontFamily fontFamilyResult = inputWordFamily;
            if (FontFamilyHelper.IsMachine(inputWordFamily)) 
                fontFamilyResult = FontFamily.Unknown;
            else if (FontFamilyHelper.IsHandwriting(inputWordFamily)) 
                fontFamilyResult = FontFamily.Arial;
            return fontFamilyResult;
        }

        /// <summary>
        /// Processes PDF fonts if the TextLine font is supported.
        /// </summary>
        /// <param name="lineFamily"></param>
        /// <param name="lineContrastFamily"></param>
        /// <param name="word"></param>
        /// <param name="wordFamily"></param>
        /// <param name="resultWordFamily"></param>
        private static void ProcessSupportedLineFont(FontFamily lineFamily, FontFamily lineContrastFamily, Word word, FontFamily wordFamily, ref FontFamily resultWordFamily)
        {
            // Only a word family that contrasts with the line family is considered. It is trusted
            // when it is the word's sole property or agrees with the word's second property. Even
            // then it replaces the line family only by the line's contrast family, and only if it
            // agrees with that family.
            if (FontFamilyHelper.Contrast(wordFamily, lineFamily))  
            {   // nonMatch
                bool bestFontFlag = false;

                if (word.FontProperties.Count == 1)
                {
                    // use PDF only
                    bestFontFlag = true;
                }
                else if (!FontFamilyHelper.Contrast(wordFamily, word.FontProperties[1].FontFamily))
                {
                    // Use said estimated font
                    bestFontFlag = true;
                }

                // now decide what to do with the PDF family if it was considered "best"...
                // either contrast line font or use as it is
                if (bestFontFlag)
                {
                    // do we have an exceptional constellation of totally mixed up indexed fonts?
                    // do we have needless branch information (this may actually save font-setting in
                    // cases where no character information at all...s
                    if ((ushort)(lineContrastFamily) != (ushort)0
                        && (!FontFamilyHelper.Contrast(wordFamily, lineContrastFamily)))
                    {
                        resultWordFamily = lineContrastFamily;
                    }
                }
            }
        }
        /// <summary>         
        /// Don't believe the eText information if it is unclear...
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        private static bool IsCertainBoldWord(Word word)
        {
            // Two-symbol words need both symbols bold; other lengths need more than 40% bold.
            // Example: 2 of 5 gives exactly 0.4 and fails, 3 of 5 passes, and a single bold symbol
            // passes. With no symbols 0/0 is NaN, so such a word is never certain.
            bool certainWord = false;

            int numOfCharacters = word.Symbols.Count;
            int numBoldChar = 0;
            foreach (CharacterProposal proposal in word.Symbols)
            {
                if (proposal.FontProperties != null
                    && proposal.FontProperties.Count > 0
                    && proposal.FontProperties[0].FontStyle == FontStyle.Bold)
                {
                    numBoldChar++;
                }
            }
            
            // 4 cases numOfCharacters is 1 or 2 --> numBoldChar = numOfchar
            if (numOfCharacters == 2)
            {
                if (numBoldChar<2) 
                    certainWord = false;
                else
                    certainWord = true;
            }
            // otherwise evaluate threshold
            else if ((double)numBoldChar / (double)numOfCharacters > BoldThreshold) 
                certainWord = true;


            return certainWord;
        }
        /// <summary>
        /// Processes PDF fonts if the TextLine font is unsupported.
        /// </summary>
        /// <param name="wordFamily"></param>
        /// <param name="word"></param>
        /// <param name="resultWordFamily"></param>
        /// <param name="wordFontSupportsWord"></param>
        private  void ProcessUnsupportedLineFont(Word word, FontFamily wordFamily, ref FontFamily resultWordFamily, bool wordFontSupportsWord)
        {
            // The flag passed in is the trustworthiness of the word's PDF font; when it is set,
            // that font is kept with source PDF.
            if (wordFontSupportsWord)
            {
                resultWordFamily = wordFamily;
                word.FontSource = FontSource.PDF;
                return;
            }

            // option1: use pitch statistics - lot of code for not even a single word..
            // option2: use character set statistics
            bool pitch = (word.Pitch > 0);
            FontFamily font = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenWord(word, this._languages, pitch);
            // A zero result from the lookup falls back to Default; the source is EText either way.
            if ((ushort)font != 0)
            {
                resultWordFamily = font;
            }
            else
            {
                resultWordFamily = FontFamily.Default;
            }


            word.FontSource = FontSource.EText;
        }

        /// <summary>
        /// Performs fontfamily classification algorithm
        /// </summary>
        /// <param name="alternativeList"></param>
        /// <returns></returns>
        private FontFamily GetBestContrastFamily(List<IFontProperty> alternativeList)
        {
            // default(FontFamily) is the zero value, which ProcessSupportedLineFont reads as no
            // contrast family found.
            FontFamily bestContrastFontFamily = default(FontFamily);

            FontFamily bestFontFamilyTest1 = this._line.FontProperties[0].FontFamily;
            int fontPropertyMemberNumber = this._line.FontProperties.Count;

            // The first entry from index 1 on that contrasts with the first family wins, in
            // property order.
            for (int i = 1; i < fontPropertyMemberNumber; i++) // start from next family
            {
                // if true:, use this well tested different font
                if (FontFamilyHelper.Contrast(bestFontFamilyTest1, this._line.FontProperties[i].FontFamily))
                {
                    bestContrastFontFamily = this._line.FontProperties[i].FontFamily;
                    break;          // we use the most contrasting one!!                        
                }
            }
            return bestContrastFontFamily;
        }




        /// <summary>
        /// Upwards copy operation for font properties; not actively used...
        /// </summary>
        /// <param name="predecessorFont"></param>
        /// <param name="successorFont"></param>
        /// <param name="fontSourceFromSuccessor"></param>
        /// <returns></returns>
        private FontProperty GetSurroundingFont(List<IFontProperty> predecessorFont, List<IFontProperty> successorFont, out bool fontSourceFromSuccessor)
        {
            IFontProperty result = null;
            fontSourceFromSuccessor = false;

            if (predecessorFont == null)
            {
                if (successorFont != null && successorFont.Count > 0)
                {
                    result = successorFont[0];
                    fontSourceFromSuccessor = true;
                }
            }
            else
            {
                result = predecessorFont[0];
                fontSourceFromSuccessor = false;
            }

            return (FontProperty)result;
        }
    }
}
