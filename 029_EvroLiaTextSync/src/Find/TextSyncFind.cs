/*
 * Finds neighbouring characters for text synchronization between two lists of SyncCharacter, A and
 * B, whose Twins entries hold indices into the other list. The geometric searches scan a list
 * linearly and keep a best candidate, replacing it whenever a new one lies closer according to the
 * private predicates IsGeoLeftOrAbove, IsGeoRightOrUnder and IsGeoInside. The same-segment and
 * same-line searches instead compare the SegmNo or LineNo numbers and order characters with
 * TextSyncCheck.IsCharSequenceLeftRight. The FindLast methods walk forward over contiguous runs:
 * segments, then lines built from segment runs, then blocks built from line runs. They therefore
 * rely on each list being ordered so that these runs are contiguous. Neighbour searches return -1
 * when nothing qualifies.
 */
using System;
using System.Collections.Generic;
using EvroLia.Geometry;
using EvroLia.DocumentObjects;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Auxiliary;

namespace EvroLia.TextSync.Find
{
   /// <summary>
   /// Every member is static and keeps no state; the ref list parameters are only read, never
   /// reassigned or changed, so the methods can be called in any order.
   /// </summary>
   public class TextSyncFind : TextSynchronizer
   {
        // get the next left char of syncB.SourceCharacter or the first char in the line of syncCharB in _syncCharactersA
        public static int FindPrevCharInTextBlockA(SyncCharacter syncCharB, ref List<SyncCharacter> _syncCharactersA)
        {

            // Every test below needs the B character's own geometry, so a B entry without a source
            // character can have no neighbour.
            if (syncCharB.SourceCharacter == null) return -1;

            // -1 is the "not found" result and also marks that no candidate has been taken yet.
            int prevIndA = -1;

            for (int indA=0;indA<_syncCharactersA.Count;indA++)
            {
                // A candidate must be a different entry with its own character and text block and
                // the same writing direction. The B character's centre must fall inside the
                // candidate's text block, and the candidate must lie left of or above the B
                // character.
                if ( (syncCharB.SourceCharacter != null) &&
                     ( _syncCharactersA[indA] != syncCharB ) && ( _syncCharactersA[indA].SourceCharacter != null ) &&
                     ( _syncCharactersA[indA].SourceTextBlock != null ) && 
                     ( syncCharB.SourceCharacter.Geometry.GetDirection() == _syncCharactersA[indA].SourceCharacter.Geometry.GetDirection()) && 
                     ( IsGeoInside(syncCharB.SourceCharacter.Geometry, _syncCharactersA[indA].SourceTextBlock.Geometry) ) &&
                     ( IsGeoLeftOrAbove(_syncCharactersA[indA].SourceCharacter.Geometry, syncCharB.SourceCharacter.Geometry) ) )
                {
                    // The first candidate is taken as is; a later one replaces it only if it lies
                    // right of or under it. The best therefore moves toward the B character.
                    // Example: upright chars at x=10, 20, 30 on one line and B at x=40 end with
                    // the index of the char at 30.
                    if (prevIndA < 0) prevIndA = indA;
                    else 
                    { 
                        // check previous candidate with indA: the highest one with start as close as possible to the end of indA
                        if ( IsGeoRightOrUnder( _syncCharactersA[indA].SourceCharacter.Geometry, _syncCharactersA[prevIndA].SourceCharacter.Geometry) ) 
                        {
                            prevIndA = indA;
                        }
                    }
                }
            }
            
            // Index into _syncCharactersA, or -1 for an empty list or when no character in the
            // same block precedes the B character.
            return prevIndA;
        }

        // get the next right char of syncB.SourceCharacter or the first char in the line of syncCharB in _syncCharactersA
        public static int FindSuccCharInTextBlockA(SyncCharacter syncCharB, ref List<SyncCharacter> _syncCharactersA)
        {

            // Without a source character there is no geometry to compare, so the search cannot
            // start.
            if (syncCharB.SourceCharacter == null) return -1;

            int succIndA = -1;

            for (int indA = 0; indA < _syncCharactersA.Count; indA++)
            {
                // Same filter as the Prev search, but the candidate must lie right of or under the
                // B character.
                if ( (_syncCharactersA[indA].SourceCharacter != null) &&
                     (_syncCharactersA[indA] != syncCharB) && 
                     (syncCharB.SourceCharacter.Geometry.GetDirection() == _syncCharactersA[indA].SourceCharacter.Geometry.GetDirection()) &&
                     (_syncCharactersA[indA].SourceTextBlock != null) &&
                     (IsGeoInside(syncCharB.SourceCharacter.Geometry, _syncCharactersA[indA].SourceTextBlock.Geometry)) &&
                     (IsGeoRightOrUnder(_syncCharactersA[indA].SourceCharacter.Geometry, syncCharB.SourceCharacter.Geometry))
                   )
                {
                    // A later candidate replaces the current one when it lies left of or above it,
                    // so the result is the nearest following character in the block.
                    if (succIndA < 0) succIndA = indA;
                    else
                    {
                        // check previous candidate with indA: the left one with start as close as possible to the current indA
                        if (IsGeoLeftOrAbove( _syncCharactersA[indA].SourceCharacter.Geometry, _syncCharactersA[succIndA].SourceCharacter.Geometry)) succIndA = indA;
                    }
                }
            }

            // Index into _syncCharactersA or -1.
            return succIndA;
        }

        // get the next left char of geom or the first char in the text block of geom in _syncCharactersA
        public static int FindPrevCharInPageA(IntParallelogram geom, ref List<SyncCharacter> _syncCharactersA)
        {

            // Unlike the text-block searches, geom has no owning entry, so nothing is excluded by
            // identity.
            int prevIndA = -1;

            for (int indA = 0; indA < _syncCharactersA.Count; indA++)
            {
                // Only entries that have both a character and a text block and share geom's
                // direction take part.
                if ( (_syncCharactersA[indA].SourceCharacter != null) && 
                     (_syncCharactersA[indA].SourceTextBlock != null) &&
                     (geom.GetDirection() == _syncCharactersA[indA].SourceCharacter.Geometry.GetDirection() )
                   )
                {
                    // Preceding characters are accepted from anywhere on the page, not only from
                    // geom's own block.
                    if ( IsGeoLeftOrAbove(_syncCharactersA[indA].SourceCharacter.Geometry, geom) )
                    {
                        // The nearest preceding character wins: a newer candidate replaces the
                        // current one when it lies right of or under it.
                        if (prevIndA < 0) prevIndA = indA;
                        else
                        {
                            // check previous candidate with indA: the highest one with start as close as possible to the end of indA
                            if (IsGeoRightOrUnder(_syncCharactersA[indA].SourceCharacter.Geometry, _syncCharactersA[prevIndA].SourceCharacter.Geometry)) prevIndA = indA;
                        }
                    }
                    else if ( IsGeoInside(geom, _syncCharactersA[indA].SourceTextBlock.Geometry) )
                    {
                        // A character that does not precede geom but whose text block contains
                        // geom's centre is a fallback. This gives a result even when geom comes
                        // before every character in its block.
                        if (prevIndA < 0) prevIndA = indA;
                        else
                        {
                            // check previous candidate with indA: the one with smallest source text block
                            if ( !IsGeoInside(geom, _syncCharactersA[prevIndA].SourceTextBlock.Geometry) )
                            {
                                // The fallback replaces the current pick only when geom lies
                                // outside the pick's text block. A character from geom's own block
                                // therefore beats one from another block, and once the pick is in
                                // geom's block, further fallback candidates leave it alone.
                                prevIndA = indA;
                            }
                        }                        
                    }
                }
            }

            // Index into _syncCharactersA, or -1 when no character on the page precedes geom or
            // shares its block.
            return prevIndA;
        }

        // get the next right char of geom or the first char in the text block of geom in _syncCharactersA
        public static int FindSuccCharInPageA(IntParallelogram geom, ref List<SyncCharacter> _syncCharactersA)
        {

            // Same sentinel as in the Prev search; the two branches below fill it the same way.
            int succIndA = -1;

            for (int indA = 0; indA < _syncCharactersA.Count; indA++)
            {
                // Entries without a character or text block, or with another direction, are
                // skipped.
                if ((_syncCharactersA[indA].SourceCharacter != null) && 
                   (_syncCharactersA[indA].SourceTextBlock != null) &&
                   ( geom.GetDirection() == _syncCharactersA[indA].SourceCharacter.Geometry.GetDirection() ) 
                   )
                {
                    // Following characters anywhere on the page are candidates.
                    if ( IsGeoRightOrUnder(_syncCharactersA[indA].SourceCharacter.Geometry, geom) )
                    {
                        // The nearest following character wins: a newer candidate replaces the
                        // current one when it lies left of or above it.
                        if (succIndA < 0) succIndA = indA;
                        else
                        {
                            // check previous candidate with indA: the left one with start as close as possible to the current indA
                            if (IsGeoLeftOrAbove(_syncCharactersA[indA].SourceCharacter.Geometry, _syncCharactersA[succIndA].SourceCharacter.Geometry)) succIndA = indA;
                        }
                    }
                    else if ( IsGeoInside(geom, _syncCharactersA[indA].SourceTextBlock.Geometry) )
                    {
                        // A character of geom's own text block that does not follow geom is the
                        // fallback when nothing follows.
                        if (succIndA < 0) succIndA = indA;
                        else
                        {
                            // check previous candidate with indA: the one with smallest source text block
                            if (!IsGeoInside(geom, _syncCharactersA[succIndA].SourceTextBlock.Geometry))
                            {
                                // The fallback only displaces a pick whose text block does not
                                // contain geom's centre.
                                succIndA = indA;
                            }
                        }
                    }
                }

            }

            // Index into _syncCharactersA or -1.
            return succIndA;
        }
        // index of left/top char in the same text line segment
        public static int FindPrevSyncCharInSameTextLineSegment(ref List<SyncCharacter> syncChars, int syncCharNo)
        {

            // syncCharNo must be a valid index, since the List indexer throws otherwise. A
            // reference without a segment yields -1.
            if (syncChars[syncCharNo].SourceTextLineSegment == null) return -1;

            int prevNo = -1;

            // Candidates must already have twins, have a segment, carry the same SegmNo and come
            // before the reference according to IsCharSequenceLeftRight.
            for (int sNo = 0; sNo < syncChars.Count; sNo++)
            {
                // we also require the same Segm No.
                if ((sNo != syncCharNo) && (syncChars[sNo].Twins.Count > 0) && (syncChars[sNo].SourceTextLineSegment != null) &&
                    (syncChars[sNo].SegmNo == syncChars[syncCharNo].SegmNo) &&
                     TextSyncCheck.IsCharSequenceLeftRight(syncChars[sNo].SourceCharacter, syncChars[syncCharNo].SourceCharacter))
                {
                    // The first match becomes the pick.
                    if (prevNo < 0)
                    {
                        prevNo = sNo;
                    }
                    else
                    {
                        // check previous candidate with sNo: the one closest to syncCharNo
                        if ( TextSyncCheck.IsCharSequenceLeftRight(syncChars[prevNo].SourceCharacter, syncChars[sNo].SourceCharacter)) 
                        {
                            // The pick moves right whenever the current pick precedes the new
                            // candidate, ending on the matched character directly before
                            // syncCharNo.
                            prevNo = sNo;
                        } 
                    }
                }
            }

            // Index into syncChars or -1.
            return prevNo;
        }

        // index of right/bottom char in the same text line segment
        public static int FindSuccSyncCharInSameTextLineSegment(ref List<SyncCharacter> syncChars, int syncCharNo)
        {

            // Same precondition as the Prev variant: syncCharNo must be in range, and a missing
            // segment gives -1.
            if (syncChars[syncCharNo].SourceTextLineSegment == null) return -1;

            int succNo = -1;

            // Candidates are twinned characters with the same SegmNo that come after the
            // reference.
            for (int sNo = 0; sNo < syncChars.Count; sNo++)
            {
                // we also require the same Segm No.
                if ((sNo != syncCharNo) && (syncChars[sNo].Twins.Count > 0) && (syncChars[sNo].SourceTextLineSegment != null) &&
                    (syncChars[sNo].SegmNo == syncChars[syncCharNo].SegmNo) &&
                     TextSyncCheck.IsCharSequenceLeftRight(syncChars[syncCharNo].SourceCharacter, syncChars[sNo].SourceCharacter))
                {
                    // The first following match is taken as is.
                    if (succNo < 0)
                    {
                        succNo = sNo;
                    }
                    else
                    {
                        // check previous candidate with sNo: the one closest to syncCharNo
                        if (TextSyncCheck.IsCharSequenceLeftRight(syncChars[sNo].SourceCharacter, syncChars[succNo].SourceCharacter))
                        {
                            // A candidate that precedes the current pick is closer to syncCharNo
                            // and replaces it.
                            succNo = sNo;
                        }
                    }
                }
            }

            // Index into syncChars or -1.
            return succNo;
        }



        // index of left/top char in the same text line
        public static int FindPrevSyncCharInSameTextLine(ref List<SyncCharacter> syncChars, int syncCharNo)
        {

            // syncCharNo must be in range; a reference without a text line yields -1.
            if (syncChars[syncCharNo].SourceTextLine == null) return -1;

            int prevNo = -1;

            // Same scheme as the segment search, but grouping is by LineNo, so candidates may come
            // from other segments of the line.
            for (int sNo = 0; sNo < syncChars.Count; sNo++)
            {
                if ((sNo != syncCharNo) && (syncChars[sNo].Twins.Count > 0) && (syncChars[sNo].SourceTextLine != null) &&
                    (syncChars[sNo].LineNo == syncChars[syncCharNo].LineNo) &&
                    TextSyncCheck.IsCharSequenceLeftRight(syncChars[sNo].SourceCharacter, syncChars[syncCharNo].SourceCharacter))
                {
                    // The first preceding twinned character in the line is taken as is.
                    if (prevNo < 0)
                    {
                        prevNo = sNo;
                    }
                    else
                    {
                        // check previous candidate with sNo: the one closest to syncCharNo
                        if (TextSyncCheck.IsCharSequenceLeftRight(syncChars[prevNo].SourceCharacter, syncChars[sNo].SourceCharacter))
                        {
                            // The pick advances to any candidate that comes after it, so the
                            // closest predecessor remains.
                            prevNo = sNo;
                        }
                    }
                }
            }

            // Index into syncChars or -1.
            return prevNo;
        }

        // index of right/bottom char in the same text line
        public static int FindSuccSyncCharInSameTextLine(ref List<SyncCharacter> syncChars, int syncCharNo)
        {

            // syncCharNo must be in range; a reference without a text line yields -1.
            if (syncChars[syncCharNo].SourceTextLine == null) return -1;

            int succNo = -1;

            // Candidates must have twins, share LineNo and follow the reference.
            for (int sNo = 0; sNo < syncChars.Count; sNo++)
            {
                if ((sNo != syncCharNo) && (syncChars[sNo].Twins.Count > 0) && (syncChars[sNo].SourceTextLine != null) &&
                    (syncChars[sNo].LineNo == syncChars[syncCharNo].LineNo) &&
                    TextSyncCheck.IsCharSequenceLeftRight(syncChars[syncCharNo].SourceCharacter, syncChars[sNo].SourceCharacter))
                {
                    // The first following match is taken as is.
                    if (succNo < 0)
                    {
                        succNo = sNo;
                    }
                    else
                    {
                        // check previous candidate with sNo: the one closest to syncCharNo
                        if (TextSyncCheck.IsCharSequenceLeftRight(syncChars[sNo].SourceCharacter, syncChars[succNo].SourceCharacter))
                        {
                            // A candidate before the current pick is nearer to syncCharNo and
                            // replaces it.
                            succNo = sNo;
                        }
                    }
                }
            }

            // Index into syncChars or -1.
            return succNo;
        }


        // find the smallest syncCharNoB that is twin of a successor of a twin of synCharsB[syncCharNoB] in A
        public static int FindSuccCharNoBInSegmA(ref List<SyncCharacter> _syncCharactersA, ref List<SyncCharacter> _syncCharactersB, int syncCharNoB)
        {
            // An index outside the B list or a B character without twins gives -1 without touching
            // A.
            if (syncCharNoB < 0 || syncCharNoB >= _syncCharactersB.Count || _syncCharactersB[syncCharNoB].Twins.Count == 0) return -1;

            int succNoA = -1;

            // Each twin is an index into _syncCharactersA.
            foreach (int twinSegmNoA in _syncCharactersB[syncCharNoB].Twins)
            {
                // The successor indices come from TextSyncAuxiliary. A null or empty list just
                // contributes nothing.
                List<int> succsA = TextSyncAuxiliary.getSyncCharSuccessorIndList(ref _syncCharactersA, twinSegmNoA);

                if (succsA != null && succsA.Count > 0)
                {
                    foreach (int succA in succsA)
                    {
                        // Only a successor that is itself matched counts, and only its first twin
                        // is used. A first twin that points back to syncCharNoB is ignored.
                        if (_syncCharactersA[succA].Twins.Count > 0  && _syncCharactersA[succA].Twins[0] != syncCharNoB )
                        {
                            // The loop keeps the smallest B index. Example: successors whose first
                            // twins are B indices 12 and 9 give 9.
                            if (succNoA < 0) // first syncCharacter reached ?
                            {
                                succNoA = _syncCharactersA[succA].Twins[0];
                            }
                            else
                            {
                                if (_syncCharactersA[succA].Twins[0] < succNoA)
                                {
                                    succNoA = _syncCharactersA[succA].Twins[0];
                                }
                            }
                        }
                    }
                }
            }

            // The result is an index into _syncCharactersB, even though the variable is named
            // succNoA. It is -1 when no successor qualifies.
            return succNoA;
        }


        // find syncCharNo with left/top neighbour of synCharsB[syncCharNo] in same source text block
        public static int FindPrevSyncCharInSameTextBlock(ref List<SyncCharacter> _syncCharactersA, ref List<SyncCharacter> _syncCharactersB, int syncCharNoB)
        {
            // prevNo indexes _syncCharactersB; prevGeom caches the geometry of the current pick so
            // it is not looked up again.
            int prevNo = -1;
            IntParallelogram prevGeom = null;

            // The fallback to a twin in A allows a B character without its own source character to
            // take part. When FindSyncSourceCharacter returns null, no neighbour can be placed.
            Character geoChar = FindSyncSourceCharacter(ref _syncCharactersB, syncCharNoB, ref _syncCharactersA);
            if (geoChar == null) return prevNo;
            // Reference geometry for all comparisons below.
            IntParallelogram geo = geoChar.Geometry;

            // Only matched B characters in the same BlockNo are candidates; their geometry may
            // come from a twin in A.
            for (int sNo = 0; sNo < _syncCharactersB.Count; sNo++)
            {
                if ((sNo != syncCharNoB) && (_syncCharactersB[sNo].Twins.Count > 0) && (_syncCharactersB[sNo].BlockNo == _syncCharactersB[syncCharNoB].BlockNo)) // seems to be another Sync character
                {
                    // When a character is found, g is set and the twin loop below does not run.
                    Character gChar = FindSyncSourceCharacter(ref _syncCharactersB, sNo, ref _syncCharactersA);
                    // g stays null when neither the B entry nor any of its twins has a character,
                    // and such a candidate is skipped.
                    IntParallelogram g = gChar != null ? gChar.Geometry : null;

                    for (int twNo = 0; g == null && twNo < _syncCharactersB[sNo].Twins.Count; twNo++)
                    {
                        int indA = _syncCharactersB[sNo].Twins[twNo];
                        g = _syncCharactersA[indA].SourceCharacter != null ? _syncCharactersA[indA].SourceCharacter.Geometry : null;
                    }

                    // Only characters left of or above the reference qualify.
                    if (g != null && IsGeoLeftOrAbove(g, geo))
                    { 
                        // The first qualifying character and its geometry become the pick.
                        if (prevNo < 0)
                        {
                            prevNo = sNo;
                            prevGeom = g;
                        } else if (IsGeoLeftOrAbove(prevGeom, g))
                        {
                            // The current pick lies left of or above g, so g is nearer to the
                            // reference and replaces it.
                            prevNo = sNo;
                            prevGeom = g;
                        }
                    }
                }
            }

            // Index into _syncCharactersB or -1.
            return prevNo;
        }

        // find syncCharNo with right/bottom neighbour of synCharsB[syncCharNo] in same text block
        public static int FindSuccSyncCharInSameTextBlock(ref List<SyncCharacter> _syncCharactersA,ref List<SyncCharacter> _syncCharactersB, int syncCharNoB)
        {
            // succNo indexes _syncCharactersB; succGeom holds the pick's geometry.
            int succNo = -1;
            IntParallelogram succGeom = null;

            // Candidates are matched B characters in the same BlockNo as the reference.
            for (int sNo = 0; sNo < _syncCharactersB.Count; sNo++)
            {
                if ((sNo != syncCharNoB ) && (_syncCharactersB[sNo].Twins.Count > 0) && (_syncCharactersB[sNo].BlockNo == _syncCharactersB[syncCharNoB].BlockNo)) // seems to be another Sync character
                { 
                    // Candidate geometry falls back to a twin in A when the B entry has no
                    // character.
                    Character s = FindSyncSourceCharacter(ref _syncCharactersB, sNo, ref _syncCharactersA);

                    // Unlike the Prev variant, the reference geometry is read directly from the B
                    // entry's own SourceCharacter, so that character must be set here.
                    if ( s != null && IsGeoRightOrUnder(s.Geometry, _syncCharactersB[syncCharNoB].SourceCharacter.Geometry) )
                    {
                        if (succNo < 0)
                        {
                            succNo = sNo;
                            succGeom = s.Geometry;
                        }
                        else
                        {
                            // A candidate lying left of or above the current pick, i.e. with the
                            // pick right of or under it, is nearer and replaces it.
                            if (IsGeoRightOrUnder(succGeom, s.Geometry))
                            {
                                succNo = sNo;
                                succGeom = s.Geometry;
                            }
                        }
                    }
                }
            }

            // Index into _syncCharactersB or -1.
            return succNo;
        }



        // returns the last index
        public static int FindLastSyncCharNoInSegment(ref List<SyncCharacter> syncChars,int syncCharNo)
        {
            // Default result, which also covers a run that reaches the end; for an empty list it
            // is -1.
            int lastIndex = syncChars.Count - 1;

            // An out-of-range start skips the scan and returns the last index.
            if (syncCharNo >= 0 && syncCharNo < syncChars.Count)
            {
                // Scans forward from the start and stops at the first SegmNo change. Example:
                // SegmNo values [0,0,1,1,1,2] with syncCharNo=2 return 4.
                for (int indA = syncCharNo; indA <= lastIndex; indA++)
                {
                    if (syncChars[indA].SegmNo != syncChars[syncCharNo].SegmNo)
                    {
                        return indA - 1;
                    }
                }
            }
            
            // Reached when the segment runs to the end of the list or the start was out of range.
            return lastIndex;
        }

        // returns the last index
        public static int FindLastSyncCharNoInTextLine(ref List<SyncCharacter> syncChars, int syncCharNo)
        {
            // Only the upper bound is checked; a start at or past the end falls through to Count -
            // 1.
            if (syncCharNo < syncChars.Count)
            {
                // Every following segment run is compared against this segment's parent line.
                TextLineSegment startSeg = syncChars[syncCharNo].SourceTextLineSegment;

                // Hops run by run: find the end of the current segment run, then continue only if
                // the next run belongs to the same parent.
                while (syncCharNo < syncChars.Count)
                {
                    int syncCharNoLast = TextSyncFind.FindLastSyncCharNoInSegment(ref syncChars,syncCharNo);  // the last one in the current segment
                    int nextSyncCharNoFirst = syncCharNoLast + 1;

                    if (nextSyncCharNoFirst < syncChars.Count)
                    {
                        TextLineSegment nextSeg = syncChars[nextSyncCharNoFirst].SourceTextLineSegment;

                        // Stops when either segment is missing or the next segment's parent
                        // differs. Example: runs S1,S1,S2,S3 with S1 and S2 in one line return
                        // index 2.
                        if (nextSeg == null || startSeg == null || nextSeg.Parent != startSeg.Parent)
                        {
                            return syncCharNoLast;
                        }
                    }
                    else
                    {
                        // The list ends inside the line.
                        return syncCharNoLast;
                    }

                    // Continues with the first character of the next segment run.
                    syncCharNo = syncCharNoLast + 1;  // the next starting segment
                }
            }

            // Reached only when the start is at or beyond the end of the list.
            return syncChars.Count - 1;
        }


        // returns the last index
        public static int FindLastSyncCharNoInTextBlock(ref List<SyncCharacter> syncChars, int syncCharNo)
        {
            // Only the upper bound is checked; a start at or past the end returns Count - 1.
            if (syncCharNo < syncChars.Count)
            {
                // The start character must have a segment whose parent is a TextLine; that line's
                // parent is the block used for comparison.
                TextLine startLine = syncChars[syncCharNo].SourceTextLineSegment.Parent as TextLine;

                while (syncCharNo < syncChars.Count)
                {
                    // Skips a whole line run at a time via FindLastSyncCharNoInTextLine.
                    int syncCharNoLast = TextSyncFind.FindLastSyncCharNoInTextLine(ref syncChars, syncCharNo);  // the last one in the current line
                    int nextSyncCharNoFirst = syncCharNoLast + 1;

                    if (nextSyncCharNoFirst < syncChars.Count)
                    {
                        TextLineSegment nextSeg = syncChars[nextSyncCharNoFirst].SourceTextLineSegment;

                        // A character without a segment ends the block run.
                        if (nextSeg == null)
                        {
                            return syncCharNoLast;
                        }
                        else
                        {
                            // Compares the next segment's block, its grandparent, with the start
                            // line's block; a different block ends the run.
                            if ((nextSeg.Parent as TextLine).Parent != startLine.Parent)
                            {
                                return syncCharNoLast;
                            }
                        }
                    }
                    else
                    {
                        // The list ends inside the block.
                        return syncCharNoLast;
                    }

                    // Continues with the first character of the next line run.
                    syncCharNo = syncCharNoLast + 1;  // the next starting line
                }
            }

            // Reached only when the start is at or beyond the end of the list.
            return syncChars.Count - 1;
        }

        // find list with indices of all syncCharNoA in syncCharListA which have min overlap with syncCharNoB in SyncCharBList
        public static List<int> FindMinOverlappingChars(ref List<SyncCharacter> SyncCharAList, ref List<SyncCharacter> SyncCharBList, ref List<int> syncCharListA, int syncCharNoB)
        {
            // A fresh list is returned on each call; an empty syncCharListA gives an empty result.
            List<int> minOverlappingChars = new List<int>();

            // Result keeps the order of syncCharListA, and duplicates in it are repeated in the
            // result.
            foreach (int syncCharNoA in syncCharListA)
            {
                // The overlap criterion itself is defined in TextSyncCheck.IsCharMinOverlap.
                if (TextSyncCheck.IsCharMinOverlap(SyncCharAList[syncCharNoA], SyncCharBList[syncCharNoB]))
                {
                    minOverlappingChars.Add(syncCharNoA);
                }
            }

            return minOverlappingChars;
        }

        // find ch in SyncCharList and return no.
        // returns -1 its not contained in the list
        public static int FindSyncCharNo(ref List<SyncCharacter> SyncCharList, int No, Character ch)
        {
            // No is a starting hint: the scan goes from No to the end and then wraps to the front.
            // Example: Count 10, No=7, ch at 3 checks 7 to 9, then finds 3.
            for (; No < SyncCharList.Count; No++)
            {
                if (SyncCharList[No].SourceCharacter == ch) return No;
            }

            // The second pass starts over from the front and covers the whole list.
            No = 0;

            for (; No < SyncCharList.Count; No++)
            {
                if (SyncCharList[No].SourceCharacter == ch) return No;
            }

            // -1 when no entry has ch as its source character.
            return -1;
        }

        // find the source character of the SyncCharacter with index SyncCharNo1 in SyncCharList1 or else of one of its twins in SyncCharList2
        public static Character FindSyncSourceCharacter(ref List<SyncCharacter> SyncCharList1, int SyncCharNo1, ref List<SyncCharacter> SyncCharList2)
        {
            // The entry's own character is preferred over any twin.
            if (SyncCharList1[SyncCharNo1].SourceCharacter != null)
            {
                return SyncCharList1[SyncCharNo1].SourceCharacter;
            }
            else
            {
                // Twins are indices into SyncCharList2. The first twin in list order that has a
                // character wins.
                for (int No2 = 0; No2 < SyncCharList1[SyncCharNo1].Twins.Count; No2++)
                {
                    int No1 = SyncCharList1[SyncCharNo1].Twins[No2];

                    if (SyncCharList2[No1].SourceCharacter != null)
                    {
                        return SyncCharList2[No1].SourceCharacter;
                    }
                }
            }

            // null when neither the entry nor any twin has a character.
            return null;
        }

        // to be called if startTextLine is not the same as segm.Parent
        // returns the next text line right under segm
        public static TextLine FindSucTextLine(TextLine startTextLine, IntParallelogram segmGeo)
        {
            // If no line qualifies, startTextLine itself is returned.
            TextLine succLine = startTextLine;

            // A line whose parent is not a TextBlock has no siblings to search and is returned
            // unchanged.
            TextBlock textBlock = startTextLine.Parent as TextBlock;

            if (textBlock != null)
            {
                foreach (TextLine line in textBlock.TextLines)
                {
                    // Skips the current pick, including startTextLine, by comparing geometries.
                    if (line.Geometry != succLine.Geometry)
                    {
                        // A line qualifies when it starts at or below the segment's bottom, or
                        // reaches down to the segment's top and starts further right.
                        if ( (line.Geometry.Top >= segmGeo.Bottom) || ((line.Geometry.Bottom >= segmGeo.Top) && (line.Geometry.Left > segmGeo.Left)))
                        {
                            if ( (line.Geometry.Bottom <= succLine.Geometry.Top) || 
                                 ((line.Geometry.Top < segmGeo.Bottom) && (line.Geometry.Left < segmGeo.Left))
                               )
                            {
                                // Each replacement must end at or above the current pick's top, so
                                // the pick climbs toward the segment. Example: segment bottom 100,
                                // start line top 300, lines with tops 200 and 120 end on 120.
                                succLine = line;
                            }
                        }
                    }
                }
            }

            // Either a sibling line between the segment and startTextLine, or startTextLine
            // itself.
            return succLine;
        }


        /// <summary>
        /// Smaller Y counts as higher here. Equal geometries satisfy this test, so a pair at the
        /// same position is both left/above and right/under.
        /// </summary>
        private static bool IsGeoLeftOrAbove(IntParallelogram geom1,IntParallelogram geom2)
        {
            // The stricter tests apply only when both shapes are upright (North).
            if (geom1.GetDirection() == Compass.North && geom2.GetDirection() == Compass.North)
            {
                // geom1 ends at or above geom2's top, so it lies wholly above.
                if ( geom1.GetSurroundingRectangle().Bottom  <= geom2.GetSurroundingRectangle().Top
                   ) 
                {
                    return true;
                }
                else if (geom1.GetSurroundingRectangle().Bottom <= geom2.GetSurroundingRectangle().Bottom)
                {
                    // Within the same line band, a left or right edge at or left of geom2's
                    // counts. Example: (0,0)-(10,20) against (12,0)-(22,20) is true.
                    if ( (geom1.GetSurroundingRectangle().Left <= geom2.GetSurroundingRectangle().Left) ||
                         (geom1.GetSurroundingRectangle().Right <= geom2.GetSurroundingRectangle().Right)
                       )
                    {
                        return true;
                    }
                }
            }

            // For any direction, also true when geom1's centre is neither below nor right of
            // geom2's centre.
            if ( (geom1.GetSurroundingRectangle().Center.Y <= geom2.GetSurroundingRectangle().Center.Y) && 
                 (geom1.GetSurroundingRectangle().Center.X <= geom2.GetSurroundingRectangle().Center.X) 
               )
            {
                return true;
            }
            else if ((geom1.GetSurroundingRectangle().Top <= geom2.GetSurroundingRectangle().Bottom) && (geom1.GetSurroundingRectangle().Right <= geom2.GetSurroundingRectangle().Left) )
            {
                return true;
            }

            // None of the tests matched.
            return false;
        }

        /// <summary>
        /// Equal geometries pass, because all comparisons here include equality.
        /// </summary>
        private static bool IsGeoRightOrUnder(IntParallelogram geom1, IntParallelogram geom2)
        {
            // Mirrors IsGeoLeftOrAbove: the first North test passes when geom1's top is at or
            // below geom2's bottom, so geom1 lies entirely under geom2.
            if (geom1.GetDirection() == Compass.North && geom2.GetDirection() == Compass.North)
            {
                if (geom1.GetSurroundingRectangle().Top >= geom2.GetSurroundingRectangle().Bottom
                   )
                {
                    return true;
                }
                else if (geom1.GetSurroundingRectangle().Bottom >= geom2.GetSurroundingRectangle().Bottom)
                {
                    // Same-line band: a left or right edge at or right of geom2's counts.
                    if ((geom1.GetSurroundingRectangle().Left >= geom2.GetSurroundingRectangle().Left) ||
                         (geom1.GetSurroundingRectangle().Right >= geom2.GetSurroundingRectangle().Right)
                       )
                    {
                        return true;
                    }
                }
            }

            // For any direction: the centre is neither above nor left of geom2's centre.
            if ((geom1.GetSurroundingRectangle().Center.Y >= geom2.GetSurroundingRectangle().Center.Y) &&
                (geom1.GetSurroundingRectangle().Center.X >= geom2.GetSurroundingRectangle().Center.X)
              )
            {
                return true;
            }
            else if ((geom1.GetSurroundingRectangle().Bottom >= geom2.GetSurroundingRectangle().Top) &&
                     (geom1.GetSurroundingRectangle().Left >= geom2.GetSurroundingRectangle().Right))
            {
                return true;
            }

            // None of the tests matched.
            return false;
        }

        /// <summary>
        /// Only geom1's centre is tested, against geom2's Left, Right, Top and Bottom with
        /// inclusive bounds. A shape overhanging geom2 therefore still counts as inside while its
        /// centre does.
        /// </summary>
        private static bool IsGeoInside(IntParallelogram geom1, IntParallelogram geom2)
        {
            if ((geom1.Center.X >= geom2.Left) && (geom1.Center.X <= geom2.Right) &&
                (geom1.Center.Y >= geom2.Top) && (geom1.Center.Y <= geom2.Bottom))
            {
                return true;
            }

            return false;
        }
    }
}
