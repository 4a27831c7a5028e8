namespace EvroLia.Calculable {

    public struct ShortCalculable : ICalculable<short> {

        public short Add(short x, short y) {
            return (short)(x + y);
        }

        public short Subtract(short x, short y) {
            return (short)(x - y);
        }

        public short Multiply(short x, short y) {
            return (short)(x * y);
        }

        public short Divide(short x, short y) {
            return (short)(x / y);
        }
    }
}
