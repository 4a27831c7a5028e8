/*
 * Rearranges and XORs the samples inside a rectangle of a DIB using a character pattern. The
 * constructor fixes the rectangle; ApplyForward and ApplyReverse then call PrepareWorkingDib, four
 * Shift passes around one XorRows pass, and RestoreWorkingDib, in that order. dib, rect, savedDib
 * and savedRect are shared state: for a DibBitmap, Prepare swaps dib for an 8-bit gray copy of the
 * rectangle's rows and rebases rect, and Restore writes those rows back and swaps both fields
 * back. Each Shift pass regroups every row or column with Interleave and rotates it with Rotate,
 * by amounts taken from the pattern's character codes.
 */
using System;
using Annotations.Model;
using ImageGear.Core;

namespace Imaging {

	/// <summary>
	/// Shifts and interleaves the samples of a DIB region, row by row and column by column, driven by a pattern string.
	/// </summary>
	internal class PixelShifter {

		/// <summary>
		/// Rows processes each scanline of the rectangle across its width; Columns processes each
		/// pixel column down its height.
		/// </summary>
		public enum ShiftAxis {
			Columns,
			Rows
		}

		/// <summary>
		/// Forward gathers then rotates right; Backward rotates left then scatters, reversing those
		/// two stages.
		/// </summary>
		public enum ShiftDirection {
			Forward,
			Backward
		}

        private ImGearDIB dib;
        private string pattern;
        private ImGearRectangle rect;
        /// <summary>
        /// Set by PrepareWorkingDib only for a DibBitmap; non-null tells RestoreWorkingDib to copy
        /// back.
        /// </summary>
        private ImGearDIB savedDib;
        /// <summary>
        /// Rectangle in the original DIB's coordinates while rect is rebased onto the working copy.
        /// </summary>
        private ImGearRectangle savedRect;

		/// <summary>
		/// For each row or column of the rectangle, copies its samples out, applies Interleave and
		/// Rotate, and writes them back in place.
		/// </summary>
		private void Shift(ShiftAxis axis, ShiftDirection direction) {
	        int scanline, pixel, shift;
	        int pixcount; /* number of samples in a row or column */
	        // shift is the integer mean of the pattern's character codes, used as the Interleave
	        // stride; for the pattern "AB" it is (65 + 66) / 2 = 65. An empty pattern, or a mean
	        // of 0, throws DivideByZeroException below.
	        for (shift = 0, pixel = 0; pixel < pattern.Length; ++pixel) {
		        shift += pattern[pixel];
	        }
	        shift /= pattern.Length;

	        int shiftquo, shiftrem, rot;
	        if (axis == ShiftAxis.Rows) {
		        // Counts samples, not pixels: a 10-pixel row with 3 channels gives 30, which with
		        // stride 4 splits into quotient 7 and remainder 2.
		        pixcount = this.rect.Width * this.dib.ChannelCount;

		        shiftquo = pixcount / shift;
		        shiftrem = pixcount % shift;

		        for (scanline = this.rect.Top; scanline <= this.rect.Bottom; ++scanline) {
			        if (direction == ShiftDirection.Backward) {
				        ImGearPixelArray graysamples = this.dib.GetRowCopy(this.rect.Left, scanline, this.rect.Width);
				        ImGearPixelArray outputsamples = new ImGearPixelArray(graysamples.PixelCount, graysamples.ChannelCount, this.dib.BitsPerChannel);
				        // The rotation amount is the code of the pattern character at scanline
				        // modulo pattern length, so consecutive lines rotate by different amounts.
				        rot = this.pattern[scanline % this.pattern.Length];
				        this.Rotate(outputsamples, graysamples, rot);
				        this.Interleave(outputsamples, graysamples, shiftrem, shiftquo, shift, direction);
				        this.dib.UpdateRowFrom(this.rect.Left, scanline, graysamples);
			        }
			        else {
				        // Forward gathers into outputsamples, then rotates them right by the
				        // character code back into graysamples, which is written to the DIB.
				        ImGearPixelArray graysamples = this.dib.GetRowCopy(this.rect.Left, scanline, this.rect.Width);
				        ImGearPixelArray outputsamples = new ImGearPixelArray(graysamples.PixelCount, graysamples.ChannelCount, this.dib.BitsPerChannel);
				        this.Interleave(graysamples, outputsamples, shiftrem, shiftquo, shift, direction);
				        // Negating selects Rotate's right-rotation branch; the backward branch
				        // passes the positive code for the matching left rotation.
				        rot = -this.pattern[scanline % this.pattern.Length];
				        this.Rotate(graysamples, outputsamples, rot);
				        this.dib.UpdateRowFrom(this.rect.Left, scanline, graysamples);
			        }
		        }
	        }
	        else {
		        // Columns use height times channel count as their sample count.
		        pixcount = this.rect.Height * this.dib.ChannelCount;

		        shiftquo = pixcount / shift;
		        shiftrem = pixcount % shift;

		        // Column positions run from rect.Left to rect.Right inclusive, and the column
		        // index, not the offset inside the rectangle, picks the pattern character.
		        for (pixel = this.rect.Left; pixel <= this.rect.Right; ++pixel) {
			        if (direction == ShiftDirection.Backward) {
				        ImGearPixelArray graysamples = this.dib.GetColumnCopy(pixel, this.rect.Top, this.rect.Height);
				        ImGearPixelArray outputsamples = new ImGearPixelArray(graysamples.PixelCount, graysamples.ChannelCount, this.dib.BitsPerChannel);
				        rot = this.pattern[pixel % this.pattern.Length];
				        this.Rotate(outputsamples, graysamples, rot);
				        this.Interleave(outputsamples, graysamples, shiftrem, shiftquo, shift, direction);
				        this.dib.UpdateColumnFrom(pixel, this.rect.Top, graysamples);
			        }
			        else {
				        ImGearPixelArray graysamples = this.dib.GetColumnCopy(pixel, this.rect.Top, this.rect.Height);
				        ImGearPixelArray outputsamples = new ImGearPixelArray(graysamples.PixelCount, graysamples.ChannelCount, this.dib.BitsPerChannel);
				        this.Interleave(graysamples, outputsamples, shiftrem, shiftquo, shift, direction);
				        rot = -this.pattern[pixel % this.pattern.Length];
				        this.Rotate(graysamples, outputsamples, rot);
				        this.dib.UpdateColumnFrom(pixel, this.rect.Top, graysamples);
			        }
		        }
	        }
        }

		/// <summary>
		/// XORs each sample with the pattern's character codes in turn, restarting at the first
		/// character after the last; the byte cast keeps only a code's low 8 bits. XOR with the
		/// same sequence twice restores the samples, so forward and reverse share XorRows.
		/// </summary>
		private void XorRow(byte[] samples) {
	        int pixel, bit;
	        byte rot;

	        // Each row restarts the pattern at character 0, so the same column gets the same code
	        // in every row.
	        int pixcount = rect.Width * dib.ChannelCount;
	        for (pixel = 0, bit = 0; pixel < pixcount; ++pixel) {
		        if (bit >= pattern.Length)
			        bit -= pattern.Length;
		        rot = (byte) pattern[bit];
		        samples[pixel] ^= rot;
		        ++bit;
	        }
        }

        private void XorRow(short[] samples) {
	        int pixel, bit;
	        short rot;

	        int pixcount = this.rect.Width * this.dib.ChannelCount;
	        for (pixel = 0, bit = 0; pixel < pixcount; ++pixel) {
		        if (bit >= this.pattern.Length) {
			        bit -= this.pattern.Length;
		        }
		        rot = (short) this.pattern[bit];
		        samples[pixel] ^= rot;
		        ++bit;
	        }
        }

        private void XorRow(int[] samples) {
	        int pixel, bit, rot;

	        int pixcount = this.rect.Width * this.dib.ChannelCount;
	        for (pixel = 0, bit = 0; pixel < pixcount; ++pixel)	{
		        if (bit >= this.pattern.Length) {
			        bit -= this.pattern.Length;
		        }
		        rot = this.pattern[bit];
		        samples[pixel] ^= rot;
		        ++bit;
	        }
        }

		/// <summary>
		/// Picks the overload by the row array's element type; any other element type is written
		/// back unchanged.
		/// </summary>
		private void XorRows() {
	        int scanline;
	        for (scanline = rect.Top; scanline <= rect.Bottom; scanline++) {
		        ImGearPixelArray dibline = dib.GetRowCopy(rect.Left, scanline, rect.Width);
		        System.Type componentType = dibline.Data.GetType().GetElementType();
		        if (componentType == typeof(byte)) {
			        XorRow((byte[]) dibline.Data);
		        }
		        else if (componentType == typeof(short)) {
			        XorRow((short[]) dibline.Data);
		        }
		        else if (componentType == typeof(int)) {
			        XorRow((int[]) dibline.Data);
		        }

		        dib.UpdateRowFrom(rect.Left, scanline, dibline);
	        }
        }

		/// <summary>
		/// A positive amount rotates left, target[i] = source[(i + amount) % count], so count 5 and
		/// amount 2 give s2, s3, s4, s0, s1. A negative amount rotates right by the same distance,
		/// target[(i - amount) % count] = source[i], undoing that left rotation. Zero writes
		/// nothing to target. target and source must be different arrays.
		/// </summary>
		private void Rotate(byte[] target, byte[] source, int count, int amount) {
	        int bit1, bit2;

	        if (amount > 0) {
		        // bit2 starts below count, so one subtraction per step is enough to wrap it.
		        for (bit1 = 0, bit2 = amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit1] = source[bit2];
			        ++bit2;
		        }

		        return;
	        }

	        if (amount < 0) {
		        for (bit1 = 0, bit2 = -amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit2] = source[bit1];
			        ++bit2;
		        }
	        }
        }

        private void Rotate(short[] target, short[] source, int count, int amount) {
	        int bit1, bit2;

	        if (amount > 0) {
		        for (bit1 = 0, bit2 = amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit1] = source[bit2];
			        ++bit2;
		        }

		        return;
	        }

	        if (amount < 0) {
		        for (bit1 = 0, bit2 = -amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit2] = source[bit1];
			        ++bit2;
		        }
	        }
        }

        private void Rotate(int[] target, int[] source, int count, int amount) {
	        int bit1, bit2;

	        if (amount > 0) {
		        for (bit1 = 0, bit2 = amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit1] = source[bit2];
			        ++bit2;
		        }

		        return;
	        }

	        if (amount < 0) {
		        for (bit1 = 0, bit2 = -amount % count; bit1 < count; ++bit1) {
			        if (bit2 >= count) {
				        bit2 -= count;
			        }
			        target[bit2] = source[bit1];
			        ++bit2;
		        }
	        }
        }

		/// <summary>
		/// Rotates the whole row or column as one flat run of PixelCount times ChannelCount
		/// samples; source and target must share the element type.
		/// </summary>
		private void Rotate(ImGearPixelArray target, ImGearPixelArray source, int amount) {
	        int pixelCount = target.PixelCount * target.ChannelCount;
	        System.Type componentType = target.Data.GetType().GetElementType();
	        if (componentType == typeof(byte)) {
		        Rotate((byte[]) target.Data, (byte[]) source.Data, pixelCount, amount);
	        }
	        else if (componentType == typeof(short)) {
		        Rotate((short[]) target.Data, (short[]) source.Data, pixelCount, amount);
	        }
	        else if (componentType == typeof(int)) {
		        Rotate((int[]) target.Data, (int[]) source.Data, pixelCount, amount);
	        }
        }

        /// <summary>
        /// Forward gathers: for each start offset 0 to stride-1 it copies every stride-th sample
        /// from source into the next slot of target; Backward scatters the same positions back. The
        /// first remainder offsets take quotient+1 samples and the rest quotient, covering all
        /// quotient*stride+remainder samples once. With 10 samples and stride 4 (quotient 2,
        /// remainder 2) forward output is s0, s4, s8, s1, s5, s9, s2, s6, s3, s7.
        /// </summary>
        private void Interleave(byte[] source, byte[] target, int remainder, int quotient, int stride, ShiftDirection direction) {
	        int index1 = 0;

	        for (int index2 = 0; index2 < remainder; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }

	        for (int index2 = remainder; index2 < stride; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }
        }

        private void Interleave(short[] source, short[] target, int remainder, int quotient, int stride, ShiftDirection direction) {
	        int index1 = 0;

	        for (int index2 = 0; index2 < remainder; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }

	        for (int index2 = remainder; index2 < stride; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }
        }

        private void Interleave(int[] source, int[] target, int remainder, int quotient, int stride, ShiftDirection direction) {
	        int index1 = 0;

	        for (int index2 = 0; index2 < remainder; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex <= quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }

	        for (int index2 = remainder; index2 < stride; index2++) {
		        int shiftIndex = index2;

		        if (direction == ShiftDirection.Forward) {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[index1] = source[shiftIndex];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
		        else {
			        for (int columnIndex = 0; columnIndex < quotient; columnIndex++) {
				        target[shiftIndex] = source[index1];
				        index1++;
				        shiftIndex += stride;
			        }
		        }
	        }
        }

		/// <summary>
		/// Dispatches on source's element type; arrays of other types are left as they are.
		/// </summary>
		private void Interleave(ImGearPixelArray source, ImGearPixelArray target, int remainder, int quotient, int stride, ShiftDirection direction) {
	        System.Type componentType = source.Data.GetType().GetElementType();
	        if (componentType == typeof(byte)) {
		        Interleave((byte[]) source.Data, (byte[]) target.Data, remainder, quotient, stride, direction);
	        }
	        else if (componentType == typeof(short)) {
		        Interleave((short[]) source.Data, (short[]) target.Data, remainder, quotient, stride, direction);
	        }
	        else if (componentType == typeof(int)) {
		        Interleave((int[]) source.Data, (int[]) target.Data, remainder, quotient, stride, direction);
	        }
        }

		/// <param name="dib"> This is the raster DIB representing the image to process. </param>
		/// <param name="pattern"> The pattern string that drives the shifts. </param>
		/// <param name="rect"> This is an ImGearRectangle defining the part of the image
		///                 to process.  An empty rectangle results
		///                 in processing of the entire image. </param>
		public PixelShifter(ImGearDIB dib, string pattern, ImGearRectangle rect) {
	        this.dib = dib;
	        this.pattern = pattern;
	        this.rect = rect;

	        // An empty rectangle expands to the whole image, 0 to Width-1 and 0 to Height-1;
	        // otherwise reversed edges are swapped and each edge is clamped into the image, so
	        // Left -5 and Right 2000 on a 1000-pixel width become 0 and 999.
	        if (rect.IsEmpty()) {
		        this.rect.Left = this.rect.Top = 0;
		        this.rect.Right = this.dib.Width - 1;
		        this.rect.Bottom = this.dib.Height - 1;
	        }
	        else {
		        int tmp;
		        if (this.rect.Left > this.rect.Right) {
			        tmp = this.rect.Left;
			        this.rect.Left = this.rect.Right;
			        this.rect.Right = tmp;
		        }
		        if (this.rect.Top > this.rect.Bottom) {
			        tmp = this.rect.Top;
			        this.rect.Top = this.rect.Bottom;
			        this.rect.Bottom = tmp;
		        }
        
		        if (this.rect.Left < 0) {
			        this.rect.Left = 0;
		        }
		        if (this.rect.Left >= dib.Width) {
			        this.rect.Left = dib.Width - 1;
		        }
		        if (this.rect.Top < 0) {
			        this.rect.Top = 0;
		        }
		        if (this.rect.Top >= dib.Height) {
			        this.rect.Top = dib.Height - 1;
		        }

		        if (this.rect.Right < 0) {
			        this.rect.Right = 0;
		        }
		        if (this.rect.Right >= dib.Width) {
			        this.rect.Right = dib.Width - 1;
		        }
		        if (this.rect.Bottom < 0) {
			        this.rect.Bottom = 0;
		        }
		        if (this.rect.Bottom >= dib.Height) {
			        this.rect.Bottom = dib.Height - 1;
		        }

		        savedRect = this.rect;
	        }
        }

		/// <summary>
		/// Only a DibBitmap is swapped; other DIBs are shifted in place. The working copy is full
		/// image width but only the rectangle's height, holds one 8-bit gray channel, and its row i
		/// holds original row rect.Top + i.
		/// </summary>
		private void PrepareWorkingDib() {
	        if (this.dib is DibBitmap) {
		        this.savedDib = this.dib;

		        int[] sbit = new int[] {8};

		        AlignedDib newdib = new AlignedDib(this.dib.Width, this.rect.Height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), sbit, true);

		        for (int scanline = 0; scanline < this.rect.Height; ++scanline) {
			        System.Array.Copy(this.savedDib.GetRowCopy(0, scanline + this.rect.Top, newdib.Width).Data, 0, newdib.Pixels, newdib.GetRowOffset(scanline), newdib.Width);
			        this.dib = newdib;
		        }

		        // The original rectangle is saved before rebasing; Top becomes 0 and Bottom
		        // Height-1, while Left and Right stay, since the working copy keeps the full
		        // width.
		        this.savedRect = this.rect;
		        this.rect.Bottom = this.rect.Height - 1;
		        this.rect.Top = 0;
	        }
        }

        /// <summary>
        /// rect is restored first so Height and Top address the original rows; every working row is
        /// written back at its original scanline before dib is swapped back.
        /// </summary>
        private void RestoreWorkingDib() {
	        if (this.savedDib != null) {
		        this.rect = this.savedRect;
		        for (int scanline = 0; scanline < this.rect.Height; ++scanline) {
			        ImGearPixelArray dibline = this.dib.GetRowCopy(0, scanline, this.dib.Width);
			        this.savedDib.UpdateRowFrom(0, scanline + this.rect.Top, dibline);
		        }

		        this.dib = this.savedDib;
	        }
        }

        /// <summary>
        /// Columns then rows, XOR, then columns then rows again; ApplyReverse runs backward shifts
        /// in the mirrored order, rows before columns, around the same XorRows.
        /// </summary>
        public ImGearDIB ApplyForward() {
	        this.PrepareWorkingDib();
	        Shift(ShiftAxis.Columns, ShiftDirection.Forward);
	        Shift(ShiftAxis.Rows, ShiftDirection.Forward);
	        this.XorRows();
	        Shift(ShiftAxis.Columns, ShiftDirection.Forward);
	        Shift(ShiftAxis.Rows, ShiftDirection.Forward);
	        this.RestoreWorkingDib();
	        return this.dib;
        }

        public ImGearDIB ApplyReverse() {
	        this.PrepareWorkingDib();
	        Shift(ShiftAxis.Rows, ShiftDirection.Backward);
	        Shift(ShiftAxis.Columns, ShiftDirection.Backward);
	        this.XorRows();
	        Shift(ShiftAxis.Rows, ShiftDirection.Backward);
	        Shift(ShiftAxis.Columns, ShiftDirection.Backward);
	        this.RestoreWorkingDib();
	        return this.dib;
        }
    }
}
