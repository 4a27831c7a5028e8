/*
 * Declares three internal interfaces. ONC's members mostly take a native-sized handle and return
 * an int, while J and K fill a handle by reference from a path or a byte buffer plus a size. The
 * factory's IB builds an ImageGear.Core.ImGearDocument from a byte array and four numeric
 * arguments. EKC pairs a bool query with a method that takes a string.
 */
using ImageGear.Core;

namespace A
{
    internal interface ONC
    {
        int A(nint handle, double value);
        int B(nint handle, double value);
        int C(nint handle, int value);
        int D(nint handle, bool value);
        int E(nint handle, int value);
        int F(nint handle, int value);
        int G(nint handle, int value);
        int H(nint handle, int value);
        int I(nint handle, bool value);
        int J(string path, ref nint handle, long size);
        int K(byte[] data, int length, ref nint handle, long size);
        int L(nint handle, ref nint output);
        int M(nint handle, ref nint output);
        int N(nint handle, int value);
        int O(nint handle);
        int P(nint handle, ref short count);
        int Q(nint handle, int index, ref double firstValue, ref double secondValue);
        int R(nint handle, int index, ref bool flag);
        int S(nint handle, int index, ref nint output);
        int T(nint handle, int index, ref nint output);
        /// <summary>
        /// U is the only ONC member that returns the handle type rather than an int status.
        /// </summary>
        nint U(nint handle);
        int V(nint handle, ref int first, ref int second, ref int third, ref int fourth, ref int fifth, ref int sixth);
        int W(string path);
        int X();
        int Y(nint handle, string path, ImageGear.Formats.Office.WorkerDocumentType documentType);
    }

    internal interface IOfficeDocumentFactory
    {
        ImageGear.Core.ImGearDocument IB(byte[] str, long size, int left, int top, long height);
    }

    internal interface EKC
    {
        bool E();
        void F(string text);
    }
}
