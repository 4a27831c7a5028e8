using System;
using System.Collections;
using System.Collections.Generic;
using App.Pdf;
using ImageGear.Core;
using JetBrains.Annotations;
#pragma warning disable 1591

namespace ImageGear.Formats.PDF.Forms.Internal
{
	/// <summary>
	/// This class represents a base implementation for array holding native pointers.
	/// </summary>
	/// <typeparam name="T">Type of changeable elements.</typeparam>
	/// <typeparam name="TParentType"></typeparam>
	[PublicAPI]
	public abstract class NativeObjectArray<T, TParentType> :
		IList<T> where T : ImGearPDFObject
		 where TParentType : ImGearPDFObject
	{
		readonly Dictionary<IntPtr, T> _hashedObjects = new Dictionary<IntPtr, T>();
		/// <summary>
		/// Points to a parent object.
		/// </summary>
		protected readonly TParentType m_parent;

		/// <summary>
		/// Used during enumeration for nothing else but to indicate that we're operating on the same version.
		/// </summary>
		protected int version;

		internal NativeObjectArray(TParentType parent)
		{
			m_parent = parent;
		}

		/// <summary>
		/// Returns element count.
		/// </summary>
		public int Count
		{
			get
			{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				try
				{
#endif
					return GetNativeCount();
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				}
				catch ( Exception ex )
				{
					m_parent.ThrowNativeError(ex);
				}
#endif
				return 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public virtual bool IsReadOnly => false;

		/// <summary>
		/// Gets element at specified index.
		/// </summary>
		public T this[int index]
		{
			get
			{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				try
				{
#endif
					IntPtr hObj = GetHandleAt(index);
					if ( hObj != IntPtr.Zero )
					{
						if ( !_hashedObjects.ContainsKey(hObj) )
						{
							_hashedObjects[hObj] = CreateItem(hObj);
						}
						return _hashedObjects[hObj];
					}
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				}
				catch ( Exception e )
				{
					m_parent.ThrowNativeError(e);
				}
#endif
				throw new ArgumentOutOfRangeException("Index was out of range.");
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		internal T CacheItem(IntPtr native)
		{
			MarkChanged();
			T obj = CreateItem(native);
			_hashedObjects[native] = obj;
			return obj;
		}

		internal T CacheItem(IntPtr native, Field field)
		{
			MarkChanged();
			T obj = CreateItem(native, field);
			_hashedObjects[native] = obj;
			return obj;
		}

		/// <summary>
		/// Increments the current version.
		/// </summary>
		internal virtual void MarkChanged()
		{
			version++;
		}

		internal int GetVersion()
		{
			return version;
		}
		#region IEnumerable<T> Members


		/// <exclude/>
		public IEnumerator<T> GetEnumerator()
		{
			return new NativeObjectEnumerator<T, TParentType>(this);
		}

		#endregion

		#region IEnumerable Members

		/// <exclude/>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region ICollection<T> Members

		/// <summary>
		/// Gets the index of a specified element from a collection.
		/// </summary>
		/// <param name="item">The element for which to find the index.</param>
		/// <returns>
		/// The index of the element if found, or <b>-1</b> if not found in the collection.
		/// </returns>
		public virtual int IndexOf(T item)
		{
			int index;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				if ( item != null )
				{
					index = IndexOfHandle(item.NativeHandle);
				}
				else
				{
					index = -1;
				}
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				index = -1;
				m_parent.ThrowNativeError(exception);
			}
#endif
			return index;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="index">Always ignored.</param>
		/// <param name="item">Always ignored.</param>
		public virtual void Insert(int index, T item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes a element from collection at a specified index.
		/// </summary>
		/// <param name="index">Index of the element to be removed.</param>
		public virtual void RemoveAt(int index)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				MarkChanged();
				_hashedObjects.Remove(GetHandleAt(index));
				RemoveNativeAt(index);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				m_parent.ThrowNativeError(exception);
			}
#endif
		}

		/// <summary>
		/// Removes all items from this collection.
		/// </summary>
		public virtual void Clear()
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				int itemCount = Count;
				while ( itemCount-- > 0 )
					RemoveAt(0);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				m_parent.ThrowNativeError(exception);
			}
#endif
		}

		/// <exclude/>
		public virtual bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}

		/// <exclude/>
		public virtual void CopyTo(T[] array, int arrayIndex)
		{
			if ( array == null )
			{
				throw new ArgumentNullException("array");
			}

			if ( arrayIndex < 0 )
			{
				throw new ArgumentOutOfRangeException("arrayIndex");
			}

			int count = Count;

			if ( arrayIndex + count > array.Length )
			{
				throw new ArgumentException("The number of elements in the source System.Collections.Generic.ICollection to the destination array.");
			}

			for ( int i = 0, j = arrayIndex;
				  i < count;
				  ++i, ++j )
			{
				array[j] = this[i];
			}
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item to be deleted.</param>
		public virtual bool Remove(T item)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				if ( item == null )
				{
					return false;
				}
				MarkChanged();
				_hashedObjects.Remove(item.NativeHandle);
				RemoveNative(item.NativeHandle);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				m_parent.ThrowNativeError(exception);
			}
#endif
			return true;
		}

		void ICollection<T>.Add(T item)
		{
			Add(item);
		}

		/// <summary>
		/// Add item to the end of collection.
		/// </summary>
		/// <param name="item">Item to be added.</param>
		public virtual void Add(T item)
		{
			if ( item == null )
			{
				throw new ArgumentNullException("item", "The item is '<c>null</c>'.");
			}
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				MarkChanged();
				_hashedObjects[item.NativeHandle] = item;
				AddNative(item.NativeHandle);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				m_parent.ThrowNativeError(exception);
			}
#endif
		}
		#endregion

		#region IList<T> Members

		internal abstract void AddNative(IntPtr hObj);
		internal abstract IntPtr GetHandleAt(int index);
		internal abstract int IndexOfHandle(IntPtr hObj);
		internal abstract T CreateItem(IntPtr native);
		internal abstract T CreateItem(IntPtr native, Field field);
		internal abstract void RemoveNative(IntPtr native);
		internal abstract void RemoveNativeAt(int index);

		/// <summary>
		/// Gets the number of native objects.
		/// </summary>
		/// <returns></returns>
		internal abstract int GetNativeCount();
		#endregion
	}
}
