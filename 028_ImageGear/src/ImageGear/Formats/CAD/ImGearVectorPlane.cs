namespace ImageGear.Formats.CAD
{
    // The vector page's aspect, centre and plane, as the CAD page refuses or reports them (a CAD page sets no
    // aspect or centre and lies in no plane of its own).

    internal class ImGearVector
    {
    }

    internal class ImGearVectorPoint
    {
    }

    internal enum ImGearVectorPlane
    {
        NONE = 0,
    }
}
