/*
 * Base for mouse-driven annotation actions. Subclasses get screen-space point arrays through Draw
 * while dragging and through Complete when done. They share the page, the annotator and an
 * InteractionAreaLimiter built from both, and ConvertToImage maps screen points to image
 * coordinates through the page view's display.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART.Windows.Controls
{
	abstract class Action
	{
		#region Protected methods and fields

		protected Action(Annotator annotator, ImGearARTPage page)
		{
			_annotator = annotator;
			_page = page;
			InteractionLimiter = new InteractionAreaLimiter(_annotator, _page);
		}

		/// <summary>
		/// Copies the points first because ConvertCoordinates is given the array to convert and the
		/// caller still needs its own screen points.
		/// </summary>
		protected ImGearPoint[] ConvertToImage(ImGearPoint[] points)
		{
			ImGearPoint[] src = new ImGearPoint[points.Length];

			for(int i = 0; i < points.Length; i++)
			{
				src[i] = new ImGearPoint(points[i].X, points[i].Y);
			}

			_page.ConvertCoordinates(
				_annotator.PageView, _annotator.PageView.Display, 
				ImGearCoordConvModes.ScreenToImage, src
			);

			return src;
		}

		protected ImGearARTPage _page;
		protected Annotator _annotator;

		#endregion

		#region Methods and properties

		public abstract void Draw(ImGearPoint[] points);
		public abstract void Complete(ImGearPoint[] points);
		protected InteractionAreaLimiter InteractionLimiter { get; set; }

		#endregion
	}
}
