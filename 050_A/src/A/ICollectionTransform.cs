/*
 * Declares a step that turns a collection of items into another collection of the same element
 * type.
 */
using System.Collections.Generic;

namespace A {
    internal interface ICollectionTransform<T0> {
        ICollection<T0> Transform(ICollection<T0> items);
    }
}
