/*
 * Lets managed code drive a native PRC offset curve: a 3D curve defined by a base curve, an offset
 * distance and an offset plane normal, reached only through P/Invoke calls in PRC_GlobalsPINVOKE.
 * Each instance holds a handle to the native object and relies on an inherited ownership flag to
 * decide whether Dispose deletes it. After every native call the SWIG pending-exception slot is
 * checked, so a failure on the native side is rethrown as a managed exception to the caller. The
 * methods that hand back reference-counted objects (cast, createObject, baseCurve) give an owning
 * wrapper to the current memory transaction when one exists and return a non-owning one.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using Teigha.Core;

public class OdPrcOffsetCurve3d : OdPrcCurve3d {
  /// <summary>
  /// Pointer to the native object as this derived type; the base constructor gets the pointer
  /// produced by the native upcast instead.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock so an explicit Dispose and the finalizer cannot both reach the native
  /// delete.
  /// </summary>
  private object locker = new object();

  /// <summary>
  /// cMemoryOwn is passed to the base constructor together with the upcast pointer; it decides
  /// whether Dispose deletes the native object.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcOffsetCurve3d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native calls receive a null pointer rather than this
  /// method throwing.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcOffsetCurve3d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer reuses Dispose; repeated calls do no further native work because Dispose zeroes
  /// the handle the first time.
  /// </summary>
  ~OdPrcOffsetCurve3d() {
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        // Ownership is re-checked inside the lock so that, of two racing callers, only the first
        // deletes the native object.
        lock(locker) {
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // The flag is cleared before the delete, so a nested Dispose during deletion sees no
            // ownership.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcOffsetCurve3d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // With a zero handle, later Dispose calls skip all native work, and any method called
      // afterwards passes a null pointer to native code.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    global::System.GC.SuppressFinalize(this);
    // By this point the ownership flag is already false, which base.Dispose will see.
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Under an active transaction, two wrappers are made over the same pointer: the owning one is
  /// registered with the transaction and the returned one is created with ownership false, so
  /// disposing it deletes nothing.
  /// </summary>
  public static OdPrcOffsetCurve3d cast(OdRxObject pObj) {
    OdPrcOffsetCurve3d ret = null;
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr pRet = PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_cast(OdRxObject.getCPtr(pObj));
    if (mt != null)
    {
      mt.AddObject(Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcOffsetCurve3d);
      ret = Helpers.odrxCreateObjectInternal(pRet, false) as OdPrcOffsetCurve3d;
    } 
    else
    {
      ret = Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcOffsetCurve3d;
    }

    // The exception check runs only after the wrappers are built, so they already exist when a
    // native failure is rethrown.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Class descriptors are wrapped without ownership, so disposing the result leaves the native
  /// descriptor alone.
  /// </summary>
  public static OdRxClass desc() {
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_desc(), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdRxClass isA() {
    OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_isA(swigCPtr), false) as OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The result is wrapped without ownership and not cast, so callers must cast it to the protocol
  /// type they asked for.
  /// </summary>
  public virtual OdRxObject queryX(OdRxClass protocolClass) {
    OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Follows the same transaction rule as cast: an owning wrapper goes to the transaction when one
  /// is current, otherwise the returned wrapper owns the new object.
  /// </summary>
  public static OdPrcOffsetCurve3d createObject() {
    OdPrcOffsetCurve3d ret = null;
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr pRet = PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_createObject();
    if (mt != null)
    {
      mt.AddObject(Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcOffsetCurve3d);
      ret = Helpers.odrxCreateObjectInternal(pRet, false) as OdPrcOffsetCurve3d;
    } 
    else
    {
      ret = Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcOffsetCurve3d;
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// prcOut and prcIn pass the filer's handle straight through; a null filer becomes a zero handle.
  /// </summary>
  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Non-owning wrapper, so disposing it does not delete the native content curve.
  /// </summary>
  public virtual OdPrcContentCurve contentCurve() {
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setOffsetDistance(double offset_distance) {
    PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_setOffsetDistance(swigCPtr, offset_distance);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double offsetDistance() {
    double ret = PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_offsetDistance(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The native status integer is cast to OdResult unchanged; success or failure is read from that
  /// value, not from an exception.
  /// </summary>
  public OdResult setBaseCurve(OdPrcCurve value) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_setBaseCurve(swigCPtr, OdPrcCurve.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Registers and returns wrappers for the base curve the same way cast does.
  /// </summary>
  public OdPrcCurve baseCurve() {
    OdPrcCurve ret = null;
    MemoryManager mgr = MemoryManager.GetMemoryManager();
    MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr pRet = PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_baseCurve(swigCPtr);
    if (mt != null)
    {
      mt.AddObject(Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcCurve);
      ret = Helpers.odrxCreateObjectInternal(pRet, false) as OdPrcCurve;
    } 
    else
    {
      ret = Helpers.odrxCreateObjectInternal(pRet, true) as OdPrcCurve;
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdResult setOffsetPlaneNormal(OdGeVector3d value) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_setOffsetPlaneNormal(swigCPtr, OdGeVector3d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned vector wrapper does not own its native pointer.
  /// </summary>
  public OdGeVector3d offsetPlaneNormal() {
    OdGeVector3d ret = new OdGeVector3d(PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_offsetPlaneNormal(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult getOdGeCurve(OdGeCurve3d pGeCurve, OdGeTol tol) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_getOdGeCurve__SWIG_0(swigCPtr, OdGeCurve3d.getCPtr(pGeCurve), OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This overload omits the tolerance, so the native side applies its own default.
  /// </summary>
  public virtual OdResult getOdGeCurve(OdGeCurve3d pGeCurve) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_getOdGeCurve__SWIG_1(swigCPtr, OdGeCurve3d.getCPtr(pGeCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdResult setParameterization(OdPrcParameterization parametrization) {
    OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetCurve3d_setParameterization(swigCPtr, OdPrcParameterization.getCPtr(parametrization));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
