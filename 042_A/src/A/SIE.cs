/*
 * Binds a poly-ruler annotation to its context menu. For width, precision, start-line length and
 * end-line length items, K reads the int from A.TF and ticks the item when it equals the ruler's
 * current value. It compares pen-style items directly and sends anything else to the base class.
 * The setter overrides copy the chosen value onto the ruler, and each change is followed by
 * A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;

namespace A
{
	internal class SIE : AnnotatorContextMenu
	{
		private ImGearARTPolyRuler polyRuler;

		public SIE(AnnotatorView owner, ImGearARTPolyRuler polyRuler)
			: base(owner)
		{
			this.polyRuler = polyRuler;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0 && polyRuler.Width == width)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if (polyRuler.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.WH)
			{
				int precision = A.TF(menuItem.CommandParameter);
				// An A.TF result of -1 is rejected before the precision is compared, so negative
				// results never tick an item.
				if (precision >= 0 && polyRuler.Precision == precision)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == (object)A.AI)
			{
				int startLength = A.TF(menuItem.CommandParameter);
				if (startLength >= 0 && polyRuler.StartLineLength == startLength)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == (object)A.BI)
			{
				int endLength = A.TF(menuItem.CommandParameter);
				if (endLength >= 0 && polyRuler.EndLineLength == endLength)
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
				polyRuler.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			polyRuler.Style = penStyle;
			A.KF(true);
		}

		public override void P(int precision)
		{
			// L and P drop negative input without touching the ruler or calling A.KF.
			if (precision >= 0)
			{
				polyRuler.Precision = precision;
				A.KF(true);
			}
		}

		public override void T(int length)
		{
			// Start and end lengths are assigned as given, with no range check here.
			polyRuler.StartLineLength = length;
			A.KF(true);
		}

		public override void U(int length)
		{
			polyRuler.EndLineLength = length;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return polyRuler;
		}
	}
}
