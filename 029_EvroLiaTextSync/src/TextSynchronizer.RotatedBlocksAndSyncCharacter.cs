/*
 * Reconciles the text of document A with the text of document B when their characters are matched
 * but laid out differently, working on two parallel SyncCharacter lists whose Twins hold indices
 * into the other list. ReplaceCharactersAWrongDirection handles twins whose geometry direction
 * differs: it moves B's block or line into A in place of A's, or else deletes A's matched
 * characters. WorkRotatedBlockSameDirection runs the ordinary case routines only when the first
 * twinned pair shares a direction. LineBToNewBlockA copies a B line into a new A block, and
 * RemoveTwinCharactersInA deletes A content that matches one B character. These methods change the
 * document trees and the twin links together, so the two lists must stay consistent with both
 * trees.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.Graph;
using EvroLia.TextSync.Auxiliary;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Worker;

namespace EvroLia.TextSync
{
    public partial class TextSynchronizer
    {
        /// <summary>
        /// Walks B indices from GetNextTwinNo, starting at -1 and continuing from the last index
        /// until it returns a negative value. For each B character, it checks the first A twin when
        /// that twin is unused and its direction differs. It then tries three replacements from
        /// coarsest to finest: the whole block, then the line, then the characters.
        /// </summary>
        private void ReplaceCharactersAWrongDirection()
        {
            int nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, -1);
            while (nextTwinNoB >= 0)
            {
                Compass geomDirB = _syncCharactersB[nextTwinNoB].SourceCharacter.Geometry.GetDirection();
                // Only the first twin decides the direction comparison for this B character.
                int nextTwinNoA = _syncCharactersB[nextTwinNoB].Twins[0];
                if (!_syncCharactersA[nextTwinNoA].IsUsed)
                {
                    Compass geomDirA = _syncCharactersA[nextTwinNoA].SourceCharacter.Geometry.GetDirection();
                    if (geomDirA != geomDirB)
                    {
                        Page pageA = _syncCharactersA[nextTwinNoA].SourcePage;
                        TextBlock blkA = _syncCharactersA[nextTwinNoA].SourceTextBlock;
                        TextBlock blkB = _syncCharactersB[nextTwinNoB].SourceTextBlock;
                        // The block swap needs both blocks, an A block that IsActBlockUsed does
                        // not report as used, and matching block positions.
                        if (blkA != null && blkB != null && !TextSyncWorker.IsActBlockUsed(ref _syncCharactersA, nextTwinNoA) && TextSyncCheck.IsSamePosition(blkA.Geometry, blkB.Geometry))
                        {
                            // Clears A's block and then fills it with B's lines, so A keeps its
                            // block object and its place on the page.
                            while (blkA.TextLines.Count > 0)
                            {
                                blkA.RemoveChild(blkA.TextLines[0]);
                            }

                            // This loop ends only if AddChild takes the line out of
                            // blkB.TextLines. Each line gets linear topology before it joins A.
                            while (blkB.TextLines.Count > 0)
                            {
                                TextSyncWorker.SetLinearTopologyToLine(blkB.TextLines[0]);
                                blkA.AddChild(blkB.TextLines[0]);
                            }
                            // Returns after one block swap, so each call replaces at most one
                            // block; any later twins wait for another call.
                            return;
                        }
                        else
                        {
                            // If no whole block can be swapped, the code falls back to swapping
                            // the single line that holds each twin.
                            TextLine lineA = _syncCharactersA[nextTwinNoA].SourceTextLine, lineB = _syncCharactersB[nextTwinNoB].SourceTextLine;
                            if (blkA != null && lineA != null && lineB != null && !TextSyncWorker.IsOrgLineUsed(ref _syncCharactersA, nextTwinNoA) && TextSyncCheck.IsSamePosition(lineA.Geometry, lineB.Geometry))
                            {
                                // Saves the line's index before removal so that B's line can take
                                // its place. For example, if the block has three lines and lineA
                                // is index 2, removal leaves a count of 2. Since 2 is not below 2,
                                // lineB is appended, which is still the last slot.
                                int posA = blkA.GetChildIndex(lineA);
                                blkA.RemoveChild(lineA);
                                // Drops the twin links of B's line before it moves, since the line
                                // now belongs to A.
                                TextSyncAuxiliary.ClearTwins(ref _syncCharactersB, ref lineB);
                                TextSyncWorker.SetLinearTopologyToLine(lineB);
                                if (posA < blkA.TextLines.Count)
                                {
                                    blkA.InsertChild(posA, lineB);
                                }
                                else
                                {
                                    blkA.AddChild(lineB);
                                }
                            }
                            else
                            {
                                // If neither a block nor a line can be swapped, every twin link of
                                // this B character is undone. Its valid A twins are then deleted
                                // together with their neighbours in the same segment.
                                while (_syncCharactersB[nextTwinNoB].Twins.Count > 0)
                                {
                                    int twinNoA = _syncCharactersB[nextTwinNoB].Twins[0];
                                    Character ch = _syncCharactersA[twinNoA].SourceCharacter;
                                    // Both directions of the link are removed so that neither list
                                    // keeps a stale index.
                                    _syncCharactersB[nextTwinNoB].Twins.Remove(twinNoA);
                                    _syncCharactersA[twinNoA].Twins.Remove(nextTwinNoB);
                                    
                                    TextLineSegment ts = ch.Parent as TextLineSegment;
                                    // Deletes only A characters that are unused and still sit in a
                                    // segment, line, block and page chain.
                                    if (ts != null && !_syncCharactersA[twinNoA].IsUsed && isCharacterValid(_syncCharactersA[twinNoA]))
                                    {
                                        TextSyncAuxiliary.RemoveCharacterAndCleanParentAndBoundarySpaces(ch);
                                        // Walks left from the twin and removes each neighbour with
                                        // the same SegmNo. It stops at the list start, at a used
                                        // or detached character, at a different segment number, or
                                        // when the segment has no characters left.
                                        int tempPos = twinNoA - 1;
                                        while (tempPos >= 0 && ts.Characters.Count > 0 && !_syncCharactersA[tempPos].IsUsed && isCharacterValid(_syncCharactersA[tempPos]) && _syncCharactersA[tempPos].SegmNo == _syncCharactersA[twinNoA].SegmNo)
                                        {
                                            while (_syncCharactersA[tempPos].Twins.Count > 0)
                                            {
                                                int backTwinNoB = _syncCharactersA[tempPos].Twins[0];
                                                _syncCharactersB[backTwinNoB].Twins.Remove(tempPos);
                                                _syncCharactersA[tempPos].Twins.Remove(backTwinNoB);
                                            }
                                            TextSyncAuxiliary.RemoveCharacterAndCleanParentAndBoundarySpaces(_syncCharactersA[tempPos].SourceCharacter);
                                            tempPos--;
                                        }

                                        // Does the same walk to the right. With twin 5 in a
                                        // segment that spans indices 3 to 7, indices 4 and 3 go
                                        // first, then 6 and 7.
                                        tempPos = twinNoA + 1;
                                        while (tempPos < _syncCharactersA.Count && ts.Characters.Count > 0 && !_syncCharactersA[tempPos].IsUsed && isCharacterValid(_syncCharactersA[tempPos]) && _syncCharactersA[tempPos].SegmNo == _syncCharactersA[twinNoA].SegmNo)
                                        {
                                            while (_syncCharactersA[tempPos].Twins.Count > 0)
                                            {
                                                int backTwinNoB = _syncCharactersA[tempPos].Twins[0];
                                                _syncCharactersB[backTwinNoB].Twins.Remove(tempPos);
                                                _syncCharactersA[tempPos].Twins.Remove(backTwinNoB);
                                            }
                                            TextSyncAuxiliary.RemoveCharacterAndCleanParentAndBoundarySpaces(_syncCharactersA[tempPos].SourceCharacter);
                                            tempPos++;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // The advance starts after the current index, so a B character whose twins were
                // cleared is not visited again in this call.
                nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, nextTwinNoB);
            }
        }

        /// <summary>
        /// Returns true only when the character's segment is inside a TextLine, inside a TextBlock,
        /// and directly on a Page. Any break in that chain, or a missing character, gives false.
        /// </summary>
        private bool isCharacterValid(SyncCharacter syncChar)
        {
            TextLineSegment ts = syncChar.SourceTextLineSegment;
            if (ts != null)
            {
                TextLine line = ts.Parent as TextLine;
                if (line != null)
                {
                    TextBlock blk = line.Parent as TextBlock;
                    if (blk != null && blk.Parent is Page)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs case routines 1/3/4/5 and then 2 only when the hit-count check passes with false.
        /// The direction of the first twinned B character and its first A twin must also match.
        /// </summary>
        private void WorkRotatedBlockSameDirection()
        {
            if (TextSyncCheck.checkCharCase1HitCount(ref _syncCharactersA, ref _syncCharactersB, false))
            {
                int nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, -1);
                if (nextTwinNoB >= 0)
                {
                    // Only this one pair is compared, so a mixed-direction document is judged by
                    // its first twin.
                    int originalTwinNoA = _syncCharactersB[nextTwinNoB].Twins[0];
                    Compass sameDirA = _syncCharactersA[originalTwinNoA].SourceCharacter.Geometry.GetDirection();
                    Compass sameDirB = _syncCharactersB[nextTwinNoB].SourceCharacter.Geometry.GetDirection();
                    if (sameDirA == sameDirB)
                    {
                        SyncronizeCharactersCase_1_3_4_5();
                        SyncronizeCharactersCase_2(false);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a B line into a new single-line block on destPageA. It does so only when the line
        /// is in a block and that block is not on _textPageA, for example a block with no page.
        /// </summary>
        private void LineBToNewBlockA(TextLine sourceLineB, Page destPageA)
        {
            Page pageB = null;
            TextBlock blkB = null;

            if (sourceLineB != null)
            {
                blkB = sourceLineB.Parent as TextBlock;
                if (blkB != null)
                {
                    pageB = blkB.Parent as Page;
                }
            }

            if (sourceLineB != null && blkB != null && (pageB == null || pageB != _textPageA))
            {
                //Create new TextLine
                TextLine newLineA = new TextLine();
                foreach (TextLineSegment seg in sourceLineB.TextLineSegments)
                {
                    // Each segment is cloned through CloneSyncSegm with the current A numbering
                    // counters. Segments for which it returns null are skipped.
                    TextLineSegment newSeg = TextSyncAuxiliary.CloneSyncSegm(ref _syncCharactersA, ref _syncCharactersB, seg, true, ref _segmNoA, _lineNoA, _blockNoA);
                    if (newSeg != null)
                    {
                        newLineA.AddChild(newSeg);
                    }
                }

                // Trims space segments from both ends, so a line made only of spaces yields
                // nothing.
                while ((newLineA.TextLineSegments.Count > 0) && (newLineA.TextLineSegments[0].IsSpace()))
                {
                    newLineA.RemoveChild(newLineA.TextLineSegments[0]);
                }
                while ((newLineA.TextLineSegments.Count > 0) && (newLineA.TextLineSegments[newLineA.TextLineSegments.Count - 1].IsSpace()))
                {
                    newLineA.RemoveChild(newLineA.TextLineSegments[newLineA.TextLineSegments.Count - 1]);
                }

                // The block and line counters change only when a non-empty line is really added.
                if (newLineA.TextLineSegments.Count > 0)
                {
                    _blockNoA++;
                    _lineNoA++;
                    TextBlock newBlkA = new TextBlock();
                    if (newBlkA != null)
                    {
                        // The line is attached to the block before linear topology is set on its
                        // segments.
                        newBlkA.AddChild(newLineA);

                        //Set Geometry, Center and Info
                        foreach (TextLineSegment ts in newLineA.TextLineSegments)
                        {
                            ts.SetLinearTopology();
                        }

                        //add new textblock to page in A
                        destPageA.AddChild(newBlkA);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the A content that matches the B character at nextTwinNoB, using the largest
        /// unit whose position matches B's. It moves the B cursor forward by ref whenever this
        /// character's twins are spent.
        /// </summary>
        private void RemoveTwinCharactersInA(ref int nextTwinNoB, ref List<TextBlock> syncBlockListA)
        {
            // remove twin of deleted characters
            TextLineSegment tl = _syncCharactersB[nextTwinNoB].SourceTextLineSegment;
            if (tl != null)
            {
                TextLine lineB = tl.Parent as TextLine;
                if (lineB != null)
                {
                    // Processing starts at the first A twin and can spread to neighbouring A
                    // indices. The original index is kept in twinPosA to decide the direction of
                    // that spread.
                    int twinPosA = _syncCharactersB[nextTwinNoB].Twins[0];  
                    int tempTwinPosA = twinPosA;
                    while (tempTwinPosA >= 0)
                    {
                        TextLineSegment ts = _syncCharactersA[tempTwinPosA].SourceTextLineSegment;
                        // An A twin that has already lost its segment is unlinked with nothing
                        // else done, and the method returns.
                        if (ts == null)
                        {
                            _syncCharactersB[nextTwinNoB].Twins.Remove(tempTwinPosA);
                            if (_syncCharactersB[nextTwinNoB].Twins.Count == 0)
                            {
                                nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, nextTwinNoB);
                            }
                            return;
                        }
                        TextLine line = ts.Parent as TextLine;
                        // A segment with no line parent sets the cursor to -1, which ends the walk
                        // over B.
                        if (line == null)
                        {
                            nextTwinNoB = -1;
                            return;
                        }
                        TextBlock blk = line.Parent as TextBlock;

                        //remove line
                        if (TextSyncCheck.IsSamePosition(line.Geometry, lineB.Geometry))
                        {
                            // If A's whole line sits where B's line sits, the line is deleted. All
                            // twins of B's line are then cleared at once.
                            TextSyncAuxiliary.RemoveLineAndCleanParent(ref line);
                            TextSyncAuxiliary.ClearTwins(ref _syncCharactersB, ref lineB);
                            nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, nextTwinNoB);
                            return;
                        }

                        //remove segment
                        if (TextSyncCheck.IsSamePosition(ts.Geometry, tl.Geometry))
                        {
                            // The segment-level version of the line case, tried only after the
                            // line positions differ.
                            TextSyncAuxiliary.RemoveSegmentAndCleanParent(ref ts);
                            TextSyncAuxiliary.ClearTwins(ref _syncCharactersB, ref tl);
                            nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, nextTwinNoB);
                            return;
                        }

                        //remove characters

                        if (blk != null)
                        {
                            // Each A block that loses characters here is recorded once in
                            // syncBlockListA.
                            if (!syncBlockListA.Contains(blk))
                                syncBlockListA.Add(blk);
                        }

                        Character ch = _syncCharactersA[tempTwinPosA].SourceCharacter;

                        // A character that holds proposals from the text synchronizer is kept, but
                        // its twin link below is still removed.
                        if (ch.GetNumberOfProposalsOfSource(Source.TextSynchronizer) == 0)
                        {
                            TextSyncAuxiliary.RemoveCharacterAndCleanParentAndBoundarySpaces(ch);
                            // SourceCharacter is set to null and the entry marked used, so later
                            // lookups through this entry return null and skip it.
                            _syncCharactersA[tempTwinPosA].SourceCharacter = null;
                            _syncCharactersA[tempTwinPosA].SetUsed();
                            TextSyncAuxiliary.CheckBoundarySyncCharacter(ref _syncCharactersA, tempTwinPosA, ref _syncCharactersB);
                        }

                        _syncCharactersB[nextTwinNoB].Twins.Remove(tempTwinPosA);

                        //check line
                        if (tempTwinPosA <= twinPosA)
                        {
                            // While the walk is at or before twinPosA, it steps left. Any
                            // character whose centre lies inside B's segment box, edges included,
                            // is processed next.
                            tempTwinPosA--;
                            if (tempTwinPosA >= 0)
                            {
                                // The check is the inverse of "centre outside the box": Y is
                                // tested against Top and Bottom, and X against Left and Right.
                                if (_syncCharactersA[tempTwinPosA].SourceCharacter != null
                                    && !(_syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.Y > tl.Geometry.Bottom
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.Y < tl.Geometry.Top
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.X > tl.Geometry.Right
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.X < tl.Geometry.Left))
                                {
                                    continue;
                                }

                                // When the left run ends, the single character after twinPosA is
                                // tried. For example, with twinPosA 5, the walk processes 5, 4 and
                                // 3; it stops at 2 when 2 is outside, then tries 6.
                                tempTwinPosA = twinPosA + 1;
                                if (tempTwinPosA < _syncCharactersA.Count
                                    && _syncCharactersA[tempTwinPosA].SourceCharacter != null
                                    && !(_syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.Y > tl.Geometry.Bottom
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.Y < tl.Geometry.Top
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.X > tl.Geometry.Right
                                    || _syncCharactersA[tempTwinPosA].SourceCharacter.Geometry.Center.X < tl.Geometry.Left))
                                {
                                    continue;
                                }

                                // If the step left runs past index 0, the loop also ends here
                                // without trying twinPosA + 1.
                                tempTwinPosA = -1;
                            }
                        }
                        else
                        {
                            // After one character to the right has been processed, the walk stops,
                            // so the right side adds at most one character.
                            tempTwinPosA = -1;
                        }
                    }
                    // The cursor moves on only once the B character has no twins left; otherwise
                    // the same index is visited again.
                    if (_syncCharactersB[nextTwinNoB].Twins.Count <= 0)
                    {
                        nextTwinNoB = TextSyncAuxiliary.GetNextTwinNo(ref _syncCharactersB, nextTwinNoB);
                    }
                }

            }
        }

        /// <summary>
        /// Pairs one document character with links into the other document's list, plus the
        /// position numbers the synchronizer gives it.
        /// </summary>
        public class SyncCharacter
        {
            /// <summary>
            /// The bounds are copied as ints at construction and are not refreshed if the
            /// character's geometry changes later.
            /// </summary>
            private int _top;
            private int _bottom;
            private int _left;
            private int _right;

            /// <summary>
            /// Twins holds indices into the opposite list. Both sides are kept in step when links
            /// are removed in the methods above.
            /// </summary>
            private List<int> _twins;
            private List<int> _clone;

            /// <summary>
            /// This can become null after construction, once RemoveTwinCharactersInA deletes the
            /// character. The parent-chain properties then return null.
            /// </summary>
            private Character _sourceCharacter;
            private bool _used;

            private int _segmNo;
            private int _lineNo;
            private int _blockNo;

            /// <summary>
            /// The character must be non-null here, because its geometry is read at once.
            /// </summary>
            public SyncCharacter(Character character, int segmNo, int lineNo, int blockNo)
            {
                _sourceCharacter = character;
                _twins = new List<int>();
                _clone = new List<int>();
                _segmNo = segmNo;
                _lineNo = lineNo;
                _blockNo = blockNo;
                _top = character.Geometry.Top;
                _bottom = character.Geometry.Bottom;
                _left = character.Geometry.Left;
                _right = character.Geometry.Right;
            }

            public int Top
            {
                get { return _top; }
            }

            public int Bottom
            {
                get { return _bottom; }
            }

            public int Left
            {
                get { return _left; }
            }

            public int Right
            {
                get { return _right; }
            }

            public List<int> Twins
            {
                get { return _twins; }
            }

            public List<int> Clone
            {
                get { return _clone; }
            }

            /// <summary>
            /// Both source characters must be non-null, since their geometries are passed straight
            /// to the check.
            /// </summary>
            public bool IsLeftOf(SyncCharacter ch2)
            {
                return TextSyncCheck.IsGeometrySequenceLeftRight(_sourceCharacter.Geometry, ch2.SourceCharacter.Geometry);
            }

            public Character SourceCharacter
            {
                get { return _sourceCharacter; }
                set { _sourceCharacter = value; }
            }

            /// <summary>
            /// Each Source property walks one level up from the one before it. It returns null at
            /// the first missing parent or a parent of another type.
            /// </summary>
            public TextLineSegment SourceTextLineSegment
            {
                get { return _sourceCharacter == null ? null : _sourceCharacter.Parent as TextLineSegment; }
            }

            public TextLine SourceTextLine
            {
                get
                {
                    TextLineSegment ts = SourceTextLineSegment;
                    return ts == null ? null : ts.Parent as TextLine;
                }
            }

            /// <summary>
            /// False when the character has been cleared, so removed entries never count as spaces.
            /// </summary>
            public bool IsSpace
            {
                get { return _sourceCharacter != null && _sourceCharacter.IsSpace(); }
            }

            public TextBlock SourceTextBlock
            {
                get
                {
                    TextLine line = SourceTextLine;
                    return line == null ? null : line.Parent as TextBlock;
                }
            }

            public Page SourcePage
            {
                get
                {
                    TextBlock tb = SourceTextBlock;
                    return tb == null ? null : tb.Parent as Page;
                }
            }

            /// <summary>
            /// IsUsed and IsNotUsed read the same flag. SetUsed and SetNotUsed are the only ways to
            /// change it.
            /// </summary>
            public bool IsUsed
            {
                get { return _used; }
            }

            public bool IsNotUsed
            {
                get { return !_used; }
            }

            public int SegmNo
            {
                get { return _segmNo; }
                set { _segmNo = value; }
            }
            public int LineNo
            {
                get { return _lineNo; }
                set { _lineNo = value; }
            }
            public int BlockNo
            {
                get { return _blockNo; }
                set { _blockNo = value; }
            }

            public void SetUsed()
            {
                _used = true;
            }

            public void SetNotUsed()
            {
                _used = false;
            }
        }
    }


}
