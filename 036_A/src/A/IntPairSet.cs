/*
 * Holds four integer pairs as one value.
 */
namespace A
{
    internal struct IntPairSet
    {
        public IntPair First;
        public IntPair Second;
        public IntPair Third;
        public IntPair Fourth;
    }
}
