/*
 * Hit-tests a popup text mark. A rectangle the size of the popup icon is centred on the converted
 * anchor, that is the mark's X and Y plus the anchor offsets. A point inside that rectangle is a
 * hit, and so is a point inside the converted Bounds while the mark is open.
 */
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class PopupTextHitTester
	{
		public PopupTextHitTester(ImGearDoublePoint point, ImGearARTPopupText mark, K parameters, G converter)
		{
			this.point = point;
			this.mark = mark;
			this.parameters = parameters;
			this.converter = converter;
		}

		public ImGearARTMarkHitTest HitTest()
		{
			IImGearPoint imGearPoint = this.converter.K(new ImGearPoint(this.mark.X + this.mark.AnchorX, this.mark.Y + this.mark.AnchorY));
			IImGearSize imGearSize = this.mark.GetPopupIconImageSize();
			ImGearRectangle imGearRectangle = new ImGearRectangle(imGearPoint.X - imGearSize.cX / 2, imGearPoint.Y - imGearSize.cY / 2, imGearSize.cX, imGearSize.cY);
			IImGearRectangle imGearRectangle2 = this.converter.K(this.mark.Bounds);
			// The point is truncated to integers, for example (12.9, 7.2) becomes (12, 7).
			ImGearPoint imGearPoint2 = new ImGearPoint((int)this.point.X, (int)this.point.Y);
			if (imGearRectangle.Contains(imGearPoint2) || (this.mark.IsOpen && imGearRectangle2.Contains(imGearPoint2)))
			{
				return ImGearARTMarkHitTest.Full;
			}
			return ImGearARTMarkHitTest.None;
		}

		private ImGearDoublePoint point;

		private ImGearARTPopupText mark;

		private K parameters;

		private G converter;
	}
}
