namespace EvroLia.Calculable {

    public struct DoubleCalculable : ICalculable<double> {

        public double Add(double x, double y) {
            return x + y;
        }

        public double Subtract(double x, double y) {
            return x - y;
        }

        public double Multiply(double x, double y) {
            return x * y;
        }

        public double Divide(double x, double y) {
            return x / y;
        }
    }
}
