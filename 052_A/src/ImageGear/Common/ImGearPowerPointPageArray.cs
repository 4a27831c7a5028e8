using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

using ImageGear.Core;
using ImageGear.Formats.Office;

namespace ImageGear.Common
{
  /// <summary>
  /// The <b>ImGearPowerPointPageArray</b> class implements a collection of <see cref="ImGearPage"/>
  /// instances that belong to an <see cref="ImGearPowerPointDocument"/> instance.
  /// Pages are created on first access.
  /// </summary>
  internal sealed class ImGearPowerPointPageArray : ImGearDocumentPageArray
  {
    private int m_Offset;

    private bool m_IsReadOnly;

    private object m_SyncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the <b>ImGearPowerPointPageArray</b> class.
    /// </summary>
    /// <param name="offset">
    /// The initial page index for this array.
    /// </param>
    internal ImGearPowerPointPageArray(int offset)
      : this(new ArrayList(), offset)
    {
    }

    private ImGearPowerPointPageArray(ArrayList innerList, int offset) : 
      base()
    {
      InnerList = innerList;
      m_Offset = offset;
    }

    #region properties

    /// <summary>
    /// Returns <b>true</b> if this collection is read-only; otherwise, <b>false</b>.
    /// </summary>
    public bool ReadOnly
    {
      get
      {
        return IsReadOnly;
      }
    }

    /// <summary>
    /// Returns <b>true</b> if this <b>ImGearPowerPointPageArray</b> is read-only;
    /// otherwise, <b>false</b>.
    /// </summary>
    public bool IsReadOnly 
    { 
      get
      {
        return m_IsReadOnly;
      }
      internal set
      {
        m_IsReadOnly = value;
      }
    }

    internal override IEnumerator Enumerator
    {
      get
      {
        return new ImGearDocumentPageEnumerator(this);
      }
    }

    /// <summary>
    /// Gets or sets the page at the specified index; a missing page is created from the owning document.
    /// </summary>
    public override ImGearPage this[int index]
    {
      get
      {
        lock (m_SyncRoot)
        {
          // The check and the creation both happen under the lock, so concurrent readers create
          // each page only once.
          if (base[index] == null)
          {
            ImGearPowerPointDocument document = Document as ImGearPowerPointDocument;
            if (document != null)
            {
              // Page indexes are shifted by the offset given at construction before they are asked
              // of the document.
              base[index] = document.GetInternal(m_Offset + index);
            }
          }

          return base[index];
        }
      }
      set  
      { 
        // The setter goes through the read-only check, but the lazy fill in the getter writes to
        // the base directly and so bypasses it.
        ValidateForEdit();
        base[index] = value; 
      }
    }

    #endregion

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public ImGearDocumentPageArray Clone()
    {
      ArrayList list = new ArrayList(this.InnerList.Count);
      for (int i = 0; i < this.InnerList.Count; i++)
      {
        ImGearPage imGearPage = (ImGearPage)this.InnerList[i];
        // Null slots are copied as null, so pages not yet created in the copy are still created
        // lazily later.
        list.Add(imGearPage == null ? imGearPage : imGearPage.Clone());
      }
      return new ImGearPowerPointPageArray(list, m_Offset) { Document = Document, IsReadOnly = IsReadOnly };
    }

    /// <summary>
    /// Adds a <see cref="ImGearPage"/> instance to the end of the collection of
    /// pages and returns the index.
    /// </summary>
    /// <param name="page">The <b>ImGearPage</b> instance to add.</param>
    /// <returns>The index at which the instance was placed in the collection.</returns>
    public override int Add(ImGearPage page)
    {
      ValidateForEdit();
      return base.Add(page);
    }

    /// <summary>
    /// Clears all the pages from the collection.
    /// </summary>
    public override void Clear()
    {
      ValidateForEdit();
      base.Clear();
    }

    /// <summary>
    /// Inserts a new page at the specified index within the collection.
    /// </summary>
    /// <param name='index'>
    /// The desired position of the new page within the collection. This value must be
    /// in the valid range of 0 to the size of the collection.
    /// </param>
    /// <param name='page'>
    /// The new <see cref="ImGearPage"/> to be added to the collection specified by
    /// <b>index</b>.
    /// </param>
    public override void Insert(int index, ImGearPage page)
    {
      ValidateForEdit();

      base.Insert(index, page);
    }

    /// <summary>
    /// Removes a page from the collection.
    /// </summary>
    /// <param name='page'>
    /// The <see cref="ImGearPage"/> to be removed from the collection.
    /// </param>
    public override void Remove(ImGearPage page)
    {
      ValidateForEdit();

      base.Remove(page);
    }

    /// <summary>
    /// Removes a page at the specified index from the collection.
    /// </summary>
    /// <param name='index'>
    /// The position of the <see cref="ImGearPage"/> to be removed from the collection.
    /// </param>
    public override void RemoveAt(int index)
    {
      ValidateForEdit();

      base.RemoveAt(index);
    }

    internal void DisposeArrayItems()
    {
      foreach (object obj in this.InnerList)
      {
        ImGearPage page = (ImGearPage)obj;
        if (page != null)
        {
          // The pages are released, but the slots are kept; the array is not cleared here.
          page.ReleasePage();
        }
      }
    }

    void ValidateForEdit()
    {
      if (IsReadOnly)
      {
        throw new NotSupportedException(LocaleTable.Value(1985));
      }
    }

    #region nested types

    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This is logical groupping.")]
    sealed class ImGearDocumentPageEnumerator : IEnumerator
    {
        private ImGearPowerPointPageArray m_Array;
        private int m_Index = -1;

        internal ImGearDocumentPageEnumerator(ImGearPowerPointPageArray array)
        {
            m_Array = array;
        }

        #region properties

        /// <summary>
        /// Gets the current item, returning it as an <b>Object</b>.
        /// </summary>
        public object Current
        {
            get
            {
                // Current goes through the lazy indexer, so enumerating the array creates every
                // page.
                return m_Array[m_Index];
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// A <b>Boolean</b> value indicating whether the enumerator was successfully advanced to the next element;
        /// <b>true</b> if the enumerator was successfully advanced to the next element, <b>false</b>
        /// if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            if (m_Index < (m_Array.Count - 1))
            {
                m_Index++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public void Reset()
        {
            m_Index = -1;
        }
        #endregion
    }
    #endregion
  }
}
