/*
 * Lets a context menu show and change a protractor annotation's width, pen style and precision. K
 * ticks the item whose command parameter equals the protractor's current value and passes other
 * commands to the base class. L, O and P store the chosen value, and each change is followed by
 * A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;

namespace A
{
	internal class TIE : AnnotatorContextMenu
	{
		private ImGearARTProtractor protractor;

		public TIE(AnnotatorView owner, ImGearARTProtractor protractor)
			: base(owner)
		{
			this.protractor = protractor;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0 && protractor.Width == width)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if (protractor.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.WH)
			{
				// Precision items go through A.TF like width items, and a negative result ticks
				// nothing.
				int precision = A.TF(menuItem.CommandParameter);
				if (precision >= 0 && protractor.Precision == precision)
				{
					menuItem.IsChecked = true;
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
				protractor.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			protractor.Style = penStyle;
			A.KF(true);
		}

		public override void P(int precision)
		{
			// A negative precision is ignored, so the protractor keeps its previous value.
			if (precision >= 0)
			{
				protractor.Precision = precision;
				A.KF(true);
			}
		}

		public override ImGearARTMark D()
		{
			return protractor;
		}
	}
}
