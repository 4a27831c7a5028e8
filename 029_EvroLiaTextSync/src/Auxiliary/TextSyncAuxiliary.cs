/*
 * Keeps two parallel lists of SyncCharacter entries consistent with each other and with the Page,
 * TextBlock, TextLine, TextLineSegment and Character trees their entries point into. Entries link
 * across the lists by position: Twins and Clone hold indices into the other list, and most removal
 * helpers break a link on both sides. Lookups return list positions. Removal helpers detach
 * characters from the tree, cascade removal of segments, lines and blocks left empty, then mark
 * the entry used with a null SourceCharacter. The code here only appends list entries and never
 * deletes them, so stored indices stay valid; cloning appends a copied character to the other list
 * and records the Clone link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.Graph;
using EvroLia.Geometry;

namespace EvroLia.TextSync.Auxiliary
{
    /// <summary>
    /// Holds no fields and every member is static, so all state lives in the lists and document
    /// objects the caller passes in.
    /// </summary>
    public class TextSyncAuxiliary : TextSynchronizer
    {
        /// <summary>
        /// Clears only this list's side of each link. Entries in the other list still hold indices
        /// pointing back here, so RemoveTwins is the variant that clears both sides.
        /// </summary>
        public static void ClearTwins(ref List<SyncCharacter> syncCharList)
        {
            foreach (SyncCharacter ch in syncCharList)
            {
                ch.Twins.Clear();
            }
        }

        public static void ClearTwins(ref List<SyncCharacter> syncCharList, ref TextLine textLine)
        {
            foreach (SyncCharacter ch in syncCharList)
            {
                // Entries without a segment are skipped. The line is matched by reference through
                // the segment's Parent.
                if (ch.SourceTextLineSegment != null && ch.SourceTextLineSegment.Parent == textLine)
                {
                    ch.Twins.Clear();
                }
            }
        }

        public static void ClearTwins(ref List<SyncCharacter> syncCharList, ref TextLineSegment textSegm)
        {
            foreach (SyncCharacter ch in syncCharList)
            {
                // Matches the segment by reference, so a different segment object with the same
                // content is not cleared.
                if (ch.SourceTextLineSegment == textSegm)
                {
                    ch.Twins.Clear();
                }
            }
        }

        public static void RemoveTwins(ref List<SyncCharacter> syncCharList1, int no1, ref List<SyncCharacter> syncCharList2)
        {
            // An out-of-range no1 is ignored. Each pass takes the first remaining twin no2,
            // removes no1 from list2[no2] and no2 from list1[no1], and repeats until list1[no1]
            // has no twins left. The loop also ends when the same index appears more than once,
            // because each Remove drops one occurrence.
            if (no1 >= 0 && no1 < syncCharList1.Count)
            {
                while(syncCharList1[no1].Twins.Count > 0)
                {
                    int no2 = syncCharList1[no1].Twins[0];
                    syncCharList2[no2].Twins.Remove(no1);
                    syncCharList1[no1].Twins.Remove(no2);
                }
            }
        }

        /**
         * Return value:
         * Next char with Twins
         * If not exist, return -1
         **/
        public static int GetNextTwinNo(ref List<SyncCharacter> syncCharList, int startNo)
        {
            // A negative startNo starts the scan at 0; any other value starts just after it, so
            // passing the previous result continues the iteration. For example, -1 checks index 0
            // first, while 0 starts at index 1. A hit also needs a non-null SourceCharacter, which
            // skips entries whose characters were removed.
            if(startNo < 0) startNo = 0;
            else startNo = startNo + 1;

            while (startNo < syncCharList.Count)
            {
                if (syncCharList[startNo].Twins.Count > 0 && syncCharList[startNo].SourceCharacter != null)
                {
                    return startNo;
                }
                 startNo++;
            }

            return -1;
        }

        public static int GetCharNoInSyncCharList(ref List<SyncCharacter> syncCharList, int startNo, Character ch)
        {
            // An out-of-range startNo falls back to 0. The scan runs forward from startNo
            // inclusive and, unlike GetCharIndex, does not wrap around, so a match before startNo
            // gives -1.
            if (startNo < 0 || startNo >= syncCharList.Count) startNo = 0;

            while (startNo < syncCharList.Count)
            {
                if (syncCharList[startNo].SourceCharacter == ch) return startNo;
                startNo++;
            }

            return -1;
        }

        /**
         * Return value:
         * Next TextLineSegment with Twins
         * If not exist, return -1
         **/
        public static int GetNextTwinNo(ref List<SyncCharacter> syncCharList, int startNo, TextLineSegment textLineSegment)
        {
            // Uses the same start rule as the other GetNextTwinNo overloads: negative means from
            // 0, otherwise after startNo. It matches the segment by reference and does not look at
            // SourceCharacter.
            if (startNo < 0) startNo = 0;
            else startNo = startNo + 1;

            while (startNo < syncCharList.Count)
            {
                if (syncCharList[startNo].Twins.Count > 0 && syncCharList[startNo].SourceTextLineSegment == textLineSegment)
                {
                    return startNo;
                }
                 startNo++;
            }

            return -1;
        }

        /**
         * Return value:
         * Index of the first character with the given source character
         * If not exist, return -1
         **/
        public static int GetCharIndex(ref List<SyncCharacter> syncCharList, int startNo, Character sourceCharacter)
        {
            // Scans from startNo to the end, then wraps around and scans 0..startNo inclusive, so
            // the whole list is covered once, plus startNo again. For example, with Count 5 and
            // startNo 3 the order is 3,4,0,1,2,3. A negative startNo scans 0..end and skips the
            // wrap. A startNo past the end scans the whole list in the wrap loop. Characters are
            // compared by reference.
            int i = 0;
            if (startNo > 0) i = startNo;

            while (i < syncCharList.Count)
            {
                if (syncCharList[i].SourceCharacter == sourceCharacter) return i;
                i++;
            }

            i = 0;
            while (i <= startNo && i < syncCharList.Count)
            {
                if (syncCharList[i].SourceCharacter == sourceCharacter) return i;
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Uses the same wrap-around scan as GetCharIndex. The result is the first entry of the
        /// segment met in scan order. If startNo lies in the middle of the segment, that is not its
        /// lowest index; with startNo 0 it is.
        /// </summary>
        public static int GetCharIndexOfSegment(ref List<SyncCharacter> syncCharList, int startNo, TextLineSegment textLineSegment)
        {
            int i = 0;
            if (startNo > 0) i = startNo;

            while (i < syncCharList.Count)
            {
                if (syncCharList[i].SourceTextLineSegment == textLineSegment) return i;
                i++;
            }

            i = 0;
            while (i <= startNo && i < syncCharList.Count)
            {
                if (syncCharList[i].SourceTextLineSegment == textLineSegment) return i;
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Like GetCharIndexOfSegment, but only entries that still have at least one twin count as
        /// a match.
        /// </summary>
        public static int GetCharIndexOfSegmentWithTwin(ref List<SyncCharacter> syncCharList, int startNo, TextLineSegment textLineSegment)
        {
            int i = 0;
            if (startNo > 0) i = startNo;

            while (i < syncCharList.Count)
            {
                if (syncCharList[i].SourceTextLineSegment == textLineSegment && syncCharList[i].Twins.Count > 0) return i;
                i++;
            }

            i = 0;
            while (i <= startNo && i < syncCharList.Count)
            {
                if (syncCharList[i].SourceTextLineSegment == textLineSegment && syncCharList[i].Twins.Count > 0) return i;
                i++;
            }

            return -1;
        }

        /**
         * Return value:
         * Next TextLine with Twins
         * If not exist, return -1
         **/
        public static int GetNextTwinNo(ref List<SyncCharacter> syncCharList, int startNo, TextLine textLine)
        {
            // Same start rule as the other overloads; the line is matched by reference through
            // SourceTextLine.
            if (startNo < 0) startNo = 0;
            else startNo = startNo + 1;

            while (startNo < syncCharList.Count)
            {
                if (syncCharList[startNo].Twins.Count > 0 && syncCharList[startNo].SourceTextLine == textLine)
                {
                    return startNo;
                }
                 startNo++;
            }

            return -1;
        }

        /**
         * Return value:
         * Next char of the TextBlock
         * If not exist, return -1
         **/
        public static int GetNextTwinNo(ref List<SyncCharacter> syncCharList, int startNo, TextBlock textBlock)
        {
            // Matches only by SourceTextBlock and does not check Twins or SourceCharacter, so it
            // returns the next entry of the block either way.
            if (startNo < 0) startNo = 0;
            else startNo = startNo + 1;

            while (startNo < syncCharList.Count)
            {
                if (syncCharList[startNo].SourceTextBlock == textBlock)
                {
                    return startNo;
                }
                 startNo++;
            }

            return -1;
        }

        public static int GetBlockNo(ref List<SyncCharacter> syncCharList, TextLineSegment segm)
        {
            // The first character of the segment that has an entry in the list decides the block
            // number. Characters without an entry are skipped, and each lookup is a full scan of
            // the list.
            if (segm != null && segm.Characters != null)
            {
                foreach (Character ch in segm.Characters)
                {
                    int no = GetCharIndex(ref syncCharList, 0, ch);

                    if (no >= 0)
                    {
                        return syncCharList[no].BlockNo;
                    }
                }
            }
            return -1;
        }

        public static int GetBlockNo(ref List<SyncCharacter> syncCharList, TextLine line)
        {
            // Only characters of the line's first segment are tried. A line whose first segment's
            // characters are all unlisted gives -1, even if later segments are listed.
            if (line != null && line.TextLineSegments != null && line.TextLineSegments.Count > 0 &&
                line.TextLineSegments[0].Characters != null)
            {
                foreach (Character ch in line.TextLineSegments[0].Characters)
                {
                    int no = GetCharIndex(ref syncCharList, 0, ch);

                    if (no >= 0)
                    {
                        return syncCharList[no].BlockNo;
                    }
                }
            }

            return -1;
        }

        public static int GetLastTwinNoSameSegm(ref List<SyncCharacter> syncCharList1, int syncCharNo1, ref List<SyncCharacter> syncCharList2)
        {
            // Returns a position inside the Twins list, not an index into list2. It is the last
            // twin in the leading run that shares the first twin's segment. For example, Twins
            // [7,8,12], with list2[7] and [8] in segment S and [12] in T, returns 1. With no twins
            // it returns -1. syncCharNo1 is not range-checked.
            if (syncCharList1[syncCharNo1].Twins.Count == 0) return -1;

            int returnNo = 0;
            int no2 = syncCharList1[syncCharNo1].Twins[returnNo];
            TextLineSegment segm = syncCharList2[no2].SourceTextLineSegment;

            for (int i = 1; i < syncCharList1[syncCharNo1].Twins.Count;i++)
            {
                no2 = syncCharList1[syncCharNo1].Twins[i];
                if (syncCharList2[no2].SourceTextLineSegment == segm) returnNo = i;
                else return returnNo;
            }

            return returnNo;
        }

        private static List<int> GetAllTwinNoOfSegment(ref List<SyncCharacter> syncCharList, int charNo)
        {
            List<int> twinList = new List<int>();
            // The result holds indices into the other list, without duplicates. This relies on
            // entries with the same SegmNo being contiguous, because both walks stop at the first
            // different SegmNo.
            if (charNo < 0 || charNo >= syncCharList.Count) return twinList;

            // no1 is first rewound to the start of charNo's SegmNo run; the loop below then
            // collects the twins of every entry in that run.
            int no1 = charNo;

            while (no1 > 0 && syncCharList[no1-1].SegmNo == syncCharList[charNo].SegmNo) no1--;

            while (no1 < syncCharList.Count && syncCharList[no1].SegmNo == syncCharList[charNo].SegmNo)
            {
                foreach (int no2 in syncCharList[no1].Twins)
                {
                    if (!twinList.Contains(no2)) twinList.Add(no2);
                }
                no1++;
            }
            return twinList;
        }

        public static void RemoveSegment(ref List<SyncCharacter> syncCharList1, int charNo1, ref List<SyncCharacter> syncCharList2)
        {
            // Acts on the whole SegmNo run containing charNo1, but only if charNo1 still holds a
            // character.
            if (charNo1 < 0 || charNo1 >= syncCharList1.Count) return;
            if (syncCharList1[charNo1].SourceCharacter == null) return;

            int segmNo = syncCharList1[charNo1].SegmNo;
            // i is rewound to the first entry of the run. Every entry in the run loses its twins,
            // but only entries not yet used and still holding a character are taken out of the
            // document.
            int i = charNo1;

            while (i > 0 && syncCharList1[i - 1].SegmNo == segmNo) i--;

            bool remove = false;

            while (i < syncCharList1.Count && syncCharList1[i].SegmNo == segmNo)
            {
                RemoveTwins(ref syncCharList1, i, ref syncCharList2);
                if (syncCharList1[i].IsNotUsed && syncCharList1[i].SourceCharacter != null)
                {
                    syncCharList1[i].SetUsed();
                    // Removing the character can also remove its segment, line and block if they
                    // become empty. The boundary check then clears any other run entries whose
                    // SourceTextBlock is null, before this entry's character reference is dropped.
                    RemoveCharacterAndCleanParentAndBoundarySpaces(syncCharList1[i].SourceCharacter);
                    CheckBoundarySyncCharacter(ref syncCharList1, i, ref syncCharList2);
                    syncCharList1[i].SourceCharacter = null;
                    remove = true;
                }
                i++;
            }
            // A final boundary pass from charNo1 covers both directions around the original
            // position once all removals are done.
            if(remove) CheckBoundarySyncCharacter(ref syncCharList1, charNo1, ref syncCharList2);
        }

        public static void RemoveSegment(ref List<SyncCharacter> syncCharList1, TextLineSegment segm1, ref List<SyncCharacter> syncCharList2)
        {
            // Does nothing unless the segment sits directly in a TextLine.
            if (segm1.Parent as TextLine == null) return;

            for (int i = 0; i < syncCharList1.Count; i++)
            {
                // Unlike RemoveSegment by index, this matches entries by segment reference across
                // the whole list and breaks both Twins and Clone links on both sides. Characters
                // are not removed one by one; the segment is emptied in one step afterwards.
                if (syncCharList1[i].SourceCharacter != null && syncCharList1[i].SourceTextLineSegment == segm1)
                {
                    syncCharList1[i].SetUsed();
                    syncCharList1[i].SourceCharacter = null;

                    while (syncCharList1[i].Twins.Count > 0)
                    {
                        int no2 = syncCharList1[i].Twins[0];
                        syncCharList2[no2].Twins.Remove(i);
                        syncCharList1[i].Twins.Remove(no2);
                    }

                    while (syncCharList1[i].Clone.Count > 0)
                    {
                        int no2 = syncCharList1[i].Clone[0];
                        syncCharList2[no2].Clone.Remove(i);
                        syncCharList1[i].Clone.Remove(no2);
                    }
                }
            }
            segm1.RemoveAllChildren();

            // The emptied segment is detached, and its line, then block, are removed in turn if
            // they become empty.
            RemoveSegmentAndCleanParent(ref segm1);
        }

        public static void RemoveLine(ref List<SyncCharacter> syncCharList1, TextLine line1, ref List<SyncCharacter> syncCharList2)
        {
            // Does nothing unless the line sits directly in a TextBlock.
            TextBlock block = line1.Parent as TextBlock;
            if (block == null) return;

            for (int i = 0; i < syncCharList1.Count; i++)
            {
                TextLineSegment segm = syncCharList1[i].SourceTextLineSegment;

                if (syncCharList1[i].SourceCharacter != null && syncCharList1[i].SourceTextLine == line1)
                {
                    syncCharList1[i].SetUsed();
                    // Removes the character without boundary-space adjustment. This can already
                    // cascade and remove the emptied segment, line and block, which is why the
                    // Contains checks below guard against removing them twice.
                    RemoveCharacterAndCleanParent(syncCharList1[i].SourceCharacter);
                    syncCharList1[i].SourceCharacter = null;

                    // Only twin links are broken here; Clone links of removed entries are kept.
                    while (syncCharList1[i].Twins.Count > 0)
                    {
                        int no2 = syncCharList1[i].Twins[0];
                        syncCharList2[no2].Twins.Remove(i);
                        syncCharList1[i].Twins.Remove(no2);
                    }

                    // segm was read at the top of the iteration. The segment and then the line are
                    // removed only if they are empty and still attached.
                    if (segm.Characters.Count == 0 && line1.Children.Contains(segm))
                    {
                        line1.RemoveChild(segm);

                        if (line1.TextLineSegments.Count == 0 && block.TextLines.Contains(line1))
                        {
                            block.RemoveChild(line1);
                        }
                    }
                }
            }
        }

        public static void CheckBoundarySyncCharacter(ref List<SyncCharacter> syncCharList1, int charNo1, ref List<SyncCharacter> syncCharList2)
        {
            // Clears run entries, found by SegmNo, that still hold a character but report a null
            // SourceTextBlock: the character reference is dropped, the entry is marked used and
            // its twins are broken on both sides.
            if (charNo1 < 0 || charNo1 >= syncCharList1.Count) return;

            int segmNo = syncCharList1[charNo1].SegmNo;
            int i = charNo1;

            // The backward walk includes charNo1 itself; the forward walk below starts at charNo1
            // + 1, so each run entry is visited once.
            while (i >= 0 && syncCharList1[i].SegmNo == segmNo)
            {
                if (syncCharList1[i].SourceCharacter != null && syncCharList1[i].SourceTextBlock == null)
                {
                    syncCharList1[i].SourceCharacter = null;                    
                    syncCharList1[i].SetUsed();
                    RemoveTwins(ref syncCharList1, i, ref syncCharList2);
                }
                i--;
            }

            i = charNo1 + 1;
            while (i < syncCharList1.Count && syncCharList1[i].SegmNo == segmNo)
            {
                if (syncCharList1[i].SourceCharacter != null && syncCharList1[i].SourceTextBlock == null)
                {
                    syncCharList1[i].SourceCharacter = null;
                    syncCharList1[i].SetUsed();
                    RemoveTwins(ref syncCharList1, i, ref syncCharList2);
                }
                i++;
            }
        }

        public static void CleanTwinsOfSegment(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, TextLineSegment segm2)
        {
            // Finds the first entry of segm2 in list2; with a start of 0 this is its lowest index.
            // If segm2 has no entry the result is -1 and the loop below does not run.
            int charNo2 = GetCharIndexOfSegment(ref syncCharList2, 0, segm2);

            while (charNo2 > 0 && syncCharList2[charNo2-1].SourceTextLineSegment == segm2) charNo2--;

            // Every twin link of segm2's entries is broken on both sides. When a list1 partner
            // loses its last twin, the contiguous twinless entries around it in the same segment
            // are removed from the document.
            while (charNo2 >= 0 && charNo2 < syncCharList2.Count && syncCharList2[charNo2].SourceTextLineSegment == segm2)
            {
                while (syncCharList2[charNo2].Twins.Count > 0)
                {
                    int no1 = syncCharList2[charNo2].Twins[0];
                    syncCharList1[no1].Twins.Remove(charNo2);
                    syncCharList2[charNo2].Twins.Remove(no1);

                    if (syncCharList1[no1].Twins.Count == 0)
                    {
                        TextLineSegment segm1 = syncCharList1[no1].SourceTextLineSegment;
                        int i = no1 - 1;
                        bool remove = false;

                        // Walks backward from no1 - 1 and stops at the first entry that still has
                        // a twin or belongs to another segment. For example, list1 entries 10..14
                        // in segment S with twin counts 1,0,0,0,1 and no1 = 12 remove entries 11,
                        // 12 and 13.
                        while (i >= 0 && syncCharList1[i].SourceTextLineSegment == segm1 && syncCharList1[i].Twins.Count == 0)
                        {
                            if (syncCharList1[i].SourceCharacter != null)
                            {
                                RemoveCharacterAndCleanParentAndBoundarySpaces(syncCharList1[i].SourceCharacter);
                                syncCharList1[i].SetUsed();
                                syncCharList1[i].SourceCharacter = null;
                                remove = true;
                            }
                            i--;
                        }

                        i = no1;
                        // The forward walk starts at no1 itself, so the partner that lost its last
                        // twin is removed here along with its twinless successors.
                        while (i < syncCharList1.Count && syncCharList1[i].SourceTextLineSegment == segm1 && syncCharList1[i].Twins.Count == 0)
                        {
                            if (syncCharList1[i].SourceCharacter != null)
                            {
                                RemoveCharacterAndCleanParentAndBoundarySpaces(syncCharList1[i].SourceCharacter);
                                syncCharList1[i].SetUsed();
                                syncCharList1[i].SourceCharacter = null;
                                remove = true;
                            }
                            i++;
                        }

                        // Runs only if a character was actually removed, so entries of the same
                        // segment number that lost their block are cleared too.
                        if (remove) CheckBoundarySyncCharacter(ref syncCharList1, no1, ref syncCharList2);
                    }
                }
                charNo2++;
            }
        }

        /**
         * Replace the given segment with a new one.
         * @param ref syncCharList1
         * @param ref syncCharList2
         * @param charNo1 syncChar No which defines replaced text segment
         * @param newSegm newSegm contains the new text and should not be unavailable
         **/
        public static void ReplaceSegment(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, int charNo1, TextLineSegment newSegm)
        {
            // The entry at charNo1 must still hold a character. Its segment segm1 is the one being
            // rewritten, and charNo2 locates newSegm in list2 so it can be marked used at the end.
            if (charNo1 < 0 || charNo1 >= syncCharList1.Count) return;
            if (syncCharList1[charNo1].SourceCharacter == null) return;

            TextLineSegment segm1 = syncCharList1[charNo1].SourceTextLineSegment;

            int charNo2 = GetCharIndexOfSegment(ref syncCharList2, 0, newSegm);

            // The loops first remove the not-yet-used neighbours of charNo1 within segm1, on each
            // side. Each loop stops at the first entry that is used, lies outside segm1 or is out
            // of range.
            int i = charNo1 - 1;
            while (RevomeSyncCharFromSegm(ref syncCharList1, ref syncCharList2, i, segm1)) i--;

            i = charNo1 + 1;
            while (RevomeSyncCharFromSegm(ref syncCharList1, ref syncCharList2, i, segm1)) i++;

            List<Character> clonedChars = new List<Character>();
            List<Character> insertAfterChars = new List<Character>();

            // charNo1's own character stays in segm1 as the anchor for the insertion. It is
            // removed only after the clones are in place.
            insertAfterChars.Add(syncCharList1[charNo1].SourceCharacter);

            foreach (Character ch in newSegm.Characters)
            {
                // Each character of newSegm is cloned from list2 into list1 with setUsed true,
                // which marks both source and clone used. The clones are appended to list1 with
                // segment, line and block numbers of -1.
                int no2 = GetCharIndex(ref syncCharList2, 0, ch);

                SyncCharacter clonedCh = CloneSyncChar(ref syncCharList1, ref syncCharList2, no2, true);
                clonedChars.Add(clonedCh.SourceCharacter);
            }

            segm1.InsertAdditionalCharactersAfter(clonedChars, insertAfterChars);
            // Drops the anchor entry last. If charNo1 was already used, RevomeSyncCharFromSegm
            // returns false and the anchor character stays in the segment.
            RevomeSyncCharFromSegm(ref syncCharList1, ref syncCharList2, charNo1, segm1);

            SetSegmentUsed(ref syncCharList2, charNo2);
        }

        private static bool RevomeSyncCharFromSegm(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2,
            int no1, TextLineSegment segm1)
        {
            // Returns true only when it removed something, which is what drives the neighbour
            // walks in ReplaceSegment. The character is taken out of segm1 directly, with no
            // boundary-space adjustment and no cleanup of empty parents.
            if (no1 >= 0 && no1 < syncCharList1.Count && syncCharList1[no1].IsNotUsed && 
                syncCharList1[no1].SourceTextLineSegment == segm1)
            {
                RemoveTwins(ref syncCharList1, no1, ref syncCharList2);
                segm1.RemoveChild(syncCharList1[no1].SourceCharacter);
                syncCharList1[no1].SetUsed();
                syncCharList1[no1].SourceCharacter = null;
                return true;
            }
            return false;
        }

        public static void InsertNewSegmentAfter(TextLineSegment segm1, TextLineSegment newSegm)
        {
            // Null arguments are ignored. segm1 is expected to sit in a TextLine, and the sync
            // lists are not updated.
            if (newSegm == null || segm1 == null) return;

            TextLine textLine = segm1.Parent as TextLine;

            textLine.InsertSegmentAfter(segm1, newSegm);
        }

        public static void InsertNewSegmentBefore(TextLineSegment segm1, TextLineSegment newSegm)
        {
            // Same rules as InsertNewSegmentAfter, but newSegm is placed before segm1.
            if (newSegm == null || segm1 == null) return;

            TextLine textLine = segm1.Parent as TextLine;

            textLine.InsertSegmentBefore(segm1, newSegm);
        }

        public static void InsertNewLineAfter(TextLine line1, TextLineSegment newSegm)
        {
            // Wraps newSegm as the only segment of a new TextLine and places that line after line1
            // in line1's TextBlock.
            if (newSegm == null || line1 == null) return;

            TextBlock textBlock = line1.Parent as TextBlock;
            TextLine line2 = new TextLine();
            line2.InsertChild(0, newSegm);

            textBlock.InsertLineAfter(line1, line2);
        }

        public static void InsertNewLineBefore(TextLine line1, TextLineSegment newSegm)
        {
            // Same as InsertNewLineAfter, but the new line is placed before line1.
            if (newSegm == null || line1 == null) return;

            TextBlock textBlock = line1.Parent as TextBlock;
            TextLine line2 = new TextLine();
            line2.InsertChild(0, newSegm);

            textBlock.InsertLineBefore(line1, line2);
        }

        public static void SetCharsAndTwinsOfSegmUsed(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, TextLineSegment newSegm)
        {
            // The entry found decides the run by SegmNo. The whole run is marked used in list2,
            // and then every list1 entry twinned with any entry of that run is marked used.
            int charNo2 = GetCharIndexOfSegment(ref syncCharList2, 0, newSegm);

            if (charNo2 < 0 || charNo2 >= syncCharList2.Count) return;
            SetSegmentUsed(ref syncCharList2, charNo2);

            foreach (int no1 in GetAllTwinNoOfSegment(ref syncCharList2, charNo2))
            {
                syncCharList1[no1].SetUsed();
            }
        }

        public static void InsertSegment(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, TextBlock block1, TextLineSegment segm2)
        {
            // segm2's current line is read first. The segment is then put into a new line appended
            // to block1, and its former line, then block, are removed once they have nothing left.
            if (segm2 == null || block1 == null) return;

            TextLine line2 = segm2.Parent as TextLine;

            TextLine line3 = new TextLine();
            line3.AddChild(segm2);

            block1.AddChild(line3);

            if (line2.TextLineSegments.Count == 0)
            {
                TextBlock block2 = line2.Parent as TextBlock;

                block2.RemoveChild(line2);

                // The former block is expected to have a Page as its parent when it is removed.
                if (block2.TextLines.Count == 0)
                {
                    (block2.Parent as Page).RemoveChild(block2);
                }
            }
        }

        /**
         * Set the twins of all characters of the given textline segment to used.
         * @param ref syncCharList1
         * @param ref syncCharList2
         * @param segm2 segment whose twins are set to used
         **/
        public static void SetTwinSegmUsed(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, TextLineSegment segm2)
        {
            // Like SetCharsAndTwinsOfSegmUsed, but segm2's own entries in list2 keep their used
            // state; only their twins in list1 are marked.
            int charNo2 = GetCharIndexOfSegment(ref syncCharList2, 0, segm2);

            if (charNo2 < 0 || charNo2 >= syncCharList2.Count) return;

            foreach (int no1 in GetAllTwinNoOfSegment(ref syncCharList2, charNo2))
            {
                syncCharList1[no1].SetUsed();
            }
        }

        public static void RemoveEmptyChildsInPage(ref Page page)
        {
            // Sweeps bottom-up: empty segments first, then lines left without segments, then
            // blocks left without lines. An index advances only when nothing was removed at it,
            // because a removal shifts the later children down into that slot.
            int i = 0;

            while (i < page.Blocks.Count)
            {
                TextBlock block = page.Blocks[i] as TextBlock;

                if (block != null)
                {
                    int j = 0;

                    while (j < block.TextLines.Count)
                    {
                        TextLine line = block.TextLines[j];
                        int k = 0;

                        while (k < line.TextLineSegments.Count)
                        {
                            // Segments with no characters are removed at position k, and k stays
                            // put so the next segment is checked there.
                            if (line.TextLineSegments[k].Characters.Count == 0)
                            {
                                line.RemoveChild(line.TextLineSegments[k]);
                            }
                            else
                            {
                                k++;
                            }
                        }

                        // Lines are checked after their segments are swept, so a line whose
                        // segments were all empty is removed in the same pass.
                        if (line.TextLineSegments.Count == 0)
                        {
                            block.RemoveChild(line);
                        }
                        else
                        {
                            j++;
                        }
                    }

                    // Blocks that are not TextBlocks are never removed; i only moves past them.
                    if (block.TextLines.Count == 0)
                    {
                        page.RemoveChild(block);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }

        public static void RemoveCharacterAndCleanParentAndBoundarySpaces(Character character)
        {
            // Does nothing if the character is not in a TextLineSegment, or if that segment is
            // already empty. Removal adjusts the boundary spaces, and a segment left empty is
            // removed with its emptied line and block.
            TextLineSegment segments = character.Parent as TextLineSegment;

            if (segments != null && segments.Characters.Count > 0)
            {
                segments.RemoveChildAndAdjustBoundarySpaces(character);

                if (segments.Characters.Count == 0)
                {
                    RemoveSegmentAndCleanParent(ref segments);
                }
            }
        }

        public static void RemoveCharacterAndCleanParent(Character character)
        {
            // Same as the boundary-space variant, but the character is removed with a plain
            // RemoveChild.
            TextLineSegment segments = character.Parent as TextLineSegment;

            if (segments != null && segments.Characters.Count > 0)
            {
                segments.RemoveChild(character);

                if (segments.Characters.Count == 0)
                {
                    RemoveSegmentAndCleanParent(ref segments);
                }
            }
        }

        public static void RemoveSegmentAndCleanParent(ref TextLineSegment textLineSegment)
        {
            // A segment without a TextLine parent is left alone. An emptied line is passed on so
            // its block is also checked.
            TextLine line = textLineSegment.Parent as TextLine;
            if (line != null)
            {
                line.RemoveChild(textLineSegment);

                if (line.TextLineSegments.Count == 0)
                {
                    RemoveLineAndCleanParent(ref line);
                }
            }
        }

        public static void RemoveLineAndCleanParent(ref TextLine textLine)
        {
            // A block left without lines is removed from its parent, which must be a Page.
            TextBlock block = textLine.Parent as TextBlock;
            if (block != null)
            {
                block.RemoveChild(textLine);

                if (block.TextLines.Count == 0)
                {
                    Page page = block.Parent as Page;
                    page.RemoveChild(block);
                }
            }
        }

        public static void CleanParent(TextLine textLine)
        {
            // Acts only on a line that already has no segments, then removes the line and, if
            // emptied, its block, like RemoveLineAndCleanParent.
            if (textLine != null && textLine.TextLineSegments.Count == 0)
            {                
                TextBlock block = textLine.Parent as TextBlock;
                if (block != null)
                {
                    block.RemoveChild(textLine);

                    if (block.TextLines.Count == 0)
                    {
                        Page page = block.Parent as Page;
                        page.RemoveChild(block);
                    }
                }
            }
        }

        public static void DeleteSyncTextLineSegment(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2)
        {
            // The range is bounded by segment reference, not by SegmNo as in RemoveSegment by
            // index, and the starting entry always lies in it. For example, entries 5..9 in segm
            // with syncCharNo1 = 7 give startSegm 5 and endSegm 9.
            TextLineSegment segm = syncCharList1[syncCharNo1].SourceTextLineSegment;
            if (segm == null) return;

            int startSegm = syncCharNo1;
            int endSegm = syncCharNo1;

            for (int i = syncCharNo1; i >= 0 && syncCharList1[i].SourceTextLineSegment == segm; i--)
            {
                startSegm = i;
            }

            for (int i = syncCharNo1; i < syncCharList1.Count && syncCharList1[i].SourceTextLineSegment == segm; i++)
            {
                endSegm = i;
            }

            // The first pass breaks twins and marks every entry used, so no entry in the range
            // keeps a link even if its character is not removed below.
            for (int i = startSegm; i <= endSegm; i++)
            {
                RemoveTwins(ref syncCharList1, i, ref syncCharList2);
                syncCharList1[i].SetUsed();
            }

            bool alterBoundarys = false;

            for (int i = startSegm; i <= endSegm; i++)
            {
                if (syncCharList1[i].SourceCharacter != null)
                {
                    Character ch = syncCharList1[i].SourceCharacter;
                    // Only characters still attached to a parent are removed, with boundary-space
                    // adjustment and cascading cleanup of emptied parents.
                    if (ch.Parent != null)
                    {
                        RemoveCharacterAndCleanParentAndBoundarySpaces(ch);
                        syncCharList1[i].SourceCharacter = null;
                        syncCharList1[i].SetUsed();
                        alterBoundarys = true;
                    }
                }
            }

            // The boundary pass starts at startSegm and walks both ways, covering the SegmNo run
            // of the removed range.
            if(alterBoundarys) CheckBoundarySyncCharacter(ref syncCharList1, startSegm, ref syncCharList2);
        }

        public static int GetFirstSyncCharNoWithTwinInSegm2(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2, int syncCharNo2)
        {
            // If either entry has no character, the input position is returned unchanged.
            if (syncCharList1[syncCharNo1].SourceCharacter == null || syncCharList2[syncCharNo2].SourceCharacter == null)
                return syncCharNo1;

            TextLineSegment segm1 = syncCharList1[syncCharNo1].SourceTextLineSegment;
            TextLineSegment segm2 = syncCharList2[syncCharNo2].SourceTextLineSegment;

            // Walks backward through the contiguous entries of segm1 without stopping at twinless
            // ones. Each entry with a twin in segm2 overwrites retNo, so the lowest such index
            // wins. For example, syncCharNo1 = 20, run 15..20, with twins into segm2 at 17 and 18,
            // returns 17. With none it returns syncCharNo1.
            int retNo = syncCharNo1;
            syncCharNo1--;

            while(syncCharNo1 >= 0 && syncCharList1[syncCharNo1].SourceTextLineSegment == segm1)
            {
                foreach (int twinNo in syncCharList1[syncCharNo1].Twins)
                {
                    if (syncCharList2[twinNo].SourceTextLineSegment == segm2) retNo = syncCharNo1;
                }
                syncCharNo1--;
            }

            return retNo;
        }

        public static int GetLastSyncCharNoWithTwinInSegm2(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2, int syncCharNo2)
        {
            TextLineSegment segm1 = syncCharList1[syncCharNo1].SourceTextLineSegment;
            TextLineSegment segm2 = syncCharList2[syncCharNo2].SourceTextLineSegment;

            // Mirror of the backward search: the highest index after syncCharNo1 in segm1's run
            // with a twin in segm2 wins. Unlike the backward search, it does not first check for
            // null characters.
            int retNo = syncCharNo1;
            syncCharNo1++;

            while (syncCharNo1 < syncCharList1.Count && syncCharList1[syncCharNo1].SourceTextLineSegment == segm1)
            {
                foreach (int twinNo in syncCharList1[syncCharNo1].Twins)
                {
                    if (syncCharList2[twinNo].SourceTextLineSegment == segm2) retNo = syncCharNo1;
                }
                syncCharNo1++;
            }

            return retNo;
        }

        /**
         * Set all characters of the changed textline segment to used.
         * @param ref syncCharList
         * @param syncCharNo syncChar defines which segment is set to used
         **/
        public static void SetSegmentUsed(ref List<SyncCharacter> syncCharList, int syncCharNo)
        {
            // Marks every entry in the contiguous SegmNo run around syncCharNo used. The first
            // loop includes syncCharNo; an out-of-range index does nothing.
            if (syncCharNo < 0 || syncCharNo >= syncCharList.Count) return;

            for (int i = syncCharNo; i >= 0 && syncCharList[i].SegmNo == syncCharList[syncCharNo].SegmNo; i--)
            {
                syncCharList[i].SetUsed();
            }

            for (int i = syncCharNo + 1; i < syncCharList.Count && syncCharList[i].SegmNo == syncCharList[syncCharNo].SegmNo; i++)
            {
                syncCharList[i].SetUsed();
            }
        }

        public static void SetSegmentUsed(ref List<SyncCharacter> syncCharList, TextLineSegment segm)
        {
            // If the segment has no entry, -1 is passed on and the index overload returns without
            // change. Otherwise the run is found by SegmNo, not by segment reference.
            int no = GetCharIndexOfSegment(ref syncCharList, 0, segm);

            SetSegmentUsed(ref syncCharList, no);
        }

        public static bool HasSameProposalCode(Character chA, Character chB)
        {
            // Compares every proposal of chA with every proposal of chB. Any shared Code is
            // enough, and a character without proposals never matches.
            foreach (CharacterProposal cPropA in chA.Proposals)
            {
                foreach (CharacterProposal cPropB in chB.Proposals)
                {
                    if (cPropA.Code == cPropB.Code)
                        return true;
                }
            }

            return false;
        }

        public static SyncCharacter CloneSyncChar(ref List<SyncCharacter> destList, ref List<SyncCharacter> sourceList,
            int sourceNo, bool setUsed)
        {
            // The clone gets segment, line and block numbers of -1.
            return CloneSyncChar(ref destList, ref sourceList, sourceNo, setUsed, -1, -1, -1);
        }

        public static SyncCharacter CloneSyncChar(ref List<SyncCharacter> destList, ref List<SyncCharacter> sourceList,
            int sourceNo, bool setUsed, int segmNo, int lineNo, int blockNo)
        {
            // Returns null when the source list is null, the index is out of range, the entry has
            // no character, or CloneData does not return a Character.
            if (sourceList == null || sourceNo < 0 || sourceNo >= sourceList.Count ||
                sourceList[sourceNo].SourceCharacter == null) return null;

            Character clonedCharacter = sourceList[sourceNo].SourceCharacter.CloneData() as Character;

            if (clonedCharacter != null)
            {
                SyncCharacter clonedSyncChar = new SyncCharacter(clonedCharacter, segmNo, lineNo, blockNo);
                if (clonedSyncChar != null)
                {
                    // setUsed applies to both entries, so passing false also resets the source
                    // entry to not used.
                    if (setUsed)
                    {
                        sourceList[sourceNo].SetUsed();
                        clonedSyncChar.SetUsed();
                    }
                    else
                    {
                        sourceList[sourceNo].SetNotUsed();
                        clonedSyncChar.SetNotUsed();
                    }

                    // The clone is appended at position destList.Count, and that position is
                    // recorded in the source entry's Clone while the source index goes into the
                    // clone's Clone. For example, with 40 entries in destList the clone becomes
                    // index 40. No twin links are set here.
                    int destNo = destList.Count;
                    sourceList[sourceNo].Clone.Add(destNo);
                    clonedSyncChar.Clone.Add(sourceNo);

                    destList.Insert(destNo, clonedSyncChar);
                }

                return clonedSyncChar;
            }

            return null;
        }

        public static TextLineSegment CloneSyncSegm(ref List<SyncCharacter> destList, ref List<SyncCharacter> sourceList,
            TextLineSegment sourceSegm, bool setUsed, ref int segmNo, int lineNo, int blockNo)
        {
            // charNo remembers the last cloned entry's position as the start of the next
            // wrap-around search, so characters that appear in list order are found right away.
            int charNo = 0;
            TextLineSegment clonedSegment = new TextLineSegment();

            foreach(Character chr in sourceSegm.Characters)
            {
                int no = GetCharIndex(ref sourceList, charNo, chr);

                // Only entries that are not used and have never been cloned are copied. Because
                // Clone stays non-empty even when setUsed is false, a character is cloned at most
                // once.
                if (sourceList[no].IsNotUsed && sourceList[no].Clone.Count == 0)
                {
                    charNo = no;
                    SyncCharacter clonedSyncCh = CloneSyncChar(ref destList, ref sourceList, no, setUsed,
                        segmNo, lineNo, blockNo);

                    if (clonedSyncCh != null)
                    {
                        clonedSegment.AddChild(clonedSyncCh.SourceCharacter);
                    }
                }
            }

            // segmNo advances only for a non-empty clone, so every character of one cloned segment
            // carries the same number and empty results take none. For example, segmNo 4 in gives
            // 5 out after a successful clone.
            if (clonedSegment.Characters.Count > 0)
            {
                clonedSegment.SetLinearTopology();
                segmNo++;
                return clonedSegment;
            }

            return null;
        }

        public static TextLine CloneSyncLine(ref List<SyncCharacter> destList, ref List<SyncCharacter> sourceList,
            TextLine sourceLine, bool setUsed, ref int segmNo, ref int lineNo, int blockNo)
        {
            // Every segment of the line gets the same lineNo while segmNo advances through them.
            // lineNo is incremented only if at least one segment produced a clone; otherwise the
            // result is null.
            TextLine clonedLine = new TextLine();

            foreach (TextLineSegment segm in sourceLine.TextLineSegments)
            {
                TextLineSegment clonedSegm = CloneSyncSegm(ref destList, ref sourceList, segm, setUsed, ref segmNo, lineNo, blockNo);

                if(clonedSegm != null)
                {
                    clonedLine.AddChild(clonedSegm);
                }
            }

            if (clonedLine.TextLineSegments.Count > 0)
            {
                lineNo++;
                return clonedLine;
            }

            return null;
        }

        public static void RemoveMultiOverlappingSpace(ref List<SyncCharacter> SyncCharAList, ref List<SyncCharacter> SyncCharBList, ref List<int> overlapListNoA, int syncCharNoB)
        {
            // Acts only when there are overlaps and the B entry is a space with exactly one
            // proposal.
            if (overlapListNoA.Count < 1 || SyncCharBList[syncCharNoB].IsSpace == false || SyncCharBList[syncCharNoB].SourceCharacter.Proposals.Count != 1) return;

            int spaceCounter = 0;

            foreach (int noA in overlapListNoA)
            {
                if (SyncCharAList[noA].IsSpace) spaceCounter++;
            }

            // With exactly one space among the A overlaps, the caller's list is cut down to that
            // space. For example, [3 space, 4 'a', 5 'b'] becomes [3]. With no space, or two or
            // more, the list is left unchanged.
            if (spaceCounter == 1)
            {
                int i = 0;

                while (i < overlapListNoA.Count)
                {
                    if (SyncCharAList[overlapListNoA[i]].IsSpace == false) overlapListNoA.Remove(overlapListNoA[i]);
                    else i++;
                }
            }
        }

        public static bool AdjustNonSpaceTwins(ref List<SyncCharacter> SyncCharAList, ref List<SyncCharacter> SyncCharBList, int syncCharNoB)
        {
            // Acts only on a B entry whose character is the first or last of its segment;
            // otherwise it returns false and changes nothing.
            if (SyncCharBList[syncCharNoB].SourceCharacter == SyncCharBList[syncCharNoB].SourceTextLineSegment.Characters[0] ||
                SyncCharBList[syncCharNoB].SourceCharacter == SyncCharBList[syncCharNoB].SourceTextLineSegment.Characters[SyncCharBList[syncCharNoB].SourceTextLineSegment.Characters.Count - 1])
            {
                int i = 0;
                int spaceCount = 0;
                // Keeps only the first space twin in Twins order and breaks every other link on
                // both sides. i advances only when a twin is kept, because a removal shifts the
                // rest down. For example, Twins [4 'x', 5 ' ', 6 ' '] become [5].
                while (i < SyncCharBList[syncCharNoB].Twins.Count)
                {
                    int twinIndex = SyncCharBList[syncCharNoB].Twins[i];
                    if (SyncCharAList[twinIndex].IsSpace == false || spaceCount > 0)
                    {
                        SyncCharAList[twinIndex].Twins.Remove(syncCharNoB);
                        SyncCharBList[syncCharNoB].Twins.Remove(twinIndex);
                    }
                    else
                    {
                        spaceCount++;
                        i++;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static TextLineSegment CreateSpaceSegmentBetween(Character ch1, Character ch2)
        {
            // Uses only the two characters' geometries; the characters themselves are not changed.
            return CreateSpaceSegmentBetween(ch1.Geometry, ch2.Geometry);
        }

        public static TextLineSegment CreateSpaceSegmentBetween(TextLineSegment segm1, TextLineSegment segm2)
        {
            return CreateSpaceSegmentBetween(segm1.Geometry, segm2.Geometry);
        }

        public static TextLineSegment CreateSpaceSegmentBetween(IntParallelogram geometry1, IntParallelogram geometry2)
        {
            // Returns null unless both parallelograms report the same direction.
            if (geometry1.GetDirection() == geometry2.GetDirection())
            {
                // Corners combine the inputs component by component: minimum of the P1s, maximum
                // of the P0s, minimum of the P3s. For example, P0 values (20,0) and (40,2) give
                // vector2 (40,2).
                IntVector2D vector1 = new IntVector2D(Math.Min(geometry1.P1.X, geometry2.P1.X), Math.Min(geometry1.P1.Y, geometry2.P1.Y));
                IntVector2D vector2 = new IntVector2D(Math.Max(geometry1.P0.X, geometry2.P0.X), Math.Max(geometry1.P0.Y, geometry2.P0.Y));
                IntVector2D vector3 = new IntVector2D(Math.Min(geometry1.P3.X, geometry2.P3.X), Math.Min(geometry1.P3.Y, geometry2.P3.Y));

                IntVector2D v1 = vector2 - vector1;
                IntVector2D v2 = vector3 - vector1;

                // The space is built only when the % of the two edge vectors from vector1 is
                // positive; otherwise null is returned.
                if (v1 % v2 > 0)
                {
                    TextLineSegment newSegm = new TextLineSegment();
                    // The new character spans the three computed corners and gets a single space
                    // proposal with a default FontProperty, wrapped in its own segment with linear
                    // topology.
                    Character newCharacter = new Character(vector1.X, vector1.Y, vector2.X, vector2.Y, vector3.X, vector3.Y);
                    FontProperty prop = new FontProperty();
                    CharacterProposal proposal = new CharacterProposal(' ', DocumentObjects.Source.Tool_Within_Character_Analysis, new CodeConfidence(255), prop, FontSource.Indeterminable);

                    if (newSegm != null && newCharacter != null)
                    {
                        newCharacter.AddChild(proposal);
                        newSegm.AddChild(newCharacter);
                        newSegm.SetLinearTopology();

                        return newSegm;
                    }
                }
            }
            return null;
        }

        public static List<int> getSyncCharSuccessorIndList(ref List<SyncCharacter> SyncCharList, int no)
        {
            // Returns list positions of the characters that follow this entry's character in its
            // segment's topology graph. An entry without a segment gives an empty list.
            List<int> returnList = new List<int>();

            SyncCharacter syncChar = SyncCharList[no];

            if (SyncCharList != null)
            {
                TextLineSegment segm = syncChar.SourceTextLineSegment;
                if (segm != null)
                {
                    // A graph is built over the segment's children with its GraphTopology, and the
                    // node holding this entry's character is then found by reference.
                    DirectedGraph_ReferenceBased_WithNodeList<Character, int> inputGraph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>((IList<Character>)segm.Children, segm.GraphTopology);
                    if (inputGraph != null)
                    {
                        for (int j = 0; j < inputGraph.GetTotalNumberOfNodes(); j++)
                        {
                            Character cInGraph = inputGraph.GetNode(j).Data;
                            if (cInGraph != null && cInGraph == syncChar.SourceCharacter)
                            {
                                for (int k = 0; k < inputGraph.GetNode(j).Successors.Count; k++)
                                {
                                    Character ch = inputGraph.GetNode(j).Successors[k].Data;
                                    int i = 0;
                                    // Each successor is looked up with a full linear scan of the
                                    // list; successors that have no entry in the list are skipped.
                                    while (i < SyncCharList.Count && SyncCharList[i].SourceCharacter != ch)
                                        i++;

                                    if (i < SyncCharList.Count)
                                        returnList.Add(i);
                                }
                            }
                        }
                    }
                }
            }

            return returnList;
        }
    }
}
