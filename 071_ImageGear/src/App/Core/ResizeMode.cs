/*
 * Lists twenty-three modes, Mode0 to Mode22, numbered implicitly so that each equals its suffix;
 * inserting a member shifts every later value.
 */
#nullable disable
namespace App.Core;

internal enum ResizeMode
{
    Mode0,
    Mode1,
    Mode2,
    Mode3,
    Mode4,
    Mode5,
    Mode6,
    Mode7,
    Mode8,
    Mode9,
    Mode10,
    Mode11,
    Mode12,
    Mode13,
    Mode14,
    Mode15,
    Mode16,
    Mode17,
    Mode18,
    Mode19,
    Mode20,
    Mode21,
    Mode22,
}
