/*
 * Ties a line annotation to its context menu. K compares each item's command parameter with the
 * line's width, start head, end head or pen style and ticks the item on a match; unknown commands
 * go to the base class. L, M, N and O set the line's own Width, head and Style properties, with no
 * border object involved, and each change is followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;

namespace A
{
	internal class PIE : AnnotatorContextMenu
	{
		private ImGearARTLine line;

		public PIE(AnnotatorView owner, ImGearARTLine line)
			: base(owner)
		{
			this.line = line;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				// Width items use the int from A.TF, and a negative result matches nothing.
				if (width >= 0 && line.Width == width)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == (object)A.TH)
			{
				if (menuItem.CommandParameter is ImGearARTLineHeadType)
				{
					ImGearARTLineHeadType startHead = (ImGearARTLineHeadType)menuItem.CommandParameter;
					if (line.StartHeadType == startHead)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == (object)A.UH)
			{
				if (menuItem.CommandParameter is ImGearARTLineHeadType)
				{
					ImGearARTLineHeadType endHead = (ImGearARTLineHeadType)menuItem.CommandParameter;
					if (line.EndHeadType == endHead)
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
					if (line.Style == penStyle)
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
			// Negative widths are ignored: the line is left unchanged and A.KF is not called.
			if (width >= 0)
			{
				line.Width = width;
				A.KF(true);
			}
		}

		public override void M(ImGearARTLineHeadType headType)
		{
			line.StartHeadType = headType;
			A.KF(true);
		}

		public override void N(ImGearARTLineHeadType headType)
		{
			line.EndHeadType = headType;
			A.KF(true);
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			line.Style = penStyle;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return line;
		}
	}
}
