/*
 * Pairs getter and setter methods, not properties, for a resolution and a has-value switch.
 */
#nullable disable
namespace Palettes;

internal interface IFloatProperties
{
    double Resolution();

    void Resolution(double value);

    bool HasValue();


    void HasValue(bool value);
}
