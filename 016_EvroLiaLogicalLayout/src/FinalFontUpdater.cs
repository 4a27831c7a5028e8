/*
 * Derives one summary font (family, style, size) and font source for each layout object from its
 * children, then post-processes pitch and separator fonts of a text block. UpdateFont works
 * bottom-up: it summarizes the children first. The parent then starts from the first child with
 * valid font information and turns each property into a mixed marker (FontFamily.mixed,
 * FontStyle.Inhomogeneous, size -2, FontSource.Mixed) once a later child disagrees. Text lines go
 * through UpdateLineFont, which aggregates over the words of all segments and summarizes the
 * segments afterwards. AdjustPitch and AdjustSeparatorFont read the segment and word fonts that
 * these passes write. _resolution, when not -1, turns pixel widths and sizes into millimetres and
 * points.
 */
using System.Collections.Generic;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Geometry;
using Constants = EvroLia.Geometry.Constants;

namespace EvroLia.LogicalLayout
{
    public partial class FinalFontUpdater
    {
        /// <summary>
        /// The constructor overwrites this list with the caller's list reference, so the empty list
        /// only exists until construction finishes.
        /// </summary>
        List<Language> _languages = new List<Language>();
        /// <summary>
        /// -1 means no resolution is known; EstimateSegmentPitch then returns -1 and
        /// UpdateSizePitchStatistics keeps sizes in their original unit instead of points.
        /// </summary>
        int _resolution = -1;

        /// <summary>
        /// Stores the given list reference and resolution as they are; passing -1 as resolution
        /// switches off pixel-to-mm and pixel-to-point conversion.
        /// </summary>
        public FinalFontUpdater(List<Language> languages, int resolution)
        {
            _resolution = resolution;
            _languages = languages;
        }

        /// <summary>
        /// Same as the two-argument overload with font family recognition switched on, which makes
        /// words go through PolishWordFont.
        /// </summary>
        public void UpdateFont(IDocumentObjectWithFont parent)
        {
            UpdateFont(parent, true);
        }

        /// <summary>
        /// Recursive entry point: a TextLine is delegated whole to UpdateLineFont, any other object
        /// with children is summarized from its children, and an object without FontChildren is
        /// left untouched.
        /// </summary>
        public void UpdateFont(IDocumentObjectWithFont parent, bool fontFamilyRecognition)
        {
            // Exact type comparison, so a class derived from TextLine takes the general path below
            // and not UpdateLineFont.
            if (parent.GetType() == typeof(TextLine))
            {
                UpdateLineFont((TextLine)parent, fontFamilyRecognition);
                return;
            }
            if (parent.FontChildren.Count > 0)
            {
                // Words are not recursed into here, and a Word is only summarized when its source
                // is still Unknown (see the condition below).
                bool isAWord = parent.GetType() == typeof(Word);
                //First occurence of a valid fontfamily/size/style is used as fallback
                if (!isAWord)
                {// first step of recursion is performed here (no need to handle words here, because there are no children for words)
                    foreach (IDocumentObjectWithFont child in parent.FontChildren)
                    {
                        UpdateFont(child, fontFamilyRecognition);
                    }
                }
                // A non-word is always recomputed, while a word whose FontSource is already set
                // keeps its font; this also stops a second UpdateFont pass over the same word from
                // overwriting it.
                if (!isAWord || parent.FontSource == FontSource.Unknown)
                {//fallback is only used for words or for parents that have a fontsource that is not yet set
                    // Sentinels used below: size -1 means unknown and -2 means children differ,
                    // Unset style means nothing found yet, and Machine is the source when no child
                    // has a valid family.
                    FontFamily foundValidFontFamily = FontFamily.sansSerif; //choose sansSerif as first default
                    FontStyle foundValidStyle = FontStyle.Unset; //start with an unrealistic foundValidStyle
                    int foundValidSize = -1;
                    FontSource foundValidSource = FontSource.Machine;
                    int firstChildWithValidFontInformation = -1;
                    int firstChildWithValidFamilyInformation = -1;
                    // The family index can differ from the font index, because a child may carry
                    // valid style and size but no valid family.
                    FindFirstChildWithValidFontInformation(parent, out firstChildWithValidFontInformation, out firstChildWithValidFamilyInformation);
                    // When no child has valid font information the parent's existing
                    // FontProperties and FontSource are kept unchanged, unlike UpdateLineFont,
                    // which writes defaults in that case.
                    if (firstChildWithValidFontInformation != -1)
                    {
                        if (firstChildWithValidFamilyInformation != -1)//if something is found: use it as initial value
                        {
                            // Family and source are taken from the same child, so the starting
                            // source is that of the first child with a valid family, not the first
                            // with valid font information.
                            foundValidFontFamily = parent.FontChildren[firstChildWithValidFamilyInformation].FontProperties[0].FontFamily;
                            foundValidSource = parent.FontChildren[firstChildWithValidFamilyInformation].FontSource;
                        }
                        foundValidStyle = parent.FontChildren[firstChildWithValidFontInformation].FontProperties[0].FontStyle;
                        foundValidSize = parent.FontChildren[firstChildWithValidFontInformation].FontProperties[0].FontSize;

                        bool isFirstFontNameChange = false;
                        bool isFirstFontStyleChange = false;
                        bool isFirstFontSizeChange = false;
                        bool isFirstFontSourceChange = false;
                        int count = parent.FontChildren.Count;
                        // Starts after the first valid child; the family child may lie later in
                        // the list and is compared again against its own values, which leaves
                        // everything unchanged.
                        for (int i = firstChildWithValidFontInformation + 1; i < count; i++)
                        {
                            bool hasValidFamily = true;
                            // Children without valid font information are skipped entirely, so
                            // they neither mix nor set any property.
                            if (parent.FontChildren[i].HasValidFontInfo(out hasValidFamily))
                            {
                                IFontProperty currentFont = parent.FontChildren[i].FontProperties[0];
                                FontSource childrenFontSource = parent.FontChildren[i].FontSource;
                                // Family and source are only compared for children with a valid
                                // family, so a child with only style and size cannot turn the
                                // family into mixed.
                                if (hasValidFamily)
                                {
                                    //Unknown and machine sources of children do not mix the fontsource
                                    if (childrenFontSource != FontSource.Machine && childrenFontSource != FontSource.Unknown && childrenFontSource != foundValidSource)
                                    {
                                        // Example: starting source Handwritten, later children
                                        // Machine and Unknown keep it Handwritten, but a later
                                        // Undecided child makes it Mixed; once Mixed it never goes
                                        // back, since nothing assigns another value.
                                        foundValidSource = FontSource.Mixed;
                                        isFirstFontSourceChange = true;
                                    }
                                    // The second test keeps mixed sticky: once a disagreement is
                                    // seen, even a matching later child leaves FontFamily.mixed in
                                    // place.
                                    if (currentFont.FontFamily != foundValidFontFamily || foundValidFontFamily == FontFamily.mixed)
                                    {
                                        foundValidFontFamily = FontFamily.mixed;
                                        isFirstFontNameChange = true;
                                    }
                                }
                                // Same sticky rule for style; Inhomogeneous marks children with
                                // different styles.
                                if (currentFont.FontStyle != foundValidStyle || foundValidStyle == FontStyle.Inhomogeneous)
                                {
                                    foundValidStyle = FontStyle.Inhomogeneous;
                                    isFirstFontStyleChange = true;
                                }
                                // Example: sizes 10, 10, 12 give 10, then 10, then -2, and a later
                                // 10 cannot undo the -2.
                                if (currentFont.FontSize != foundValidSize || foundValidSize == -2)
                                {
                                    foundValidSize = -2;
                                    isFirstFontSizeChange = true;
                                }

                                // Once all four properties are mixed, no later child can change
                                // them, so the scan can stop.
                                if (isFirstFontNameChange && isFirstFontStyleChange && isFirstFontSizeChange && isFirstFontSourceChange)
                                    break;  // break if font structure is identified
                            }
                        }
                        // Words get extra treatment because their own mixed values are less useful
                        // than one concrete font.
                        if (isAWord)// Postprocessing for words
                        {
                            if (fontFamilyRecognition)
                            {
                                Word wordParent = parent as Word;
                                // The four values are passed by ref, so whatever PolishWordFont
                                // leaves in them is what gets stored below.
                                PolishWordFont(wordParent, ref foundValidFontFamily, ref foundValidStyle, ref foundValidSize, ref foundValidSource);//fallback handling for words
                            }
                            else //Font recognition was not performed for this word
                            {
                                // Without recognition the family and size are reset to their
                                // defaults; only the style from the children is kept.
                                foundValidFontFamily = FontFamily.sansSerif;//Use no font information as default
                                foundValidSize = -1;
                                // A mixed style is replaced by the most frequent style among the
                                // word's machine symbols, or stays Inhomogeneous if none has a
                                // usable style.
                                if (foundValidStyle == FontStyle.Inhomogeneous)
                                {
                                    Word wordParent = parent as Word;
                                    FindRepresentativeStyle(wordParent, ref foundValidStyle);//Fallback style cannot be used when no font information is present --> Try to find most representative style
                                }
                                foundValidSource = FontSource.Machine;//still word is machine printed --> Use default source
                            }
                        }
                        // A new list replaces the old one, so any earlier font entries of the
                        // parent are dropped and index 0 holds the summary.
                        parent.FontProperties = new List<IFontProperty>();
                        parent.FontProperties.Insert(0, new FontProperty(foundValidFontFamily, foundValidStyle, foundValidSize));//Update Words with fallback font
                        parent.FontSource = foundValidSource;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Pitch per segment line by line and, when a dictionary is given, records the pitch
        /// of monospaced segments by family and size. Example for one line: handwritten monospaced
        /// segment with pitch 0 gets an estimate such as 254, a following machine segment also gets
        /// 254, then a handwritten proportional segment gets 0 and the next machine segment gets 0
        /// as well.
        /// </summary>
        public void AdjustPitch(TextBlock _block, Dictionary<FontFamily, Dictionary<int, List<int>>> familySpecificFontSizeToPitchListDictionary)
        {
            foreach (TextLine line in _block.TextLines)
            {
                // Reset per line, so the first non-handwritten segment of a line with no
                // handwritten segment before it gets -1.
                int lastPitch = -1;//we need a post processing to obtain the right pitch value for each segment without an estimated pitch
                foreach (TextLineSegment segment in line.TextLineSegments)
                {
                    bool segmentIsMonospaced = false;
                    // Without font properties segmentIsMonospaced stays false, so such segments
                    // are never added to the statistics.
                    if (segment.FontProperties.Count > 0)
                    {
                        segmentIsMonospaced = FontFamilyHelper.IsMonospaced(segment.FontProperties[0].FontFamily);
                        // Only handwritten segments produce a pitch of their own; every other
                        // segment with fonts copies the last one of the line.
                        if (segment.FontSource == FontSource.Handwritten)//use estimated pitch
                        {
                            if (segmentIsMonospaced)
                            {
                                // An existing positive pitch is kept and only a missing one is
                                // estimated.
                                if (segment.Pitch <= 0)
                                    segment.Pitch = EstimateSegmentPitch(segment);
                            }
                            else
                            {
                                // Proportional handwritten segments get 0, which makes later
                                // segments in the line also get 0 until another handwritten
                                // monospaced segment appears.
                                segment.Pitch = 0;
                            }
                            lastPitch = segment.Pitch;          //keep estimated pitch for next segment
                        }
                        else //use pitch of last estimated segment
                        {                        
                            // Any pitch already on a non-handwritten segment is overwritten here,
                            // including with -1 when no handwritten segment came before.
                            segment.Pitch = lastPitch;
                        }
                    }
                    else //we cannot predict if we have monospace or not, so decide by using the fontsource
                    {
                        // Segments without fonts keep their own pitch unless their source is
                        // Unknown.
                        if (segment.FontSource == FontSource.Unknown)//Unknown structures delegate the pitch of the last segment
                            segment.Pitch = lastPitch;
                    }
                    // Zero and negative pitches (proportional or unknown) are never recorded.
                    if (segment.Pitch > 0)
                    {
                        if (segmentIsMonospaced && familySpecificFontSizeToPitchListDictionary != null)
                            UpdateSizePitchStatistics(familySpecificFontSizeToPitchListDictionary, segment);
                    }
                }
            }

        }
        /// <summary>
        /// Separators can be very different in width when different machine fonts are used
        /// because different fonts can have different width ratios, therefore we correct them
        /// here to match the machine printed text they are a part of
        /// </summary>
        /// <param name="_block"></param>
        public void AdjustSeparatorFont(TextBlock _block)
        {
            // Lines without font properties are skipped as a whole.
            foreach (TextLine line in _block.TextLines)
            {
                if (line.FontProperties.Count > 0)
                {
                    // The reference font and source are reset for each line but carried across its
                    // segments, so a separator only follows a non-separator word earlier in the
                    // same line; leading separators stay unchanged.
                    IFontProperty referenceFont = null;
                    FontSource fontSource = FontSource.Unknown;
                    foreach (TextLineSegment segment in line.TextLineSegments)
                    {
                        // Handwritten segments are skipped completely: their words neither become
                        // the reference nor get adjusted.
                        if (segment.FontSource != FontSource.Handwritten)
                        {
                            foreach (Word word in segment.Words)
                            {
                                if (word.Symbols.Count > 0)
                                {
                                    // Only the first symbol decides whether a word counts as a
                                    // separator.
                                    if (word.Symbols[0].IsSeparator())//Adjust separator to reference font
                                    {
                                        bool separatorWasAdjusted = false;
                                        // Only separators whose source is Undecided or
                                        // MachineAsHandwritten may switch to a different family,
                                        // and only if the character set checker says the reference
                                        // family supports the word.
                                        if (word.FontSource == FontSource.Undecided || word.FontSource == FontSource.MachineAsHandwritten)
                                        {
                                            // The property at index 0 is replaced by the reference
                                            // object and the source by the reference word's
                                            // source.
                                            if (word.FontProperties.Count > 0 && referenceFont != null && referenceFont.FontFamily != word.FontProperties[0].FontFamily && InstallationIndependentFontFamilyCharSetChecker.SupportsWord(word, referenceFont.FontFamily))
                                            {
                                                word.FontProperties[0] = referenceFont;
                                                word.FontSource = fontSource;
                                                separatorWasAdjusted = true;
                                            }
                                        }
                                        // A separator already in the reference family still takes
                                        // over the reference property, which aligns its style and
                                        // size to the surrounding text.
                                        if (!separatorWasAdjusted && word.FontProperties.Count > 0 && referenceFont != null && referenceFont.FontFamily == word.FontProperties[0].FontFamily)
                                        {
                                            word.FontProperties[0] = referenceFont;
                                        }
                                    }
                                    else //Set reference font
                                    {
                                        // Any non-separator word with symbols may replace the
                                        // reference, so the most recent such word in the line
                                        // serves as the reference.
                                        SetReferenceFont(word, ref referenceFont, ref fontSource);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the most frequent style among machine-box symbols, ignoring Unset, Unknown and
        /// symbols without font properties; with no usable symbol the result is Inhomogeneous.
        /// </summary>
        private void FindRepresentativeStyle(Word word, ref FontStyle style)
        {
            Dictionary<FontStyle, int> tallyDictionary = new Dictionary<FontStyle, int>();
            foreach (CharacterProposal heavy in word.Symbols)
            {
                if (heavy.CodeSource == Source.Machinebox)
                {
                    FontStyle currentStyle = FontStyle.Unknown;
                    if (heavy.FontProperties.Count > 0)
                        currentStyle = heavy.FontProperties[0].FontStyle;
                    // The continue skips to the next symbol, so Unset and Unknown are never
                    // counted.
                    switch (currentStyle)
                    {
                        case FontStyle.Unset:
                        case FontStyle.Unknown:
                            continue;
                        default:
                            if (tallyDictionary.ContainsKey(currentStyle))
                            {
                                tallyDictionary[currentStyle] +=1;
                            }
                            else
                            {
                                tallyDictionary.Add(currentStyle, 1);
                            }
                            break;
                    }
                }
            }
            style = FontStyle.Inhomogeneous;
            int highestOccurence = 0;
            foreach(var item in tallyDictionary)
            {
                // Strict comparison means a tie keeps whichever style the enumeration reaches
                // first; example: bold 2, italic 2 returns the one enumerated first.
                if(item.Value > highestOccurence)
                {
                    highestOccurence = item.Value;
                    style = item.Key;
                }
            }
        }

        /// <summary>
        /// Returns the largest positive size among machine-box symbols, or -2 when no such symbol
        /// has a positive size.
        /// </summary>
        private void FindRepresentativeSize(Word word, ref int size)
        {
            size = -2;
            foreach (CharacterProposal heavy in word.Symbols)
            {
                if (heavy.CodeSource == Source.Machinebox)
                {
                    int currentSize = -1;
                    if (heavy.FontProperties.Count > 0)
                        currentSize = heavy.FontProperties[0].FontSize;
                    if (currentSize > 0)
                        if (currentSize > size)
                            size = currentSize;
                }
            }
        }
        /// <summary>
        /// Summarizes the words below each segment first, then aggregates the line directly over
        /// all words of all segments, and only afterwards summarizes the segments themselves.
        /// </summary>
        private void UpdateLineFont(TextLine line, bool fontFamilyRecognition)//first step of recursion is performed here
        {
            // Only the segments' children are updated here; the segments are handled at the end of
            // this method.
            foreach (TextLineSegment segment in line.TextLineSegments)
            {
                foreach (IDocumentObjectWithFont child in segment.FontChildren)
                {
                    UpdateFont(child, fontFamilyRecognition);
                }
            }
            // Same sentinels as in UpdateFont; they are written to the line even if no word has
            // valid font information.
            FontFamily foundValidFontFamily = FontFamily.sansSerif; //choose sansSerif as first default
            FontStyle foundValidStyle = FontStyle.Unset; //start with an unrealistic foundValidStyle
            int foundValidSize = -1;
            FontSource foundValidFBoxSource = FontSource.Machine;
            int segmentCount = line.TextLineSegments.Count;
            int segmentWithValidFontInfo = -1;
            int wordWithValidFontInfo = -1;
            int segmentWithValidFamilyInfo = -1;
            int wordWithValidFamilyInfo = -1;
            // Indices are pairs of segment and word positions, so the line aggregates words across
            // segment borders rather than the segment summaries.
            FindFirstWordWithValidFontInformation(line, out segmentWithValidFontInfo, out wordWithValidFontInfo, out segmentWithValidFamilyInfo, out wordWithValidFamilyInfo);
            // Without any valid word the defaults above are stored, giving sansSerif, Unset, -1
            // and Machine.
            if (wordWithValidFontInfo != -1)
            {
                if (wordWithValidFamilyInfo != -1)//if something is found: use it as initial value
                {
                    foundValidFontFamily = line.TextLineSegments[segmentWithValidFamilyInfo].Words[wordWithValidFamilyInfo].FontProperties[0].FontFamily;
                    foundValidFBoxSource = line.TextLineSegments[segmentWithValidFamilyInfo].Words[wordWithValidFamilyInfo].FontSource;
                }
                foundValidStyle = line.TextLineSegments[segmentWithValidFontInfo].Words[wordWithValidFontInfo].FontProperties[0].FontStyle;
                foundValidSize = line.TextLineSegments[segmentWithValidFontInfo].Words[wordWithValidFontInfo].FontProperties[0].FontSize;

                bool isFirstFontNameChange = false;
                bool isFirstFontStyleChange = false;
                bool isFirstFontSizeChange = false;
                bool isFirstFontSourceChange = false;
                // Starts at the segment holding the first valid word; earlier segments contain no
                // valid word.
                for (int segmentIndex = segmentWithValidFontInfo; segmentIndex < segmentCount; segmentIndex++)
                {
                    int currentSegmentWordCount = line.TextLineSegments[segmentIndex].Words.Count;
                    // In the start segment the scan begins after the first valid word, and in
                    // later segments at their first word.
                    for (int wordIndex = ((segmentIndex == segmentWithValidFontInfo) ? wordWithValidFontInfo + 1 : 0); wordIndex < currentSegmentWordCount; wordIndex++)
                    {
                        bool hasValidFamily = true;
                        if (line.TextLineSegments[segmentIndex].Words[wordIndex].HasValidFontInfo(out hasValidFamily))
                        {
                            IFontProperty currentFont = line.TextLineSegments[segmentIndex].Words[wordIndex].FontProperties[0];
                            FontSource childrenSource = line.TextLineSegments[segmentIndex].Words[wordIndex].FontSource;
                            // Family and source comparisons follow the same rules as in
                            // UpdateFont, including the sticky mixed markers.
                            if (hasValidFamily)//if the structure has no valid family, we should skip comparison
                            {
                                //Unknown and machine sources of children do not mix the fontsource
                                if (childrenSource != FontSource.Machine && childrenSource != FontSource.Unknown && childrenSource != foundValidFBoxSource)
                                {
                                    foundValidFBoxSource = FontSource.Mixed;
                                    isFirstFontSourceChange = true;
                                }
                                if (currentFont.FontFamily != foundValidFontFamily || foundValidFontFamily == FontFamily.mixed)
                                {
                                    foundValidFontFamily = FontFamily.mixed;
                                    isFirstFontNameChange = true;
                                }
                            }
                            if (currentFont.FontStyle != foundValidStyle || foundValidStyle == FontStyle.Inhomogeneous)
                            {
                                foundValidStyle = FontStyle.Inhomogeneous;
                                isFirstFontStyleChange = true;
                            }
                            if (currentFont.FontSize != foundValidSize || foundValidSize == -2)
                            {
                                foundValidSize = -2;
                                isFirstFontSizeChange = true;
                            }
                            if (isFirstFontNameChange && isFirstFontStyleChange && isFirstFontSizeChange && isFirstFontSourceChange)
                                break;// break if anything is set in each domain
                        }
                    }
                    // Repeated check so the outer segment loop also stops once all four properties
                    // are mixed.
                    if (isFirstFontNameChange && isFirstFontStyleChange && isFirstFontSizeChange && isFirstFontSourceChange)
                        break;// break if anything is set in each domain
                }
            }
            // The line gets a fresh list with the summary at index 0, replacing any earlier
            // entries.
            line.FontProperties = new List<IFontProperty>();
            line.FontProperties.Insert(0, new FontProperty(foundValidFontFamily, foundValidStyle, foundValidSize));
            line.FontSource = foundValidFBoxSource;
            // This second UpdateFont pass reaches the same children again; words whose FontSource
            // is no longer Unknown are left as they are.
            foreach (TextLineSegment segment in line.TextLineSegments)
            {
                UpdateFont(segment, fontFamilyRecognition);
            }
        }
        /// <summary>
        /// Returns the first child with valid font information and the first child with a valid
        /// family, or -1 for either if none exists.
        /// </summary>
        private void FindFirstChildWithValidFontInformation(IDocumentObjectWithFont parent, out int firstChildWithValidFontInformation, out int firstChildWithValidFamilyInformation)
        {
            firstChildWithValidFontInformation = -1;
            firstChildWithValidFamilyInformation = -1;
            int childrenCount = parent.FontChildren.Count;
            for (int i = 0; i < childrenCount; i++)
            {
                bool hasValidFamily = false;
                bool foundValidFontChild = parent.FontChildren[i].HasValidFontInfo(out hasValidFamily);
                // Only the first valid child is recorded, later ones do not move the index.
                if (firstChildWithValidFontInformation == -1)
                {
                    if (foundValidFontChild)
                        firstChildWithValidFontInformation = i;
                }
                // The scan stops at the first valid family, so a child with valid font information
                // that comes after it is not found.
                if (hasValidFamily)
                {
                    firstChildWithValidFamilyInformation = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Same search as FindFirstChildWithValidFontInformation, but over the words of all
        /// segments, returning segment and word indices for each result.
        /// </summary>
        private void FindFirstWordWithValidFontInformation(TextLine line, out int segmentIndexFont, out int wordIndexFont, out int segmentIndexFamily, out int wordIndexFamily)
        {
            segmentIndexFont = wordIndexFont = segmentIndexFamily = wordIndexFamily = -1;
            int segmentCount = line.TextLineSegments.Count;
            bool foundValidFamily = false;
            for (int segmentIndex = 0; segmentIndex < segmentCount; segmentIndex++)
            {
                int currentSegmentWordCount = 0;
                // A segment whose Words is null counts as having no words.
                if (line.TextLineSegments[segmentIndex].Words != null)
                    currentSegmentWordCount = line.TextLineSegments[segmentIndex].Words.Count;
                for (int wordIndex = 0; wordIndex < currentSegmentWordCount; wordIndex++)
                {
                    bool hasValidFamily = false;
                    bool foundValidFontChild = line.TextLineSegments[segmentIndex].Words[wordIndex].HasValidFontInfo(out hasValidFamily);
                    if (wordIndexFont == -1)
                    {
                        if (foundValidFontChild)
                        {
                            segmentIndexFont = segmentIndex;
                            wordIndexFont = wordIndex;
                        }
                    }
                    if (hasValidFamily)
                    {
                        segmentIndexFamily = segmentIndex;
                        wordIndexFamily = wordIndex;
                        foundValidFamily = true;
                        break;
                    }
                }
                // Leaves the outer loop too once a valid family was found in the inner loop.
                if (foundValidFamily)
                    break;
            }
        }

        /// <summary>
        /// Estimates pitch as average character width in hundredths of a millimetre, or -1 if
        /// resolution is unset or the segment has no symbols.
        /// </summary>
        private int EstimateSegmentPitch(TextLineSegment segment)
        {
            int result = -1;//unknown
            int numberOfChars = 0;
            foreach (Word word in segment.Words)
            {
                numberOfChars += word.Symbols.Count;
            }
            if (_resolution != -1 && numberOfChars > 0)
            {
                // Example: if the segment width divided by the symbol count converts to 2.54 mm,
                // the result is 254 after rounding by adding 0.5 before the cast.
                result = (int)(Constants.TransformPixelToMm(((double)segment.Geometry.GetWidth()) / ((double)numberOfChars), _resolution) * 100 + 0.5);
            }
            return result;
        }
        /// <summary>
        /// Appends the segment's pitch to the list kept for its font family and size, creating the
        /// inner dictionary and list on first use; duplicate pitches are added again.
        /// </summary>
        private void UpdateSizePitchStatistics(Dictionary<FontFamily, Dictionary<int, List<int>>> familySpecificFontSizeToPitchDictionary, TextLineSegment segment)
        {
            if (segment.FontProperties.Count > 0)
            {
                FontFamily fontFamily = segment.FontProperties[0].FontFamily;
                int fontSize = segment.FontProperties[0].FontSize;
                // With a resolution the size key is the pixel size converted to points and
                // rounded; without one the raw size is used.
                if (_resolution != -1)//if Resolution is set, we will work in pt.
                    fontSize = (int)(Constants.TransformPixelToPoint(segment.FontProperties[0].FontSize, _resolution) + 0.5);
                // Only families known by name as machine fonts are recorded.
                if (FontFamilyHelper.IsMachineFontKnownByName(fontFamily))
                {

                    if (familySpecificFontSizeToPitchDictionary.ContainsKey(fontFamily))
                    {
                        Dictionary<int, List<int>> sizeToPitchDict = familySpecificFontSizeToPitchDictionary[fontFamily];
                        // Sizes of zero or below are ignored, in both this branch and the one that
                        // creates a new family entry.
                        if (fontSize > 0)
                        {
                            if (sizeToPitchDict.ContainsKey(fontSize))
                            {
                                sizeToPitchDict[fontSize].Add(segment.Pitch);
                            }
                            else
                            {
                                List<int> pitchList = new List<int>();
                                pitchList.Add(segment.Pitch);
                                sizeToPitchDict.Add(fontSize, pitchList);
                            }
                        }
                    }
                    else
                    {
                        if (fontSize > 0)
                        {
                            List<int> pitchList = new List<int>();
                            pitchList.Add(segment.Pitch);
                            Dictionary<int, List<int>> sizeToPitchDict = new Dictionary<int, List<int>>();
                            sizeToPitchDict.Add(fontSize, pitchList);
                            familySpecificFontSizeToPitchDictionary.Add(fontFamily, sizeToPitchDict);
                        }
                    }
                }
            }
        }
    }
}
