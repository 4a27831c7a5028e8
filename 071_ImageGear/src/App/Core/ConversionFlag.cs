/*
 * Wraps a single Enabled bit as a value: negation and AND build new flags, and equality compares
 * only Enabled. From enables the flag only for a raster page with a non-null, non-disposed context
 * whose Transparency is enabled. Every other case gives a disabled flag.
 */
using ImageGear.Core;

namespace App.Core
{
    internal struct ConversionFlag
    {
        public bool Enabled;

        public static ConversionFlag Off()
        {
            return new ConversionFlag() { Enabled = false };
        }

        public static ConversionFlag From(ImGearPage page, ConversionContext context)
        {
            ConversionFlag result = default(ConversionFlag);
            if (page is ImGearRasterPage && context != null && !context.IsDisposed)
            {
                result.Enabled = context.Transparency.Enabled;
            }
            return result;
        }

        public static ConversionFlag operator !(ConversionFlag flag)
        {
            // Setting the only field makes result definitely assigned, so no constructor call is
            // needed.
            ConversionFlag result;
            result.Enabled = !flag.Enabled;
            return result;
        }

        public static ConversionFlag operator &(ConversionFlag left, ConversionFlag right)
        {
            ConversionFlag result;
            result.Enabled = left.Enabled & right.Enabled;
            return result;
        }

        /// <summary>
        /// Two ConversionFlag values compare equal when their Enabled values are the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ConversionFlag))
            {
                return false;
            }
            return Enabled == ((ConversionFlag)obj).Enabled;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(ConversionFlag left, ConversionFlag right)
        {
            // Routes through Equals, which boxes the right operand; any two disabled flags, such
            // as default values, compare equal.
            return left.Equals(right);
        }

        public static bool operator !=(ConversionFlag left, ConversionFlag right)
        {
            return !left.Equals(right);
        }
    }
}
