/*
 * Wraps a native PRC point light so that managed code can create, cast, type-query and serialize
 * it. Every method passes its handle to a matching PRC_GlobalsPINVOKE entry point. It then checks
 * SWIGPendingException and rethrows any error the native side queued, so failures surface as
 * managed exceptions right after the call. The factories cast and createObject build wrappers
 * through odrxCreateObjectInternal. When a memory transaction is active, they hand an owning
 * wrapper to it. Dispose deletes the native object at most once, and only if this wrapper owns it,
 * then clears the handle.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdPrcPointLight : OdPrcContentPointLight {
  /// <summary>
  /// Native pointer used by this class's own calls; the base class holds its own upcast pointer to
  /// the same object.
  /// </summary>
  private HandleRef swigCPtr;
  private object locker = new object();

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcPointLight(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcPointLight_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcPointLight obj) {
    // A null wrapper yields a zero handle, so native calls receive a null pointer instead of this
    // method throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcPointLight() {
    Dispose();
  }

  public override void Dispose() {
    if(swigCPtr.Handle != IntPtr.Zero) {
      if(swigCMemOwn) {
        // Ownership is checked again inside the lock so that, if two threads dispose at once, only
        // the first deletes the native object.
        lock(locker) {
          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcPointLight(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes any later Dispose, including the finalizer's, skip the native
      // delete.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    // Keeps the finalizer from running Dispose again; base.Dispose then releases the base
    // wrapper's part.
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcPointLight_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public static OdPrcPointLight cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcPointLight_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcPointLight result2 = null;
    // With a transaction, the wrapper created with true goes to the transaction, and a second
    // wrapper created with false is returned. Both share one native pointer, and only the first
    // carries the true flag. Without a transaction, the returned wrapper itself is created with
    // true.
    if (memoryTransaction != null) {
      memoryTransaction.AddObject(result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
      result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
    } else {
      result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
    }
    // Checked after wrapping, so a native error still throws even though a wrapper was already
    // built.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result2;
  }

  public static new Teigha.Core.OdRxClass desc() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPointLight_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual new Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPointLight_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual new Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = (Teigha.Core.OdRxObject)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcPointLight_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public static OdPrcPointLight createObject() {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcPointLight_createObject();
    OdPrcPointLight result2 = null;
    // Same split as in cast: the transaction gets the wrapper made with true, and the caller gets
    // one made with false.
    if (memoryTransaction != null) {
      memoryTransaction.AddObject(result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
      result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
    } else {
      result2 = (OdPrcPointLight)Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result2;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    // Writes this light's data through the filer's native handle; any queued native error is
    // rethrown by the next line.
    PRC_GlobalsPINVOKE.OdPrcPointLight_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    // Reads into the existing native object rather than creating a new one.
    PRC_GlobalsPINVOKE.OdPrcPointLight_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
