using System;
using System.Runtime.InteropServices;

namespace ImageGear.Vector
{
	/// <summary>
	/// Entry points of the native vector engine for text objects, splines, surfaces, rasters and viewports. The
	/// engine is absent: they are bound to its stand-in (stubs/VectorEngine, see A.LPD). Signatures are taken from
	/// the calls.
	/// </summary>
	internal static class ImGearVectorMethod
	{
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveAddPoint(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveGetDegree(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveGetPoint(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveGetPointsCount(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveGetStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveSetDegree(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveSetPoint(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziercurveSetStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetMDegree(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetMDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetMStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetNDegree(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetNDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceGetNStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceInit(IntPtr a, int b, int c, int d, int e);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceMGetPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3D d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceSetMStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceSetNStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityBeziersurfaceSetPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3D d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceGetMDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceGetNDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceInit(IntPtr a, int b, int c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceMGetPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3D d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityEasysurfaceSetPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3D d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityFigureGetEntityCont(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityFigureGetRegionCount(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityFigureSetRegion(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetColorAlign(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetColors(IntPtr a, byte[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetGeometryType(IntPtr a, ref ImGearVectGeometryType b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetNormals(IntPtr a, float[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetPoints(IntPtr a, float[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetPointsCount(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetUseColors(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryGetUseNormals(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometryInit(IntPtr a, ImGearVectGeometryType b, int c, int d, int e, int f);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometrySetColors(IntPtr a, byte[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometrySetNormals(IntPtr a, float[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityGeometrySetPoints(IntPtr a, float[] b, int c, int d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveGetControlPoints(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveGetKnots(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveGetOrder(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveGetStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveSetOrder(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBScurveSetStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetMDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetMKnots(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetMOrder(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetMStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetNDimension(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetNKnots(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetNOrder(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceGetNStep(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceInit(IntPtr a, int b, int c, int d, int e);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceMGetControlPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3DEx d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceSetControlPoint(IntPtr a, int b, int c, ref ImGearVectorPoint3DEx d);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceSetMStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityNURBSsurfaceSetNStep(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetData(IntPtr a, ImGearVectorColor[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetHeight(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetLeftBottom(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetLeftTop(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetRightBottom(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetRightTop(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterGetWidth(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterInit(IntPtr a, int b, int c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterSetData(IntPtr a, ImGearVectorColor[] b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterSetLeftBottom(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterSetLeftTop(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterSetRightBottom(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityRasterSetRightTop(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntitySolidGetPoint(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntitySolidSetPoint(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextCopyFrom(IntPtr a, IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextCreateTextObj(IntPtr a, int b, ref IntPtr c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextDeleteTextObject(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetAlignment(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetAlignPoint(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetBaseline(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetRestrictPoint(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetTextObj(IntPtr a, int b, ref IntPtr c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextGetTextObjCount(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextSetAlignment(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextSetAlignPoint(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextSetBaseline(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityTextSetRestrictPoint(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetBoundary(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetContent(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetRotation(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetViewMax(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetViewMin(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetVPMax(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportGetVPMin(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetBoundary(IntPtr a, IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetContent(IntPtr a, IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetViewMax(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetViewMin(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetVPMax(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorEntityViewportSetVPMin(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectCopyFrom(IntPtr a, IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetCharBase(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetCharSpacing(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetCharUp(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetColor(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetFlags(IntPtr a, ref int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetFont(IntPtr a, ref IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetFontHeight(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetFontWidth(IntPtr a, ref float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetText(IntPtr a, byte[] b, int c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectGetTextWidth(IntPtr a, byte[] b, ref float c);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetCharBase(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetCharSpacing(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetCharUp(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetColor(IntPtr a, ImGearVectorColorEx b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetFlags(IntPtr a, int b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetFont(IntPtr a, IntPtr b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetFontHeight(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetFontWidth(IntPtr a, float b);
		[DllImport(ImVct.VectorLibrary)]
		internal static extern int ImGearVectorTextObjectSetText(IntPtr a, byte[] b);

	}
}
