#nullable disable
namespace App.Core;

/// <summary>
/// Starts at 1, so default(PageMode) is 0 and matches no named member.
/// </summary>
internal enum PageMode
{
    Mode1 = 1,
    Mode2 = 2,
    Mode3 = 3,
}
