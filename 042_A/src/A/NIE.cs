/*
 * Keeps an ellipse annotation's context menu in step with the ellipse. K ticks a menu item when
 * its command parameter equals the current border width or pen style, and passes other commands to
 * the base class. L and O write a chosen width or style onto the ellipse, and each change is
 * followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
	internal class NIE : AnnotatorContextMenu
	{
		private ImGearARTEllipse ellipse;

		public NIE(AnnotatorView owner, ImGearARTEllipse ellipse)
			: base(owner)
		{
			this.ellipse = ellipse;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0)
				{
					if ((object)ellipse.Border != null)
					{
						if (ellipse.Border.Width == width)
						{
							menuItem.IsChecked = true;
						}
					}
					else if (width == 0)
					{
						// A missing border counts as width 0, so only that item is ticked.
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if ((object)ellipse.Border != null && ellipse.Border.Style == penStyle)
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
				if (ellipse.Border == null)
				{
					// A border is created on demand in black; its width of 0 is replaced on the
					// next line.
					ellipse.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 0);
				}
				ellipse.Border.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			if (ellipse.Border == null)
			{
				ellipse.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1);
			}
			ellipse.Border.Style = penStyle;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return ellipse;
		}
	}
}
