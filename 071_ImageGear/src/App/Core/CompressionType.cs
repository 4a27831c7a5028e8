/*
 * Numbers fourteen values, Type0 to Type13, upward from 0, then gives each a second name. An alias
 * and its TypeN are the same value, so a switch cannot list both as case labels.
 */
#nullable disable
namespace App.Core;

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
    // the maker-note vendors the EXIF maker-note reader tells apart
    UNKNOWN = Type0,
    OLYMPUS2 = Type1,
    OLYMPUS = Type2,
    NIKON1 = Type3,
    NIKON2 = Type4,
    FUJI = Type5,
    PENTAX = Type6,
    SANYO = Type7,
    EPSON = Type8,
    LEICA = Type9,
    PANASONIC = Type10,
    RICOH = Type11,
    SIGMA = Type12,
    FOVEON = Type13,
}
