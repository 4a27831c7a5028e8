/*
 * Wraps a native PRC co-edge so managed code can use it: each call passes the held native pointer
 * to PRC_GlobalsPINVOKE, and most calls then rethrow any exception the native side left pending.
 * cast, createObject and edge check for a current MemoryManager transaction. If one exists, the
 * transaction keeps an owning wrapper and the caller gets a non-owning one; if not, the caller
 * owns the result. Dispose deletes the native object at most once, under a lock, then chains to
 * the base. The remaining members link the co-edge to its edge and neighbour, store two
 * signed-byte orientation values, and read or write the object through a compressed filer.
 */
namespace Teigha.PRC {
using System;
using System.Runtime.InteropServices;

public class OdPrcCoEdge : OdPrcTopoItem {
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcCoEdge(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcCoEdge_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcCoEdge obj) {
    // A null wrapper becomes a zero handle, so native calls receive a null pointer instead of a
    // null-reference error being raised here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcCoEdge() {
    // Covers wrappers that were never disposed explicitly; an explicit Dispose suppresses this
    // finalizer.
    Dispose();
  }

  public override void Dispose() {
    // Non-owning wrappers skip the lock entirely and only clear their handle.
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // The check is repeated under the lock so two threads disposing at once cannot both
          // reach the native delete. The flag is cleared before the delete runs.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcCoEdge(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes any later Dispose, including one from the finalizer, a no-op for
      // this class.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcCoEdge_prcType(swigCPtr);
    // Native errors are stored as pending rather than thrown across the boundary, so each call
    // rethrows them here after the native call returns.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static OdPrcCoEdge cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mgr  = Teigha.Core.MemoryManager.GetMemoryManager();
    var currentTransaction         = mgr.GetCurrentTransaction();
    IntPtr unmanagedRet            = PRC_GlobalsPINVOKE.OdPrcCoEdge_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcCoEdge ret                = null;
    // With a transaction, two wrappers are created over the same pointer. The owning one goes to
    // the transaction, and the caller gets the non-owning one, so the native object lives until
    // the transaction releases it.
    if( null != currentTransaction )
    {
        currentTransaction.AddObject((OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true));
        ret = (OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, false);
    }
    else
    {
        // Without a transaction, the returned wrapper owns the native object, and disposing it
        // deletes the object.
        ret = (OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static Teigha.Core.OdRxClass desc() {
    // The class descriptor is wrapped without ownership, so disposing the result never deletes it.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcCoEdge_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcCoEdge_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    // The result is wrapped without ownership, whatever protocolClass is.
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcCoEdge_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static OdPrcCoEdge createObject() {
    Teigha.Core.MemoryManager mgr  = Teigha.Core.MemoryManager.GetMemoryManager();
    var currentTransaction         = mgr.GetCurrentTransaction();
    IntPtr unmanagedRet            = PRC_GlobalsPINVOKE.OdPrcCoEdge_createObject();
    OdPrcCoEdge ret                = null;
    if( null != currentTransaction )
    {
        currentTransaction.AddObject((OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true));
        ret = (OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, false);
    }
    else
    {
        ret = (OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcCoEdge_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcCoEdge_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setNeighCoEdge(OdPrcCoEdge pCoEdge) {
    // Passing null sends a zero handle through getCPtr.
    PRC_GlobalsPINVOKE.OdPrcCoEdge_setNeighCoEdge(swigCPtr, OdPrcCoEdge.getCPtr(pCoEdge));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdPrcCoEdge neighCoEdge() {
    // The neighbour is returned without ownership and bypasses the transaction, unlike the result
    // of edge().
    OdPrcCoEdge ret = (OdPrcCoEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcCoEdge_neighCoEdge(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcCurve curveUV() {
    // The curve is wrapped without ownership, so disposing it leaves the native curve in place.
    IntPtr pCurveRes = PRC_GlobalsPINVOKE.OdPrcCoEdge_curveUV__SWIG_0(swigCPtr);
    OdPrcCurve pCurve = (OdPrcCurve)Teigha.Core.Helpers.odrxCreateObjectInternal(pCurveRes, false);;
    return pCurve;
  }

  public void setEdge(OdPrcEdge pEdge) {
    PRC_GlobalsPINVOKE.OdPrcCoEdge_setEdge(swigCPtr, OdPrcEdge.getCPtr(pEdge));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdPrcEdge edge() {
    Teigha.Core.MemoryManager mgr  = Teigha.Core.MemoryManager.GetMemoryManager();
    var currentTransaction         = mgr.GetCurrentTransaction();
    // Uses the same transaction-ownership split as cast and createObject.
    IntPtr unmanagedRet            = PRC_GlobalsPINVOKE.OdPrcCoEdge_edge(swigCPtr);
    OdPrcEdge ret                  = null;
    if( null != currentTransaction )
    {
        currentTransaction.AddObject((OdPrcEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true));
        ret = (OdPrcEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, false);
    }
    else
    {
        ret = (OdPrcEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(unmanagedRet, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcBaseTopology baseTopology() {
    // Built directly with new and cMemoryOwn false, so the wrapper never deletes the topology
    // data.
    OdPrcBaseTopology ret = new OdPrcBaseTopology(PRC_GlobalsPINVOKE.OdPrcCoEdge_baseTopology__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setOrientationUvWithLoop(sbyte orientation_uv_with_loop) {
    // The signed byte is passed to the native side unchanged.
    PRC_GlobalsPINVOKE.OdPrcCoEdge_setOrientationUvWithLoop(swigCPtr, orientation_uv_with_loop);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public sbyte orientationUvWithLoop() {
    sbyte ret = PRC_GlobalsPINVOKE.OdPrcCoEdge_orientationUvWithLoop(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setOrientationWithLoop(sbyte orientation_with_loop) {
    PRC_GlobalsPINVOKE.OdPrcCoEdge_setOrientationWithLoop(swigCPtr, orientation_with_loop);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public sbyte orientationWithLoop() {
    sbyte ret = PRC_GlobalsPINVOKE.OdPrcCoEdge_orientationWithLoop(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The pointer used by every native call; Dispose sets it to zero.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock used only by Dispose.
  /// </summary>
  private object locker = new object();
}
}
