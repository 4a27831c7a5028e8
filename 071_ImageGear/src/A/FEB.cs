/*
 * Abstract contract with a flag setter K, three L overloads taking a page, an object, or an object
 * with a rectangle and orientation, and a read-only flag J.
 */
using ImageGear.Core;

namespace A
{
    abstract class FEB
    {
        protected FEB() { }
        public abstract void K(bool A);
        public abstract ImGearPage L(ImGearPage A);
        public abstract object L(object A);
        public abstract object L(object A, ImGearRectangle B, ImGearOrientationModes C);
        public abstract bool J { get; }
    }
}
