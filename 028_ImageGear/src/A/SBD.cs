/*
 * Exposes the SvgPointF array UH and two int-indexed double methods, VH and WH.
 */
using SharpVectors.Dom.Svg;

namespace A;

internal interface SBD
{
	SvgPointF[] UH { get; }

	double VH(int A);

	double WH(int A);
}
