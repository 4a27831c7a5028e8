/*
 * Walks an AnnotationGroup by position from before its first mark: Advance must return true before
 * Current is read, or GetMark receives an out-of-range index.
 */
using System;

using Annotations;

using HistoryActions;

namespace AnnotationCollections

{

	internal class ItemCursor

	{

		int ms_index;



		AnnotationGroup  m_group;



		public  ItemCursor(AnnotationGroup group)

		{

			m_group = group;

			ms_index = -1;

		}



		public bool Advance()

		{

			ms_index ++;

			return (ms_index < m_group.Count);

		}



		public Mark Current

		{

			get

			{

				return 	m_group.GetMark(ms_index);

			}

		}

	}

}
