/*
 * Wraps a native math object behind a managed handle, so managed code can create it, cast other
 * native objects to it, query its runtime class and stream it in and out through a compressed
 * filer. Each call passes the stored native pointer to a PRC_GlobalsPINVOKE entry point and then
 * rethrows any native exception that call left pending. Objects returned by cast and createObject
 * belong either to the current memory transaction or to the returned wrapper. Dispose, or the
 * finalizer, releases the native object only when this wrapper owns it.
 */
namespace Teigha.PRC
{
  using global::System;
  using global::System.Runtime.InteropServices;

  public class OdPrcMath : Teigha.Core.OdRxObject {
    /// <summary>
    /// Native pointer as this class sees it; the base constructor receives an upcast pointer
    /// instead, so this level keeps its own handle.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// Per-instance lock that serialises the delete in Dispose between the finalizer thread and an
    /// explicit caller.
    /// </summary>
    private Object locker = new Object();

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcMath(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMath_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcMath obj) {
      // A null wrapper maps to a zero handle, so native entry points receive a null pointer.
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~OdPrcMath() {
      Dispose();
    }

    public override void Dispose() {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          lock(locker) {
            // The flag and handle are tested again inside the lock, so two racing Dispose calls
            // reach delete_OdPrcMath at most once; the flag is cleared before the delete call.
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcMath(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // A zero handle makes any later Dispose skip the whole release block.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    public static OdPrcMath cast(Teigha.Core.OdRxObject pObj) {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
      global::Teigha.PRC.OdPrcMath retObj = null;
      // With an active transaction, one owning wrapper is registered so the transaction releases
      // the object later, and the caller gets a second, non-owning wrapper over the same pointer.
      // Without a transaction, the caller's wrapper is the owner.
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      // This check runs after the wrapper is built, so a native failure becomes a managed
      // exception only at this point.
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public static Teigha.Core.OdRxClass desc() {
      // The class descriptor is wrapped with the ownership argument false, the same way isA and
      // queryX wrap their results.
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      // A null protocolClass becomes a zero handle through OdRxClass.getCPtr before the native
      // call.
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath createObject() {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath_createObject();
      global::Teigha.PRC.OdPrcMath retObj = null;
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      // Writes this object into pStream; prcIn reads it back through the same filer type.
      PRC_GlobalsPINVOKE.OdPrcMath_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMath_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

  }

}
