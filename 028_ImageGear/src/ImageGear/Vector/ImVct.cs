using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.Vector
{
	/// <summary>
	/// Entry points of the native vector engine for a vector document (ImGearVectorData). The engine is absent:
	/// they are bound to its stand-in (stubs/VectorEngine, see A.LPD). Signatures are taken from the calls.
	/// </summary>
	internal static class ImVct
	{
		internal const string VectorLibrary = global::A.LPD.Library;

		/// <summary>A drawing rectangle as origin and size, pointer-sized as the engine takes it.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct IMGEAR_VCT_DRAW_RECT
		{
			public IntPtr left;
			public IntPtr top;
			public IntPtr width;
			public IntPtr height;
		}

		/// <summary>A view rectangle with inclusive right and bottom edges, pointer-sized as the engine takes it.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct IMGEAR_VCT_RECT
		{
			public IntPtr left;
			public IntPtr top;
			public IntPtr right;
			public IntPtr bottom;
		}

		/// <summary>Wraps a native entity handle in the managed entity class for its type.</summary>
		internal static ImGearVectorEntity ConvertNativeToEntity(IntPtr handle)
		{
			return global::ImageGear.Vector.Internal.VectorEntityFactory.VectorEntity_createByEntityHandle(handle);
		}

		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CloseVect(IntPtr a);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateEntity(IntPtr a, ImGearVectEntities b, string c, ref IntPtr d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateFont(IntPtr a, string b, int c, int d, int e, ref IntPtr f);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateGradientFilltype(IntPtr a, ImGearVectGradientType b, string c, ref int d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateLayer(IntPtr a, string b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateVect(ref IntPtr a);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CreateView(IntPtr a, ref IntPtr b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_DeleteView(IntPtr a, int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_DrawVectorImage(IntPtr a, IntPtr b, IntPtr c, int d, ref ImVct.IMGEAR_VCT_DRAW_RECT e, ref ImVct.IMGEAR_VCT_DRAW_RECT f, int g, int h, byte i, byte j, byte k);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_DrawVectorImageDIB(IntPtr a, byte[] b, int c, int d, ref ImVct.IMGEAR_VCT_DRAW_RECT e, ref ImVct.IMGEAR_VCT_DRAW_RECT f, int g, int h, byte i, byte j, byte k);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_FindEntityIndex(IntPtr a, string b, int c, ref int d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_FindFont(IntPtr a, string b, int c, int d, int e, ref IntPtr f);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_FindLayer(IntPtr a, string b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_FromDocumentPoint(IntPtr a, double b, double c, int d, ref double e, ref double f);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetActiveView(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetActualGraphics(IntPtr a, IntPtr b, ref ImGearVectGraphics c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetContent(IntPtr a, ref IntPtr b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetDocDrawing(IntPtr a, ref ImDIB.IMGEAR_DIB_RECT32 b);
		[DllImport(VectorLibrary)]
		internal static extern IntPtr IMGEAR_VCT_GetDocument(IntPtr a);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetEntity(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetEntityByPoint(IntPtr a, int b, int c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetFilltype(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetFilltypeCount(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetFilltypeIndex(IntPtr a, ImGearVectFillPattern b, int c, ref int d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetFont(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetFontCount(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetGradientFilltypeIndex(IntPtr a, string b, ref int c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetGraphicsType(IntPtr a, ref ImGearVectGraphics b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetHatchFilltypeIndex(IntPtr a, string b, ref int c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetImageMask(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLayer(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLayerCount(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLinetype(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLinetypeCount(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLinetypeIndex(IntPtr a, int b, float c, ref int d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetNativeObject(IntPtr a, ref IntPtr b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetSelection(IntPtr a, ref IntPtr b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetSelectionBitmap(IntPtr a, int b, int c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetSelectionColor(IntPtr a, ref ImGearVectorColor b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetSelectionThickness(IntPtr a, ref float b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetTransparency(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetUnits(IntPtr a, ref ImGearVectMeasurementUnits b, ref double c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetView(IntPtr a, int b, ref IntPtr c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetViewCount(IntPtr a, ref int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetActiveView(IntPtr a, int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetGraphicsType(IntPtr a, ImGearVectGraphics b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetSelectionBitmap(IntPtr a, ImGearVectorColor[] b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetSelectionColor(IntPtr a, ImGearVectorColor b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetSelectionThickness(IntPtr a, float b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetTransparency(IntPtr a, int b);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetUnits(IntPtr a, ImGearVectMeasurementUnits b, double c);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetViewPort(IntPtr a, int b, int c, int d, int e, int f, int g, int h);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_SetViewRectangle(IntPtr a, int b, int c, ref ImVct.IMGEAR_VCT_RECT d);


		// The pending error, cropping, scaling, rotating, copying, the default palette and drawing into a buffer: the pages call them
		// through ImErr and ImGearVectorData.B to G, whose entries are not named anywhere; these are the stand-in's names.
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_GetLastError();
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CropVect(IntPtr a, int b, int c, ref IMGEAR_VCT_RECT d);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_ResizeVect(IntPtr a, int b, int c, int d, int e);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_RotateVect(IntPtr a, double b, bool c, ref double d, ref double e);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_CopyVect(IntPtr a, ref IntPtr b);
		[DllImport(VectorLibrary)]
		internal static extern IntPtr IMGEAR_VCT_GetDefaultPalette(IntPtr a);
		[DllImport(VectorLibrary)]
		internal static extern int IMGEAR_VCT_DrawToBuffer(ref global::A.VectorDrawParameters a);
	}

	/// <summary>The engine's DIB rectangle (a vector document's drawing bounds).</summary>
	internal static class ImDIB
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct IMGEAR_DIB_RECT32
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
	}
}
