/*
 * Reflects a polygon annotation's border in its context menu and edits it. K ticks the width or
 * pen-style item that matches the polygon's border, and every other command is left to the base
 * class. L and O set that border's width or style, and each change is followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class QIE : AnnotatorContextMenu
	{
		private ImGearARTPolygon polygon;

		public QIE(AnnotatorView owner, ImGearARTPolygon polygon)
			: base(owner)
		{
			this.polygon = polygon;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0)
				{
					if ((object)polygon.Border != null)
					{
						if (polygon.Border.Width == width)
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
					// Without a border no pen-style item is ticked, unlike width, where 0 stands
					// in for a missing border.
					if ((object)polygon.Border != null && polygon.Border.Style == penStyle)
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
				if (polygon.Border == null)
				{
					polygon.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 0);
				}
				polygon.Border.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			if (polygon.Border == null)
			{
				// Setting a style on a borderless polygon first creates a black border of width 1.
				polygon.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1);
			}
			polygon.Border.Style = penStyle;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return polygon;
		}
	}
}
