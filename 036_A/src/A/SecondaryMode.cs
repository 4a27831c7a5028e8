/*
 * Names two alternative secondary modes.
 */
namespace A
{
    internal enum SecondaryMode
    {
        First,
        Second
    }
}
