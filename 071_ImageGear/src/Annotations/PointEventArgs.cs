/*
 * Event arguments carrying one point. Payload hides the base Mark and returns the point.
 */
using AnnotationCollections;
using HistoryActions;
using ImageGear.Core;

namespace Annotations;

internal class PointEventArgs : PayloadEventArgs {
	internal PointEventArgs(ImGearPoint point, Mark mark) : base(mark) {
		this.point = point;
	}

	public new ImGearPoint Payload {
		get {
			return point;
		}
	}

	private ImGearPoint point;
}
