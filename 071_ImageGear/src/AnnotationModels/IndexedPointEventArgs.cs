/*
 * Extends PointEventArgs with an index and a first point. Its Payload hides the base one and
 * returns the index; the point stays reachable through a PointEventArgs reference.
 */
using Annotations;
using HistoryActions;
using ImageGear.Core;

namespace AnnotationModels;

internal class IndexedPointEventArgs : PointEventArgs {
	internal IndexedPointEventArgs(int index, ImGearPoint firstPoint, ImGearPoint point, Mark mark) : base(point, mark) {
		this.firstPoint = firstPoint;
		this.index = index;
	}

	public new int Payload {
		get {
			return index;
		}
	}

	public ImGearPoint FirstPoint {
		get {
			return firstPoint;
		}
	}

	private ImGearPoint firstPoint;

	private int index;
}
