#nullable disable
namespace App.Core;

/// <summary>
/// Initial is 0, so default(ScanState) is Initial.
/// </summary>
internal enum ScanState
{
    Initial,
    Running,
    Finished,
}
