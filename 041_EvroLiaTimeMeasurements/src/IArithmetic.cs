/*
 * Generic two-operand addition that lets vector types add components of any type.
 */
namespace EvroLia.TimeMeasurements
{
    public interface IArithmetic<T>
    {
        T Add(T a, T b);
    }
}
