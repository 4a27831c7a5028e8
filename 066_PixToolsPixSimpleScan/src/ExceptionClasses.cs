using System;

using System.Runtime.Serialization;
using PixTools.PixCore;

namespace PixTools.PixSimpleScan
{
    /// <summary>
    /// An exception of this type is thrown when the parameter is not valid.
    /// </summary>
    [Serializable()]
    public class PixInvalidParameterException : PixException
    {
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="PixInvalidParameterException"/> class with default 
        /// properties.
        /// </summary>
        public PixInvalidParameterException() : base() { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="PixInvalidParameterException"/> class with a specified 
        /// error message.
        /// </summary>
        /// <param name="message">
        /// A <see cref="String"/> that describes the error. The content of 
        /// <i>message</i> is intended to be understood by humans. The caller 
        /// of this constructor is required to ensure that this string has been 
        /// localized for the current system culture.
        /// </param>
        public PixInvalidParameterException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="PixInvalidParameterException"/> class with a specified 
        /// error message and a reference to the inner exception that is the 
        /// cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the
        /// <i>innerException</i> parameter is not <b>null</b>, the current
        /// exception is raised in a <b>catch</b> block that handles the inner 
        /// exception.
        /// </param>
        public PixInvalidParameterException(string message, Exception innerException) : 
            base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="PixInvalidParameterException"/>
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized 
        /// object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual 
        /// information about the source or destination.
        /// </param>
        protected PixInvalidParameterException(SerializationInfo info, 
                                               StreamingContext context) : 
            base(info, context) { }

    }

    /// <summary>
    /// An exception of this type is thrown when no any page event subscribers were created.
    /// </summary>
    [Serializable()]
    public class PixSSNoSubscribersException : PixException
    {
        /// <summary>
        /// Thrown by SimpleScanner.Scan when OnPage has no handler, so the scan loop never starts
        /// without a page consumer.
        /// </summary>
        public PixSSNoSubscribersException() : base() { }
        /// <summary>
        /// The message is passed to PixException unchanged; no localization is done here.
        /// </summary>
        public PixSSNoSubscribersException(string message) : base(message) { }
        /// <summary>
        /// Use this form when wrapping another failure so the original cause stays reachable
        /// through InnerException.
        /// </summary>
        public PixSSNoSubscribersException(string message, Exception innerException) :
            base(message, innerException) { }
        /// <summary>
        /// Needed so the exception can be rebuilt when deserialized, which the Serializable
        /// attribute requires of an exception type.
        /// </summary>
        protected PixSSNoSubscribersException(SerializationInfo info, StreamingContext context) :
            base(info, context) { }
    }
}
