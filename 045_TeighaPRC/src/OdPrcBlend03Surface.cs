/*
 * Wraps a native PRC blend surface for .NET by forwarding calls through PRC_GlobalsPINVOKE with
 * the stored native pointer, and most calls then rethrow any exception the native side left
 * pending. New wrappers come from createObject or cast. When a MemoryTransaction is current, both
 * register an owning wrapper with that transaction and return a second, non-owning wrapper;
 * otherwise the returned wrapper owns the native object. Dispose deletes the native object at most
 * once, under a lock, and then chains to the base Dispose. Array, matrix, transformation and
 * content-surface getters wrap native memory without taking ownership of it.
 */
namespace Teigha.PRC {
using System;
using System.Runtime.InteropServices;

public class OdPrcBlend03Surface : OdPrcSurface {
  /// <summary>
  /// Native pointer for this derived type, while the base class keeps the upcast pointer. HandleRef
  /// keeps this wrapper reachable for the length of each native call. Dispose resets it to zero, so
  /// any later call passes a null handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock so that a finalizer and an explicit Dispose cannot both reach the native
  /// delete.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcBlend03Surface(IntPtr cPtr, bool cMemoryOwn) : base((IntPtr)PRC_GlobalsPINVOKE.OdPrcBlend03Surface_SWIGUpcast(cPtr), cMemoryOwn)
            {
                // The base receives the pointer converted by the upcast call, but this class
                // stores the original one. cMemoryOwn decides whether Dispose deletes the native
                // object.
                swigCPtr = new HandleRef(this, cPtr);
            }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcBlend03Surface obj) {
    // A null wrapper maps to a zero pointer, so the native side receives a null object instead of
    // managed code throwing NullReferenceException.
    return (obj != null) ? obj.swigCPtr : new HandleRef(null, IntPtr.Zero);
  }

  ~OdPrcBlend03Surface() {
        // The finalizer path reuses Dispose. Deletion happens only if this wrapper still owns the
        // native object.
        Dispose();
      }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // The check is repeated inside the lock because another thread may have deleted the
          // object between the outer checks and acquiring the lock.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // The flag is cleared before the native delete, so a re-entrant or concurrent Dispose
            // sees the object as no longer owned and skips it.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcBlend03Surface(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // The pointer is cleared for non-owning wrappers too, so a disposed wrapper never hands a
      // stale address to native code.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    // Once the native object is released there is nothing left for the finalizer to do, so it is
    // suppressed.
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_prcType(swigCPtr);
    // Native code records failures instead of throwing across the boundary. Checking right after
    // the call turns such a failure into a managed exception before the result is used.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcBlend03Surface cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager managerForDelete = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mtrForDelete = managerForDelete.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcBlend03Surface ret = null;
    // With a transaction, two wrappers share one pointer. The owning one is handed to the
    // transaction, and the returned one is non-owning, so disposing the result does not delete an
    // object the transaction still tracks.
    if (mtrForDelete != null){
      mtrForDelete.AddObject((OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }
    else {
      // With no transaction, the caller's wrapper owns the native object and deletes it on
      // Dispose.
      ret = (OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static Teigha.Core.OdRxClass desc() {
    // The class descriptor is wrapped without ownership, so disposing it leaves the native
    // descriptor intact.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    // The result is typed as the generic OdRxObject and is not owned by the returned wrapper.
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcBlend03Surface createObject() {
    Teigha.Core.MemoryManager managerForDelete = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mtrForDelete = managerForDelete.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_createObject();
    OdPrcBlend03Surface ret = null;
    // Uses the same ownership split as cast: an owning copy goes to the transaction and a
    // non-owning wrapper is returned; without a transaction, the caller owns it.
    if (mtrForDelete != null){
      mtrForDelete.AddObject((OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }
    else {
      ret = (OdPrcBlend03Surface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    // Writes this surface to the compressed stream; prcIn below reads it back through the same
    // filer type.
    PRC_GlobalsPINVOKE.OdPrcBlend03Surface_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcBlend03Surface_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Declared with new, so this hides the base method instead of overriding it, and the call
  /// resolves by the static type of the reference.
  /// </summary>
  new public Teigha.Core.OdGeMatrix3d getGeMatrix3d() {
    Teigha.Core.OdGeMatrix3d ret = new Teigha.Core.OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_getGeMatrix3d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public Teigha.Core.OdResult setTransformation(OdPrcTransformation3d trans) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend03Surface_setTransformation(swigCPtr, OdPrcTransformation3d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public OdPrcTransformation3d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_transformation(swigCPtr);
    // A zero native pointer yields null. Otherwise the transformation is wrapped without
    // ownership, so disposing it does not free the native data.
    OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGeVector3dArray secondDerivatives() {
    // This and the other array getters wrap the native array with ownership false, so disposing
    // the returned array does not free the native storage.
    Teigha.Core.OdGeVector3dArray ret = new Teigha.Core.OdGeVector3dArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_secondDerivatives__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGeVector3dArray tangent() {
    Teigha.Core.OdGeVector3dArray ret = new Teigha.Core.OdGeVector3dArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_tangent__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGePoint3dArray position() {
    Teigha.Core.OdGePoint3dArray ret = new Teigha.Core.OdGePoint3dArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_position__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdInt32Array multiplicities() {
    // No pending-exception check follows this call, unlike the other getters.
    Teigha.Core.OdInt32Array ret = new Teigha.Core.OdInt32Array(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_multiplicities__SWIG_0(swigCPtr), false);
    return ret;
  }

  public Teigha.Core.OdGeDoubleArray rail2SecondDerivatives() {
    Teigha.Core.OdGeDoubleArray ret = new Teigha.Core.OdGeDoubleArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_rail2SecondDerivatives__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGeDoubleArray rail2DerivativesV() {
    Teigha.Core.OdGeDoubleArray ret = new Teigha.Core.OdGeDoubleArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_rail2DerivativesV__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGeDoubleArray rail2AnglesV() {
    Teigha.Core.OdGeDoubleArray ret = new Teigha.Core.OdGeDoubleArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_rail2AnglesV__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdGeDoubleArray parameters() {
    Teigha.Core.OdGeDoubleArray ret = new Teigha.Core.OdGeDoubleArray(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_parameters__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcContentSurface contentSurface() {
    // A wrapper is always constructed here, even for a zero pointer, and it does not own the
    // native content surface.
    OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcBlend03Surface_contentSurface__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setTrimVMax(double trim_v_max) {
    // The value is passed through unchanged; the managed side performs no range or ordering check
    // against trimVMin.
    PRC_GlobalsPINVOKE.OdPrcBlend03Surface_setTrimVMax(swigCPtr, trim_v_max);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double trimVMax() {
    double ret = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_trimVMax(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setTrimVMin(double trim_v_min) {
    PRC_GlobalsPINVOKE.OdPrcBlend03Surface_setTrimVMin(swigCPtr, trim_v_min);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double trimVMin() {
    double ret = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_trimVMin(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setRail2ParameterV(double rail2ParameterV) {
    // As with the trim setters, the double goes straight to native code, and rail2ParameterV reads
    // it back from there.
    PRC_GlobalsPINVOKE.OdPrcBlend03Surface_setRail2ParameterV(swigCPtr, rail2ParameterV);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double rail2ParameterV() {
    double ret = PRC_GlobalsPINVOKE.OdPrcBlend03Surface_rail2ParameterV(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
