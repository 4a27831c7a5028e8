/*
 * Wraps an ArrayList of SelectionItem objects, supports foreach, and offers add, insert, remove
 * and lookup by position. ApplyOrder reorders the list to follow a semicolon-separated list of
 * item indexes.
 */
using System;

namespace AnnotationCollections

{

	[System.Reflection.DefaultMember("Item")]

	internal class ItemList : System.Collections.IEnumerable

	{

		internal System.Collections.ArrayList items = new System.Collections.ArrayList();



		internal void ApplyOrder(string text)

		{ 

				// Strings are immutable, so the trimmed result is not kept here and text keeps any
				// surrounding spaces.
				text.Trim();



				if ( text.Length == 0 )

					return;



				string[] strItems = text.Split( new char[] { ';' } );



				// Entries beyond the item count are ignored. The search below also looks only
				// within the first maxIndex positions, so an item stored past that range is never
				// moved.
				int maxIndex = Math.Min( strItems.Length, items.Count);



				// For each position i, finds the item whose index field equals the i-th number and
				// moves it to position i. Example: items indexed 5,7,9 with text "7;5" become
				// 7,5,9.
				for (int i = 0; i < maxIndex; i++ )

				{

					object MyNodes = null;



					for (int j = i; j < maxIndex; j++)

					{

						int ID = -1;



						// A number that does not parse becomes -1, so it only matches an item
						// whose index is -1.
						try

						{

							ID = int.Parse( strItems[i] );

						}

						catch (Exception)

						{

							ID = -1;

						}



						if (GetAt(j).index == ID)

						{

							MyNodes = items[j];

							break;

						}

					}



					if ( MyNodes != null )

					{

						items.Remove(MyNodes);

						items.Insert(i, MyNodes);

					}

				}

		}

		

#region Collection members

			internal int Add(SelectionItem value)
				{ return items.Add((object) value); }



			internal void Insert(int index, SelectionItem value)
				{ items.Insert(index, value); }


			/// <summary>
			/// Negative or too-large indexes are ignored rather than throwing.
			/// </summary>
			public void RemoveAt(int index)
			{ 
				if (index >= 0)
				{
					if (index < items.Count)
						items.RemoveAt(index); 
				}

			}



		public void Clear()
		{
			if (items !=null)
				items.Clear(); 
		}



		/// <summary>
		/// Compares references, so only the same object is removed, and only its first occurrence.
		/// </summary>
		public bool Remove(object obj)
		{
			for(int i=0;i<items.Count;++i)
				if (items[i] == obj)
				{
					items.RemoveAt(i);
					return true;
				}

			return false;
		}



		/// <summary>
		/// Casts the stored object, so an index outside 0..Count-1 throws from the ArrayList.
		/// </summary>
		internal  SelectionItem GetAt(int index)
		    { return (SelectionItem) items[index]; }



		 public SelectionItem GetItem(int index)
			{ return (SelectionItem) items[index]; }



			public int  Count
			    { get {return items.Count;} }


//Implement the IEnumerable interface so that this collection class supports
//the foreach syntax by dispatching to the enumerator of the underlying ArrayList.

			public System.Collections.IEnumerator GetEnumerator()
		    {    return items.GetEnumerator();    }

  #endregion

	}

}
