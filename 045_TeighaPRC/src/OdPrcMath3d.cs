/*
 * Extends the math wrapper with three-dimensional operations: it reports a numeric type code, maps
 * a point through the native object, and can build a new object from a compressed stream through
 * the static read. Its constructor hands an upcast pointer to OdPrcMath and keeps its own pointer
 * for the OdPrcMath3d entry points, so both levels hold a handle to the same native object.
 * Dispose deletes through the OdPrcMath3d entry point first and then calls the base Dispose. That
 * base call finds the shared ownership flag already cleared and only drops its own handle.
 */
namespace Teigha.PRC
{
  using global::System;
  using global::System.Runtime.InteropServices;

  public class OdPrcMath3d : OdPrcMath {
    /// <summary>
    /// Pointer used with the OdPrcMath3d entry points; it hides the base field of the same name.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// Lock used only by this level's Dispose, separate from the base class's lock.
    /// </summary>
    private Object locker = new Object();

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcMath3d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMath3d_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcMath3d obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~OdPrcMath3d() {
      // The finalizer takes the same Dispose path, which is why Dispose locks and checks the
      // handle twice.
      Dispose();
    }

    public override void Dispose() {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          lock(locker) {
            // Another thread may have released the object between the outer test and taking the
            // lock, so both conditions are checked again here.
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcMath3d(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // The handle is zeroed even when this wrapper never owned the object, so this level counts
        // as released before base.Dispose runs.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    public virtual uint prcType() {
      // The type code is returned unchanged from the native call, after the pending-exception
      // check.
      uint ret = PRC_GlobalsPINVOKE.OdPrcMath3d_prcType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath3d cast(Teigha.Core.OdRxObject pObj) {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath3d_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
      global::Teigha.PRC.OdPrcMath3d retObj = null;
      // The ownership split matches OdPrcMath.cast: a transaction keeps the owning wrapper and the
      // caller receives a non-owning one over the same pointer.
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public static Teigha.Core.OdRxClass desc() {
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3d_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
      // Resolved through this level's own pointer and OdPrcMath3d entry point, not through the
      // base handle.
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3d_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3d_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath3d createObject() {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath3d_createObject();
      global::Teigha.PRC.OdPrcMath3d retObj = null;
      // The new native object either goes to the current transaction or becomes owned by the
      // returned wrapper, as in cast.
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMath3d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMath3d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual Teigha.Core.OdGePoint3d transformPoint(Teigha.Core.OdGePoint3d ptBase) {
      // The returned point is wrapped with ownership true, unlike the class descriptors, which are
      // wrapped with false.
      Teigha.Core.OdGePoint3d ret = new Teigha.Core.OdGePoint3d(PRC_GlobalsPINVOKE.OdPrcMath3d_transformPoint(swigCPtr, Teigha.Core.OdGePoint3d.getCPtr(ptBase)), true);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath3d read(OdPrcCompressedFiler pStream) {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      // A null pStream is passed as a zero handle.
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath3d_read(OdPrcCompressedFiler.getCPtr(pStream));
      global::Teigha.PRC.OdPrcMath3d retObj = null;
      // The same transaction-based ownership as createObject applies. Because the exception check
      // comes afterwards, a read failure throws only after the pointer has been wrapped and, with
      // a transaction, registered.
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath3d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

  }

}
