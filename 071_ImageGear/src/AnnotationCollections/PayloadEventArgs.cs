/*
 * Event arguments carrying a Mark. Subclasses hide Payload with new, so the value read depends on
 * the reference's static type.
 */
using System;
using HistoryActions;

namespace AnnotationCollections;

internal class PayloadEventArgs : EventArgs {
	public PayloadEventArgs(Mark mark) {
		this.mark = mark;
	}

	public Mark Payload {
		get {
			return mark;
		}
	}

	private Mark mark;
}
