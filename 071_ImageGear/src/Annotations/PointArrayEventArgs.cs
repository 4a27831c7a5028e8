/*
 * Event arguments carrying a point array and a separate count. Payload hides the base Mark and
 * returns the count.
 */
using AnnotationCollections;
using HistoryActions;
using ImageGear.Core;

namespace Annotations;

internal class PointArrayEventArgs : PayloadEventArgs {
	internal PointArrayEventArgs(int count, ImGearPoint[] points, Mark mark) : base(mark) {
		this.points = points;
		this.count = count;
	}

	public new int Payload {
		get {
			return count;
		}
	}

	public ImGearPoint[] Points {
		get {
			return points;
		}
	}

	private ImGearPoint[] points;

	private int count;
}
