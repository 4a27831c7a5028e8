using System;
using System.Runtime.InteropServices;
using ImageGear.Vector.Internal;

namespace ImageGear.Vector
{
	/// <summary>
	/// Entry points of the native vector engine for entity types, light sources and the 3D slice visualization.
	/// The engine is absent: they are bound to its stand-in (stubs/VectorEngine, see A.LPD). Signatures are taken
	/// from the calls.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>The engine's state for the slice visualization, cleared before each surface is built.</summary>
		internal static IntPtr Handle = IntPtr.Zero;

		[DllImport(ImVct.VectorLibrary)]
		internal static extern int CLR(IntPtr a);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int detectSliceRegion(IntPtr a, int[] b, IntPtr c, IntPtr d, IntPtr e, IntPtr f, ref SliceBuffer g, ref SliceBuffer h, ref SliceBuffer i, ref SliceBuffer j, double k, bool l, bool m, IntPtr n, IntPtr o, float[] p, float[] q, float[] r, float[] s, float[] t);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorEntity_getType(IntPtr a, ref ImGearVectEntities b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetAmbientColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetAttenuation(IntPtr a, ref float b, ref float c, ref float d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetCutoffAngle(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetDiffuseColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetDirection(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetEnabled(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetExponent(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetPosition(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceGetSpecularColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetAmbientColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetAttenuation(IntPtr a, float b, float c, float d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetCutoffAngle(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetDiffuseColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetDirection(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetEnabled(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetExponent(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetPosition(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearCoreVectorView_VectorLightSourceSetSpecularColor(IntPtr a, float[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int MvGettingSliceCOG(ref SliceBuffer a, IntPtr b, IntPtr c, IntPtr d, IntPtr e, IntPtr f, IntPtr g, IntPtr h, double i);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int setCoverSliceRegion(IntPtr a, IntPtr b, IntPtr c, IntPtr d, bool e, IntPtr f, IntPtr g, IntPtr h, float[] i);

	}
}
