/*
 * Links an image annotation to its context menu. K ticks the item whose command parameter equals
 * the image's current orientation or fit mode, and other commands fall through to the base class.
 * Q and R assign the picked value to the image before calling A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
	internal class OIE : AnnotatorContextMenu
	{
		private ImGearARTImage image;

		public OIE(AnnotatorView owner, ImGearARTImage image)
			: base(owner)
		{
			this.image = image;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == A.XH)
			{
				// The type test skips items whose parameter is not an orientation value, so they
				// stay unticked.
				if (menuItem.CommandParameter is ImGearOrientationModes)
				{
					ImGearOrientationModes orientation = (ImGearOrientationModes)menuItem.CommandParameter;
					if (image.Orientation == orientation)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.YH)
			{
				if (menuItem.CommandParameter is ImGearFitModes)
				{
					ImGearFitModes fitMode = (ImGearFitModes)menuItem.CommandParameter;
					if (image.FitMode == fitMode)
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

		public override void Q(ImGearOrientationModes orientation)
		{
			image.Orientation = orientation;
			A.KF(true);
		}

		public override void R(ImGearFitModes fitMode)
		{
			image.FitMode = fitMode;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return image;
		}
	}
}
