/*
 * Wraps a native wire edge beneath a topology-item base wrapper. On construction the base receives
 * an upcast pointer, while this class keeps the derived pointer for its own native calls; both
 * share the base's ownership flag. The static factories cast and createObject choose ownership by
 * whether a memory transaction is active. Class-description calls and contentWireEdge return
 * non-owning wrappers. Serialization goes through prcOut and prcIn on a compressed filer.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

public class OdPrcWireEdge : OdPrcTopoItem {
  /// <summary>
  /// Derived-type pointer, kept separate from the base's upcast pointer because the native calls in
  /// this class take the wire-edge type.
  /// </summary>
  private HandleRef swigCPtr;
  private object locker = new object();

  [EditorBrowsable(EditorBrowsableState.Never)]
  public OdPrcWireEdge(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcWireEdge_SWIGUpcast(cPtr), cMemoryOwn) { 
    swigCPtr = new HandleRef(this, cPtr);
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcWireEdge obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcWireEdge() {  
    Dispose();  
  }

  public override void Dispose() {
    if(swigCPtr.Handle != IntPtr.Zero) {
      // swigCMemOwn is the base class's field. Clearing it here before base.Dispose runs means the
      // base sees the native object as no longer owned.
      if(swigCMemOwn) {
        lock(locker)
        {

          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcWireEdge(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcWireEdge_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcWireEdge cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mMan = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mTrans = mMan.GetCurrentTransaction();
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcWireEdge_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcWireEdge ret = null;
    // With an active transaction, an owning wrapper is added to the transaction and the caller
    // gets a second, non-owning wrapper over the same pointer, so deletion goes with the
    // transaction's wrapper. Without a transaction, the caller's wrapper owns the pointer.
    if (null != mTrans) {
      mTrans.AddObject((OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      ret = (OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static Teigha.Core.OdRxClass desc() {
    // Class descriptors are returned without ownership, so disposing them never deletes native
    // class data.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcWireEdge_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcWireEdge_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    // The protocol object is also wrapped without ownership; a null protocolClass is sent as a
    // zero pointer.
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcWireEdge_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcWireEdge createObject() {
    Teigha.Core.MemoryManager mMan = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mTrans = mMan.GetCurrentTransaction();
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcWireEdge_createObject();
    OdPrcWireEdge ret = null;
    // Ownership follows the same transaction rule as cast: the transaction holds the owning
    // wrapper when one is active, otherwise the returned object owns the new native edge.
    if (null != mTrans) {
      mTrans.AddObject((OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      ret = (OdPrcWireEdge)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcWireEdge_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcWireEdge_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdPrcContentWireEdge contentWireEdge() {
    // Non-owning wrapper, so disposing it leaves the native content in place.
    OdPrcContentWireEdge ret = new OdPrcContentWireEdge(PRC_GlobalsPINVOKE.OdPrcWireEdge_contentWireEdge__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
