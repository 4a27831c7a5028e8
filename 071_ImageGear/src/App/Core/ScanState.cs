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
    // the same numbers as the common metadata's tags: the root, the compression, the resolution layer count
    A = Initial,
    a = Running,
    B = Finished,
}
