/*
 * Delegate taking one SvgRectF; YDD exposes a delegate of this type as property L.
 */
using SharpVectors.Dom.Svg;

namespace A;

internal delegate void XDD(SvgRectF updatedRect);
