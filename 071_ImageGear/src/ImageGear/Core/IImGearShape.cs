namespace ImageGear.Core;

/// <summary>
/// A geometric shape: rectangle, ellipse, rounded rectangle, binocular or polygon. It declares no members; users
/// of a shape test for the concrete kind.
/// </summary>
public interface IImGearShape
{
}
