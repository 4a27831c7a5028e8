/*
 * Pairs a Mark with a Visibility value and an integer position, and keeps a selection flag.
 * Constructing one also writes that position into the mark's Z order.
 */
using Palettes;

using HistoryActions;

namespace AnnotationCollections

{
	internal class SelectionItem

	{

		public bool IsSelected()

		{

			return m_IsSelected;

		}



		public void SetSelected(bool value)

		{

			m_IsSelected = value;

		}



		public SelectionItem(Mark item, Visibility page, int index)

		{

			this.item = item;

			this.page = page;

			this.index = index;



			item.SetZOrder(index);

		}



		private bool		m_IsSelected;



		public Mark			item;

		public Visibility	page;

		public int			index;

	}

}
