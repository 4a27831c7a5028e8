namespace Drarivan.Loader.Net
{
    using System;
    using System.Security;
    using System.Runtime.Serialization;

    /// <summary>
    /// The exception is thrown by the WorkerLoader class.
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic", Justification = "Only used inside of workerloader and workerimports")]
    internal class WorkerLoaderException : Exception, ISerializable
    {
        /// <summary>Initializes a new instance of the <see cref="WorkerLoaderException"/> class.</summary>
        public WorkerLoaderException()
        { }

        /// <summary>Initializes a new instance of the <see cref="WorkerLoaderException"/> class with a specified error message.</summary>
        /// <param name="message">The string containing the error message.</param>
        public WorkerLoaderException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="WorkerLoaderException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.</summary>
        /// <param name="message">The string containing the error message.</param>
        /// <param name="inner">The inner exception.</param>
        public WorkerLoaderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
