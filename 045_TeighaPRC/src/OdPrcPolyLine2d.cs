/*
 * Lets managed code drive a native PRC 2D polyline, including its point list, an optional 2D
 * transformation, and conversion to and from OdGe 2D curves, through P/Invoke calls in
 * PRC_GlobalsPINVOKE. Points can be passed in three forms: a managed OdGePoint2dArray wrapper, an
 * OdGePoint2d array copied into temporary unmanaged memory, or a raw SWIG double pointer, each
 * with and without the updateParameterization flag. Lifetime follows the same rule as the other
 * curve wrappers: an inherited ownership flag decides deletion, a per-instance lock guards it, and
 * objects returned from cast or createObject are registered with the current memory transaction
 * when one exists. After every native call the SWIG pending-exception slot is checked and any
 * failure is rethrown.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using Teigha.Core;

public class OdPrcPolyLine2d : OdPrcCurve2d {
  /// <summary>
  /// Native pointer as this derived type, while the base constructor holds the pointer returned by
  /// the native upcast.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Lock that serializes the ownership check and native delete between Dispose and the finalizer.
  /// </summary>
  private object locker = new object();

  /// <summary>
  /// Whether Dispose deletes the native polyline depends on cMemoryOwn, which goes to the base
  /// constructor.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcPolyLine2d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Gives a zero handle for null so native calls can take a null argument.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcPolyLine2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer calls Dispose, which ignores calls after the first because it zeroes the handle.
  /// </summary>
  ~OdPrcPolyLine2d() {
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        // The second check inside the lock stops a concurrent caller that passed the outer check
        // from deleting the object again.
        lock(locker) {
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcPolyLine2d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Clearing the handle makes every later call pass a null pointer and makes Dispose a no-op.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    global::System.GC.SuppressFinalize(this);
    // The ownership flag is already false when the base class disposes.
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcPolyLine2d_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// With a transaction, the transaction gets the owning wrapper and the caller gets a non-owning
  /// one over the same pointer; without one, the caller's wrapper owns it.
  /// </summary>
  public static OdPrcPolyLine2d cast(OdRxObject pObj) {
    OdPrcPolyLine2d ret = null;
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr pRet = PRC_GlobalsPINVOKE.OdPrcPolyLine2d_cast(OdRxObject.getCPtr(pObj));
    if (mt != null)
    {
      mt.AddObject(Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcPolyLine2d);
      ret = Helpers.odrxCreateObjectInternal(pRet, false) as OdPrcPolyLine2d;
    } 
    else
    {
      ret = Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcPolyLine2d;
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdRxClass desc() {
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_desc(), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Runtime class descriptor, wrapped without ownership.
  /// </summary>
  public virtual OdRxClass isA() {
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_isA(swigCPtr), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdRxObject queryX(OdRxClass protocolClass) {
    OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Creates a native polyline; who owns it depends on whether a memory transaction is current.
  /// </summary>
  public static OdPrcPolyLine2d createObject() {
    OdPrcPolyLine2d ret = null;
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr pRet = PRC_GlobalsPINVOKE.OdPrcPolyLine2d_createObject();
    if (mt != null)
    {
      mt.AddObject(Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcPolyLine2d);
      ret = Helpers.odrxCreateObjectInternal(pRet, false) as OdPrcPolyLine2d;
    } 
    else
    {
      ret = Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcPolyLine2d;
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcPolyLine2d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcPolyLine2d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The matrix wrapper is created with ownership false and depends on memory the native side
  /// keeps.
  /// </summary>
  public OdGeMatrix2d getGeMatrix2d() {
    OdGeMatrix2d ret = new OdGeMatrix2d(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_getGeMatrix2d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The status returned by native code comes back as OdResult and is not turned into an exception.
  /// </summary>
  public OdResult setTransformation(OdPrcTransformation2d trans) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setTransformation(swigCPtr, OdPrcTransformation2d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Unlike the other getters, a zero native pointer is checked here and returned as null, so
  /// callers must handle a missing transformation.
  /// </summary>
  public OdPrcTransformation2d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcPolyLine2d_transformation(swigCPtr);
    OdPrcTransformation2d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation2d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdPrcContentCurve contentCurve() {
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The point array wrapper is non-owning, so disposing it leaves the polyline's points intact.
  /// </summary>
  public virtual OdGePoint2dArray points() {
    OdGePoint2dArray ret = new OdGePoint2dArray(PRC_GlobalsPINVOKE.OdPrcPolyLine2d_points(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setPoints(OdGePoint2dArray points, bool updateParameterization) {
    // Only the raw Handle of the array wrapper is passed, so the array must stay alive until the
    // call returns.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_0(swigCPtr, OdGePoint2dArray.getCPtr(points).Handle, updateParameterization);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setPoints(OdGePoint2dArray points) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_1(swigCPtr, OdGePoint2dArray.getCPtr(points).Handle);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setPoints(OdGePoint2d[] points, uint numPoints, bool updateParameterization) {
    // The managed points are copied into unmanaged memory for the duration of the call; numPoints
    // is passed through unchanged and is not compared with points.Length here.
    IntPtr pPnt1 = Teigha.Core.Helpers.MarshalPoint2dPair(points);
    try {
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_2(swigCPtr, pPnt1, numPoints, updateParameterization);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } finally {
      // The temporary buffer is freed in finally, so it is released even when the native call
      // raises an exception.
      if (pPnt1 != IntPtr.Zero) Marshal.FreeCoTaskMem(pPnt1);
    }
  }

  /// <summary>
  /// Same marshalling as the overload above, leaving updateParameterization to the native default.
  /// </summary>
  public OdResult setPoints(OdGePoint2d[] points, uint numPoints) {
    IntPtr pPnt1 = Teigha.Core.Helpers.MarshalPoint2dPair(points);
    try {
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_3(swigCPtr, pPnt1, numPoints);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } finally {
      // A zero pointer from the marshalling helper means no buffer was allocated, so nothing is
      // freed.
      if (pPnt1 != IntPtr.Zero) Marshal.FreeCoTaskMem(pPnt1);
    }
  }

  /// <summary>
  /// The raw double pointer goes straight to native code; how many doubles are read depends on
  /// numPoints and the native code.
  /// </summary>
  public OdResult setPoints(SWIGTYPE_p_double points, uint numPoints, bool updateParameterization) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_4(swigCPtr, SWIGTYPE_p_double.getCPtr(points), numPoints, updateParameterization);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setPoints(SWIGTYPE_p_double points, uint numPoints) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setPoints__SWIG_5(swigCPtr, SWIGTYPE_p_double.getCPtr(points), numPoints);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Builds the polyline from an OdGe 2D curve within the given tolerance and reports the outcome
  /// as OdResult.
  /// </summary>
  public virtual OdResult setFromOdGeCurve(OdGeCurve2d geCurve, OdGeTol tol) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setFromOdGeCurve__SWIG_0(swigCPtr, OdGeCurve2d.getCPtr(geCurve), OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Without a tolerance argument, the native overload uses its own default.
  /// </summary>
  public virtual OdResult setFromOdGeCurve(OdGeCurve2d geCurve) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_setFromOdGeCurve__SWIG_1(swigCPtr, OdGeCurve2d.getCPtr(geCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Fills the caller-supplied pGeCurve from this polyline; the result code says whether that
  /// worked.
  /// </summary>
  public virtual OdResult getOdGeCurve(OdGeCurve2d pGeCurve, OdGeTol tol) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_getOdGeCurve__SWIG_0(swigCPtr, OdGeCurve2d.getCPtr(pGeCurve), OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult getOdGeCurve(OdGeCurve2d pGeCurve) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcPolyLine2d_getOdGeCurve__SWIG_1(swigCPtr, OdGeCurve2d.getCPtr(pGeCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
