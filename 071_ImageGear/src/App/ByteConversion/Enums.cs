/*
 * Declares internal view, scroll, zoom and layout enums and two structs for the byte-conversion
 * code. Several enums give two names to one value, so those names are aliases and not separate
 * options.
 */
using System.ComponentModel;

namespace App.ByteConversion
{
	internal enum ViewAlignment
	{
		DefaultAlignment = 0,
		AlternateAlignment = 1,
		LeftAlignment = 2,
		LeftAlignmentAlt = 3,
		CenterAlignment = 4,
		CenterAlignmentAlt = 5,
		// the short names (ZZ) the fax coders' callers use: _N_D is N; the advanced formats' (020)
		// writers ask for the plain layout
		_0_D = DefaultAlignment,
		_1_D = AlternateAlignment,
		_2_D = LeftAlignment,
		_3_D = LeftAlignmentAlt,
		_5_D = CenterAlignmentAlt,
		/// <summary>
		/// NCB, ImGC24Bits and ImGC32Bits all equal DefaultAlignment (0), like _0_D, so a switch or
		/// ToString cannot tell them apart.
		/// </summary>
		NCB = DefaultAlignment,
		ImGC24Bits = DefaultAlignment,
		ImGC32Bits = DefaultAlignment,
	}

	internal enum ScrollDirection
	{
		DefaultDirection = 0,
		ReverseDirection = 1,
	}

	internal enum ZoomLevel
	{
		/// <summary>
		/// ZoomLevel starts at 1, so default(ZoomLevel) is 0, which matches no member; every
		/// IScrollable method takes one.
		/// </summary>
		FitZoom = 1,
		ActualZoom = 2,
	}

	internal enum ScaleMode
	{
		ScaleNone = 0,
		ScaleToFit = 1,
		ScaleToFill = 2,
		ScaleToFillAlt = 3,
	}

	internal enum RotationAngle
	{
		Rotate0 = 0,
		Rotate90 = 1,
	}

	internal enum EdgeSet
	{
		NoEdges = 0,
		TopEdge = 1,
		BottomEdge = 2,
		AllEdges = 3,
	}

	internal enum AnchorPoint
	{
		AnchorNone = 0,
		AnchorTop = 1,
		AnchorBottom = 2,
	}

	internal struct ViewState
	{
		public bool IsVisible;
		public double Zoom;
	}

	/// <summary>
	/// The attribute names the converter that TypeDescriptor-based conversion, such as a property
	/// grid, uses for this struct.
	/// </summary>
	[TypeConverter(typeof(MarginsConverter))]
	internal struct ViewportBounds
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		/// <summary>
		/// DisplayFlags has no [Flags] attribute, so combined values such as Basic | Detailed (3)
		/// print as a number.
		/// </summary>
		public DisplayFlags Direction;
	}

	internal enum ScrollSteps
	{
		SmallStep = 1,
		SmallStepAlt = 2,
		LargeStep = 4,
		LargeStepAlt = 8,
		/// <summary>
		/// MediumStep and MediumStepAlt repeat LargeStep's 4 and LargeStepAlt's 8, so they are
		/// aliases.
		/// </summary>
		MediumStep = 4,
		MediumStepAlt = 8,
	}

	internal enum Alignment
	{
		AlignStart = 1,
		AlignNear = 2,
		AlignEnd = 3,
	}

	internal enum DisplayFlags
	{
		Extended = 128,
		Basic = 1,
		Detailed = 2,
	}

	internal enum PanMode
	{
		PanNone = 0,
		PanAlt = 1,
		PanFull = 2,
	}

	internal enum ZoomMode
	{
		ZoomNone = 0,
		ZoomAlt = 1,
	}

	internal enum FitMode
	{
		FitNone = 0,
		FitAlt = 1,
		FitAll = 2,
	}

	internal enum ToolFlags
	{
		NoTools = 0,
		ToolA = 16,
		ToolB = 32,
	}

	internal enum DrawMode
	{
		DrawNone = 0,
		DrawAlt = 1,
	}
}
