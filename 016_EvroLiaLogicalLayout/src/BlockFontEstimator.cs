using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.Messaging;
using EvroLia.CharacterSetTools;
using System.IO; //StreamWriter

namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// Class to determine best matching font to a TextBlock.
    /// </summary>
    public class BlockFontEstimator : IFontEstimator
    {
        /// <summary>
        /// If the fraction of all votes a given alternative gets is less than 
        /// UnknownThreshold, we don't suggest it.
        /// </summary>
        public const float UnknownThreshold = 0.0f;
        /// <summary>
        /// An alternative is suggested only, if the fraction of all votes that 
        /// the most frequent alternative get is higher than RelativeToBestThreshold.
        /// </summary>
        public const float RelativeToBestThreshold = 0.0f;
        /// <summary>
        /// The block to be analyzed.
        /// </summary>
        protected TextBlock _block;
        /// <summary>
        /// The statistics on their fonts
        /// </summary>
        protected FontStatistics _fontStatistics;
        /// <summary>
        /// If not null: New lines and results are written into the given file. This 
        /// was used for testing purposes only.
        /// </summary>
        protected string _testOutputFile;
        /// <summary>
        /// The languages used in the block.
        /// </summary>
        protected List<Language> _languages = new List<Language>();
        /// <summary>
        /// Maps different family/fontsize pairs to pitch alternatives, recorded from
        /// the document processed so far by the document font processor (so by the 
        /// last previous documents).
        /// </summary>
        private Dictionary<FontFamily, Dictionary<int, List<int>>> _familySpecificFontSizeToPitchListDictionary;

        /// <summary>
        /// Block constructor
        /// </summary>
        /// <param name="block">Block that is tested/processed</param>
        /// <param name="languages">Languages used in the block</param>
        /// <param name="testOutputFileLines">If not null new lines and results are 
        /// written into this file</param>
        /// <param name="testOutputFile">If not null new lines and results are 
        /// written into this file</param>
        public BlockFontEstimator(
           TextBlock block,
           List<Language> languages,
           string testOutputFileLines = null,
           string testOutputFile = null
           )
        {
            _block = block;
            LowerLevelEstimators = new List<IFontEstimator>();
            _testOutputFile = testOutputFile;
            _languages = languages;
        }

        /// <summary>
        /// Block constructor
        /// </summary>
        /// <param name="block">Block that is tested/processed</param>
        /// <param name="languages">Languages used in the block</param>
        /// <param name="familySpecificFontSizeToPitchListDictionary">Maps different family/fontsize 
        /// pairs to pitch alternatives, recorded from the document processed so far by the 
        /// document font processor (so by the last previous documents)</param>
        /// <param name="testOutputFile">If not null new lines and results are 
        /// written into this file</param>
        public BlockFontEstimator(
           TextBlock block,
           List<Language> languages,
           Dictionary<FontFamily, Dictionary<int, List<int>>> 
              familySpecificFontSizeToPitchListDictionary,
           string testOutputFile = null
        )
        {
            _block = block;
            LowerLevelEstimators = new List<IFontEstimator>();
            _testOutputFile = testOutputFile;
            _languages = languages;

            _familySpecificFontSizeToPitchListDictionary = 
               familySpecificFontSizeToPitchListDictionary;
        }

        /// <summary>
        /// Implement IFontEstimator interface.
        /// </summary>
        public IDocumentObjectWithFont Data
        {
            get { return _block; }
        }

        /// <summary>
        /// The font estimator derived from each line in the block.
        /// </summary>
        public List<IFontEstimator> LowerLevelEstimators
        {
            get;
            set;
        }

        /// <summary>
        /// Implement IFontEstimator interface.
        /// </summary>
        public FontStatistics FontStatistics
        {
            get { return _fontStatistics; }
        }

        /// <summary>
        /// Determines the most probable primary font and inserts it into the block's 
        /// font property list. Implement IFontEstimator interface.
        /// </summary>
        public void DetermineRepresentativeFont()
        {
            //Collect font properties of text lines in its font stats
            GenerateFontStatistics();

            //Get list of fonts ordered according to their contribution in these statistics.
            //The best matching font family/style may not be indexed must be extended in the so called finalization.
            List<KeyValuePair<uint, ulong>> fontFamilyStyleList =
                _fontStatistics.GetSortedListOfMostRepresentativeFontFamilyStyles(
                    UnknownThreshold, RelativeToBestThreshold);
            //Get most frequent font size
            List<KeyValuePair<int, ulong>> fontSizeList =
                FontStatistics.GetFrequencySortedFontSizeList();

            // An empty size table still yields one entry of size -1, so this throw only fires if
            // that list comes back null or empty.
            if (fontSizeList == null || fontSizeList.Count == 0)
            {
                throw new Hint(HintType.SystemError);
            }
            // With no lines contributing, this size is -1, the unset marker counted by
            // GetUnsetFontSizeCount.
            int mostFrequentFontSize = fontSizeList[0].Key;
            //Basically fill block.FontProperties...
            foreach (KeyValuePair<uint, ulong> entry in fontFamilyStyleList)
            {
                FontProperty fontProperty =
                   new FontProperty(entry.Key, mostFrequentFontSize);

                // Appended after whatever the block already held, so an earlier estimate keeps
                // index 0 and stays the primary font.
                _block.FontProperties.Add(fontProperty);
            }

            // Runs after the block's alternatives are set, so the appended info line already shows
            // the new primary font.
            TestOutput();
        }

        /// <summary>
        /// Gather font properties of text lines in FontStatistics.
        /// </summary>
        public void GenerateFontStatistics()
        {
            // Rebuilt on every call, so statistics from an earlier run never add up with the
            // current one.
            _fontStatistics = new FontStatistics();

            //Go through lower level objects (=lines) and collect font statistics of their
            //primary font properties (=property 0)
            foreach (TextLine line in _block.TextLines)
            {
                // Lines whose font came complete from the PDF get no estimator and cast no vote;
                // they also take no part in homogenizing.
                if (!line.IsCompletelyFontProcessedFromPDF())
                {
                    //Determine line font (from word font) 
                    LineFontEstimator lineFontEstimator =
                            new LineFontEstimator(line, _languages);
                    // Kept so HomogenizeBlockWithUnsetFont and TestOutput can reach the line and
                    // its word estimators later.
                    LowerLevelEstimators.Add(lineFontEstimator);

                    lineFontEstimator.DetermineRepresentativeFont();
                    // Must follow the line's own estimate, since the votes are read from the
                    // properties that call fills in.
                    _fontStatistics.AddFontPropertyList(line.FontProperties);
                }
            }
        }

        /// <summary>
        /// IFontEstimator
        /// </summary>
        public void HomogenizeFont()
        {
            if (_block != null)
            {
                // A block fully font-processed from the PDF skips estimation but still passes
                // through the final updater below.
                if (!_block.IsCompletelyFontProcessedFromPDF())
                {
                    //Fix missing font characteristics
                    DetermineRepresentativeFont();
                    //Fix too much font characteristics
                    HomogenizeBlockWithUnsetFont();
                }

                int resolution = -1;
                //The resolution stays -1 (unknown) if the block has no page.
                if (_block != null)
                {
                    Page page = _block.Parent as Page;
                    if (page != null)
                    {
                        resolution = page.HorizontalResolution;
                    }
                }
                // With no page parent the updater is built with a resolution of -1.
                FinalFontUpdater ffu =
                    new FinalFontUpdater(_languages, resolution);
                //This treats block separators
                ffu.AdjustSeparatorFont(_block);
                //Set representative font/change pitch
                ffu.UpdateFont(_block);
                //The font changes caused by this are skipped in the next round.
                ffu.AdjustPitch(_block, _familySpecificFontSizeToPitchListDictionary);
            }
        }

        /// <summary>
        /// Implement IFontEstimator Interface - return block general info
        /// </summary>
        /// <returns>block general info</returns>
        public string DataInfoToString()
        {
            string blockInfo = "Upper level: ";
            // Without the guard, a block with no alternatives would throw on FontProperties[0].
            if (_block.FontProperties.Count > 0)
            {
                blockInfo = blockInfo +
                    _block.FontProperties[0].FontFamily.ToString() + "/" +
                    _block.FontProperties[0].FontStyle.ToString() + "/" +
                    _block.FontProperties[0].FontSize.ToString();
            }
            blockInfo = blockInfo + " " + _block.FontSource.ToString() + " ";
            return blockInfo;
        }

        /// <summary>
        /// Write debug output into file previously opened.
        /// </summary>
        private void TestOutput()
        {
            if (_testOutputFile != null)
            {
                // Opened in append mode, so every block adds its lines to the same file.
                StreamWriter streamWriter =
                   new StreamWriter(_testOutputFile, true);

                // A constructor result is never null; the real guard is the null path checked
                // above.
                if (streamWriter != null)
                {
                    string upper = "B:";
                    if (FontStatistics != null)
                    {
                        FontStatistics.PrintStatistics(streamWriter, upper);
                    }
                    int i = 0;
                    // The foreach casts each element, so this only works while every lower
                    // estimator is a LineFontEstimator, as GenerateFontStatistics adds.
                    foreach (LineFontEstimator lineFontEstimator in LowerLevelEstimators)
                    {
                        string lower = "L" + i.ToString() + ":";
                        if (lineFontEstimator.FontStatistics != null)
                        {
                            lineFontEstimator.FontStatistics
                               .PrintStatistics(streamWriter, lower);
                        }

                        int j = 0;
                        // Likewise each line's lower estimators must all be WordFontEstimator.
                        foreach (WordFontEstimator wordFontEstimator in
                           lineFontEstimator.LowerLevelEstimators)
                        {
                            string lowest = "W" + j.ToString() + ":";
                            if (wordFontEstimator.FontStatistics != null)
                            {
                                wordFontEstimator.FontStatistics
                                    .PrintStatistics(streamWriter, lowest);
                            }
                            streamWriter.WriteLine(wordFontEstimator
                                .DataInfoToString());
                            j++;
                        }
                        streamWriter.WriteLine(lineFontEstimator
                           .DataInfoToString());
                        i++;
                    }
                    streamWriter.WriteLine(DataInfoToString());
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Homogenize block with unset font properties. If some lines differ from
        /// text block then stick differing values into block, if they are not empty.
        /// </summary>
        private void HomogenizeBlockWithUnsetFont()
        {
            //Get possible best family contrasting to most font relevant values
            FontFamily blockFontFamily = _block.FontProperties[0].FontFamily;
            // Only machine print families are evened out; for other families lines keep their own
            // alternatives.
            if (!FontFamilyHelper.IsMachine(blockFontFamily))
            {
                //No correction for handwriting: 
                // _block.FontProperties[0].FontFamilyStyle may have been wrong either
                return;
            }
            // Picked once per block so every differing line is given the same replacement family.
            FontFamily biggestContrastingFontFamily =
                GetBestContrastFamily(_block.FontProperties);
            FontStyle blockFontStyle = _block.FontProperties[0].FontStyle;
            int blockFontSize = _block.FontProperties[0].FontSize;

            //Run throught the lower level objects
            foreach (IFontEstimator fontEstimator in LowerLevelEstimators)
            {
                TextLine line = fontEstimator.Data as TextLine;
                if (line != null)
                {
                    //Extract blockFontFamily, blockFontStyle, blockFontSize. 
                    //If contrasting values are present, extract them,
                    //Else, use block values.            
                    FontFamily lineFontFamily = line.FontProperties[0].FontFamily;
                    FontStyle lineFontStyle = line.FontProperties[0].FontStyle;
                    int lineFontSize = line.FontProperties[0].FontSize;
                    int fontSize = blockFontSize;
                    FontFamily fontFamily = blockFontFamily;
                    FontStyle fontStyle = blockFontStyle;

                    if (FontFamilyHelper.Contrast(lineFontFamily, blockFontFamily))
                    {
                        //Use second alternative for first contrasting value if any

                        //First condition to avoid exceptions
                        bool useSecondAlternative = false;
                        // A single alternative leaves no second choice on the line, so the block's
                        // contrasting family is used.
                        if (line.FontProperties.Count == 1)
                        {
                            useSecondAlternative = true;
                        }
                        else
                        {
                            // If the line's second alternative agrees with its first, the line
                            // gives no other family of its own, so the block's contrasting family
                            // is tried.
                            if (!FontFamilyHelper.Contrast
                                (lineFontFamily, line.FontProperties[1].FontFamily))
                            {
                                useSecondAlternative = true;
                            }
                        }

                        //New: Use the best contrast familiy of the whole block to be
                        //consistent for differing lines
                        if (useSecondAlternative &&
                            biggestContrastingFontFamily !=
                            FontFamily.Unknown
                            )
                        {
                            // Only taken when it agrees with the line's family; otherwise the
                            // block family stays.
                            if (!FontFamilyHelper.Contrast(lineFontFamily, biggestContrastingFontFamily))
                            {
                                fontFamily = biggestContrastingFontFamily;
                            }
                            //If this font family does not contradict the one obtained from VerifyFont
                        }
                    }
                    // Use ..Contrast for....Style
                    if (FontStyleHelper.Contrast(lineFontStyle, blockFontStyle))
                    {
                        fontStyle = lineFontStyle;
                    }
                    if (FontHelper.ContrastingSizes(lineFontSize, blockFontSize))
                    {
                        fontSize = lineFontSize;
                    }
                    //Insert properties as alternatives at the beginning of line font
                    line.FontProperties.Insert(
                    0, new FontProperty(fontFamily, fontStyle, fontSize)
                    );
                    // Done once the new alternative sits at index 0, so the line estimator works
                    // from it.
                    fontEstimator.HomogenizeFont();
                }
            }
        }
  
       /// <summary>
       /// The parameter is not read; the search always runs over the block's own alternatives.
       /// </summary>
       private FontFamily GetBestContrastFamily
          (List<IFontProperty> alternativeList)
       {
          FontFamily bestContrast = FontFamily.Unknown;
          FontFamily mostProbFontFamily = _block.FontProperties[0].FontFamily;

          int listCount = _block.FontProperties.Count;
          // Starts at 1 because index 0 is the family being contrasted; the first contrasting
          // alternative wins, not the most voted one.
          for (int i = 1; i < listCount; i++)
          {
             FontFamily fontFamilyCandidate =
                _block.FontProperties[i].FontFamily;
             if (FontFamilyHelper.Contrast(mostProbFontFamily, fontFamilyCandidate))
             {
                bestContrast = fontFamilyCandidate;
                break;
             }
          }
          // Unknown means no alternative contrasts, which the caller checks before using it.
          return bestContrast;
       }
  }
}
