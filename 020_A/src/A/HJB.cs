using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// The image-data segment stream (0xFE92 records) the structured-field filter RJB reads and
    /// writes through: GJB, with the constructors RJB calls.
    /// </summary>
    class HJB : GJB
    {
        public HJB(Stream A, ABB B, bool C, int D, ImGearRasterPage E, VDB F, ImGearCompressions G) :
            base(A, B, C, (ushort)D)
        {
        }

        public HJB(Stream A, ABB B, bool C, int D, long E) :
            base(A, B, C, (ushort)D)
        {
        }
    }
}
