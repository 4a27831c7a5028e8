/*
 * Resolves A characters whose twins in B are non-space characters with intersecting boxes, which
 * the code treats as overlapping (double) recognition. SyncronizeCharactersCase_9 walks the A sync
 * characters and gathers the A and B segments involved for each one. It prunes B segments with
 * complex twins or many overlaps and drops empty segments. ManageOverlappingSegments then uses the
 * counts of remaining segments to decide whether to merge B parts into A, replace one A segment,
 * or insert B segments as new lines. Twin links are kept symmetric: each removal deletes the index
 * from both the A and the B character's Twins list.
 */
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Geometry;
using System;
using System.Collections.Generic;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Auxiliary;
using EvroLia.TextSync.Find;

namespace EvroLia.TextSync
{
    public partial class TextSynchronizer
    {
        // Index of the A character whose neighbours are being walked by RemoveUnsaveCharA.
        private int _unsaveRefCharNoA = -1;

        /// <summary>
        /// Only characters accepted by IsCase9CharacterA trigger work. The B-side pruning runs only
        /// when GetMostOverlappingSegment with argument 1 returns a segment from twinSegmListB.
        /// </summary>
        private void SyncronizeCharactersCase_9()
        {
            int charNo = 0;

            List<TextBlock> newBlocksListA = new List<TextBlock>();

            // Count is re-read on every pass, so the bound follows any change the steps below make
            // to the list.
            while (charNo < _syncCharactersA.Count)
            {
                if (IsCase9CharacterA(charNo))
                {
                    List<TextLineSegment> twinSegmListA = new List<TextLineSegment>();
                    List<TextLineSegment> twinSegmListB = new List<TextLineSegment>();

                    // Both lists start empty for each qualifying character and are local, so
                    // nothing carries over from one character to the next.
                    GetAllOverlappingSegments(charNo, ref twinSegmListA, ref twinSegmListB);

                    // Correct bad recognition of bold characters.
                    if (GetMostOverlappingSegment(ref twinSegmListB, 1) != null)
                    {
                        // Single complex twins are correct recognised characters that have a overlapping character. 
                        // Reove single complex segment (From overlapping characters with only 1 twin.)
                        ReoveSingleOverlappingSegmB(ref twinSegmListB, ref newBlocksListA);
                        // Remove segment with most overlapping twins.
                        RemoveMostOverlappingSegmB(ref twinSegmListB, ref newBlocksListA);
                    }

                    // Clean empty segm from lists.
                    RemoveEmptySegmFromList(ref twinSegmListA);
                    // Pruning and character removal can leave segments without characters.
                    // Dropping them here keeps the count checks in ManageOverlappingSegments from
                    // counting them.
                    RemoveEmptySegmFromList(ref twinSegmListB);

                    // Manage overlapping segments
                    ManageOverlappingSegments(ref twinSegmListA, ref twinSegmListB, ref newBlocksListA);
                }
                charNo++;
            }
        }

        /// <summary>
        /// Removes null segments and segments with no characters in place. The index advances only
        /// when nothing was removed, so consecutive empties are all caught, e.g. [s, empty, empty,
        /// t] becomes [s, t].
        /// </summary>
        private void RemoveEmptySegmFromList(ref List<TextLineSegment> twinSegmList)
        {
            int noA = 0;
            while (noA < twinSegmList.Count)
            {
                if (twinSegmList[noA] == null || twinSegmList[noA].Characters.Count == 0) twinSegmList.RemoveAt(noA);
                else noA++;
            }
        }

        /// <summary>
        /// True only for an unused, non-space A character with at least two twins, where some pair
        /// of non-space B twins have bounding boxes that intersect. Every unordered pair of twins
        /// is tried once, because siblTwinNo starts after twinNo.
        /// </summary>
        private Boolean IsCase9CharacterA(int charNoA)
        {

            if (_syncCharactersA[charNoA].IsNotUsed && _syncCharactersA[charNoA].IsSpace == false && _syncCharactersA[charNoA].Twins.Count > 1)
            {
                for (int twinNo = 0; twinNo < _syncCharactersA[charNoA].Twins.Count; twinNo++)
                {
                    // An intersection of twins
                    for (int siblTwinNo = twinNo + 1; siblTwinNo < _syncCharactersA[charNoA].Twins.Count; siblTwinNo++)
                    {
                        int charNoB = _syncCharactersA[charNoA].Twins[twinNo];
                        int siblCharNoB = _syncCharactersA[charNoA].Twins[siblTwinNo];

                        // The comparisons are strict, so boxes that only touch do not count.
                        // Example: Left/Right 0..10 and 10..20 fail because 10 > 10 is false. By
                        // contrast, 0..10 and 8..20 overlap horizontally and then need the same
                        // test on Top/Bottom.
                        if (_syncCharactersB[charNoB].IsSpace == false && _syncCharactersB[siblCharNoB].IsSpace == false &&
                            _syncCharactersB[charNoB].Left < _syncCharactersB[siblCharNoB].Right &&
                            _syncCharactersB[charNoB].Right > _syncCharactersB[siblCharNoB].Left &&
                            _syncCharactersB[charNoB].Top < _syncCharactersB[siblCharNoB].Bottom &&
                            _syncCharactersB[charNoB].Bottom > _syncCharactersB[siblCharNoB].Top)
                        {
                            return (true);
                        }
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// The GetComplexTwins counts form a list parallel to twinSegmListB, so both lists must
        /// drop the same index together. A segment is chosen only when it is the sole one with a
        /// positive count; it then loses its twin links via CleanTwinsOfSegment and leaves the
        /// list.
        /// </summary>
        private void ReoveSingleOverlappingSegmB(ref List<TextLineSegment> twinSegmListB, ref List<TextBlock> newBlocksListA)
        {
            List<int> listOfNoOfComplexTwins = new List<int>();

            foreach (TextLineSegment segmB in twinSegmListB)
            {
                listOfNoOfComplexTwins.Add(GetComplexTwins(segmB));
            }

            int singleComplexSegmNo;

            // Remove the segment with the single "complex twin" as long as there is one.
            singleComplexSegmNo = GetSingleComplexSegmNo(listOfNoOfComplexTwins);

            // Counts are not recomputed, so once the sole positive entry is removed the rest are
            // zero and the next lookup returns -1. Example: counts [0, 3, 0] remove index 1,
            // leaving [0, 0].
            while (singleComplexSegmNo >= 0)
            {
                TextLineSegment delSegmB = twinSegmListB[singleComplexSegmNo];
                twinSegmListB.Remove(twinSegmListB[singleComplexSegmNo]);
                listOfNoOfComplexTwins.RemoveAt(singleComplexSegmNo);
                TextSyncAuxiliary.CleanTwinsOfSegment(ref _syncCharactersA, ref _syncCharactersB, delSegmB);
                singleComplexSegmNo = GetSingleComplexSegmNo(listOfNoOfComplexTwins);
            }
        }

        /// <summary>
        /// Moves every segment that GetMostOverlappingSegment keeps returning out of twinSegmListB,
        /// then handles them in ascending SegmNo order. For each one, DeleteTwinsOfSegmentB deletes
        /// its twins and the A characters paired with it, then CleanTwinsOfSegment runs, and the
        /// segment is dropped from the working list.
        /// </summary>
        private void RemoveMostOverlappingSegmB(ref List<TextLineSegment> twinSegmListB, ref List<TextBlock> newBlocksListA)
        {
            TextBlock newBlock = new TextBlock();
            if (newBlock != null)
            {
                // Remove segments to new line ...
                List<TextLineSegment> newSegmListB = new List<TextLineSegment>();

                TextLineSegment delSegmB = GetMostOverlappingSegment(ref twinSegmListB, 1);
                // All overlapping segments are segments with double characters.
                // This means the recognition of the characters was not correct. 
                // The last overlapping diacretics will be deleted
                while (delSegmB != null)
                {
                    // Collect twins that are overlapping.
                    newSegmListB.Add(delSegmB);
                    // The segment must leave twinSegmListB before the next query, otherwise the
                    // query sees the same list contents again. It also means the caller's list no
                    // longer holds these segments.
                    twinSegmListB.Remove(delSegmB);
                    // Get next segment.
                    delSegmB = GetMostOverlappingSegment(ref twinSegmListB, 1);
                }

                while (newSegmListB.Count > 0)
                {

                    int charNoB = GetNextSementForNewBlock(ref newSegmListB);
                    // The segment handled next is taken from the B character's parent rather than
                    // from the list. Removing that parent from newSegmListB is what shrinks the
                    // list.
                    TextLineSegment segmB = _syncCharactersB[charNoB].SourceCharacter.Parent as TextLineSegment;

                    DeleteTwinsOfSegmentB(charNoB);
                    TextSyncAuxiliary.CleanTwinsOfSegment(ref _syncCharactersA, ref _syncCharactersB, segmB);
                    newSegmListB.Remove(segmB);
                }
                // The block is attached to page A and recorded in newBlocksListA only when it
                // holds at least one line.
                if (newBlock.TextLines.Count > 0)
                {
                    Page page = _textPageA;
                    if (page != null)
                    {
                        newBlocksListA.Add(newBlock);

                        page.AddChild(newBlock);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the only positive count, or -1 when there is none or more than one.
        /// Example: [0, 2, 0] gives 1; [1, 0, 4] gives -1 as soon as the second positive is seen;
        /// an empty list gives -1.
        /// </summary>
        private int GetSingleComplexSegmNo(List<int> noOfComplexTwins)
        {
            int singleSegmNo = -1;

            for (int segmNo = 0; segmNo < noOfComplexTwins.Count; segmNo++)
            {
                if (noOfComplexTwins[segmNo] > 0)
                {
                    if (singleSegmNo < 0)
                    {
                        singleSegmNo = segmNo;
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }

            return (singleSegmNo);
        }

        /// <summary>
        /// Delete all twins of segment that overlapp.
        /// </summary>
        /// <param name="charNoB"></param>
        private void DeleteTwinsOfSegmentB(int charNoB)
        {
            // Both walks rely on the characters of one segment lying next to each other in
            // _syncCharactersB. The first walk steps back to the lowest index with this SegmNo,
            // and the second walks forward across the whole run.
            int segmNo = _syncCharactersB[charNoB].SegmNo;

            List<int> twinsList = new List<int>();

            // Run back to the firas char of the segment.
            while (charNoB > 0 && _syncCharactersB[charNoB - 1].SegmNo == segmNo)
            {
                charNoB--;
            }

            while (charNoB < _syncCharactersB.Count && _syncCharactersB[charNoB].SegmNo == segmNo)
            {
                if (_syncCharactersB[charNoB].Twins.Count > 0)
                {
                    // Each pass takes the first twin and removes the link on both sides, so Twins
                    // shrinks until the character has none. The affected A indices are collected
                    // once each.
                    while (_syncCharactersB[charNoB].Twins.Count > 0)
                    {
                        int charNoA = _syncCharactersB[charNoB].Twins[0];
                        if (twinsList.Contains(charNoA) == false)
                        {
                            twinsList.Add(charNoA);
                        }
                        _syncCharactersA[charNoA].Twins.Remove(charNoB);
                        _syncCharactersB[charNoB].Twins.Remove(charNoA);
                    }
                }
                charNoB++;
            }

            // Each A character that was paired with this segment loses its remaining twin links
            // too. If it is still in the document, it is then removed together with the neighbours
            // RemoveUnsaveCharA rejects within its own segment.
            foreach (int charNoA in twinsList)
            {
                while (_syncCharactersA[charNoA].Twins.Count > 0)
                {
                    int twinNo = _syncCharactersA[charNoA].Twins[0];
                    _syncCharactersB[twinNo].Twins.Remove(charNoA);
                    _syncCharactersA[charNoA].Twins.Remove(twinNo);
                }

                if (_syncCharactersA[charNoA].SourceCharacter != null)
                {
                    // Must be set before the walks, because RemoveUnsaveCharA only deletes
                    // neighbours in the same source segment as this reference index.
                    _unsaveRefCharNoA = charNoA;
                    // Run backward ...
                    int noA = charNoA - 1;
                    // Walks left and then right, deleting neighbours until the first one that
                    // RemoveUnsaveCharA keeps. The reference character itself is removed only
                    // after both walks.
                    while (RemoveUnsaveCharA(noA))
                    {
                        noA--;
                    }

                    // Run forward ...
                    noA = charNoA + 1;
                    while (RemoveUnsaveCharA(noA))
                    {
                        noA++;
                    }

                    // A later entry of twinsList that was already deleted as a neighbour has a
                    // null SourceCharacter, so the check above skips it.
                    _syncCharactersA[charNoA].SetUsed();
                    TextSyncAuxiliary.RemoveCharacterAndCleanParent(_syncCharactersA[charNoA].SourceCharacter);
                    _syncCharactersA[charNoA].SourceCharacter = null;
                }
            }
        }

        /// <summary>
        /// Returns true when it deleted the A character at noA, which keeps the caller's walk
        /// going. Only in-range, unused characters that are still in the document and share the
        /// source segment of _unsaveRefCharNoA qualify; anything else stops the walk.
        /// </summary>
        private Boolean RemoveUnsaveCharA(int noA)
        {
            if ((noA >= 0) && (noA < _syncCharactersA.Count) &&
                (_syncCharactersA[noA].IsNotUsed) &&
                (_syncCharactersA[noA].SourceCharacter != null) &&
                (_unsaveRefCharNoA >= 0) && (_unsaveRefCharNoA < _syncCharactersA.Count) &&
                _syncCharactersA[noA].SourceTextLineSegment == _syncCharactersA[_unsaveRefCharNoA].SourceTextLineSegment)
            {

                // A character without twins is always deleted. One with twins is deleted, after
                // losing all links both ways, when it is a space, shares no proposal code with a
                // twin, or has more than one twin. Example: a non-space character with one twin
                // sharing a code is kept, so false is returned and the walk stops.
                Boolean delChar = (_syncCharactersA[noA].Twins.Count == 0);

                if (_syncCharactersA[noA].SourceCharacter.IsSpace() || !HasSameProposal(noA) || _syncCharactersA[noA].Twins.Count > 1)
                {
                    // Delete all twins
                    while (_syncCharactersA[noA].Twins.Count > 0)
                    {
                        int twinNoB = _syncCharactersA[noA].Twins[0];
                        _syncCharactersB[twinNoB].Twins.Remove(noA);
                        _syncCharactersA[noA].Twins.Remove(twinNoB);
                    }
                    delChar = true;
                }

                if (delChar)
                {
                    _syncCharactersA[noA].SetUsed();
                    TextSyncAuxiliary.RemoveCharacterAndCleanParent(_syncCharactersA[noA].SourceCharacter);
                    _syncCharactersA[noA].SourceCharacter = null;
                    TextSyncAuxiliary.RemoveTwins(ref _syncCharactersA, noA, ref _syncCharactersB);
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// True as soon as any proposal code of this A character equals any proposal code of any of
        /// its B twins, and false when there are no twins. The work grows with twins times A
        /// proposals times B proposals.
        /// </summary>
        private Boolean HasSameProposal(int charNoA)
        {
            foreach (int twinNoB in _syncCharactersA[charNoA].Twins)
            {
                foreach (CharacterProposal propA in _syncCharactersA[charNoA].SourceCharacter.Proposals)
                {
                    foreach (CharacterProposal propB in _syncCharactersB[twinNoB].SourceCharacter.Proposals)
                    {
                        // Return true if a code is same.
                        if (propA.Code == propB.Code)
                        {
                            return (true);
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Picks the listed segment whose character carries the smallest SegmNo and returns the
        /// index GetCharIndexOfSegment gives for it; on a tie the earlier list entry wins. Example:
        /// SegmNo values 7, 3, 5 select the second segment. The list must not be empty.
        /// </summary>
        private int GetNextSementForNewBlock(ref List<TextLineSegment> overlSegmListB)
        {
            int charNoB = TextSyncAuxiliary.GetCharIndexOfSegment(ref _syncCharactersB, 0, overlSegmListB[0]);
            int firstSegmNo = _syncCharactersB[charNoB].SegmNo;

            for (int segmNo = 1; segmNo < overlSegmListB.Count; segmNo++)
            {
                int charNo = TextSyncAuxiliary.GetCharIndexOfSegment(ref _syncCharactersB, 0, overlSegmListB[segmNo]);
                if (_syncCharactersB[charNo].SegmNo < firstSegmNo)
                {
                    charNoB = charNo;
                    firstSegmNo = _syncCharactersB[charNo].SegmNo;
                }
            }
            return (charNoB);
        }

        /// <summary>
        /// Chooses a strategy by how many A and B segments remain: more than one on both sides,
        /// exactly one on each side with character overlap, or none in A with some in B. Any other
        /// combination changes nothing.
        /// </summary>
        private void ManageOverlappingSegments(ref List<TextLineSegment> twinSegmListA, ref List<TextLineSegment> twinSegmListB, ref List<TextBlock> newBlocksListA)
        {
            if (twinSegmListA.Count > 1 && twinSegmListB.Count > 1)
            {
                int segmCharNoB = 0;
                // Stops when GetNextSegmFromList returns a negative index or the list is empty.
                // Each returned B segment is merged into A by InsertMissingPartOfSegmentA and then
                // removed from the list.
                while (segmCharNoB >= 0 && twinSegmListB.Count > 0)
                {
                    TextLineSegment segmB = null;
                    segmCharNoB = GetNextSegmFromList(ref _syncCharactersB, twinSegmListB, ref segmB);
                    if (segmCharNoB >= 0)
                    {
                        InsertMissingPartOfSegmentA(segmCharNoB, segmB);
                        twinSegmListB.Remove(segmB);
                    }
                }

                // After the merge, an A segment is removed when no character from the found index
                // to the end of its SegmNo run has twins; the first character with twins keeps it.
                // Every A segment leaves the list either way, so the loop ends.
                while (twinSegmListA.Count > 0)
                {
                    int segm1CharNo = TextSyncAuxiliary.GetCharIndexOfSegment(ref _syncCharactersA, 0, twinSegmListA[0]);
                    if (segm1CharNo >= 0)
                    {
                        // Check if remaining characters are used.
                        Boolean segmIsUsed = true;
                        int segNo = _syncCharactersA[segm1CharNo].SegmNo;
                        int charNo = segm1CharNo;
                        while (segmIsUsed && charNo < _syncCharactersA.Count && _syncCharactersA[charNo].SegmNo == segNo)
                        {
                            if (_syncCharactersA[charNo].Twins.Count > 0)
                            {
                                segmIsUsed = false;
                            }
                            charNo++;
                        }

                        if (segmIsUsed == true)
                        {
                            // All characters of the segment are free => delete that segment
                            TextSyncAuxiliary.RemoveSegment(ref _syncCharactersA, segm1CharNo, ref _syncCharactersB);
                        }
                    }
                    twinSegmListA.Remove(twinSegmListA[0]);
                }
                return;
            }
            // With exactly one segment on each side, the A segment is replaced by the B segment
            // only when IsSegmentCharOverlap accepts the B segment with the given argument.
            if (twinSegmListA.Count == 1 && twinSegmListB.Count == 1 && TextSyncCheck.IsSegmentCharOverlap(twinSegmListB[0], 30))
            {
                int segmACharNo = TextSyncAuxiliary.GetCharIndexOfSegment(ref _syncCharactersA, 0, twinSegmListA[0]);
                TextSyncAuxiliary.ReplaceSegment(ref _syncCharactersA, ref _syncCharactersB, segmACharNo, twinSegmListB[0]);
                return;
            }
            // When no A segment corresponds, each non-empty B segment is copied into A as a line
            // of its own, placed next to a neighbour found by geometry.
            if (twinSegmListA.Count == 0 && twinSegmListB.Count >= 1)
            {
                // Twin segments dont have a twin in A
                while (twinSegmListB.Count > 0)
                {
                    TextLineSegment segmB = twinSegmListB[0];

                    if (segmB.Characters.Count > 0)
                    {
                        int nextCharNo = -1;
                        // A following character is searched only when no previous one is found, so
                        // an insertion after a previous neighbour takes priority.
                        int prevCharNo = TextSyncFind.FindPrevCharInPageA(segmB.Geometry, ref _syncCharactersA);
                        if (prevCharNo < 0)
                        {
                            nextCharNo = TextSyncFind.FindSuccCharInPageA(segmB.Geometry, ref _syncCharactersA);
                        }

                        // The clone takes the block number of its neighbour, or the running
                        // _blockNoA when A has no neighbour.
                        int blockNoA = -1;
                        if (prevCharNo >= 0)
                        {
                            blockNoA = _syncCharactersA[prevCharNo].BlockNo;
                        }
                        else if (nextCharNo >= 0)
                        {
                            blockNoA = _syncCharactersA[nextCharNo].BlockNo;
                        }
                        else
                        {
                            blockNoA = _blockNoA;
                        }

                        int charBNo = TextSyncFind.FindSyncCharNo(ref _syncCharactersB, 0, segmB.Characters[0]);
                        TextLine newLineA = new TextLine();
                        // _lineNoA++ passes the current number and then advances the counter: if
                        // it is 12, the clone gets 12 and the counter becomes 13. _segmNoA is
                        // passed by ref, so the callee can change it.
                        TextLineSegment clnSegmA = TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, _syncCharactersB[charBNo].SourceTextLineSegment, true, ref _segmNoA, _lineNoA++, blockNoA);
                        if (newLineA != null && clnSegmA != null)
                        {
                            newLineA.AddChild(clnSegmA);
                            if (prevCharNo >= 0)
                            {
                                _syncCharactersA[prevCharNo].SourceTextBlock.InsertLineAfter(_syncCharactersA[prevCharNo].SourceTextLine, newLineA);
                            }
                            else if (nextCharNo >= 0)
                            {
                                _syncCharactersA[nextCharNo].SourceTextBlock.InsertLineBefore(_syncCharactersA[nextCharNo].SourceTextLine, newLineA);
                            }
                            else
                            {
                                // Insert new line to text page
                                TextBlock newBlockA = new TextBlock();
                                newBlockA.AddChild(newLineA);
                                _textPageA.AddChild(newBlockA);
                                // The clone was labelled with _blockNoA before this increment.
                                // Example: with 4, the clone gets block 4 and the counter becomes
                                // 5.
                                _blockNoA++;
                            }
                        }
                    }
                    // The segment leaves the list even when it is empty or was not cloned, which
                    // lets the loop end.
                    twinSegmListB.Remove(segmB);
                }
            }
        }
    }
}
