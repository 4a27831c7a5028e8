/*
 * Connects a ruler annotation to its context menu. For width, precision, start-length and
 * end-length items, K turns the command parameter into an int with A.TF and ticks the item when it
 * equals the ruler's value. It matches pen-style items by value and defers other commands to the
 * base class. L, O, P, T and U write the picked value to the ruler, and each change is followed by
 * A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;

namespace A
{
	internal class VIE : AnnotatorContextMenu
	{
		private ImGearARTRuler ruler;

		public VIE(AnnotatorView owner, ImGearARTRuler ruler)
			: base(owner)
		{
			this.ruler = ruler;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0 && ruler.Width == width)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if (ruler.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == (object)A.WH)
			{
				int precision = A.TF(menuItem.CommandParameter);
				if (precision >= 0 && ruler.Precision == precision)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == (object)A.AI)
			{
				int startLength = A.TF(menuItem.CommandParameter);
				// A start length of 5 ticks only the item whose parameter yields 5; negative
				// results are never ticked.
				if (startLength >= 0 && ruler.StartLineLength == startLength)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == (object)A.BI)
			{
				int endLength = A.TF(menuItem.CommandParameter);
				if (endLength >= 0 && ruler.EndLineLength == endLength)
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
			// The width and precision setters ignore negative input, whereas T and U accept any
			// int.
			if (width >= 0)
			{
				ruler.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			ruler.Style = penStyle;
			A.KF(true);
		}

		public override void P(int precision)
		{
			if (precision >= 0)
			{
				ruler.Precision = precision;
				A.KF(true);
			}
		}

		public override void T(int length)
		{
			ruler.StartLineLength = length;
			A.KF(true);
		}

		public override void U(int length)
		{
			ruler.EndLineLength = length;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return ruler;
		}
	}
}
