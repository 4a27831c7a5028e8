/*
 * Serves the context menu of a polyline annotation. K ticks the menu item whose command parameter
 * matches the polyline's width, pen style, start head or end head. It sets the closed item
 * straight from IsClosed and hands unknown commands to the base class. L, M, N, O and S write the
 * chosen value onto the polyline, each change is followed by A.KF(true), and D returns the same
 * polyline.
 */
using System.Windows.Controls;
using ImageGear.ART;

namespace A
{
	internal class RIE : AnnotatorContextMenu
	{
		private ImGearARTPolyline polyline;

		public RIE(AnnotatorView owner, ImGearARTPolyline polyline)
			: base(owner)
		{
			this.polyline = polyline;
		}

		protected override void K(ref MenuItem menuItem)
		{
			if ((object)menuItem.Command == (object)A.SH)
			{
				int width = A.TF(menuItem.CommandParameter);
				if (width >= 0 && polyline.Width == width)
				{
					menuItem.IsChecked = true;
				}
			}
			else if ((object)menuItem.Command == A.VH)
			{
				if (menuItem.CommandParameter is ImGearARTPenStyle)
				{
					ImGearARTPenStyle penStyle = (ImGearARTPenStyle)menuItem.CommandParameter;
					if (polyline.Style == penStyle)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == (object)A.TH)
			{
				if (menuItem.CommandParameter is ImGearARTLineHeadType)
				{
					ImGearARTLineHeadType startHead = (ImGearARTLineHeadType)menuItem.CommandParameter;
					if (polyline.StartHeadType == startHead)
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
					if (polyline.EndHeadType == endHead)
					{
						menuItem.IsChecked = true;
					}
				}
			}
			else if ((object)menuItem.Command == (object)A.ZH)
			{
				// Y runs first, so the IsChecked value set below from IsClosed is the one that
				// stays; unlike the other branches, this one can also write false.
				Y(ref menuItem);
				menuItem.IsChecked = polyline.IsClosed;
			}
			else
			{
				base.K(ref menuItem);
			}
		}

		public override void L(int width)
		{
			// A negative width leaves the polyline untouched and skips A.KF.
			if (width >= 0)
			{
				polyline.Width = width;
				A.KF(true);
			}
		}

		public override void M(ImGearARTLineHeadType headType)
		{
			polyline.StartHeadType = headType;
			A.KF(true);
		}

		public override void N(ImGearARTLineHeadType headType)
		{
			polyline.EndHeadType = headType;
			A.KF(true);
		}

		public override void O(ImGearARTPenStyle penStyle)
		{
			polyline.Style = penStyle;
			A.KF(true);
		}

		public override void S(bool isClosed)
		{
			polyline.IsClosed = isClosed;
			A.KF(true);
		}

		public override ImGearARTMark D()
		{
			return polyline;
		}
	}
}
