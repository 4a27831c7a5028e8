using System;
using System.Globalization;

namespace ImageGear.Core
{
    /// <summary>
    /// The exception the toolkit raises: it carries an <see cref="ImGearErrorCodes"/> value beside
    /// the message.
    /// </summary>
    [Serializable]
    public class ImGearException : Exception
    {
        private readonly ImGearErrorCodes errorCode;

        public ImGearException(ImGearErrorCodes errorCode)
            : this(errorCode, errorCode.ToString())
        {
        }

        public ImGearException(ImGearErrorCodes errorCode, string message)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        public ImGearException(ImGearErrorCodes errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Gets the code of the error.
        /// </summary>
        public ImGearErrorCodes ErrorCode
        {
            get { return errorCode; }
        }

        /// <summary>
        /// Throws an exception with the code's name as its message.
        /// </summary>
        public static void ThrowError(ImGearErrorCodes errorCode)
        {
            throw new ImGearException(errorCode);
        }

        /// <summary>
        /// Throws an exception; the message is formatted with the arguments when there are any.
        /// </summary>
        public static void ThrowError(ImGearErrorCodes errorCode, string message, params object[] args)
        {
            throw new ImGearException(errorCode, Format(message, args));
        }

        public static void ThrowErrorWithInner(ImGearErrorCodes errorCode, string message, Exception innerException)
        {
            throw new ImGearException(errorCode, message, innerException);
        }

        public static void Throw(ImGearErrorCodes errorCode, string message, Exception innerException)
        {
            ThrowErrorWithInner(errorCode, message, innerException);
        }

        internal static void A(ImGearErrorCodes errorCode, string message, Exception innerException)
        {
            ThrowErrorWithInner(errorCode, message, innerException);
        }

        internal static void H(ImGearErrorCodes errorCode, string message, Exception innerException)
        {
            ThrowErrorWithInner(errorCode, message, innerException);
        }

        private static string Format(string message, object[] args)
        {
            if (message == null || args == null || args.Length == 0)
            {
                return message;
            }
            try
            {
                return string.Format(CultureInfo.InvariantCulture, message, args);
            }
            catch (FormatException)
            {
                return message;
            }
        }
    }
}
