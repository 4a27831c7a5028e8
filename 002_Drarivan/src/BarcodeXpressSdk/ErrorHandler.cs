using System;
using Drarivan.BarcodeXpressSdk.Exceptions;

namespace Drarivan.BarcodeXpressSdk
{
    /// <summary>
    /// Turns a status the native worker returned into an exception. A warning is let through, so the
    /// caller goes on with the value it has.
    /// </summary>
    internal static class ErrorHandler
    {
        internal static void HandleBarcodeError(int barcodeStatus)
        {
            if (barcodeStatus == (int)BarcodeStatus.Status_OK || barcodeStatus == (int)BarcodeStatus.Status_Warning)
            {
                return;
            }
            throw new InternalErrorException("The barcode worker returned status " + barcodeStatus + ".");
        }
    }
}
