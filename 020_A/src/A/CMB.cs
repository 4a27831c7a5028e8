using System;

namespace A
{
  /// <summary>
  /// Contains the constants and helpers used by the ScitexCtFormat codec.
  /// </summary>
  internal class CMB
  {
    public const int A = 474;
    public const int B = 4;
    public const int C = 404;
    public const int D = 80;
    public const int E = 512;

    public const int F = 0;
    public const int G = 1;
    public const int H = 2;
    public const int I = 3;

    public const int J = 1;
    public const int K = 0;
    public const int L = 1;
    public const int M = 2;

    public CMB()
    {
    }

    /// <summary>
    /// Write the data from the buffer to the file and write pad zeros on the end.
    /// </summary>
    ///	<param name="Stream">Stream to write the data to
    /// </param>
    ///	<param name="Buffer">Buffer holding the data to be written.
    /// </param>
    ///	<param name="Count">Number of bytes in the data buffer.
    /// </param>
    public static void N(VDB Stream, byte[] Buffer, int Count)
    {
      // Stays zero for a null buffer, so all Count bytes come from the padding.
      int DataLength=0;  //hold the length of valid data in the data buffer

      if(Buffer != null) {
        // Clamp to the buffer length so a buffer shorter than Count is never read past its end.
        // For example, Count 10 with a 6-byte buffer writes 6 data bytes and 4 padding bytes.
        DataLength=Buffer.Length < Count ? Buffer.Length : Count;
      }

      //Write the valid data in the data buffer
      for(int i=0; i<DataLength; i++) {
        Stream.IB(Buffer[i]);
      }

      //pad out the rest of the data
      Stream.OB((long)(Count - DataLength), RDB.Current);
    }
  }
}
