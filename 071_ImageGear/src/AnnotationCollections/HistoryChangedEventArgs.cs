/*
 * Carries no data; it only signals that the undo history changed.
 */
using System;

namespace AnnotationCollections
{
	internal class HistoryChangedEventArgs : EventArgs
	{
		public HistoryChangedEventArgs()
		{
		}
	}
}
