/*
 * Moves every selected mark by the drag offset. Draw converts the first two points to image
 * coordinates and takes their difference. It lets the limiter clamp that difference against the
 * union bounds of the selection, then moves each selected mark, fires a modify event per mark and
 * redraws once. Complete does nothing.
 */
using System;
using System.Linq;

using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls
{
	class MoveAction : Action
	{
		public MoveAction(Annotator annotator, ImGearARTPage page)
			: base(annotator, page)
		{
		}

		public override void Draw(ImGearPoint[] points)
		{
			ImGearPoint[] pt = ConvertToImage(points);

			int diffX = 0;
			int diffY = 0;

			if ( pt.Length > 1 )
			{
				diffX = pt[1].X - pt[0].X;
				diffY = pt[1].Y - pt[0].Y;

				IImGearRectangle rect = SelectedMarksBounds();
				InteractionLimiter.Evaluate(rect, ref diffX, ref diffY);
			}

			if ( diffX != 0 || diffY != 0 )
			{
				foreach(ImGearARTMark mark in _page)
				{
					if ( _page.MarkIsSelected(mark) )
					{
						mark.Move(diffX, diffY);
						_annotator.FireModifyEvent(
							new ModifyMarkEventArgs(mark, ModifyReason.Move));
					}
				}

				_annotator.PageView.UpdateAnnotations(true);
			}
		}

		public override void Complete(ImGearPoint[] points)
		{
		}

		/// <summary>
		/// Union of the bounds of all selected marks, grown by joining each mark's corners; null
		/// when nothing is selected.
		/// </summary>
		private IImGearRectangle SelectedMarksBounds()
		{
			IImGearRectangle rect = null;

			foreach (ImGearARTMark mark in _page)
			{
				if ( _page.MarkIsSelected(mark) )
				{
					if ( rect != null )
					{
						rect.Join(
							new ImGearPoint(mark.Bounds.Left, mark.Bounds.Top));
						rect.Join(
							new ImGearPoint(mark.Bounds.Right, mark.Bounds.Bottom));
					}
					else
					{
						rect = new ImGearRectangle(mark.Bounds);
					}
				}
			}

			return rect;
		}
	}
}
