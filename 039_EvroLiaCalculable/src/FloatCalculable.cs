namespace EvroLia.Calculable {

    public struct FloatCalculable : ICalculable<float> {

        public float Add(float x, float y) {
            return x + y;
        }

        public float Subtract(float x, float y) {
            return x - y;
        }

        public float Multiply(float x, float y) {
            return x * y;
        }

        public float Divide(float x, float y) {
            return x / y;
        }
    }
}
