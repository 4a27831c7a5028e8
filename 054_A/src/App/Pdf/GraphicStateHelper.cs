/*
 * Wraps two native PDF calls. One fills a native graphic-state structure with defaults and wraps
 * it as a graphic-state object. The other evaluates a native function handle on input values into
 * a 16-slot output buffer. Both swallow exceptions and return null instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Pdf
{
  /// <summary>A PDF Graphic State element.</summary>
  internal class GraphicStateHelper : ImageGear.Formats.PDF.ImGearPDFObject
    {
    #region 'Imports'
    [DllImport("igpdfnu")]
    private static extern void CPDEGeneral_GetDefaultGState(
      [In, Out]global::Core.NativeGraphicState graphicState);
    [DllImport("igpdfnu")]
    private static extern void CPDEGeneral_ApplyFunction(
      IntPtr function, [MarshalAs(UnmanagedType.LPArray)]float[] inputValues, [MarshalAs(UnmanagedType.LPArray)]float[] outputValues);
      #endregion

    /// <summary>
    /// The body is empty, so disposing this helper frees no native resource.
    /// </summary>
    internal override void ReleaseNative()
    {
    }

    /// <summary>Returns a default graphic state.</summary>
    /// <returns>A default graphic state.</returns>
    public static ImageGear.Formats.PDF.ImGearPDEGraphicState DefaultGraphicState()
    {
      ImageGear.Formats.PDF.ImGearPDEGraphicState retVal = null;
      try
      {
        // Get the default graphic state from the C++ side.
        global::Core.NativeGraphicState graphicStateStruct = new global::Core.NativeGraphicState();
        CPDEGeneral_GetDefaultGState(graphicStateStruct);

        // Make the C# version.
        retVal = new ImageGear.Formats.PDF.ImGearPDEGraphicState(graphicStateStruct);
      }
      catch (Exception)
      {
      }
      // Null here means the native call or the wrapper construction threw.
      return retVal;
    }

    internal static float[] ApplyFunction(IntPtr function, float[] inputValues)
    {
      float[] outputValues = null;
      try
      {
        // The native call receives no length, so the result always has 16 entries regardless of
        // how many outputs the function produces.
        outputValues = new float[16];
        for (int i = 0; i < 16; i++)
        {
          // Slots the native call leaves unwritten stay NaN. For example, a function with 3
          // outputs leaves indices 3 through 15 as NaN.
          outputValues[i] = float.NaN;
        }
        CPDEGeneral_ApplyFunction(function, inputValues, outputValues);

      }
      catch (Exception)
      {
        // Returns null rather than a partly filled array.
        outputValues = null;
      }
      return outputValues;
    }
  }
}
