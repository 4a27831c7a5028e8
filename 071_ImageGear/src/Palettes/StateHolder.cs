/*
 * Keeps one 64-bit value, Bits, readable and writable as a flag, an int or a long.
 */
namespace Palettes
{
    internal class StateHolder
    {
        #region Data members

        internal long Bits;

        #endregion Data members

        #region Class constructors

        public StateHolder()
        {
            Bits = 0L;
        }

        #endregion Class constructors

        #region Public Methods

        public bool Enabled
        {
            get
            {
                if (Bits != 0L)
                    return true;
                return false;
            }
            // Writing true stores 1, yet any non-zero Bits reads as true.
            set { Bits = value ? 1 : 0; }
        }

        public int Slot
        {
            // The cast keeps only the low 32 bits.
            get { return (int)Bits; }
            set { Bits = value; }
        }

        public long Value
        {
            get { return Bits; }
            set { Bits = value; }
        }

        #endregion
    }
}
