/*
 * Wraps a native PRC blend surface for .NET, forwarding each call through PRC_GlobalsPINVOKE with
 * the stored native pointer. After nearly every native call the pending-exception flag is checked,
 * so an error raised on the native side is rethrown here as a managed exception. Methods that hand
 * out reference-counted objects (cast, createObject, centerCurve) ask the MemoryManager for an
 * open transaction: if one exists, an owning wrapper is registered with it and a non-owning
 * wrapper is returned, otherwise the caller receives the owning wrapper. Dispose frees the native
 * object at most once under a lock, then lets the base class clean up.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdPrcBlend02Surface : OdPrcSurface {
  /// <summary>
  /// Native pointer as this class sees it; the base class receives the upcast pointer in the
  /// constructor and keeps its own copy.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock used only by Dispose, so two threads cannot both delete the native object.
  /// </summary>
  private object locker = new object();

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcBlend02Surface(global::System.IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static global::System.Runtime.InteropServices.HandleRef getCPtr(OdPrcBlend02Surface obj) {
    // A null wrapper maps to a zero handle, so native calls given a null argument receive a null
    // pointer instead of failing in managed code.
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs when the GC collects a wrapper that was never disposed, so an owned native object is
  /// still released.
  /// </summary>
  ~OdPrcBlend02Surface() {
    Dispose();
  }

  public override void Dispose() {
    // The first check avoids taking the lock when there is nothing to free; the same test is
    // repeated inside the lock because another thread may have released the object in between.
    if(swigCPtr.Handle != global::System.IntPtr.Zero && swigCMemOwn) {
      lock(locker) {
        if(swigCPtr.Handle != global::System.IntPtr.Zero && swigCMemOwn) {
          // Ownership is cleared before the delete call, so a second Dispose entering later skips
          // the native delete.
          swigCMemOwn = false;
          PRC_GlobalsPINVOKE.delete_OdPrcBlend02Surface(swigCPtr);
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes later Dispose calls fall straight through the outer check.
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
    }
    // The object has already been released, so the finalizer would have nothing left to do.
    global::System.GC.SuppressFinalize(this);
    base.Dispose();
  }

  public override uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_prcType(swigCPtr);
    // The native layer records errors instead of throwing across the boundary; this check turns
    // such an error into a managed exception before a possibly invalid result is returned.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A null pObj becomes a zero pointer; if the native cast fails or the created wrapper is not of
  /// this type, the as conversion yields null.
  /// </summary>
  public new static OdPrcBlend02Surface cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction trans = mgr.GetCurrentTransaction();
    global::System.IntPtr tmp_value = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcBlend02Surface ret = null;
    // Example: with a transaction open, two wrappers are made over the same pointer. The
    // transaction keeps the owning one, and the caller gets a non-owning one, so disposing the
    // returned object does not release the native object.
    if (trans != null) {
      trans.AddObject(Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcBlend02Surface);
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, false) as OdPrcBlend02Surface;
    } else {
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcBlend02Surface;
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static Teigha.Core.OdRxClass desc() {
    // The class descriptor is wrapped without ownership, so disposing the returned OdRxClass does
    // not delete it.
    Teigha.Core.OdRxClass ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_desc(), false) as Teigha.Core.OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_isA(swigCPtr), false) as Teigha.Core.OdRxClass;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    // Asks the native object for the protocol extension matching protocolClass; the result is
    // wrapped without ownership.
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// New native instance; the ownership of the returned wrapper follows the same transaction rule
  /// as cast.
  /// </summary>
  public new static OdPrcBlend02Surface createObject() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction trans = mgr.GetCurrentTransaction();
    global::System.IntPtr tmp_value = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_createObject();
    OdPrcBlend02Surface ret = null;
    if (trans != null) {
      trans.AddObject(Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcBlend02Surface);
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, false) as OdPrcBlend02Surface;
    } else {
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcBlend02Surface;
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes this surface's data to the compressed PRC stream; prcIn is the matching read.
  /// </summary>
  public override void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public override void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public new Teigha.Core.OdGeMatrix3d getGeMatrix3d() {
    // The matrix wrapper is created with ownership set to false.
    Teigha.Core.OdGeMatrix3d ret = new Teigha.Core.OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_getGeMatrix3d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new Teigha.Core.OdResult setTransformation(OdPrcTransformation3d trans) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setTransformation(swigCPtr, OdPrcTransformation3d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new OdPrcTransformation3d transformation() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_transformation(swigCPtr);
    // A zero pointer means there is no transformation, and the caller gets null rather than an
    // empty wrapper.
    OdPrcTransformation3d ret = (cPtr == global::System.IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The wrapper does not own the surface; unlike as, the explicit cast throws if the created
  /// object is of another type.
  /// </summary>
  public OdPrcSurface cliffSupportingSurface1() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_cliffSupportingSurface1__SWIG_0(swigCPtr);
    return (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  public OdPrcSurface cliffSupportingSurface0() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_cliffSupportingSurface0__SWIG_0(swigCPtr);
    return (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  /// <summary>
  /// Boundary curve on side 1, returned as a non-owning wrapper; boundCurve0 gives side 0.
  /// </summary>
  public OdPrcCurve boundCurve1() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundCurve1__SWIG_0(swigCPtr);
    return (OdPrcCurve)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  public OdPrcCurve boundCurve0() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundCurve0__SWIG_0(swigCPtr);
    return (OdPrcCurve)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  public OdPrcSurface boundSurface1() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundSurface1__SWIG_0(swigCPtr);
    return (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  public OdPrcSurface boundSurface0() {
    global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundSurface0__SWIG_0(swigCPtr);
    return (OdPrcSurface)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
  }

  public OdPrcContentSurface contentSurface() {
    // The content-surface wrapper is non-owning.
    OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcBlend02Surface_contentSurface__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The radius goes straight to the native object; no range check happens on the managed side.
  /// </summary>
  public void setRadius1(double radius1) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setRadius1(swigCPtr, radius1);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double radius1() {
    double ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_radius1(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setRadius0(double radius0) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setRadius0(swigCPtr, radius0);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double radius0() {
    double ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_radius0(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Sense flags for the bounding surfaces and the center curve are plain booleans passed through
  /// unchanged.
  /// </summary>
  public void setBoundSurfaceSens1(bool bound_surface_sens1) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setBoundSurfaceSens1(swigCPtr, bound_surface_sens1);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool boundSurfaceSens1() {
    bool ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundSurfaceSens1(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setBoundSurfaceSens0(bool bound_surface_sens0) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setBoundSurfaceSens0(swigCPtr, bound_surface_sens0);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool boundSurfaceSens0() {
    bool ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_boundSurfaceSens0(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setCenterCurveSens(bool center_curve_sens) {
    PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setCenterCurveSens(swigCPtr, center_curve_sens);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool centerCurveSens() {
    bool ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_centerCurveSens(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Converts this surface into the given OdGeSurface using the supplied tolerance; the status
  /// shows whether the conversion succeeded.
  /// </summary>
  public override Teigha.Core.OdResult getOdGeSurface(Teigha.Core.OdGeSurface pGeSurface, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend02Surface_getOdGeSurface__SWIG_0(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(pGeSurface), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same conversion without an explicit tolerance; the native overload chosen takes none.
  /// </summary>
  public override Teigha.Core.OdResult getOdGeSurface(Teigha.Core.OdGeSurface pGeSurface) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend02Surface_getOdGeSurface__SWIG_1(swigCPtr, Teigha.Core.OdGeSurface.getCPtr(pGeSurface));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned OdResult reports whether the native side accepted the curve; a null value is
  /// passed as a zero pointer.
  /// </summary>
  public Teigha.Core.OdResult setCenterCurve(OdPrcCurve value) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setCenterCurve(swigCPtr, OdPrcCurve.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcCurve centerCurve() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction trans = mgr.GetCurrentTransaction();
    // The center curve is fetched first; ownership of the wrapper then follows the same
    // transaction rule as cast and createObject.
    global::System.IntPtr tmp_value = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_centerCurve(swigCPtr);
    OdPrcCurve ret = null;
    if (trans != null) {
      trans.AddObject(Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcCurve);
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, false) as OdPrcCurve;
    } else {
      ret = Teigha.Core.Helpers.odrxCreateObjectInternal(tmp_value, true) as OdPrcCurve;
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The byte is passed unchecked; the returned status is the only sign of whether the native side
  /// accepted the value.
  /// </summary>
  public Teigha.Core.OdResult setParameterizationType(byte value) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcBlend02Surface_setParameterizationType(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public byte parameterizationType() {
    byte ret = PRC_GlobalsPINVOKE.OdPrcBlend02Surface_parameterizationType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
