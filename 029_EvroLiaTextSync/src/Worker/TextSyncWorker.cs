/*
 * Builds flat lists of SyncCharacter entries from a page's blocks, lines and segments, then uses
 * twin links between two such lists to copy untwinned characters into a destination layout.
 * CreateSyncCharacterList and its FromBlock and FromLine helpers stamp each entry with running
 * segment, line and block counters passed by ref, so equal numbers sit in adjacent list positions,
 * which IsOrgSegmUsed and IsOrgLineUsed rely on. The Add methods walk forward from an index, clone
 * characters without twins through TextSyncAuxiliary.CloneSyncChar and attach them to a segment, a
 * new segment or a new line. The block step calls the line step, which calls the segment step, and
 * each reports the last index it consumed. AddMixedModeCharsToSegm handles entries with
 * one-to-many twin links, either merging a one-to-one pair or inserting the other list's
 * characters as a segmentation alternative.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Geometry;
using EvroLia.TextSync.Auxiliary;
using EvroLia.Graph;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Find;

namespace EvroLia.TextSync.Worker
{
    class TextSyncWorker : TextSynchronizer
    {
        /// <summary>
        /// Appends one entry per character of the page to syncCharacters, block by block, and
        /// advances the three counters so that a later call can continue numbering where this one
        /// stopped. Every block must be a TextBlock, because the cast at the loop head throws
        /// otherwise.
        /// </summary>
        public static void CreateSyncCharacterList(List<SyncCharacter> syncCharacters, Page TextPage, List<TextBlock> twistTextBlockList, ref int segmNo, ref int lineNo, ref int blockNo)
        {
            foreach (IBlock block in TextPage.Blocks)
            {
                TextBlock textBlock = (TextBlock)block;

                // When a list for rotated blocks is supplied, only upright blocks are listed now
                // (GetDirection gives East for upright text, which the code called NORTH) and all
                // others are set aside in twistTextBlockList. With a null list every block is
                // listed whatever its direction.
                if (twistTextBlockList != null)
                {
                    if (textBlock.Geometry.GetDirection() == Compass.East)
                    {
                        CreateSyncCharacterListFromBlock(syncCharacters, textBlock, ref segmNo, ref lineNo, ref blockNo);
                        blockNo++;
                    }
                    else
                    {
                        // A set-aside block is not listed and takes no block number, so block
                        // numbers stay consecutive among the listed blocks only.
                        twistTextBlockList.Add(textBlock);
                    }
                }
                else
                {
                    CreateSyncCharacterListFromBlock(syncCharacters, textBlock, ref segmNo, ref lineNo, ref blockNo);
                    blockNo++;
                }
            }
        }
        /// <summary>
        /// Adds one entry per character of each segment, all stamped with the current counters.
        /// Only segmNo advances here, once per segment and even for an empty one; lineNo and
        /// blockNo are advanced by the callers.
        /// </summary>
        public static void CreateSyncCharacterListFromLine(List<SyncCharacter> syncCharacters, TextLine textLine, ref int segmNo, ref int lineNo, ref int blockNo)
        {                
            foreach (TextLineSegment txtLinSeg in textLine.TextLineSegments)
            {
                // A segment with a graph topology is read in breadth-first order over that graph.
                // Without one, the children are taken in stored order, and each of them must be a
                // Character for the cast.
                if (txtLinSeg.GraphTopology != null && txtLinSeg.GraphTopology.Count > 0)
                {
                    foreach (Character character in new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(
                            txtLinSeg.Children,
                            txtLinSeg.GraphTopology).BreadthFirstDataIterator())
                    {
                        SyncCharacter syncChar = new SyncCharacter(character, segmNo, lineNo, blockNo);
                        syncCharacters.Add(syncChar);
                    }
                }
                else
                {
                    foreach (IDocumentObject docObj in txtLinSeg.Children)
                    {
                        Character character = (Character)docObj;
                        SyncCharacter syncChar = new SyncCharacter(character, segmNo, lineNo, blockNo);
                        syncCharacters.Add(syncChar);
                    }
                }
                segmNo++;
            }
        }
        public static void CreateSyncCharacterListFromBlock(List<SyncCharacter> syncCharacters, TextBlock TextBlock, ref int segmNo, ref int lineNo, ref int blockNo)
        {
            foreach (TextLine txtLin in TextBlock.TextLines)
            {
                CreateSyncCharacterListFromLine(syncCharacters, txtLin, ref segmNo, ref lineNo, ref blockNo);
                lineNo++;
            }
        }
        
        /// <summary>
        /// Clones the entry at startCharNo into the destination lists, then keeps cloning the
        /// following entries while they have no twins, stay on the same line and read left to right
        /// after the last clone, never going past lastCharNo. Returns the index of the last entry
        /// passed over, or startCharNo when nothing followed. Example: with entries 5 and 6
        /// untwinned on the line of 4 and lastCharNo 5, it clones 4 and 5 and returns 5.
        /// </summary>
        public static int AddCharsWithoutTwinToList
            (
            List<SyncCharacter>     sourceSyncCharacterList,
            List<SyncCharacter>     destSyncCharacterList,
            int                     startCharNo,
            int                     lastCharNo,
            List<Character>         destCharacterList,
            int                     destSegmNo,
            int                     destLineNo,
            int                     destBlockNo
            )
        {
            SyncCharacter   tmpChar = null;

            // An entry that already has a clone, or has no character, is not copied; tmpChar then
            // stays null and the run below is skipped.
            if (   startCharNo >= 0
                && startCharNo < sourceSyncCharacterList.Count
                && sourceSyncCharacterList[startCharNo].SourceCharacter != null
                && sourceSyncCharacterList[startCharNo].Clone.Count == 0)
            {
                tmpChar = TextSyncAuxiliary.CloneSyncChar(
                    ref destSyncCharacterList,
                    ref sourceSyncCharacterList,
                    startCharNo, true, destSegmNo, destLineNo, destBlockNo);
                if (tmpChar != null)
                    destCharacterList.Add(tmpChar.SourceCharacter);
            }

            int     nextCharNo = startCharNo + 1;

            if (   tmpChar != null
                && nextCharNo < sourceSyncCharacterList.Count
                && nextCharNo <= lastCharNo)
            {
                // Each entry's line is compared with the entry just before it, since startCharNo
                // moves forward in step. Reading order is checked against tmpChar, which keeps the
                // last clone made, so an entry that was already cloned is passed over but does not
                // become the reference.
                while (   sourceSyncCharacterList[nextCharNo].Twins.Count == 0
                       && sourceSyncCharacterList[startCharNo].LineNo == sourceSyncCharacterList[nextCharNo].LineNo
                       && TextSyncCheck.IsCharSequenceLeftRight(
                                                tmpChar.SourceCharacter,
                                                sourceSyncCharacterList[nextCharNo].SourceCharacter))
                {
                    if (sourceSyncCharacterList[nextCharNo].Clone.Count == 0)
                    {
                        tmpChar = TextSyncAuxiliary.CloneSyncChar(
                            ref destSyncCharacterList,
                            ref sourceSyncCharacterList,
                            nextCharNo, true, destSegmNo, destLineNo, destBlockNo);
                        if (tmpChar != null)
                            destCharacterList.Add(tmpChar.SourceCharacter);
                    }
                    startCharNo++;
                    nextCharNo++;
                    // Stopping at the bound keeps the while test from indexing past lastCharNo or
                    // the end of the list.
                    if (nextCharNo > lastCharNo || nextCharNo >= sourceSyncCharacterList.Count)
                        return startCharNo;
                }
            }
            return startCharNo; 
        }

        /// <summary>
        /// Extends a segment with the run of untwinned entries right after lastCharNo that share
        /// lastSegmNo and follow on left to right from the previously added character. Clones take
        /// lastChar's segment, line and block numbers, and lastCharNo is left at the last consumed
        /// index. Returns false when nothing qualified, which callers read as no progress.
        /// </summary>
        public static bool AddNextSegmCharsToSegm(
            SyncCharacter lastChar, ref int lastCharNo, int lastSegmNo,
            ref List<SyncCharacter> sourceCharacterList, ref List<SyncCharacter> destCharacterList,
            ref TextLineSegment destTextLineSegment)
        {
            int nextCharNo;
            List<Character> chars = new List<Character>();
            SyncCharacter clone;

            for (nextCharNo = lastCharNo + 1;
                 nextCharNo < sourceCharacterList.Count &&
                 sourceCharacterList[nextCharNo].Twins.Count == 0 &&
                 sourceCharacterList[nextCharNo].SegmNo >= 0 &&
                 sourceCharacterList[nextCharNo].SegmNo == lastSegmNo &&
                 lastChar != null &&
                 TextSyncCheck.IsCharSequenceLeftRight(
                    lastChar.SourceCharacter,
                    sourceCharacterList[nextCharNo].SourceCharacter);
                 nextCharNo++)
            {
                clone = TextSyncAuxiliary.CloneSyncChar(
                    ref destCharacterList,
                    ref sourceCharacterList,
                    nextCharNo, true,
                    lastChar.SegmNo, lastChar.LineNo, lastChar.BlockNo);

                chars.Add(clone.SourceCharacter);
                lastChar = clone;
                lastCharNo = nextCharNo;
            }
            if (chars.Count > 0)
            {
                // An empty topology means the segment has no graph yet, so the characters become
                // plain children and a linear chain is built over all of them. Otherwise
                // InsertOptionalEndCharacters places them into the existing graph.
                if (destTextLineSegment.GraphTopology.Count == 0)
                {
                    foreach (Character character in chars)
                    {
                        destTextLineSegment.AddChild(character);
                    }
                    destTextLineSegment.SetLinearTopology();
                }
                else
                    destTextLineSegment.InsertOptionalEndCharacters(chars);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Continues a destination line. It first extends the current segment, then opens new
        /// segments in destTextLine for later untwinned entries of the same source line that lie in
        /// another segment and for which FindSuccSyncCharInSameTextLineSegment returns a negative
        /// value. Returns the last consumed index; a result equal to the incoming lastCharNo means
        /// nothing was added.
        /// </summary>
        public static int AddNextCharacterToLine(
            SyncCharacter lastChar, int lastCharNo, int lastSegmNo, int lastLineNo,
            List<SyncCharacter> sourceCharacterList, List<SyncCharacter> destCharacterList,
            TextLineSegment destTextLineSegment, TextLine destTextLine)
        {
            int                     nextCharNo;

            if (    AddNextSegmCharsToSegm(
                          lastChar, ref lastCharNo, lastSegmNo,
                          ref sourceCharacterList, ref destCharacterList,
                          ref destTextLineSegment) == false)
                return lastCharNo; 
            // Reloads the numbers from the last consumed entry so that the scan below compares
            // against the segment and line actually reached.
            if (   lastCharNo >= 0
                && lastCharNo < sourceCharacterList.Count)
            {
                lastSegmNo = sourceCharacterList[lastCharNo].SegmNo;
                lastLineNo = sourceCharacterList[lastCharNo].LineNo;
            }

            // The scan runs only while each entry belongs to a segment placed in a TextLine. An
            // entry that has a twin or sits on another line ends the scan.
            for (nextCharNo = lastCharNo + 1;
                 nextCharNo < sourceCharacterList.Count && sourceCharacterList[nextCharNo].SourceTextLineSegment != null &&
                 sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent != null &&
                 typeof(TextLine).IsInstanceOfType(sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent);
                 nextCharNo++)
            {
                // Untwinned entries that fail the inner test are stepped over without moving
                // lastCharNo.
                if (   sourceCharacterList[nextCharNo].LineNo == lastLineNo
                    && sourceCharacterList[nextCharNo].Twins.Count == 0)
                {
                    if (   TextSyncFind.FindSuccSyncCharInSameTextLineSegment(
                               ref sourceCharacterList, nextCharNo) < 0
                        && sourceCharacterList[nextCharNo].SegmNo != lastSegmNo)
                    {
                        // The seed character is added as it is, not cloned, and the new segment is
                        // then grown from it with the same run rules.
                        TextLineSegment newSegm = new TextLineSegment();
                        destTextLine.AddChild(newSegm);
                        newSegm.AddChild(sourceCharacterList[nextCharNo].SourceCharacter);
                        newSegm.SetLinearTopology();

                        if (!AddNextSegmCharsToSegm(sourceCharacterList[nextCharNo], ref nextCharNo, sourceCharacterList[nextCharNo].SegmNo, ref sourceCharacterList, ref destCharacterList, ref newSegm))
                            return nextCharNo;
                        lastCharNo = nextCharNo;
                        if (lastCharNo >= 0 && lastCharNo < sourceCharacterList.Count)
                        {
                            lastSegmNo = sourceCharacterList[lastCharNo].SegmNo;
                            lastLineNo = sourceCharacterList[lastCharNo].LineNo;
                        }
                        // Resetting nextCharNo to the last consumed index lets the loop's
                        // increment resume just after the new segment's run.
                        nextCharNo = lastCharNo;
                    }
                    nextCharNo++;
                }
                else
                    return lastCharNo;
            }
            return lastCharNo;
        }
        /// <summary>
        /// Continues a destination block. It extends the current line through
        /// AddNextCharacterToLine, then handles later untwinned, unused entries of the same source
        /// block that sit on another line and for which FindSuccSyncCharInSameTextLine returns a
        /// negative value. For each of these it opens a new line holding a new segment seeded by
        /// that entry and grows it as a line. Returns the last index reached, or lastCharNo when
        /// the first line step made no progress.
        /// </summary>
        public static int AddNextCharacterToBlock(
            SyncCharacter lastChar, int lastCharNo, int lastSegmNo, int lastLineNo, int lastBlockNo,
            List<SyncCharacter> sourceCharacterList, List<SyncCharacter> destCharacterList,
            TextLineSegment destTextLineSegment, TextLine destTextLine, TextBlock destTextBlock)
        {
            int                     nextCharNo;
            TextLineSegment         newSegm;
            TextLine                newLine;

            int rc = AddNextCharacterToLine(lastChar, lastCharNo, lastSegmNo, lastLineNo,
                                    sourceCharacterList, destCharacterList,
                                    destTextLineSegment, destTextLine);
            if ( rc == lastCharNo)
                return lastCharNo;

            // lastCharNo is a value parameter and is not reassigned here, so these numbers come
            // from the starting entry, not from rc.
            if (   lastCharNo >= 0
                && lastCharNo < sourceCharacterList.Count)
            {
                lastSegmNo = sourceCharacterList[lastCharNo].SegmNo;
                lastLineNo = sourceCharacterList[lastCharNo].LineNo;
                lastBlockNo = sourceCharacterList[lastCharNo].BlockNo;
            }

            // The scan requires each entry's segment, line and block chain to be present. It ends
            // at an entry of another block, or at an entry that has a twin or is already used.
            for (nextCharNo = rc + 1;
                 nextCharNo < sourceCharacterList.Count && sourceCharacterList[nextCharNo].SourceTextLineSegment != null &&
                 sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent != null &&
                 typeof(TextLine).IsInstanceOfType(sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent) &&
                 ((TextLine)sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent).Parent != null &&
                 typeof(TextBlock).IsInstanceOfType(((TextLine)sourceCharacterList[nextCharNo].SourceTextLineSegment.Parent).Parent);
                 nextCharNo++)
            {
                if (   sourceCharacterList[nextCharNo].BlockNo == lastBlockNo
                    && sourceCharacterList[nextCharNo].Twins.Count == 0
                    && sourceCharacterList[nextCharNo].IsNotUsed)
                {
                    if (  TextSyncFind.FindSuccSyncCharInSameTextLine(
                                ref sourceCharacterList,
                                nextCharNo) < 0
                        && sourceCharacterList[nextCharNo].LineNo != lastLineNo)
                    {
                        newLine = new TextLine();
                        destTextBlock.AddChild(newLine);
                        newSegm = new TextLineSegment();
                        newLine.AddChild(newSegm);
                        newSegm.AddChild(sourceCharacterList[nextCharNo].SourceCharacter);
                        sourceCharacterList[nextCharNo].SetUsed();
                        newSegm.SetLinearTopology();

                        nextCharNo = AddNextCharacterToLine(lastChar, nextCharNo, sourceCharacterList[nextCharNo].SegmNo, sourceCharacterList[nextCharNo].LineNo, 
                                                            sourceCharacterList, destCharacterList, newSegm, newLine);
                        if (rc == lastCharNo)
                            return lastCharNo;
                        // rc now holds the last index the new line reached, and the loop's
                        // increment moves past it.
                        rc = nextCharNo;
                        if (lastCharNo >= 0 && lastCharNo < sourceCharacterList.Count)
                        {
                            lastSegmNo = sourceCharacterList[lastCharNo].SegmNo;
                            lastLineNo = sourceCharacterList[lastCharNo].LineNo;
                            lastBlockNo = sourceCharacterList[lastCharNo].BlockNo;
                        }
                    }
                    nextCharNo++;
                }
                else
                    return rc;
            }
            return rc;
        }
        /// <summary>
        /// Moves every line of the source block into the destination, first giving each of its
        /// graphless segments a linear topology. The loop always takes index 0 and ends only when
        /// the source block's TextLines count drops, so AddChild must take the line out of its old
        /// block.
        /// </summary>
        public static void CopyBlockToBlock(TextBlock destTextBlock, TextBlock sourceTextBlock)
        {
            while(sourceTextBlock.TextLines.Count > 0)
            {
                SetLinearTopologyToLine(sourceTextBlock.TextLines[0]);
                destTextBlock.AddChild(sourceTextBlock.TextLines[0]);
            }
        }
        public static void SetLinearTopologyToBlock(TextBlock textBlock)
        {
            foreach (TextLine txtLin in textBlock.TextLines)
            {
                SetLinearTopologyToLine(txtLin);
            }
        }
        /// <summary>
        /// Gives a linear topology only to segments whose topology exists but is empty. Segments
        /// that already have a graph, or have no topology at all, are left as they are.
        /// </summary>
        public static void SetLinearTopologyToLine(TextLine textLine)
        {
            foreach (TextLineSegment txtLinSeg in textLine.TextLineSegments)
            {
                if (txtLinSeg.GraphTopology != null && txtLinSeg.GraphTopology.Count == 0)
                {
                    txtLinSeg.SetLinearTopology();
                }
            }
        }
        /// <summary>
        /// Handles an entry of list A that has several twins in list B, or whose B twin links back
        /// to several A entries. Twin numbers are indexes into the other list, and the entry must
        /// have at least one twin, because Twins[0] is read without a check. Returns the incoming
        /// index when nothing is inserted or merged; otherwise it returns lastSyncCharBCharNo,
        /// which holds an index into list A.
        /// </summary>
        public static int AddMixedModeCharsToSegm(ref List<SyncCharacter> SyncCharAList, ref List<SyncCharacter> SyncCharBList, int syncCharNoA)
        {
            List<int>           twinsFlat = new List<int>();
            Character           charFlat;
            int                 j;
            bool                twinsInLineSegm = true;
            Character           charA;
            Character           charB;
            TextLineSegment     lineSegm;

            lineSegm = SyncCharAList[syncCharNoA].SourceTextLineSegment;
            if (lineSegm == null)
                return syncCharNoA;
            charA = SyncCharAList[syncCharNoA].SourceCharacter;
            charB = charA;
            int firstSyncCharACharNo    = syncCharNoA;
            int lastSyncCharACharNo     = syncCharNoA;
            int lastSyncCharBCharNo     = syncCharNoA;
            int nextSyncCharBCharNo     = syncCharNoA;

            twinsFlat.Add(SyncCharAList[syncCharNoA].Twins[0]);
            nextSyncCharBCharNo = SyncCharAList[syncCharNoA].Twins[0];
            int firstSyncCharBCharNo = nextSyncCharBCharNo; 

            // If the first twin is already used, the method returns the incoming index and changes
            // nothing.
            if (SyncCharBList[nextSyncCharBCharNo].IsUsed)
                return firstSyncCharACharNo;

            // Each pass makes at most one step from the current A entry to a later B twin and at
            // most one step from that B twin to a later A twin in the starting segment. A pass
            // that makes neither step ends the loop.
            while (    twinsInLineSegm == true
                    && (   SyncCharAList[syncCharNoA].Twins.Count > 1
                        || SyncCharBList[nextSyncCharBCharNo].Twins.Count > 1))
            {
                twinsInLineSegm = false;

                lastSyncCharACharNo = syncCharNoA;
                firstSyncCharBCharNo = nextSyncCharBCharNo;

                foreach (int syncCharTwinNoA in SyncCharAList[syncCharNoA].Twins)
                {
                    if (nextSyncCharBCharNo == firstSyncCharBCharNo && syncCharTwinNoA > nextSyncCharBCharNo)
                    {
                        nextSyncCharBCharNo = syncCharTwinNoA;
                        if (SyncCharBList[syncCharTwinNoA].IsUsed)
                            return firstSyncCharACharNo;
                        twinsFlat.Add(syncCharTwinNoA);
                        SyncCharBList[syncCharTwinNoA].SetUsed();
                        // charB becomes the A-side character in the starting segment that this B
                        // entry links back to through its twins up to its first one, marking where
                        // the chain ends on the A side.
                        if (SyncCharBList[syncCharTwinNoA].Twins.Count > 0)
                        {
                            int charBTwin1 = SyncCharBList[syncCharTwinNoA].Twins[0];
                            foreach (int syncCharBTwinNo in SyncCharBList[syncCharTwinNoA].Twins)
                            {
                                if (syncCharBTwinNo <= charBTwin1 && SyncCharAList[syncCharBTwinNo].SourceTextLineSegment == lineSegm)
                                    charB = SyncCharAList[syncCharBTwinNo].SourceCharacter;
                            }
                        }
                        // Records the current A index, which is the value returned on success.
                        lastSyncCharBCharNo = syncCharNoA;
                        twinsInLineSegm = true;
                    }
                    // Finds the first A twin of this B entry beyond the current A index. The loop
                    // has an empty body; only the final value of j is used.
                    for (j = 0; j < SyncCharBList[syncCharTwinNoA].Twins.Count
                        && syncCharNoA == lastSyncCharACharNo
                        && SyncCharBList[syncCharTwinNoA].Twins[j] <= syncCharNoA; j++)
                    {};
                    if ( j < SyncCharBList[syncCharTwinNoA].Twins.Count
                        && syncCharNoA == lastSyncCharACharNo
                        && SyncCharBList[syncCharTwinNoA].Twins[j] > syncCharNoA)
                    {
                        int nextSyncCharATwinNo = SyncCharBList[syncCharTwinNoA].Twins[j];
                        if (SyncCharAList[nextSyncCharATwinNo].SourceTextLineSegment == lineSegm)
                        {
                            syncCharNoA = SyncCharBList[syncCharTwinNoA].Twins[j];
                            twinsInLineSegm = true;
                        }
                    }
                }
            }
            // A single B twin with charB never moved is a one-to-one pair, and its character is
            // merged into charA. Example: A[5], whose only twin is B[8], whose only twin is A[5],
            // skips the loop, merges B[8] into A[5], marks B[8] used and returns 5.
            if (twinsFlat.Count == 1 && charA == charB)
            {
                charFlat = SyncCharBList[twinsFlat[0]].SourceCharacter;
                if (charFlat != null)
                    charA.Merge(charFlat, MergeStrategy.ADD_WITH_COMBINED_META);  
                SyncCharBList[twinsFlat[0]].SetUsed();
                return lastSyncCharBCharNo;
            }
            // Otherwise, when charB follows charA in the segment, every collected B entry is
            // cloned into list A with the numbers of the A entry the chain reached and is marked
            // used. The clones are then inserted between charA and charB as an alternative
            // segmentation.
            if (    twinsFlat.Count > 0
                 && lineSegm.IsCharacterSuccessor(charA, charB))
            {
                List<Character> insertCharList = new List<Character>();
                foreach (int syncCharBNo in twinsFlat)
                {
                    SyncCharacter clone = TextSyncAuxiliary.CloneSyncChar(
                        ref SyncCharAList,  ref SyncCharBList, syncCharBNo, true,
                        SyncCharAList[syncCharNoA].SegmNo, SyncCharAList[syncCharNoA].LineNo, SyncCharAList[syncCharNoA].BlockNo);
                    SyncCharBList[syncCharBNo].SetUsed();
                    insertCharList.Add(clone.SourceCharacter);
                }
                if (insertCharList.Count > 0)
                    lineSegm.InsertSegmentationAlternative(
                        insertCharList, charA, charB);
                return lastSyncCharBCharNo;
            }
            // When neither case applies, the incoming index is returned.
            return firstSyncCharACharNo;
        }
        /// <summary>
        /// Returns true as soon as any line has more than one segment that IsSpaceSegment does not
        /// accept. Example: segments "ab", a space segment and "cd" count two and return true,
        /// while "ab" plus a space segment count only one. Every block must be a TextBlock for the
        /// cast.
        /// </summary>
        public static bool IsLineMode(ref Page textPage)
        {
            foreach (IBlock blk in textPage.Blocks)
            {
                foreach (TextLine   txtLin in ((TextBlock)blk).TextLines)
                {
                    if (txtLin.TextLineSegments.Count > 1)
                    {
                        int cnt = 0;
                        foreach (TextLineSegment txtLinSeg in txtLin.TextLineSegments)
                        {
                            if (!TextSyncCheck.IsSpaceSegment(txtLinSeg))
                                cnt++;  
                        }
                        if (cnt > 1)
                            return true;
                    }
                }               
            }
            return false;
        }
        /// <summary>
        /// Returns true when any entry in the contiguous run around charNo whose segments share the
        /// parent line of charNo's segment has a twin. The first loop walks back to the start of
        /// that run and the second walks forward to its end, so entries of the same line elsewhere
        /// in the list are not seen.
        /// </summary>
        public static bool IsTwinInLine(ref List<SyncCharacter> syncCharacters, int charNo)
        {
            TextLineSegment lineSegm = syncCharacters[charNo].SourceTextLineSegment;
            if (lineSegm == null)
                return false;
            TextLine line = lineSegm.Parent as TextLine;
            if (lineSegm == null)
                return false;
            int     i;
            for(i = charNo; i > 0; i--)
            {
                TextLineSegment lineSegmFlat = syncCharacters[i - 1].SourceTextLineSegment;
                if (lineSegmFlat == null || lineSegmFlat.Parent !=line)
                    break;
            }
            for (charNo = i; charNo < syncCharacters.Count; charNo++)
            {
                TextLineSegment lineSegmFlat = syncCharacters[charNo].SourceTextLineSegment;
                if (lineSegmFlat == null || lineSegmFlat.Parent != line)
                        break;
                if (syncCharacters[charNo].Twins.Count > 0)
                    return true;
            } 
            return false;
        }
        /// <summary>
        /// Returns true when any entry in the contiguous run that shares charNo's SegmNo, charNo
        /// included, is used. In lists built by CreateSyncCharacterList, equal segment numbers are
        /// adjacent, so that run covers the whole source segment.
        /// </summary>
        public static bool IsOrgSegmUsed(ref List<SyncCharacter> syncCharacters, int charNo)
        {
            for (int i = charNo;
                 i >= 0 &&
                 syncCharacters[i].SegmNo == syncCharacters[charNo].SegmNo;
                 i--)
            {
                if (syncCharacters[i].IsUsed)
                    return true;
            }
            for (int i = charNo + 1;
                 i < syncCharacters.Count &&
                 syncCharacters[i].SegmNo == syncCharacters[charNo].SegmNo;
                 i++)
            {
                if (syncCharacters[i].IsUsed)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Performs the same two-way contiguous scan as IsOrgSegmUsed, keyed on LineNo instead of
        /// SegmNo.
        /// </summary>
        public static bool IsOrgLineUsed (ref List<SyncCharacter> syncCharacters, int charNo)
        {
            for (int i = charNo;
                 i >= 0 &&
                 syncCharacters[i].LineNo == syncCharacters[charNo].LineNo;
                 i--)
            {
                if (syncCharacters[i].IsUsed)
                    return true;
            }
            for (int i = charNo + 1;
                 i < syncCharacters.Count &&
                 syncCharacters[i].LineNo == syncCharacters[charNo].LineNo;
                 i++)
            {
                if (syncCharacters[i].IsUsed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds charNo's block by going from its segment to the line and then the block, and
        /// returns false if any link is missing or of another type. Otherwise it scans the
        /// contiguous run of entries with the same SourceTextBlock in both directions and reports
        /// whether any of them is used.
        /// </summary>
        public static bool IsActBlockUsed(ref List<SyncCharacter> syncCharacters, int charNo)
        {
            TextLineSegment lineSegm = syncCharacters[charNo].SourceTextLineSegment;
            if (lineSegm == null)
                return false;
            TextLine line = lineSegm.Parent as TextLine;
            if (line == null)
                return false;
            TextBlock block = line.Parent as TextBlock;
            if (block == null)
                return false;

            for (int i = charNo;i >= 0;)
            {
                if (syncCharacters[i].SourceTextBlock == block)
                {
                    if (syncCharacters[i].IsUsed)
                        return true;
                    i--;
                }
                else
                    i = -1;
            }  
            
            for (int i = charNo + 1; i < syncCharacters.Count;)
            {
                if (syncCharacters[i].SourceTextBlock == block)
                {
                    if (syncCharacters[i].IsUsed)
                        return true;
                    i++;
                }
                else
                    i = syncCharacters.Count;
            }
            return false;
        }
    }   
}
