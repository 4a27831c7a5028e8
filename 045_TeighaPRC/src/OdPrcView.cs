/*
 * Wraps two native PRC objects, a content view and a view derived from it, as managed classes that
 * forward each call through PRC_GlobalsPINVOKE using a stored native handle. Each class keeps its
 * own handle, and its constructor passes an upcast pointer to its base, so every level holds the
 * pointer typed for that level. Disposal runs from the most derived class down: a level deletes
 * the native object only while the shared ownership flag is set, then zeroes its handle and calls
 * the base Dispose. The cast and createObject factories check the current MemoryTransaction: when
 * one is active, an owning wrapper goes to the transaction and the caller gets a non-owning one.
 * After most native calls, an exception left pending by the native side is rethrown as a managed
 * exception.
 */
namespace Teigha.PRC {
  using System;
  using System.Runtime.InteropServices;
  using Teigha.Core;

  /// <summary>
  /// Managed wrapper for a native content view, exposing its plane, flags, filters, linked items,
  /// annotations, user data and PRC stream input and output.
  /// </summary>
  public class OdPrcContentView : OdPrcBaseWithGraphics {
    /// <summary>
    /// Native pointer typed for this class; Dispose replaces it with a zero handle.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// Per-instance lock so that the ownership test and the native delete run together when Dispose
    /// is reached from both the finalizer and user code.
    /// </summary>
    private object locker = new object();
  
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcContentView(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcContentView_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcContentView obj) {
      // A null wrapper yields a zero handle, so the native side receives a null pointer instead of
      // the call failing in managed code.
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Dispose suppresses finalization, so an object already disposed explicitly is not finalized
    /// again.
    /// </summary>
    ~OdPrcContentView() {
      Dispose();
    }

    public override void Dispose() {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          lock(locker)
          {
            // Rechecked inside the lock because another thread may have released the object
            // between the outer test and acquiring the lock.
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              // swigCMemOwn is not declared in this class, so it is the inherited flag; clearing
              // it before the delete is also seen by the base Dispose that runs next.
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcContentView(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // The handle is zeroed even when the object was not owned, so later calls through this
        // wrapper pass a null pointer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    /// <summary>
    /// With no transaction, the result owns the native pointer. With a transaction, two wrappers
    /// share the pointer: the transaction keeps the owning one, and the caller gets one created
    /// with false, so disposing it does not free the native object.
    /// </summary>
    public new static OdPrcContentView cast(OdRxObject pObj) {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcContentView_cast(OdRxObject.getCPtr(pObj));
    OdPrcContentView result = (mt!=null) ? null : (OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, true);
    if (mt!=null){
      mt.AddObject((OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, true));
      result = (OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, false);
    }
    // Checked after wrapping, so the owning wrapper is already registered with the transaction
    // when the exception is thrown.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result;
  }

    public new static OdRxClass desc() {
      // Class descriptor for this type, wrapped without ownership.
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcContentView_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public new virtual OdRxClass isA() {
      // Runtime class of the wrapped native object, which may be more derived than this wrapper's
      // type.
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcContentView_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public new virtual OdRxObject queryX(OdRxClass protocolClass) {
      // Looks up a protocol extension for protocolClass on the native object; the result is
      // wrapped without ownership.
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcContentView_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Follows the same ownership rule as cast, but for a newly created native object.
    /// </summary>
    public new static OdPrcContentView createObject() {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcContentView_createObject();
    OdPrcContentView result = (mt!=null) ? null : (OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, true);
    if (mt!=null){
      mt.AddObject((OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, true));
      result = (OdPrcContentView)Helpers.odrxCreateObjectInternal(ret, false);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result;
  }

    /// <summary>
    /// Because the method is declared new, a call through a base-typed reference runs the base
    /// method, not this one.
    /// </summary>
    public new virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcContentView_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Reads this object's data from the compressed filer through the native side.
    /// </summary>
    public new virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcContentView_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public OdPrcObjectIdArray displayFilters() {
      // The array wrapper is created with false, so disposing it does not free the native array.
      OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcContentView_displayFilters__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcPlane plane() {
    // The plane is wrapped without ownership, so it remains owned by the native content view.
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcContentView_plane__SWIG_0(swigCPtr);
    return (OdPrcPlane)Helpers.odrxCreateObjectInternal(ret, false);
  }

    public OdPrcObjectId sceneDisplayParameters() {
      OdPrcObjectId ret = new OdPrcObjectId(PRC_GlobalsPINVOKE.OdPrcContentView_sceneDisplayParameters__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcObjectIdArray linkedItems() {
      OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcContentView_linkedItems__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcObjectIdArray annotations() {
      OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcContentView_annotations__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcUserData userData() {
      OdPrcUserData ret = new OdPrcUserData(PRC_GlobalsPINVOKE.OdPrcContentView_userData__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Stores the flag on the native object; isAnnotationView reads it back.
    /// </summary>
    public void setIsAnnotationView(bool isAnnotationView) {
      PRC_GlobalsPINVOKE.OdPrcContentView_setIsAnnotationView(swigCPtr, isAnnotationView);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool isAnnotationView() {
      bool ret = PRC_GlobalsPINVOKE.OdPrcContentView_isAnnotationView(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Stores the default-view flag natively; isDefaultView returns it.
    /// </summary>
    public void setIsDefaultView(bool isDefaultView) {
      PRC_GlobalsPINVOKE.OdPrcContentView_setIsDefaultView(swigCPtr, isDefaultView);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool isDefaultView() {
      bool ret = PRC_GlobalsPINVOKE.OdPrcContentView_isDefaultView(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Stores the dummy-plane flag natively; isDummyPlane returns it.
    /// </summary>
    public void setIsDummyPlane(bool isDummyPlane) {
      PRC_GlobalsPINVOKE.OdPrcContentView_setIsDummyPlane(swigCPtr, isDummyPlane);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool isDummyPlane() {
      bool ret = PRC_GlobalsPINVOKE.OdPrcContentView_isDummyPlane(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Hands the plane's native pointer to the view; a null value passes a zero handle.
    /// </summary>
    public void setplane(OdPrcPlane value) {
      PRC_GlobalsPINVOKE.OdPrcContentView_setplane(swigCPtr, OdPrcPlane.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Wrapper for a native view that adds prcType to the content view members and has its own cast,
  /// factory and stream methods.
  /// </summary>
  public class OdPrcView : OdPrcContentView {
    private HandleRef swigCPtr;
    private object locker = new object();
  
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcView(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcView_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcView obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~OdPrcView() {
      Dispose();
    }

    /// <summary>
    /// delete_OdPrcView clears the shared ownership flag first, so OdPrcContentView.Dispose that
    /// follows skips its own delete and only zeroes its handle.
    /// </summary>
    public override void Dispose() {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          lock(locker)
          {
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcView(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    /// <summary>
    /// Native type code of this view, returned as an unsigned number.
    /// </summary>
    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcView_prcType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Same transaction ownership rule as OdPrcContentView.cast, using the view-specific native
    /// cast.
    /// </summary>
    public new static OdPrcView cast(OdRxObject pObj) {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcView_cast(OdRxObject.getCPtr(pObj));
    OdPrcView result = (mt!=null) ? null : (OdPrcView)Helpers.odrxCreateObjectInternal(ret, true);
    if (mt!=null){
      mt.AddObject((OdPrcView)Helpers.odrxCreateObjectInternal(ret, true));
      result = (OdPrcView)Helpers.odrxCreateObjectInternal(ret, false);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result;
  }

    public new static OdRxClass desc() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcView_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public new virtual OdRxClass isA() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcView_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public new virtual OdRxObject queryX(OdRxClass protocolClass) {
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcView_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// New native view; while a transaction is active, the transaction holds the owning wrapper.
    /// </summary>
    public new static OdPrcView createObject() {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    IntPtr ret = PRC_GlobalsPINVOKE.OdPrcView_createObject();
    OdPrcView result = (mt!=null) ? null : (OdPrcView)Helpers.odrxCreateObjectInternal(ret, true);
    if (mt!=null){
      mt.AddObject((OdPrcView)Helpers.odrxCreateObjectInternal(ret, true));
      result = (OdPrcView)Helpers.odrxCreateObjectInternal(ret, false);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return result;
  }

    /// <summary>
    /// Declared new, so calls through an OdPrcContentView reference use the content view's prcOut
    /// instead.
    /// </summary>
    public new virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcView_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Reads the view's data from the filer; declared new like prcOut.
    /// </summary>
    public new virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcView_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }
  }

}
