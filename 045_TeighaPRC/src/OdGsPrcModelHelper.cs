/*
 * Wraps a native PRC model helper object in a managed class that holds its native pointer and
 * records whether the managed side must delete it. Creation and casting use the current memory
 * transaction when one exists, so the transaction, not the returned wrapper, releases the native
 * object. Each native call other than the delete in Dispose is followed by a check for an error
 * recorded on the native side, which is then thrown as a managed exception.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdGsPrcModelHelper : OdGsPrcLayoutHelper {
  /// <summary>
  /// Native pointer as this class sees it; the base class gets a separately upcast pointer, so the
  /// two may differ.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock around the ownership check and native delete in Dispose.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdGsPrcModelHelper(IntPtr cPtr, bool cMemoryOwn) : base (PRC_GlobalsPINVOKE.OdGsPrcModelHelper_SWIGUpcast(cPtr), cMemoryOwn) {
    // HandleRef keeps this wrapper reachable while a native call that uses the handle is still
    // running.
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdGsPrcModelHelper obj) {
    // A null wrapper maps to a zero handle, so native calls get a null pointer rather than this
    // method throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdGsPrcModelHelper() {
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock (locker) {
          // Handle and ownership are checked again under the lock, so if two callers pass the
          // outer check, only the first reaches the native delete.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdGsPrcModelHelper(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // The handle is cleared whether or not this wrapper owned the object, so later calls through
      // this wrapper pass a null pointer.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

    public static new OdGsPrcModelHelper cast(Teigha.Core.OdRxObject pObj) {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        IntPtr ret = PRC_GlobalsPINVOKE.OdGsPrcModelHelper_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
        OdGsPrcModelHelper result = null;
        // With a transaction open, the transaction keeps an owning wrapper and the caller gets a
        // non-owning one over the same pointer, so disposing the result does not free the native
        // object.
        if (memoryTransaction != null) {
            memoryTransaction.AddObject((Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            result = (Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        // The error check comes after wrapping, so a failed cast still adds its transaction entry
        // before the exception is thrown.
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

    public static new Teigha.Core.OdRxClass desc() {
        // The class descriptor is wrapped without ownership, so disposing it never deletes the
        // native descriptor.
        Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass) Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdGsPrcModelHelper_desc(), false);
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
        Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass) Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdGsPrcModelHelper_isA(swigCPtr), false);
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdGsPrcModelHelper_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
     }

    public static OdGsPrcModelHelper createObject() {
        Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
        Teigha.Core.MemoryTransaction memoryTransaction = memoryManager.GetCurrentTransaction();
        // Creation follows the same transaction rule as cast.
        IntPtr ret = PRC_GlobalsPINVOKE.OdGsPrcModelHelper_createObject();
        OdGsPrcModelHelper result = null;
        if (memoryTransaction != null) {
            memoryTransaction.AddObject((Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));
            result = (Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);
        }
        else {
            result = (Teigha.PRC.OdGsPrcModelHelper) Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);
        }
        if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

}

}
