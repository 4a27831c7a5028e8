/*
 * Groups the set-pixel runs of a bitmap into connected pieces, one row at a time. LoadRowRuns
 * decodes one row's run list into a RegionBounds. Each labeling method keeps two run buffers and
 * swaps them every row, so the previous row's runs and their labels can be compared with the
 * current row's. A current run whose column span overlaps a previous run, or lies within one
 * column of it, takes that run's label. If it also reaches a run with a different label, the two
 * labels are merged and runs in both buffers holding the old one are rewritten. LabelRuns fills a
 * BlockPair, LabelRowsWithStep fills region records and LabelWithBorder fills a PageBuffer, while
 * LeadingRunLength and UpdateBounds are small helpers over one RegionBounds.
 */
namespace App.Core {
    using App.ByteConversion;
    using ImageGear.Processing.ImageClean;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>Groups one bit runs of a bitmap into connected pieces.</summary>
    internal class RunLabeler {
        /// <summary>Get piece and strips then get their bounding  rectangles and their index.</summary>
        internal static Boolean LabelRuns(global::Annotations.Model.DibBitmap bitmap, BlockPair blocks) {
            Int32 i, curLeft, curRight, prevLeft, prevRight, overlapStart, overlapEnd, width, row, j, prevCount, startIndex;

            // Two row buffers of RegionInfo are sized to the bitmap width up front. They trade
            // roles every row, so the RegionInfo objects stored in them are reused rather than
            // reallocated.
            PageBuffer bufferA = new PageBuffer();
            PageBuffer bufferB = new PageBuffer();

            PageBuffer current, previous;
            Int32 rowCount;

            RegionBounds runs = new RegionBounds();
            width = bitmap.Width;
            Int32 height = bitmap.Height;

            // runs receives the decoded runs of each row in turn from LoadRowRuns.
            BufferOps.InitRecord(ref runs);
            BufferOps.GrowRecords(ref runs, width);
            BufferOps.InitItems(ref bufferA);
            BufferOps.InitItems(ref bufferB);
            BufferOps.GrowItems(ref bufferA, width);
            BufferOps.GrowItems(ref bufferB, width);

            current = bufferA;
            previous = bufferB;
            // The swap comes first in each pass, so previous holds the RegionInfo items labeled
            // during the last row before current is overwritten.
            for (rowCount = height, row = 0; row < rowCount; row++) {
                PageBuffer swap = current;
                current = previous;
                previous = swap;

                LoadRowRuns(ref runs, bitmap, row);

                BufferOps.GrowItems(ref current, runs.Count);
                // Index acts as the item count of the buffer for this row. The matching loop below
                // and the relabel loops read previous.Index as the number of valid items from the
                // last row.
                current.Index = runs.Count;

                for (i = 0; i < runs.Count; i++) {
                    RegionInfo info = (RegionInfo)BufferOps.GetItem(current, i);

                    // Items left over from an earlier row are reused. A new RegionInfo is created
                    // only for a slot that has never been filled.
                    if (info == null) {
                        info = new RegionInfo();
                        BufferOps.SetItem(ref current, i, info);
                    }

                    PixelCounts run = runs.Children[i];

                    info.Bounds.Top = row;
                    info.Bounds.Bottom = info.Bounds.Top;
                    info.Bounds.Left = run.Offset;
                    info.Bounds.Right = run.Width;

                    // Start and End of -1 mark the piece as not yet joined to a component in
                    // blocks.Right or a layer entry in blocks.Left. The test after the matching
                    // loop depends on this reset.
                    info.End = -1;
                    info.Start = -1;
                }

                // startIndex stays 0, so every current piece is compared against the previous row
                // from its first item.
                startIndex = 0;
                for (i = 0; i < current.Index; i++) {
                    RegionInfo piece = (RegionInfo)BufferOps.GetItem(current, i);

                    curLeft = piece.Bounds.Left;
                    curRight = piece.Bounds.Left + piece.Bounds.Width - 1;

                    for (prevCount = previous.Index, j = startIndex; j < prevCount; j++) {
                        RegionInfo prevPiece = (RegionInfo)BufferOps.GetItem(previous, j);
                        prevLeft = prevPiece.Bounds.Left;
                        prevRight = prevPiece.Bounds.Left + prevPiece.Bounds.Width - 1;
                        // overlapStart and overlapEnd widen the previous span by one column on
                        // each side. For example, previous 5..10 against current 11..14 gives
                        // max(4,11)=11 and min(11,14)=11, so a diagonal touch counts as a link.
                        overlapStart = Math.Max(prevLeft - 1, curLeft);
                        overlapEnd = Math.Min(prevRight + 1, curRight);

                        // A previous piece that ends more than one column left of this piece is
                        // skipped. If it reaches this far but the widened overlap is empty, it
                        // starts past curRight, so the scan stops.
                        if (prevRight + 1 >= curLeft) {
                            if (overlapStart <= overlapEnd) {
                                // When the spans are identical, the piece continues the previous
                                // piece's layer entry. It inherits both indexes, and the entry's
                                // area grows one row downward instead of a new entry being made.
                                if (Math.Abs(curLeft - prevLeft) + Math.Abs(curRight - prevRight) == 0) {
                                    _ = (ComponentInfo)BufferOps.GetItem(blocks.Right, prevPiece.Start);
                                    LayerEntry entry = (LayerEntry)BufferOps.GetItem(blocks.Left, prevPiece.End);

                                    piece.End = prevPiece.End;
                                    piece.Start = prevPiece.Start;

                                    entry.Area.Bottom += 1;
                                    break;
                                }
                                // This is the first link for a piece whose span differs from the
                                // one above. The piece gets its own layer entry in the previous
                                // piece's component, and the two entries list each other's index
                                // in their Items.
                                if (piece.Start == -1) {
                                    LayerEntry newEntry = new LayerEntry();
                                    Int32 entryIndex;
                                    ComponentInfo component;

                                    component = (ComponentInfo)BufferOps.GetItem(blocks.Right, prevPiece.Start);

                                    newEntry.Area = piece.Bounds;

                                    BufferOps.InitItems(ref newEntry.Items);

                                    // AddItem returns the position of the new entry in
                                    // blocks.Left. That index is what the component and
                                    // neighbouring entries store.
                                    entryIndex = BufferOps.AddItem(ref blocks.Left, newEntry);

                                    LayerEntry addedEntry = (LayerEntry)BufferOps.GetItem(blocks.Left, entryIndex);

                                    BufferOps.AddItem(ref component.Entries, entryIndex);
                                    BufferOps.AddItem(ref addedEntry.Items, prevPiece.End);
                                    BufferOps.AddItem(ref ((LayerEntry)BufferOps.GetItem(blocks.Left, prevPiece.End)).Items, entryIndex);

                                    piece.Start = prevPiece.Start;
                                    piece.End = entryIndex;
                                } else {
                                    ComponentInfo pieceComponent;
                                    ComponentInfo prevComponent;
                                    LayerEntry pieceEntry, prevEntry;

                                    pieceComponent = (ComponentInfo)BufferOps.GetItem(blocks.Right, piece.Start);
                                    prevComponent = (ComponentInfo)BufferOps.GetItem(blocks.Right, prevPiece.Start);
                                    pieceEntry = (LayerEntry)BufferOps.GetItem(blocks.Left, piece.End);
                                    prevEntry = (LayerEntry)BufferOps.GetItem(blocks.Left, prevPiece.End);

                                    BufferOps.AddItem(ref pieceEntry.Items, prevPiece.End);
                                    BufferOps.AddItem(ref prevEntry.Items, piece.End);

                                    // The two pieces belong to different components, so they are
                                    // merged. The previous component's entry list moves to the
                                    // piece's component and is cleared, and every item in both row
                                    // buffers still holding the old component index is pointed at
                                    // the piece's component.
                                    if (piece.Start != prevPiece.Start) {
                                        BufferOps.AppendItems(ref pieceComponent.Entries, ref prevComponent.Entries);
                                        BufferOps.ClearItems(ref prevComponent.Entries);

                                        Int32 k;
                                        Int32 oldIndex = prevPiece.Start;

                                        for (k = 0; k < previous.Index; k++) {
                                            RegionInfo prevInfo = (RegionInfo)BufferOps.GetItem(previous, k);

                                            if (prevInfo.Start == oldIndex) {
                                                prevInfo.Start = piece.Start;
                                            }
                                        }

                                        for (k = 0; k < current.Index; k++) {
                                            RegionInfo curInfo = (RegionInfo)BufferOps.GetItem(current, k);

                                            if (curInfo.Start == oldIndex) {
                                                curInfo.Start = piece.Start;
                                            }
                                        }

                                        prevPiece.Start = piece.Start;
                                    }
                                }
                            } else {
                                j--;
                                break;
                            }
                        }
                    }

                    // A piece that linked to nothing above it starts a new component. Its single
                    // layer entry is added to blocks.Left first, so that entry's index can be put
                    // in the component before the component is added to blocks.Right.
                    if (piece.Start == -1) {
                        ComponentInfo newComponent = new ComponentInfo();
                        LayerEntry layer = new LayerEntry();
                        Int32 index = -1;

                        layer.Area = piece.Bounds;
                        layer.Index = 0;

                        BufferOps.InitItems(ref layer.Items);

                        index = BufferOps.AddItem(ref blocks.Left, layer);

                        BufferOps.InitItems(ref newComponent.Entries);
                        BufferOps.AddItem(ref newComponent.Entries, index);

                        piece.End = index;

                        index = BufferOps.AddItem(ref blocks.Right, newComponent);
                        piece.Start = index;
                    }
                }
            }

            // No step in this method reports failure, so it returns true.
            return true;
        }

        /// <summary>Get an array of pieces with bounds defined by a one bit runs in ROW nRow</summary>
        internal static Boolean LoadRowRuns(ref RegionBounds record, global::Annotations.Model.DibBitmap bitmap, Int32 row) {
            Int32 height;
            Int32 count = 0;
            _ = bitmap.Width;
            height = bitmap.Height;

            // Only a row greater than the height is rejected. A row equal to the height passes
            // this check.
            if (row > height) {
                return false;
            }

            Int32 runCount, pos;
            Int32[] rowRuns = bitmap.RowRuns[row];
            Int32 first = 1;

            // rowRuns[0] holds a length, and the runs follow as pairs from index 1. For example,
            // rowRuns[0]=7 gives (7-1)/2-1 = 2 runs, read from positions 1-2 and 3-4.
            runCount = (rowRuns[0] - 1) / 2 - 1;

            // The record is grown only when its Id is below the number of runs in this row.
            if (record.Id < runCount) {
                BufferOps.GrowRecords(ref record, runCount);
            }

            for (count = 0, pos = first; count < runCount;) {
                // Offset takes the first value of each pair and Width takes the second value minus
                // one. The labeling methods read Width as the right column of the run.
                record.Children[count].Offset = rowRuns[pos];
                pos++;
                record.Children[count].Width = rowRuns[pos] - 1;
                pos++;
                count++;
            }

            // Count is set to the number of runs decoded. Children past Count keep data from
            // earlier rows and are ignored by callers.
            record.Count = count;

            return true;
        }

        /// <summary>Get pieces bounded by one bit runs in ROW array.</summary>
        internal static Boolean LabelRowsWithStep(global::Annotations.Model.DibBitmap bitmap, ref RegionBounds regions, Boolean option, Int32 minOverlap, Int32 step) {
            Int32 label, oldLabel, prevLabel, i, width, row, j, prevCount, startIndex, rowCount, left, right, prevLeft, prevRight, overlapStart;

            Boolean matched = false;
            Boolean isNew;
            Int32 k;
            RegionBounds runsA = new RegionBounds();
            RegionBounds runsB = new RegionBounds();

            width = bitmap.Width;
            Int32 height = bitmap.Height;

            BufferOps.InitRecord(ref runsA);
            BufferOps.InitRecord(ref runsB);

            BufferOps.GrowRecords(ref runsA, width);
            BufferOps.GrowRecords(ref runsB, width);

            RegionBounds current = runsA;
            RegionBounds previous = runsB;

            // Only every step-th row is read, and a step of 2 compares row 0 with row 2. A
            // previous run's label is kept in its Height field.
            for (rowCount = height, row = 0; row < rowCount; row += step) {
                RegionBounds swap = current;
                current = previous;
                previous = swap;
                PixelCounts[] curRuns = current.Children;
                PixelCounts[] prevRuns = previous.Children;

                LoadRowRuns(ref current, bitmap, row);

                // startIndex lets each current run resume the scan near where the last one
                // stopped, because runs within a row are ordered left to right.
                for (startIndex = 0, i = 0; i < current.Count; i++) {
                    left = curRuns[i].Offset;
                    right = curRuns[i].Width;
                    isNew = true;
                    label = -1;
                    prevCount = previous.Count;
                    matched = false;

                    for (j = startIndex; j < prevCount; j++) {
                        prevLeft = prevRuns[j].Offset;
                        prevRight = prevRuns[j].Width;
                        prevLabel = prevRuns[j].Height;
                        overlapStart = Math.Max(prevLeft - 1, left);

                        // The widened overlap must be at least minOverlap columns. With minOverlap
                        // 0, previous 5..10 against current 11..14 gives min(11,14)-max(4,11)=0
                        // and links the runs.
                        if (Math.Min(prevRight + 1, right) - overlapStart >= minOverlap) {
                            if (isNew) {
                                // On the first match, the run's span and row are added into the
                                // previous run's region record and its label is adopted. A failed
                                // update aborts the whole labeling with false.
                                if (!BufferOps.UpdateRecord(ref regions, prevLabel, left, row, right)) {
                                    return false;
                                }

                                label = prevLabel;
                                isNew = false;
                                matched = true;
                            } else if (prevLabel != label) {
                                oldLabel = prevLabel;
                                BufferOps.MergeRecords(ref regions, label, prevLabel);

                                for (k = j; k <= prevCount; k++) {
                                    if (prevRuns[k].Height == oldLabel) {
                                        prevRuns[k].Height = label;
                                    }
                                }

                                for (k = 0; k < i; k++) {
                                    if (curRuns[k].Height == oldLabel) {
                                        curRuns[k].Height = label;
                                    }
                                }
                            }
                        } else if (matched) {
                            // Once a match is followed by a non-overlapping previous run, the scan
                            // stops. The next current run resumes one position back, because a
                            // wide previous run can also reach it.
                            startIndex = j - 1;
                            break;
                        }
                    }

                    if (isNew) {
                        // An unmatched run opens a new region whose top and bottom are both this
                        // row. AddRecord returns the new label.
                        label = BufferOps.AddRecord(ref regions, left, row, right, row);
                    }

                    curRuns[i].Height = label;
                }

                // When Flags comes within two of Id, Id is raised by 2048 and Children is resized
                // to that size, so AddRecord has room in the next row.
                if (regions.Flags > regions.Id - 2) {
                    regions.Id += 2048;
                    regions.Children = (PixelCounts[])ArrayCodec.ResizeArray(regions.Children, regions.Id);
                }
            }

            return true;
        }

        /// <summary>Get vertical strip pieces in the buffer bounded by one bit runs in ROW arrays.</summary>
        internal static Boolean LabelWithBorder(global::Annotations.Model.DibBitmap bitmap, ref PageBuffer buffer, Int32 startRow, Int32 endRow, Int32 step, Int32 first, Int32 minOverlap, Int32 side, ImGearICBorderOptions options, Boolean useBorder) {
            Int32 label, oldLabel, prevLabel, i;
            Boolean ok = true;
            Int32 left, right, prevLeft, prevRight, overlapStart;
            Int32 borderSize = 0;
            Int32 width, height, row, j, prevCount, startIndex;
            Boolean matched = false;
            Boolean isNew;
            Int32 k; RegionBounds runsA, runsB, current, previous;
            Int32 firstRow;
            Boolean wideFound = false;
            Boolean allowNew = true;

            // A zero step could never reach endRow, so it is rejected before anything is
            // allocated.
            if (step == 0) {
                return false;
            }

            width = bitmap.Width;
            height = bitmap.Height;

            runsA = new RegionBounds();
            runsB = new RegionBounds();

            ok &= BufferOps.InitRecord(ref runsA);
            ok &= BufferOps.InitRecord(ref runsB);
            ok &= BufferOps.GrowRecords(ref runsA, width);
            ok &= BufferOps.GrowRecords(ref runsB, width);

            // side picks the border size from options: 0 left, 1 right, 2 top, 3 bottom. Any other
            // value leaves it at 0. Without options borderSize becomes the full width, but that
            // value is not read on the null-options path.
            if (useBorder) {
                if (!(options is null)) {
                    switch (side) {
                        case 0:
                            borderSize = options.nLeftBorderSize;
                            break;
                        case 1:
                            borderSize = options.nRightBorderSize;
                            break;
                        case 2:
                            borderSize = options.nTopBorderSize;
                            break;
                        case 3:
                            borderSize = options.nBottomBorderSize;
                            break;
                        default:
                            break;
                    }
                } else {
                    borderSize = width;
                }
            }

            if (ok) {
                current = runsA;
                previous = runsB;
                firstRow = startRow;
                // Rows go from startRow to endRow inclusive, upward or downward according to the
                // sign of step.
                for (row = firstRow; step > 0 && row <= endRow || step < 0 && row >= endRow; row += step) {
                    // With a border and no options, new labels can start only on the first row.
                    // Without a border, new labels stop once a wide run has been seen and the scan
                    // is more than 5 rows past startRow.
                    if (useBorder) {
                        if (Math.Abs(row - firstRow) > 0 && options is null) {
                            allowNew = false;
                        }
                    } else if (wideFound && Math.Abs(row - firstRow) > 5) {
                        allowNew = false;
                    }

                    RegionBounds swap = current;
                    current = previous;
                    previous = swap;
                    PixelCounts[] curRuns = current.Children;
                    PixelCounts[] prevRuns = previous.Children;

                    LoadRowRuns(ref current, bitmap, row);

                    if (useBorder) {
                        // Without options, only the first run of the first row is kept. Every
                        // piece therefore grows out of that one run.
                        if (options == null) {
                            if (row == firstRow) {
                                current.Count = Math.Min(current.Count, 1);
                            }
                        } else {
                            // With options, runs starting past borderSize are dropped and the rest
                            // are clipped to end at borderSize. Count is cut to the runs kept.
                            for (i = 0; i < current.Count; i++) {
                                if (curRuns[i].Offset > borderSize) {
                                    break;
                                }

                                curRuns[i].Width = Math.Min(curRuns[i].Width, borderSize);
                            }

                            current.Count = i;
                        }
                    }

                    startIndex = 0;
                    for (i = 0; i < current.Count; i++) {
                        left = curRuns[i].Offset;
                        right = curRuns[i].Width;

                        // A run counts as wide when its right minus left exceeds the larger of a
                        // third of the width and 2. For a width of 300, a run from 10 to 150 gives
                        // 140 > 100.
                        if (!wideFound && right - left > Math.Max(width / 3, 2)) {
                            wideFound = true;
                        }

                        isNew = true;
                        label = -1;
                        prevCount = previous.Count;
                        matched = false;
                        for (j = startIndex; j < prevCount; j++) {
                            prevLeft = prevRuns[j].Offset;
                            prevRight = prevRuns[j].Width;
                            prevLabel = prevRuns[j].Height;

                            // A previous run labeled -1 was not given a piece. It is skipped
                            // before any match; after a match it ends the scan like a
                            // non-overlapping run.
                            if (prevLabel == -1) {
                                if (!matched) {
                                    continue;
                                } else {
                                    startIndex = j - 1;
                                    break;
                                }
                            }

                            overlapStart = Math.Max(prevLeft - 1, left);

                            // Here the overlap must be strictly greater than minOverlap, whereas
                            // LabelRowsWithStep accepts equality.
                            if (Math.Min(prevRight + 1, right) - overlapStart > minOverlap) {
                                if (isNew) {
                                    if (!BufferOps.UpdateRecordItem(ref buffer, prevLabel, left, row, right)) {
                                        return false;
                                    }

                                    label = prevLabel;
                                    isNew = false;
                                    matched = true;
                                } else if (prevLabel != label) {
                                    oldLabel = prevLabel;

                                    if (!BufferOps.MergeItems(ref buffer, label, oldLabel)) {
                                        return false;
                                    }

                                    for (k = j; k <= prevCount; k++) {
                                        if (prevRuns[k].Height == oldLabel) {
                                            prevRuns[k].Height = label;
                                        }
                                    }

                                    for (k = 0; k < i; k++) {
                                        if (curRuns[k].Height == oldLabel) {
                                            curRuns[k].Height = label;
                                        }
                                    }
                                }
                            } else if (matched) {
                                startIndex = j - 1;
                                break;
                            }
                        }

                        // When new labels are blocked, the run is stored with -1 so the next row
                        // treats it as unlabeled.
                        if (isNew) {
                            if (allowNew) {
                                label = BufferOps.AddRecordItem(ref buffer, left, row, right, row);
                            } else {
                                label = -1;
                            }
                        }

                        curRuns[i].Height = label;
                    }

                    // A nonzero first only acts after the first processed row: it marks a wide run
                    // as found, so new labels stop more than 5 rows past startRow.
                    if (first != 0) {
                        first = 0;
                        wideFound = true;
                    }
                }
            }

            // ok reflects only the buffer setup. Failures during labeling return false directly
            // from inside the loop.
            return ok;
        }

        /// <summary>Determines the length of the first run when it starts at column zero.</summary>
        internal static Int32 LeadingRunLength(ref RegionBounds record) {
            Int32 start = 0;
            Int32 end = 0;
            Int32 length = 0;

            // An empty record, or one whose first run starts after column 0, gives 0. A first run
            // from 0 to 4 gives 5.
            if (record.Count > 0) {
                start = record.Children[0].Offset;
                end = record.Children[0].Width;

                if (start == 0) {
                    length = end - start + 1;
                }
            }

            return length;
        }

        /// <summary>Computes the total run size and the bounds of the runs.</summary>
        internal static Boolean UpdateBounds(ref RegionBounds record) {
            Int32 i;
            Int32 total = 0;

            // Flags is cleared first, so an empty record is left with Flags 0 when the method
            // returns false.
            record.Flags = 0;

            if (record.Count < 1) {
                return false;
            }

            // Here each child is read as Offset=left, Height=right, Width=top and Depth=bottom.
            // The first child seeds all four extremes.
            Int32 left = record.Children[0].Offset;
            Int32 right = record.Children[0].Height;
            Int32 top = record.Children[0].Width;
            Int32 bottom = record.Children[0].Depth;

            for (i = 0; i < record.Count; i++) {
                // total adds right-left+1 for each child. Children 0..4 and 10..12 give 5+3 = 8,
                // which ends up in Flags.
                total += record.Children[i].Height - record.Children[i].Offset + 1;
                left = Math.Min(left, record.Children[i].Offset);
                right = Math.Max(right, record.Children[i].Height);
                top = Math.Min(top, record.Children[i].Width);
                bottom = Math.Max(bottom, record.Children[i].Depth);
            }

            record.Bounds.Left = left;
            record.Bounds.Right = right;
            record.Bounds.Top = top;
            record.Bounds.Bottom = bottom;
            record.Flags = total;

            return true;
        }
    }
}
