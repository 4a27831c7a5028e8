/*
 * A view that a page display scrolls. Per bar type, it reports scroll parameters, visibility,
 * enabled state and bar dimensions, along with its client rectangle.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Display
{
	public interface IImGearScrollableView
	{
		/// <summary>
		/// Because scrollInfo is passed by ref, the caller must assign it first, and the view
		/// writes its values back into that same variable.
		/// </summary>
		void GetScrollParams(ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo);

		ImGearRectangle ClientRectangle { get; }

		/// <summary>
		/// Calling any of the three obsolete setters only raises a compiler warning, because no
		/// attribute sets the error flag.
		/// </summary>
		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void SetScrollParams(ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw);

		bool IsScrollBarVisible(ImGearScrollBarType scrollBarType);

		bool IsScrollBarEnabled(ImGearScrollBarType scrollBarType);

		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void ShowScrollBar(ImGearScrollBarType scrollBarType, bool state);

		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void EnableScrollBar(ImGearScrollBarType scrollBarType, bool state);

		ImGearSize GetScrollBarDimensions(ImGearScrollBarType scrollBarType);
	}
}
