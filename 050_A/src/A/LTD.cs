/*
 * Generic contract that maps one collection of items to another collection.
 */
using System.Collections.Generic;

namespace A
{
    internal interface LTD<T>
    {
        ICollection<T> A(ICollection<T> items);
    }
}
