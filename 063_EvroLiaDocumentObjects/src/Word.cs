/*
 * Models a recognized word as an ordered list of character proposals whose characters all lie in
 * one text line segment, and derives its properties from those proposals on demand. Pitch and
 * thickness come from the segment of the first symbol, and the geometry comes from the characters'
 * parallelograms. The word type comes from a state machine over Unicode categories, and its result
 * is cached until AddProposal adds a symbol. IsSegmentStart compares a word with the one before
 * it, using layout segment number, pitch and the first font property, to decide where a new
 * segment begins.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

using EvroLia.Geometry;
using EvroLia.Serialization;
using EvroLia.Messaging;

namespace EvroLia.DocumentObjects
{
    #region Word class

    /// <summary>
    /// Word is a list of Symbols without isSpace property.
    /// </summary>
    [XmlSerializable("Word")]
    public class Word : ILogicalUnit, IDocumentObjectWithGeometry, IDocumentObjectWithFont
    {
        #region member classes
        #endregion // member classes


        #region instance variables
        /// <summary>
        /// Proposals in reading order. AddProposal keeps them tied to characters of one segment,
        /// and the geometry and type methods read each proposal's Parent as a Character.
        /// </summary>
        private List<CharacterProposal> _symbols = new List<CharacterProposal>();

        protected Int32 _layoutSegmentNumber;
        /// <summary>
        /// Cache for WordType: _wordType is valid only while _wordTypeDetermined is true, and
        /// AddProposal clears the flag so the next read recomputes it.
        /// </summary>
        protected bool _wordTypeDetermined;
        protected WordType _wordType;

        /// <summary>
        /// Only the first entry is consulted by HasValidFontInfo and IsSegmentStart.
        /// </summary>
        protected List<IFontProperty> _fontProperties = new List<IFontProperty>();
        protected FontSource _fontSource;
        #endregion // instance variables


        #region public methods
        /// <summary>
        /// An empty word with layout segment number 0; its type is computed on first read.
        /// </summary>
        public Word()
        {
            _layoutSegmentNumber = 0;
            _wordTypeDetermined = false;
        }

        /// <summary>
        /// Proposals go through AddProposal, so a list mixing characters of different segments
        /// throws Hint InvalidType partway. Font properties stay an empty list and the font source
        /// keeps its default.
        /// </summary>
        public Word(List<CharacterProposal> symbols)
        {
            _layoutSegmentNumber = 0; // as it is a copy construction, all new members need to be set in here.
            foreach (CharacterProposal symbol in symbols)
                AddProposal(symbol);
            _wordTypeDetermined = false; // The add symbol method may overturn this setting.
        }

        public Word(List<IFontProperty> fontProperties, FontSource fontSource)
        {
            _layoutSegmentNumber = 0;
            // Keeps the caller's list object itself, so later edits to that list show up in this
            // word.
            _fontProperties = fontProperties;
            FontSource = fontSource;
            _wordTypeDetermined = false;
        }

        /// <summary>
        /// Compared by IsSegmentStart, where a different number always starts a new segment.
        /// </summary>
        public int LayoutSegmentNumber
        {
            get { return _layoutSegmentNumber; }
            set { _layoutSegmentNumber = value; }
        }

        [XmlElementList]
        public List<IFontProperty> FontProperties
        {
            get { return _fontProperties; }
            set { _fontProperties = value; }
        }

        /// <summary>
        /// Indexes straight into FontProperties, so an index outside it throws from the List
        /// indexer.
        /// </summary>
        public virtual IFontProperty GetFontProperty(int i)
        {
            return _fontProperties[i];
        }

        public virtual void SetFontProperty(int i, IFontProperty property)
        {
            _fontProperties[i] = property;
        }

        /// <summary>
        /// The live list. Adding through it skips AddProposal's segment check and leaves a cached
        /// WordType unchanged, so new symbols belong in AddProposal.
        /// </summary>
        [XmlReferenceList]
        public List<CharacterProposal> Symbols
        { get { return _symbols; } }

        /// <summary>
        /// Taken from the segment holding the first symbol's character. It is 0 when the word is
        /// empty or that parent chain is not Character then TextLineSegment.
        /// </summary>
        public int Pitch
        {
            get
            {
                int pitch = 0;
                if (Symbols.Count > 0)
                {
                    Character character = Symbols[0].Parent as Character;
                    if (character != null)
                    {
                        TextLineSegment segment = character.Parent as TextLineSegment;
                        if (segment != null)
                            pitch = segment.Pitch;
                    }
                }
                return pitch;
            }
        }

        /// <summary>
        /// Same lookup as Pitch, returning the segment's thickness or 0.
        /// </summary>
        public int Thickness
        {
            get
            {
                int thickness = 0;
                if (Symbols.Count > 0)
                {
                    Character character = Symbols[0].Parent as Character;
                    if (character != null)
                    {
                        TextLineSegment segment = character.Parent as TextLineSegment;
                        if (segment != null)
                            thickness = segment.Thickness;
                    }
                }
                return thickness;
            }
        }

        /// <summary>
        /// Joins each proposal's Code text in symbol order.
        /// </summary>
        public override string ToString()
        {
            string text = "";
            foreach (CharacterProposal symbol in _symbols)
                text += symbol.Code.ToString();
            return text;
        }

        /// <summary>
        /// The copy shares the proposal objects, which go through AddProposal again. Its layout
        /// segment number is 0, and its font properties and font source are not carried over.
        /// </summary>
        public virtual IDocumentObject CloneData()
        {
            return new Word(Symbols);
        }

        /// <summary>
        /// Always 0 here; the method is virtual.
        /// </summary>
        public virtual int GetTotalConfidence()
        {
            return 0;
        }

        /// <summary>
        /// True for an empty word or when every proposal reports an empty final result; one
        /// non-empty proposal makes it false.
        /// </summary>
        public bool FinalResultEmpty()
        {
            bool isEmpty = false;
            // An object contained in an object list always exists.
            // Therefore, if the list is empty, it is a "NullObject" and we may say, we consider an empty list a null list.
            if (_symbols.Count == 0)
            {
                isEmpty = true;
            }
            else
            {
                bool oneSymbol = false;
                foreach (CharacterProposal proposal in _symbols)
                    if (!proposal.FinalResultEmpty())
                    {
                        oneSymbol = true;
                        break;
                    }
                isEmpty = !oneSymbol;
            }

            return isEmpty;
        }

        #region IDocumentObjectWithFont
        /// <summary>
        /// Builds a new list on each call; a proposal that does not implement
        /// IDocumentObjectWithFont appears as null.
        /// </summary>
        public List<IDocumentObjectWithFont> FontChildren
        {
            get
            {
                List<IDocumentObjectWithFont> symbols = new List<IDocumentObjectWithFont>();
                foreach (CharacterProposal symbol in Symbols)
                    symbols.Add(symbol as IDocumentObjectWithFont);
                return symbols;
            }
        }

        /// <summary>
        /// Returns true for a word with at least one non-space symbol and at least one font
        /// property. validFamily is then true when the first property's family is a known machine
        /// font or one of Handwriting, HandCursive or Inhomogeneous. An empty word counts as a
        /// space and returns false.
        /// </summary>
        public bool HasValidFontInfo(out bool validFamily)
        {
            bool retval = false;
            validFamily = false;

            if (!IsSpace() && FontProperties != null && FontProperties.Count > 0)
            {
                retval = true;
                // for spaces font info is not relevant
                FontFamily family = FontProperties[0].FontFamily;
                if (    FontFamilyHelper.IsMachineFontKnownByName(family) 
                    ||  family == FontFamily.Handwriting
                    ||  family == FontFamily.HandCursive
                    ||  family == FontFamily.Inhomogeneous)
                    validFamily = true;
            }

            return retval;
        }

        [XmlAttribute]
        public FontSource FontSource
        {
            get { return _fontSource; }
            set { _fontSource = value; } // unfortunately lazy evaluation is not possible 
        }
        #endregion // IDocumentObjectWithFont
        #endregion // public methods


        #region private methods

        #endregion // private methods

        #region IDocumentObjectWithGeometry
        /// <summary>
        /// Computed on each read as the surrounding parallelogram of all character geometries.
        /// Every proposal must have a Character parent, since a null from the cast fails on
        /// symbol.Geometry.
        /// </summary>
        public EvroLia.Geometry.IntParallelogram Geometry
        { 
            get 
            {
                List<EvroLia.Geometry.IntParallelogram> symbolGeos = new List<EvroLia.Geometry.IntParallelogram>();
                foreach (CharacterProposal proposal in _symbols)
                {
                    Character symbol = proposal.Parent as Character;
                    symbolGeos.Add(symbol.Geometry);
                }
                return 
                    EvroLia.Geometry.IntParallelogram
                        .GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(symbolGeos)
                            .CorrectSmallDistortions();
        
            } 
        }



        // This method generates the final geometry of the word from the geometries of the symbols it contains.
        // Size and orientation are the same ans in the original geometry of the words, shape and position might change, because the geometries 
        // on the symbols are defined in terms of the bounding parallelogram and therefore are not reliable for orientation detection purposes.
        // We introduce the notion of the base line of a segment, which contains the symbols (and other elements contained the segment).
        // The base line is defined as a point in the middle of the segment and a direction, which is taken as the average direction of all line segments.
        // For each symbol, we need to select a point based on its minimum bounding rectangle (MBR) to calculate the distance to the base line, 
        // from which eventually the height of the MBR can be extracted by looking for the maximum minus minimum value of all the symbols.
        public EvroLia.Geometry.IntParallelogram GetFinalGeometry(EvroLia.Geometry.DoubleParallelogram baselineBasedSegmentGeo)
        {
            // Without symbols, or with a segment geometry of nearly zero height or width, the word
            // keeps its plain Geometry converted to doubles.
            EvroLia.Geometry.DoubleParallelogram geometry = (DoubleParallelogram)Geometry;
            if (Symbols.Count > 0 &&
                (!EvroLia.Geometry.Constants.IsEqualWithTolerance(baselineBasedSegmentGeo.GetHeight(), 0)) &&
                (!EvroLia.Geometry.Constants.IsEqualWithTolerance(baselineBasedSegmentGeo.GetWidth(), 0)))
            {
                List<Character> characters = new List<Character>();
                foreach (CharacterProposal symbol in Symbols)
                {
                    Character character = symbol.Parent as Character;
                    characters.Add(character);
                }

                List<EvroLia.Geometry.DoubleVector2D> points0, points1, points01;
                points0 = new List<EvroLia.Geometry.DoubleVector2D>();
                points1 = new List<EvroLia.Geometry.DoubleVector2D>();
                points01 = new List<EvroLia.Geometry.DoubleVector2D>();
                List<EvroLia.Geometry.DoubleVector2D> points2;
                points2 = new List<EvroLia.Geometry.DoubleVector2D>();
                // Each character adds two corners to each of four point sets: P0 and P1, P2 and
                // P3, P0 and P2, and P1 and P3. Each set is later swept along one segment axis.
                foreach (Character character in characters)
                {
                    EvroLia.Geometry.DoubleVector2D p0, p1, p2, p3;
                    p0 = (EvroLia.Geometry.DoubleVector2D)character.Geometry.P0;
                    p1 = (EvroLia.Geometry.DoubleVector2D)character.Geometry.P1;
                    p2 = (EvroLia.Geometry.DoubleVector2D)character.Geometry.P2;
                    p3 = (EvroLia.Geometry.DoubleVector2D)character.Geometry.P3;
                    points0.Add(p0);
                    points0.Add(p1);
                    points1.Add(p2);
                    points1.Add(p3);
                    points01.Add(p0);
                    points01.Add(p2);
                    points2.Add(p1);
                    points2.Add(p3);
                }

                EvroLia.Geometry.DoubleVector2D e;
                // E1 and E2 of the segment geometry give the directions of the result's sides, so
                // the word takes the segment's orientation instead of the characters' own.
                e = baselineBasedSegmentGeo.E1;
                EvroLia.Geometry.DoubleVector2D f;
                f = baselineBasedSegmentGeo.E2;

                // Each GetSweepLineStart call takes a point set, an axis and a side flag, and
                // returns a start point for a line along that axis. The left and bottom lines run
                // along e, and the right top and bottom right lines run along f.
                EvroLia.Geometry.DoubleVector2D leftLinePoint = EvroLia.Geometry.DoubleVector2D.GetSweepLineStart(points0, e, false);
                EvroLia.Geometry.DoubleVector2D bottomLinePoint = EvroLia.Geometry.DoubleVector2D.GetSweepLineStart(points1, e, true);
                EvroLia.Geometry.DoubleVector2D rightTopLinePoint = EvroLia.Geometry.DoubleVector2D.GetSweepLineStart(points01, f, true);
                EvroLia.Geometry.DoubleVector2D bottomRightLinePoint = EvroLia.Geometry.DoubleVector2D.GetSweepLineStart(points2, f, false);
                double a;
                a = 0.0;
                // FindLineIntersectionPoint gives the parameter a along the first line, so each
                // corner is that line's start point plus a times its direction. Each of the three
                // calls overwrites a.
                EvroLia.Geometry.DoubleVector2D.FindLineIntersectionPoint(leftLinePoint, e, rightTopLinePoint, f, out a);
                EvroLia.Geometry.DoubleVector2D bottomLeft;
                bottomLeft = leftLinePoint + a * e;
                EvroLia.Geometry.DoubleVector2D topRight;
                EvroLia.Geometry.DoubleVector2D.FindLineIntersectionPoint(leftLinePoint, e, bottomRightLinePoint, f, out a);
                topRight = leftLinePoint + a * e;
                EvroLia.Geometry.DoubleVector2D bottomRight;
                EvroLia.Geometry.DoubleVector2D.FindLineIntersectionPoint(bottomLinePoint, e, rightTopLinePoint, f, out a);
                bottomRight = bottomLinePoint + a * e;
                // Three corners define the result, passed in the order bottom left, top right,
                // bottom right.
                geometry = new DoubleParallelogram(bottomLeft, topRight, bottomRight);
            }            
            return (EvroLia.Geometry.IntParallelogram)geometry;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Computed lazily and kept until AddProposal invalidates it.
        /// </summary>
        public WordType WordType
        {
            get
            {
                if (!_wordTypeDetermined)
                {
                    _wordType = DetermineWordType();
                    _wordTypeDetermined = true;
                }
                return _wordType;
            }
        }

        /// <summary>
        /// The first proposal is always accepted. A later one whose parent is a Character must
        /// share that Character's parent object with the first symbol's character, or Hint
        /// InvalidType is thrown. A new proposal without a Character parent skips the check, while
        /// a first symbol without one makes every later Character proposal throw.
        /// </summary>
        public void AddProposal(CharacterProposal proposal)
        {
            Character newChar = proposal.Parent as Character;
            if (newChar != null && _symbols.Count > 0)
            {
                Character curChar = Symbols[0].Parent as Character;
                if (curChar != null)
                {
                    if (curChar.Parent != newChar.Parent)
                        throw new EvroLia.Messaging.Hint(HintType.InvalidType);
                }
                else
                    throw new EvroLia.Messaging.Hint(HintType.InvalidType);
            }

            _symbols.Add(proposal);
            _wordTypeDetermined = false;
        }

        /// <summary>
        /// True for an empty word, since no symbol fails the test.
        /// </summary>
        public bool IsCompletelyFontProcessedFromPDF()
        {
            bool isProcessed = true;
            foreach (CharacterProposal symbol in _symbols)
                if (!symbol.IsCompletelyFontProcessedFromPDF())
                {
                    isProcessed = false;
                    break;
                }
            return isProcessed;
        }

        /// <summary>
        /// True only when at least one symbol is completely processed and at least one is not;
        /// empty or uniform words give false.
        /// </summary>
        public bool IsPartiallyFontProcessedFromPDF()
        {
            bool isPartiallyProcessed = false;
            bool processedFound = false;
            bool unprocessedFound = false;
            foreach (CharacterProposal symbol in _symbols)
            {
                if (symbol.IsCompletelyFontProcessedFromPDF())
                    processedFound = true;
                else
                    unprocessedFound = true;
                if (processedFound && unprocessedFound)
                {
                    isPartiallyProcessed = true;
                    break;
                }
            }
            return isPartiallyProcessed;
        }

        /// <summary>
        /// True when no symbol is completely processed, including for an empty word. Together with
        /// the two methods above it puts each non-empty word into exactly one case, while an empty
        /// word matches both the complete and the not-at-all case.
        /// </summary>
        public bool IsNotFontProcessedFromPDFAtAll()
        {
            bool isNotProcessed = true;
            foreach (CharacterProposal symbol in _symbols)
                if (symbol.IsCompletelyFontProcessedFromPDF())
                {
                    isNotProcessed = false;
                    break;
                }
            return isNotProcessed;
        }

        /// <summary>
        /// Null entries are skipped. The word is a total reject when no non-null symbol says
        /// otherwise, which includes an empty word.
        /// </summary>
        public bool IsTotalReject()
        {
            bool isTotalReject = true;
            foreach (CharacterProposal symbol in _symbols)
                if (symbol != null && !symbol.IsTotalReject())
                {
                    isTotalReject = false;
                    break;
                }
            return isTotalReject;
        }

        /// <summary>
        /// True only when every symbol is a space; an empty word counts as a space.
        /// </summary>
        public bool IsSpace()
        {
            bool isSpace = true;
            foreach (CharacterProposal symbol in _symbols)
                if (!symbol.IsSpace())
                {
                    isSpace = false;
                    break;
                }
            return isSpace;
        }

        /// <summary>
        /// The tests run in order and the first decisive one wins. Spaces and separator words never
        /// start a segment, and a different layout segment number or pitch always does. Missing
        /// font properties on either word mean no start; otherwise family, combined family-style,
        /// style and rounded point size of the first font properties are compared. previousWord
        /// must not be null.
        /// </summary>
        public bool IsSegmentStart(Word previousWord, double verticalResolution)
        {
            if (WordType == WordType.Spaces || WordType == WordType.NonSpaceSeparators)
                return false;
            if (_layoutSegmentNumber != previousWord.LayoutSegmentNumber)
                return true;
            if (Pitch != previousWord.Pitch)
                return true;
            if (_fontProperties.Count == 0 || previousWord.FontProperties.Count == 0)
                return false;

            IFontProperty property = _fontProperties[0];
            IFontProperty previousProperty = previousWord.FontProperties[0];
            if (property.FontFamily != previousProperty.FontFamily)
                return true;
            if (property.FontFamilyStyle != previousProperty.FontFamilyStyle)
                return true;
            if (property.FontStyle != previousProperty.FontStyle)
                return true;

            // Adding 0.5 before the cast rounds a positive point size to the nearest whole point,
            // so sizes that differ by only a fraction of a point after conversion count as equal.
            short pointSize = (short)(EvroLia.Geometry.Constants.TransformPixelToPoint((double)property.FontSize, (int)verticalResolution) + 0.5);
            short previousPointSize = (short)(EvroLia.Geometry.Constants.TransformPixelToPoint((double)previousProperty.FontSize, (int)verticalResolution) + 0.5);
            return pointSize != previousPointSize;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Runs a state machine over the symbols' Unicode categories, starting at Unknown. The
        /// first symbol chooses a class, and each later symbol either keeps it, moves it to a
        /// broader class or drops it to Mixed. Example: 'Hello' goes UppercaseLetters, then
        /// Capitalized at the second symbol and stays there. 'HEllo' goes UppercaseLetters twice,
        /// then MixedUpperLowercaseLetters, and '12a' goes DecimalDigitNumbers twice, then Mixed.
        /// An empty word stays Unknown.
        /// </summary>
        private WordType DetermineWordType()
        {
            WordType state = WordType.Unknown;
            // Counts symbols already handled, so i is 1 while the second symbol is examined;
            // Capitalized needs a lowercase letter exactly there.
            int i = 0;
            foreach (CharacterProposal proposal in _symbols)
            {
                UnicodeCategory category = proposal.GetUnicodeCategory();
                switch(state)
                {
                    case WordType.Unknown:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.UppercaseLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.LowercaseLetters; break;
                            case UnicodeCategory.OtherLetter: state = WordType.OtherLetters; break;
                            case UnicodeCategory.DecimalDigitNumber: state = WordType.DecimalDigitNumbers; break;
                            case UnicodeCategory.ConnectorPunctuation: 
                            case UnicodeCategory.DashPunctuation: 
                            case UnicodeCategory.OpenPunctuation: 
                            case UnicodeCategory.ClosePunctuation: 
                            case UnicodeCategory.InitialQuotePunctuation: 
                            case UnicodeCategory.FinalQuotePunctuation: 
                            case UnicodeCategory.OtherPunctuation:                              
                            case UnicodeCategory.MathSymbol: 
                            case UnicodeCategory.CurrencySymbol: 
                                state = WordType.NonSpaceSeparators; break;
                            case UnicodeCategory.SpaceSeparator: 
                                state = WordType.Spaces; break;
                            default: 
                                state = WordType.Mixed; break;
                        }
                        break;
                    case WordType.UppercaseLetters:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.UppercaseLetters; break;
                            case UnicodeCategory.LowercaseLetter: 
                                if (i==1)
                                    state = WordType.Capitalized; 
                                else
                                    state = WordType.MixedUpperLowercaseLetters; 
                                break;
                            case UnicodeCategory.OtherLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            default: state = WordType.Mixed; break;
                        } 
                        break;
                    case WordType.LowercaseLetters:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.MixedUpperLowercaseLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.LowercaseLetters; break;
                            case UnicodeCategory.OtherLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            default: state = WordType.Mixed; break;
                        }
                        break;
                    case WordType.Capitalized:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.MixedUpperLowercaseLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.Capitalized; break;
                            case UnicodeCategory.OtherLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            default: state = WordType.Mixed; break;
                        }
                        break;
                    case WordType.OtherLetters:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            case UnicodeCategory.OtherLetter: state = WordType.OtherLetters; break;
                            default: state = WordType.Mixed; break;
                        }
                        break;
                    case WordType.MixedUpperLowercaseLetters: 
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.MixedUpperLowercaseLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.MixedUpperLowercaseLetters; break;
                            case UnicodeCategory.OtherLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            default: state = WordType.Mixed; break;
                        }
                        break;
                    case WordType.MixedEuropeanNonEuropeanLetters:
                        switch(category)
                        {
                            case UnicodeCategory.UppercaseLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            case UnicodeCategory.LowercaseLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            case UnicodeCategory.OtherLetter: state = WordType.MixedEuropeanNonEuropeanLetters; break;
                            default: state = WordType.Mixed; break;
                        }
                        break;
                    // Digit, space and separator words stay in their class only while every symbol
                    // has a matching category; any other symbol makes them Mixed.
                    case WordType.DecimalDigitNumbers:
                        if (category == UnicodeCategory.DecimalDigitNumber) 
                            state = WordType.DecimalDigitNumbers;
                        else
                            state = WordType.Mixed;
                        break;
                    case WordType.NonSpaceSeparators:
                        switch (category)
                        {
                            case UnicodeCategory.ConnectorPunctuation:
                            case UnicodeCategory.DashPunctuation:
                            case UnicodeCategory.OpenPunctuation:
                            case UnicodeCategory.ClosePunctuation:
                            case UnicodeCategory.InitialQuotePunctuation:
                            case UnicodeCategory.FinalQuotePunctuation:
                            case UnicodeCategory.OtherPunctuation:
                            case UnicodeCategory.MathSymbol:
                            case UnicodeCategory.CurrencySymbol:
                                state = WordType.NonSpaceSeparators;
                                break;
                            default:
                                state = WordType.Mixed;
                                break;
                        }
                        break;
                    case WordType.Spaces: 
                        if (category == UnicodeCategory.SpaceSeparator)
                            state = WordType.Spaces;
                        else
                            state = WordType.Mixed;
                        break;
                    default: 
                        state = WordType.Mixed; 
                        break;
                }
                // From Mixed every category leads back to Mixed, so the remaining symbols are not
                // examined.
                if (state == WordType.Mixed) 
                    break;
                i++;
            }
            // The result is checked once more against alternative proposals before it is returned.
            return VerifyWordType(state);
        }

        // This method potentially sets back a word to WordType.Mixed if only one letter type is involved, its actual type could be verified as another type 
        // than it was initially assigned. An example is a bounding box of a word, where the recognizer is only confident about the numbers involved.
        // Until stated otherwise we take this to be a mixed type as well.
        private WordType VerifyWordType(WordType inWordType)
        {
            // no need to verify any word with more than three letters. It is considered sufficient.
            if (_symbols.Count >= 4)
                return inWordType;
            
            // Classes not listed here, such as UppercaseLetters, LowercaseLetters, Capitalized,
            // OtherLetters or DecimalDigitNumbers, reach the check below.
            switch (inWordType)
            {
                case WordType.Unknown:
                case WordType.Mixed:
                case WordType.MixedUpperLowercaseLetters:
                case WordType.MixedEuropeanNonEuropeanLetters:
                case WordType.NonSpaceSeparators:
                case WordType.Spaces: 
                    // no need to verify the following as they can not contain a subgroup which is orgarnised like a word.
                    return inWordType;
                default:
                    // loop over all symbols and verify if the type they represent is per default a different one.
                    int letterCounter = 0;
                    foreach (CharacterProposal proposal in _symbols)
                    {
                        // get its character object and look up alternatives of the same character to verify if they are the same typed.
                        Character character = proposal.Parent as Character;
                        if (character != null)
                        {
                            UnicodeCategory categoryProposedChar = proposal.GetUnicodeCategory();
                            foreach (CharacterProposal alternativeChild in character.Children)
                            {
                                if (alternativeChild != proposal)
                                {
                                    UnicodeCategory categoryOtherChild = alternativeChild.GetUnicodeCategory();
                                    if (categoryProposedChar != categoryOtherChild)
                                    {
                                        // if at least two of the versions are different, then the character is a mixed character as well.
                                        // We therefore may stop verification of this particular symbol, i.e. jump into the next iteration of the outer loop.
                                        letterCounter++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Only when every symbol is counted does the word become Mixed. Example: in a
                    // two-symbol DecimalDigitNumbers word where each digit's character also has a
                    // letter proposal, the count is 2, equal to the symbol count, and the word
                    // turns Mixed. If one digit has only digit alternatives, the count is 1 and
                    // the type stays.
                    if (_symbols.Count == letterCounter)
                    {
                        inWordType = WordType.Mixed;
                    }
                    break;
            }
            return inWordType;
        }
        #endregion
    }

    #endregion
}
