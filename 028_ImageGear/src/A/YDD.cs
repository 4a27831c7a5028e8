/*
 * Holds a BED, an SvgRectF and an XDD delegate, with an overloaded I.
 */
using SharpVectors.Dom.Svg;

namespace A;

internal interface YDD
{
	BED H { get; set; }

	void I(EAD A);

	void I(HCD A);

	SvgRectF J { get; set; }

	void K(SvgRectF A);

	XDD L { get; set; }

	QAD M(EAD A, float B);
}
