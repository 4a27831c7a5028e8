/*
 * Keeps a text annotation's context menu in line with its border, orientation, border shading and
 * pin. K ticks the item that equals the current border width, border pen style, orientation or pin
 * alignment. It sets the shading item from BorderShading and passes other commands to the base
 * class. The setter overrides create a missing border or pin on demand before writing to it, and
 * each change is followed by A.KF(true).
 */
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class WIE : AnnotatorContextMenu
	{
		private ImGearARTText text;

		public WIE(AnnotatorView owner, ImGearARTText text)
			: base(owner)
		{
			this.text = text;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0)
				{
					if ((object)text.Border != null)
					{
						if (text.Border.Width == width)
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
					if ((object)text.Border != null && text.Border.Style == penStyle)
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
					if (text.Orientation == orientation)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == (object)A.CI)
			{
				// Y is called first, then IsChecked is overwritten from BorderShading, so this
				// item can be set to false as well as true.
				Y(ref menuItem);
				menuItem.IsChecked = text.BorderShading;
			}
			else if ((object)menuItem.Command == A.DI)
			{
				if (menuItem.CommandParameter is ImGearARTPinAlignment)
				{
					ImGearARTPinAlignment alignment = (ImGearARTPinAlignment)menuItem.CommandParameter;
					// With no pin, no alignment item is ticked.
					if ((object)text.Pin != null && text.Pin.Alignment == alignment)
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
				if (text.Border == null)
				{
					text.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 0);
				}
				text.Border.Width = width;
				A.KF(true);
			}
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			if (text.Border == null)
			{
				// A border created only to hold a pen style gets width 1 rather than the 0 used by
				// L.
				text.Border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1);
			}
			text.Border.Style = penStyle;
			A.KF(true);
		}

		public override void Q(ImGearOrientationModes orientation)
		{
			text.Orientation = orientation;
			A.KF(true);
		}

		public override void V(bool borderShading)
		{
			text.BorderShading = borderShading;
			A.KF(true);
		}

		public override void W(ImGearARTPinAlignment alignment)
		{
			if (text.Pin == null)
			{
				// A missing pin is created with the fixed RGB colour given here before its
				// alignment is set.
				text.Pin = new ImGearARTPin((IImGearRGBQuad)new ImGearRGBQuad(200, 200, 0));
			}
			text.Pin.Alignment = alignment;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return text;
		}
	}
}
