/*
 * Declares six read-write boolean flags, Flag1 to Flag6, for an implementing type.
 */
#nullable disable
namespace Annotations.Attributes;

internal interface IFlagProperties
{
    bool Flag1 { get; set; }

    bool Flag2 { get; set; }

    bool Flag3 { get; set; }

    bool Flag4 { get; set; }

    bool Flag5 { get; set; }

    bool Flag6 { get; set; }
}
