/*
 * Declares the annotation collections' event delegates, each pairing a sender with one event-args
 * type, plus an enumerable source interface and two small value structs.
 */
using System.Collections;
using Annotations;

namespace AnnotationCollections
{
	internal delegate void GroupChangedHandler(object sender, PropertyChangeArgs e);

	internal delegate void ItemChangedHandler(object sender, GridPositionArgs e);

	internal delegate void IndexChangedHandler(object sender, PointRotationArgs e);

	internal delegate void KeyChangedHandler(object sender, PointFlipArgs e);

	internal delegate void ValueChangedHandler(object sender, AngleScaleArgs e);

	internal delegate void ModeChangedHandler(object sender, HistoryChangedEventArgs e);

	internal delegate void ReferenceChangedHandler(object sender, PayloadEventArgs e);

	internal delegate void CallbackHandler(object sender, PointEventArgs e);

	/// <summary>
	/// Items() is separate from GetEnumerator() and returns an IItemEnumerator.
	/// </summary>
	internal interface IPixelSource : IEnumerable
	{
		IItemEnumerator Items();
	}

	internal struct LabelInfo
	{
		public string Label;
		/// <summary>
		/// Sequence is unsigned, so it cannot go below 0; subtracting past 0 wraps in an unchecked
		/// context.
		/// </summary>
		public uint Sequence;
	}

	internal struct LevelInfo
	{
		/// <summary>
		/// As a struct field, Value defaults to 0, which matches no Priority member.
		/// </summary>
		public Priority Value;
		public int Count;
	}
}
