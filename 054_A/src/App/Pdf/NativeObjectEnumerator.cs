using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms.Internal;

namespace App.Pdf
{
	/// <summary>
	/// This class supports a simple iteration over a <see cref="NativeObjectArray{T, TParentType}" /> .
	/// </summary>
	/// <typeparam name="T0">Type of elements.</typeparam>
	/// <typeparam name="T1">Type of change handler.</typeparam>
	internal class NativeObjectEnumerator<T0, T1> :
		IEnumerator<T0> where T0 : ImGearPDFObject
		where T1 : ImGearPDFObject
	{
		#region Data

		int index;
		readonly int version;
		NativeObjectArray<T0, T1> array;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NativeObjectEnumerator{T0, T1}"/> class.
		/// </summary>
		/// <param name="collectionBase">The collection.</param>
		public NativeObjectEnumerator(NativeObjectArray<T0, T1> collectionBase)
		{
			index = -1;
			array = collectionBase;
			// Captured once so MoveNext and Reset can detect changes made through the array after
			// enumeration began.
			version = collectionBase.GetVersion();
		}

		#endregion

		#region IEnumerator<T0> Members

		/// <exclude/>
		public T0 Current
		{
			get
			{
				// Returns null rather than throwing before the first MoveNext, after the end, or
				// if the count shrank natively.
				if ( index < 0 || index >= array.Count )
				{
					return null;
				}
				return array[index];
			}
		}

		#endregion

		#region IEnumerator Members

		/// <exclude/>
		object IEnumerator.Current => Current;

		void CheckExceptions()
		{
			// Only changes that bump the version count; removals made directly in the native
			// engine go undetected.
			if ( version != array.GetVersion() )
			{
				throw new InvalidOperationException("Collection modified.");
			}
		}
		/// <exclude/>
		public bool MoveNext()
		{
			CheckExceptions();
			// Count is re-read from the native engine on every step rather than cached.
			return ++index < array.Count;
		}

		/// <exclude/>
		public void Reset()
		{
			CheckExceptions();
			index = -1;
		}

		#endregion

		#region IDisposable Members

		/// <exclude/>
		public void Dispose()
		{
			if ( array != null )
			{
				array = null;
			}
		}

		#endregion
	}
}
