/*
 * Tracks an image's orientation as one of eight modes and updates it under rotation and flipping.
 * Each mode maps to a fixed 2x2 matrix with 0 and ±1 entries. Rotate and Flip pick an operand
 * mode, multiply the current matrix by the operand's matrix through Combine, and map the product
 * back to a mode. The result is written through Value, which raises PropertyChanged only when the
 * mode really changes. The static helpers do the same mode arithmetic for callers that hold only
 * enum values.
 */
using System;
using System.ComponentModel;
using ImageGear.Core;
using Palettes;
using Resources;

namespace HistoryActions
{
	internal class ImageOrientation : IImGearOrientation, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies nothing and does nothing when no handler is attached, so setting Value is cheap
		/// with no listeners.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ImGearOrientationModes Value
		{
			get
			{
				return mode;
			}
			set
			{
				// Assigning the current mode again raises no event, so repeated SetToDefault calls
				// on a TOP_LEFT orientation stay silent.
				if (mode != value)
				{
					mode = value;
					RaisePropertyChanged(ResourceStrings.bS());
				}
			}
		}

		/// <summary>
		/// True for the four modes whose matrices are not plain rotations; Rotate uses it to choose
		/// its operand.
		/// </summary>
		private bool IsMirrored()
		{
			return Value == ImGearOrientationModes.LEFT_TOP || Value == ImGearOrientationModes.TOP_RIGHT || Value == ImGearOrientationModes.RIGHT_BOTTOM || Value == ImGearOrientationModes.BOTTOM_LEFT;
		}

		/// <summary>
		/// True for the four modes whose matrix has its nonzero entries off the main diagonal; Flip
		/// uses it to choose its operand.
		/// </summary>
		private bool IsTransposed()
		{
			return Value == ImGearOrientationModes.LEFT_TOP || Value == ImGearOrientationModes.RIGHT_TOP || Value == ImGearOrientationModes.RIGHT_BOTTOM || Value == ImGearOrientationModes.LEFT_BOTTOM;
		}

		public ImageOrientation(ImGearOrientationModes orientationMode)
		{
			mode = orientationMode;
		}

		public void Rotate(ImGearRotationValues rotationValue)
		{
			// Rotation values outside the three cases, VALUE_0 included, leave the mode and event
			// untouched.
			switch (rotationValue)
			{
			case ImGearRotationValues.VALUE_90:
				// For mirrored modes the 90 and 270 operands are swapped (LEFT_BOTTOM here,
				// RIGHT_TOP in the other branch).
				if (IsMirrored())
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM)).Value;
				}
				else
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP)).Value;
				}
				break;
			case ImGearRotationValues.VALUE_180:
				// The BOTTOM_RIGHT matrix is the negated identity, so the product is the current
				// matrix negated and needs no mirror test.
				Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_RIGHT)).Value;
				break;
			case ImGearRotationValues.VALUE_270:
				if (IsMirrored())
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP)).Value;
				}
				else
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM)).Value;
				}
				break;
			}
		}

		public void Flip(ImGearFlipModes flipMode)
		{
			switch (flipMode)
			{
			case ImGearFlipModes.HORIZONTAL:
				// For transposed modes the horizontal and vertical operands swap, so a flip acts
				// on the displayed axes rather than the stored ones.
				if (IsTransposed())
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
				}
				else
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
				}
				break;
			case ImGearFlipModes.VERTICAL:
				if (IsTransposed())
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
				}
				else
				{
					Value = Combine(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
				}
				break;
			}
		}

		public void SetToDefault()
		{
			Value = ImGearOrientationModes.TOP_LEFT;
		}

		/// <summary>
		/// Operands are multiplied in the order given, first then second; a new object is returned
		/// and neither argument changes.
		/// </summary>
		public static ImGearOrientation Combine(IImGearOrientation first, IImGearOrientation second)
		{
			OrientationMatrix firstMatrix = ModeToMatrix(first.Value);
			OrientationMatrix secondMatrix = ModeToMatrix(second.Value);
			OrientationMatrix product = OrientationMatrix.Multiply(firstMatrix, secondMatrix);
			return new ImGearOrientation { Value = MatrixToMode(product) };
		}

		internal static ImGearOrientation CombineModes(ImGearOrientationModes first, ImGearOrientationModes second)
		{
			OrientationMatrix firstMatrix = ModeToMatrix(first);
			OrientationMatrix secondMatrix = ModeToMatrix(second);
			OrientationMatrix product = OrientationMatrix.Multiply(firstMatrix, secondMatrix);
			return new ImGearOrientation { Value = MatrixToMode(product) };
		}

		/// <summary>
		/// Reduces a mode to a rotation only, dropping any mirroring: LEFT_TOP gives 270,
		/// RIGHT_BOTTOM 90, and TOP_RIGHT and BOTTOM_LEFT give 0. Values outside the enum fall
		/// through to VALUE_0.
		/// </summary>
		internal static ImGearRotationValues ModeToRotation(ImGearOrientationModes orientationMode)
		{
			ImGearRotationValues result = ImGearRotationValues.VALUE_0;
			switch (orientationMode)
			{
			case ImGearOrientationModes.TOP_LEFT:
				result = ImGearRotationValues.VALUE_0;
				break;
			case ImGearOrientationModes.RIGHT_TOP:
				result = ImGearRotationValues.VALUE_90;
				break;
			case ImGearOrientationModes.BOTTOM_RIGHT:
				result = ImGearRotationValues.VALUE_180;
				break;
			case ImGearOrientationModes.LEFT_BOTTOM:
				result = ImGearRotationValues.VALUE_270;
				break;
			case ImGearOrientationModes.LEFT_TOP:
				result = ImGearRotationValues.VALUE_270;
				break;
			case ImGearOrientationModes.RIGHT_BOTTOM:
				result = ImGearRotationValues.VALUE_90;
				break;
			case ImGearOrientationModes.TOP_RIGHT:
				result = ImGearRotationValues.VALUE_0;
				break;
			case ImGearOrientationModes.BOTTOM_LEFT:
				result = ImGearRotationValues.VALUE_0;
				break;
			}
			return result;
		}

		private static OrientationMatrix ModeToMatrix(ImGearOrientationModes orientationMode)
		{
			switch (orientationMode)
			{
			case ImGearOrientationModes.TOP_LEFT:
				return topLeftMatrix;
			case ImGearOrientationModes.RIGHT_TOP:
				return rightTopMatrix;
			case ImGearOrientationModes.BOTTOM_RIGHT:
				return bottomRightMatrix;
			case ImGearOrientationModes.LEFT_BOTTOM:
				return leftBottomMatrix;
			case ImGearOrientationModes.TOP_RIGHT:
				return topRightMatrix;
			case ImGearOrientationModes.BOTTOM_LEFT:
				return bottomLeftMatrix;
			case ImGearOrientationModes.RIGHT_BOTTOM:
				return rightBottomMatrix;
			case ImGearOrientationModes.LEFT_TOP:
				return leftTopMatrix;
			default:
				// An undefined mode is reported with its integer value; the return below keeps
				// every path returning a matrix.
				ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, ResourceStrings.rJ(), (int)orientationMode);
				return topLeftMatrix;
			}
		}

		/// <summary>
		/// Compares the product against the eight stored matrices in turn; a matrix matching none
		/// of them is reported as an error.
		/// </summary>
		private static ImGearOrientationModes MatrixToMode(OrientationMatrix matrix)
		{
			if (matrix.Equals(topLeftMatrix))
			{
				return ImGearOrientationModes.TOP_LEFT;
			}
			if (matrix.Equals(rightTopMatrix))
			{
				return ImGearOrientationModes.RIGHT_TOP;
			}
			if (matrix.Equals(bottomRightMatrix))
			{
				return ImGearOrientationModes.BOTTOM_RIGHT;
			}
			if (matrix.Equals(leftBottomMatrix))
			{
				return ImGearOrientationModes.LEFT_BOTTOM;
			}
			if (matrix.Equals(topRightMatrix))
			{
				return ImGearOrientationModes.TOP_RIGHT;
			}
			if (matrix.Equals(bottomLeftMatrix))
			{
				return ImGearOrientationModes.BOTTOM_LEFT;
			}
			if (matrix.Equals(rightBottomMatrix))
			{
				return ImGearOrientationModes.RIGHT_BOTTOM;
			}
			if (matrix.Equals(leftTopMatrix))
			{
				return ImGearOrientationModes.LEFT_TOP;
			}
			ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, ResourceStrings.rJ());
			return ImGearOrientationModes.TOP_LEFT;
		}

		private ImGearOrientationModes mode;

		/// <summary>
		/// Identity; bottomRightMatrix is its negation.
		/// </summary>
		private static OrientationMatrix topLeftMatrix = new OrientationMatrix(1, 0, 0, 1);

		/// <summary>
		/// leftBottomMatrix holds these same entries negated.
		/// </summary>
		private static OrientationMatrix rightTopMatrix = new OrientationMatrix(0, -1, 1, 0);

		private static OrientationMatrix bottomRightMatrix = new OrientationMatrix(-1, 0, 0, -1);

		private static OrientationMatrix leftBottomMatrix = new OrientationMatrix(0, 1, -1, 0);

		/// <summary>
		/// bottomLeftMatrix holds these same entries negated.
		/// </summary>
		private static OrientationMatrix topRightMatrix = new OrientationMatrix(1, 0, 0, -1);

		private static OrientationMatrix bottomLeftMatrix = new OrientationMatrix(-1, 0, 0, 1);

		/// <summary>
		/// leftTopMatrix holds these same entries negated.
		/// </summary>
		private static OrientationMatrix rightBottomMatrix = new OrientationMatrix(0, 1, 1, 0);

		private static OrientationMatrix leftTopMatrix = new OrientationMatrix(0, -1, -1, 0);
	}
}
