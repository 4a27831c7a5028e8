using System;

namespace ImageGear.Comparison
{
    /// <summary>
    /// The kind of a change list entry: a run of items removed from the original list, or a run
    /// of items added from the new list.
    /// </summary>
    internal enum CListOp
    {
        DELETE,
        INSERT
    }
}
