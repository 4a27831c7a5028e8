/*
 * Byte arithmetic: operands widen to int and the result is cast back, so unchecked 250 + 10 gives
 * 4.
 */
namespace EvroLia.Calculable {

    public struct ByteCalculable : ICalculable<byte> {

        public byte Add(byte x, byte y) {
            return (byte)(x + y);
        }

        public byte Subtract(byte x, byte y) {
            return (byte)(x - y);
        }

        public byte Multiply(byte x, byte y) {
            return (byte)(x * y);
        }

        public byte Divide(byte x, byte y) {
            // A zero y throws DivideByZeroException.
            return (byte)(x / y);
        }
    }
}
