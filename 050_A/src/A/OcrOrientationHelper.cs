/*
 * Converts between rotation angles and ImGearOCROrientationMode values. A maps exact angles such
 * as the one MUD.Recognize passes. B sorts any angle into quarter turns around 0, 90, 180 and 270,
 * with an optional flip. D maps a mode back to its angle with the flip dropped, and C and E test
 * and toggle the flip.
 */
using ImageGear.OCR;

namespace A
{
    /// <summary>
    /// Class of misc. functions that assists in describing the orientation of OCR letters
    /// </summary>
    internal static class OcrOrientationHelper
    {
        /// <summary>
        /// The warning code A raises for any angle other than 0, 90, 180 or 270.
        /// </summary>
        private const ImageGear.Core.ImGearErrorCodes OrientationWarningCode = ImageGear.Core.ImGearErrorCodes.REC_ZONE_ZERO_AREA;

        /// <summary>
        /// Only the four exact values map. For example, 89 or 360 raises a warning carrying the
        /// angle and returns NO instead of throwing.
        /// </summary>
        public static ImGearOCROrientationMode A(int rotationAngle)
        {
            switch (rotationAngle)
            {
                case 0:
                    return ImGearOCROrientationMode.NO;
                case 90:
                    return ImGearOCROrientationMode.LEFT;
                case 180:
                    return ImGearOCROrientationMode.DOWN;
                case 270:
                    return ImGearOCROrientationMode.RIGHT;
                default:
                    {
                        string desc = string.Format(BVD.B(19756), rotationAngle);
                        ImageGear.Core.ImGearWarning.Raise(OrientationWarningCode, desc);
                        return ImGearOCROrientationMode.NO;
                    }
            }
        }


        /// <summary>
        /// Folds the angle toward 0 to 360 before bucketing. For example, -30 becomes -30 + 360 =
        /// 330, which lands in the last branch as NO, while 100 lands in [45, 135) and gives LEFT,
        /// or LEFT_FLIPPED with offset. -360 becomes 360, which also reaches the last branch.
        /// </summary>
        public static ImGearOCROrientationMode B(double angle, bool offset)
        {

            if (angle < 0)
                angle = angle % 360 + 360;
            else
                angle %= 360;

            // Lower bounds are inclusive, so exactly 45 gives LEFT and exactly 135 gives DOWN.
            if (angle >= 45 && angle < 135)
            {
                if (offset)
                    return ImGearOCROrientationMode.LEFT_FLIPPED;
                else
                    return ImGearOCROrientationMode.LEFT;
            }
            else if (angle >= 135 && angle < 225)
            {
                if (offset)
                    return ImGearOCROrientationMode.DOWN_FLIPPED;
                else
                    return ImGearOCROrientationMode.DOWN;
            }
            else if (angle >= 225 && angle < 315)
            {
                if (offset)
                    return ImGearOCROrientationMode.RIGHT_FLIPPED;
                else
                    return ImGearOCROrientationMode.RIGHT;
            }
            else
            {
                // Covers [315, 360), [0, 45) and any value no range test accepts, such as NaN.
                if (offset)
                    return ImGearOCROrientationMode.FLIPPED;
                else
                    return ImGearOCROrientationMode.NO;

            }
        }

        internal static bool C(ImGearOCROrientationMode orient)
        {
            if (orient == ImGearOCROrientationMode.FLIPPED ||
               orient == ImGearOCROrientationMode.RIGHT_FLIPPED ||
                orient == ImGearOCROrientationMode.DOWN_FLIPPED ||
               orient == ImGearOCROrientationMode.LEFT_FLIPPED)
                return true;
            else
                return false;

        }
        /// <summary>
        /// Undoes A with the flip ignored, so D(A(270)) is 270. NO, FLIPPED and any unlisted mode
        /// give 0.
        /// </summary>
        internal static double D(ImGearOCROrientationMode orientation)
        {
            switch (orientation)
            {
                case ImGearOCROrientationMode.DOWN:
                case ImGearOCROrientationMode.DOWN_FLIPPED:
                    {
                        return 180;
                    }
                case ImGearOCROrientationMode.RIGHT:
                case ImGearOCROrientationMode.RIGHT_FLIPPED:
                    {
                        return 270;
                    }
                case ImGearOCROrientationMode.LEFT:
                case ImGearOCROrientationMode.LEFT_FLIPPED:
                    {
                        return 90;
                    }
                case ImGearOCROrientationMode.NO:
                case ImGearOCROrientationMode.FLIPPED:
                default:
                    {
                        return 0;
                    }
            }
        }
        /// <summary>
        /// Swaps each mode with its flipped counterpart, so applying E twice returns any of the
        /// eight listed modes. An unlisted mode becomes NO.
        /// </summary>
        internal static ImGearOCROrientationMode E(ImGearOCROrientationMode orientation)
        {
            switch (orientation)
            {
                case ImGearOCROrientationMode.DOWN:
                    {
                        return ImGearOCROrientationMode.DOWN_FLIPPED;
                    }
                case ImGearOCROrientationMode.DOWN_FLIPPED:
                    {
                        return ImGearOCROrientationMode.DOWN;
                    }
                case ImGearOCROrientationMode.LEFT:
                    {
                        return ImGearOCROrientationMode.LEFT_FLIPPED;
                    }
                case ImGearOCROrientationMode.LEFT_FLIPPED:
                    {
                        return ImGearOCROrientationMode.LEFT;
                    }
                case ImGearOCROrientationMode.RIGHT:
                    {
                        return ImGearOCROrientationMode.RIGHT_FLIPPED;
                    }
                case ImGearOCROrientationMode.RIGHT_FLIPPED:
                    {
                        return ImGearOCROrientationMode.RIGHT;
                    }
                case ImGearOCROrientationMode.NO:
                    {
                        return ImGearOCROrientationMode.FLIPPED;
                    }
                case ImGearOCROrientationMode.FLIPPED:
                    {
                        return ImGearOCROrientationMode.NO;
                    }
                default:
                    {
                        return ImGearOCROrientationMode.NO;
                    }
            }
        }
    }
}
