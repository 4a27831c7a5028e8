/*
 * Two members, A at 0 and B at 1; the Serializable attribute allows runtime serialization.
 */
using System;

namespace SharpVectors.Dom.Svg;

[Serializable]
internal enum SvgTransformOrder
{
	A,
	B
}
