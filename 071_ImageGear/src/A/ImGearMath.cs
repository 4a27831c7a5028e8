/*
 * Static numeric helpers: clamping for several numeric types, integer round-up division, degree
 * and radian conversion, and two per-bit-depth tables that the static constructor fills once. Both
 * tables are indexed by bit depth, up to the maximum LUT depth.
 */
using System;


namespace A
{
    internal sealed class ImGearMath
    {
        private ImGearMath()
        {
        }

        public static double Clamp(double min, double value, double max)
        {
            // Raises value to min, then lowers it to max, so Clamp(0, 300, 255) gives 255; if min
            // exceeds max, the result is max.
            return Math.Min(max, Math.Max(min, value));
        }
        public static byte Clamp(byte min, byte value, byte max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static ushort Clamp(ushort min, ushort value, ushort max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static uint Clamp(uint min, uint value, uint max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static ulong Clamp(ulong min, ulong value, ulong max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static sbyte Clamp(sbyte min, sbyte value, sbyte max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static short Clamp(short min, short value, short max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static int Clamp(int min, int value, int max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static long Clamp(long min, long value, long max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static int DivideRoundUp(int value, int divisor)
        {
            // Integer ceiling for positive inputs: DivideRoundUp(10, 4) computes 13 / 4 = 3.
            return (value + divisor - 1) / divisor;
        }
        public static int RoundUpToMultiple(int value, int multiple)
        {
            // Rounds up to a multiple: RoundUpToMultiple(10, 4) gives 13 / 4 * 4 = 12, and an
            // exact multiple stays unchanged.
            return (value + multiple - 1) / multiple * multiple;
        }

        public static readonly double DegreesToRadiansFactor = 0.017453292519943295;
        public static readonly double HalfPi = Math.PI / 2;

        public static double ToRadians(double degrees)
        {
            return (degrees * ImGearMath.DegreesToRadiansFactor);
        }
        public static double ToDegrees(double radians)
        {
            return (radians / ImGearMath.DegreesToRadiansFactor);
        }
         
        public static readonly uint[] MaxValues;
        public static readonly uint[] HalfRanges;

        static ImGearMath()
        {
            MaxValues = new uint[App.ByteConversion.LutDepthChecks.MaxLUTDepth + 1];
            for (int i = 1; i < MaxValues.Length; i++)
            {
                // Equals 2^i - 1, the largest i-bit value, so i = 8 gives 128 + 128 - 1 = 255.
                // Adding two 2^(i-1) terms keeps every shift count at most 31, because C# masks a
                // uint shift count to five bits.
                MaxValues[i] = ((uint)1 << (i - 1)) + ((uint)1 << (i - 1)) - 1;
            }

            HalfRanges = new uint[App.ByteConversion.LutDepthChecks.MaxLUTDepth + 1];
            for (int i = 2; i < HalfRanges.Length; i++)
            {
                // Half of the 2^i range, so i = 8 gives 128; entries 0 and 1 are zero.
                HalfRanges[i] = ((uint)1 << (i - 1));
            }
            HalfRanges[1] = 0;
        }
    }
}
