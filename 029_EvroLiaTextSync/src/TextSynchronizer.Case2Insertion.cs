/*
 * Inserts characters of drawing B that have no twin in drawing A into A's text structure of
 * segments, lines, blocks and page. workPreAndSucCharacters handles a run of twinless B characters
 * that lies between a preceding and a succeeding twinned character. workSucCharactersB handles a
 * run that has only a successor in the same segment. workNoPreAndNoSucCharactersInSameSegment
 * falls back step by step to the same line, then the same block, then a new block. All the methods
 * share _syncCharactersA and _syncCharactersB, which point into each other through Twins and Clone
 * index lists, and the counters _segmNoA, _lineNoA and _blockNoA, which advance whenever a new
 * number is taken. syncCharNoB is passed by reference so the caller's position moves past the
 * characters each method consumes.
 */
using System;
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.Graph;
using EvroLia.TextSync.Auxiliary;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Find;
using EvroLia.TextSync.Worker;

namespace EvroLia.TextSync
{
    /// <summary>
    /// Class which computes text synchronization. <br/>
    /// </summary>
    public partial class TextSynchronizer
    {
        #region private methods

        /// <summary>
        /// Work pre and succ characters
        /// </summary>
        /// <param name="syncCharNoB"></param>
        /// <param name="sucSyncCharNoB"></param>
        /// <param name="preSyncCharNoB"></param>
        private void workPreAndSucCharacters(ref int syncCharNoB, int sucSyncCharNoB, int preSyncCharNoB)
        {
            // Finds the A segment that holds the twin of the succeeding B character, then the one
            // that holds the twin of the preceding B character. The method returns without any
            // change unless each segment sits in a TextLine whose parent is a TextBlock.
            TextLineSegment segm = null;
            TextLine line = null;
            // A B character's Twins entries are indices into _syncCharactersA. Both boundary
            // characters must have at least one twin, because Twins[0] is read without a check.
            int twinPosA = _syncCharactersB[sucSyncCharNoB].Twins[0];
            SyncCharacter twinPos = _syncCharactersA[twinPosA];
            segm = twinPos.SourceTextLineSegment;
            if (segm == null)
            {
                return;
            }
            else
            {
                line = segm.Parent as TextLine;
            }
            if (line == null)
            {
                return;
            }

            // Only lines that belong to a text block are handled; every early return leaves
            // syncCharNoB as it was.
            if (!(line.Parent is TextBlock))
            {
                return;
            }

            TextLineSegment preSegm = null;
            TextLine preLine = null;
            int preTwinPosA = _syncCharactersB[preSyncCharNoB].Twins[0];
            SyncCharacter preTwinPos = _syncCharactersA[preTwinPosA];
            preSegm = preTwinPos.SourceTextLineSegment;
            if (preSegm == null)
            {
                return;
            }
            else
            {
                preLine = preSegm.Parent as TextLine;
            }
            if (preLine == null)
            {
                return;
            }

            if (!(preLine.Parent is TextBlock))
            {
                return;
            }

            List<Character> insCharsInTextA = new List<Character>();
            List<Character> preCharsInTextA = new List<Character>();
            List<Character> sucCharsInTextA = new List<Character>();
            int newSegmNo = -1;
            // The inserted characters take the line and block numbers of the preceding twin in A.
            int newLineNo = newLineNo = _syncCharactersA[preTwinPosA].LineNo;
            int newBlockNo = newBlockNo = _syncCharactersA[preTwinPosA].BlockNo;
            // When both twins share one segment, the new characters join that segment's number.
            // Otherwise the post-increment uses the current counter value and then advances it,
            // e.g. _segmNoA 7 gives newSegmNo 7 and leaves the counter at 8.
            if (segm != null && preSegm != null && segm == preSegm)
            {
                // set already used segm number
                newSegmNo = _syncCharactersA[preTwinPosA].SegmNo;
            }
            else
            {
                // increase segment number
                newSegmNo = _segmNoA++;
            }
            // Walks the twinless B characters from syncCharNoB up to sucSyncCharNoB - 1 and fills
            // insCharsInTextA with the characters to insert, tagged with the chosen numbers. The
            // returned index becomes the caller's new position.
            syncCharNoB = TextSyncWorker.AddCharsWithoutTwinToList(_syncCharactersB, _syncCharactersA, syncCharNoB, sucSyncCharNoB - 1, insCharsInTextA, newSegmNo, newLineNo, newBlockNo);
            // When the run produced no characters, nothing below runs and the structure is left as
            // it is.
            if (insCharsInTextA.Count > 0)
            {
                // get clones
                foreach (int cloneChar in _syncCharactersB[preSyncCharNoB].Clone)
                {
                    if (!preCharsInTextA.Contains(_syncCharactersA[cloneChar].SourceCharacter))
                    {
                        preCharsInTextA.Add(_syncCharactersA[cloneChar].SourceCharacter);
                    }
                }
                foreach (int cloneChar in _syncCharactersB[sucSyncCharNoB].Clone)
                {
                    if (!sucCharsInTextA.Contains(_syncCharactersA[cloneChar].SourceCharacter))
                    {
                        sucCharsInTextA.Add(_syncCharactersA[cloneChar].SourceCharacter);
                    }
                }

                // Same segment: the insertion point is found from anchor characters inside that
                // segment, and the segment's own graph order is checked before inserting.
                if (segm == preSegm)
                {
                    // get first and last twin positions
                    int preTwinFirstPos = _syncCharactersB[preSyncCharNoB].Twins[0];
                    int preTwinLastPos = preTwinFirstPos;
                    int sucTwinFirstPos;
                    int sucTwinLastPos;
                    // Takes the smallest and largest A index among the preceding twins, e.g. twins
                    // {12, 9, 15} give first 9 and last 15; the succeeding twins are scanned the
                    // same way.
                    foreach (int twin in _syncCharactersB[preSyncCharNoB].Twins)
                    {
                        if (twin < preTwinFirstPos)
                        {
                            preTwinFirstPos = twin;
                        }
                        if (twin > preTwinLastPos)
                        {
                            preTwinLastPos = twin;
                        }
                    }
                    sucTwinFirstPos = _syncCharactersB[sucSyncCharNoB].Twins[0];
                    sucTwinLastPos = sucTwinFirstPos;
                    foreach (int twin in _syncCharactersB[sucSyncCharNoB].Twins)
                    {
                        if (twin < sucTwinFirstPos)
                        {
                            sucTwinFirstPos = twin;
                        }
                        if (twin > sucTwinLastPos)
                        {
                            sucTwinLastPos = twin;
                        }
                    }

                    bool twinsAdded = false;

                    // determine pre and succ source characters
                    if (preTwinLastPos < sucTwinFirstPos)
                    {
                        if (preTwinFirstPos == preTwinLastPos || _syncCharactersA[preTwinFirstPos].IsLeftOf(_syncCharactersA[preTwinLastPos]))
                        {
                            if (sucTwinFirstPos == sucTwinLastPos || _syncCharactersA[sucTwinFirstPos].IsLeftOf(_syncCharactersA[sucTwinLastPos]))
                            {
                                // add pre source twins
                                foreach (int preTwin2 in _syncCharactersB[preSyncCharNoB].Twins)
                                {
                                    if (!preCharsInTextA.Contains(_syncCharactersA[preTwin2].SourceCharacter))
                                    {
                                        preCharsInTextA.Add(_syncCharactersA[preTwin2].SourceCharacter);
                                    }
                                }
                                foreach (int preClone in _syncCharactersB[preSyncCharNoB].Clone)
                                {
                                    if (!preCharsInTextA.Contains(_syncCharactersA[preClone].SourceCharacter))
                                    {
                                        preCharsInTextA.Add(_syncCharactersA[preClone].SourceCharacter);
                                    }
                                }
                                // add succ source twins
                                foreach (int sucTwin2 in _syncCharactersB[sucSyncCharNoB].Twins)
                                {
                                    if (!sucCharsInTextA.Contains(_syncCharactersA[sucTwin2].SourceCharacter))
                                    {
                                        sucCharsInTextA.Add(_syncCharactersA[sucTwin2].SourceCharacter);
                                    }
                                }
                                foreach (int sucClone in _syncCharactersB[sucSyncCharNoB].Clone)
                                {
                                    if (!sucCharsInTextA.Contains(_syncCharactersA[sucClone].SourceCharacter))
                                    {
                                        sucCharsInTextA.Add(_syncCharactersA[sucClone].SourceCharacter);
                                    }
                                }
                                twinsAdded = true;
                            }
                        }
                    }
                    // Otherwise only the outer pair is used: the first preceding twin and the last
                    // succeeding twin, and only if their indices are ordered. For example, pre
                    // {9,30} and suc {20,22} fail the range test because 30 > 20, but 9 < 22 makes
                    // characters 9 and 22 the anchors.
                    if (!twinsAdded)
                    {
                        // pre and succ twins are not on single points
                        if (preTwinFirstPos < sucTwinLastPos)
                        {
                            preCharsInTextA.Add(_syncCharactersA[preTwinFirstPos].SourceCharacter);
                            sucCharsInTextA.Add(_syncCharactersA[sucTwinLastPos].SourceCharacter);
                        }
                        else
                        {
                            // This branch is reached only when the outer pair is not ordered. It
                            // applies when both boundary B characters are spaces with exactly one
                            // twin each and the twins coincide, so a single A space (twinPosA) is
                            // twinned to both of them.
                            if (insCharsInTextA.Count > 0 && preTwinLastPos == sucTwinFirstPos && _syncCharactersB[preSyncCharNoB].Twins.Count == 1 && _syncCharactersB[sucSyncCharNoB].Twins.Count == 1 && _syncCharactersB[preSyncCharNoB].IsSpace && _syncCharactersB[sucSyncCharNoB].IsSpace)
                            {
                                // special handling of spaces
                                // - remove suc twin (=new ending of dictionary)
                                // - remove new characters from syncChars lists (if already added)
                                // - do not insert new characters
                                // - decrease syncCharNo
                                _syncCharactersA[twinPosA].Twins.Remove(sucSyncCharNoB);
                                _syncCharactersB[sucSyncCharNoB].Twins.Remove(twinPosA);
                                // Scans _syncCharactersA from the end and deletes each entry whose
                                // source character was collected for insertion. After a removal, j
                                // is reset to Count, so after the loop's decrement the scan
                                // restarts from the new last entry, and jj = -1 ends the inner
                                // loop. The scan stops once every collected character has been
                                // matched.
                                for (int j = _syncCharactersA.Count - 1; j >= 0 && insCharsInTextA.Count > 0; j--)
                                {
                                    for (int jj = insCharsInTextA.Count - 1; jj >= 0; jj--)
                                    {
                                        // since we go other way round here, we have to use a different iterator
                                        if (insCharsInTextA[jj] == _syncCharactersA[j].SourceCharacter)
                                        {
                                            // An A entry's Clone values are B indices. Each pass
                                            // drops the first link from both sides and marks that
                                            // B character not used, so the list shrinks until it
                                            // is empty.
                                            while (_syncCharactersA[j].Clone.Count > 0)
                                            {
                                                int sucCloneChar = _syncCharactersA[j].Clone[0];
                                                _syncCharactersB[sucCloneChar].Clone.Remove(j);
                                                _syncCharactersA[j].Clone.Remove(sucCloneChar);
                                                _syncCharactersB[sucCloneChar].SetNotUsed();
                                            }
                                            _syncCharactersA.RemoveAt(j);
                                            j = _syncCharactersA.Count;
                                            insCharsInTextA.RemoveAt(jj);
                                            jj = -1; // break;
                                        }
                                    }
                                }
                                syncCharNoB = syncCharNoB - 1; // -1 due to (syncCharNoB++) in for loop
                                // This case ends without inserting anything into A's text
                                // structure.
                                return;
                            }
                        }
                    }

                    // The preceding twin joins the pre anchors only when the first anchor lies in
                    // that twin's segment, so anchors from other segments do not pull it in.
                    if (preCharsInTextA.Count > 0 && preCharsInTextA[0].Parent == _syncCharactersA[preTwinPosA].SourceTextLineSegment)
                    {
                        // add preceding twin itself
                        if (!preCharsInTextA.Contains(_syncCharactersA[preTwinPosA].SourceCharacter))
                        {
                            preCharsInTextA.Add(_syncCharactersA[preTwinPosA].SourceCharacter);
                        }
                    }
                    // The twinPosA != preTwinPosA test keeps one A character from being both a pre
                    // and a suc anchor.
                    if (sucCharsInTextA.Count > 0 && twinPosA != preTwinPosA && sucCharsInTextA[0].Parent == _syncCharactersA[twinPosA].SourceTextLineSegment)
                    {
                        // add succeeding twin itself
                        if (!sucCharsInTextA.Contains(_syncCharactersA[twinPosA].SourceCharacter))
                        {
                            sucCharsInTextA.Add(_syncCharactersA[twinPosA].SourceCharacter);
                        }
                    }
                    // Insertion needs non-empty anchor lists that share no character.
                    if (preCharsInTextA.Count > 0 && sucCharsInTextA.Count > 0 && !TextSyncCheck.IsCharacterInList(ref preCharsInTextA, ref sucCharsInTextA))
                    {
                        // The target segment is the parent of the first pre anchor. If that parent
                        // is not a TextLineSegment, the method ends with nothing inserted.
                        TextLineSegment segmA = preCharsInTextA[0].Parent as TextLineSegment;
                        if (segmA != null)
                        {
                            // Inserts between the anchors when every pre anchor comes before every
                            // suc anchor in the segment graph. If the order holds only the other
                            // way round, the roles are swapped. If neither order holds, the B
                            // character at the current position is marked used and the collected
                            // characters are dropped.
                            if (CheckCharacterSequece(segmA, preCharsInTextA, sucCharsInTextA))
                            {
                                segmA.InsertAdditionalCharacters(insCharsInTextA, preCharsInTextA, sucCharsInTextA);
                                insCharsInTextA.Clear();
                                return;
                            }
                            if (CheckCharacterSequece(segmA, sucCharsInTextA, preCharsInTextA))
                            {
                                segmA.InsertAdditionalCharacters(insCharsInTextA, sucCharsInTextA, preCharsInTextA);
                                insCharsInTextA.Clear();
                                return;
                            }
                            _syncCharactersB[syncCharNoB].SetUsed();
                            insCharsInTextA.Clear();
                            return;
                        }
                    }
                }
                else
                {
                    // different segments
                    if (preLine == line)
                    {
                        // insert new segment into existing line
                        TextLineSegment newSegm = new TextLineSegment();
                        foreach (Character c in insCharsInTextA)
                        {
                            newSegm.AddChild(c);
                        }
                        // Gives the new segment a linear topology over the characters in the order
                        // they were added, before it is placed in a line.
                        newSegm.SetLinearTopology();
                        preLine.InsertSegmentAfter(preSegm, newSegm);
                        insCharsInTextA.Clear();
                    }
                    else
                    {
                        // Different lines: the new segment is built first, and then its side is
                        // chosen by geometry.
                        TextLineSegment newSegm = new TextLineSegment();
                        foreach (Character c in insCharsInTextA)
                        {
                            newSegm.AddChild(c);
                        }
                        insCharsInTextA.Clear();
                        newSegm.SetLinearTopology();
                        // An empty new segment is not inserted anywhere.
                        if (newSegm.Characters.Count > 0)
                        {
                            // Compares the distance from the end of preSegm to the start of the
                            // new segment with the distance from the end of the new segment to the
                            // start of segm. The new segment goes after preSegm when it is nearer
                            // to it, or when both distances are within its height. For example,
                            // distances 3.0 and 1.0 with height 4.0 put it after preSegm; with
                            // height 2.0 it goes before segm.
                            double distPreSegm = newSegm.Geometry.P0.GetRelativeDistanceFromLine(preSegm.Geometry.P1, preSegm.Geometry.E2);
                            double distSucSegm = segm.Geometry.P0.GetRelativeDistanceFromLine(newSegm.Geometry.P1, newSegm.Geometry.E2);
                            if (distPreSegm < distSucSegm || Math.Max(distPreSegm, distSucSegm) <= newSegm.Geometry.GetHeight())
                            {
                                // insert new segmenet successor to preSegm
                                preLine.InsertSegmentAfter(preSegm, newSegm);
                            }
                            else
                            {
                                // insert new segmenet predecessor to segm
                                line.InsertSegmentBefore(segm, newSegm);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// work succ characters
        /// </summary>
        /// <param name="syncCharNoB">Sync character numberi B</param>
        /// <param name="sucSyncCharNoB">Succ sync character number B</param>
        /// <param name="sucSyncCharNoA">Succ sync character number A</param>
        /// <param name="destSegmNo">Segment number of destination</param>
        /// <param name="destLineNo">Text line number of destination</param>
        /// <param name="destBlockNo">Block number of destination</param>
        /// <returns>True if character is afound and work was executed</returns>
        private bool workSucCharactersB(ref int syncCharNoB, int sucSyncCharNoB, int sucSyncCharNoA, int destSegmNo, int destLineNo, int destBlockNo)
        {
            // Works only when the current and the succeeding B character have the same segment
            // number; otherwise it returns false and syncCharNoB is unchanged.
            if (_syncCharactersB[syncCharNoB].SegmNo != _syncCharactersB[sucSyncCharNoB].SegmNo)
            {
                return false;
            }
            List<Character> insCharsInTextA = new List<Character>();
            // The collected characters take the destination numbers given by the caller.
            // syncCharNoB advances here even if a later step returns false.
            syncCharNoB = TextSyncWorker.AddCharsWithoutTwinToList(_syncCharactersB, _syncCharactersA, syncCharNoB, sucSyncCharNoB - 1, insCharsInTextA, destSegmNo, destLineNo, destBlockNo);
            if (insCharsInTextA.Count > 0)
            {
                // Builds a directed graph over the children of the A successor's segment, using
                // that segment's topology, and searches the nodes in order for the successor
                // character.
                TextLineSegment segmA = _syncCharactersA[sucSyncCharNoA].SourceCharacter.Parent as TextLineSegment;
                DirectedGraph_ReferenceBased_WithNodeList<Character, int> graph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segmA.Children, segmA.GraphTopology);
                int id;
                for (id = 0; id < graph.GetTotalNumberOfNodes(); id++)
                {
                    if (graph.GetNode(id).Data == _syncCharactersA[sucSyncCharNoA].SourceCharacter)
                    {
                        break;
                    }
                }
                // When the successor is not a node of the graph, the result is false and the
                // collected characters are not inserted.
                if (id >= graph.GetTotalNumberOfNodes())
                {
                    return false;
                }
                // Inserts only when the successor has exactly one predecessor, placing the
                // characters between that predecessor and the successor. A successor with no
                // predecessor or several predecessors gives false.
                if (graph.GetNode(id).Predecessors.Count == 1)
                {
                    List<Character> preCharsInTextA = new List<Character>();
                    List<Character> sucCharsInTextA = new List<Character>();
                    preCharsInTextA.Add(graph.GetNode(id).Predecessors[0].Data);
                    sucCharsInTextA.Add(_syncCharactersA[sucSyncCharNoA].SourceCharacter);
                    if (preCharsInTextA.Count > 0 && sucCharsInTextA.Count > 0)
                    {
                        segmA.InsertAdditionalCharacters(insCharsInTextA, preCharsInTextA, sucCharsInTextA);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check character sequece -
        /// all elements of charsListA must be left (= predecessors) of all elements of charsListB
        /// </summary>
        /// <param name="segm">Text line segment</param>
        /// <param name="charsListA">Characters A</param>
        /// <param name="charsListB">Characters B</param>
        /// <returns>True if character seqence is correct concerning segment graph</returns>
        private bool CheckCharacterSequece(TextLineSegment segm, List<Character> charsListA, List<Character> charsListB)
        {
            // Checks every pair, so lists of sizes m and n cost m·n calls; an empty list on either
            // side gives true. For example, A {x,y} and B {z} check x before z and y before z.
            foreach (Character cA in charsListA)
            {
                foreach (Character cB in charsListB)
                {
                    if (!segm.IsCharacterSuccessor(cA, cB))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Work no predecessor and no successor 
        /// - insert before or after other characters of drawing A in same segment
        /// </summary>
        /// <param name="syncCharNoB">sync character number B</param>
        private void workNoPreAndNoSucCharactersInSameSegment(ref int syncCharNoB)
        {
            // Outside text-line mode the segment level is skipped and the work starts at line
            // level.
            if (!_textLineMode)
            {
                workNoPreAndNoSucCharactersInSameLine(syncCharNoB);
                return;
            }
            // preceding character
            int preSyncCharNoB = TextSyncFind.FindPrevSyncCharInSameTextLine(ref _syncCharactersB, syncCharNoB);
            // A preceding twinned B character in the same text line is usable only if its first
            // twin in A has a source text block.
            if (preSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[preSyncCharNoB].Twins[0];
                if (_syncCharactersA[twinPos].SourceTextBlock == null)
                {
                    preSyncCharNoB = -1;
                }
            }
            if (preSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[preSyncCharNoB].Twins[0];
                int segmNoB = _syncCharactersB[syncCharNoB].SegmNo;

                // text line segment
                TextLineSegment segm = new TextLineSegment();
                // Clones the current B character into A with a fresh segment number and the twin's
                // line and block numbers; it is then wrapped in a new one-character segment.
                SyncCharacter syncChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, _segmNoA++, _syncCharactersA[twinPos].LineNo, _syncCharactersA[twinPos].BlockNo);
                if (segm != null && syncChar != null)
                {
                    // set charObj
                    segm.AddChild(syncChar.SourceCharacter);
                    // set topology
                    segm.SetLinearTopology();
                    // insert new line in text block
                    if (_syncCharactersA[twinPos].SourceTextLine != null)
                    {
                        _syncCharactersA[twinPos].SourceTextLine.InsertSegmentAfter(_syncCharactersA[twinPos].SourceTextLineSegment, segm); // insert after twin
                    }
                    // Gets the B segment number of the starting character, extends the new segment
                    // with following B characters and may advance syncCharNoB through the
                    // reference.
                    TextSyncWorker.AddNextSegmCharsToSegm(syncChar, ref syncCharNoB, segmNoB, ref _syncCharactersB, ref _syncCharactersA, ref segm);
                }
                return;
            }
            // suceeding character
            int sucSyncCharNoB = TextSyncFind.FindSuccSyncCharInSameTextLine(ref _syncCharactersB, syncCharNoB);
            // The successor path mirrors the preceding one, but places the new segment before the
            // twin's segment.
            if (sucSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[sucSyncCharNoB].Twins[0];
                if (_syncCharactersA[twinPos].SourceTextBlock == null)
                {
                    sucSyncCharNoB = -1;
                }
            }
            if (sucSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[sucSyncCharNoB].Twins[0];
                int segmNoB = _syncCharactersB[syncCharNoB].SegmNo;

                // text line segment
                TextLineSegment segm = new TextLineSegment();
                SyncCharacter syncChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, _segmNoA++, _syncCharactersA[twinPos].LineNo, _syncCharactersA[twinPos].BlockNo);
                if (segm != null && syncChar != null)
                {
                    // set charObj
                    segm.AddChild(syncChar.SourceCharacter);
                    // set topology
                    segm.SetLinearTopology();
                    // insert new segm in text block
                    _syncCharactersA[twinPos].SourceTextLine.InsertSegmentBefore(_syncCharactersA[twinPos].SourceTextLineSegment, segm); // insert before twin
                    TextSyncWorker.AddNextSegmCharsToSegm(syncChar, ref syncCharNoB, segmNoB, ref _syncCharactersB, ref _syncCharactersA, ref segm);
                }
                return;
            }
            // Without a usable neighbour in the same line, the whole line is handled at line
            // level.
            workNoPreAndNoSucCharactersInSameLine(syncCharNoB);
        }

        /// <summary>
        /// Work no preceding and no succeeding characters in same text line 
        /// </summary>
        /// <param name="syncCharNoB">Sync character number B</param>
        private void workNoPreAndNoSucCharactersInSameLine(int syncCharNoB)
        {
            // preceding character
            int preSyncCharNoB = TextSyncFind.FindPrevSyncCharInSameTextBlock(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB);
            // Looks for a preceding twinned B character in the same text block. If its twin has a
            // text line, the entire B source line is cloned into A and inserted after that line.
            // CloneSyncLine may advance _segmNoA and _lineNoA through their references.
            if (preSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[preSyncCharNoB].Twins[0];
                if (twinPos >= 0 && _syncCharactersA[twinPos].SourceTextLine != null)
                {
                    // text line
                    TextLine line = TextSyncAuxiliary.CloneSyncLine(ref _syncCharactersA, ref _syncCharactersB, _syncCharactersB[syncCharNoB].SourceTextLine, true, ref _segmNoA, ref _lineNoA, _syncCharactersA[twinPos].BlockNo);
                    if (line != null)
                    {
                        _syncCharactersA[twinPos].SourceTextBlock.InsertLineAfter(_syncCharactersA[twinPos].SourceTextLine, line);
                    }
                    return;
                }
            }
            // suceeding character
            int sucSyncCharNoB = TextSyncFind.FindSuccSyncCharInSameTextBlock(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB);
            // The successor path clones the B line the same way and inserts it before the twin's
            // line.
            if (sucSyncCharNoB >= 0)
            {
                int twinPos = _syncCharactersB[sucSyncCharNoB].Twins[0];
                if (sucSyncCharNoB >= 0 && _syncCharactersA[twinPos].SourceTextLine != null)
                {
                    // text line
                    TextLine line = TextSyncAuxiliary.CloneSyncLine(ref _syncCharactersA, ref _syncCharactersB, _syncCharactersB[syncCharNoB].SourceTextLine, true, ref _segmNoA, ref _lineNoA, _syncCharactersA[twinPos].BlockNo);
                    if (line != null)
                    {
                        _syncCharactersA[twinPos].SourceTextBlock.InsertLineBefore(_syncCharactersA[twinPos].SourceTextLine, line);
                    }
                    return;
                }
            }
            // Without a usable neighbour in the block, the method falls back to block level.
            workNoPreAndNoSucCharactersInSameBlock(syncCharNoB);
        }

        /// <summary>
        /// Work no predecessor and no successor in same text block
        /// - maybe the act block in text 
        /// - maybe another block in drawing B (if one is nearly identical with the act block) 
        /// - maybe a new text block is created
        /// </summary>
        /// <param name="syncCharNoB">Sync character number B</param>
        private void workNoPreAndNoSucCharactersInSameBlock(int syncCharNoB)
        {
            // An A character found this way is used only if it has a segment, a line and a block.
            int preSyncCharNoA = TextSyncFind.FindPrevCharInTextBlockA(_syncCharactersB[syncCharNoB], ref _syncCharactersA);
            if (preSyncCharNoA >= 0)
            {
                if (_syncCharactersA[preSyncCharNoA].SourceTextLineSegment == null || _syncCharactersA[preSyncCharNoA].SourceTextLine == null || _syncCharactersA[preSyncCharNoA].SourceTextBlock == null)
                {
                    preSyncCharNoA = -1;
                }
            }
            if (preSyncCharNoA >= 0)
            {
                int segmNoB = _syncCharactersB[syncCharNoB].SegmNo;

                // text line segment
                TextLineSegment segm = new TextLineSegment();
                // Takes one new segment number and one new line number, e.g. _segmNoA 5 and
                // _lineNoA 2 give 5 and 2 and leave the counters at 6 and 3. The character goes
                // into a new one-segment line placed after the found character's line.
                SyncCharacter syncChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, _segmNoA++, _lineNoA++, _syncCharactersA[preSyncCharNoA].BlockNo);
                if (segm != null && syncChar != null)
                {
                    // set charObj
                    segm.AddChild(syncChar.SourceCharacter);
                    // set topology
                    segm.SetLinearTopology();
                    // text line
                    TextLine line = new TextLine();
                    // add segm to new line
                    line.AddChild(segm);
                    // insert new line in text block
                    _syncCharactersA[preSyncCharNoA].SourceTextBlock.InsertLineAfter(_syncCharactersA[preSyncCharNoA].SourceTextLine, line);
                    TextSyncWorker.AddNextSegmCharsToSegm(syncChar, ref syncCharNoB, segmNoB, ref _syncCharactersB, ref _syncCharactersA, ref segm);
                }
                return;
            }
            // successor A2
            int sucSyncCharNoA = TextSyncFind.FindSuccCharInTextBlockA(_syncCharactersB[syncCharNoB], ref _syncCharactersA);
            // Mirrors the preceding case with a successor A character; the new line is placed
            // before that character's line.
            if (sucSyncCharNoA >= 0)
            {
                if (_syncCharactersA[sucSyncCharNoA].SourceTextLineSegment == null || _syncCharactersA[sucSyncCharNoA].SourceTextLine == null || _syncCharactersA[sucSyncCharNoA].SourceTextBlock == null)
                {
                    sucSyncCharNoA = -1;
                }
            }
            if (sucSyncCharNoA >= 0)
            {
                int segmNoB = _syncCharactersB[syncCharNoB].SegmNo;

                // text line segment
                TextLineSegment segm = new TextLineSegment();
                SyncCharacter syncChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, _segmNoA++, _lineNoA++, _syncCharactersA[sucSyncCharNoA].BlockNo);
                if (segm != null && syncChar != null)
                {
                    // set charObj
                    segm.AddChild(syncChar.SourceCharacter);
                    // set topology
                    segm.SetLinearTopology();
                    // text line
                    TextLine line = new TextLine();
                    // add segm to new line
                    line.AddChild(segm);
                    // insert new line in text block
                    _syncCharactersA[sucSyncCharNoA].SourceTextBlock.InsertLineBefore(_syncCharactersA[sucSyncCharNoA].SourceTextLine, line);
                    TextSyncWorker.AddNextSegmCharsToSegm(syncChar, ref syncCharNoB, segmNoB, ref _syncCharactersB, ref _syncCharactersA, ref segm);
                }
                return;
            }
            // While the current B character's block is not marked used, every line of that B block
            // is cloned into a new A block numbered _blockNoA. The block number is taken even if
            // no line is cloned, and the block joins the page only if it has at least one line.
            if (!TextSyncWorker.IsActBlockUsed(ref _syncCharactersB, syncCharNoB))
            {
                // text block
                TextBlock block2 = new TextBlock();
                // add all text lines
                foreach (TextLine line in _syncCharactersB[syncCharNoB].SourceTextBlock.Children)
                {
                    TextLine line2 = TextSyncAuxiliary.CloneSyncLine(ref _syncCharactersA, ref _syncCharactersB, line, true, ref _segmNoA, ref _lineNoA, _blockNoA);
                    if (line2 != null)
                    {
                        block2.AddChild(line2);
                    }
                }
                _blockNoA++;
                // insert block
                if (block2.TextLines.Count > 0)
                {
                    _textPageA.AddChild(block2);
                }
                return;
            }
            // new block
            int segmNoB2 = _syncCharactersB[syncCharNoB].SegmNo;
            int lineNo = _syncCharactersB[syncCharNoB].LineNo;
            int blockNo = _syncCharactersB[syncCharNoB].BlockNo;
            // text block
            TextBlock textBlock = new TextBlock();
            // text line
            TextLine line3 = new TextLine();
            // text line segment
            TextLineSegment segm2 = new TextLineSegment();
            SyncCharacter syncChar2 = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, _segmNoA++, _lineNoA++, _blockNoA++);
            if (segm2 != null && syncChar2 != null)
            {
                // set charObj
                segm2.AddChild(syncChar2.SourceCharacter);
                // set topology
                segm2.SetLinearTopology();
                // add segments to new line
                line3.AddChild(segm2);
                // add line to new block
                textBlock.AddChild(line3);
                // insert new block in text page
                _textPageA.AddChild(textBlock);
                // The starting B character is marked used before AddNextCharacterToBlock fills the
                // new structures with the characters that follow.
                _syncCharactersB[syncCharNoB].SetUsed();
                syncCharNoB = TextSyncWorker.AddNextCharacterToBlock(syncChar2, syncCharNoB, segmNoB2, lineNo, blockNo, _syncCharactersB, _syncCharactersA, segm2, line3, textBlock);
            }
        }
        #endregion
    }
}
