/*
 * Holds per-conversion counters and values; Last starts at -1, and every other field starts at its
 * default.
 */
namespace App.Core
{
    internal class ConversionState
    {
        public int Width;
        public int[] Values;
        public int Count;
        public LevelKind Mapping;
        public bool Done;
        public int Index;
        public int Last = -1;

        public ConversionState()
        {
        }
    }
}
