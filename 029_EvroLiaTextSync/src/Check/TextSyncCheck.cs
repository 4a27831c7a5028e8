using System;
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;

namespace EvroLia.TextSync.Check
{
    /// <summary>
    /// Static checks the synchronizer asks before it links, moves or replaces characters. They
    /// only read the two SyncCharacter lists and the page trees; nothing is changed here.
    /// Positions are judged along the writing direction of the geometry (E1 runs along the line,
    /// E2 from top to bottom), so rotated text is judged like upright text.
    /// </summary>
    public class TextSyncCheck : TextSynchronizer
    {
        /// <summary>
        /// Share of the smaller box two characters must have in common to count as more than a
        /// touch (see IsCharMinOverlap).
        /// </summary>
        private const double MinOverlapRatio = 0.5;

        /// <summary>
        /// Share of the twinned characters that must be plain one-to-one pairs before a
        /// synchronisation is worth doing (see checkCharCase1HitCount), and share of the word pairs
        /// that must lie at the same position (see checkWordGeometryMatch).
        /// </summary>
        private const double MinHitRatio = 0.5;

        #region geometry

        /// <summary>
        /// True when the two units lie at the same place: the centre of each lies inside the
        /// surrounding rectangle of the other. Sizes may differ, as OCR boxes are tight and PDF
        /// boxes run from ascent to descent. A missing geometry gives false.
        /// </summary>
        public static bool IsSamePosition(IntParallelogram geom1, IntParallelogram geom2)
        {
            if (geom1 == null || geom2 == null) return false;

            return IsPointInside(geom1.Center, geom2) && IsPointInside(geom2.Center, geom1);
        }

        /// <summary>
        /// True when the surrounding rectangles overlap with a real area; touching edges do not
        /// count.
        /// </summary>
        public static bool IsOverlapParallelogram(IntParallelogram geom1, IntParallelogram geom2)
        {
            if (geom1 == null || geom2 == null) return false;

            return geom1.Left < geom2.Right && geom1.Right > geom2.Left &&
                   geom1.Top < geom2.Bottom && geom1.Bottom > geom2.Top;
        }

        /// <summary>
        /// True when geom1 comes before geom2 in writing direction: the centre of geom2 lies
        /// further along E1 of geom1 than the centre of geom1. Equal positions give false.
        /// </summary>
        public static bool IsGeometrySequenceLeftRight(IntParallelogram geom1, IntParallelogram geom2)
        {
            if (geom1 == null || geom2 == null) return false;

            return (geom2.Center - geom1.Center) * ToDouble(geom1.E1) > 0.0;
        }

        /// <summary>
        /// True when geomB follows geomA in reading order: geomB lies below geomA (along E2 by more
        /// than half the height of geomA), or on the same row and further along the line.
        /// </summary>
        public static bool IsGeomBBehindGeomA(IntParallelogram geomA, IntParallelogram geomB)
        {
            if (geomA == null || geomB == null) return false;

            DoubleVector2D distance = geomB.Center - geomA.Center;
            double height = geomA.GetHeight();
            double down = distance * ToDouble(geomA.E2) / height;

            if (Math.Abs(down) > height / 2.0)
            {
                return down > 0.0;
            }

            return distance * ToDouble(geomA.E1) > 0.0;
        }

        #endregion

        #region characters

        /// <summary>
        /// True when ch1 stands before ch2 in its line. A removed character (null) stands nowhere.
        /// </summary>
        public static bool IsCharSequenceLeftRight(Character ch1, Character ch2)
        {
            if (ch1 == null || ch2 == null) return false;

            return IsGeometrySequenceLeftRight(ch1.Geometry, ch2.Geometry);
        }

        /// <summary>
        /// True when the best proposals of both characters have the same code. A character without
        /// proposals, or a removed one, matches nothing.
        /// </summary>
        public static bool IsEqualCharProposalCode(Character ch1, Character ch2)
        {
            if (ch1 == null || ch2 == null || ch1.Proposals.Count == 0 || ch2.Proposals.Count == 0) return false;

            return ch1.Proposals[0].Code == ch2.Proposals[0].Code;
        }

        /// <summary>
        /// True when the boxes of the two characters overlap with a real area (touching edges do
        /// not count). A character already removed from its page (SourceCharacter null) overlaps
        /// nothing.
        /// </summary>
        public static bool IsSyncCharOverlap(SyncCharacter syncChar1, SyncCharacter syncChar2)
        {
            if (syncChar1 == null || syncChar2 == null || syncChar1.SourceCharacter == null || syncChar2.SourceCharacter == null) return false;

            return GetOverlapArea(syncChar1, syncChar2) > 0;
        }

        /// <summary>
        /// True when the two characters have at least the minimal overlap: their common area is at
        /// least half of the smaller box. Characters that only touch or graze each other give
        /// false.
        /// </summary>
        public static bool IsCharMinOverlap(SyncCharacter syncChar1, SyncCharacter syncChar2)
        {
            if (!IsSyncCharOverlap(syncChar1, syncChar2)) return false;

            long area1 = (long)(syncChar1.Right - syncChar1.Left) * (syncChar1.Bottom - syncChar1.Top);
            long area2 = (long)(syncChar2.Right - syncChar2.Left) * (syncChar2.Bottom - syncChar2.Top);
            long smallerArea = Math.Min(area1, area2);

            return GetOverlapArea(syncChar1, syncChar2) >= MinOverlapRatio * smallerArea;
        }

        /// <summary>
        /// True when one of the twins of syncChar already has the same code as syncChar itself. A
        /// character without twins gives false.
        /// </summary>
        public static bool IsTwinSameCode(SyncCharacter syncChar, ref List<SyncCharacter> twinList)
        {
            foreach (int twinNo in syncChar.Twins)
            {
                if (IsEqualCharProposalCode(syncChar.SourceCharacter, twinList[twinNo].SourceCharacter)) return true;
            }

            return false;
        }

        /// <summary>
        /// True when a character of the first list is also in the second one.
        /// </summary>
        public static bool IsCharacterInList(ref List<Character> charList1, ref List<Character> charList2)
        {
            foreach (Character ch in charList1)
            {
                if (charList2.Contains(ch)) return true;
            }

            return false;
        }

        #endregion

        #region segments

        /// <summary>
        /// True when the segment holds only spaces (see TextLineSegment.IsSpace). No segment gives
        /// false.
        /// </summary>
        public static bool IsSpaceSegment(TextLineSegment segm)
        {
            return segm != null && segm.IsSpace();
        }

        /// <summary>
        /// True when two neighbouring characters of the segment overlap in writing direction by at
        /// least percent per cent of the narrower one, as characters printed twice or split apart
        /// do.
        /// </summary>
        public static bool IsSegmentCharOverlap(TextLineSegment segm, int percent)
        {
            if (segm == null) return false;

            for (int i = 1; i < segm.Characters.Count; i++)
            {
                IntParallelogram geom1 = segm.Characters[i - 1].Geometry;
                IntParallelogram geom2 = segm.Characters[i].Geometry;

                if (geom1 == null || geom2 == null) continue;

                DoubleVector2D e1 = ToDouble(geom1.E1);
                double length = e1.Norm();
                // Start and end of both characters measured along the line of the first one.
                double start1 = 0.0;
                double end1 = length;
                double start2 = (ToDouble(geom2.P0) - ToDouble(geom1.P0)) * e1 / length;
                double end2 = (ToDouble(geom2.P1) - ToDouble(geom1.P0)) * e1 / length;

                double overlap = Math.Min(end1, Math.Max(start2, end2)) - Math.Max(start1, Math.Min(start2, end2));
                double narrower = Math.Min(end1 - start1, Math.Abs(end2 - start2));

                if (narrower > 0.0 && overlap * 100.0 >= percent * narrower) return true;
            }

            return false;
        }

        #endregion

        #region twin lists

        /// <summary>
        /// True when the indices follow each other without a gap (5, 6, 7). A single twin is
        /// linear too.
        /// </summary>
        public static bool IsTwinListLinear(List<int> twins)
        {
            for (int i = 1; i < twins.Count; i++)
            {
                if (twins[i] != twins[i - 1] + 1) return false;
            }

            return true;
        }

        /// <summary>
        /// True when the twins form a string: each one still stands in the page, all lie in one
        /// text line, and each stands before the next in writing direction.
        /// </summary>
        public static bool IsSyncCharsString(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            if (twins.Count == 0) return false;

            TextLine line = syncCharList[twins[0]].SourceTextLine;
            if (line == null) return false;

            for (int i = 1; i < twins.Count; i++)
            {
                SyncCharacter prev = syncCharList[twins[i - 1]];
                SyncCharacter next = syncCharList[twins[i]];

                if (next.SourceTextLine != line || !IsCharSequenceLeftRight(prev.SourceCharacter, next.SourceCharacter)) return false;
            }

            return true;
        }

        /// <summary>
        /// True when every twin has exactly one twin of its own and it is the same one for all:
        /// one character of the other list was split into these characters and nothing else.
        /// </summary>
        public static bool IsSyncCharsSameTwin(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            if (twins.Count == 0) return false;

            foreach (int no in twins)
            {
                if (syncCharList[no].Twins.Count != 1 || syncCharList[no].Twins[0] != syncCharList[twins[0]].Twins[0]) return false;
            }

            return true;
        }

        /// <summary>
        /// True when all twins still stand in one and the same segment.
        /// </summary>
        public static bool IsSyncCharsInSameSegment(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            if (twins.Count == 0) return false;

            TextLineSegment segm = syncCharList[twins[0]].SourceTextLineSegment;
            if (segm == null) return false;

            foreach (int no in twins)
            {
                if (syncCharList[no].SourceTextLineSegment != segm) return false;
            }

            return true;
        }

        /// <summary>
        /// True when the twins lie in segments none of which overlaps another, that is, in words
        /// placed side by side rather than on top of each other. A twin without a segment gives
        /// false.
        /// </summary>
        public static bool IsSyncCharsSegmentsNotOverlapping(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            List<TextLineSegment> segments = new List<TextLineSegment>();

            foreach (int no in twins)
            {
                TextLineSegment segm = syncCharList[no].SourceTextLineSegment;
                if (segm == null) return false;
                if (!segments.Contains(segm)) segments.Add(segm);
            }

            for (int i = 0; i < segments.Count; i++)
            {
                for (int j = i + 1; j < segments.Count; j++)
                {
                    if (IsOverlapParallelogram(segments[i].Geometry, segments[j].Geometry)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same question as IsSyncCharsInSameSegment, asked of the twins of a character of the
        /// other list.
        /// </summary>
        public static bool CheckAllTwinsInSameSegment(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            return IsSyncCharsInSameSegment(ref syncCharList, twins);
        }

        /// <summary>
        /// True when all twins still stand in one and the same block.
        /// </summary>
        public static bool CheckAllTwinsInSameBlock(ref List<SyncCharacter> syncCharList, List<int> twins)
        {
            if (twins.Count == 0) return false;

            TextBlock block = syncCharList[twins[0]].SourceTextBlock;
            if (block == null) return false;

            foreach (int no in twins)
            {
                if (syncCharList[no].SourceTextBlock != block) return false;
            }

            return true;
        }

        /// <summary>
        /// True when the twins of the characters of the segment of syncCharNo1 all lie in the
        /// segment of syncCharNo2 in the other list.
        /// </summary>
        public static bool CheckSameTwinSegment(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2, int syncCharNo2)
        {
            TextLineSegment segm1 = syncCharList1[syncCharNo1].SourceTextLineSegment;
            TextLineSegment segm2 = syncCharList2[syncCharNo2].SourceTextLineSegment;
            if (segm1 == null || segm2 == null) return false;

            foreach (SyncCharacter syncChar in syncCharList1)
            {
                if (syncChar.SourceTextLineSegment == segm1)
                {
                    foreach (int twinNo in syncChar.Twins)
                    {
                        if (syncCharList2[twinNo].SourceTextLineSegment != segm2) return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True when the twins of the one character lie in more than one text line of the other
        /// list: the character was broken across lines there.
        /// </summary>
        public static bool IsCharacterBrokenToLines(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2)
        {
            return CountTwinLines(syncCharList1[syncCharNo1].Twins, syncCharList2) > 1;
        }

        /// <summary>
        /// True when the twins of the characters of the text line of syncCharNo1 lie in more than
        /// one text line of the other list: the line was broken into several lines there.
        /// </summary>
        public static bool IsLineBrokenToLines(ref List<SyncCharacter> syncCharList1, int syncCharNo1,
            ref List<SyncCharacter> syncCharList2)
        {
            TextLine line1 = syncCharList1[syncCharNo1].SourceTextLine;
            if (line1 == null) return false;

            List<int> twins = new List<int>();
            foreach (SyncCharacter syncChar in syncCharList1)
            {
                if (syncChar.SourceTextLine == line1) twins.AddRange(syncChar.Twins);
            }

            return CountTwinLines(twins, syncCharList2) > 1;
        }

        #endregion

        #region whole page

        /// <summary>
        /// Decides whether enough characters were found twice for a synchronisation: of the
        /// non-space characters of list A that have twins, at least half must be plain one-to-one
        /// pairs (case 1). With sameCode, a pair only counts when both characters read the same
        /// code, which keeps a PDF text layer with a broken encoding out.
        /// </summary>
        public static bool checkCharCase1HitCount(ref List<SyncCharacter> syncCharListA, ref List<SyncCharacter> syncCharListB, bool sameCode)
        {
            int candidates = 0;
            int hits = 0;

            foreach (SyncCharacter syncCharA in syncCharListA)
            {
                if (syncCharA.SourceCharacter == null || syncCharA.IsSpace || syncCharA.Twins.Count == 0) continue;

                candidates++;

                if (syncCharA.Twins.Count == 1)
                {
                    SyncCharacter syncCharB = syncCharListB[syncCharA.Twins[0]];

                    if (syncCharB.Twins.Count == 1 &&
                        (!sameCode || IsEqualCharProposalCode(syncCharA.SourceCharacter, syncCharB.SourceCharacter)))
                    {
                        hits++;
                    }
                }
            }

            return candidates > 0 && hits >= MinHitRatio * candidates;
        }

        /// <summary>
        /// Compares the words of list 1 with their twins: a word (a segment that is not all
        /// spaces) whose characters all have twins is a word pair with the box around those twins,
        /// and the pair matches when the word and that box lie at the same position (see
        /// IsSamePosition). How the other list cuts its lines into segments does not matter. With no
        /// word pair the check cannot decide: geometryChecked stays false and the answer is true.
        /// Otherwise geometryChecked is set and the answer is whether at least half of the pairs
        /// match.
        /// </summary>
        public static bool checkWordGeometryMatch(ref List<SyncCharacter> syncCharList1, ref List<SyncCharacter> syncCharList2, ref bool geometryChecked)
        {
            int pairs = 0;
            int matches = 0;
            List<TextLineSegment> seen = new List<TextLineSegment>();

            foreach (SyncCharacter syncChar in syncCharList1)
            {
                TextLineSegment segm1 = syncChar.SourceTextLineSegment;
                if (segm1 == null || seen.Contains(segm1)) continue;
                seen.Add(segm1);

                if (IsSpaceSegment(segm1)) continue;

                bool isPair = true;
                int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;

                foreach (SyncCharacter member in syncCharList1)
                {
                    if (member.SourceTextLineSegment != segm1 || member.IsSpace) continue;

                    if (member.Twins.Count == 0)
                    {
                        isPair = false;
                        break;
                    }

                    foreach (int twinNo in member.Twins)
                    {
                        SyncCharacter twin = syncCharList2[twinNo];
                        left = Math.Min(left, twin.Left);
                        top = Math.Min(top, twin.Top);
                        right = Math.Max(right, twin.Right);
                        bottom = Math.Max(bottom, twin.Bottom);
                    }
                }

                if (isPair && left <= right)
                {
                    pairs++;
                    IntParallelogram word = segm1.Geometry;
                    DoubleVector2D twinsCenter = new DoubleVector2D((left + right) / 2.0, (top + bottom) / 2.0);
                    if (word != null && IsPointInside(word.Center, left, top, right, bottom) &&
                        IsPointInside(twinsCenter, word.Left, word.Top, word.Right, word.Bottom))
                    {
                        matches++;
                    }
                }
            }

            if (pairs == 0) return true;

            geometryChecked = true;
            return matches >= MinHitRatio * pairs;
        }

        #endregion

        #region helpers

        private static int CountTwinLines(List<int> twins, List<SyncCharacter> syncCharList)
        {
            List<TextLine> lines = new List<TextLine>();

            foreach (int no in twins)
            {
                TextLine line = syncCharList[no].SourceTextLine;
                if (line != null && !lines.Contains(line)) lines.Add(line);
            }

            return lines.Count;
        }

        private static long GetOverlapArea(SyncCharacter syncChar1, SyncCharacter syncChar2)
        {
            long width = Math.Min(syncChar1.Right, syncChar2.Right) - Math.Max(syncChar1.Left, syncChar2.Left);
            long height = Math.Min(syncChar1.Bottom, syncChar2.Bottom) - Math.Max(syncChar1.Top, syncChar2.Top);

            if (width <= 0 || height <= 0) return 0;

            return width * height;
        }

        private static bool IsPointInside(DoubleVector2D point, IntParallelogram geom)
        {
            return IsPointInside(point, geom.Left, geom.Top, geom.Right, geom.Bottom);
        }

        private static bool IsPointInside(DoubleVector2D point, int left, int top, int right, int bottom)
        {
            return point.X >= left && point.X <= right && point.Y >= top && point.Y <= bottom;
        }

        private static DoubleVector2D ToDouble(IntVector2D v)
        {
            return new DoubleVector2D(v.X, v.Y);
        }

        #endregion
    }
}
