/*
 * Exposes a native PRC wire tessellation to .NET using the same wrapper pattern. Each call
 * forwards the stored native pointer through PRC_GlobalsPINVOKE and rethrows any exception the
 * native side left pending. createObject and cast split ownership with the current
 * MemoryTransaction when one is active. Dispose releases the native object at most once before
 * disposing the base part. Besides serialization through prcOut and prcIn, it offers non-owning
 * views of wire indices, RGBA colors and coordinates, plus a segment-color flag and a calculated
 * flag.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using Teigha.Core;

/// <summary>
/// The base class receives the upcast native pointer, while this class keeps the original one for
/// its own calls.
/// </summary>
public class OdPrc3dWireTess : OdPrcBaseTessData {
  /// <summary>
  /// Native pointer used by every call; Dispose resets it to zero once the object is released.
  /// </summary>
  private HandleRef swigCPtr;
  private Object locker = new Object();

  /// <summary>
  /// cMemoryOwn decides whether Dispose deletes the native object; false leaves that to another
  /// holder.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrc3dWireTess(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrc3dWireTess_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrc3dWireTess obj) {
    // A null wrapper yields a zero handle, so native code receives a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs Dispose so an owned native object is deleted even without an explicit Dispose.
  /// </summary>
  ~OdPrc3dWireTess() {
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // The second check under the lock keeps a waiting caller from deleting the pointer again
          // after ownership was cleared.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrc3dWireTess(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // A zero handle makes any later Dispose skip the native delete.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public override uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrc3dWireTess_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new OdPrc3dWireTess cast(OdRxObject pObj) {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    OdPrc3dWireTess ret = null;
    IntPtr ptr=PRC_GlobalsPINVOKE.OdPrc3dWireTess_cast(OdRxObject.getCPtr(pObj));
    // With a transaction, the transaction holds the owning wrapper and the caller gets a
    // non-owning one over the same pointer; otherwise the caller owns it.
    if(mt!=null)
    {
        mt.AddObject(((OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, true)));
        ret = ((OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, false));
    }
    else
	ret = (OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, true);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new OdRxClass desc() {
    OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dWireTess_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override OdRxClass isA() {
    OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dWireTess_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override OdRxObject queryX(OdRxClass protocolClass) {
    OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dWireTess_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrc3dWireTess createObject() {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    OdPrc3dWireTess ret = null;
    IntPtr ptr=PRC_GlobalsPINVOKE.OdPrc3dWireTess_createObject();
    // Same ownership split as cast, applied to a newly created native object.
    if(mt!=null)
    {
        mt.AddObject(((OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, true)));
        ret = ((OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, false));
    }
    else
	ret = (OdPrc3dWireTess)Helpers.odrxCreateObjectInternal(ptr, true);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Serializes into the compressed PRC stream; prcIn performs the matching read.
  /// </summary>
  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrc3dWireTess_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrc3dWireTess_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdUInt32Array wireIndexes() {
    // false: the returned wrapper does not own the native index array. The same applies to
    // arrayRGBA and coordinates.
    OdUInt32Array ret = new OdUInt32Array(PRC_GlobalsPINVOKE.OdPrc3dWireTess_wireIndexes__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcArrayRgba arrayRGBA() {
    OdPrcArrayRgba ret = new OdPrcArrayRgba(PRC_GlobalsPINVOKE.OdPrc3dWireTess_arrayRGBA__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdFloatArray coordinates() {
    OdFloatArray ret = new OdFloatArray(PRC_GlobalsPINVOKE.OdPrc3dWireTess_coordinates__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The flag lives on the native object; this wrapper caches nothing, so isSegmentColor reads the
  /// native value on each call.
  /// </summary>
  public void setIsSegmentColor(bool is_segment_color) {
    PRC_GlobalsPINVOKE.OdPrc3dWireTess_setIsSegmentColor(swigCPtr, is_segment_color);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool isSegmentColor() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dWireTess_isSegmentColor(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setIsCalculated(bool is_calculated) {
    PRC_GlobalsPINVOKE.OdPrc3dWireTess_setIsCalculated(swigCPtr, is_calculated);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool isCalculated() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dWireTess_isCalculated(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
