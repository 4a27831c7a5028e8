/*
 * Wraps a native PRC revolution surface so managed code can create it, cast to it, read and set
 * its transformation, base curve and tolerance, convert it to and from OdGeSurface, and stream it
 * through a compressed filer. Each method passes swigCPtr to a native entry point in
 * PRC_GlobalsPINVOKE, then checks the pending-exception flag and rethrows any error the native
 * side recorded as a managed exception. The cMemoryOwn flag decides whether Dispose deletes the
 * native object. Methods that return new objects consult the current MemoryTransaction to decide
 * who owns the result.
 */
namespace Teigha.PRC {

using global::System;
using global::System.Runtime.InteropServices;
using global::Teigha.Core;

public class OdPrcRevolutionSurface : OdPrcSurface {
  /// <summary>
  /// Native pointer as seen by this derived type; the base class keeps its own copy, built from the
  /// upcast pointer.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock so that racing Dispose calls, for example from the finalizer and user code,
  /// run the native delete at most once.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcRevolutionSurface(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);

  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcRevolutionSurface obj) {
    // A null wrapper becomes a zero handle, so native calls receive a null pointer rather than
    // throwing here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcRevolutionSurface() {
    Dispose();
  }

  public override void Dispose() {
    // A zero handle means the object was already disposed or never bound, so only finalization
    // suppression and the base Dispose run.
    if(swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // Rechecked inside the lock because another thread may have deleted the object between
          // the outer test and taking the lock.
          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Cleared before the delete so that a re-entrant Dispose finds nothing left to free.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcRevolutionSurface(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes any later call on this wrapper pass a null pointer instead of a
      // freed address.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    // Runs after the derived delete so the base can release its own handle state.
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_prcType(swigCPtr);
    // The native layer stores an error instead of unwinding across the boundary, so this flag must
    // be checked after every call.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// With an open transaction, two wrappers share one pointer. The owning one is registered with
  /// the transaction, and the non-owning one is returned, so disposing the result never deletes the
  /// object. With no transaction, the caller gets the owning wrapper.
  /// </summary>
  public static OdPrcRevolutionSurface cast(OdRxObject pObj) {
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction trans = mgr.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_cast(OdRxObject.getCPtr(pObj));
    OdPrcRevolutionSurface ret = null;
    if (trans != null)
    {
      trans.AddObject(Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcRevolutionSurface);
      ret = Helpers.odrxCreateObjectInternal(cPtr, false) as OdPrcRevolutionSurface;
    }
    else
      ret = Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcRevolutionSurface;
    // The check comes after wrapping, so the wrappers are already created even when the native
    // call has recorded an error.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdRxClass desc() {
    // The class descriptor is wrapped without ownership, so disposing the result leaves the native
    // descriptor intact.
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_desc(), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdRxClass isA() {
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_isA(swigCPtr), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdRxObject queryX(OdRxClass protocolClass) {
    // The returned protocol object is wrapped without ownership.
    OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false) as OdRxObject;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses the same transaction rule as cast: the transaction's wrapper owns the new native object,
  /// or the caller's does when no transaction is open.
  /// </summary>
  public static OdPrcRevolutionSurface createObject() {
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction trans = mgr.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_createObject();
    OdPrcRevolutionSurface ret = null;
    if (trans != null)
    {
      trans.AddObject(Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcRevolutionSurface);
      ret = Helpers.odrxCreateObjectInternal(cPtr, false) as OdPrcRevolutionSurface;
    }
    else
      ret = Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcRevolutionSurface;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    // Writes this surface into the filer's stream; prcIn below reads one from it.
    PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdGeMatrix3d getGeMatrix3d() {
    // The matrix wrapper does not own the returned native memory.
    OdGeMatrix3d ret = new OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_getGeMatrix3d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setTransformation(OdPrcTransformation3d trans) {
    // The native status integer is cast directly to OdResult, so the caller must inspect the
    // result rather than expect an exception on failure.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_setTransformation(swigCPtr, OdPrcTransformation3d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTransformation3d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_transformation(swigCPtr);
    // Returns null when the surface has no transformation; otherwise returns a non-owning view of
    // it.
    OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdGeVector3d y() {
    // Unlike transformation, this method and the two accessors below wrap the pointer without a
    // null check.
    OdGeVector3d ret = new OdGeVector3d(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_y__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdGePoint3d origin() {
    OdGePoint3d ret = new OdGePoint3d(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_origin__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcContentSurface contentSurface() {
    OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_contentSurface__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setTolerance(double tolerance) {
    PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_setTolerance(swigCPtr, tolerance);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double tolerance() {
    // Returns whatever value setTolerance last stored on the native object.
    double ret = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_tolerance(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setBaseCurve(OdPrcCurve value) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_setBaseCurve(swigCPtr, OdPrcCurve.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses the same ownership split as createObject: with an open transaction, the caller receives a
  /// non-owning curve wrapper.
  /// </summary>
  public OdPrcCurve baseCurve() {
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction trans = mgr.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_baseCurve(swigCPtr);
    OdPrcCurve ret = null;
    if (trans != null)
    {
      trans.AddObject(Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcCurve);
      ret = Helpers.odrxCreateObjectInternal(cPtr, false) as OdPrcCurve;
    }
    else
      ret = Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcCurve;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult getOdGeSurface(OdGeSurface pGeSurface, OdGeTol tol) {
    // Fills pGeSurface from this surface using the tolerance given.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_getOdGeSurface__SWIG_0(swigCPtr, OdGeSurface.getCPtr(pGeSurface), OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult getOdGeSurface(OdGeSurface pGeSurface) {
    // Omits the tolerance and calls a separate native entry point.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_getOdGeSurface__SWIG_1(swigCPtr, OdGeSurface.getCPtr(pGeSurface));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult setFromOdGeSurface(OdGeSurface geSurface, OdGeTol tol) {
    // Rebuilds this surface from geSurface within tol and reports the outcome through OdResult.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_setFromOdGeSurface__SWIG_0(swigCPtr, OdGeSurface.getCPtr(geSurface), OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult setFromOdGeSurface(OdGeSurface geSurface) {
    // Calls a separate native entry point with no tolerance argument.
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcRevolutionSurface_setFromOdGeSurface__SWIG_1(swigCPtr, OdGeSurface.getCPtr(geSurface));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
