/*
 * Wraps a native PRC offset surface in a managed class and forwards each call through
 * PRC_GlobalsPINVOKE using the stored native handle. After every native call, the wrapper checks
 * for an exception raised on the native side and rethrows it in managed code. The methods that
 * hand back new wrappers (cast, createObject, baseSurface) look at the current MemoryTransaction.
 * If one is active, an owning wrapper goes to the transaction and the caller gets a non-owning
 * one; otherwise the caller gets the owning wrapper. Dispose frees the native object at most once,
 * under a lock, and then chains to the base class.
 */
namespace Teigha.PRC {
using System;
using System.Runtime.InteropServices;

public class OdPrcOffsetSurface : OdPrcSurface {
  /// <summary>
  /// Native pointer as seen by this type; the base class holds the upcast pointer instead. Dispose
  /// resets it to a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock that serializes the native delete between an explicit Dispose and the
  /// finalizer.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcOffsetSurface(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcOffsetSurface obj) {
    // A null wrapper maps to a zero handle, so the native side gets a null pointer instead of the
    // managed code dereferencing null.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcOffsetSurface() {
    // Lets an owned native object be freed even when the caller never disposed the wrapper.
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // Re-checked inside the lock because another thread may have deleted the object between
          // the outer test and acquiring the lock. Clearing the flag before the delete makes any
          // later entry skip it.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcOffsetSurface(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // After this, calls made on a disposed wrapper pass a zero handle to the native side.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    // The native resource is already released here, so running the finalizer again would only
    // repeat the work.
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_prcType(swigCPtr);
    // The native layer records an error rather than throwing across the boundary; this check turns
    // it into a managed exception before the result is used.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static OdPrcOffsetSurface cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcOffsetSurface ret = null;

    if (mt != null) {
      // Two wrappers share one native pointer, and only the one given to the transaction owns it.
      // Disposing the returned wrapper therefore leaves the object alive until the transaction
      // releases it.
      mt.AddObject((OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }
    else {
      // With no transaction active, the caller owns the result and its Dispose deletes the native
      // object.
      ret = (OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static Teigha.Core.OdRxClass desc() {
    // The class descriptor is wrapped without ownership, so disposing it never deletes the native
    // descriptor.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public static OdPrcOffsetSurface createObject() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_createObject();
    OdPrcOffsetSurface ret = null;

    if (mt != null) {
      // Same ownership split as in cast: the transaction keeps the owning wrapper of the newly
      // created object.
      mt.AddObject((OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }
    else {
      ret = (OdPrcOffsetSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes this surface to the compressed PRC stream; prcIn below reads it back from such a
  /// stream.
  /// </summary>
  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcOffsetSurface_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcOffsetSurface_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public Teigha.Core.OdGeMatrix3d getGeMatrix3d() {
    // Wrapped with ownership false, so this wrapper never deletes the native matrix it points to.
    Teigha.Core.OdGeMatrix3d ret = new Teigha.Core.OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_getGeMatrix3d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setTransformation(OdPrcTransformation3d trans) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_setTransformation(swigCPtr, OdPrcTransformation3d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTransformation3d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_transformation(swigCPtr);
    // A zero native pointer becomes null, meaning no transformation is set.
    OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcContentSurface contentSurface() {
    // Non-owning view onto the content data held inside this surface.
    OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcOffsetSurface_contentSurface__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Sets the offset distance applied to the base surface; the value goes straight to the native
  /// object.
  /// </summary>
  public void setOffsetDistance(double offset_distance) {
    PRC_GlobalsPINVOKE.OdPrcOffsetSurface_setOffsetDistance(swigCPtr, offset_distance);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double offsetDistance() {
    double ret = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_offsetDistance(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setBaseSurface(OdPrcSurface value) {
    // The OdResult status from the native setter is returned unchanged and is not turned into an
    // exception.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_setBaseSurface(swigCPtr, OdPrcSurface.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcSurface baseSurface() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    // The returned base surface follows the same transaction-based ownership as cast and
    // createObject.
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcOffsetSurface_baseSurface(swigCPtr);
    OdPrcSurface ret = null;

    if (mt != null) {
      mt.AddObject((OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }
    else {
      ret = (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }

    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Converts to a geometry-library surface within the given tolerance and reports success or
  /// failure as an OdResult.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeSurface(Teigha.Core.OdGeSurface pGeSurface, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_getOdGeSurface__SWIG_0(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(pGeSurface), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same conversion without a tolerance argument; the native overload chooses the tolerance.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeSurface(Teigha.Core.OdGeSurface pGeSurface) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_getOdGeSurface__SWIG_1(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(pGeSurface));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Rebuilds this PRC surface from a geometry-library surface within the given tolerance.
  /// </summary>
  public virtual Teigha.Core.OdResult setFromOdGeSurface(Teigha.Core.OdGeSurface geSurface, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_setFromOdGeSurface__SWIG_0(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(geSurface), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Tolerance-free overload of the rebuild, which calls a separate native entry point.
  /// </summary>
  public virtual Teigha.Core.OdResult setFromOdGeSurface(Teigha.Core.OdGeSurface geSurface) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcOffsetSurface_setFromOdGeSurface__SWIG_1(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(geSurface));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
