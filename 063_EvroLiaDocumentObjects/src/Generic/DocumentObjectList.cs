using System.Collections.Generic;
using System.Xml.XPath;


using EvroLia.Serialization;
using EvroLia.Messaging;

namespace EvroLia.DocumentObjects.Generic
{
    /// <summary>
    /// DocumentObjectList is a list specialized to hold an arbitrary implementation of IDocumentObject.
    /// </summary>
    public class DocumentObjectList<T> : List<T>, IEnumerable<IDocumentObject>
        where T: IDocumentObject
    {
        /// <summary>
        /// Explicit implementation, so foreach over the typed list still uses List&lt;T&gt;'s
        /// enumerator. Only access as IEnumerable&lt;IDocumentObject&gt; uses this one.
        /// </summary>
        IEnumerator<IDocumentObject> IEnumerable<IDocumentObject>.GetEnumerator()
        {
            return new DocumentObjectEnumerator<T>(this);
        }

        #region IEnumerable<IDocumentObject> Members

        #endregion
    }
}
