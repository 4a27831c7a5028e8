/*
 * Mirrors a rectangle annotation's border in its context menu. K ticks the width or pen-style item
 * equal to the border's current value and leaves other commands to the base class. L and O change
 * the border, and each change is followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class UIE : AnnotatorContextMenu
	{
		private ImGearARTRectangle rectangle;

		public UIE(AnnotatorView owner, ImGearARTRectangle rectangle)
			: base(owner)
		{
			this.rectangle = rectangle;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0)
				{
					// When the rectangle has no border, the else branch treats it as width 0 and
					// ticks only that item.
					if ((object)rectangle.Border != null)
					{
						if (rectangle.Border.Width == width)
						{
							menuItem.IsChecked = true;
						}
					}
					else if (width == 0)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if ((object)rectangle.Border != null && rectangle.Border.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else
			{
				base.K(ref menuItem);
			}
		}

		public override void L(int width)
		{
			if (width >= 0)
			{
				// L builds a missing black border of width 0 before assigning the requested width,
				// so calling it with a width of 0 on a borderless rectangle still creates a
				// border.
				if (rectangle.Border == null)
				{
					rectangle.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 0);
				}
				rectangle.Border.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			if (rectangle.Border == null)
			{
				rectangle.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1);
			}
			rectangle.Border.Style = penStyle;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return rectangle;
		}
	}
}
