/*
 * Per-type arithmetic contracts: ICalculable extends IAddable's add and subtract with multiply and
 * divide.
 */
namespace EvroLia.Calculable {
    public interface ICalculable<T> : IAddable<T> {
        T Multiply(T x, T y);
        T Divide(T x, T y);
    }
    public interface IAddable<T> {
        T Add(T x, T y);
        T Subtract(T x, T y);
    }
}
