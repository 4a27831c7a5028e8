#nullable disable
namespace App.Core;

/// <summary>
/// Implicit values run from 0 to 13 in declaration order. Inserting a member shifts every later
/// value.
/// </summary>
internal enum CompressionType
{
    Type0,
    Type1,
    Type2,
    Type3,
    Type4,
    Type5,
    Type6,
    Type7,
    Type8,
    Type9,
    Type10,
    Type11,
    Type12,
    Type13,
}
