/*
 * Groups the enumeration-symbol lines of a page's text blocks by their sequence of symbol types.
 * It then derives a nesting level for each line from its indentation and that sequence, checks
 * whether levels and symbol values form a consistent enumeration, and appends the result to a text
 * file. Analyze runs the steps in a fixed order: SortByType fills _typeLineCollection, CheckLevels
 * sets each line's Level, CheckLevelReliabilityAndAdjust unifies levels per group and fills the
 * numeric values, and CheckReadingOrder orders the lines by position and compares neighbours. Each
 * step reads fields that the previous step wrote into the shared BlockLineInfo objects. The regex
 * matches in each BlockInfo's LineNumber_ItemSymbol must carry one named group per symbol type and
 * a "Left" group.
 */
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvroLia.Geometry;

namespace EvroLia.LogicalLayout
{

    /// <summary>
    /// Data structures
    /// </summary>
    internal class BlockLineInfo
    {
        /// <summary>
        /// Distance of the line's bottom-left corner from the block's top-left edge line, set when
        /// the line is created; it feeds the indentation histogram and the cluster lookup.
        /// </summary>
        internal int BlockLineStartDistance = UnsetStartDistance;
        /// <summary>
        /// Sentinel value; both places that create lines overwrite it with a real distance straight
        /// away.
        /// </summary>
        internal const int UnsetStartDistance = -100000;
        /// <summary>
        /// Holds two entries once filled: index 0 is the block's position in the input list and
        /// index 1 is the line number key from LineNumber_ItemSymbol.
        /// </summary>
        internal List<int> BlockLineIndex = new List<int>();
        /// <summary>
        /// Numeric value of each symbol, left-padded with int.MinValue, so position k refers to
        /// nesting depth k; CheckReadingOrder may overwrite the padding with the parent line's
        /// values.
        /// </summary>
        internal List<int> NumericSymbolIndex = new List<int>();
        /// <summary>
        /// First the position of the line's entry in the sorted level list, later replaced by its
        /// group's highest level; it stays -1 when nothing matched.
        /// </summary>
        internal int Level = UnsetLevel;
        /// <summary>
        /// UnsetLevel equals the -1 that CheckLevels writes for lines without a matching level
        /// entry.
        /// </summary>
        internal const int UnsetLevel = -1, InconsistentLevel = 0;
    }

    /// <summary>
    /// One candidate logical level, made of an indentation cluster number (1-based, or -1) and a
    /// symbol type sequence; a LevelInfo's position in the sorted list becomes the level number
    /// given to lines.
    /// </summary>
    internal class LevelInfo
    {
        internal int IndentationLevel = -1;
        internal List<EnumerationSymbols.EnumerationType> SymbolList;
    }

    public class EnumerationAnalyzer
    {
        /// <summary>
        /// The position of each block in this list is the block index stored in BlockLineIndex[0].
        /// </summary>
        List<BlockInfo> _inputData = new List<BlockInfo>();
        /// <summary>
        /// Lines grouped by symbol type sequence. A Dictionary compares List keys by reference, so
        /// SortByType keeps one list instance per distinct sequence and uses that same instance for
        /// every lookup.
        /// </summary>
        Dictionary<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> _typeLineCollection = new Dictionary<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>>();
        /// <summary>
        /// All lines of all groups in block and line order; it is filled by
        /// SortByGeometricalPosition and read by CheckReadingOrder and Print.
        /// </summary>
        List<BlockLineInfo> _geometricallySortedList = new List<BlockLineInfo>();

        /// <summary>
        /// Initialize with page of text blocks
        /// </summary>
        /// <param name="input"></param>
        public EnumerationAnalyzer(List<BlockInfo> input)
        {
            // Only the reference is stored, so the blocks' symbol data must not change before
            // Analyze finishes.
            _inputData = input;
        }

        /// <summary>
        /// Enumeration identification. Uses brute force as first approach.
        /// Bad thing: it only works for well ordered and balanced sets of enumeration items
        /// </summary>
        public void Analyze()
        {
            SortByType();
            CheckLevels();
            // A block whose lines in one group have different levels makes the result unreliable.
            // The reading-order check is then skipped, because it needs consistent levels and
            // filled numeric values.
            bool reliable = CheckLevelReliabilityAndAdjust();
            if (reliable) {
                reliable = CheckReadingOrder();
            }
            // Output is written whether or not the checks passed; the flag only adds a hint and
            // decides whether the sorted listing is printed.
            Print(reliable);
        }

        public void Print(bool reliable)
        {
            // Opens the file in append mode, so every analyzed page adds a section to the same
            // file; a missing directory makes the constructor throw.
            System.IO.StreamWriter file = new System.IO.StreamWriter(@"D:\TMP\EnumerationEvaluation.txt", true);
            if (file != null)
            {
                file.WriteLine(">>>>Next page:");
                if (!reliable)
                {
                    file.WriteLine("HINT: ENUMERATION INFO NOT RELIABLE");
                }
                file.WriteLine("\n\n%%%List sorted by symbol sequence:");
                // First section: each group's symbol types joined by asterisks, followed by every
                // line's indices, level, start distance and numeric values.
                foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
                {
                    foreach (EnumerationSymbols.EnumerationType t in entry.Key)
                    {
                        file.Write(t.ToString());
                        file.Write(" * ");
                    }
                    file.WriteLine();
                    List<BlockLineInfo> list = entry.Value;
                    foreach (BlockLineInfo lineInfo in list)
                    {
                        file.WriteLine("Block {0}, line {1}: level {2} (start distance: {3})",
                            lineInfo.BlockLineIndex[0],
                            lineInfo.BlockLineIndex[1],
                            lineInfo.Level,
                            lineInfo.BlockLineStartDistance);
                        file.Write("Symbol value(s): ");
                        foreach (int index in lineInfo.NumericSymbolIndex)
                        {
                            // int.MinValue marks a padded outer level that has no symbol of its
                            // own.
                            if (index == int.MinValue)
                            {
                                file.Write("Unset #");
                            }
                            else
                            {
                                file.Write(index.ToString() + " # ");
                            }
                        }
                        file.Write("\n");
                    }
                }
                // The geometric list is printed only when both checks passed.
                if (reliable)
                {
                    file.WriteLine("\n%%%Reliable, geometrically sorted list:");
                    foreach (BlockLineInfo lineInfo in _geometricallySortedList)
                    {
                        file.WriteLine("Block {0}, line {1}: level {2}",
                            lineInfo.BlockLineIndex[0],
                            lineInfo.BlockLineIndex[1],
                            lineInfo.Level);
                        file.Write("Symbol value(s): ");
                        // Prints at most Level + 1 values, the depths up to the line's own level;
                        // for example, level 1 with three stored values prints the first two.
                        int count = lineInfo.NumericSymbolIndex.Count < lineInfo.Level + 1 ? lineInfo.NumericSymbolIndex.Count : lineInfo.Level + 1;
                        for (int j = 0; j < count; j++)
                        {
                            if (lineInfo.NumericSymbolIndex[j] == int.MinValue)
                            {
                                file.Write("Unset #");
                            }
                            else
                            {
                                file.Write(lineInfo.NumericSymbolIndex[j].ToString() + " # ");
                            }
                        }
                        file.Write("\n");
                    }
                }

                file.Close();
            }
        }

        /// <summary>
        /// Sorts the line info elements found by the symbol type (key)
        /// </summary>
        void SortByType()
        {
            // Holds each distinct key instance in creation order; the same instances serve as
            // dictionary keys.
            List<List<EnumerationSymbols.EnumerationType>> currentKeyList = new List<List<EnumerationSymbols.EnumerationType>>();
            int numberOfTextBlocks = _inputData.Count;
            for (int i = 0; i < numberOfTextBlocks; i++)
            {
                Dictionary<int, List<Match>> itemSymbolLineNumbers = _inputData[i].LineNumber_ItemSymbol;
                foreach (KeyValuePair<int, List<Match>> entry in itemSymbolLineNumbers)
                {
                    List<EnumerationSymbols.EnumerationType> key = new List<EnumerationSymbols.EnumerationType>();
                    // Takes at most one symbol type per regex match on the line, in match order.
                    GenerateKeyFromSymbols(entry, ref key);
                    bool typeFound = false;
                    // Compares element by element, because the dictionary would treat an equal but
                    // separate list as a new key.
                    foreach (List<EnumerationSymbols.EnumerationType> keyList in currentKeyList)
                    {
                        bool isEqual = true;
                        if (keyList.Count == key.Count)
                        {
                            for (int k = 0; k < key.Count; k++)
                            {
                                if (keyList[k] != key[k])
                                {
                                    isEqual = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            isEqual = false;
                        }
                        if (isEqual)
                        {
                            ExtendLineList(keyList, i, entry);
                            typeFound = true;
                            break;
                        }
                    }
                    if (!typeFound)
                    {
                        // No existing group has this sequence, so the fresh key instance starts a
                        // new group.
                        StartNewLineList(i, entry, key, ref currentKeyList);
                    }
                }
            }
        }

        /// <summary>
        /// For each match, picks the first type in Enum.GetValues order whose named group captured
        /// text. A match with no non-empty type group adds nothing, so the key can be shorter than
        /// the match list.
        /// </summary>
        private void GenerateKeyFromSymbols(KeyValuePair<int, List<Match>> entry, ref List<EnumerationSymbols.EnumerationType> key)
        {
            foreach (Match matches in entry.Value)
            {
                foreach (EnumerationSymbols.EnumerationType enumerationType in System.Enum.GetValues(typeof(EnumerationSymbols.EnumerationType)))
                {
                    if (matches.Groups[enumerationType.ToString()].Value != "")
                    {
                        key.Add(enumerationType);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Looks the group up with the stored key instance, which is why SortByType passes keyList
        /// and not the newly built key.
        /// </summary>
        private void ExtendLineList(List<EnumerationSymbols.EnumerationType> listEntry, int i, KeyValuePair<int, List<Match>> entry)
        {
            List<BlockLineInfo> lineInfoList = _typeLineCollection[listEntry];
            BlockLineInfo lineInfo = new BlockLineInfo();
            lineInfo.BlockLineIndex.Add(i);
            lineInfo.BlockLineIndex.Add(entry.Key);
            IntParallelogram blockGeometry = _inputData[i].Block.Geometry;
            // Measures how far the line's bottom-left corner lies from the line through the
            // block's top-left corner along edge E2; this serves as the line's indentation inside
            // its block.
            int startDistance = Constants.DoubleToInt(_inputData[i].Block.TextLines[entry.Key].Geometry.BottomLeft.GetAbsoluteDistanceFromLine(blockGeometry.TopLeft, blockGeometry.E2));
            lineInfo.BlockLineStartDistance = startDistance;
            lineInfoList.Add(lineInfo);
        }
        /// <summary>
        /// Computes the same distance as ExtendLineList, but also creates the group list and
        /// registers the key in both the dictionary and currentKeyList.
        /// </summary>
        private void StartNewLineList(int i, KeyValuePair<int, List<Match>> entry, List<EnumerationSymbols.EnumerationType> key, ref List<List<EnumerationSymbols.EnumerationType>> currentKeyList)
        {
            List<BlockLineInfo> lineInfoList = new List<BlockLineInfo>();
            BlockLineInfo lineInfo = new BlockLineInfo();
            lineInfo.BlockLineIndex.Add(i);
            lineInfo.BlockLineIndex.Add(entry.Key);
            IntParallelogram blockGeometry = _inputData[i].Block.Geometry;
            int startDistance = Constants.DoubleToInt(_inputData[i].Block.TextLines[entry.Key].Geometry.BottomLeft.GetAbsoluteDistanceFromLine(blockGeometry.TopLeft, blockGeometry.E2));
            lineInfo.BlockLineStartDistance = startDistance;
            lineInfoList.Add(lineInfo);
            _typeLineCollection.Add(key, lineInfoList);
            currentKeyList.Add(key);
        }

        /// <summary>
        /// Analyze physical - logical levels
        /// </summary>
        private void CheckLevels()
        {
            // Clusters the start distances of all lines on the page, so lines with similar
            // indentation share a cluster number across blocks.
            IntSizeHistogram indentHisto = new IntSizeHistogram();
            GenerateIndentationHistogram(indentHisto);
            List<SizeCluster> sizeClusters = indentHisto.GetClusterCandidates(0.1, 0);
            List<LevelInfo> sortedLevelList = new List<LevelInfo>();
            // Builds the ordered list of (indentation cluster, symbol sequence) pairs; their
            // positions become the level numbers.
            GenerateSortedLevelList(sizeClusters, ref sortedLevelList);
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                int keyCount = entry.Key.Count;
                List<BlockLineInfo> blockLineInfoEntry = entry.Value;
                int blockInfoCount = blockLineInfoEntry.Count;
                for (int i = 0; i < blockInfoCount; i++)
                {
                    // Uses the same cluster lookup as GenerateSortedLevelList, so each line finds
                    // an entry that was built from an equal pair.
                    int indentationLevel = GetIndentationLevel(blockLineInfoEntry[i].BlockLineStartDistance, sizeClusters);
                    int level = -1;
                    int count = sortedLevelList.Count;
                    for (int j = 0; j < count; j++)
                    {
                        if (indentationLevel == sortedLevelList[j].IndentationLevel)
                        {
                            if (keyCount == sortedLevelList[j].SymbolList.Count)
                            {
                                bool isEqual = true;
                                for (int k = 0; k < keyCount; k++)
                                {
                                    if (sortedLevelList[j].SymbolList[k] != entry.Key[k])
                                    {
                                        isEqual = false;
                                        break;
                                    }
                                }
                                if (isEqual)
                                {
                                    //Found index in sortedLevelList!
                                    level = j;
                                    break;
                                }
                            }
                        }
                    }
                    // Level is the 0-based position of the first entry with the same cluster and
                    // the same symbol sequence, or -1 if none matches.
                    blockLineInfoEntry[i].Level = level;
                }
            }
        }

        /// <summary>
        /// Inserts one LevelInfo per line, ordered by cluster number, then by symbol count, then by
        /// GetOrder of the last symbol type; duplicates are merged afterwards.
        /// </summary>
        private void GenerateSortedLevelList(List<SizeCluster> sizeClusters, ref List<LevelInfo> sortedLevelList)
        {
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                int keyCount = entry.Key.Count;
                // Only the last symbol type decides the order between sequences of equal length;
                // every key must have at least one element, or this index throws.
                EnumerationSymbols.EnumerationType enumeratorType = entry.Key[entry.Key.Count - 1];
                List<BlockLineInfo> blockLineInfoEntry = entry.Value;
                int blockInfoCount = blockLineInfoEntry.Count;
                for (int i = 0; i < blockInfoCount; i++)
                {
                    int indentationLevel = GetIndentationLevel(blockLineInfoEntry[i].BlockLineStartDistance, sizeClusters);
                    LevelInfo levelInfo = new LevelInfo();
                    levelInfo.IndentationLevel = indentationLevel;
                    levelInfo.SymbolList = entry.Key;
                    bool found = false;
                    int count = sortedLevelList.Count;
                    for (int j = 0; j < count; j++)
                    {
                        // Lower cluster numbers come first, so lines without a cluster (-1) sort
                        // to the front.
                        if (indentationLevel < sortedLevelList[j].IndentationLevel)
                        {
                            //Insert new level before this level
                            sortedLevelList.Insert(j, levelInfo);
                            found = true;
                            break;
                        }
                        else if (indentationLevel == sortedLevelList[j].IndentationLevel)
                        {
                            //Compare the sizes of the key list and the list of symbols
                            int symbolListCount = sortedLevelList[j].SymbolList.Count;
                            // At equal indentation, shorter symbol sequences come first; a longer
                            // one matches no branch and keeps scanning.
                            if (keyCount < symbolListCount)
                            {
                                //Insert new level before
                                sortedLevelList.Insert(j, levelInfo);
                                found = true;
                                break;
                            }
                            else if (keyCount == symbolListCount)
                            {
                                var last1 = sortedLevelList[j].SymbolList[symbolListCount - 1];
                                // If the new last type Precedes the existing entry's last type,
                                // the new entry goes directly in front of it.
                                if (EnumerationSymbols.GetOrder(enumeratorType, last1) == EnumerationSymbols.EnumerationTypeOrder.Precedes)
                                {
                                    // Inserts directly before the existing entry of equal
                                    // length.
                                    sortedLevelList.Insert(j, levelInfo);
                                }
                                else
                                {
                                    // Otherwise scanning continues past this entry; if nothing
                                    // later fits, the entry is appended.
                                    continue;
                                }
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        // Reached when the new entry sorts after every existing entry, or when the
                        // list is empty.
                        sortedLevelList.Add(levelInfo);
                    }
                }
            }
            //Reduce to one representative per level (necessary for indention with tabs not whitespaces)
            ReduceToOneRepresentativePerLevel(ref sortedLevelList);
        }

        /// <summary>
        /// Removes an entry that has the same cluster and symbol sequence as its direct
        /// predecessor. The i-- makes the loop re-check the same position after a removal, so a run
        /// of three equal entries shrinks to one.
        /// </summary>
        private void ReduceToOneRepresentativePerLevel(ref List<LevelInfo> sortedLevelList)
        {
            for (int i = 0; i < sortedLevelList.Count - 1; i++)
            {
                if (sortedLevelList[i].IndentationLevel == sortedLevelList[i + 1].IndentationLevel)
                {
                    if (sortedLevelList[i].SymbolList.Count == sortedLevelList[i + 1].SymbolList.Count)
                    {
                        bool isEqual = true;
                        for (int j = 0; j < sortedLevelList[i].SymbolList.Count; j++)
                        {
                            if (sortedLevelList[i].SymbolList[j] != sortedLevelList[i + 1].SymbolList[j])
                            {
                                isEqual = false;
                                break;
                            }
                        }
                        if (isEqual)
                        {
                            sortedLevelList.RemoveAt(i + 1);
                            i--;
                        }
                    }
                }
            }
        }

        private void GenerateIndentationHistogram(IntSizeHistogram indentHisto)
        {
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                foreach (BlockLineInfo lineInfoEntry in entry.Value)
                {
                    // Each line's start distance is added once, together with its group entry.
                    indentHisto.UpdateEntry(lineInfoEntry.BlockLineStartDistance, entry);
                }
            }
        }

        /// <summary>
        /// Returns the longest symbol sequence length over all groups, or 0 if there are no groups.
        /// </summary>
        private int GetMaxSymbolLevel()
        {
            int max = 0;
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                if (entry.Key.Count > max)
                    max = entry.Key.Count;
            }
            return max;
        }

        /// <summary>
        /// Returns the 1-based number of the first cluster whose Min..Max range contains the
        /// distance, or -1 if none does; with clusters 0..5 and 20..30, a distance of 25 gives 2.
        /// </summary>
        private int GetIndentationLevel(int distToStart, List<SizeCluster> sizeClusters)
        {
            int level = -1;
            for (int i = 0; i < sizeClusters.Count; i++)
            {
                if (distToStart >= sizeClusters[i].Min)
                {
                    if (distToStart <= sizeClusters[i].Max)
                    {
                        level = i + 1;
                        break;
                    }
                }
            }
            return level;
        }

        /// <summary>
        /// Within each group, every block must give all of its lines a single level. If so, every
        /// line in the group gets the group's highest level and its padded numeric values. Returns
        /// false once any block has mixed levels.
        /// </summary>
        private bool CheckLevelReliabilityAndAdjust()
        {
            bool success = true;
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                Dictionary<int, List<int>> blockLevelDict = new Dictionary<int, List<int>>();
                // Maps each block index to the distinct levels that its lines in this group have.
                GenerateBlockLevelDict(entry, ref blockLevelDict);
                int maxLevel = -1;
                foreach (KeyValuePair<int, List<int>> entry2 in blockLevelDict)
                {
                    if (entry2.Value.Count != 1)
                    {
                        success = false;
                        // Leaves only the per-block loop. Because success stays false, this group
                        // and all later groups are not adjusted, while earlier groups keep their
                        // adjustments.
                        break;
                    }
                    else if (entry2.Value[0] > maxLevel)
                    {
                        maxLevel = entry2.Value[0];
                    }
                }
                if (success)
                {
                    //Adjust maxLevel
                    for (int i = 0; i < entry.Value.Count; i++)
                    {
                        BlockLineInfo lineinfo = entry.Value[i];
                        // Puts all lines of the group on the deepest level seen in any block; for
                        // example, levels 1 and 3 in two blocks give 3.
                        lineinfo.Level = maxLevel;
                        List<Match> matches = _inputData[lineinfo.BlockLineIndex[0]].LineNumber_ItemSymbol[lineinfo.BlockLineIndex[1]];
                        List<int> intList = GetIntList(entry.Key, matches);
                        // Pads on the left so the list has Level + 1 entries: at level 2, the
                        // value list [3] becomes [Unset, Unset, 3]. A longer list gives a negative
                        // count and stays unpadded.
                        int missingCount = maxLevel - intList.Count + 1;
                        for (int j = 0; j < missingCount; j++)
                        {
                            intList.Insert(0, int.MinValue);
                        }
                        entry.Value[i].NumericSymbolIndex = intList;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Keys by BlockLineIndex[0] and records each level only once per block.
        /// </summary>
        private static void GenerateBlockLevelDict(KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> input, ref Dictionary<int, List<int>> blockLevelDict)
        {
            foreach (BlockLineInfo entry in input.Value)
            {
                if (blockLevelDict.ContainsKey(entry.BlockLineIndex[0]))
                {
                    if (!blockLevelDict[entry.BlockLineIndex[0]].Contains(entry.Level))
                    {
                        blockLevelDict[entry.BlockLineIndex[0]].Add(entry.Level);
                    }
                }
                else
                {
                    List<int> levelList = new List<int>();
                    levelList.Add(entry.Level);
                    blockLevelDict.Add(entry.BlockLineIndex[0], levelList);
                }
            }
        }

        /// <summary>
        /// Walks neighbouring lines in position order. A step may go at most one level deeper, and
        /// symbol values must not decrease unless numbering restarts at 1. Returns false on the
        /// first violation.
        /// </summary>
        private bool CheckReadingOrder()
        {
            bool notReadable = false;
            //This requires that levels are already consistent. Next: sort by geometrical order.
            SortByGeometricalPosition();
            //Check if increase in logical level corresponds to decrease in symbol value
            int geoCount = _geometricallySortedList.Count;
            // Compares pairs i and i+1, so fewer than two lines always counts as readable.
            for (int i = 0; i < geoCount - 1; i++)
            {
                int level1stLine = _geometricallySortedList[i].Level;
                int level2ndLine = _geometricallySortedList[i + 1].Level;
                List<int> symbolsFirstLine = _geometricallySortedList[i].NumericSymbolIndex;
                List<int> symbolsSecondLine = _geometricallySortedList[i + 1].NumericSymbolIndex;
                if (level1stLine < level2ndLine)
                {
                    // One level deeper: the child inherits the parent's values in its leading
                    // unset positions, so a parent [2] and a child [Unset, 1] give [2, 1]. This
                    // writes into the stored list, which Print later shows.
                    if (level1stLine == level2ndLine - 1)
                    {
                        int countE = symbolsSecondLine.Count;
                        for (int j = 0; j < countE; j++)
                        {
                            // Stops at the child's first value of its own, so only the leading
                            // padding is filled.
                            if (symbolsSecondLine[j] != int.MinValue) break;
                            symbolsSecondLine[j] = symbolsFirstLine[j];
                        }
                    }
                    else
                    {
                        // A jump of more than one level deeper makes the sequence unreadable.
                        notReadable = true;
                        break;
                    }
                }
                // A decrease is allowed only when the second line restarts the numbering.
                if (IntListHelper.LessThan(symbolsSecondLine, symbolsFirstLine))
                {
                    bool consideredOK = false;
                    if (symbolsSecondLine.Count > 0)
                    {
                        if (symbolsSecondLine[0] == 1)
                        {
                            //Special case 01.00. 02.* ...
                            if (symbolsSecondLine.Count == 1 || symbolsSecondLine[1] == 0)
                            {
                                consideredOK = true;
                            }
                        }
                    }
                    if (!consideredOK)
                    {
                        notReadable = true;
                        break;
                    }
                }
            }
            return !notReadable;
        }

        /// <summary>
        /// Sorts the lines by their geometrical (en-)coding.
        /// </summary>
        private void SortByGeometricalPosition()
        {
            foreach (KeyValuePair<List<EnumerationSymbols.EnumerationType>, List<BlockLineInfo>> entry in _typeLineCollection)
            {
                foreach (BlockLineInfo lineInfo in entry.Value)
                {
                    // The [block, line] pair is the sort key, so lines from different groups
                    // interleave by position.
                    List<int> key = lineInfo.BlockLineIndex;
                    int count = _geometricallySortedList.Count;
                    bool inserted = false;
                    for (int i = 0; i < count; i++)
                    {
                        // Inserts before the first element that the key is less than, per
                        // IntListHelper.LessThan; equal keys keep their arrival order.
                        if (IntListHelper.LessThan(key, _geometricallySortedList[i].BlockLineIndex))
                        {
                            _geometricallySortedList.Insert(i, lineInfo);
                            inserted = true;
                            break;
                        }
                    }
                    // Appended when no existing element compares greater.
                    if (!inserted) { _geometricallySortedList.Add(lineInfo); }
                }
            }
        }

        /// <summary>
        /// Converts each match's "Left" group text into a number with TypeToNumber, using the
        /// symbol type at the same position in the group key.
        /// </summary>
        private List<int> GetIntList(List<EnumerationSymbols.EnumerationType> types, List<Match> itemSymbolMatches)
        {
            List<int> intList = new List<int>();
            int count = itemSymbolMatches.Count;
            for (int i = 0; i < count; i++)
            {
                string s = itemSymbolMatches[i].Groups["Left"].Value;
                // Types and matches are indexed together, so the key must be at least as long as
                // the match list.
                int val = EnumerationSymbols.TypeToNumber(types[i], s);
                intList.Add(val);
            }
            return intList;
        }
    }
} 
