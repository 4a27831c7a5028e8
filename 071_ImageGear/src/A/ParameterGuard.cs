/*
 * Checks arguments and reports failures through ImGearException.ThrowError instead of returning a
 * status. Overloads without a message pass an empty string. NotNull, AreEqual and Fail all go
 * through IsTrue, which uses PARAMETER_HAS_INVALID_VALUE, while the not-implemented helpers use
 * NOT_IMPLEMENTED_YET.
 */
namespace A
{
    using System;
    using ImageGear.Core;

    internal sealed class ParameterGuard
    {
        /// <summary>
        /// The private constructor stops instances being created outside the class, so the members
        /// are used only through static calls.
        /// </summary>
        private ParameterGuard()
        {
        }

        public static void NotNull(object value)
        {
            NotNull(value, string.Empty);
        }

        public static void NotNull(object value, string message)
        {
            IsTrue(value != null, message);
        }

        public static void AreEqual(object value, object expected)
        {
            AreEqual(value, expected, string.Empty);
        }

        public static void AreEqual(object value, object expected, string message)
        {
            // value is dereferenced, so a null value throws NullReferenceException before the
            // check runs. The comparison uses value's own Equals, so boxed 1 equals boxed 1 but
            // not boxed 1L.
            IsTrue(value.Equals(expected), message);
        }

        public static void IsTrue(bool condition)
        {
            IsTrue(condition, string.Empty);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, message);
            }
        }

        public static void Fail()
        {
            // Supplies a fixed message from TFB.B, unlike the other parameterless overloads, which
            // pass an empty string.
            Fail(TFB.B(0xd44b));
        }

        public static void Fail(string message)
        {
            IsTrue(false, message);
        }

        public static void NotImplemented()
        {
            ThrowNotImplemented(string.Empty);
        }

        public static void NotImplemented(string message)
        {
            ThrowNotImplemented(message);
        }

        public static void ThrowNotImplemented()
        {
            ThrowNotImplemented(string.Empty);
        }

        public static void ThrowNotImplemented(string message)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, message);
        }
    }
}
