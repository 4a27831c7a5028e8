/*
 * Declares six read-write boolean view flags, ViewFlag1 to ViewFlag6, with no link among them.
 */
#nullable disable
namespace Annotations.Attributes;

internal interface IViewFlags
{
    bool ViewFlag1 { get; set; }

    bool ViewFlag2 { get; set; }

    bool ViewFlag3 { get; set; }

    bool ViewFlag4 { get; set; }

    bool ViewFlag5 { get; set; }

    bool ViewFlag6 { get; set; }
}
