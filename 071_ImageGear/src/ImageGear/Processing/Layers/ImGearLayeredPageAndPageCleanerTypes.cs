/*
 * Builds one raster image from a stack of image layers, and keeps the composition settings (size,
 * colour space and channel depths) that the result takes. The file also holds helpers for growable
 * object buffers and region records, plus option and constant holders for image cleaning. Flatten
 * walks the layers in order, converts each visible raster layer to the composition format, and
 * merges or blends it onto a temporary page before moving that page's pixels into this page. The
 * layer-array constructor takes its settings from the first image layer with pixels and flattens
 * at once; Composition flattens only when no pixels exist yet. BufferOps treats a PageBuffer as a
 * list with a used count (Index) and a capacity (Length), and a RegionBounds as a list of
 * PixelCounts children with Count, capacity Id and a Flags counter, so both must be set up with
 * InitItems or InitRecord before anything is added.
 */
using System;

using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;


namespace ImageGear.Processing.Layers
{
    /// <summary>
    /// A raster page whose own pixels are the flattened result of its layers; the three composition
    /// fields decide the format that Flatten converts every layer into.
    /// </summary>
    public class ImGearLayeredPage : ImGearRasterPage, System.ICloneable
    {
        /// <summary>
        /// Starts as an empty array, so pages made by the size or page constructors have no layers
        /// and Flatten leaves their pixels untouched.
        /// </summary>
        internal ImGearLayerArray LayerStore = new ImGearLayerArray();
        internal ImGearColorSpace ColorSpaceBacking;
        internal int[] ChannelDepthsBacking;
        internal ImGearSize DimensionsBacking;

        public ImGearColorSpace CompositionColorSpace
        {
            get
            {
                return this.ColorSpaceBacking;
            }
            set
            {
                this.ColorSpaceBacking = value;
            }
        }

        public int[] CompositionChanellDepths
        {
            get
            {
                return this.ChannelDepthsBacking;
            }
            set
            {
                this.ChannelDepthsBacking = value;
            }
        }

        public ImGearSize CompositionDimensions
        {
            get
            {
                return this.DimensionsBacking;
            }
            set
            {
                this.DimensionsBacking = value;
            }
        }

        public ImGearLayerArray Layers
        {
            get
            {
                return this.LayerStore;
            }
        }

        /// <summary>
        /// Flattens lazily: when the page has no pixels yet the layers are composited first, and
        /// the page itself is returned as the composite, not a copy.
        /// </summary>
        public ImGearPage Composition
        {
            get
            {
                if (DIB == null)
                    Flatten();
                return this;
            }
        }

        /// <summary>
        /// A null or empty array returns early with no composition settings, and a null argument
        /// leaves LayerStore null; otherwise the first image layer whose image has pixels sets the
        /// size, colour space and depths.
        /// </summary>
        public ImGearLayeredPage(ImGearLayerArray layers)
        {
            this.LayerStore = layers;

            if (this.LayerStore == null)
                return;
            if (this.LayerStore.Count == 0)
                return;

            // Stays false when no image layer has pixels, in which case the page is left without
            // pixels and Composition will try Flatten again on first access.
            bool compInitialized = false;
            foreach (ImGearLayer layer in this.LayerStore)
            {
                if (layer is ImGearImageLayer)
                {
                    ImGearImageLayer imgLayer = layer as ImGearImageLayer;
                    if (imgLayer.Image != null && imgLayer.Image.DIB != null)
                    {
                        this.CompositionDimensions = new ImGearSize { Width = imgLayer.Image.DIB.Width, Height = imgLayer.Image.DIB.Height };
                        this.CompositionColorSpace = imgLayer.Image.DIB.ColorSpace;
                        this.CompositionChanellDepths = imgLayer.Image.DIB.ChannelDepths;
                        compInitialized = true;
                        break;
                    }
                }
            }

            if (compInitialized)
                Flatten();
        }

        public ImGearLayeredPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocatePixels)
            : base(width, height, colorSpace, channelDepths, allocatePixels)
        {
            this.CompositionDimensions = new ImGearSize { Width = width, Height = height };
            this.CompositionColorSpace = colorSpace;
            this.CompositionChanellDepths = channelDepths;
        }

        /// <summary>
        /// The base page is built without pixels so that the clone of the source DIB can be
        /// attached afterwards instead of allocating and copying twice; the layer list stays empty.
        /// </summary>
        public ImGearLayeredPage(ImGearPage page)
            : base(page.DIB.Width, page.DIB.Height, page.DIB.ColorSpace, page.DIB.ChannelDepths, false)
        {
            this.CompositionDimensions = new ImGearSize { Width = page.DIB.Width, Height = page.DIB.Height };
            this.CompositionColorSpace = page.DIB.ColorSpace;
            this.CompositionChanellDepths = page.DIB.ChannelDepths;

            this.SetDIB(page.DIB.Clone());
            // Only the metadata child is cloned into this page's existing metadata head.
            this.Metadata.Child = page.Metadata.Child.Clone();
        }

        /// <summary>
        /// Used only by Clone; it takes pre-copied parts, and the composition fields are filled in
        /// by the caller afterwards.
        /// </summary>
        private ImGearLayeredPage(ImGearDIB dib, ImGearMetadataHead metadata, IImGearOrientation orientation, ImGearColorProfile pfl, ImGearLayerArray layers)
                : base(dib, null, metadata, orientation, pfl)
        {
            this.ColorProfile = pfl;
            this.LayerStore = layers;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Produces an independent copy: pixels, metadata, layers and the depth array are cloned,
        /// the colour space is rebuilt from its Value, and the colour profile is passed on without
        /// a Clone call.
        /// </summary>
        public override ImGearPage Clone()
        {
            ImGearDIB dib = DIB == null ? null : DIB.Clone();
            ImGearMetadataHead metadata = Metadata == null ? null : (ImGearMetadataHead)Metadata.Clone();
            // The copy always gets a TOP_LEFT orientation rather than this page's orientation.
            IImGearOrientation orientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
            ImGearColorProfile pfl = this.ColorProfile;
            ImGearLayerArray layers = this.LayerStore.Clone();

            ImGearLayeredPage tmpPage = new ImGearLayeredPage(dib, metadata, orientation, pfl, layers);
            if (this.ChannelDepthsBacking != null)
                tmpPage.ChannelDepthsBacking = (int[])this.ChannelDepthsBacking.Clone();
            tmpPage.DimensionsBacking.Width = this.DimensionsBacking.Width;
            tmpPage.DimensionsBacking.Height = this.DimensionsBacking.Height;
            tmpPage.ColorSpaceBacking = new ImGearColorSpace(this.ColorSpaceBacking.Value);

            return tmpPage;
        }

        /// <summary>
        /// Keeps the composition size in step with a rotation: 90 and 270 degrees swap width and
        /// height (800x600 becomes 600x800), while 0, 180 and any other value leave it as is.
        /// </summary>
        internal void RotateDimensions(ImGearRotationValues rotation)
        {
            int swap;

            switch (rotation)
            {
                case ImGearRotationValues.VALUE_0:
                case ImGearRotationValues.VALUE_180:
                    return;

                case ImGearRotationValues.VALUE_90:
                    swap = this.DimensionsBacking.Width;
                    this.DimensionsBacking.Width = this.DimensionsBacking.Height;
                    this.DimensionsBacking.Height = swap;
                    return;

                case ImGearRotationValues.VALUE_270:
                    swap = this.DimensionsBacking.Width;
                    this.DimensionsBacking.Width = this.DimensionsBacking.Height;
                    this.DimensionsBacking.Height = swap;
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Composites the layers into a temporary page and then takes over its pixels. The first
        /// visible raster layer fixes the composition format and is merged with OVER; later layers
        /// are blended on top at their Location, with Opacity applied.
        /// </summary>
        public void Flatten()
        {
            ImGearRasterPage tmpPage = null;
            bool isFirstLayer = true;
            ImGearColorSpace compositionSpace = new ImGearColorSpace();
            ImGearColorSpaceIDs spaceIds = ImGearColorSpaceIDs.NONE;
            int[] depths = null;

            // Layers are visited in array order, so later layers end up on top of earlier ones.
            foreach (ImGearLayer layer in this.LayerStore)
            {
                if (layer != null && layer is ImGearImageLayer)
                {
                    ImGearImageLayer imageLayer = (ImGearImageLayer)layer;
                    // Non-raster images and hidden layers are skipped entirely and do not take
                    // part in choosing the composition format.
                    if (imageLayer.Image != null && imageLayer.Image is ImGearRasterPage && imageLayer.Visible)
                    {
                        // Work happens on a clone so that converting and adjusting the layer never
                        // changes the layer's own image.
                        ImGearRasterPage tmpSrc = (ImGearRasterPage)((ImGearRasterPage)imageLayer.Image).Clone();
                        bool hasAlpha = tmpSrc.DIB.ColorSpace.ContainsAlpha;
                        if (isFirstLayer)
                        {
                            // Keeps only the colour bits of the composition space, so alpha is
                            // decided by the first layer: it is added when that layer has alpha
                            // and removed when it does not.
                            spaceIds = this.ColorSpaceBacking.Value & ImGearColorSpaceIDs.ColorMask;
                            ImGearChannelRange range;
                            // Depths follow the colour channels of the composition; for RGB at
                            // [8,8,8] and a layer with alpha, the result is [8,8,8,8], where the
                            // added alpha takes the first channel's depth.
                            if (hasAlpha)
                            {
                                spaceIds |= ImGearColorSpaceIDs.A;
                                if (this.ColorSpaceBacking.ContainsAlpha)
                                {
                                    depths = new int[this.ColorSpaceBacking.ColorChannelCount + 1];
                                    Array.Copy(this.ChannelDepthsBacking, depths, depths.Length);
                                }
                                else
                                {
                                    depths = new int[this.ColorSpaceBacking.ColorChannelCount + 1];
                                    int srcIndex = 0;
                                    int dstIndex = 0;
                                    while (srcIndex < this.ColorSpaceBacking.ColorChannelCount)
                                    {
                                        depths[dstIndex] = this.ChannelDepthsBacking[srcIndex];
                                        srcIndex++;
                                        dstIndex++;
                                    }
                                    depths[this.ColorSpaceBacking.ColorChannelCount] = depths[0];
                                }
                            }
                            else
                            {
                                spaceIds &= ~ImGearColorSpaceIDs.A;
                                // Without layer alpha only the colour-channel depths are kept, so
                                // a composition with alpha at [8,8,8,8] gives [8,8,8].
                                if (!this.ColorSpaceBacking.ContainsAlpha)
                                {
                                    depths = new int[this.ColorSpaceBacking.ColorChannelCount];
                                    Array.Copy(this.ChannelDepthsBacking, depths, depths.Length);
                                }
                                else
                                {
                                    depths = new int[this.ColorSpaceBacking.ColorChannelCount];
                                    int srcIndex = 0;
                                    int dstIndex = 0;
                                    while (srcIndex < this.ColorSpaceBacking.ColorChannelCount)
                                    {
                                        depths[dstIndex] = this.ChannelDepthsBacking[srcIndex];
                                        srcIndex++;
                                        dstIndex++;
                                    }
                                }
                            }
                            compositionSpace = new ImGearColorSpace(spaceIds);
                            // The target page has the composition size, not the layer's size, and
                            // is allocated with pixels before anything is merged onto it.
                            tmpPage = new ImGearRasterPage(this.DimensionsBacking.Width, this.DimensionsBacking.Height, compositionSpace, depths, true);
                            ImGearRasterProcessing.ConvertColorSpace(tmpSrc, compositionSpace);
                            ImGearRasterProcessing.ChangeChannelDepths(tmpSrc, depths);
                            // The channel range covers every channel in depths, including alpha
                            // when present.
                            range = new ImGearChannelRange(0, depths.Length);
                            ImGearRasterProcessing.Merge(tmpPage, tmpSrc, imageLayer.Location.X, imageLayer.Location.Y, ImGearMergeModes.OVER, range);
                            isFirstLayer = false;
                        }
                        else
                        {
                            // Only the first layer fixes the format; each later layer is converted
                            // to fit it before blending.
                            if (hasAlpha)
                            {
                                ImGearColorSpace alphaSpace = compositionSpace;
                                int[] alphaDepths = null;
                                ImGearChannelRange alphaRange;

                                // The depths are padded with an alpha depth when the composition
                                // has no alpha, so they match the composition colour space plus
                                // alpha after conversion. The added channel takes the first
                                // channel's depth.
                                if (depths.Length != compositionSpace.ColorChannelCount + 1)
                                {
                                    alphaDepths = new int[compositionSpace.ColorChannelCount + 1];
                                    Array.Copy(depths, alphaDepths, depths.Length);
                                    for (int i = depths.Length; i < alphaDepths.Length; i++)
                                        alphaDepths[i] = alphaDepths[0];
                                }
                                else
                                    alphaDepths = depths;

                                alphaRange = new ImGearChannelRange(tmpSrc.DIB.ColorSpace.AlphaIndex, 1);

                                // Scales only the layer's alpha channel by Opacity/255, so an
                                // opacity of 255 keeps alpha unchanged and 128 roughly halves it.
                                ImGearRasterProcessing.AdjustContrast(tmpSrc, ((double)imageLayer.Opacity) / 255.0, 0.0, 1.0, ImGearContrastModes.PIXEL, alphaRange);

                                // The layer is converted to the composition space with an alpha
                                // channel added, so BlendWithAlpha can read per-pixel alpha from
                                // it.
                                alphaSpace.Value |= ImGearColorSpaceIDs.A;
                                ImGearRasterProcessing.ConvertColorSpace(tmpSrc, alphaSpace);
                                ImGearRasterProcessing.ChangeChannelDepths(tmpSrc, alphaDepths);
                                ImGearRasterProcessing.BlendWithAlpha(tmpPage, imageLayer.Location.X, imageLayer.Location.Y, tmpSrc);
                            }
                            else
                            {
                                // Layers without alpha are converted to the page's stored
                                // composition settings rather than the local compositionSpace and
                                // depths.
                                ImGearRasterProcessing.ConvertColorSpace(tmpSrc, this.ColorSpaceBacking);
                                ImGearRasterProcessing.ChangeChannelDepths(tmpSrc, this.ChannelDepthsBacking);
                                // Opacity becomes a percentage for Blend: 128 gives 128/256*100 =
                                // 50.
                                ImGearRasterProcessing.Blend(tmpPage, imageLayer.Location.X, imageLayer.Location.Y, tmpSrc, (((double)imageLayer.Opacity) / 256.0) * 100.0);
                            }
                        }
                    }
                }
            }

            // When no visible raster layer exists, tmpPage stays null and the page's pixels and
            // settings are left as they were.
            if (tmpPage != null && tmpPage.DIB != null)
            {
                if (DIB != null)
                {
                    // Extra channels already on this page are carried into the new composite, so
                    // flattening does not drop them.
                    if (DIB.ColorSpace.ContainsExtra)
                    {
                        // This reference first points at this page, so InsertChannel copies this
                        // page's extra channels into tmpPage.
                        ImGearChannelRef tmpChannelRef = new ImGearChannelRef(this);

                        ImGearChannelRef chTmp = new ImGearChannelRef(tmpPage);

                        // New channels are appended after tmpPage's existing ones; for example,
                        // with 3 composite channels and 2 extras, they land at indices 3 and 4.
                        int src_ch = tmpPage.DIB.ChannelCount;
                        int dst_chStart = this.ColorSpaceBacking.ExtraStartIndex;
                        int dst_chExtraCount = DIB.ChannelCount - DIB.ColorSpace.ExtraStartIndex;
                        // Built from the composite depths followed by the extras' depths, so
                        // [8,8,8] plus two 16-bit extras gives [8,8,8,16,16].
                        int[] tmpChannelDepths = new int[depths.Length + dst_chExtraCount];

                        Array.Copy(depths, tmpChannelDepths, depths.Length);

                        while (dst_chStart < DIB.ChannelCount)
                        {
                            tmpChannelRef.Number = dst_chStart;
                            ImGearRasterProcessing.InsertChannel(tmpPage, src_ch, tmpChannelRef);

                            tmpChannelDepths[src_ch] = DIB.ChannelDepths[dst_chStart];

                            dst_chStart++;
                            src_ch++;
                        }

                        // A fresh page is allocated with the Ex flag and the combined depths, and
                        // every channel of tmpPage is then copied into it so that its format marks
                        // the extras as such.
                        compositionSpace.Value |= ImGearColorSpaceIDs.Ex;
                        ImGearRasterPage tmpPage2 = new ImGearRasterPage(tmpPage.DIB.Width, tmpPage.DIB.Height, compositionSpace, tmpChannelDepths, true);

                        tmpChannelRef.Content = tmpPage;

                        chTmp.Content = tmpPage2;

                        // Both references now point into the two temporary pages, and channels are
                        // copied one for one at the same index.
                        dst_chStart = src_ch = 0;
                        while (dst_chStart < tmpPage.DIB.ChannelCount)
                        {
                            tmpChannelRef.Number = dst_chStart;
                            chTmp.Number = src_ch;
                            ImGearRasterProcessing.UpdateChannelFrom(chTmp, tmpChannelRef);
                            dst_chStart++;
                            src_ch++;
                        }

                        tmpPage = tmpPage2;

                        depths = tmpChannelDepths;
                    }
                }

                // The page takes over the composite's DIB, and the temporary page drops its
                // reference so the two pages no longer share it.
                this.SetDIB(tmpPage.DIB);
                ((ImGearPage)tmpPage).SetDIB(null);
                // The stored composition settings are replaced by the ones actually produced,
                // which may now include alpha or extra channels, and later flattens start from
                // these.
                this.ChannelDepthsBacking = depths;
                this.ColorSpaceBacking = compositionSpace;
            }
        }
    }
}

namespace App.Core
{
    /// <summary>
    /// A pair of buffers that InitPair sets up together.
    /// </summary>
    internal class BlockPair
    {
        public PageBuffer Left;
        public PageBuffer Right;
    }
}

namespace App.Core
{
    /// <summary>
    /// Helpers for two structures. A PageBuffer is an object list with a used count (Index) and a
    /// capacity (Length). A RegionBounds holds a list of PixelCounts children with a used count
    /// (Count), a capacity (Id) and a Flags counter.
    /// </summary>
    internal class BufferOps
    {
        internal const int GrowStep = 10;

        /// <summary>
        /// Always returns true; both buffers start empty with room for 10 items.
        /// </summary>
        internal static bool InitPair(BlockPair pair)
        {
            InitItems(ref pair.Left);
            InitItems(ref pair.Right);
            return true;
        }

        /// <summary>
        /// Sets Id to match the 10-slot child array, because AddRecord uses Id as the capacity when
        /// deciding to grow.
        /// </summary>
        internal static bool InitRecord(ref RegionBounds record)
        {
            record.Layer = 0;
            record.Order = 0;
            record.Children = new PixelCounts[10];
            record.Bounds = new ImGearRectangle();
            record.Id = 10;
            record.Count = 0;
            record.Flags = 0;
            return true;
        }

        /// <summary>
        /// Sets the capacity to the requested size rather than adding to it, and always reports
        /// success.
        /// </summary>
        internal static bool GrowRecords(ref RegionBounds record, int size)
        {
            record.Children = (PixelCounts[])global::App.ByteConversion.ArrayCodec.ResizeArray(record.Children, size);
            record.Id = size;
            return true;
        }

        /// <summary>
        /// Does nothing when the capacity already reaches size; Index is left untouched.
        /// </summary>
        internal static bool GrowItems(ref PageBuffer buffer, int size)
        {
            if (buffer.Length >= size)
                return true;

            buffer.Items = (object[])global::App.ByteConversion.ArrayCodec.ResizeArray(buffer.Items, size);
            buffer.Length = size;
            return true;
        }

        /// <summary>
        /// Grows the child array by 10 when it is full and returns the new child's index. For
        /// example, with Count 10 and Id 10 the array grows to 20, the child goes at index 10, and
        /// 10 is returned.
        /// </summary>
        internal static int AddRecord(ref RegionBounds record, int offset, int width, int height, int depth)
        {
            if (record.Count >= record.Id)
            {
                PixelCounts[] grown = (PixelCounts[])global::App.ByteConversion.ArrayCodec.ResizeArray(record.Children, record.Id + 10);
                record.Children = grown;
                record.Id += 10;
            }

            record.Children[record.Count].Offset = offset;
            record.Children[record.Count].Width = width;
            record.Children[record.Count].Height = height;
            record.Children[record.Count].Depth = depth;

            // Flags rises with each added child and falls in MergeRecords, so it counts children
            // not yet merged away.
            record.Count++;
            record.Flags++;
            return record.Count - 1;
        }

        /// <summary>
        /// Only the array bounds are checked, so slots past Index but within Length can be read.
        /// </summary>
        internal static object GetItem(PageBuffer buffer, int index)
        {
            return buffer.Items[index];
        }

        /// <summary>
        /// Returns the stored item; as in GetItem, the index is not checked against Index.
        /// </summary>
        internal static object SetItem(ref PageBuffer buffer, int index, object item)
        {
            buffer.Items[index] = item;
            return item;
        }

        /// <summary>
        /// Nulls only the used slots and resets Index; the capacity stays as it was, so the buffer
        /// can be reused without reallocating.
        /// </summary>
        internal static void ClearItems(ref PageBuffer buffer)
        {
            for (int i = 0; i < buffer.Index; i++)
                buffer.Items[i] = null;

            buffer.Index = 0;
        }

        /// <summary>
        /// Grows the target to hold both lists, then copies the source items after the target's
        /// used ones; the source keeps its items.
        /// </summary>
        internal static void AppendItems(ref PageBuffer target, ref PageBuffer source)
        {
            GrowItems(ref target, target.Index + source.Index);

            for (int i = 0; i < source.Index; i++)
                target.Items[target.Index + i] = source.Items[i];

            target.Index += source.Index;
        }

        internal static bool InitItems(ref PageBuffer buffer)
        {
            buffer.Items = new object[10];
            buffer.Length = 10;
            buffer.Index = 0;
            return true;
        }

        /// <summary>
        /// Wraps a single child in a fresh record, appends that record to the buffer, and returns
        /// the record's buffer index.
        /// </summary>
        internal static int AddRecordItem(ref PageBuffer buffer, int offset, int width, int height, int depth)
        {
            RegionBounds record = new RegionBounds();
            InitRecord(ref record);
            AddRecord(ref record, offset, width, height, depth);
            AddItem(ref buffer, record);
            return buffer.Index - 1;
        }

        /// <summary>
        /// Grows by 10 when full, stores the item at Index, and returns its position. With Index 10
        /// and Length 10, the buffer grows to 20 and 10 is returned.
        /// </summary>
        internal static int AddItem(ref PageBuffer buffer, object item)
        {
            if (buffer.Index >= buffer.Length)
            {
                buffer.Items = (object[])global::App.ByteConversion.ArrayCodec.ResizeArray(buffer.Items, buffer.Length + 10);
                buffer.Length += 10;
            }

            buffer.Items[buffer.Index] = item;
            buffer.Index++;
            return buffer.Index - 1;
        }

        /// <summary>
        /// Returns false when the index is beyond the used items or the slot has been emptied by
        /// MergeItems.
        /// </summary>
        internal static bool UpdateRecordItem(ref PageBuffer buffer, int index, int offset, int width, int height)
        {
            if (index >= buffer.Index || buffer.Items[index] == null)
                return false;

            // The record is read out of its slot, extended and written back, so the stored item
            // reflects the new child.
            RegionBounds record = (RegionBounds)buffer.Items[index];
            AddRecord(ref record, offset, width, height, width);
            buffer.Items[index] = record;
            return true;
        }

        /// <summary>
        /// Joins two stored records into the slot holding the larger one and empties the other
        /// slot; the call fails only when either index is beyond the used items.
        /// </summary>
        internal static bool MergeItems(ref PageBuffer buffer, int target, int source)
        {
            if (target >= buffer.Index || source >= buffer.Index)
                return false;

            RegionBounds first = (RegionBounds)buffer.Items[target];
            RegionBounds second = (RegionBounds)buffer.Items[source];

            // Swapping first means the record with more children keeps its slot and receives the
            // other's, so fewer children are copied.
            if (first.Count < second.Count)
            {
                first = (RegionBounds)buffer.Items[target];
                buffer.Items[target] = (RegionBounds)buffer.Items[source];
                buffer.Items[source] = first;
            }

            first = (RegionBounds)buffer.Items[target];
            RegionBounds other = (RegionBounds)buffer.Items[source];

            int tmpDeaId = first.Count;
            int tmpDeaId2 = other.Count;

            // The capacity becomes both counts plus 3; for example, 5 and 2 children give room for
            // 10, and the 2 are copied to indices 5 and 6.
            if (!GrowRecords(ref first, first.Count + other.Count + 3))
                return false;

            for (int i = 0; i < tmpDeaId2; i++)
                first.Children[i + tmpDeaId] = other.Children[i];

            first.Count = tmpDeaId + tmpDeaId2;

            // The emptied slot is what makes UpdateRecordItem reject that index later.
            buffer.Items[source] = null;
            buffer.Items[target] = first;
            return true;
        }

        /// <summary>
        /// Widens an existing child: Height keeps the larger value, Offset the smaller, and Depth
        /// is overwritten.
        /// </summary>
        internal static bool UpdateRecord(ref RegionBounds record, int index, int offset, int depth, int height)
        {
            // An Offset of -1 marks a child already merged away by MergeRecords, so it is refused
            // here.
            if (index >= record.Count || record.Children[index].Offset == -1)
                return false;

            record.Children[index].Height = Math.Max(height, record.Children[index].Height);
            record.Children[index].Offset = Math.Min(offset, record.Children[index].Offset);
            record.Children[index].Depth = depth;

            return true;
        }

        /// <summary>
        /// Folds the source child into the target child: Offset and Width keep the minimum, while
        /// Height and Depth keep the maximum.
        /// </summary>
        internal static bool MergeRecords(ref RegionBounds record, int target, int source)
        {
            if (target >= record.Count || source >= record.Count)
                return false;

            record.Children[target].Offset = Math.Min(record.Children[target].Offset, record.Children[source].Offset);
            record.Children[target].Width = Math.Min(record.Children[target].Width, record.Children[source].Width);

            record.Children[target].Height = Math.Max(record.Children[target].Height, record.Children[source].Height);
            record.Children[target].Depth = Math.Max(record.Children[target].Depth, record.Children[source].Depth);

            // The source child stays in the array but is marked with Offset -1, and Flags is
            // lowered to count it as gone.
            record.Flags--;
            record.Children[source].Offset = -1;

            return true;
        }
    }
}

namespace ImageGear.Processing.ImageClean
{
    /// <summary>
    /// Six integer settings for border cleaning; the constructor arguments name the first four
    /// maximum border sizes and the last two minimum line count and width within a block.
    /// </summary>
    public sealed class ImGearICBorderOptions
    {
        public int nLeftBorderSize;
        public int nRightBorderSize;
        public int nTopBorderSize;
        public int nBottomBorderSize;
        public int nMinLinesNum;
        public int nMinLineWidth;

        /// <summary>
        /// Every setting starts at zero.
        /// </summary>
        public ImGearICBorderOptions()
        {
            this.SetValues(0, 0, 0, 0, 0, 0);
        }

        public ImGearICBorderOptions(
                int maxLeftBorderSize,
                int maxRightBorderSize,
                int maxTopBorderSize,
                int maxBottomBorderSize,
                int minLineCountInBlock,
                int minLineWidthInBlock)
        {
            this.SetValues(maxLeftBorderSize, maxRightBorderSize, maxTopBorderSize, maxBottomBorderSize, minLineCountInBlock, minLineWidthInBlock);
        }

        private void SetValues(int leftBorderSize, int rightBorderSize, int topBorderSize, int bottomBorderSize, int minLinesNum, int minLineWidth)
        {
            this.nLeftBorderSize = leftBorderSize;
            this.nRightBorderSize = rightBorderSize;
            this.nTopBorderSize = topBorderSize;
            this.nBottomBorderSize = bottomBorderSize;
            this.nMinLinesNum = minLinesNum;
            this.nMinLineWidth = minLineWidth;
        }
    }
}

namespace App.Core
{
    /// <summary>
    /// Named integer and ratio constants for line cleaning.
    /// </summary>
    internal class LineCleanDefaults
    {
        public const int Off = 0;
        public const int Low = 1;
        public const int Medium = 2;
        public const int High = 3;
        public const int MaxByte = 255;
        public const int MinCount = 3;
        public const int DefaultCount = 3;
        public const int StepOne = 1;

        public const int LargeLimit = 20;
        public const int SmallLimit = 6;

        public const int PairCount = 2;
        public const int ThresholdFive = 5;

        public const int FiveCount = 5;
        public const double RatioOnePointOne = 1.1;
        public const double RatioTwo = 2.0;
        public const int SpanFive = 5;

        public const int TwoCount = 2;
        public const int SpanTwo = 2;
    }
}

namespace App.Core
{
    /// <summary>
    /// Resolution and scale constants, plus the neighbouring classes' unit, direction, count and
    /// length constants for border and noise cleaning.
    /// </summary>
    internal class ResolutionConstants
    {
        public const double PixelsPerMeter300Dpi = 11811.023622047243;
        public const double PixelsPerMeterAlias = 11811.023622047243;
        public const double ScaleMax = 8.0;
        public const double ScaleMin = 4.0;
        public const double LowerFactor = 0.95;
        public const double UpperFactor = 1.05;
        public const int DefaultDpi = 80;
    }

    internal class BorderCleanDefaults
    {
        public const ImageGear.Processing.ImageClean.ImGearICUnits DefaultUnits = ImageGear.Processing.ImageClean.ImGearICUnits.MM;
        public const double WidthOne = 1.0;
        public const double WidthThree = 3.0;
        public const ImageGear.Processing.ImageClean.ImGearICDirection DefaultDirection = ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL;
        public const int CountFour = 4;
        public const int CountTwo = 2;
        public const double LengthTen = 10.0;
        public const double LengthTenAlias = 10.0;
        public const double HalfFactor = 0.5;
        public const int CountThree = 3;
        public const int CountTwoAlias = 2;
    }

    internal class NoiseCleanDefaults
    {
        public const ImageGear.Processing.ImageClean.ImGearICUnits NoiseUnits = ImageGear.Processing.ImageClean.ImGearICUnits.MM;
        public const double ThresholdTen = 10.0;
        public const double ThresholdOne = 1.0;
        public const ImageGear.Processing.ImageClean.ImGearICDirection NoiseDirection = ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL;
        public const double OneValue = 1.0;
    }

    /// <summary>
    /// Two distinct negative index markers.
    /// </summary>
    internal class SentinelValues
    {
        public const int NoneIndex = -1;
        public const int InvalidIndex = -2;
    }

    internal class LevelCodes
    {
        public const int LevelOne = 1;
        public const int LevelTwo = 2;
        public const int LevelThree = 3;
        public const int LevelFour = 4;
        public const int LevelFive = 5;
    }

    internal class RegionInfo
    {
        public int Start;
        public int End;
        public ImageGear.Core.ImGearRectangle Bounds;
    }

    /// <summary>
    /// Pairs an index and a rectangle with a buffer created in the constructor; BufferOps.InitItems
    /// still has to be called on it before items are added.
    /// </summary>
    internal class LayerEntry
    {
        public int Index;
        public ImageGear.Core.ImGearRectangle Area;
        public PageBuffer Items;

        public LayerEntry()
        {
            this.Items = new PageBuffer();
        }
    }

    internal class ComponentInfo
    {
        public int Index;
        public ImageGear.Core.ImGearRectangle Box;
        public PageBuffer Entries;

        public ComponentInfo()
        {
            this.Entries = new PageBuffer();
        }
    }
}
