/*
 * Holds two integers as a plain value pair.
 */
namespace A
{
    internal struct IntPair
    {
        public int First;
        public int Second;
    }
}
