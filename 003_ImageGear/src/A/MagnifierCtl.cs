/*
 * Wraps the magnifier pop-up control in a WPF Popup, drags selected thumbnail files out of a
 * thumbnail control, and expands packed pixel lines. ThumbnailDragHelper runs in order: BeginDrag
 * arms it, and the next mouse move with the left button down builds a FileDrop of the selected
 * items' paths. If the drop target reports Move, it deletes those items from the control.
 * PackedPixelUnpacker turns one line of 1-, 2- or 4-bit pixels into one value per element,
 * leftmost pixel taken from the most significant bits.
 */
using ImageGear.Core;
using ImageGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
namespace A
{
    internal class MagnifierPopup : Popup
    {
        ImageGear.WPF.ImGearMagnifierPopUpCtl popUpCtl;
        MagnifierPopup() { }
        public MagnifierPopup(ImageGear.WPF.ImGearMagnifierCtl magnifier)
            : base()
        {
            this.popUpCtl = new ImageGear.WPF.ImGearMagnifierPopUpCtl(magnifier);
            // The resource style is applied only when the magnifier is both elliptical and a
            // pop-up; otherwise the control keeps its default style.
            if (magnifier.ShapeType == ImageGear.WPF.ImGearMagnifierShapeType.Ellipse)
            {
                if (magnifier.IsPopUp)
                {
                    System.Windows.Style style = (System.Windows.Style)magnifier.TryFindResource(DLE.B(1));
                    // TryFindResource returns null when no resource matches, and then the default
                    // style stays.
                    if (style != null)
                        this.popUpCtl.Style = style;
                }

            }
            // Transparency lets the non-rectangular content show without an opaque rectangle
            // behind it.
            this.AllowsTransparency = true;
            this.Child = this.popUpCtl;
        }
    }

    internal class MagnifierConstants
    {
        public const int Step = 1;
        public const int Interval = 500;
        public MagnifierConstants() { }
    }

    internal class ThumbnailDragHelper
    {
        /// <summary>
        /// dragPending is set by BeginDrag and cleared by the first qualifying mouse move, while
        /// dragging is true only while DoDragDrop runs.
        /// </summary>
        private bool dragPending, dragging;
        public ThumbnailDragHelper() { }
        public bool IsDragging { get { return dragging; } }
        public void BeginDrag() { this.dragPending = true; }
        IDataObject CreateDataObject(bool isMove, ObservableCollection<ImageGear.WPF.ImGearThumbnailItem> items)
        {
            // The first pass counts items with the same filters as the fill pass below, so the
            // array is sized exactly for the paths written into it.
            int count = 0;
            foreach (var item in items)
            {
                if (item != null)
                {
                    if (item.Selected)
                        if (item.Source != null && item.Source.File != null)
                            count++;
                }
            }

            string[] paths;
            paths = new string[count];
            count = 0;
            foreach (var item in items)
            {
                if (item != null)
                {
                    if (item.Selected)
                        if (item.Source != null)
                            if (item.Source.File != null)
                            {
                                paths[count++] = item.Source.File.Path;
                            }
                }
            }

            // Returns null when no selected item has a file, and the caller then starts no drag.
            if (paths != null && paths.Length != 0)
            {
                IDataObject dataObject;
                dataObject = new DataObject(DataFormats.FileDrop, paths);
                MemoryStream effectStream = new MemoryStream(4);
                byte[] effectBytes = new Byte[] { (byte)(isMove ? 2 : 5), 0, 0, 0 };
                effectStream.Write(effectBytes, 0, effectBytes.Length);
                return dataObject;
            }
            else
                return null;
        }
        public bool HandleMouseMove(ImageGear.WPF.ImGearThumbnailCtl thumbnailCtl, ObservableCollection<ImageGear.WPF.ImGearThumbnailItem> items, MouseEventArgs e)
        {
            // dragPending is cleared before the drag starts, so later moves do not begin a second
            // drag until BeginDrag is called again.
            if (this.dragPending && e.LeftButton == MouseButtonState.Pressed)
            {

                this.dragPending = false;

                IDataObject dataObject;
                dataObject = this.CreateDataObject(false, items);
                this.dragging = dataObject != null;
                if (dataObject != null)
                {

                    DragDropEffects effect;
                    // DoDragDrop blocks until the drop ends and returns the effect the target
                    // chose.
                    effect = DragDrop.DoDragDrop(thumbnailCtl, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                    this.dragging = false;
                    if (effect == DragDropEffects.Move)
                    {
                        System.Collections.ArrayList toDelete;
                        toDelete = new System.Collections.ArrayList();
                        // Selected items are gathered from last to first before any DeleteItem
                        // call, so the scan of items ends before deletions begin.
                        for (int i = items.Count - 1; i >= 0; i--)
                        {
                            if (items[i].Selected)
                            {
                                int result = toDelete.Add(items[i]);
                            }
                        }
                        for (int i2 = 0; i2 < toDelete.Count; i2++)
                        {
                            thumbnailCtl.DeleteItem((ImageGear.WPF.ImGearThumbnailItem)toDelete[i2]);
                        }
                        // True is returned only when a move was performed; a copy or cancelled
                        // drag falls through to false.
                        return true;
                    }
                }
            }

            return false;
        }

    }

    internal class PackedPixelUnpacker : OKE
    {
        uint bitsPerPixel;
        ImGearPixelArray packedLine, unpackedLine;
        public PackedPixelUnpacker(uint bits) { bitsPerPixel = bits; }

        ~PackedPixelUnpacker() { }

        /// <summary>
        /// Copies the source line into a fresh working buffer, unpacks it, then copies the result
        /// out; buffers are reallocated on every call.
        /// </summary>
        public override void J(ImGearPixelArray source, ImGearPixelArray destination, uint width)
        {
            AllocateLines(width);
            source.A.CopyTo(packedLine.A, 0);
            UnpackLine(width);
            unpackedLine.A.CopyTo(destination.A, 0);
        }

        private void AllocateLines(uint width)
        {

            packedLine = new ImGearPixelArray((int)width, 1, 8);
            unpackedLine = new ImGearPixelArray((int)width, 1, 8);
        }

        private void UnpackLine(uint width)
        {
            // Only 1, 2 and 4 bits per pixel are handled; for any other depth the freshly
            // allocated unpackedLine is copied out unchanged.
            if (bitsPerPixel == 1)
            {
                uint byteCount;
                // For width 10 this gives ceil(10/8) = 2 bytes, so 16 outputs are written at
                // indices 0 to 15.
                byteCount = (uint)Math.Ceiling((float)width / 8);
                int i;
                byte value;
                for (i = 0; i < byteCount; i++)
                {
                    value = (byte)packedLine[i, 0];
                    for (int bit = 0; bit < 8; bit++)
                    {
                        // The low bit lands at i*8+7, so the high bit is the leftmost pixel: 160
                        // (10100000) gives pixels 1,0,1,0,0,0,0,0.
                        unpackedLine[i * 8 + 7 - bit, 0] = (int)(value % 2 == 1 ? 1 : 0);
                        value = (byte)(value >> 1);
                    }
                }
            }
            else if (bitsPerPixel == 2)
            {
                uint byteCount;

                byteCount = (uint)Math.Ceiling((float)width / 4);
                byte value;
                for (int i = 0; i < byteCount; i++)
                {
                    value = (byte)packedLine[i, 0];
                    // Each byte holds four pixels with the top two bits first: 27 (00011011) gives
                    // pixels 0,1,2,3.
                    unpackedLine[(i * 4) + 3, 0] = (int)(value & 3);
                    unpackedLine[(i * 4) + 2, 0] = (int)(value & 12) >> 2;
                    unpackedLine[(i * 4) + 1, 0] = (int)(value & 48) >> 4;
                    unpackedLine[(i * 4), 0] = (int)(value & 192) >> 6;
                }

            }
            else if (bitsPerPixel == 4)
            {
                uint byteCount;

                byteCount = (uint)Math.Ceiling((float)width / 2);
                byte value;
                for (int i = 0; i < byteCount; i++)
                {
                    value = (byte)packedLine[i, 0];
                    // The high nibble is the left pixel: 60 gives 3 at i*2 and 12 at i*2+1.
                    unpackedLine[(i * 2) + 1, 0] = (int)(value & 15);
                    unpackedLine[(i * 2), 0] = (int)(value & 240) >> 4;
                }
            }

        }

    }
}
