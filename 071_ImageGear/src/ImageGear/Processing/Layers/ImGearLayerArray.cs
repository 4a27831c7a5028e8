using System;
using System.Collections;
using ImageGear.Core;

namespace ImageGear.Processing.Layers
{
	/// <summary>
	/// ImGearLayerArray class represents a collection of ImGearLayer objects.
	/// </summary>
	/// <remarks>
	/// Inherits IList, ICloneable, ICollection and IEnumerable interfaces.
	/// </remarks>
	public class ImGearLayerArray : IList, ICloneable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearLayerArray"/> class.
		/// </summary>
		public ImGearLayerArray()
		{
		}

		/// <summary>
		/// Holds layers or null entries. The typed methods never store any other type.
		/// </summary>
		internal ArrayList items = new ArrayList();

		#region Implementation

		internal ImGearLayerArray CreateBlank()
		{
			return new ImGearLayerArray();
		}

		#region ICloneable Members
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Clones the collection.
		/// </summary>
		/// <returns>A copy of the collection.</returns>
		public ImGearLayerArray Clone()
		{
			ImGearLayerArray clon = this.CreateBlank();
			this.CopyItemsTo(clon);
			return clon;
		}

		internal void CopyItemsTo(ImGearLayerArray clon)
		{
			// The existing list is replaced, so any items the clone held before are dropped.
			clon.items = new ArrayList(items.Count);

			for(int i=0; i<items.Count; i++)
			{
				ImGearLayer layer = items[i] as ImGearLayer;

				if(layer != null)
				{
					// Each layer is cloned, so the new collection shares no layer objects with
					// this one.
					clon.Add(layer.Clone());
				}
				else
				{
					// Null entries are kept so that indexes stay the same in the copy.
					clon.Add(null);
				}
			}
		}
		#endregion

		#region IList Members

		/// <summary>
		/// An object that is not an ImGearLayer is stored as null rather than rejected.
		/// </summary>
		int IList.Add(object l)
		{
			return Add(l as ImGearLayer);
		}

		/// <summary>
		/// Appends a layer to the end of the collection.
		/// </summary>
		/// <param name="layer">Layer to add to collection</param>
		/// <returns>Returns the index position of the new layer in the collection.</returns>
		public virtual int Add(ImGearLayer layer)
		{
			return items.Add(layer);
		}

		bool IList.Contains(object l)
		{
			return Contains(l as ImGearLayer);
		}

		/// <summary>
		/// Determines whether a value is in the collection.
		/// </summary>
		/// <param name="value">Value to search for.</param>
		/// <returns>Returns true if value is found in the collection; otherwise returns false.</returns>
		public bool Contains(ImGearLayer value)
		{
			return items.Contains(value);
		}

		/// <summary>
		/// Removes all layers from this collection.
		/// </summary>
		public virtual void Clear()
		{
			items.Clear();
		}

		int IList.IndexOf(object l)
		{
			return IndexOf(l as ImGearLayer);
		}

		/// <summary>
		/// Returns the index position of the first layer in the collection that contains the specified argument.
		/// </summary>
		/// <param name="value">Value to search for.</param>
		/// <returns>The zero-based index of the layer, or -1 if it is not found.</returns>
		public int IndexOf(ImGearLayer value)
		{
			return items.IndexOf(value);
		}

		void IList.Insert(int index, object l)
		{
			Insert(index, l as ImGearLayer);
		}

		/// <summary>
		/// Inserts a layer in the collection at the specified index location.
		/// </summary>
		/// <param name="index">The zero-based index location in the collection where the element should be inserted.</param>
		/// <param name="layer">layer to insert into the collection.</param>
		public virtual void Insert(int index, ImGearLayer layer)
		{
			items.Insert(index, layer);
		}

		void IList.Remove(object l)
		{
			Remove(l as ImGearLayer);
		}

		/// <summary>
		/// Removes the specified layer from the collection.
		/// </summary>
		/// <param name="value">Value to remove from collection.</param>
		public virtual void Remove(ImGearLayer value)
		{
			// Only the first match is removed. A value that is not found is ignored.
			int index = items.IndexOf(value);
			if(index >= 0)
				items.RemoveAt(index);
		}

		/// <summary>
		/// Removes the specified layer at the specified index; Index values are zero-based.
		/// </summary>
		/// <param name="index">Zero-based index position to remove</param>
		public virtual void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				// A value that is not a layer is stored as null.
				this[index] = value as ImGearLayer;
			}
		}

		/// <summary>
		/// Gets or sets the layer from the collection at a specified index position.
		/// </summary>
		/// <remarks>
		/// Default Indexer
		/// </remarks>
		/// <value>
		/// The <see cref="ImGearLayer"/>.
		/// </value>
		public virtual ImGearLayer this[int index]
		{
			get
			{
				return items[index] as ImGearLayer;
			}
			set
			{
				items[index] = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		/// <value><b>true</b> if the collection is read-only; otherwise, <b>false</b>.</value>
		public bool IsReadOnly
		{
			get
			{
				return items.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection has a fixed size.
		/// </summary>
		/// <value><b>true</b> if the collection has a fixed size; otherwise, <b>false</b>.</value>
		public bool IsFixedSize
		{
			get
			{
				return items.IsFixedSize;
			}
		}
		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies clones of the layers in the collection to an array.
		/// </summary>
		/// <param name="array">Array that is the destination.</param>
		/// <param name="index">The index that begins copying.</param>
		/// <remarks>
		/// If the array is not ImGearLayer[], an invalid parameter error is raised.</remarks>
		public virtual void CopyTo(Array array, int index)
		{
			if (array is ImGearLayer[])
			{
				ImGearLayer[] sourceArray = array as ImGearLayer[];
				// Copying stops at whichever runs out first, the space left in the array or the
				// items in the collection.
				int maxIndex = Math.Min(array.Length - index, items.Count);
				for (int i = 0; i < maxIndex; i++)
				{
					// These are clones, not the stored layers. A null entry throws a
					// NullReferenceException here.
					sourceArray[index + i] = (items[i] as ImGearLayer).Clone();
				}
				return;
			}
			// Reached only when the array is not ImGearLayer[].
			ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
		}

		/// <summary>
		/// Gets the number of layers in the collection.
		/// </summary>
		/// <value>Number of layers in the collection.</value>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		/// <value>
		/// The synchronization object of the underlying list.
		/// </value>
		public object SyncRoot
		{
			get
			{
				return items.SyncRoot;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is synchronized.
		/// </summary>
		/// <value><b>true</b> if the collection is synchronized; otherwise, <b>false</b>.</value>
		public bool IsSynchronized
		{
			get
			{
				return items.IsSynchronized;
			}
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns>Returns an enumerator that can iterate through a collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion

		#endregion
	}
}
