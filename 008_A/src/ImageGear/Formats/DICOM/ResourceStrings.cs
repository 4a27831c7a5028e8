using A;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// The display settings' hidden strings: the same encrypted table as QHC, which is not in the
    /// repository; Get returns QHC's token for the entry.
    /// </summary>
    internal static class ResourceStrings
    {
        internal static string Get(int index)
        {
            return QHC.B(index);
        }
    }
}
