namespace A
{
	// Bases and member types of the SVG object-model interfaces (ISvgStylable, TCD, ISvgUriReference, ...), under short names that stand
	// nowhere in the code base. Nothing calls a member of them, so they are written empty.
	internal interface ACD
	{
	}

	internal interface BAD
	{
	}

	internal interface BED
	{
	}

	internal interface BLD
	{
	}

	internal interface CCD
	{
	}

	internal interface EAD
	{
	}

	internal interface GAD
	{
	}

	internal interface HAD
	{
	}

	internal interface HCD
	{
	}

	internal interface IMD
	{
	}

	internal interface JAD
	{
	}

	internal interface KAD
	{
	}

	internal interface KED
	{
	}

	internal interface KMD
	{
	}

	internal interface LAD
	{
	}

	internal interface MMD
	{
	}

	internal interface NAD
	{
	}

	internal interface OMD
	{
	}

	internal interface OYC
	{
	}

	internal interface PAD
	{
	}

	internal interface QAD
	{
	}

	internal interface QYC
	{
	}

	internal interface RAD
	{
	}

	internal interface RBD
	{
	}

	internal interface RCD
	{
	}

	internal interface UYC
	{
	}

	internal interface VYC
	{
	}
}

namespace SharpVectors.Dom.Svg
{
	/// <summary>A point of the SVG object model (used as a member type only).</summary>
	internal struct SvgPointF
	{
	}

	/// <summary>A rectangle of the SVG object model; A is the empty rectangle.</summary>
	internal struct SvgRectF
	{
		public static readonly SvgRectF A = new SvgRectF();
	}
}
