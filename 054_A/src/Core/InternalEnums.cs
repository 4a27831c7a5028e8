/*
 * Holds internal option enumerations. Most are plain choices, while Options and Markers are
 * [Flags] bit sets and Capabilities uses powers of two without the attribute. Several start above
 * zero or skip values, so default(T) or an unchecked int cast can produce a value with no member
 * name.
 */
using System;

namespace Core
{
    [Flags]
    internal enum Options : int
    {
        /// <summary>
        /// Zero means no flags. HasFlag(Options.None) is true for any value, so test for None with
        /// equality.
        /// </summary>
        None = 0,
        Flag1 = 1,
        Flag2 = 2,
        Flag4 = 4,
        Flag8 = 8,
    }

    internal enum ToggleState : int
    {
        Off = 0,
        On = 1,
    }

    internal enum Mode : int
    {
        Default = 0,
        Fast = 1,
        Balanced = 2,
        Thorough = 3,
        Maximum = 4,
    }

    internal enum Stage : int
    {
        Initial = 0,
        /// <summary>
        /// Stage values are not consecutive (0, 56, 102), so adding 1 to a Stage does not reach the
        /// next member; 1 and 57 are unnamed.
        /// </summary>
        Middle = 56,
        Final = 102,
    }

    internal enum Capabilities : int
    {
        /// <summary>
        /// Powers of two without [Flags]: Read | Write gives 3, a valid value that ToString prints
        /// as 3 rather than as a list of names.
        /// </summary>
        Read = 1,
        Write = 2,
        Print = 4,
        Annotate = 8,
        Sign = 16,
    }

    internal enum Format : int
    {
        /// <summary>
        /// Numbering starts at 1, so default(Format), which is 0, matches no member.
        /// </summary>
        Unknown = 1,
        Compact = 64,
        Extended = 128,
    }

    internal enum Priority : int
    {
        Low = 0,
        Normal = 1,
        High = 2,
    }

    internal enum Direction : int
    {
        Forward = 0,
        Backward = 1,
        Both = 2,
    }

    internal enum Sizing : int
    {
        Auto = 0,
        Fixed = 1,
        Stretch = 2,
    }

    internal enum Step : int
    {
        /// <summary>
        /// Starts at 1, so default(Step) is 0 and names no member.
        /// </summary>
        First = 1,
        Second = 2,
        Third = 3,
    }

    internal enum Quality : int
    {
        Draft = 0,
        Standard = 1,
        Good = 2,
        Excellent = 3,
        Lossless = 4,
    }

    internal enum CharacterCode : int
    {
        /// <summary>
        /// Members run without gaps from 0 to 64, so Enum.IsDefined accepts exactly the integers 0
        /// through 64.
        /// </summary>
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12,
        Code13 = 13,
        Code14 = 14,
        Code15 = 15,
        Code16 = 16,
        Code17 = 17,
        Code18 = 18,
        Code19 = 19,
        Code20 = 20,
        Code21 = 21,
        Code22 = 22,
        Code23 = 23,
        Code24 = 24,
        Code25 = 25,
        Code26 = 26,
        Code27 = 27,
        Code28 = 28,
        Code29 = 29,
        Code30 = 30,
        Code31 = 31,
        Code32 = 32,
        Code33 = 33,
        Code34 = 34,
        Code35 = 35,
        Code36 = 36,
        Code37 = 37,
        Code38 = 38,
        Code39 = 39,
        Code40 = 40,
        Code41 = 41,
        Code42 = 42,
        Code43 = 43,
        Code44 = 44,
        Code45 = 45,
        Code46 = 46,
        Code47 = 47,
        Code48 = 48,
        Code49 = 49,
        Code50 = 50,
        Code51 = 51,
        Code52 = 52,
        Code53 = 53,
        Code54 = 54,
        Code55 = 55,
        Code56 = 56,
        Code57 = 57,
        Code58 = 58,
        Code59 = 59,
        Code60 = 60,
        Code61 = 61,
        Code62 = 62,
        Code63 = 63,
        Code64 = 64,
    }

    internal enum Corner : int
    {
        Origin = 0,
        Top = 1,
        Side = 2,
        Edge = 3,
        Center = 4,
    }

    internal enum Rotation : int
    {
        Deg0 = 0,
        /// <summary>
        /// Each value is the angle in degrees, so casting to int gives the rotation directly; other
        /// angles such as 45 have no name.
        /// </summary>
        Deg90 = 90,
        Deg180 = 180,
        Deg270 = 270,
    }

    internal enum Tier : int
    {
        Base = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        /// <summary>
        /// Alias of Base: both are 0, so Tier.Default == Tier.Base and parsing either name yields
        /// the same value.
        /// </summary>
        Default = 0,
    }

    [Flags]
    internal enum Markers : int
    {
        /// <summary>
        /// Markers has no zero member, so a value with no bits set prints as 0.
        /// </summary>
        Marker1 = 1,
        Marker2 = 2,
        Marker4 = 4,
    }

    internal enum Anchor : int
    {
        Start = 0,
        Center = 1,
        End = 2,
    }

    internal enum Nothing : int
    {
        Unset = 0,
    }

    internal enum Spacing : int
    {
        Tight = 0,
        Normal = 1,
        Loose = 2,
        Wide = 3,
    }
}
