using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Core;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// Base class for Bag<T> and sequences
    /// </summary>
    public class ImGearXMPArray<T> : IList<T>
        where T : ImGearXMPValue, new()
    {
        /// <summary>
        /// Every IList member delegates straight to this list, so index ranges, null items and
        /// exceptions follow List&lt;T&gt; rules.
        /// </summary>
        private List<T> m_List;

        /// <summary>
        /// Constructs an empty array.
        /// </summary>
        protected ImGearXMPArray() : base()
        {
            m_List = new List<T>();
        }

        /// <summary>
        /// A null array raises IMG_ERR_BADSYNTAX through ImGearException.ThrowError. Each string
        /// becomes a new T through the parameterless constructor and SetValue, in array order, and
        /// an exception from SetValue stops construction.
        /// </summary>
        internal ImGearXMPArray( string[] values )
        {
            if ( values == null )
                ImGearException.ThrowError( ImGearErrorCodes.IMG_ERR_BADSYNTAX );

            m_List = new List<T>();
            for ( int i = 0; i < values.Length; i++ )
            {
                T val = new T();
                val.SetValue( values[i] );
                m_List.Add( val );
            }
        }

        /// <summary>
        /// Elements are converted with their own ToString, in list order. A null element, which Add
        /// and Insert accept, makes this throw NullReferenceException.
        /// </summary>
        internal string[] ToStringArray()
        {
            string[] result = new string[m_List.Count];
            for ( int i = 0; i < m_List.Count; i++ )
            {
                result[i] = m_List[i].ToString();
            }
            return result;
        }

        /// <summary>
        /// This method returns the string representation of the <see cref="ImGearXMPArray{T}"/>.
        /// </summary>
        /// <returns>The string representation of the object.</returns>
        public override string ToString()
        {
            // This resolves to object.ToString, which gives the type name rather than the
            // elements. ToStringArray returns the element texts.
            return base.ToString();
        }

        //The IList interface, to implement:
        /// <summary>
        /// Returns the index of the given value.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf( T item )
        {
            // IndexOf, Contains and Remove compare with T's Equals, which is reference equality
            // unless T overrides it.
            return m_List.IndexOf( item );
        }

        /// <summary>
        /// Inserts a value in the given location.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert( Int32 index, T item )
        {
            m_List.Insert( index, item );
        }

        /// <summary>
        /// Removes the value from the given location.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt( int index )
        {
            m_List.RemoveAt( index );
        }

        /// <summary>
        /// Provides an indexer to get/set the value at the given index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return m_List[index];
            }
            set
            {
                m_List[index] = value;
            }
        }

        /// <summary>
        /// Adds a value to the list.
        /// </summary>
        /// <param name="item"></param>
        public void Add( T item )
        {
            m_List.Add( item );
        }

        /// <summary>
        /// Clears the value.
        /// </summary>
        public void Clear()
        {
            m_List.Clear();
        }

        /// <summary>
        /// Indicates wheter the given object is found in the list.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains( T item )
        {
            return m_List.Contains( item );
        }

        /// <summary>
        /// Copies this list to the given array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo( T[] array, Int32 arrayIndex )
        {
            m_List.CopyTo( array, arrayIndex );
        }

        /// <summary>
        /// Gets the number of items in the array.
        /// </summary>
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // The array can always be changed through Add, Insert, Remove and the indexer.
                return false;
            }
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Boolean Remove( T item )
        {
            return m_List.Remove( item );
        }

        /// <summary>
        /// Gets an enumerator which can be used to enumerate this list.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        /// <summary>
        /// Gets a non-generic enumerator for this list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }

    /// <summary>
    /// Used for storing list of unordered XMP values 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class ImGearXMPBag<T> : ImGearXMPArray<T>
        where T :ImGearXMPValue, new()
    {
        /// <summary>
        /// Constructs an empty <see cref="ImGearXMPBag{T}"/>. 
        /// </summary>
        public ImGearXMPBag() : base()
        {
        }
        /// <summary>
        /// Constructs an <see cref="ImGearXMPBag{T}"/> with the given string.
        /// </summary>
        public ImGearXMPBag( String[] value )
            : base( value )
        {
        }
        /// <summary>
        /// This method returns an enumerator used to iterate the Bag<T>.
        /// </summary>
        /// <returns></returns>
        public new System.Collections.IEnumerator GetEnumerator()
        {
            // This hides the generic enumerator, so a foreach over a variable typed as
            // ImGearXMPBag<T> yields object, while a foreach through IList<T> or the base type
            // yields T.
            return base.GetEnumerator();
        }
        internal static ImGearXMPBag<T> FromString( string text )
        {
            return null;
        }
    }

    /// <summary>
    /// Used for storing ordered list XMP values
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class ImGearXMPSeq<T> : ImGearXMPArray<T> 
        where T : ImGearXMPValue, new()
    {
        /// <summary>
        /// Constructs an empty <see cref="ImGearXMPSeq{T}"/>.
        /// </summary>
        public ImGearXMPSeq() : base()
        {
        }
        /// <summary>
        /// Constructs an <see cref="ImGearXMPSeq{T}"/> with the given value.
        /// </summary>
        public ImGearXMPSeq( String[] value )
            : base( value )
        {
        }
        /// <summary>
        /// This method returns an enumerator used to iterate the <see cref="ImGearXMPSeq{T}"/>.
        /// </summary>
        /// <returns></returns>
        public new System.Collections.IEnumerator GetEnumerator()
        {
            // As in ImGearXMPBag, a foreach on this static type yields object items, while a
            // foreach through IList<T> yields T.
            return base.GetEnumerator();
        }
        internal static ImGearXMPSeq<T> FromString( string text )
        {
            return null;
        }
    }
}
