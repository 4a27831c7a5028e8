namespace EvroLia.Calculable {

    public struct IntCalculable : ICalculable<int> {

        public int Add(int x, int y) {
            return x + y;
        }

        public int Subtract(int x, int y) {
            return x - y;
        }

        public int Multiply(int x, int y) {
            return x * y;
        }

        public int Divide(int x, int y) {
            return x / y;
        }
    }
}
