using System;
using System.Collections;

namespace ImageGear.Core
{
	/// <summary>
	/// A document: an ordered array of pages. Format documents (PDF, office, e-mail, ...) derive
	/// from it.
	/// </summary>
	public class ImGearDocument : ICloneable, IDisposable
	{
		/// <summary>The pages; format documents that keep their own array set it.</summary>
		internal ImGearDocumentPageArray m_Pages;
		private bool disposed;
		private ImGearMetadataHead metadata = new ImGearMetadataHead();
		/// <summary>The metadata, under the name the PDF document (054) sets it by.</summary>
		internal ImGearMetadataHead m_Metadata { get { return metadata; } set { metadata = value; } }

		public ImGearDocument()
		{
			m_Pages = new ImGearDocumentPageArray(this);
		}

		/// <summary>Gets the metadata of the document as a whole.</summary>
		public ImGearMetadataHead Metadata
		{
			get { return metadata; }
		}

		/// <summary>Gets the pages of the document.</summary>
		public virtual ImGearDocumentPageArray Pages
		{
			get { return m_Pages; }
		}

		/// <summary>Gets whether the document has been disposed.</summary>
		protected bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>Throws when the document has been disposed.</summary>
		protected void CheckDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		/// <summary>A copy of the document with copies of its pages.</summary>
		public virtual ImGearDocument Clone()
		{
			ImGearDocument copy = new ImGearDocument();
			foreach (ImGearPage page in Pages)
			{
				copy.Pages.Add(page == null ? null : page.Clone());
			}
			return copy;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>Checks a page before it joins the document; throws when it can't.</summary>
		internal virtual void ValidatePage(ImGearPage page)
		{
		}

		/// <summary>Prepares a page that has joined the document.</summary>
		internal virtual void InitializePage(ImGearPage page)
		{
		}

		/// <summary>
		/// Lets a document kind save itself to the stream in its own way; false (the default) hands
		/// the save to the format handler page by page.
		/// </summary>
		internal virtual bool SaveDocumentOptimization(Palettes.BinaryStream stream, int startPageInFile, int mode, int saveFormat, ImageGear.Formats.ImGearSaveOptions saveOptions)
		{
			return false;
		}

		internal virtual void HB(ImGearPage page)
		{
			InitializePage(page);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed && disposing && m_Pages != null)
			{
				for (int i = 0; i < m_Pages.Count; i++)
				{
					IDisposable page = m_Pages[i] as IDisposable;
					if (page != null)
					{
						page.Dispose();
					}
				}
			}
			disposed = true;
		}
	}

	/// <summary>
	/// The pages of a document. A page added here is assigned to the owning document; a page
	/// removed is released from it.
	/// </summary>
	public class ImGearDocumentPageArray : IList, ICollection, IEnumerable
	{
		/// <summary>The pages, in order.</summary>
		internal ArrayList A = new ArrayList();

		/// <summary>The document that owns the pages, or null.</summary>
		internal ImGearDocument B;

		internal ImGearDocumentPageArray()
		{
		}

		internal ImGearDocumentPageArray(ImGearDocument owner)
		{
			B = owner;
		}

		/// <summary>The pages, under the name some format arrays use.</summary>
		internal ArrayList InnerList
		{
			get { return A; }
			set { A = value; }
		}

		/// <summary>The document that owns the pages, under the name some format arrays use.</summary>
		internal ImGearDocument Document
		{
			get { return B; }
			set { B = value; }
		}

		internal ImGearDocument OwnerDocument
		{
			get { return B; }
		}

		public int Count
		{
			get { return A.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return A.SyncRoot; }
		}

		public virtual ImGearPage this[int index]
		{
			get { return (ImGearPage)A[index]; }
			set
			{
				ImGearPage old = (ImGearPage)A[index];
				if (old == value)
				{
					return;
				}
				if (value != null)
				{
					Attach(value);
				}
				A[index] = value;
				Detach(old);
			}
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (ImGearPage)value; }
		}

		public virtual int Add(ImGearPage page)
		{
			if (page != null)
			{
				Attach(page);
			}
			return A.Add(page);
		}

		public void AddRange(ICollection pages)
		{
			foreach (object page in pages)
			{
				Add((ImGearPage)page);
			}
		}

		public virtual void Insert(int index, ImGearPage page)
		{
			if (page != null)
			{
				Attach(page);
			}
			A.Insert(index, page);
		}

		public virtual void Remove(ImGearPage value)
		{
			int index = A.IndexOf(value);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		public virtual void RemoveAt(int index)
		{
			ImGearPage page = (ImGearPage)A[index];
			A.RemoveAt(index);
			Detach(page);
		}

		public virtual void Clear()
		{
			ArrayList old = A;
			A = new ArrayList();
			foreach (ImGearPage page in old)
			{
				Detach(page);
			}
		}

		public bool Contains(ImGearPage page)
		{
			return A.Contains(page);
		}

		public int IndexOf(ImGearPage page)
		{
			return A.IndexOf(page);
		}

		public virtual void CopyTo(Array array, int index)
		{
			for (int i = 0; i < Count; i++)
			{
				array.SetValue(this[i], index + i);
			}
		}

		/// <summary>Enumerates the pages through the indexer, so derived arrays that make pages on demand enumerate them too.</summary>
		internal virtual IEnumerator GetEnumerator()
		{
			return new PageEnumerator(this);
		}

		internal virtual IEnumerator Enumerator
		{
			get { return GetEnumerator(); }
		}

		internal virtual IEnumerator H
		{
			get { return Enumerator; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return H;
		}

		int IList.Add(object value)
		{
			return Add((ImGearPage)value);
		}

		bool IList.Contains(object value)
		{
			return A.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return A.IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (ImGearPage)value);
		}

		void IList.Remove(object value)
		{
			Remove(value as ImGearPage);
		}

		private void Attach(ImGearPage page)
		{
			if (B != null)
			{
				B.ValidatePage(page);
				if (page.Document != B)
				{
					page.WB(B);
				}
				B.HB(page);
			}
		}

		private void Detach(ImGearPage page)
		{
			if (B != null && page != null && page.Document == B && !A.Contains(page))
			{
				page.XB();
			}
		}

		private sealed class PageEnumerator : IEnumerator
		{
			private readonly ImGearDocumentPageArray pages;
			private int index = -1;

			public PageEnumerator(ImGearDocumentPageArray pages)
			{
				this.pages = pages;
			}

			public object Current
			{
				get { return pages[index]; }
			}

			public bool MoveNext()
			{
				index++;
				return index < pages.Count;
			}

			public void Reset()
			{
				index = -1;
			}
		}
	}
}
