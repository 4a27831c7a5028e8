/*
 * Presents the signatures of one PDF document as a read-only IList<Signature> backed by a native
 * signature array. The constructor obtains the array handle once. Count and the indexer query the
 * native library on every call. The indexer wraps each returned native handle in a Signature that
 * is cached by handle, so repeated reads of the same handle return the same object. GJB, HJB, IJB
 * and JJB let other code read, replace, drop and test cached entries, while every mutating IList
 * member throws NotSupportedException.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using ImageGear.Formats.PDF.Signatures;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal class DocumentSignatureList : ImGearPDFObject, IList<Signature>, ICollection<Signature>, IEnumerable<Signature>, IEnumerable
    {
        /// <summary>
        /// Maps native signature handles to their managed wrappers. The indexer and GJB fill it
        /// lazily, and HJB and IJB edit it directly.
        /// </summary>
        private readonly Dictionary<IntPtr, Signature> signatureCache = new Dictionary<IntPtr, Signature>();
        private readonly ImGearPDFDocument document;
        /// <summary>
        /// Incremented only when GJB adds a new cache entry. Enumerators snapshot it and fail if it
        /// changes, while entries added by the indexer leave it as it is.
        /// </summary>
        private int version;

        public DocumentSignatureList(ImGearPDFDocument document)
        {
            this.document = document;
            // The array handle is taken once here, and Count and the indexer reuse it rather than
            // asking the document again.
            this.NativeHandle = GetDocumentSignatureArray(document.GetNativeDocument().NativeHandle);
        }

        internal override void ReleaseNative()
        {
        }

        [DllImport("igPDFnu.dll", EntryPoint="CPDFSignatures_GetSignatureArray", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetSignaturesArray(IntPtr signatures);
        /// <summary>
        /// Returns the cached wrapper for a native handle, creating and caching one on first
        /// request. A zero handle yields null and touches nothing. Creating an entry advances
        /// version, which makes any enumerator open on this list throw on its next MoveNext or
        /// Reset.
        /// </summary>
        internal Signature GJB(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            if (!this.signatureCache.ContainsKey(handle))
            {
                this.version++;
                this.signatureCache[handle] = Signature.CreateInitializedSignature(handle);
            }
            return this.signatureCache[handle];
        }

        internal void HJB(Signature signature)
        {
            // Stores or overwrites the entry keyed by the signature's S value without changing
            // version.
            this.signatureCache[signature.S] = signature;
        }

        internal void IJB(IntPtr handle)
        {
            // Removing a handle that is not cached does nothing.
            this.signatureCache.Remove(handle);
        }

        internal bool JJB(IntPtr handle) => 
            this.signatureCache.ContainsKey(handle);

        [DllImport("igPDFnu.dll", EntryPoint="CPDFSignatureArray_GetSignatureCount", CallingConvention=CallingConvention.Cdecl)]
        private static extern int GetSignatureCount(IntPtr signatureArray);
        [DllImport("igPDFnu.dll", EntryPoint="CPDDoc_GetSignatureArray", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetDocumentSignatureArray(IntPtr pdfDoc);
        [DllImport("igPDFnu.dll", EntryPoint="CPDFSignatureArray_GetSignature", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetSignature(IntPtr signatureArray, int index);

        /// <summary>
        /// Compares by S value rather than by reference. Scans from the last index down and stops
        /// at the first hit, so with matches at indexes 0 and 2 of three it returns 2. On an empty
        /// list or with no match the loop ends at -1. Each step goes through the indexer, so the
        /// search costs one native lookup per element visited.
        /// </summary>
        public int IndexOf(Signature signature)
        {
            if (signature == null)
            {
                return -1;
            }
            int index = this.Count - 1;
            while (index >= 0 && this[index].S != signature.S)
            {
                index--;
            }
            return index;
        }

        public void Insert(int index, Signature signature)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public Signature this[int index]
        {
            get
            {
                try
                {
                    // The index is passed straight to the native array, so range checking rests on
                    // the native side and on the zero-handle test below.
                    IntPtr signature = GetSignature(this.NativeHandle, index);
                    this.CheckNativeError(false);
                    if (signature != IntPtr.Zero)
                    {
                        if (!this.signatureCache.ContainsKey(signature))
                        {
                            // Caches the new wrapper without touching version, unlike GJB.
                            this.signatureCache[signature] = Signature.CreateInitializedSignature(signature);
                        }
                        return this.signatureCache[signature];
                    }
                }
                catch (Exception exception)
                {
                    // Native failures are routed to ThrowNativeError. If it returns, control falls
                    // through to the out-of-range exception below.
                    this.ThrowNativeError(exception);
                }
                // Reached when the native array returns a zero handle for the index.
                throw new ArgumentOutOfRangeException(CVC.B(27158));
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public void Add(Signature signature)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(Signature signature) => 
            (this.IndexOf(signature) != -1);

        public void CopyTo(Signature[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(CVC.B(27169));
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException(CVC.B(27180));
            }
            // Count is read once, and the elements are then fetched with one native call each.
            // Example: three signatures, arrayIndex 2 and a four-slot array give 5 > 4, so it
            // throws before writing anything.
            int count = this.Count;
            if ((arrayIndex + count) > array.Length)
            {
                throw new ArgumentException(CVC.B(27201));
            }
            int index = 0;
            for (int i = arrayIndex; index < count; i++)
            {
                array[i] = this[index];
                index++;
            }
        }

        public int Count
        {
            get
            {
                int num = 0;
                try
                {
                    // Queried live on each access, so the value follows the native array rather
                    // than the cache. If ThrowNativeError returns instead of throwing, 0 is
                    // reported.
                    num = GetSignatureCount(this.NativeHandle);
                    this.CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    this.ThrowNativeError(exception);
                }
                return num;
            }
        }

        public bool IsReadOnly =>
            true;

        public bool Remove(Signature signature)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<Signature> GetEnumerator() => 
            new SignatureEnumerator(this);

        IEnumerator IEnumerable.GetEnumerator() => 
            this.GetEnumerator();

        /// <summary>
        /// Walks the list by position, fetching each element through the owner's indexer rather
        /// than holding a snapshot.
        /// </summary>
        private class SignatureEnumerator : IEnumerator<Signature>, IEnumerator, IDisposable
        {
            private DocumentSignatureList owner;
            private readonly int expectedVersion;
            private int position = -1;

            public SignatureEnumerator(DocumentSignatureList owner)
            {
                this.owner = owner;
                // Captured at creation. CheckVersion compares against it on MoveNext and Reset.
                this.expectedVersion = owner.version;
            }

            ~SignatureEnumerator()
            {
                this.Dispose();
            }

            public Signature Current
            {
                get
                {
                    // Returns null before the first MoveNext or past the end instead of throwing,
                    // and checks the end against a fresh Count each time.
                    if ((this.position < 0) || (this.position >= this.owner.Count))
                    {
                        return null;
                    }
                    return this.owner[this.position];
                }
            }

            public void Dispose()
            {
                if (this.owner != null)
                {
                    this.owner = null;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            private void CheckVersion()
            {
                if (this.expectedVersion != this.owner.version)
                {
                    throw new InvalidOperationException(CVC.B(33382));
                }
            }

            public bool MoveNext()
            {
                this.CheckVersion();
                try
                {
                    // If owner was cleared by Dispose, reading Count here raises a
                    // NullReferenceException, which is reported as ObjectDisposedException.
                    return (++this.position < this.owner.Count);
                }
                catch (NullReferenceException exception)
                {
                    throw new ObjectDisposedException(CVC.B(33530), exception);
                }
            }

            public void Reset()
            {
                this.CheckVersion();
                if (this.owner == null)
                {
                    throw new ObjectDisposedException(CVC.B(33530));
                }
                // Puts the cursor back before the first element, so the next MoveNext lands on
                // index 0.
                this.position = -1;
            }
        }
    }
}
