/*
 * Wraps a native PRC file-structure-geometry object for managed code. Each member passes the
 * stored native pointer to a matching PRC_GlobalsPINVOKE entry point, then rethrows any exception
 * the native side left pending. The cast and createObject factories hand the owning wrapper to the
 * current MemoryTransaction when one exists and return a non-owning wrapper to the caller. With no
 * transaction, the caller gets the owning wrapper. Dispose deletes the native object only when
 * this wrapper owns it, then passes control to the base class.
 */
namespace Teigha.PRC{
  using System;
  using System.Runtime.InteropServices;

  using Teigha.Core;

  public class OdPrcFileStructureGeometry : OdPrcBase {
    /// <summary>
    /// Raw pointer to the object as this type, kept apart from the upcast pointer the base class
    /// holds.
    /// </summary>
    private HandleRef swigCPtr;
    private object locker = new object();

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcFileStructureGeometry(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcFileStructureGeometry obj) {
      // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
      // throwing here.
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Fallback for wrappers never disposed by hand.
    /// </summary>
    ~OdPrcFileStructureGeometry() {
      Dispose();
    }

    public override void Dispose() {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          // The ownership test repeats inside the lock, so two threads disposing together delete
          // the native object only once.
          lock(locker) {
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcFileStructureGeometry(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // The handle is cleared even when this wrapper never owned the object, so later Dispose
        // calls skip the native work.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_prcType(swigCPtr);
      // Native failures are stored as pending, not thrown across the boundary, so every call
      // checks and rethrows them here.
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static new OdPrcFileStructureGeometry cast(OdRxObject pObj) {
      MemoryManager mmgr = MemoryManager.GetMemoryManager();
      MemoryTransaction mt = mmgr.GetCurrentTransaction();
      IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_cast(OdRxObject.getCPtr(pObj));
      OdPrcFileStructureGeometry ret = null;
      // Both wrappers share one cPtr. The transaction keeps the owning one, so the caller's copy
      // has ownership false and its Dispose deletes nothing.
      if (mt != null)
      {
        mt.AddObject(Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcFileStructureGeometry);
        ret = Helpers.odrxCreateObjectInternal(cPtr, false) as OdPrcFileStructureGeometry;
      }
      else
      {
        ret = Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcFileStructureGeometry;
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static new OdRxClass desc() {
      // The class descriptor is wrapped without ownership, so disposing it leaves the native
      // descriptor alone.
      OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_desc(), false)  as OdRxClass;
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxClass isA() {
      OdRxClass ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_isA(swigCPtr), false)  as OdRxClass;
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxObject queryX(OdRxClass protocolClass) {
      // The returned protocol object is wrapped without ownership.
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static new OdPrcFileStructureGeometry createObject() {
      MemoryManager mmgr = MemoryManager.GetMemoryManager();
      MemoryTransaction mt = mmgr.GetCurrentTransaction();
      IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_createObject();
      OdPrcFileStructureGeometry ret = null;
      // Same ownership split as in cast: the owning wrapper goes to the open transaction, if any.
      if (mt != null)
      {
        mt.AddObject(Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcFileStructureGeometry);
        ret = Helpers.odrxCreateObjectInternal(cPtr, false) as OdPrcFileStructureGeometry;
      }
      else
      {
        ret = Helpers.odrxCreateObjectInternal(cPtr, true) as OdPrcFileStructureGeometry;
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      // Writes this object through the given compressed filer. prcIn below reads through the same
      // kind of filer.
      PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public OdPrcFileStructureExactGeometry fileStructureExactGeometry() {
      // The exact-geometry view does not own its native data, so disposing it leaves that data in
      // place.
      OdPrcFileStructureExactGeometry ret = new OdPrcFileStructureExactGeometry(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_fileStructureExactGeometry__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcUserData userData() {
      // User data is likewise returned as a non-owning wrapper.
      OdPrcUserData ret = new OdPrcUserData(PRC_GlobalsPINVOKE.OdPrcFileStructureGeometry_userData__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }
  }

}
