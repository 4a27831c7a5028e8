/*
 * Generic contract that answers a yes-or-no test for a single item.
 */
namespace A
{
    internal interface MTD<T>
    {
        bool E(T item);
    }
}
