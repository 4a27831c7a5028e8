namespace Drarivan.Loader.Net
{
    using System.Text;
    using A;
    using ImageGear.Core;
    using System.Globalization;

    /// <summary>
    ///  Localized exception messages.
    /// </summary>
    internal class BarcodeErrors
    {
        /// <summary>
        /// The error code reported for most barcode failures.
        /// </summary>
        private const ImGearErrorCodes DefaultErrorCode = ImGearErrorCodes.BARCODE_FAILURE;

        /// <summary>
        /// The error code reported for status 9011.
        /// </summary>
        private const ImGearErrorCodes AlternateErrorCode = (ImGearErrorCodes)1;

        /// <summary>
        /// Default private constructor.
        /// </summary>
        private BarcodeErrors()
        {
        }

        /// <summary>
        /// EncodeStreamFailed exception.
        /// </summary>
        /// <param name="status">Status code</param>
        static public void EncodeStreamFailed(int status)
        {
            // Each known status maps to a message from the packed table. Every branch throws, so
            // the break statements are never reached.
            switch (status)
            {
                case 9000:
                    // The third argument is the status code carried by the exception.
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x23F), 9000);
                    break;

                case 9001:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x268), 9001);
                    break;

                case 9002:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x28B), 9003);
                    break;

                case 9003:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x2B8), 9003);
                    break;

                case 9004:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x2D5), 9004);
                    break;

                case 9005:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x300), 9005);
                    break;

                case 9006:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x331), 9006);
                    break;

                case 9007:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x34C), 9007);
                    break;

                case 9008:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x37F), 9008);
                    break;

                case 9009:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x3B4), 9009);
                    break;

                case 9010:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x3EB), 9010);
                    break;

                case 9011:
                    // Status 9011 is the only one reported under the alternate ImageGear error
                    // code. All others use the default.
                    ImGearException.ThrowError(AlternateErrorCode, WorkerLoaderStrings.GetString(0x428), 9011);
                    break;

                case 9012:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x447), 9012);
                    break;

                case 9013:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x462), 9013);
                    break;

                case 9014:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x489), 9014);
                    break;

                case 9015:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x4A6), 9015);
                    break;

                // Statuses 9016 to 9099, 9103, 9107 to 9199 and those above 9200 all fall to the
                // default branch.
                case 9100:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x4E3), 9100);
                    break;

                case 9101:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x50E), 9101);
                    break;

                case 9102:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x55B), 9102);
                    break;

                case 9104:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x5AE), 9104);
                    break;

                case 9105:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x613), 9105);
                    break;

                case 9106:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x656), 9106);
                    break;

                case 9200:
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x6F8), 9200);
                    break;

                default:
                    string statusAsString;
                    // An empty culture name gives the invariant culture, so the number is
                    // formatted the same way in every locale.
                    CultureInfo ci = new CultureInfo(string.Empty);
                    statusAsString = status.ToString(ci);
                    // An unknown status is put into the message, and the exception carries status
                    // 9500.
                    ImGearException.ThrowError(DefaultErrorCode, WorkerLoaderStrings.GetString(0x757) + statusAsString, 9500);
                    break;
            }
        }
    }
}
