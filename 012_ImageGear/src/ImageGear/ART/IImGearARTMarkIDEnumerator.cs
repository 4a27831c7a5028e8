using System.Collections;

namespace ImageGear.ART
{
    /// <summary>
    /// Enumerates the IDs of the marks of a page or group; Current is the mark ID.
    /// </summary>
    public interface IImGearARTMarkIDEnumerator : IEnumerator
    {
    }
}
