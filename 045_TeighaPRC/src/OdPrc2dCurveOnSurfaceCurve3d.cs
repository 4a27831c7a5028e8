/*
 * Exposes a native PRC curve object whose state is a UV curve, a base surface and a tolerance,
 * each read or replaced through a native call. The object can be written to or read from a
 * compressed PRC filer and converted into a geometry-library 3D curve, with outcomes returned as
 * OdResult codes. Objects come back either owned by the caller or, when a memory transaction is
 * open, owned by that transaction and lent to the caller. Each native call except the delete in
 * Dispose is followed by a check for a pending native error, which is rethrown as a managed
 * exception.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdPrc2dCurveOnSurfaceCurve3d : OdPrcCurve3d {
  /// <summary>
  /// Pointer this class uses for its own native calls; the base class holds its own upcast pointer
  /// from the constructor.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock that lets only one Dispose path reach the native delete.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrc2dCurveOnSurfaceCurve3d(IntPtr cPtr, bool cMemoryOwn) : base (PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_SWIGUpcast(cPtr), cMemoryOwn) {
    // The base is built from the upcast pointer first, then this class stores the raw pointer for
    // its own calls.
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrc2dCurveOnSurfaceCurve3d obj) {
    // A null wrapper becomes a zero handle, so callers can pass null through to native code.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrc2dCurveOnSurfaceCurve3d() {
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock (locker) {
          // Ownership is cleared before the delete, so a second Dispose or the finalizer finds
          // nothing left to free.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrc2dCurveOnSurfaceCurve3d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Clearing the handle here means any call after Dispose passes a null pointer to native
      // code.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    // The base class then releases its own pointer, so both halves are handled in a single
    // Dispose.
    base.Dispose();
  }

  public virtual uint prcType() {
    // The type code comes straight from native code, and any pending error is thrown before it is
    // returned.
    uint ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public static new OdPrc2dCurveOnSurfaceCurve3d cast(Teigha.Core.OdRxObject pObj) {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        IntPtr ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
        OdPrc2dCurveOnSurfaceCurve3d result = null;
        if (memoryTransaction != null) {
            // Two wrappers share one pointer: the owning one goes to the transaction and the
            // caller gets a non-owning one, so the object lives until the transaction ends.
            memoryTransaction.AddObject((Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            // Without a transaction, the caller's wrapper owns the object and frees it on Dispose
            // or finalization.
            result = (Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

    public static new Teigha.Core.OdRxClass desc() {
        // The descriptor wrapper never owns its native object, so disposing it leaves the
        // descriptor intact.
        Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass) Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_desc(), false);
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
        Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass) Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_isA(swigCPtr), false);
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      // The protocol class is passed by handle; the result is wrapped without ownership, so
      // disposing it does not delete the native object.
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
     }

    public static OdPrc2dCurveOnSurfaceCurve3d createObject() {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        // Uses the same transaction rule as cast, so a new curve made while a transaction is open
        // is freed with that transaction.
        IntPtr ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_createObject();
        OdPrc2dCurveOnSurfaceCurve3d result = null;
        if (memoryTransaction != null) {
            memoryTransaction.AddObject((Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            result = (Teigha.PRC.OdPrc2dCurveOnSurfaceCurve3d) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    // Writes this curve's native state to the stream whose handle is passed; a failure surfaces as
    // the pending-error exception.
    PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    // Reads native state from the given filer into this object, replacing what it held.
    PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual OdPrcContentCurve contentCurve() {
    // The content wrapper is non-owning, so disposing it does not free the native content data.
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setTolerance(double tolerance) {
    // The tolerance is stored natively as given; no range check is made on the managed side.
    PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_setTolerance(swigCPtr, tolerance);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double tolerance() {
    double ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_tolerance(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setCurveUV(OdPrcCurve value) {
    // The UV curve is passed by handle and the native result code is returned, so failures show up
    // in the code rather than only as exceptions.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_setCurveUV(swigCPtr, OdPrcCurve.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public OdPrcCurve curveUV() {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        // Each call wraps the returned pointer again, so two calls give two separate wrappers over
        // the same native curve.
        IntPtr ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_curveUV(swigCPtr);
        OdPrcCurve result = null;
        // With a transaction open, the transaction keeps the owning wrapper and the caller's copy
        // does not free the curve.
        if (memoryTransaction != null) {
            memoryTransaction.AddObject((Teigha.PRC.OdPrcCurve) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdPrcCurve) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            result = (Teigha.PRC.OdPrcCurve) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

  public Teigha.Core.OdResult setBaseSurface(OdPrcSurface value) {
    // The surface is passed by handle and the native OdResult is returned as is.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_setBaseSurface(swigCPtr, OdPrcSurface.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public OdPrcSurface baseSurface() {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        // Follows the same ownership split as curveUV: the transaction owns the surface when
        // present, otherwise the caller does.
        IntPtr ret = PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_baseSurface(swigCPtr);
        OdPrcSurface result = null;
        if (memoryTransaction != null) {
            memoryTransaction.AddObject((Teigha.PRC.OdPrcSurface) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdPrcSurface) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            result = (Teigha.PRC.OdPrcSurface) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

    public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve3d pGeCurve, Teigha.Core.OdGeTol tol) {
        // The caller supplies the target curve and tolerance; the returned OdResult tells whether
        // native conversion into that curve worked.
        Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_getOdGeCurve__SWIG_0(swigCPtr, Teigha.Core.OdGeCurve3d.getCPtr(pGeCurve), Teigha.Core.OdGeTol.getCPtr(tol));
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve3d pGeCurve) {
        // This overload passes no tolerance, so native code chooses the tolerance used for the
        // conversion.
        Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrc2dCurveOnSurfaceCurve3d_getOdGeCurve__SWIG_1(swigCPtr, Teigha.Core.OdGeCurve3d.getCPtr(pGeCurve));
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

}

}
