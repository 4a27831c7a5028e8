/*
 * Tests, builds, converts and reads RGB quad palettes for up to 8 bits per channel. Palette length
 * is always LevelCount(bits), so bits above 8 yield an empty palette. The gray and ramp checks
 * reject null palettes and those shorter than MinimumLength before looking at entries. Ramp
 * builders and ResamplePalette take a divisor and a rounding term from MathUtil tables indexed by
 * bits. ReadQuad and ReadQuads decode 4-byte records stored blue, green, red, reserved.
 */
using System;
using App.ByteConversion;
using ImageGear.Core;

namespace Palettes
{
    internal sealed class PaletteHelper
    {
        /// <summary>
        /// Example: 4 gives 16 levels, 8 gives 256, and 9 gives 0.
        /// </summary>
        public static int LevelCount(int i)
        {
            if (i > 8)
            {
                return 0;
            }
            return 1 << i;
        }

        /// <summary>
        /// Every one of the three channels must be no greater; Reserved is ignored.
        /// </summary>
        public static bool IsLessOrEqual(IImGearRGBQuad first, IImGearRGBQuad second)
        {
            return first.Red<=second.Red && first.Green<=second.Green && first.Blue<=second.Blue;
        }

        /// <summary>
        /// Equal neighbours are allowed, so a palette of repeated grays still counts as ascending.
        /// </summary>
        public static bool IsAscendingGray(ImGearRGBQuad[] palette)
        {
            if (palette == null || MinimumLength > palette.Length)
            {
                return false;
            }
            for (int i = 1; i < palette.Length; i++)
            {
                if (!IsLessOrEqual(palette[i - 1], palette[i]) || !palette[i].IsGray())
                {
                    return false;
                }
            }
            // The loop starts at 1 and checks gray only for later entries, so the first entry is
            // tested here.
            return palette[0].IsGray();
        }

        public static bool IsDescendingGray(ImGearRGBQuad[] palette)
        {
            if (palette == null || MinimumLength > palette.Length)
            {
                return false;
            }
            for (int i = 1; i < palette.Length; i++)
            {
                if (!IsLessOrEqual(palette[i], palette[i - 1]) || !palette[i].IsGray())
                {
                    return false;
                }
            }
            return palette[0].IsGray();
        }

        public static bool IsLinearAscendingRamp(ImGearRGBQuad[] palette)
        {
            if (palette == null || MinimumLength > palette.Length)
            {
                return false;
            }
            // Sets bitsPerChannel to the bit length of Length-1, with a minimum of 1. Example:
            // length 16 gives num2 = 7, three shifts, 4 bits; length 2 gives 1 bit.
            int bitsPerChannel = 1;
            int num2 = (palette.Length - 1) >> 1;
            while (num2 > 0)
            {
                bitsPerChannel++;
                num2 = num2 >> 1;
            }
            int num3 = (int)LutDepthChecks.a(bitsPerChannel);
            // Half the divisor turns the division below into rounding to the nearest value.
            int num4 = num3 / 2;
            if (num3 == 0)
            {
                return false;
            }
            for (int j = 0; j < palette.Length; j++)
            {
                if (!palette[j].IsGray())
                {
                    return false;
                }
                // Only Red is compared because the gray test has already passed.
                if ((byte)(((255 * j) + num4) / num3) != palette[j].Red)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsLinearDescendingRamp(ImGearRGBQuad[] palette)
        {
            if (palette == null || MinimumLength > palette.Length)
            {
                return false;
            }
            int bitsPerChannel = 1;
            int num2 = (palette.Length - 1) >> 1;
            while (num2 > 0)
            {
                bitsPerChannel++;
                num2 = num2 >> 1;
            }
            int num3 = (int)LutDepthChecks.a(bitsPerChannel);
            int num4 = num3 / 2;
            if (num3 == 0)
            {
                return false;
            }
            for (int j = 0; j < palette.Length; j++)
            {
                if (!palette[j].IsGray())
                {
                    return false;
                }
                // Expects the ascending ramp value of the mirrored index Length-1-j.
                if ((byte)(((255 * (palette.Length - 1 - j)) + num4) / num3) != palette[j].Red)
                {
                    return false;
                }
            }
            return true;
        }

        public static ImGearRGBQuad[] CreatePalette(int bits)
        {
            return new ImGearRGBQuad[LevelCount(bits)];
        }

        public static ImGearRGBQuad[] CreateAscendingRamp(int bits)
        {
            ImGearRGBQuad[] quadArray = CreatePalette(bits);
            // Indexing these tables with bits outside their range throws IndexOutOfRangeException.
            int num = (int)MathUtil.cxg[bits];
            int num2 = (int)MathUtil.cxh[bits];
            int i = quadArray.Length;
            while (i-- != 0)
            {
                // Fills from the last index down to 0 and sets all three channels to the same
                // rounded level; Reserved is left unchanged.
                quadArray[i].Red = quadArray[i].Green = quadArray[i].Blue = (byte)(((255 * i) + num2) / num);
            }
            return quadArray;
        }

        public static ImGearRGBQuad[] CreateDescendingRamp(int bits)
        {
            ImGearRGBQuad[] quadArray = CreatePalette(bits);
            int num = (int)MathUtil.cxg[bits];
            int num2 = (int)MathUtil.cxh[bits];
            int i = quadArray.Length;
            while (i-- != 0)
            {
                quadArray[i].Red = quadArray[i].Green = quadArray[i].Blue = (byte)(255 - (((255 * i) + num2) / num));
            }
            return quadArray;
        }

        /// <summary>
        /// Works in place and leaves Reserved unchanged; applying it twice restores the original
        /// colours.
        /// </summary>
        public static void InvertPalette(ImGearRGBQuad[] palette)
        {
            for (int i = 0; i < palette.Length; i++)
            {
                palette[i].Red = (byte)(255 - palette[i].Red);
                palette[i].Blue = (byte)(255 - palette[i].Blue);
                palette[i].Green = (byte)(255 - palette[i].Green);
            }
        }

        public static ImGearRGBQuad[] ResamplePalette(ImGearRGBQuad[] palette, int bits)
        {
            ImGearRGBQuad[] quadArray = CreatePalette(bits);
            int num = (int)MathUtil.cxg[bits];
            int num2 = (int)MathUtil.cxh[bits];
            int num3 = palette.Length - 1;
            int length = quadArray.Length;
            while (length-- != 0)
            {
                // Maps each target index onto the source range 0 to Length-1 with the tables'
                // rounding; entries are copied by assignment.
                int num5 = (num2 + (length * num3)) / num;
                quadArray[length] = palette[num5];
            }
            return quadArray;
        }

        public static ImGearRGBQuad[] ResizePalette(ImGearRGBQuad[] palette, int bits)
        {
            ImGearRGBQuad[] quadArray = CreatePalette(bits);
            // Copies the shorter of the two lengths. Example: a 4-entry palette resized to bits 4
            // fills 4 of 16 entries and leaves the rest default.
            Array.Copy(palette, quadArray, Math.Min(palette.Length, quadArray.Length));
            return quadArray;
        }

        public static void ReadQuad(ref ImGearRGBQuad quad, byte[] buffer, int offset)
        {
            quad.Blue = buffer[offset];
            quad.Green = buffer[offset + 1];
            quad.Red = buffer[offset + 2];
            quad.Reserved = buffer[offset + 3];
        }

        public static void ReadQuads(ImGearRGBQuad[] palette, byte[] buffer, int offset)
        {
            // The buffer needs offset + 4 * palette.Length bytes; offset is a local copy, so the
            // caller's value does not move.
            for (int i = 0; i < palette.Length; i++)
            {
                ReadQuad(ref palette[i], buffer, offset);
                offset += BytesPerQuad;
            }
        }

        /// <summary>
        /// Only static members are used, so no instances are made.
        /// </summary>
        private PaletteHelper()
        {
        }

        /// <summary>
        /// Shared by the four gray and ramp checks; a single entry can never qualify.
        /// </summary>
        private static readonly int MinimumLength = 2;
        public static readonly int BytesPerQuad = 4;
    }
}
