/*
 * Declares contracts for drawing a page of a BinaryStream into an ImGearDIB at an x, y position,
 * moving between pages to get an IPageState, and scrolling a view for each ZoomLevel. Further
 * contracts create renderers, expose a document and hand pages through a callback. IRenderFactory
 * returns IPageRenderer, and each IPageNavigator method returns IPageState.
 */
using System;
using Annotations.Model;
using ImageGear.Core;
using Palettes;

namespace App.ByteConversion
{
	internal interface IPageRenderer
	{
		/// <summary>
		/// Render alone takes three extra bools; the other four methods share the stream, page,
		/// dib, x, y parameters.
		/// </summary>
		void Render(BinaryStream stream, int page, ImGearDIB dib, int x, int y, bool first, bool second, bool third);
		void RenderRegion(BinaryStream stream, int page, ImGearDIB dib, int x, int y);
		void Paint(BinaryStream stream, int page, ImGearDIB dib, int x, int y);
		void Draw(BinaryStream stream, int page, ImGearDIB dib, int x, int y);
		void Redraw(BinaryStream stream, int page, ImGearDIB dib, int x, int y);
	}

	internal interface IPageNavigator
	{
		IPageState Seek(BinaryStream stream, bool first, bool second, int count);
		IPageState Skip(BinaryStream stream, bool first, bool second, int count);
		IPageState Move(BinaryStream stream, ViewAlignment alignment, bool first, bool second, int from, int to);
		IPageState Jump(BinaryStream stream, bool first, bool second, int count, ViewAlignment alignment, bool third, bool fourth);
	}

	internal interface IScrollable
	{
		/// <summary>
		/// Fills the caller's Placement through ref instead of returning it.
		/// </summary>
		void GetScrollOffset(ZoomLevel zoom, ref Placement offset);
		/// <summary>
		/// Calling any member marked Obsolete compiles with a warning that carries this message.
		/// </summary>
		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void SetScrollOffset(ZoomLevel zoom, Placement offset, bool notify);
		bool CanScroll(ZoomLevel zoom);
		bool IsScrollLocked(ZoomLevel zoom);
		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void SetAutoScroll(ZoomLevel zoom, bool value);
		[Obsolete("Use the ScrollChanged event of the page display to receive notifications when the scroll changes.")]
		void SetSmoothScroll(ZoomLevel zoom, bool value);
		ImGearSize GetViewSize(ZoomLevel zoom);
		ImGearRectangle ViewBounds { get; }
	}

	internal interface IRenderFactory
	{
		IPageRenderer Create(bool first, bool second);
	}

	internal interface IPageState
	{
		void Open();
		void Close(bool value);
		void Flush();
		/// <summary>
		/// count is passed beside the values array, so it can cover fewer entries than the array
		/// holds.
		/// </summary>
		void Apply(BinaryStream stream, int[] values, int count, bool flag);
	}

	internal interface IRenderTarget
	{
		void Initialize();
		void Bind(IRenderTarget target);
	}

	internal interface IDocumentSource
	{
		ImGearDocument Document { get; }
	}

	/// <summary>
	/// T0 must be ImGearPage or derived from it; Provide takes and returns that same type.
	/// </summary>
	internal interface IPageProvider<T0> where T0 : ImGearPage
	{
		T0 Provide(T0 page, PageCallback callback);

		/// <summary>
		/// The delegate is nested in the generic interface, so its full name is
		/// IPageProvider&lt;T0&gt;.PageCallback; it maps one ImGearRasterPage to another.
		/// </summary>
		delegate ImGearRasterPage PageCallback(ImGearRasterPage page);
	}
}
