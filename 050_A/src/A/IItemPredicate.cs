/*
 * Declares a yes-or-no test applied to single items of one type.
 */
namespace A {
    internal interface IItemPredicate<T> {
        bool Matches(T item);
    }
}
