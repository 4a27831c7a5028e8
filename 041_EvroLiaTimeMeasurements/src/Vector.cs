/*
 * Benchmarks three ways of adding two-component int vectors: a struct with hard-coded int fields,
 * CalculableBasedVector<int> from EvroLia.Geometry, and InterfaceVector, which hands each
 * component addition to an IArithmetic<T> implementation. Main runs 1000 rounds, and in each round
 * every variant adds the same (2, 4) vector to its own accumulator 1000 times under a fresh
 * Stopwatch. The elapsed ticks go to both the console and a text file, and the accumulators
 * persist across rounds.
 */
using System;
using System.Diagnostics;

using System.IO;
using EvroLia.Geometry;



namespace EvroLia.TimeMeasurements
{
    public class DataFormatClass
    {
        public DataFormatClass()

        {



        }



    }

    public struct TestIntVector
    {
        private int _x;
        private int _y;



        public TestIntVector(int x, int y)
        {
            _x = x;
            _y = y;
        }



        /// <summary>
        /// Builds the result in an unassigned local, so both fields must be written before the
        /// return for the struct to be definitely assigned.
        /// </summary>
        public static TestIntVector Add(TestIntVector v1, TestIntVector v2)
        {
            TestIntVector temp;
            temp._x = v1._x + v2._x;
            temp._y = v1._y + v2._y;
            return temp;
        }



    }



    public struct IntArithmetic : IArithmetic<int>
    {
        public int Add(int a, int b) { return a + b; }
    }



    /// <summary>
    /// Component addition goes through A, and the new() constraint lets the static field create
    /// that arithmetic object without a caller supplying one.
    /// </summary>
    public struct InterfaceVector<T, A>
        where T : new()
        where A : IArithmetic<T>, new()
    {
        private T _x;
        private T _y;



        public InterfaceVector(T x, T y)
        {
            _x = x;
            _y = y;
        }



        /// <summary>
        /// Static, so each closed InterfaceVector&lt;T, A&gt; type shares one A instance across all
        /// its Add calls.
        /// </summary>
        private static A arithmetic = new A();
        public static InterfaceVector<T, A> Add(InterfaceVector<T, A> v, InterfaceVector<T, A> w)
        {
            InterfaceVector<T, A> temp;
            temp._x = arithmetic.Add(v._x, w._x);
            temp._y = arithmetic.Add(v._y, w._y);
            return temp;
        }



    }



    class TimeMeasurementsVector
    {
        static void Main(string[] args)
        {
            int i, j;
            // The path is relative to the working directory, and false makes each run overwrite
            // the file rather than append to it.
            StreamWriter sw = new StreamWriter(@"..\..\VectorTimeMeasurements.txt", false);



            CalculableBasedVector<int> aVectorCBV = new CalculableBasedVector<int>(0, 0);



            TestIntVector aVectorGeneral = new TestIntVector(0, 0);



            InterfaceVector<int, IntArithmetic> aVectorIV = new InterfaceVector<int, IntArithmetic>(0, 0);



            CalculableBasedVector<int> bVectorCBV = new CalculableBasedVector<int>(2, 4);
            TestIntVector bVectorGeneral = new TestIntVector(2, 4);
            InterfaceVector<int, IntArithmetic> bVectorIV = new InterfaceVector<int, IntArithmetic>(2, 4);



            // Accumulators are never reset, so after 1000 x 1000 additions of (2, 4) they reach
            // (2000000, 4000000), still inside int range.
            for (j = 0; j < 1000; j++)
            {



                //--------------------------------intVector-------------------------------------
                var stopWatchTestIntV = new Stopwatch();
                stopWatchTestIntV.Start();



                for (i = 0; i < 1000; i++)
                {
                    aVectorGeneral = TestIntVector.Add(aVectorGeneral, bVectorGeneral);
                }



                stopWatchTestIntV.Stop();
                // ElapsedTicks counts raw Stopwatch ticks, whose length depends on
                // Stopwatch.Frequency, so the numbers compare variants on one machine rather than
                // fixed time units.
                Console.WriteLine("Time elapsed / intVector: {0}", stopWatchTestIntV.ElapsedTicks);
                sw.WriteLine("Time elapsed / intVector: {0}", stopWatchTestIntV.ElapsedTicks);



                //--------------------------------calculableBasedVector--------------------------------------
                var stopWatchCBV = new Stopwatch();
                stopWatchCBV.Start();



                for (i = 0; i < 1000; i++)
                {
                    aVectorCBV = CalculableBasedVector<int>.Add(aVectorCBV, bVectorCBV);
                }



                stopWatchCBV.Stop();
                Console.WriteLine("Time elapsed / genVector: {0}", stopWatchCBV.ElapsedTicks);
                sw.WriteLine("Time elapsed / genVector: {0}", stopWatchCBV.ElapsedTicks);



                //--------------------------------interfaceVector--------------------------------------
                var stopWatchIntV = new Stopwatch();
                stopWatchIntV.Start();



                for (i = 0; i < 1000; i++)
                {
                    aVectorIV = InterfaceVector<int, IntArithmetic>.Add(aVectorIV, bVectorIV);
                }



                stopWatchIntV.Stop();
                Console.WriteLine("Time elapsed / interfaceVector: {0}", stopWatchIntV.ElapsedTicks);
                sw.WriteLine("Time elapsed / interfaceVector: {0}", stopWatchIntV.ElapsedTicks);



            }



            // Closing flushes the buffered lines to the file.
            sw.Close();
        }
    }
}
