/*
 * Handles the context menu of a popup text annotation. K ticks the item whose command parameter
 * matches the current border width, border pen style or orientation, and sends other commands to
 * the base class. L and O edit the border, creating a black one when none exists, and Q sets the
 * orientation. Each change is followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class XIE : AnnotatorContextMenu
	{
		private ImGearARTPopupText popupText;

		public XIE(AnnotatorView owner, ImGearARTPopupText popupText)
			: base(owner)
		{
			this.popupText = popupText;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0)
				{
					// A null border is read as width 0: only the 0 item is ticked, and no
					// pen-style item is ticked.
					if ((object)popupText.Border != null)
					{
						if (popupText.Border.Width == width)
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
					if ((object)popupText.Border != null && popupText.Border.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.XH)
			{
				if (menuItem.CommandParameter is ImGearOrientationModes)
				{
					ImGearOrientationModes orientation = (ImGearOrientationModes)menuItem.CommandParameter;
					if (popupText.Orientation == orientation)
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
				if (popupText.Border == null)
				{
					// The new border starts at width 0 and is then given the requested width; for
					// example, L(2) on a borderless popup leaves a black border of width 2.
					popupText.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 0);
				}
				popupText.Border.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			if (popupText.Border == null)
			{
				popupText.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1);
			}
			popupText.Border.Style = penStyle;
			A.KF(true);
		}

		public override void Q(ImGearOrientationModes orientation)
		{
			popupText.Orientation = orientation;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return popupText;
		}
	}
}
