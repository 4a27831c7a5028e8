/*
 * Copies the part of a B-side text segment that has no counterpart in document A into A's page,
 * block, line and segment tree, and keeps the parallel _syncCharactersA and _syncCharactersB lists
 * in step. InsertMissingPartOfSegmentA repeatedly asks GetReplacementCharacaterListB for a run of
 * characters to add plus the B characters around it, and uses the twins of those neighbours
 * (indices into _syncCharactersA) as anchors. With an anchor, it splits A segments or lines
 * through SplitSegmentA and SplitLineA so the run lands on a boundary, then extends a segment.
 * Without one, it clones the whole segment into a place found by the GetPre/GetSuc search helpers.
 * The graph-based IsCharTheFirst/Last helpers decide whether a split is needed, and _segmNoA and
 * _lineNoA are shared counters handed to each cloned segment or line.
 */
using EvroLia.DocumentObjects;
using System.Collections.Generic;
using EvroLia.Graph;
using System.Linq;
using System;

namespace EvroLia.TextSync
{
    public partial class TextSynchronizer
    {
        /// <summary>
        /// Runs until GetReplacementCharacaterListB returns null or an empty list, and each pass
        /// handles one run. preCharNoA and sucCharNoA come back as indices into _syncCharactersB,
        /// the B characters around the run. preBlockCharNoA is used as an index into
        /// _syncCharactersA. All three are declared outside the loop and passed by ref, so their
        /// values carry over from one pass to the next.
        /// </summary>
        private void InsertMissingPartOfSegmentA(int charNoB, TextLineSegment segmB)
        {
            int preCharNoA = -1;
            int sucCharNoA = -1;
            int preBlockCharNoA = -1;


            List<int> addedCharIdxA = null;
            do
            {
                addedCharIdxA = GetReplacementCharacaterListB(charNoB, ref preCharNoA, ref sucCharNoA, ref preBlockCharNoA);
                if (addedCharIdxA != null && addedCharIdxA.Count > 0)
                {
                    // Each anchor is the smallest A index among the B neighbour's twins, or -1
                    // when the neighbour is absent or has no twin.
                    int preCharTwinA = -1;
                    if (preCharNoA >= 0 && _syncCharactersB[preCharNoA].Twins.Count > 0)
                    {
                        preCharTwinA = _syncCharactersB[preCharNoA].Twins.Min();
                    }
                    int sucCharTwinA = -1;
                    if (sucCharNoA >= 0 && _syncCharactersB[sucCharNoA].Twins.Count > 0)
                    {
                        sucCharTwinA = _syncCharactersB[sucCharNoA].Twins.Min();
                    }
                    // Equal anchors, including both being -1, mean predecessor and successor map
                    // to the same A character, so the run is placed only relative to it as a
                    // successor. For example, pre twins {7} and suc twins {7,9} both give 7, which
                    // leaves pre at -1 and suc at 7.
                    if (preCharTwinA == sucCharTwinA)
                    {
                        preCharTwinA = -1;
                    }
                    // No anchor in A, so the whole B segment is cloned and placed by a fallback
                    // chain tried in order. It goes after a preceding A segment on the same line,
                    // or before a following one. Failing that, it becomes a new line after a
                    // preceding line in the block, or next to a character of a known or preceding
                    // block, or before a following character in the block. The last resort is a
                    // new block on page A.
                    if (preCharTwinA < 0 && sucCharTwinA < 0)
                    {
                        int tempCharNoA = GetPreCharAInSameLine(charNoB);
                        if (tempCharNoA >= 0)
                        {
                            TextLineSegment clone = null;
                            // CloneSyncSegm takes the line and block numbers of the A anchor, so
                            // the clone's sync entries match that line. _segmNoA is passed by ref
                            // so the shared segment counter can be updated. Clone, clean the B
                            // line, insert: the same three steps recur in each branch below, and
                            // only the insert position changes.
                            clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, segmB, true, ref _segmNoA, _syncCharactersA[tempCharNoA].LineNo, _syncCharactersA[tempCharNoA].BlockNo);
                            TextSync.Auxiliary.TextSyncAuxiliary.CleanParent(_syncCharactersB[charNoB].SourceTextLine);
                            TextSync.Auxiliary.TextSyncAuxiliary.InsertNewSegmentAfter(_syncCharactersA[tempCharNoA].SourceTextLineSegment, clone);
                        }
                        else
                        {
                            // No preceding A segment on the line, so the clone is inserted before
                            // the segment of the next A anchor on the same line, if there is one.
                            tempCharNoA = GetSucCharAInSameLine(charNoB);
                            if (tempCharNoA >= 0)
                            {
                                TextLineSegment clone = null;
                                clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, segmB, true, ref _segmNoA, _syncCharactersA[tempCharNoA].LineNo, _syncCharactersA[tempCharNoA].BlockNo);
                                TextSync.Auxiliary.TextSyncAuxiliary.CleanParent(_syncCharactersB[charNoB].SourceTextLine);
                                TextSync.Auxiliary.TextSyncAuxiliary.InsertNewSegmentBefore(_syncCharactersA[tempCharNoA].SourceTextLineSegment, clone);
                            }
                            else
                            {
                                // Neither line-level search hit, so tempCharNoA is -1 here and the
                                // clone becomes a new line. _lineNoA++ hands the current counter
                                // value to the clone and advances it for the next new line.
                                TextLine preLineA = GetPreLineAInSameBlock(charNoB);
                                if (preLineA != null)
                                {
                                    int tempBlockNoA = TextSync.Auxiliary.TextSyncAuxiliary.GetBlockNo(ref _syncCharactersA, preLineA);
                                    TextLineSegment clone = null;
                                    clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, segmB, true, ref _segmNoA, _lineNoA++, tempBlockNoA);
                                    TextSync.Auxiliary.TextSyncAuxiliary.CleanParent(segmB.Parent as TextLine);
                                    TextSync.Auxiliary.TextSyncAuxiliary.InsertNewLineAfter(preLineA, clone);
                                }
                                else
                                {
                                    // Walks preBlockCharNoA downward to the nearest A entry that
                                    // has a SourceTextBlock. For example, starting at 12 with
                                    // entries 12 and 11 blockless and entry 10 in a block, it
                                    // stops at 10. If it passes below 0, tempCharNoA stays -1.
                                    if (preBlockCharNoA >= 0)
                                    {
                                        while (preBlockCharNoA >= 0 && tempCharNoA < 0)
                                        {
                                            if (_syncCharactersA[preBlockCharNoA].SourceTextBlock != null)
                                            {
                                                tempCharNoA = preBlockCharNoA;
                                            }
                                            else
                                            {
                                                preBlockCharNoA--;
                                            }
                                        }
                                    }
                                    // When the backward walk finds no block,
                                    // GetPreCharAInSameBlock maps the nearest preceding B segment
                                    // in the block to its A twin instead.
                                    if (tempCharNoA < 0)
                                    {
                                        tempCharNoA = GetPreCharAInSameBlock(charNoB);
                                    }
                                    if (tempCharNoA >= 0)
                                    {
                                        // blockA is kept by reference because the searches below
                                        // match the block object rather than its number. In this
                                        // branch twins of segmB are cleaned before cloning, unlike
                                        // the line-level branches above.
                                        TextBlock blockA = _syncCharactersA[tempCharNoA].SourceTextBlock;
                                        TextSync.Auxiliary.TextSyncAuxiliary.CleanTwinsOfSegment(ref _syncCharactersA, ref _syncCharactersB, segmB);
                                        TextLineSegment clone = null;
                                        clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, segmB, true, ref _segmNoA, _lineNoA++, _syncCharactersA[tempCharNoA].BlockNo);
                                        TextSync.Auxiliary.TextSyncAuxiliary.CleanParent(segmB.Parent as TextLine);

                                        // GetPreCharAInBlockA starts at tempCharNoA itself, so
                                        // when that entry holds a character of blockA the new line
                                        // goes right after its own line. Otherwise the forward
                                        // search places the line before the next line that has a
                                        // character in the block.
                                        int tempSucCharNoA = GetPreCharAInBlockA(tempCharNoA, blockA);
                                        if (tempSucCharNoA >= 0)
                                        {
                                            TextSync.Auxiliary.TextSyncAuxiliary.InsertNewLineAfter(_syncCharactersA[tempSucCharNoA].SourceTextLine, clone);
                                        }
                                        else
                                        {
                                            tempCharNoA = GetSucCharAInBlockA(tempCharNoA, blockA);
                                            if (tempCharNoA >= 0)
                                            {
                                                TextSync.Auxiliary.TextSyncAuxiliary.InsertNewLineBefore(_syncCharactersA[tempCharNoA].SourceTextLine, clone);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No preceding A character in the block, so the clone
                                        // becomes a new line before the next A character of the
                                        // same block. This branch clones the segment of charNoB
                                        // and marks its characters and twins used itself.
                                        tempCharNoA = GetSucCharAInSameBlock(charNoB);
                                        if (tempCharNoA >= 0)
                                        {
                                            TextLineSegment clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, _syncCharactersB[charNoB].SourceTextLineSegment, true, ref _segmNoA, _lineNoA++, _syncCharactersA[tempCharNoA].BlockNo);
                                            TextSync.Auxiliary.TextSyncAuxiliary.SetCharsAndTwinsOfSegmUsed(ref _syncCharactersA, ref _syncCharactersB, _syncCharactersB[charNoB].SourceTextLineSegment);
                                            TextSync.Auxiliary.TextSyncAuxiliary.CleanParent(_syncCharactersB[charNoB].SourceTextLine);
                                            TextSync.Auxiliary.TextSyncAuxiliary.InsertNewLineBefore(_syncCharactersA[tempCharNoA].SourceTextLine, clone);
                                        }
                                        else
                                        {
                                            // Last resort: the B twins of the segment are dropped,
                                            // and the segment and its twins are marked used and
                                            // cleaned before InsertSegment fills a fresh
                                            // TextBlock.
                                            TextBlock tempBlock = new TextBlock();

                                            DeleteTwinsOfSegmentB(charNoB);
                                            TextSync.Auxiliary.TextSyncAuxiliary.SetSegmentUsed(ref _syncCharactersB, segmB);
                                            TextSync.Auxiliary.TextSyncAuxiliary.SetTwinSegmUsed(ref _syncCharactersA, ref _syncCharactersB, segmB);
                                            TextSync.Auxiliary.TextSyncAuxiliary.CleanTwinsOfSegment(ref _syncCharactersA, ref _syncCharactersB, segmB);
                                            TextSync.Auxiliary.TextSyncAuxiliary.InsertSegment(ref _syncCharactersA, ref _syncCharactersB, tempBlock, segmB);
                                            // The block is attached to page A only if
                                            // InsertSegment gave it at least one line, so an empty
                                            // block is never added.
                                            if (tempBlock.TextLines.Count > 0)
                                            {
                                                _textPageA.AddChild(tempBlock);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (preCharTwinA < 0 && sucCharTwinA >= 0)
                    {
                        // Only a successor anchor exists, so the run is prepended to the A segment
                        // holding that anchor. If the anchor's character has no parent, this pass
                        // adds nothing.
                        if (_syncCharactersA[sucCharTwinA].SourceCharacter.Parent != null)
                        {
                            // Splitting before the anchor makes it the first character of its
                            // segment, so prepending puts the run directly in front of it. For
                            // example, A segment "xyab" with anchor 'a' becomes "xy" and "ab", and
                            // the run "Q" then gives "Qab".
                            if (!IsCharTheFirstInSegm(_syncCharactersA[sucCharTwinA].SourceCharacter))
                            {
                                SplitSegmentA(sucCharTwinA, true);
                            }
                            // If the run starts a line in B (no B predecessor, and charNoB is
                            // first in its line), the A line is also split so the anchor's
                            // segment, and with it the run, begins a line.
                            if (preCharNoA < 0 && IsCharTheFirstInLine(_syncCharactersB[charNoB].SourceCharacter))
                            {
                                SplitLineA(sucCharTwinA);
                            }
                            // The segment is read only after the splits, because SplitSegmentA
                            // repoints the anchor's sync entry to a character of the split-off
                            // segment.
                            TextLineSegment tempSegmA = _syncCharactersA[sucCharTwinA].SourceTextLineSegment;
                            if (tempSegmA != null)
                            {
                                List<Character> tempChars = new List<Character>();
                                // Each run index is cloned with the anchor's segment, line and
                                // block numbers. A null clone is skipped, and nothing is inserted
                                // when no clone is produced.
                                foreach (int idx in addedCharIdxA)
                                {
                                    SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[sucCharTwinA].SegmNo, _syncCharactersA[sucCharTwinA].LineNo, _syncCharactersA[sucCharTwinA].BlockNo);
                                    if (clone != null)
                                    {
                                        tempChars.Add(clone.SourceCharacter);
                                    }
                                }
                                if (tempChars.Count > 0)
                                {
                                    tempSegmA.InsertAdditionalStartCharacters(tempChars);
                                }
                            }
                        }
                    }
                    else if (preCharTwinA >= 0 && sucCharTwinA < 0)
                    {
                        // Only a predecessor anchor exists, so this is the mirror case: split
                        // after the anchor so it ends its segment, then append the run. For
                        // example, "abxy" with anchor 'b' becomes "ab" and "xy", and "Q" then
                        // gives "abQ".
                        if (_syncCharactersA[preCharTwinA].SourceCharacter.Parent != null)
                        {
                            if (!IsCharTheLastInSegm(_syncCharactersA[preCharTwinA].SourceCharacter))
                            {
                                SplitSegmentA(preCharTwinA, false);
                            }
                            TextLineSegment tempSegmA = _syncCharactersA[preCharTwinA].SourceTextLineSegment;
                            if (tempSegmA != null)
                            {
                                List<Character> tempChars = new List<Character>();
                                foreach (int idx in addedCharIdxA)
                                {
                                    SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[preCharTwinA].SegmNo, _syncCharactersA[preCharTwinA].LineNo, _syncCharactersA[preCharTwinA].BlockNo);
                                    if (clone != null)
                                    {
                                        tempChars.Add(clone.SourceCharacter);
                                    }
                                }
                                if (tempChars.Count > 0)
                                {
                                    tempSegmA.InsertAdditionalEndCharacters(tempChars);
                                }
                            }
                        }
                    }
                    else if (_syncCharactersA[preCharTwinA].SourceTextLineSegment != null && _syncCharactersA[preCharTwinA].SourceTextLine != null)
                    {
                        // Both anchors exist and the predecessor still sits in a segment and line.
                        // When they lie on different A lines, the run is appended after the
                        // predecessor. Then the not-yet-used characters of the successor's
                        // segment, from the successor on, are appended to the same segment.
                        if (_syncCharactersA[preCharTwinA].SourceTextLine != _syncCharactersA[sucCharTwinA].SourceTextLine)
                        {
                            SplitSegmentA(preCharTwinA, false);
                            TextLineSegment tempSegmA = _syncCharactersA[preCharTwinA].SourceTextLineSegment;
                            if (tempSegmA != null)
                            {
                                List<Character> tempChars = new List<Character>();
                                foreach (int idx in addedCharIdxA)
                                {
                                    // These clones take the successor's segment, line and block
                                    // numbers even though they are added to the predecessor's
                                    // segment.
                                    SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[sucCharTwinA].SegmNo, _syncCharactersA[sucCharTwinA].LineNo, _syncCharactersA[sucCharTwinA].BlockNo);
                                    if (clone != null)
                                    {
                                        tempChars.Add(clone.SourceCharacter);
                                    }
                                }
                                if (tempChars.Count > 0)
                                {
                                    tempSegmA.InsertAdditionalEndCharacters(tempChars);
                                }
                            }
                            // Clearing the list makes the do-while condition false, so the loop
                            // ends after this pass.
                            addedCharIdxA.Clear();
                            int tempSucSegmNoA = _syncCharactersA[sucCharTwinA].SegmNo;
                            List<Character> restChars = new List<Character>();
                            // Scans from the successor while entries keep its SegmNo, stopping at
                            // the end of the A list. Only entries still not used and holding a
                            // character are taken, and each is marked used as it is collected.
                            for (int i = sucCharTwinA; i < _syncCharactersA.Count && _syncCharactersA[i].SegmNo == tempSucSegmNoA; i++)
                            {
                                if (_syncCharactersA[i].IsNotUsed && _syncCharactersA[i].SourceCharacter != null)
                                {
                                    restChars.Add(_syncCharactersA[i].SourceCharacter);
                                    _syncCharactersA[i].SetUsed();
                                }
                            }
                            if (restChars.Count > 0)
                            {
                                tempSegmA.InsertAdditionalEndCharacters(restChars);
                            }
                        }
                        else if (_syncCharactersA[preCharTwinA].SourceTextLineSegment != _syncCharactersA[sucCharTwinA].SourceTextLineSegment)
                        {
                            // Same line but different segments. The predecessor's segment is split
                            // after the anchor only when neither anchor is the last character of
                            // its segment.
                            if (!IsCharTheLastInSegm(_syncCharactersA[preCharTwinA].SourceCharacter) && !IsCharTheLastInSegm(_syncCharactersA[sucCharTwinA].SourceCharacter))
                            {
                                SplitSegmentA(preCharTwinA, false);
                            }
                            TextLineSegment tempSegmA = _syncCharactersA[preCharTwinA].SourceTextLineSegment;
                            // If the predecessor's segment is a space segment according to
                            // IsSpaceSegment, the run is appended to it. Otherwise the run is
                            // prepended to the successor's segment, and the predecessor's segment
                            // stays unchanged.
                            if (tempSegmA != null && Check.TextSyncCheck.IsSpaceSegment(tempSegmA))
                            {
                                List<Character> tempChars = new List<Character>();
                                foreach (int idx in addedCharIdxA)
                                {
                                    SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[preCharTwinA].SegmNo, _syncCharactersA[preCharTwinA].LineNo, _syncCharactersA[preCharTwinA].BlockNo);
                                    if (clone != null)
                                    {
                                        tempChars.Add(clone.SourceCharacter);
                                    }
                                }
                                if (tempChars.Count > 0)
                                {
                                    tempSegmA.InsertAdditionalEndCharacters(tempChars);
                                }
                            }
                            else
                            {
                                tempSegmA = _syncCharactersA[sucCharTwinA].SourceTextLineSegment;
                                if (tempSegmA != null)
                                {
                                    List<Character> tempChars = new List<Character>();
                                    foreach (int idx in addedCharIdxA)
                                    {
                                        SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[sucCharTwinA].SegmNo, _syncCharactersA[sucCharTwinA].LineNo, _syncCharactersA[sucCharTwinA].BlockNo);
                                        if (clone != null)
                                        {
                                            tempChars.Add(clone.SourceCharacter);
                                        }
                                    }
                                    if (tempChars.Count > 0)
                                    {
                                        tempSegmA.InsertAdditionalStartCharacters(tempChars);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Both anchors lie in one segment, so the run is inserted inside it.
                            TextLineSegment tempSegmA = _syncCharactersA[preCharTwinA].SourceTextLineSegment;
                            if (tempSegmA != null)
                            {
                                List<Character> preChars = new List<Character>();
                                List<Character> sucChars = new List<Character>();
                                preChars.Add(_syncCharactersA[preCharTwinA].SourceCharacter);
                                sucChars.Add(_syncCharactersA[sucCharTwinA].SourceCharacter);
                                // CheckCharacterSequece is tried with pre before suc, then
                                // reversed. The first order that holds decides the argument order
                                // passed to InsertAdditionalCharacters.
                                if (CheckCharacterSequece(tempSegmA, preChars, sucChars))
                                {
                                    List<Character> tempChars = new List<Character>();
                                    foreach (int idx in addedCharIdxA)
                                    {
                                        SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[preCharTwinA].SegmNo, _syncCharactersA[preCharTwinA].LineNo, _syncCharactersA[preCharTwinA].BlockNo);
                                        if (clone != null)
                                        {
                                            tempChars.Add(clone.SourceCharacter);
                                        }
                                    }
                                    if (tempChars.Count > 0)
                                    {
                                        tempSegmA.InsertAdditionalCharacters(tempChars, preChars, sucChars);
                                    }
                                }
                                else if (CheckCharacterSequece(tempSegmA, sucChars, preChars))
                                {
                                    List<Character> tempChars = new List<Character>();
                                    foreach (int idx in addedCharIdxA)
                                    {
                                        SyncCharacter clone = TextSync.Auxiliary.TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, idx, true, _syncCharactersA[preCharTwinA].SegmNo, _syncCharactersA[preCharTwinA].LineNo, _syncCharactersA[preCharTwinA].BlockNo);
                                        if (clone != null)
                                        {
                                            tempChars.Add(clone.SourceCharacter);
                                        }
                                    }
                                    if (tempChars.Count > 0)
                                    {
                                        tempSegmA.InsertAdditionalCharacters(tempChars, sucChars, preChars);
                                    }
                                }
                                else
                                {
                                    // Neither order holds, so the segment falls back to a fresh
                                    // block with the same steps as the last fallback of the
                                    // no-anchor case.
                                    TextBlock tempBlock = new TextBlock();

                                    DeleteTwinsOfSegmentB(charNoB);
                                    TextSync.Auxiliary.TextSyncAuxiliary.SetSegmentUsed(ref _syncCharactersB, segmB);
                                    TextSync.Auxiliary.TextSyncAuxiliary.SetTwinSegmUsed(ref _syncCharactersA, ref _syncCharactersB, segmB);
                                    TextSync.Auxiliary.TextSyncAuxiliary.CleanTwinsOfSegment(ref _syncCharactersA, ref _syncCharactersB, segmB);
                                    TextSync.Auxiliary.TextSyncAuxiliary.InsertSegment(ref _syncCharactersA, ref _syncCharactersB, tempBlock, segmB);
                                    if (tempBlock.TextLines.Count > 0)
                                    {
                                        _textPageA.AddChild(tempBlock);
                                    }
                                }
                            }
                        }
                    }

                }
            } while (addedCharIdxA != null && addedCharIdxA.Count > 0);
        }

        /// <summary>
        /// Splits the A segment of charNoA in two: before=true puts charNoA into the second part,
        /// and false keeps it in the first. CloneData gives a copy whose Characters line up by
        /// position with segmA. The trailing part is moved to the copy's characters, and the
        /// leading part is removed from the copy. For example, "abcd" split at 'b' with
        /// before=false leaves "ab" and adds "cd" after it; with before=true it leaves "a" and adds
        /// "bcd".
        /// </summary>
        void SplitSegmentA(int charNoA, bool before)
        {
            TextLineSegment segmA = _syncCharactersA[charNoA].SourceTextLineSegment;
            TextLineSegment cloneSegmA = segmA.CloneData() as TextLineSegment;

            List<int> splitCharIdxA = new List<int>();
            List<Character> orgSplitCharA = new List<Character>();
            List<Character> cloneSplitCharA = new List<Character>();
            int tempCharNoA;
            if (before)
            {
                tempCharNoA = charNoA;
            }
            else
            {
                tempCharNoA = charNoA + 1;
            }
            // Forward scan over entries that either have no character or belong to segmA.
            // Positions are looked up while segmA is still whole, so each index points at the
            // matching character of the copy.
            for (; tempCharNoA < _syncCharactersA.Count && (_syncCharactersA[tempCharNoA].SourceCharacter == null || _syncCharactersA[tempCharNoA].SourceTextLineSegment == segmA); tempCharNoA++)
            {
                if (_syncCharactersA[tempCharNoA].SourceCharacter != null)
                {
                    int idx = segmA.Characters.IndexOf(_syncCharactersA[tempCharNoA].SourceCharacter);
                    splitCharIdxA.Add(tempCharNoA);
                    orgSplitCharA.Add(_syncCharactersA[tempCharNoA].SourceCharacter);
                    cloneSplitCharA.Add(cloneSegmA.Characters[idx]);
                }
            }
            // The originals leave segmA and their sync entries are repointed at the copy's
            // characters, so the sync list now refers to the part being split off.
            for (int idx = 0; idx < splitCharIdxA.Count; idx++)
            {
                segmA.RemoveChild(orgSplitCharA[idx]);
                _syncCharactersA[splitCharIdxA[idx]].SourceCharacter = cloneSplitCharA[idx];
            }
            if (before)
            {
                tempCharNoA = charNoA - 1;
            }
            else
            {
                tempCharNoA = charNoA;
            }
            // Backward scan over the characters that stay in segmA, removing each one from the
            // copy at its position so the copy keeps only the split-off part.
            for (; tempCharNoA >= 0 && (_syncCharactersA[tempCharNoA].SourceCharacter == null || _syncCharactersA[tempCharNoA].SourceTextLineSegment == segmA); tempCharNoA--)
            {
                if (_syncCharactersA[tempCharNoA].SourceCharacter != null)
                {
                    int idx = segmA.Characters.IndexOf(_syncCharactersA[tempCharNoA].SourceCharacter);
                    cloneSegmA.RemoveChild(cloneSegmA.Characters[idx]);
                }
            }
            // The copy is inserted right after segmA in its line only if characters remain. For
            // example, splitting after the last character yields an empty copy and no insertion.
            if (cloneSegmA.Characters.Count > 0)
            {
                (segmA.Parent as TextLine).InsertSegmentAfter(segmA, cloneSegmA);
            }
        }

        /// <summary>
        /// Moves the segments in front of the segment of charNoA into a new line placed just before
        /// the original line, so charNoA starts its line. Returns at once when it already does.
        /// </summary>
        void SplitLineA(int charNoA)
        {
            if (IsCharTheFirstInLine(_syncCharactersA[charNoA].SourceCharacter))
            {
                return;
            }
            if (!IsCharTheFirstInSegm(_syncCharactersA[charNoA].SourceCharacter))
            {
                SplitSegmentA(charNoA, true);
            }
            TextLineSegment segmA = _syncCharactersA[charNoA].SourceTextLineSegment;
            TextLine lineA = _syncCharactersA[charNoA].SourceTextLine;
            TextBlock blockA = lineA.Parent as TextBlock;

            TextLine cloneLineA = new TextLine();
            // Moves lineA's leading segments one at a time. The loop ends only if each AddChild
            // detaches the segment from lineA.
            while (lineA.TextLineSegments.Count > 0 && lineA.TextLineSegments[0] != segmA)
            {
                cloneLineA.AddChild(lineA.TextLineSegments[0]);
            }
            // The new line is inserted at lineA's index, that is in front of it, and only when
            // both lines end up non-empty.
            if (lineA.TextLineSegments.Count > 0 && cloneLineA.TextLineSegments.Count > 0)
            {
                int idx = blockA.GetChildIndex(lineA);
                blockA.InsertChild(idx, cloneLineA);
            }
        }

        /// <summary>
        /// Builds the segment's character graph from its children and GraphTopology. A character
        /// counts as first if it is any successor of the graph's Start node, so a segment can have
        /// more than one first character. A null or parentless character gives false.
        /// </summary>
        bool IsCharTheFirstInSegm(Character ch)
        {
            if (ch != null)
            {
                TextLineSegment segmB = ch.Parent as TextLineSegment;
                if (segmB != null)
                {
                    DirectedGraph_ReferenceBased_WithNodeList<Character, int> segmBGraph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segmB.Children, segmB.GraphTopology);
                    if (segmBGraph.Start.Successors.Count > 0)
                    {
                        for (int i = 0; i < segmBGraph.Start.Successors.Count; i++)
                        {
                            if (segmBGraph.Start.Successors[i].Data == ch)
                            {
                                return true;
                            }
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// True only when ch starts its segment and that segment is the first of its line. The cast
        /// assumes the segment's parent is a TextLine.
        /// </summary>
        bool IsCharTheFirstInLine(Character ch)
        {
            if (IsCharTheFirstInSegm(ch))
            {
                TextLineSegment segmB = ch.Parent as TextLineSegment;
                return (segmB.Parent as TextLine).TextLineSegments[0] == segmB;
            }

            return false;
        }

        /// <summary>
        /// Mirror of IsCharTheFirstInSegm: ch counts as last if it is any predecessor of the
        /// graph's End node.
        /// </summary>
        bool IsCharTheLastInSegm(Character ch)
        {
            if (ch != null)
            {
                TextLineSegment segmB = ch.Parent as TextLineSegment;
                if (segmB != null)
                {
                    DirectedGraph_ReferenceBased_WithNodeList<Character, int> segmBGraph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segmB.Children, segmB.GraphTopology);
                    if (segmBGraph.End.Predecessors.Count > 0)
                    {
                        for (int i = 0; i < segmBGraph.End.Predecessors.Count; i++)
                        {
                            if (segmBGraph.End.Predecessors[i].Data == ch)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        int GetPreCharAInSameLine(int charNoB)
        {
            int tempCharNoB = charNoB;
            for (; tempCharNoB - 1 >= 0 && _syncCharactersB[tempCharNoB - 1].SegmNo == _syncCharactersB[charNoB].SegmNo && _syncCharactersB[tempCharNoB - 1].LineNo == _syncCharactersB[charNoB].LineNo; tempCharNoB--) { }
            // Goes on only if an entry from another segment on the same line precedes. It then
            // scans back, starting at the segment's own first entry, to the nearest entry with
            // exactly one twin, skipping entries with none or several.
            if (tempCharNoB > 0 && _syncCharactersB[tempCharNoB - 1].SegmNo != _syncCharactersB[charNoB].SegmNo && _syncCharactersB[tempCharNoB - 1].LineNo == _syncCharactersB[charNoB].LineNo)
            {
                for (; tempCharNoB >= 0 && _syncCharactersB[tempCharNoB].Twins.Count != 1 && _syncCharactersB[tempCharNoB].LineNo == _syncCharactersB[charNoB].LineNo; tempCharNoB--) { }
                if (tempCharNoB >= 0 && _syncCharactersB[tempCharNoB].Twins.Count == 1 && _syncCharactersB[tempCharNoB].LineNo == _syncCharactersB[charNoB].LineNo)
                {
                    // That single twin is returned only if its A entry still belongs to a segment;
                    // otherwise the result is -1.
                    int idx = _syncCharactersB[tempCharNoB].Twins[0];
                    if (_syncCharactersA[idx].SourceTextLineSegment != null)
                    {
                        return idx;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Block-level counterpart of GetPreCharAInSameLine: the same walk compares BlockNo instead
        /// of LineNo, and returns the single twin without checking its A segment.
        /// </summary>
        int GetPreCharAInSameBlock(int charNoB)
        {
            int tempCharNoB = charNoB;
            for (; tempCharNoB - 1 >= 0 && _syncCharactersB[tempCharNoB - 1].SegmNo == _syncCharactersB[charNoB].SegmNo && _syncCharactersB[tempCharNoB - 1].BlockNo == _syncCharactersB[charNoB].BlockNo; tempCharNoB--) { }
            if (tempCharNoB > 0 && _syncCharactersB[tempCharNoB - 1].SegmNo != _syncCharactersB[charNoB].SegmNo && _syncCharactersB[tempCharNoB - 1].BlockNo == _syncCharactersB[charNoB].BlockNo)
            {
                for (; tempCharNoB >= 0 && _syncCharactersB[tempCharNoB].Twins.Count != 1 && _syncCharactersB[tempCharNoB].BlockNo == _syncCharactersB[charNoB].BlockNo; tempCharNoB--) { }
                if (tempCharNoB >= 0 && _syncCharactersB[tempCharNoB].Twins.Count == 1 && _syncCharactersB[tempCharNoB].BlockNo == _syncCharactersB[charNoB].BlockNo)
                {
                    return _syncCharactersB[tempCharNoB].Twins[0];
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans backward from charNoA inclusive for an A entry that holds a character and has the
        /// given BlockNo, returning -1 if none does. The TextBlock overload matches by block
        /// reference instead.
        /// </summary>
        int GetPreCharAInBlockA(int charNoA, int blockNo)
        {
            for (; charNoA >= 0; charNoA--)
            {
                if (_syncCharactersA[charNoA].SourceCharacter != null && _syncCharactersA[charNoA].BlockNo == blockNo)
                {
                    return charNoA;
                }
            }
            return -1;
        }

        int GetPreCharAInBlockA(int charNoA, TextBlock blockA)
        {
            for (; charNoA >= 0; charNoA--)
            {
                if (_syncCharactersA[charNoA].SourceCharacter != null && _syncCharactersA[charNoA].SourceTextBlock == blockA)
                {
                    return charNoA;
                }
            }
            return -1;
        }

        /// <summary>
        /// Forward counterparts of the two searches above, scanning from charNoA inclusive to the
        /// end of the A list.
        /// </summary>
        int GetSucCharAInBlockA(int charNoA, int blockNo)
        {
            for (; charNoA < _syncCharactersA.Count; charNoA++)
            {
                if (_syncCharactersA[charNoA].SourceCharacter != null && _syncCharactersA[charNoA].BlockNo == blockNo)
                {
                    return charNoA;
                }
            }
            return -1;
        }

        int GetSucCharAInBlockA(int charNoA, TextBlock blockA)
        {
            for (; charNoA < _syncCharactersA.Count; charNoA++)
            {
                if (_syncCharactersA[charNoA].SourceCharacter != null && _syncCharactersA[charNoA].SourceTextBlock == blockA)
                {
                    return charNoA;
                }
            }
            return -1;
        }

        /// <summary>
        /// Looks for a line already on page A that holds the B segment preceding the segment of
        /// charNoB in the same B block. It walks back to the start of the segment of charNoB, then
        /// steps one entry into the previous segment.
        /// </summary>
        TextLine GetPreLineAInSameBlock(int charNoB)
        {
            int tempSegmNoB, tempBlockNoB;
            tempSegmNoB = _syncCharactersB[charNoB].SegmNo;
            tempBlockNoB = _syncCharactersB[charNoB].BlockNo;
            int tempCharNoB = charNoB;
            for (; tempCharNoB - 1 >= 0 && _syncCharactersB[tempCharNoB - 1].SegmNo == tempSegmNoB && _syncCharactersB[tempCharNoB - 1].BlockNo == tempBlockNoB; tempCharNoB--) { }
            tempCharNoB--;
            if (tempCharNoB >= 0)
            {
                tempSegmNoB = _syncCharactersB[tempCharNoB].SegmNo;
                // Walks back through that segment while the entry stays in block tempBlockNoB. It
                // returns the line of the first character found whose line's block has _textPageA
                // as its parent, and null when none does.
                for (; tempCharNoB > 0 && _syncCharactersB[tempCharNoB - 1].SegmNo == tempSegmNoB && _syncCharactersB[tempCharNoB].BlockNo == tempBlockNoB; tempCharNoB--)
                {
                    if (_syncCharactersB[tempCharNoB].SourceCharacter != null)
                    {
                        TextLine lineB = (_syncCharactersB[tempCharNoB].SourceCharacter.Parent as TextLineSegment).Parent as TextLine;
                        if ((lineB.Parent as TextBlock).Parent == _textPageA)
                        {
                            return lineB;
                        }
                    }
                }
            }
            return null;
        }
    }
}
