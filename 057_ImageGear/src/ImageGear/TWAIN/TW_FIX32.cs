using System;
using System.Runtime.InteropServices;

namespace ImageGear.TWAIN
{
    /// <summary>
    /// TW_FIX32: a fixed-point number, a signed whole part and a fraction in 1/65536.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TW_FIX32
    {
        /// <summary>
        /// Whole
        /// </summary>
        public Int16 Whole;
        /// <summary>
        /// Frac
        /// </summary>
        public UInt16 Frac;

        internal double ToDouble()
        {
            return Whole + Frac / 65536.0;
        }

        /// <summary>
        /// Rounds to the nearest 1/65536, as the TWAIN specification's conversion does.
        /// </summary>
        internal void FromDouble(double value)
        {
            Int32 fixedValue = (Int32)(value * 65536.0 + 0.5);
            Whole = (Int16)(fixedValue >> 16);
            Frac = (UInt16)(fixedValue & 0xFFFF);
        }
    }

    /// <summary>
    /// TW_RANGE
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TW_RANGE
    {
        /// <summary>
        /// ItemType
        /// </summary>
        public UInt16 ItemType;
        /// <summary>
        /// MinValue
        /// </summary>
        public UInt32 MinValue;
        /// <summary>
        /// MaxValue
        /// </summary>
        public UInt32 MaxValue;
        /// <summary>
        /// StepSize
        /// </summary>
        public UInt32 StepSize;
        /// <summary>
        /// DefaultValue
        /// </summary>
        public UInt32 DefaultValue;
        /// <summary>
        /// CurrentValue
        /// </summary>
        public UInt32 CurrentValue;
    }
}
