/*
 * Declares seventeen read-write boolean properties, Option1 through Option17, for an implementing
 * type to expose; the interface gives them no defaults and links none of them to another.
 */
#nullable disable
namespace Annotations.Attributes;

internal interface IBoolProperties
{
    bool Option1 { get; set; }

    bool Option2 { get; set; }

    bool Option3 { get; set; }

    bool Option4 { get; set; }

    bool Option5 { get; set; }

    bool Option6 { get; set; }

    bool Option7 { get; set; }

    bool Option8 { get; set; }

    bool Option9 { get; set; }

    bool Option10 { get; set; }

    bool Option11 { get; set; }

    bool Option12 { get; set; }

    bool Option13 { get; set; }

    bool Option14 { get; set; }

    bool Option15 { get; set; }

    bool Option16 { get; set; }

    bool Option17 { get; set; }
}
