/*
 * Generic arithmetic on a value of type T: the static methods and operators forward to one
 * ICalculable<T> picked by T's exact type. That instance is made on first read of Calculable and
 * cached in a static field, which C# keeps apart for each closed type, so byte and int wrappers
 * never share it. Implicit conversions both ways let T values enter operators directly and turn
 * each T result back into a wrapper.
 */
using System;

namespace EvroLia.Calculable {
    public struct NumberTypeWrapper<T> {
        private T _value;
        /// <summary>
        /// Null until Calculable or CreateCalculable runs; calling CreateCalculable again replaces
        /// it.
        /// </summary>
        private static ICalculable<T> _calculable;

        public NumberTypeWrapper(T value) {
            _value = value;
        }

        public static ICalculable<T> Calculable {
            get {
                if (_calculable == null) {
                    CreateCalculable();
                }
                return _calculable;
            }
        }

        /// <summary>
        /// Exact match only: nullable or unlisted types such as long throw InvalidCastException
        /// before anything is cached.
        /// </summary>
        public static Type GetCalculableType() {
            var t = typeof(T);
            Type result = null;
            if (t == typeof(byte)) result = typeof(ByteCalculable);
            else if (t == typeof(decimal)) result = typeof(DecimalCalculable);
            else if (t == typeof(double)) result = typeof(DoubleCalculable);
            else if (t == typeof(float)) result = typeof(FloatCalculable);
            else if (t == typeof(int)) result = typeof(IntCalculable);
            else if (t == typeof(short)) result = typeof(ShortCalculable);
            else throw new InvalidCastException(string.Format("Type {0} " +
                "does not implement ICalculable, hence cannot be used for generic arithmetic based on NumberTypeWrapper.",
                t.Name));
            return result;
        }

        public static void CreateCalculable() {
            // Builds the chosen struct through its default constructor and stores the boxed
            // instance as the interface.
            _calculable = Activator.CreateInstance(GetCalculableType()) as ICalculable<T>;
        }

        public static T Add(T x, T y) {
            return Calculable.Add(x, y);
        }

        public static T Subtract(T x, T y) {
            return Calculable.Subtract(x, y);
        }

        public static T Multiply(T x, T y) {
            return Calculable.Multiply(x, y);
        }

        public static T Divide(T x, T y) {
            return Calculable.Divide(x, y);
        }

        public static implicit operator NumberTypeWrapper<T>(T x) {
            // _value is the only instance field, so assigning it fully initialises temp.
            NumberTypeWrapper<T> temp;
            temp._value = x;
            return temp;
        }

        public static implicit operator T(NumberTypeWrapper<T> x) {
            return x._value;
        }

        public static NumberTypeWrapper<T> operator +(
            NumberTypeWrapper<T> x, NumberTypeWrapper<T> y) {
            // The T result turns back into a wrapper through the implicit operator, e.g. byte
            // wrappers 200 + 100 give 44 via ByteCalculable.
            return Calculable.Add(x._value, y._value);
        }

        public static NumberTypeWrapper<T> operator -(
            NumberTypeWrapper<T> x, NumberTypeWrapper<T> y) {
            return Calculable.Subtract(x._value, y._value);
        }

        public static NumberTypeWrapper<T> operator *(
            NumberTypeWrapper<T> x, NumberTypeWrapper<T> y) {
            return Calculable.Multiply(x._value, y._value);
        }

        public static NumberTypeWrapper<T> operator /(
            NumberTypeWrapper<T> x, NumberTypeWrapper<T> y) {
            return Calculable.Divide(x._value, y._value);
        }
    }
}
