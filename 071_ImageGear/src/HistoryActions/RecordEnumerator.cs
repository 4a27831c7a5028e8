/*
 * Enumerates an AnnotationGroup by position, yielding each entry's index field rather than the
 * entry itself. MoveNext must return true before Current is read, and Reset returns to before the
 * first entry.
 */
using System;

using System.Collections;

using Annotations;

using AnnotationCollections;

namespace HistoryActions

{

	internal class RecordEnumerator : IItemEnumerator, IEnumerator

	{

		public RecordEnumerator(AnnotationGroup group)

		{

			m_Group = group;

			CurrentIndex = -1;

		}



		public bool MoveNext()

		{

			CurrentIndex ++;

			return (CurrentIndex < m_Group.Count);

		}



		public Object Current

		{

			get

			{

				return m_Group.GetEntry(CurrentIndex).index;

			}

		}



		public void Reset()

		{

			CurrentIndex = -1;

		}



		int CurrentIndex;

		AnnotationGroup m_Group;

	}

}
