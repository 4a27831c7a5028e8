using System;

namespace Drarivan.BarcodeXpressSdk.Exceptions
{
    /// <summary>
    /// The barcode worker could not be initialized or reported an error.
    /// </summary>
    public class InternalErrorException : Exception
    {
        public InternalErrorException(string message) : base(message)
        {
        }
    }
}
