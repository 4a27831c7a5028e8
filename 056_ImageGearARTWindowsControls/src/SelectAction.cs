using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace ImageGear.ART.Windows.Controls
{
	/// <summary>
	/// Owns one overlay canvas that holds the rubber-band rectangle; the canvas is attached to the
	/// page view only while a selection is being dragged.
	/// </summary>
	internal class WpfSelector
	{
		private System.Windows.Media.Color _color;

		// this canvas will be put into the page view canvas and will keep the selection rectangle
		private Canvas _content = new Canvas();

		public WpfSelector(AnnotatorSettings settings)
		{
			// Only RGB is taken from SelectorColor; its own alpha is replaced by SelectorOpacity,
			// so a translucent SelectorColor does not change the rectangle.
			_color = System.Windows.Media.Color.FromArgb(settings.SelectorOpacity, settings.SelectorColor.R, settings.SelectorColor.G, settings.SelectorColor.B);
		}

		/// <summary>
		/// Points are in page view coordinates; only the first two are used, as opposite corners of
		/// the rectangle.
		/// </summary>
		public void Draw(ImageGear.Windows.Controls.PageView pageView, ImGearPoint[] points)
		{
			if (pageView == null || pageView.Canvas == null)
				return;

			// put the content canvas into the page view canvas if necessary
			if (!pageView.Canvas.Children.Contains(_content))
				pageView.Canvas.Children.Add(_content);

			// clear everything
			_content.Children.Clear();

			// draw selector
			drawSelector(points);
		}

		public void Clear(ImageGear.Windows.Controls.PageView pageView)
		{
			if (pageView == null || pageView.Canvas == null)
				return;

			_content.Children.Clear();

			//remove the canvas
			pageView.Canvas.Children.Remove(_content);
		}

		/// <summary>
		/// With fewer than two points nothing is drawn, leaving the overlay empty.
		/// </summary>
		private void drawSelector(ImGearPoint[] points)
		{
			// draw selector rectangle
			if (points.Length > 1)
			{
				// create a rectangle
				Rectangle r = new Rectangle();
				// the rectangle should not take part in hit testing
				r.IsHitTestVisible = false;

				// set the position
				Canvas.SetLeft(r, Math.Min(points[0].X, points[1].X));
				Canvas.SetTop(r, Math.Min(points[0].Y, points[1].Y));
				// The +1 keeps a zero-size drag visible as a one-pixel rectangle, e.g. corners
				// (10,5) and (10,5) give a 1x1 box at (10,5).
				r.Width = Math.Abs(points[1].X - points[0].X) + 1;
				r.Height = Math.Abs(points[1].Y - points[0].Y) + 1;

				// set the stroke
				r.Stroke = new SolidColorBrush(_color);

				// add the rectangle
				_content.Children.Add(r);
			}
		}
	}

	/// <summary>
	/// SelectAction is responsible for selecting mark.
	/// </summary>
	internal class SelectAction : Action
    {
		/// <summary>
		/// One selector per action, reused across every Draw and Complete of the drag.
		/// </summary>
		private WpfSelector _selector;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="annotator">annotator</param>
        /// <param name="page">page</param>
        public SelectAction(Annotator annotator, ImGearARTPage page)
            : base(annotator, page)
        {
			_selector = new WpfSelector(annotator.Settings);
        }

        /// <summary>
        /// This method gets a list of mouse positions
        /// that should be handled and drawn.
        /// </summary>
        /// <param name="points">points</param>
        public override void Draw(ImGearPoint[] points)
        {
            // Only the first point is checked against the interaction area, so a drag that starts
            // inside may extend outside it.
            ImGearPoint[] ipts = ConvertToImage(points);
            if (InteractionLimiter.IsPointOutOfArea(ipts[0]))
                return;

			// The selector gets the untransformed points because it draws on the page view canvas,
			// not in image space.
			_selector.Draw(_annotator.PageView, points);
        }

        /// <summary>
        /// This method gets a list of mouse positions
        /// that should be handled and do something with them.
        /// </summary>
        /// <param name="points">points</param>
        public override void Complete(ImGearPoint[] points)
        {
            // Marks are tested in image coordinates, so the rectangle is converted before
            // comparison.
            ImGearPoint[] ipts = ConvertToImage(points);
            if (!InteractionLimiter.IsPointOutOfArea(ipts[0]))
            {
                // A mark is selected only when its whole bounds lie inside the rectangle; touching
                // the edge counts as inside, partial overlap does not.
                foreach (ImGearARTMark mark in _page)
                {
                    if (ipts.Length > 1)
                    {
                        if (mark.Bounds.Left < Math.Min(ipts[0].X, ipts[1].X)) continue;
                        if (mark.Bounds.Top < Math.Min(ipts[0].Y, ipts[1].Y)) continue;
                        if (mark.Bounds.Right > Math.Max(ipts[0].X, ipts[1].X)) continue;
                        if (mark.Bounds.Bottom > Math.Max(ipts[0].Y, ipts[1].Y)) continue;

                        // The true flag makes SelectMark count selected marks, so selecting
                        // several here leaves the editor with no mark.
                        _annotator.SelectMark(mark, true);
                    }
                }
            }

			// The overlay is removed even when the start point was outside the area, so no stale
			// rectangle remains.
			_selector.Clear(_annotator.PageView);
        }
    }
}
