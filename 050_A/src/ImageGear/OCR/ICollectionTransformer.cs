/*
 * Generic contract taking a collection and returning a collection of the same element type.
 */
using System.Collections;
using System.Collections.Generic;

namespace ImageGear.OCR {
    interface ICollectionTransformer<T> {
        ICollection<T> Transform(ICollection<T> items);
    }
}
