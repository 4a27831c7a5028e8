using System;
using System.Collections.Generic;
using EvroLia.Geometry;
using EvroLia.Serialization;
using EvroLia.Messaging;

namespace EvroLia.DocumentObjects
{
    /// <summary>
    /// A phrase with recognition graphQ
    /// </summary>
    /// <remarks>
    /// 	Children: characters (more than one per TextLineSegment in the typical case)
    /// 
    /// 	Parent: text line
    /// 
    /// 	This object sits between text lines and characters, encapsulating a phrase, delimited by one or multiple spaces.
    /// 
    /// 	It has two key functions.
    /// 	First, it enables arrangement of the children in a graph. For the typical case of saving speech-recognition results which may involve multiple segmentations, there is a main-graph and all used graph edges are copied to this one, there are optional ones, where their use can be rejected and additional ones in the speech-recognition.
    /// 	The second function of the text line segment is to collect words with attributes, such as font, language, and identifier in case of ensemble recognition (for example to renumber them in a way that they coincide physically).
    /// </remarks>
    [XmlSerializable("TextLineSegment")]
    public class TextLineSegment
        : Generic.PhysicalUnitWithParentChildrenAndGeometry<TextLine, Character>, IDocumentObjectWithFont
    {
        protected int _layoutSegmentNumber = 0;
        protected int _blankWidth = 0;

        /// <summary>
        /// get or set the layout segment number
        /// </summary>
        /// <value>
        /// The layout segment number
        /// </value>
        public int LayoutSegmentNumber
        {
            get { return _layoutSegmentNumber; }
            set { _layoutSegmentNumber = value; }
        }

        /// <summary>
        /// get or set the width of the space preceding the text line segment
        /// </summary>
        /// <value>
        /// The blank width
        /// </value>
        public int BlankWidth
        {
            get { return _blankWidth; }
            set { _blankWidth = value; }
        }

        protected int _pitch = 0; //!< character pitch

        /// <summary>
        /// get or set the character pitch
        /// </summary>
        /// <value>
        /// The character pitch
        /// </value>
        public int Pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        protected int _thickness = 0; //!< character thickness

        /// <summary>
        /// get or set the character thickness
        /// </summary>
        /// <value>
        /// The character thickness
        /// </value>
        public int Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        protected FontSource _fontSource;

        [XmlAttribute]
        public FontSource FontSource
        {
            get { return _fontSource; }
            set { _fontSource = value; }
        }

        /// <summary>
        /// Flat adjacency list. For each node in turn (start node first, then each child in order)
        /// it lists that node's successors and ends with -1. Successor value k &gt; 0 means child
        /// k-1, and 0 means the end node. Example with two children in a line: "1 -1 2 -1 0 -1".
        /// </summary>
        protected List<int> _graphTopology = new List<int>();

        /// <summary>
        /// Reading Geometry first brings the outline up to date from the children. Setting it
        /// stores the value without doing that.
        /// </summary>
        public override IntParallelogram Geometry
        {
            get
            {
                UpdateRecursively();
                return _geometry;
            }
            set
            {
                _geometry = value;
            }
        }

        public List<Character> Characters
        {
            get { return _children; }
        }

        public List<IDocumentObjectWithFont> FontChildren
        {
            get
            {
                List<IDocumentObjectWithFont> children = new List<IDocumentObjectWithFont>();
                if (Words.Count > 0)
                {
                    foreach (Word w in Words)
                    {
                        children.Add(w);
                    }
                }
                else
                {
                    foreach (Character c in Characters)
                    {
                        children.Add(c);
                    }
                }
                return children;
            }
        }

        // Constructors
        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment"/> class.
        /// </summary>
        /// <remarks>
        /// Function is additionally required for serialization.
        /// </remarks>
        public TextLineSegment()
        {
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment"/> class.
        /// </summary>
        /// <param name="p0_x">The x position of the first corner of the parallelogram.</param>
        /// <param name="p0_y">The y position of the first corner of the parallelogram.</param>
        /// <param name="p1_x">The x position of the second corner of the parallelogram.</param>
        /// <param name="p1_y">The y position of the second corner of the parallelogram.</param>
        /// <param name="p2_x">The x position of the third corner of the parallelogram.</param>
        /// <param name="p2_y">The y position of the third corner of the parallelogram.</param>
        public TextLineSegment(int p0_x, int p0_y, int p1_x, int p1_y, int p2_x, int p2_y)
        {
            this._geometry = new IntParallelogram(p0_x, p0_y, p1_x, p1_y, p2_x, p2_y);
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <remarks>
        /// Function is additionally required for deserialization.
        /// </remarks>
        /// <param name="geometry">The location and dimensions of the text line segment as a parallelogram.</param>
        /// <param name="parentLine">The parent text line.</param>
        public TextLineSegment(IntParallelogram geometry, TextLine parentLine)
        {
            Geometry = geometry;
            if (parentLine != null)
            {
                parentLine.AddChild(this);
            }
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <remarks>
        /// Function is additionally required for deserialization.
        /// </remarks>
        /// <param name="geometry">The location and dimensions of the text line segment as a parallelogram.</param>
        /// <param name="parentLine">The parent text line.</param>
        /// <param name="graphIndices">The graph indices.</param>
        public TextLineSegment(IntParallelogram geometry, TextLine parentLine, List<int> graphIndices)
            : this(geometry, parentLine)
        {
            this._graphTopology = graphIndices;
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <param name="blankWidth">The width of the space preceding the text line segment.</param>
        /// <param name="words">The list of speech recognition words.</param>
        /// <param name="start">The first word to take over.</param>
        /// <param name="stop">The last word to take over.</param>
        public TextLineSegment(int blankWidth, List<Word> words, int start, int stop)
        {
            BlankWidth = blankWidth;
            Pitch = words[start].Pitch;
            Thickness = words[start].Thickness;
            AddOtherWords(words, start, stop);
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <param name="segm">A text line segment that is divided by a space partition.</param>
        /// <param name="start">The first word to take over.</param>
        /// <param name="stop">The last word to take over.</param>
        public TextLineSegment(TextLineSegment segm, int start, int stop)
        {
            this.BlankWidth = segm.BlankWidth;
            this.Pitch = segm.Pitch;
            this.Thickness = segm.Thickness;
            AddOtherWords(segm.Words, start, stop);
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <param name="segments">The list of text line segments to be merged.</param>
        public TextLineSegment(List<TextLineSegment> segments)
        {
            this.BlankWidth = segments[0].BlankWidth;
            this.Pitch = segments[0].Pitch;
            long tmp = 0;
            foreach (TextLineSegment seg in segments)
            {
                tmp += seg.Thickness;
            }
            this.Thickness = (int)(tmp / segments.Count);

            foreach (TextLineSegment seg in segments)
            {
                AddOtherWords(seg.Words, 0, seg.Words.Count - 1);
            }
        }

        public override string ToString()
        {
            return string.Format("TextLineSegment,  {0} characters",
                                 GetNumberOfChildren());
        }

        /// <summary>
        /// The characters are deep-copied first. The proposals of each word are then found again in
        /// the copy by character index and proposal position, so the cloned words refer to the
        /// cloned children. The graph is copied value by value.
        /// </summary>
        public override IDocumentObject CloneData()
        {
            TextLineSegment clone = new TextLineSegment();
            foreach (Character oldChar in this._children)
            {
                Character newChar = (Character)(oldChar.CloneData());
                clone.AddChild(newChar);
            }

            foreach (Word oldWord in this._words)
            {
                Word newWord = new Word();
                foreach (CharacterProposal oldProposal in oldWord.Symbols)
                {
                    // The proposal's parent must be a child of this segment, or the lookup in the
                    // clone fails.
                    int indexChar = ((oldProposal.Parent as Character).GetIndexInTextLineSegment());
                    int indexProp = -1;
                    foreach (CharacterProposal cp in oldProposal.Parent.Children)
                    {
                        indexProp++;
                        if (cp == oldProposal) break;
                    }
                    CharacterProposal newProp = (CharacterProposal)(((Character)(clone.GetChild(indexChar))).GetChild(indexProp));
                    newWord.AddProposal(newProp);
                }
                clone.AddWord(newWord);
            }

            foreach (int ind in this._graphTopology)
            {
                clone._graphTopology.Add(ind);
            }
            return clone;
        }

        public IDocumentObject CloneDataWithoutWords()
        {
            TextLineSegment clone = new TextLineSegment();
            foreach (Character oldChar in this._children)
            {
                Character newChar = (Character)(oldChar.CloneData());
                clone.AddChild(newChar);
            }
            // The clone shares this list instance, so a graph edit on either object affects both.
            clone._graphTopology = this._graphTopology;
            return clone;
        }

        /// <summary>
        /// Returns true when there are no words, or when every word's final result is empty.
        /// Characters are not consulted.
        /// </summary>
        public override bool FinalResultEmpty()
        {
            bool ret = false;
            if (_words == null)
            {
                ret = true;
            }
            if (_words.Count == 0)
            {
                ret = true;
            }
            else
            {
                bool mustHaveNonEmptyResult = false;
                foreach (Word w in _words)
                {
                    if (!w.FinalResultEmpty())
                    {
                        mustHaveNonEmptyResult = true;
                        break;
                    }
                }
                ret = !mustHaveNonEmptyResult;
            }
            return ret;
        }

        /// <summary>
        /// When words exist, spaces count toward the outline only as the very first or very last
        /// symbol of the segment; inner spaces do not widen it. Without words, spaces count only if
        /// they link directly to start or end. If nothing is collected, the previous geometry is
        /// kept.
        /// </summary>
        protected override void UpdateLocalProperties()
        {
            List<IntParallelogram> childGeometries = new List<IntParallelogram>();
            if (Words.Count > 0)
            {
                for (int i = 0, iEnd = Words.Count; i < iEnd; ++i)
                {
                    for (int j = 0, jEnd = Words[i].Symbols.Count; j < jEnd; ++j)
                    {
                        bool fillIn = false;
                        if (!Words[i].Symbols[j].IsSpace())
                        {
                            fillIn = true;
                        }
                        else
                        {
                            if (((i == 0) && (j == 0)) || ((i == iEnd - 1) && (j == jEnd - 1)))
                            {
                                fillIn = true;
                            }
                        }

                        if (fillIn)
                        {
                            Character chr = Words[i].Symbols[j].Parent as Character;
                            if (chr != null)
                            {
                                childGeometries.Add(chr.Geometry);
                            }
                        }
                    }
                }
            }
            else
            {
                List<int> startSucc = GetSuccessorIndicesOfStart();
                List<int> endPred = GetPredecessorIndicesOfEnd();
                for (int i = 0, iEnd = Characters.Count; i < iEnd; ++i)
                {
                    if (!Characters[i].IsSpace())
                    {
                        childGeometries.Add(Characters[i].Geometry);
                    }
                    else
                    {
                        if (startSucc.Contains(i))
                        {
                            childGeometries.Add(Characters[i].Geometry);
                        }
                        else if (endPred.Contains(i))
                        {
                            childGeometries.Add(Characters[i].Geometry);
                        }
                    }
                }
            }

            if (childGeometries.Count != 0)
            {
                _geometry = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(childGeometries);
            }
        }

        /// <summary>
        /// initializes a new instance of the <see cref="TextLineSegment" /> class.
        /// </summary>
        /// <param name="geometry">The location and dimensions of the text line segment as a parallelogram.</param>
        /// <param name="parentLine">The parent text line.</param>
        /// <param name="graphIndices">The graph indices.</param>
        protected void Initialize(IntParallelogram geometry, TextLine parentLine, List<int> graphIndices)
        {
            Geometry = geometry;
            if (parentLine != null)
            {
                parentLine.AddChild(this);
            }
            this._graphTopology = graphIndices;
        }

        #region Additional Properties
        /// <summary>
        /// Gets or sets the graph topology.
        /// </summary>
        /// <value>
        /// The graph topology.
        /// </value>
        /// <remarks>
        /// This property provides partly redundant functionality. See also the methods GetPredecessorIndices / GetSuccessorIndices
        /// and updated the corresponding XML script usage.
        /// </remarks>
        [XmlGraph]
        public List<int> GraphTopology
        {
            get { return _graphTopology; }
            set { _graphTopology = value; }
        }

        /// <summary>
        /// give back the graph Topology as string
        /// </summary>
        /// <remarks>
        /// 		structure: 
        /// 			children represent nodes of the directed Graph
        /// 			0 represents the start
        /// 			-1 represents the end
        /// 		graphToString() writes the indices withourt padding using "Space" as delimeter
        /// </remarks>
        public string GraphTopologyToString()
        {
            string ret = "";
            int graphSize = _graphTopology.Count;
            if (graphSize == 0)
            {
                return ret;
            }
            for (int i = 0; i < graphSize - 1; ++i)
            {
                ret += _graphTopology[i].ToString() + " ";
            }
            ret += _graphTopology[graphSize - 1].ToString();
            return ret;
        }

        /// <summary>
        /// Gets the words.
        /// </summary>
        /// <value>
        /// The words.
        /// </value>
        [XmlElementList]
        public List<Word> Words
        {
            get { return _words; }
        }
        protected List<Word> _words = new List<Word>();

        [XmlElementList]
        public virtual List<IFontProperty> FontProperties
        {
            get { return _fontProperties; }
            set { _fontProperties = value; }
        }
        protected List<IFontProperty> _fontProperties = new List<IFontProperty>();
        #endregion

        #region Overridden Functions
        /// <summary>
        /// remove a child
        /// </summary>
        /// <param name="childCandidate"></param>
        /// <returns>false if the child was not found and nothing ise removed</returns>
        /// <remarks>
        /// removes a child from this object. updates the graph topology.
        /// </remarks>
        public override bool RemoveChild(IDocumentObject childCandidate)
        {
            // An unknown child gives index -1, and the topology update then treats it as the start
            // node's list.
            int indexOfChild = _children.IndexOf((Character)childCandidate);
            UpdateTopologyIndicesBeforeRemovalOfChildWithIndex(indexOfChild);
            return base.RemoveChild(childCandidate);
        }

        /// <summary>
        /// remove all children
        /// </summary>
        /// <remarks>
        /// removes all children from this object and clears the graph topology.
        /// </remarks>
        public override void RemoveAllChildren()
        {
            // Removal runs from the last child backwards, so each topology update renumbers as
            // little as possible.
            while (_children.Count > 0)
            {
                RemoveChild(_children[_children.Count - 1]);
            }
            _graphTopology.Clear();
        }

        /// <summary>
        /// removes a child and resets front and end blanks depending on new first and last child
        /// </summary>
        /// <returns> false if the child does not exist (in this object)</returns>
        public bool RemoveChildAndAdjustBoundarySpaces(IDocumentObject childCandidate)
        {
            int indexOfChild = _children.IndexOf((Character)childCandidate);
            UpdateTopologyIndicesBeforeRemovalOfChildWithIndex(indexOfChild);
            bool ret = base.RemoveChild(childCandidate);

            RemoveStartSpaces();
            RemoveEndSpaces();

            return ret;
        }

        public override void RemoveChild(int i)
        {
            UpdateTopologyIndicesBeforeRemovalOfChildWithIndex(i);
            base.RemoveChild(i);
        }
        #endregion

        #region Geometry Handling
        /// <summary>
        /// determines an approximated textline geometry from the individual word geometries
        /// </summary>
        public IntParallelogram GetFinalGeometry(DoubleParallelogram baselineBasedSegmentGeo, List<IntParallelogram> wordGeos)
        {
            DoubleParallelogram rect = (DoubleParallelogram)(Geometry);
            if ((wordGeos.Count > 0)
                && (!EvroLia.Geometry.Constants.IsEqualWithTolerance(baselineBasedSegmentGeo.GetHeight(), 0.0))
                && (!EvroLia.Geometry.Constants.IsEqualWithTolerance(baselineBasedSegmentGeo.GetWidth(), 0.0)))
            {
                List<DoubleVector2D> diffUp = new List<DoubleVector2D>();
                List<DoubleVector2D> diffDown = new List<DoubleVector2D>();

                List<DoubleVector2D> diffLeft = new List<DoubleVector2D>();
                List<DoubleVector2D> diffRight = new List<DoubleVector2D>();

                foreach (IntParallelogram wordRect in wordGeos)
                {
                    DoubleVector2D topLeft = (DoubleVector2D)(wordRect.P0);
                    DoubleVector2D topRight = (DoubleVector2D)(wordRect.P1);
                    DoubleVector2D bottomLeft = (DoubleVector2D)(wordRect.P2);
                    DoubleVector2D bottomRight = (DoubleVector2D)(wordRect.P3);

                    diffUp.Add(topLeft);
                    diffUp.Add(topRight);
                    diffDown.Add(bottomLeft);
                    diffDown.Add(bottomRight);

                    diffLeft.Add(topLeft);
                    diffLeft.Add(bottomLeft);
                    diffRight.Add(bottomLeft);
                    diffRight.Add(bottomRight);
                }

                // Both axis directions are normalised so that the intersection parameters come out
                // in pixel units.
                DoubleVector2D topDirectionVector = baselineBasedSegmentGeo.E1;
                double topDirVectorLength = topDirectionVector.Norm();
                topDirectionVector = (1 / topDirVectorLength) * topDirectionVector;

                DoubleVector2D paraDirectionVector = baselineBasedSegmentGeo.E2;
                double parahDirVectorLength = paraDirectionVector.Norm();
                paraDirectionVector = (1 / parahDirVectorLength) * paraDirectionVector;

                DoubleVector2D a1 = DoubleVector2D.GetSweepLineStart(diffUp, topDirectionVector, false);
                DoubleVector2D b2 = DoubleVector2D.GetSweepLineStart(diffDown, topDirectionVector, true);
                DoubleVector2D a2 = DoubleVector2D.GetSweepLineStart(diffRight, paraDirectionVector, true);
                DoubleVector2D b1 = DoubleVector2D.GetSweepLineStart(diffLeft, paraDirectionVector, false);

                double lambda = 0;
                DoubleVector2D.FindLineIntersectionPoint(a1, topDirectionVector,
                                                a2, paraDirectionVector, out lambda);

                DoubleVector2D top = a1 + lambda * topDirectionVector;

                DoubleVector2D.FindLineIntersectionPoint(a1, topDirectionVector,
                                                b1, paraDirectionVector, out lambda);

                DoubleVector2D left = a1 + lambda * topDirectionVector;

                DoubleVector2D.FindLineIntersectionPoint(b2, topDirectionVector,
                                                a2, paraDirectionVector, out lambda);

                DoubleVector2D right = b2 + lambda * topDirectionVector;

                rect = new DoubleParallelogram(top, left, right);
            }

            if (rect == null)
            {
                throw new Hint(HintType.InternalGraphicsError);
            }

            return (IntParallelogram)rect;
        }

        /// <summary>
        /// for a word regions (type DoubleParallelorgram), delivers a region, which surrounds all non-space characters
        /// </summary>
        public IntParallelogram GetGeometryOfAllNonSpaceCharacters()
        {
            List<IntParallelogram> childGeometries = new List<IntParallelogram>();
            foreach (Character chr in Characters)
            {
                if (!chr.IsSpace())
                {
                    childGeometries.Add(chr.Geometry);
                }
            }

            if (childGeometries.Count != 0)
            {
                IntParallelogram ret = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(childGeometries);
                return ret;
            }
            else
            {
                return null;
            }
        }
        #endregion 

        #region GetPage
        /// <summary>
        /// get the Page (on which the TextLineSegment lies)
        /// </summary>
        /// <returns>The page.</returns>
        public Page GetPage()
        {
            Page page = null;
            TextLine line = Parent as TextLine;
            if (line != null)
            {
                TextBlock block = line.Parent as TextBlock;
                if (block != null)
                {
                    page = block.Parent as Page;
                }
            }
            return page;
        }
        #endregion

        #region Segmentation Graph Functions
        public void InsertSegmentationAlternative(List<Character> newChars, Character oldStartChar, Character oldEndChar)
        {
            int startIndex = _children.IndexOf(oldStartChar);
            int endIndex = _children.IndexOf(oldEndChar);

            List<int> predecessors = GetPredecessorIndices(startIndex);
            List<int> successors = GetSuccessorIndices(endIndex);

            InsertCharactersBetween(newChars, predecessors, successors);
        }

        /// <summary>
        /// Adds edges that skip the span from oldStartChar to oldEndChar: every predecessor of the
        /// start character gets the end character's successors. The characters in the span stay in
        /// the graph.
        /// </summary>
        public void Deviate(Character oldStartChar, Character oldEndChar)
        {
            int startIndex = _children.IndexOf(oldStartChar);
            int endIndex = _children.IndexOf(oldEndChar);

            List<int> predecessors = GetPredecessorIndices(startIndex);
            List<int> successors = GetSuccessorIndices(endIndex);

            foreach (int pred in predecessors)
            {
                // Find last successor of predecessor "pred"
                int posOfLastSucc = -1;
                if (pred != -1)
                {
                    posOfLastSucc = GetPositionOfLastSuccessorIndexOfDataNode(pred);
                }
                else
                {
                    posOfLastSucc = GetPositionOfLastSuccessorIndexOfStartNode();
                }

                // Append each successor of the end character as successor of "pred" if it is not already in the list
                foreach (int succ in successors)
                {
                    // Successor values are stored as graph ids, child index + 1. A successor of -1
                    // (end) becomes 0 here, which matches the end encoding.
                    bool isAlreadySucc = IsNodeInSubList(succ + 1, posOfLastSucc);
                    if (!isAlreadySucc)
                    {
                        // Each insert goes right after posOfLastSucc. A later successor therefore
                        // lands ahead of an earlier one, but the membership test still covers the
                        // whole sub-list.
                        _graphTopology.Insert(posOfLastSucc + 1, succ + 1);
                    }
                }
            }
        }

        public void InsertOptionalCharacters(List<Character> additionalChars, List<Character> predecessors, List<Character> successors)
        {
            List<int> predIndexList = new List<int>();
            foreach (Character pred in predecessors)
            {
                int predIndex = _children.IndexOf(pred);
                predIndexList.Add(predIndex);
            }

            List<int> succIndexList = new List<int>();
            foreach (Character succ in successors)
            {
                int succIndex = _children.IndexOf(succ);
                succIndexList.Add(succIndex);
            }

            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }

        /// <summary>
        /// The direct edges from each predecessor to each successor are removed first. As a result,
        /// every path between them must pass through the new characters; InsertOptionalCharacters
        /// keeps those direct edges.
        /// </summary>
        public void InsertAdditionalCharacters(List<Character> additionalChars, List<Character> predecessors, List<Character> successors)
        {
            List<int> predIndexList = new List<int>();
            foreach (Character pred in predecessors)
            {
                int predIndex = _children.IndexOf(pred);
                predIndexList.Add(predIndex);
            }

            List<int> succIndexList = new List<int>();
            foreach (Character succ in successors)
            {
                int succIndex = _children.IndexOf(succ);
                succIndexList.Add(succIndex);
            }

            foreach (int predIndex in predIndexList)
            {
                foreach (int succIndex in succIndexList)
                {
                    int succGraphIndex = succIndex + 1;
                    if (succIndex == -1)
                    {
                        succGraphIndex = 0;
                    }
                    RemoveSuccessor(predIndex, succGraphIndex);
                }
            }
            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }


        /// <summary>
        /// The successors are collected before any edges are removed, so the new chain takes over
        /// all former outgoing edges of the predecessors.
        /// </summary>
        public void InsertAdditionalCharactersAfter(List<Character> additionalChars, List<Character> predecessors)
        {
            List<int> predIndexList = new List<int>();
            foreach (Character pred in predecessors)
            {
                int predIndex = _children.IndexOf(pred);
                predIndexList.Add(predIndex);
            }

            List<int> succIndexList = new List<int>();
            foreach (int predIndex in predIndexList)
            {
                foreach (int succOfPred in GetSuccessorIndices(predIndex))
                {
                    succIndexList.Add(succOfPred);
                }
            }

            foreach (int predIndex in predIndexList)
            {
                foreach (int succIndex in succIndexList)
                {
                    int succGraphIndex = succIndex + 1;
                    if (succIndex == -1)
                    {
                        succGraphIndex = 0;
                    }
                    RemoveSuccessor(predIndex, succGraphIndex);
                }
            }
            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }

        public void InsertOptionalStartCharacters(List<Character> additionalChars)
        {
            List<int> predIndexList = new List<int>();
            predIndexList.Add(-1);

            List<int> succIndexList = new List<int>();
            succIndexList = GetSuccessorIndicesOfStart();

            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }

        public void InsertAdditionalStartCharacters(List<Character> additionalChars)
        {
            List<int> predIndexList = new List<int>();
            predIndexList.Add(-1);

            List<int> succIndexList = new List<int>();
            succIndexList = GetSuccessorIndicesOfStart();

            foreach (int succIndex in succIndexList)
            {
                // Start has index -1, so its successors are given as graph ids (index + 1).
                RemoveSuccessor(-1, succIndex + 1);
            }
            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }

        public void InsertOptionalEndCharacters(List<Character> additionalChars)
        {
            List<int> predIndexList = new List<int>();
            predIndexList = GetPredecessorIndicesOfEnd();

            List<int> succIndexList = new List<int>();
            succIndexList.Add(-1);

            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }

        public void InsertAdditionalEndCharacters(List<Character> additionalChars)
        {
            List<int> predIndexList = new List<int>();
            predIndexList = GetPredecessorIndicesOfEnd();

            foreach (int predIndex in predIndexList)
            {
                // Graph value 0 is the end node, so this removes each direct edge to end before
                // the new tail is attached.
                RemoveSuccessor(predIndex, 0);
            }

            List<int> succIndexList = new List<int>();
            succIndexList.Add(-1);

            InsertCharactersBetween(additionalChars, predIndexList, succIndexList);
        }


        /// <summary>
        /// New characters are appended as a chain, each linked to the next. Every predecessor then
        /// gains an edge to the first new character, and the last new character links to each
        /// listed successor. Index -1 means start in predIndexList and end in succIndexList.
        /// Existing edges are left in place, so the new chain runs parallel to them.
        /// </summary>
        public void InsertCharactersBetween(List<Character> newChars, List<int> predIndexList, List<int> succIndexList)
        {
            int oldNumberOfChildren = _children.Count;
            int newNumberOfChars = newChars.Count;
            int firstNodeOfNewSublist = oldNumberOfChildren;

            // Insert children
            foreach (Character chr in newChars)
            {
                AddChild(chr);
            }
            // AddChild is expected to append each character exactly once. Any other count would
            // put the child indices and the graph out of step.
            if (_children.Count != (oldNumberOfChildren + newChars.Count))
            {
                throw new Hint(HintType.InternalDataIncosistency);
            }

            // Create Graph for new nodes
            for (int i = 1; i < newNumberOfChars; ++i)
            {
                _graphTopology.Add(firstNodeOfNewSublist + i + 1);
                _graphTopology.Add(-1);
            }
            // Connect graphs
            foreach (int predIndex in predIndexList)
            {
                // Predecessors must be existing children (or -1 for start). The new characters
                // themselves are not allowed here.
                if ((predIndex < -1) || (predIndex >= oldNumberOfChildren))
                {
                    throw new ArgumentOutOfRangeException();
                }
                int posOfLastSuccessorOfPred = -1;
                if (predIndex == -1)
                {
                    posOfLastSuccessorOfPred = GetPositionOfLastSuccessorIndexOfStartNode();

                }
                else
                {
                    posOfLastSuccessorOfPred = GetPositionOfLastSuccessorIndexOfDataNode(predIndex);
                }
                // The insert goes before the -1 that ends the predecessor's list. Since that
                // position lies before the appended tail, the inserts do not shift the positions
                // of later appended entries.
                _graphTopology.Insert(posOfLastSuccessorOfPred + 1, firstNodeOfNewSublist + 1);
            }
            foreach (int succIndex in succIndexList)
            {
                if ((succIndex < -1) || (succIndex >= oldNumberOfChildren))
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (succIndex == -1)
                {
                    _graphTopology.Add(0);
                }
                else
                {
                    _graphTopology.Add(succIndex + 1);
                }
            }
            // Closes the sub-list of the last new character. With an empty newChars, this still
            // appends an extra terminator.
            _graphTopology.Add(-1);

        }
        #endregion

        #region Words
        /// <summary>
        /// The first symbol must belong to a character of this segment; otherwise a Hint is thrown.
        /// The word also takes on this segment's layout segment number.
        /// </summary>
        public void AddWord(Word word)
        {
            word.LayoutSegmentNumber = _layoutSegmentNumber;
            if (word.Symbols.Count > 0)
            {
                Character chr = word.Symbols[0].Parent as Character;
                if (chr == null)
                {
                    throw new Hint(HintType.InternalDataIncosistency);
                }
                if (chr.Parent != this)
                {
                    throw new Hint(HintType.InternalDataIncosistency);
                }
            }
            _words.Add(word);
        }

        /// <summary>
        /// Each referenced character is cloned and added as a new child, so the copied words refer
        /// only to this segment's own characters. start and stop are inclusive. The graph topology
        /// is not extended here.
        /// </summary>
        public void AddOtherWords(List<Word> words, int start, int stop)
        {
            for (int wordNo = start; wordNo <= stop; ++wordNo)
            {
                Word word = words[wordNo];
                Word newWord = new Word(word.FontProperties, word.FontSource);
                foreach (CharacterProposal cp in word.Symbols)
                {
                    Character chr = cp.Parent as Character;
                    int childInd = chr.GetChildIndex(cp);
                    Character newChar = (chr.CloneData() as Character);
                    CharacterProposal newCP = newChar.GetChild(childInd) as CharacterProposal;
                    AddChild(newChar);
                    newWord.AddProposal(newCP);
                }
                AddWord(newWord);
            }
        }
        #endregion

        #region Rejection Properties
        /// <summary>
        /// With no entries to check, the result is true. Null words or characters are skipped.
        /// </summary>
        public bool IsTotalReject()
        {
            bool ret = true; // virtually true
            if (_words.Count > 0)
            {
                foreach (Word word in _words)
                {
                    if (word != null)
                    {
                        bool curWordRej = word.IsTotalReject(); // something false in this child?
                        if (!curWordRej)
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (Character c in _children)
                {
                    if (c != null)
                    {
                        bool curCharRej = c.IsTotalReject(); // something false in this child?
                        if (!curCharRej)
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }
        #endregion

        #region Advanced Properties

        /// <summary>
        /// An empty segment counts as space.
        /// </summary>
        public bool IsSpace()
        {
            if (Words.Count > 0)
            {
                foreach (Word word in Words)
                {
                    if (word.WordType != WordType.Spaces)
                    {
                        return false;
                    }
                }
            }
            else
            {
                foreach (Character chr in Characters)
                {
                    if (!chr.IsSpace())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks words only, so a segment without words counts as a separator.
        /// </summary>
        public bool IsSeparator()
        {
            foreach (Word word in Words)
            {
                if ((word.WordType != WordType.Spaces)
                    && (word.WordType != WordType.NonSpaceSeparators))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Generates the one space segment.
        /// </summary>
        /// <returns>A new segment holding a single space, or this segment if it is not a space segment.</returns>
        public TextLineSegment GenerateOneSpaceSegment(IntParallelogram blankGeometry)
        {
            // A new segment holding one space is built only when this segment is all spaces and
            // its first word has a symbol. The space takes that symbol's source and confidence.
            if (!IsSpace())
            {
                return this;
            }
            if (Words.Count == 0 || Words[0].Symbols.Count == 0)
            {
                return this;
            }

            Source src = Words[0].Symbols[0].CodeSource;
            CodeConfidence conf = Words[0].Symbols[0].CodeConfidence;

            Character spaceChar = new Character(blankGeometry);
            CharacterProposal propSpace = new CharacterProposal(' ', src, conf);
            spaceChar.AddChild(propSpace);

            TextLineSegment newSegm = new TextLineSegment();
            newSegm.AddChild(spaceChar);
            Word newWord = new Word(FontProperties, FontSource);
            newWord.AddProposal(propSpace);
            newSegm.AddWord(newWord);
            return newSegm;
        }

        /// <summary>
        /// The words 0..wordRightStart-1 go to out1 and the rest to out2. Both halves are new
        /// segments with cloned characters and no parent.
        /// </summary>
        public void SplitBasedOnWords(int wordRightStart, out TextLineSegment out1, out TextLineSegment out2)
        {
            out1 = new TextLineSegment(this, 0, wordRightStart - 1);
            out2 = new TextLineSegment(this, wordRightStart, Words.Count - 1);
        }

        public int GetIndexInLine()
        {
            int res = -1;
            TextLine tl = Parent as TextLine;
            if (tl != null)
            {
                for (int i = 0, iEnd = tl.GetNumberOfChildren(); i < iEnd; ++i)
                {
                    TextLineSegment seg = tl.GetChild(i) as TextLineSegment;
                    if (seg == this)
                    {
                        res = i;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sets the topology to linear.
        /// </summary>
        public void SetLinearTopology()
        {
            _graphTopology.Clear();
            int numNodes = _children.Count;
            // assuming that zero is the first predecessor and that there is only one final successor
            // as suggested by the current schema for xml graphTopology.
            for (int i = 1; i <= numNodes; ++i)
            {
                _graphTopology.Add(i);
                _graphTopology.Add(-1);
            }
            // connect end
            _graphTopology.Add(0);
            _graphTopology.Add(-1);
        }

        /// <summary>
        /// Determines whether the topology is linear.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the topology is linear; otherwise, <c>false</c>.
        /// </returns>
        public bool HasLinearTopology()
        {
            // assuming that zero is the first predecessor and that there is only one final successor
            // as suggested by the current schema for xml graphTopology.
            bool ret = true;
            // A linear graph is pairs "k -1" for k = 1..n, followed by "0 -1". graphLen counts
            // only the pairs, so it must be even and positive. As a result, an empty segment ("0
            // -1") is reported as not linear.
            int graphLen = _graphTopology.Count - 2;
            if ((graphLen > 0)
                && (graphLen % 2 == 0)
                && (_graphTopology[graphLen] == 0)
                && (_graphTopology[graphLen + 1] == -1))
            {
                // check pattern
                for (int i = 0; (i < graphLen) && ret; ++i)
                {
                    if (_graphTopology[i] != i / 2 + 1)
                    {
                        ret = false;
                    }
                    else
                    {
                        // Steps onto the -1 of the pair. The loop increment then moves to the next
                        // pair's value.
                        ++i;
                        if (_graphTopology[i] != -1)
                        {
                            ret = false;
                        }
                    }
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }
        #endregion

        #region Helpers for Graph Handling
        /// <summary>
        /// Gets the index of the position of the first successor index of data node.
        /// </summary>
        /// <param name="dataListIndex">Index of the data list.</param>
        /// <returns>The position of the first successor index of data node.</returns>
        protected int GetPositionOfFirstSuccessorIndexOfDataNode(int dataListIndex)
        {
            // Returns the first position after the (dataListIndex+1)-th -1, which is child
            // dataListIndex's first successor. It is -1 if the graph has too few terminators.
            int ret = -1;
            if ((dataListIndex < 0) || (dataListIndex >= _children.Count))
            {
                throw new ArgumentOutOfRangeException();
            }
            int graphTopologyLen = _graphTopology.Count;
            int sep = 0;
            for (int i = 0; i < graphTopologyLen; ++i)
            {
                if (_graphTopology[i] == -1)
                {
                    ++sep;
                    if (sep == (dataListIndex + 1))
                    {
                        ret = i + 1;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the position of the last successor index of data node.
        /// </summary>
        /// <param name="dataListIndex">Index of the data list.</param>
        /// <returns>The position of the last successor index of data node.</returns>
        protected int GetPositionOfLastSuccessorIndexOfDataNode(int dataListIndex)
        {
            // Returns the position just before the (dataListIndex+2)-th -1, so that an insert at
            // ret+1 appends to the child's list. For an empty list, ret is the preceding -1 and
            // ret+1 is still inside the empty list.
            int ret = -1;
            if ((dataListIndex < 0) || (dataListIndex >= _children.Count))
            {
                throw new ArgumentOutOfRangeException();
            }
            int graphTopologyLen = _graphTopology.Count;
            int sep = 0;
            for (int i = 0; i < graphTopologyLen; ++i)
            {
                if (_graphTopology[i] == -1)
                {
                    ++sep;
                    if (sep == (dataListIndex + 2))
                    {
                        ret = i - 1;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the position of the last successor index of start node.
        /// </summary>
        /// <returns>The position of the last successor index of start node.</returns>
        protected int GetPositionOfLastSuccessorIndexOfStartNode()
        {
            // The start node owns the first sub-list, so its last successor sits just before the
            // first -1. On an empty topology the result is -1, and callers then insert at 0.
            int ret = -1;
            int graphTopologyLen = _graphTopology.Count;
            for (int i = 0; i < graphTopologyLen; ++i)
            {
                if (_graphTopology[i] == -1)
                {
                    ret = i - 1;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the predecessor indices of a given child index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The predecessor indices of a given child index.</returns>
        protected List<int> GetPredecessorIndices(int index)
        {
            // Returns predecessor child indices, with -1 standing for the start node. The count of
            // -1s seen so far tells which node owns the current entry.
            List<int> ret = new List<int>();
            if ((index < 0) || (index >= _children.Count))
            {
                throw new ArgumentOutOfRangeException();
            }
            int graphIndex = index + 1;

            int graphTopologyLen = _graphTopology.Count;
            int sep = 0;
            for (int i = 0; i < graphTopologyLen; ++i)
            {
                if (_graphTopology[i] == graphIndex)
                {
                    if (sep == 0)
                    { // previously found the start node
                        ret.Add(-1);
                    }
                    else
                    { // previously found node with index sep
                        int pred = sep - 1;
                        if (!ret.Contains(pred))
                        {
                            ret.Add(pred);
                        }
                    }
                }
                else if (_graphTopology[i] == -1)
                {
                    ++sep; // next predecessor node
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the indices of the predecessors of the end node.
        /// </summary>
        /// <returns>The indices of the predecessors of the end node.</returns>
        protected List<int> GetPredecessorIndicesOfEnd()
        {
            // Collects the owners of every entry equal to 0 (an edge to end). -1 in the result
            // means the start node links straight to end. Duplicates are not removed here.
            List<int> ret = new List<int>();

            int graphTopologyLen = _graphTopology.Count;
            int sep = 0;
            for (int i = 0; i < graphTopologyLen; ++i)
            {
                if (_graphTopology[i] == 0)
                {
                    if (sep == 0)
                    { // previously we found one of the predecessors of the start node - and not any other node
                        ret.Add(-1);
                    }
                    else
                    { // previously found node with index sep 
                        ret.Add(sep - 1);
                    }
                }
                else if (_graphTopology[i] == -1)
                {
                    ++sep;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the successor indices of sub list.
        /// </summary>
        /// <param name="startIndexInGraphTopology">The start index in graph topology.</param>
        /// <returns>Gets the successor indices of sub list.</returns>
        protected List<int> GetSuccessorIndicesOfSubList(int startIndexInGraphTopology)
        {
            // Reads one sub-list up to its -1. Graph value 0 maps to -1 (end) and k maps to child
            // k-1, without duplicates.
            List<int> ret = new List<int>();
            for (int i = startIndexInGraphTopology; (i < _graphTopology.Count) && (_graphTopology[i] != -1); ++i)
            {
                if (_graphTopology[i] == 0)
                { // succ is end
                    if (!ret.Contains(-1))
                    {
                        ret.Add(-1);
                    }
                }
                else
                {
                    int succ = _graphTopology[i] - 1;
                    if (!ret.Contains(succ))
                    {
                        ret.Add(succ);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the indices of the successors.
        /// </summary>
        /// <param name="indexOfChild">The index of a child.</param>
        /// <returns>The indices of the successors.</returns>
        protected List<int> GetSuccessorIndices(int indexOfChild)
        {
            // -1 is accepted here and stands for the start node.
            if ((indexOfChild < -1) || (indexOfChild >= _children.Count))
            {
                throw new ArgumentOutOfRangeException();
            }
            int startOfSubList = GetGraphIndexOfSubListStart(indexOfChild);
            return GetSuccessorIndicesOfSubList(startOfSubList);
        }

        /// <summary>
        /// Gets the indices of the successors of the start node.
        /// </summary>
        /// <returns>The indices of the successors of the start node.</returns>
        protected List<int> GetSuccessorIndicesOfStart()
        {
            return GetSuccessorIndices(-1);
        }

        /// <summary>
        /// subListIndex may point anywhere inside a sub-list. The scan runs both backwards and
        /// forwards, stopping at the -1 terminators on either side.
        /// </summary>
        private bool IsNodeInSubList(int node, int subListIndex)
        {
            for (int i = subListIndex; (i >= 0) && (_graphTopology[i] >= 0); --i)
            {
                if (node == _graphTopology[i])
                {
                    return true;
                }

            }
            for (int i = subListIndex + 1; (i < _graphTopology.Count) && (_graphTopology[i] >= 0); ++i)
            {
                if (node == _graphTopology[i])
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Walks back over non-negative entries to the first entry of the sub-list that contains
        /// graphInd.
        /// </summary>
        private int GoToStartOfSubListInGraph(int graphInd)
        {
            while ((graphInd >= 0) && (_graphTopology[graphInd] >= 0))
            {
                --graphInd;
            }
            return graphInd + 1;
        }

        private int GoToEndOfSubListInGraph(int graphInd)
        {
            while ((graphInd < _graphTopology.Count) && (_graphTopology[graphInd] >= 0))
            {
                ++graphInd;
            }
            return graphInd - 1;
        }

        /// <summary>
        /// Gets the graph index of sub list start.
        /// </summary>
        /// <param name="indexOfChild">The index of child.</param>
        /// <returns>the graph index of sub list start.</returns>
        private int GetGraphIndexOfSubListStart(int indexOfChild)
        {
            // Skips past indexOfChild+1 terminators. The start node owns the first sub-list, so
            // child i's successors begin after the (i+1)-th -1. indexOfChild -1 yields position 0,
            // the start list.
            int ind = 0;
            while ((ind < _graphTopology.Count) && (indexOfChild >= 0))
            {
                if (_graphTopology[ind] == -1)  // End of subList
                {
                    --indexOfChild;
                }
                ++ind;
            }
            return ind;
        }

        /// <summary>
        /// Gets the graph index of sub list end.
        /// </summary>
        /// <param name="indexOfChild">The index of child.</param>
        /// <returns>the graph index of sub list end.</returns>
        private int GetGraphIndexOfSubListEnd(int indexOfChild)
        {
            int ind = GetGraphIndexOfSubListStart(indexOfChild);

            while ((ind < _graphTopology.Count) && (_graphTopology[ind] >= 0))
            { // go to end of current subList
                ++ind;
            }
            return ind - 1;
        }

        /// <summary>
        /// Gets the graph index of child node.
        /// </summary>
        /// <param name="indexOfChild">The index of a child.</param>
        /// <returns>the graph index of child Node.</returns>
        private int GetGraphIndexOfChildNode(int indexOfChild)
        {
            // Same walk as GetGraphIndexOfSubListStart, but one step earlier: it returns the
            // position of the -1 that closes the previous sub-list.
            int retIndexOfGraph = 0;
            while ((retIndexOfGraph < _graphTopology.Count) && (indexOfChild >= 0))
            {
                if (_graphTopology[retIndexOfGraph] == -1)  // End of subList
                {
                    --indexOfChild;
                }
                ++retIndexOfGraph;
            }
            return retIndexOfGraph - 1;
        }

        /// <summary>
        /// Must run while the child is still in _children, because the -1 terminators are counted
        /// against child indices. Before the node is dropped, its successors are copied to every
        /// node that points to it, so paths through it stay connected. Graph values above the
        /// removed id are then lowered by one.
        /// </summary>
        private void UpdateTopologyIndicesBeforeRemovalOfChildWithIndex(int indexOfChild)
        {
            if ((_graphTopology == null) || (_graphTopology.Count == 0))
            {
                return;
            }
            // With one child or none left, no edges can survive the removal, so the whole topology
            // is cleared.
            if (_children.Count <= 1)
            {
                _graphTopology.Clear();
                return;
            }

            // Special situation: the character to be deleted has the sucessors i, i+ 1, ..., i + n
            // but it's predecessors do NOT have i, i + 1, ..., i + n as another successors.
            // To overcome this problem, we take all successors i, i + 1, ..., i + n of the character to be deleted 
            // and add them as successors to the predecessors of the character to be deleted if neccessary
            // == therefore we will not loose coverage!
            // 1. Store successor indices of node to be deleted
            int succId = indexOfChild + 1;
            int ind = GetGraphIndexOfSubListStart(indexOfChild);
            List<int> successorSubList = new List<int>();
            while ((ind < _graphTopology.Count) && (_graphTopology[ind] >= 0))
            {
                if (!successorSubList.Contains(_graphTopology[ind]))
                {
                    successorSubList.Add(_graphTopology[ind]);
                }
                ++ind;
            }
            if (successorSubList.Count == 0)
            {
                return;
            }
            // 2.
            ind = 0;
            // Scans every successor sub-list, including the start node's list. Each list that
            // names the doomed node gets that node's successors appended. Inserting at ind keeps
            // the new entries inside the same sub-list, before its -1.
            for (; ind < _graphTopology.Count; ++ind)
            {
                if (_graphTopology[ind] >= 0)
                {
                    List<int> currentSuccList = new List<int>();
                    while ((ind < _graphTopology.Count) && (_graphTopology[ind] >= 0))
                    {
                        if (!currentSuccList.Contains(_graphTopology[ind]))
                        {
                            currentSuccList.Add(_graphTopology[ind]);
                        }
                        ++ind;
                    }
                    if (currentSuccList.Contains(succId))
                    {  // The node to be deleted is in that list --> copy successors
                        foreach (int succ in successorSubList)
                        {
                            if (!currentSuccList.Contains(succ))
                            {    // If this successor index does not exsist
                                _graphTopology.Insert(ind, succ);
                                ++ind;
                            }
                        }
                    }
                }
            }

            // Update successors of predecessor nodes
            // remove child node, ie. it has no successors
            int graphInd = GetGraphIndexOfChildNode(indexOfChild);
            // Position graphInd holds the -1 that closes the preceding sub-list. Removing it, and
            // then the following entries up to the next -1, removes the whole sub-list of this
            // child.
            if (graphInd < _graphTopology.Count)
            {
                _graphTopology.RemoveAt(graphInd);   // remove -1, ie. child node, ie. delete child node
            }
            while ((graphInd < _graphTopology.Count) && (_graphTopology[graphInd] >= 0)) // remove all successors of the child node
            {
                _graphTopology.RemoveAt(graphInd);
            }


            // Update remaining successors
            ind = 0;
            // References to the removed node are deleted, not renumbered. Any value above succId
            // shifts down by one to match the child list after the removal.
            while (ind < _graphTopology.Count)
            {
                if (_graphTopology[ind] == succId)
                {
                    _graphTopology.RemoveAt(ind);
                }
                else if (_graphTopology[ind] > succId)
                {
                    --_graphTopology[ind]; // decrease all indices that come after indexOfChild by one
                    ++ind;
                }
                else
                {
                    ++ind;
                }
            }
        }

        /// <summary>
        /// predIndex -1 selects the start node's list. succIndex is a graph value (child index + 1,
        /// or 0 for end), not a child index. Only the first matching entry is removed.
        /// </summary>
        protected void RemoveSuccessor(int predIndex, int succIndex)
        {
            int ind = 0;
            int sep = 0;
            // The loop advances to the first entry after the (predIndex+1)-th -1. When the next
            // sub-list is empty, ind stays on the -1, so the for loop below ends at once.
            while (sep < predIndex + 1)
            {  // searching succList of pred
                ++ind;
                if (_graphTopology[ind] == -1)
                {
                    ++sep;
                    if ((ind < _graphTopology.Count - 1) && (_graphTopology[ind + 1] != -1))
                    {
                        ++ind;
                    }
                }
            }
            // ind is now pointing at the first successor of the searched predecessor
            for (; _graphTopology[ind] != -1; ++ind)
            {
                if (_graphTopology[ind] == succIndex)
                {  // remove current succ (=succIndex) of pred (=predIndex)
                    _graphTopology.RemoveAt(ind);
                    return;
                }
            }
        }

        /// <summary>
        /// Leading space characters, those that are direct successors of start, are removed one at
        /// a time. Each removal rewires the graph, so the successor list has to be recomputed
        /// before the next one.
        /// </summary>
        private void RemoveStartSpaces()
        {
            if (_children.Count == 0)
            {
                return;
            }
            bool moveIncremented = false;
            do
            {
                moveIncremented = false;
                List<int> predecessors = GetSuccessorIndicesOfStart();
                int indexDel = -100;
                foreach (int p in predecessors)
                {
                    if (p != -1)
                    {
                        if (_children[p].IsSpace())
                        {
                            moveIncremented = true;
                            indexDel = p;
                            break;
                        }
                    }
                }
                if (moveIncremented)
                {
                    RemoveChild(indexDel);
                }
            }
            while (moveIncremented);
        }

        /// <summary>
        /// The mirror of RemoveStartSpaces, applied to the characters that link directly to the end
        /// node.
        /// </summary>
        private void RemoveEndSpaces()
        {
            if (_children.Count == 0)
            {
                return;
            }
            bool moveIncremented = false;
            do
            {
                moveIncremented = false;
                List<int> predecessors = GetPredecessorIndicesOfEnd();
                int indexDel = -100;
                foreach (int p in predecessors)
                {
                    if (p != -1)
                    {
                        if (_children[p].IsSpace())
                        {
                            moveIncremented = true;
                            indexDel = p;
                            break;
                        }
                    }
                }
                if (moveIncremented)
                {
                    RemoveChild(indexDel);
                }
            }
            while (moveIncremented);
        }

        /// <summary>
        /// Searches recursively along the graph, but only along the first successor of each node.
        /// When the end (-1) is met among the successors before charNoB is found, the result is
        /// false.
        /// </summary>
        private bool IsCharacterSuccessor(int charNoA, int charNoB)
        {
            List<int> successors = GetSuccessorIndices(charNoA);
            if (successors.Count > 0)
            {
                foreach (int succ in successors)
                {
                    if (succ < 0)
                    {
                        return false;
                    }
                    if (succ == charNoB)
                    {
                        return true;
                    }
                }
                // no break before
                foreach (int succ in successors)
                {
                    return IsCharacterSuccessor(succ, charNoB);
                }
            }
            return false;
        }

        public bool IsCharacterSuccessor(Character charA, Character charB)
        {
            if ((charA.Parent != this) || (charB.Parent != this))
            {
                return false;
            }
            int charNoA = _children.IndexOf(charA);
            int charNoB = _children.IndexOf(charB);
            return IsCharacterSuccessor(charNoA, charNoB);
        }

        public Character FindFirstValidCharacter()
        {
            Character first = null;
            foreach (Character c in Characters)
            {
                if (!c.IsTotalReject())
                {
                    first = c;
                    break;
                }
            }
            return first;
        }

        /// <summary>
        /// firstWordWithValidFamilyInformation is the first word whose family is valid. The font
        /// index holds the first valid word seen up to that point.
        /// </summary>
        private void FindFirstWordWithValidFontInformation(out int firstWordWithValidFontInformation, out int firstWordWithValidFamilyInformation)
        {
            firstWordWithValidFontInformation = -1;
            firstWordWithValidFamilyInformation = -1;
            for (int i = 0, iEnd = Words.Count; i < iEnd; ++i)
            {
                bool validFamily = false;
                bool valid = Words[i].HasValidFontInfo(out validFamily);

                if (firstWordWithValidFontInformation == -1)
                {
                    if (valid)
                    {
                        firstWordWithValidFontInformation = i;
                    }
                }
                if (validFamily)
                {
                    firstWordWithValidFamilyInformation = i;
                    break;
                }
            }
        }
        #endregion

        public bool IsCompletelyFontProcessedFromPDF()
        {
            bool res = true;
            if (Words.Count > 0)
            {
                foreach (Word word in _words)
                {
                    if (!word.IsCompletelyFontProcessedFromPDF())
                    {
                        res = false;
                        break;
                    }
                }
            }
            else
            {
                foreach (Character c in Characters)
                {
                    if (!c.IsCompletelyFontProcessedFromPDF())
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// The result is true only when the segment is neither completely processed nor
        /// unprocessed.
        /// </summary>
        public bool IsPartiallyFontProcessedFromPDF()
        {
            return !(IsCompletelyFontProcessedFromPDF() || (IsNotFontProcessedFromPDFAtAll()));
        }

        public bool IsNotFontProcessedFromPDFAtAll()
        {
            bool res = true;
            if (Words.Count > 0)
            {
                foreach (Word word in _words)
                {
                    if (!word.IsNotFontProcessedFromPDFAtAll())
                    {
                        res = false;
                        break;
                    }
                }
            }
            else
            {
                foreach (Character c in Characters)
                {
                    if (!c.IsNotFontProcessedFromPDFAtAll())
                    {
                        res = false;
                        break;
                    }
                }
            }
            return res;
        }

        public bool HasValidFontInfo(out bool validFamily)
        {
            bool res = false;
            validFamily = false;
            // Only the first font property's family is examined.
            if (!IsSpace() && FontProperties != null && FontProperties.Count > 0)
            {
                res = true;
                FontFamily fam = FontProperties[0].FontFamily;
                if (FontFamilyHelper.IsMachineFontKnownByName(fam)
                    || fam == FontFamily.Handwriting || fam == FontFamily.HandCursive || fam == FontFamily.Inhomogeneous)
                {
                    validFamily = true;
                }
            }
            return res;
        }
    }
}
