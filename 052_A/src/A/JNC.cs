/*
 * Exposes an MNC worker through static methods that share one lazily created instance. Y creates
 * that instance on first use, with a new LNC unless a worker is supplied, and then calls the
 * worker's W. Z calls X, returns its result and clears the instance, so the next Y builds a fresh
 * wrapper. Every other method forwards its arguments unchanged to the worker method two letters
 * earlier: C to A, D to B, and so on up to AB to Y. Those methods need Y to have run and Z not to
 * have run since; otherwise Instance is null. Only Y, Z and AB are synchronized; the rest run
 * unlocked against the shared instance.
 */
using ImageGear.Formats.Office;
using System;
using System.Runtime.CompilerServices;

namespace A
{
  internal class JNC
  {
    /// <summary>
    /// Set only inside Y and cleared only by Z; every forwarding call dereferences it.
    /// </summary>
    private static JNC Instance;
    private readonly MNC worker;

    private JNC(MNC worker)
    {
      this.worker = worker;
    }

    public static int C(IntPtr handle, double value)
    {
      return JNC.Instance.worker.A(handle, value);
    }

    public static int D(IntPtr handle, double value)
    {
      return JNC.Instance.worker.B(handle, value);
    }

    public static int E(IntPtr handle, int value)
    {
      return JNC.Instance.worker.C(handle, value);
    }

    public static int F(IntPtr handle, bool value)
    {
      return JNC.Instance.worker.D(handle, value);
    }

    public static int G(IntPtr handle, int value)
    {
      return JNC.Instance.worker.E(handle, value);
    }

    public static int H(IntPtr handle, int value)
    {
      return JNC.Instance.worker.F(handle, value);
    }

    public static int I(IntPtr handle, int value)
    {
      return JNC.Instance.worker.G(handle, value);
    }

    public static int J(IntPtr handle, int value)
    {
      return JNC.Instance.worker.H(handle, value);
    }

    public static int K(IntPtr handle, bool value)
    {
      return JNC.Instance.worker.I(handle, value);
    }

    public static int L(string path, ref IntPtr handle, long value)
    {
      return JNC.Instance.worker.J(path, ref handle, value);
    }

    public static int M(byte[] data, int length, ref IntPtr handle, long value)
    {
      return JNC.Instance.worker.K(data, length, ref handle, value);
    }

    public static int N(IntPtr handle, ref IntPtr result)
    {
      return JNC.Instance.worker.L(handle, ref result);
    }

    public static int O(IntPtr handle, ref IntPtr result)
    {
      return JNC.Instance.worker.M(handle, ref result);
    }

    public static int P(IntPtr handle, int value)
    {
      return JNC.Instance.worker.N(handle, value);
    }

    public static int Q(IntPtr handle)
    {
      return JNC.Instance.worker.O(handle);
    }

    public static int R(IntPtr handle, ref short result)
    {
      return JNC.Instance.worker.P(handle, ref result);
    }

    public static int S(IntPtr handle, int index, ref double first, ref double second)
    {
      return JNC.Instance.worker.Q(handle, index, ref first, ref second);
    }

    public static int T(IntPtr handle, int index, ref bool result)
    {
      return JNC.Instance.worker.R(handle, index, ref result);
    }

    public static int U(IntPtr handle, int index, ref IntPtr result)
    {
      return JNC.Instance.worker.S(handle, index, ref result);
    }

    public static int V(IntPtr handle, int index, ref IntPtr result)
    {
      return JNC.Instance.worker.T(handle, index, ref result);
    }

    /// <summary>
    /// The only forwarder that returns an IntPtr instead of an int status.
    /// </summary>
    public static IntPtr W(IntPtr handle)
    {
      return JNC.Instance.worker.U(handle);
    }

    public static int X(IntPtr handle, ref int value1, ref int value2, ref int value3, ref int value4, ref int value5, ref int value6)
    {
      return JNC.Instance.worker.V(handle, ref value1, ref value2, ref value3, ref value4, ref value5, ref value6);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static int Y(string path)
    {
      // A new LNC is created only when no instance exists; later calls reuse the existing worker.
      if (JNC.Instance == null)
        return JNC.Y(path, (MNC) new LNC());
      return JNC.Instance.worker.W(path);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static int Y(string path, MNC worker)
    {
      // If an instance already exists, the worker passed in is ignored and W goes to the existing
      // one.
      if (JNC.Instance == null)
        JNC.Instance = new JNC(worker);
      return JNC.Instance.worker.W(path);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static int Z()
    {
      // X is called before Instance is cleared, so the worker's shutdown result is still returned.
      int num = JNC.Instance.worker.X();
      JNC.Instance = (JNC) null;
      return num;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static int AB(IntPtr handle, string path, WorkerDocumentType type)
    {
      return JNC.Instance.worker.Y(handle, path, type);
    }

    public enum HNC
    {
      A = 0,
      B = 1,
    }

    public enum INC
    {
      A = 0,
    }
  }
}
