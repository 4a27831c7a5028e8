/*
 * Keeps orientation as one of eight modes, each mapped to a 2×2 matrix of 0 and ±1 entries, so
 * that rotating, flipping and combining become matrix products. GetMatrix turns a mode into its
 * matrix, OrientationMatrix.Multiply forms the product, and GetMode maps the product back to a
 * mode. Rotate, Flip and SetToDefault write the result through Value, so PropertyChanged fires
 * only when the mode actually changes.
 */
using System;

using Palettes;
using Resources;

namespace ImageGear.Core
{
	/// <summary>
	/// Represents an object containing set of methods for manipulating of and storing orientation values.
	/// </summary>
	public partial struct ImGearOrientation : IImGearOrientation
	{
		//matrix = | M11 M12 |
		//         | M21 M22 |

		private static OrientationMatrix MATRIXTOPLEFT = new OrientationMatrix(1, 0, 0, 1);
		/// <summary>
		/// Together with the identity above, these are all eight 2×2 matrices with one ±1 in each
		/// row and column; a product of two of them is again one of them, so GetMode can always map
		/// a Combine result back to a mode.
		/// </summary>
		private static OrientationMatrix MATRIXRIGHTTOP = new OrientationMatrix(0, -1, 1, 0);
		private static OrientationMatrix MATRIXBOTTOMRIGHT = new OrientationMatrix(-1, 0, 0, -1);
		private static OrientationMatrix MATRIXLEFTBOTTOM = new OrientationMatrix(0, 1, -1, 0);
		private static OrientationMatrix MATRIXTOPRIGHT = new OrientationMatrix(1, 0, 0, -1);
		private static OrientationMatrix MATRIXBOTTOMLEFT = new OrientationMatrix(-1, 0, 0, 1);
		private static OrientationMatrix MATRIXRIGHTBOTTOM = new OrientationMatrix(0, 1, 1, 0);
		private static OrientationMatrix MATRIXLEFTTOP = new OrientationMatrix(0, -1, -1, 0);

		/// <summary>
		/// True for the four modes whose matrices have determinant -1, that is, the ones that
		/// include a mirror.
		/// </summary>
		private Boolean IsXMajor() { return (this.mode == ImGearOrientationModes.LEFT_TOP
													 || this.mode == ImGearOrientationModes.TOP_RIGHT
													 || this.mode == ImGearOrientationModes.RIGHT_BOTTOM
													 || this.mode == ImGearOrientationModes.BOTTOM_LEFT); }

		/// <summary>
		/// True for the four modes whose matrices are anti-diagonal, meaning the row and column
		/// axes are swapped.
		/// </summary>
		private Boolean IsYMajor() { return (this.mode == ImGearOrientationModes.LEFT_TOP
													 || this.mode == ImGearOrientationModes.RIGHT_TOP
													 || this.mode == ImGearOrientationModes.RIGHT_BOTTOM
													 || this.mode == ImGearOrientationModes.LEFT_BOTTOM); }
		
		/// <summary>
		///  Rotates the imaged image.
		/// </summary>
		/// <param name="rotationValue">The one of the values which determinate the specific labels of the rotation angle.</param>
		public void Rotate(ImGearRotationValues rotationValue)
		{
			ImGearOrientation result;

			switch (rotationValue) {
				case ImGearRotationValues.VALUE_0:
					break;
				// A quarter turn and a mirror don't commute, so mirrored modes take the opposite
				// quarter turn; either branch gives the same mode as putting the rotation on the
				// left of the product. Example: TOP_LEFT times RIGHT_TOP gives RIGHT_TOP, and
				// TOP_RIGHT times LEFT_BOTTOM gives (0,1,1,0), which is RIGHT_BOTTOM.
				case ImGearRotationValues.VALUE_90:
					if (this.IsXMajor()) {
										result = ImGearOrientation.Combine(this,  new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM));
										this.Value = result.Value;
									}
									else {
										result = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP));
										this.Value = result.Value;
									}
					break;
				// BOTTOM_RIGHT is minus the identity, so it commutes with every matrix and needs
				// no branch.
				case ImGearRotationValues.VALUE_180:
					result = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_RIGHT));
					this.Value = result.Value;
					break;
				case ImGearRotationValues.VALUE_270:
					if (this.IsXMajor()) {
										result = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP));
										this.Value = result.Value;
									}
									else {
										result = ImGearOrientation.Combine(this,  new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM));
										this.Value = result.Value;
									}
					break;
				default:
					break;
			}
		}

		/// <summary>
		///  Flips the imaged image.
		/// </summary>
		/// <param name="flipMode">The mode of the flipping.</param>
		public void Flip(ImGearFlipModes flipMode)
		{
			switch (flipMode) {
				// With swapped axes the other mirror is chosen, which again equals putting the
				// flip on the left of the product; TOP_LEFT flipped horizontally becomes
				// TOP_RIGHT.
				case ImGearFlipModes.HORIZONTAL:
					if (this.IsYMajor()) {
										this.Value = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
									}
									else {
										this.Value = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
									}
					break;
				case ImGearFlipModes.VERTICAL:
					if (this.IsYMajor()) {
										this.Value = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
									}
									else {
										this.Value = ImGearOrientation.Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
									}
					break;
				default:
					break;
			}
		}

		/// <summary>
		///  Returns imaged image to the default orientation.
		/// </summary>
		public void SetToDefault()
		{
			// Goes through Value, so PropertyChanged fires only if the mode was not already
			// TOP_LEFT.
			this.Value = ImGearOrientationModes.TOP_LEFT;
		}

		/// <summary>
		/// Combines orientation1 with orientation2.
		/// </summary>
		/// <param name="orientation1">The first transformation.</param>
		/// <param name="orientation2">The second transformation.</param>
		/// <returns>The resulting transformation.</returns>
		public static ImGearOrientation Combine(IImGearOrientation orientation1, IImGearOrientation orientation2)
		{
			// The product is the matrix of orientation1 times the matrix of orientation2, and
			// order matters: RIGHT_TOP with TOP_RIGHT gives (0,1,1,0), RIGHT_BOTTOM, while
			// TOP_RIGHT with RIGHT_TOP gives (0,-1,-1,0), LEFT_TOP.
			OrientationMatrix c1 = ImGearOrientation.GetMatrix(orientation1.Value);
			OrientationMatrix c2 = ImGearOrientation.GetMatrix(orientation2.Value);
			OrientationMatrix c = OrientationMatrix.Multiply(c1, c2);
			// The new instance has no handlers, so setting Value here invokes none. Example:
			// RIGHT_TOP combined with RIGHT_TOP gives (-1,0,0,-1), BOTTOM_RIGHT.
			ImGearOrientation result = new ImGearOrientation();
			result.Value = ImGearOrientation.GetMode(c);
			return result;
		}

		/// <summary>
		/// Same product as Combine, taking the modes directly instead of IImGearOrientation
		/// objects.
		/// </summary>
		internal static ImGearOrientation CombineModes(ImGearOrientationModes o1, ImGearOrientationModes o2)
		{
			OrientationMatrix c1 = ImGearOrientation.GetMatrix(o1);
			OrientationMatrix c2 = ImGearOrientation.GetMatrix(o2);
			OrientationMatrix c = OrientationMatrix.Multiply(c1, c2);
			ImGearOrientation result = new ImGearOrientation();
			result.Value = ImGearOrientation.GetMode(c);
			return result;
		}

		/// <summary>
		/// Keeps only the rotation part of a mode, e.g. TOP_RIGHT gives VALUE_0 and LEFT_TOP gives
		/// VALUE_270; a value outside the eight cases stays VALUE_0.
		/// </summary>
		internal static ImGearRotationValues ToRotationValue(ImGearOrientationModes o)
		{
			ImGearRotationValues rotation = ImGearRotationValues.VALUE_0;

			switch (o) {
				case ImGearOrientationModes.TOP_LEFT:
					rotation = ImGearRotationValues.VALUE_0;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					rotation = ImGearRotationValues.VALUE_90;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					rotation = ImGearRotationValues.VALUE_180;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					rotation = ImGearRotationValues.VALUE_270;
					break;
				case ImGearOrientationModes.LEFT_TOP:
					rotation = ImGearRotationValues.VALUE_270;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					rotation = ImGearRotationValues.VALUE_90;
					break;
				case ImGearOrientationModes.TOP_RIGHT:
					rotation = ImGearRotationValues.VALUE_0;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					rotation = ImGearRotationValues.VALUE_180;
					break;
				default:
					break;
			}

			return rotation;
		}

		private static OrientationMatrix GetMatrix(ImGearOrientationModes o)
		{
			switch (o) {
				case ImGearOrientationModes.TOP_LEFT:
					return ImGearOrientation.MATRIXTOPLEFT;
				case ImGearOrientationModes.RIGHT_TOP:
					return ImGearOrientation.MATRIXRIGHTTOP;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					return ImGearOrientation.MATRIXBOTTOMRIGHT;
				case ImGearOrientationModes.LEFT_BOTTOM:
					return ImGearOrientation.MATRIXLEFTBOTTOM;
				case ImGearOrientationModes.TOP_RIGHT:
					return ImGearOrientation.MATRIXTOPRIGHT;
				case ImGearOrientationModes.BOTTOM_LEFT:
					return ImGearOrientation.MATRIXBOTTOMLEFT;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					return ImGearOrientation.MATRIXRIGHTBOTTOM;
				case ImGearOrientationModes.LEFT_TOP:
					return ImGearOrientation.MATRIXLEFTTOP;
				default:
					// An unknown mode is reported with its numeric value; the return below gives
					// the method a value on every path.
					ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, ResourceStrings.strError(), (int) o);
          return ImGearOrientation.MATRIXTOPLEFT;
			}
		}

		private static ImGearOrientationModes GetMode(OrientationMatrix c)
		{
			if (c.Equals(ImGearOrientation.MATRIXTOPLEFT)) {
				return ImGearOrientationModes.TOP_LEFT;
			}
			if (c.Equals(ImGearOrientation.MATRIXRIGHTTOP)) {
				return ImGearOrientationModes.RIGHT_TOP;
			}
			if (c.Equals(ImGearOrientation.MATRIXBOTTOMRIGHT)) {
				return ImGearOrientationModes.BOTTOM_RIGHT;
			}
			if (c.Equals(ImGearOrientation.MATRIXLEFTBOTTOM)) {
				return ImGearOrientationModes.LEFT_BOTTOM;
			}
			if (c.Equals(ImGearOrientation.MATRIXTOPRIGHT)) {
				return ImGearOrientationModes.TOP_RIGHT;
			}
			if (c.Equals(ImGearOrientation.MATRIXBOTTOMLEFT)) {
				return ImGearOrientationModes.BOTTOM_LEFT;
			}
			if (c.Equals(ImGearOrientation.MATRIXRIGHTBOTTOM)) {
				return ImGearOrientationModes.RIGHT_BOTTOM;
			}
			if (c.Equals(ImGearOrientation.MATRIXLEFTTOP)) {
				return ImGearOrientationModes.LEFT_TOP;
			}

			// Reached only for a matrix outside the eight, which no product of GetMatrix results
			// can produce.
			ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, ResourceStrings.strError());
			return ImGearOrientationModes.TOP_LEFT;
		}
	}
}
