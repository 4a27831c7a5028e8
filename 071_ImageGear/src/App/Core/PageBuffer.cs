/*
 * Struct that pairs an object array with Index and Length; a copy shares the same array.
 */
#nullable disable
namespace App.Core;

internal struct PageBuffer
{
    public int Index;
    public int Length;
    public object[] Items;
}
