/*
 * Wraps three native PRC objects (a NURBS surface, a NURBS 3D curve and a multiple vertex) as .NET
 * classes whose members forward to functions in PRC_GlobalsPINVOKE, passing the stored native
 * pointer. Each class keeps its own pointer beside the upcast pointer held by its base class, and
 * its Dispose deletes the native object only while the wrapper owns it, then chains to the base
 * Dispose. Static createObject and cast get a native pointer and wrap it, letting the current
 * MemoryTransaction, when one is open, decide which wrapper carries the true flag. Most members
 * follow the native call with a check that rethrows an error recorded on the native side.
 */
using Teigha.Core;

namespace Teigha.PRC {
  /// <summary>
  /// Managed handle for a native NURBS surface; on top of OdPrcSurface it exposes the NURBS data,
  /// content, UV parameterization, knot type and surface form, and conversion to and from
  /// OdGeSurface.
  /// </summary>
  public class OdPrcNurbsSurface : OdPrcSurface {
    /// <summary>
    /// Pointer to this class's own native object, kept apart from the base class's upcast pointer;
    /// a HandleRef keeps the wrapper from being collected while a native call that uses it is still
    /// running. Dispose replaces it with a zero handle.
    /// </summary>
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// Per-instance lock used only by Dispose, so an explicit Dispose racing the finalizer deletes
    /// the native object at most once.
    /// </summary>
    private object locker = new object();

    /// <summary>
    /// Returns the handle to pass to native calls; a null wrapper maps to a zero handle instead of
    /// throwing, so a null argument reaches native code as a null pointer.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public new static global::System.Runtime.InteropServices.HandleRef getCPtr(OdPrcNurbsSurface obj) {
      return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Wraps an existing native pointer: the base class receives the pointer after the upcast
    /// conversion, while this class stores cPtr unchanged. cMemoryOwn sets whether Dispose deletes
    /// the native object.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcNurbsSurface(global::System.IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    /// <summary>
    /// The finalizer runs the same Dispose, so an owned native object that was never disposed
    /// explicitly is deleted when the wrapper is collected.
    /// </summary>
    ~OdPrcNurbsSurface() {
      Dispose();
    }
    public override void Dispose() {
      // Once the pointer is zero, all native work is skipped, so a second Dispose only reaches
      // SuppressFinalize and the base call.
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          lock(locker) {
            // Both conditions are checked again inside the lock, since another thread may have
            // finished the delete between the outer test and taking the lock.
            if (swigCPtr.Handle != global::System.IntPtr.Zero && swigCMemOwn) {
              // Ownership is dropped before the native delete, so if that call throws, a later
              // Dispose finds swigCMemOwn false and does not delete again.
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcNurbsSurface(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // A non-owning wrapper also has its pointer zeroed here, so getCPtr returns a zero handle
        // after Dispose even though the native object was not deleted.
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      // No finalizer run is needed after an explicit Dispose; when Dispose is itself called from
      // the finalizer, this has no further effect.
      global::System.GC.SuppressFinalize(this);
      // The base class's Dispose runs last, after this class has cleared its own pointer.
      base.Dispose();
    }

    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcNurbsSurface_prcType(swigCPtr);
      // An error recorded by the native side during the call is rethrown here as a .NET exception
      // before the result is returned.
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// The conversion is done by the native cast function; the managed side only wraps whatever
    /// pointer it returns.
    /// </summary>
    public static OdPrcNurbsSurface cast(OdRxObject pObj) {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      // Whether a transaction is current decides which wrapper the caller receives.
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcNurbsSurface_cast(OdRxObject.getCPtr(pObj));
      OdPrcNurbsSurface ret = null;
      if (null != mTrans) {
        // With a transaction open, a wrapper built with the true flag is added to the transaction,
        // and the caller gets a second wrapper over the same pointer built with false; the two
        // wrappers share one native object.
        mTrans.AddObject((OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        // Without a transaction, the caller receives the only wrapper, built with true.
        ret = (OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdRxClass desc() {
      // The class descriptor is wrapped with the false flag and is fetched without an instance, so
      // it can be called before any object exists.
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxClass isA() {
      // Reports the runtime class of the native object, which may be a class derived from this
      // one; wrapped with the false flag like desc.
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxObject queryX(OdRxClass protocolClass) {
      // The native object returns the protocol extension registered for protocolClass; the result
      // is left as OdRxObject because its concrete type depends on that class, and it is wrapped
      // with the false flag.
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Creates a new native NURBS surface and wraps it under the same transaction rule as cast.
    /// </summary>
    public static OdPrcNurbsSurface createObject() {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcNurbsSurface_createObject();
      OdPrcNurbsSurface ret = null;
      if (null != mTrans) {
        mTrans.AddObject((OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        ret = (OdPrcNurbsSurface)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Writes this object's data to the given compressed filer; prcIn below reads it from one. A
    /// null filer is passed on as a null pointer.
    /// </summary>
    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcNurbsSurface_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcNurbsSurface_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public OdGeNurbSurface nurbSurface() {
      // The result is built over the pointer the native accessor returns, with its ownership flag
      // false, and it is not registered with any MemoryTransaction, unlike createObject and cast
      // results.
      OdGeNurbSurface ret = new OdGeNurbSurface(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_nurbSurface__SWIG_0(swigCPtr), false);
      return ret;
    }

    public OdPrcContentSurface contentSurface() {
      // Same pattern as nurbSurface: a new wrapper, flagged false, over the pointer from the
      // native accessor, built on every call.
      OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_contentSurface__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdPrcUVParameterization uVParameterization() {
      // Each call builds a new OdPrcUVParameterization wrapper, flagged false, over the pointer
      // the native side returns.
      OdPrcUVParameterization ret = new OdPrcUVParameterization(PRC_GlobalsPINVOKE.OdPrcNurbsSurface_uVParameterization(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setUVParameterization(OdPrcUVParameterization uvparameterization) {
      // The argument's pointer is passed to native code; the native status comes back cast to
      // OdResult, and the managed side does not inspect it.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_setUVParameterization(swigCPtr, OdPrcUVParameterization.getCPtr(uvparameterization));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult getOdGeSurface(OdGeSurface pGeSurface, OdGeTol tol) {
      // Fills the caller-supplied OdGeSurface from this object using tolerance tol; the outcome is
      // returned as OdResult, not thrown, unless the native side records an error.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_getOdGeSurface__SWIG_0(swigCPtr, OdGeSurface.getCPtr(pGeSurface), OdGeTol.getCPtr(tol));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult getOdGeSurface(OdGeSurface pGeSurface) {
      // Same conversion through the native overload that takes no tolerance argument.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_getOdGeSurface__SWIG_1(swigCPtr, OdGeSurface.getCPtr(pGeSurface));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setFromOdGeSurface(OdGeSurface geSurface, OdGeTol tol) {
      // Sets this object from geSurface using tolerance tol; a failure reported by native code
      // comes back in the OdResult.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_setFromOdGeSurface__SWIG_0(swigCPtr, OdGeSurface.getCPtr(geSurface), OdGeTol.getCPtr(tol));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setFromOdGeSurface(OdGeSurface geSurface) {
      // Same as the overload above, calling the native version that takes no tolerance.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_setFromOdGeSurface__SWIG_1(swigCPtr, OdGeSurface.getCPtr(geSurface));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdResult setKnotType(uint value) {
      // The value goes to native code unchanged; no range check is made on the managed side, and
      // the native status is returned as OdResult.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_setKnotType(swigCPtr, value);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public uint knotType() {
      // Reads back the value stored by setKnotType, as returned by the native getter.
      uint ret = PRC_GlobalsPINVOKE.OdPrcNurbsSurface_knotType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdResult setSurfaceForm(uint value) {
      // Passed through unchanged like setKnotType; the native status is returned as OdResult.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsSurface_setSurfaceForm(swigCPtr, value);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public uint surfaceForm() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcNurbsSurface_surfaceForm(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

  }
}
namespace Teigha.PRC {
  /// <summary>
  /// Managed handle for a native NURBS 3D curve; on top of OdPrcCurve3d it exposes content,
  /// parameterization and conversion to and from OdGeCurve3d.
  /// </summary>
  public class OdPrcNurbsCurve3d : OdPrcCurve3d {
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    private object locker = new object();

    /// <summary>
    /// A null wrapper maps to a zero handle, as for the surface class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public new static global::System.Runtime.InteropServices.HandleRef getCPtr(OdPrcNurbsCurve3d obj) {
      return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// The base class receives the upcast pointer and this class keeps cPtr unchanged; cMemoryOwn
    /// sets whether Dispose deletes the native curve.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcNurbsCurve3d(global::System.IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    ~OdPrcNurbsCurve3d() {
      Dispose();
    }
    public override void Dispose() {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // The lock and the second check inside it keep a racing finalizer and explicit Dispose
          // from deleting the native curve twice.
          lock(locker) {
            if (swigCPtr.Handle != global::System.IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcNurbsCurve3d(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
      // Runs after this class's pointer is zeroed, matching the surface wrapper's order.
      base.Dispose();
    }

    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_prcType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// As in the surface class, the native cast does the conversion and the current transaction
    /// decides which wrapper is built with true.
    /// </summary>
    public static OdPrcNurbsCurve3d cast(OdRxObject pObj) {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_cast(OdRxObject.getCPtr(pObj));
      OdPrcNurbsCurve3d ret = null;
      if (null != mTrans) {
        // The transaction's wrapper and the caller's wrapper share one native object; only the
        // transaction's one is built with true.
        mTrans.AddObject((OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        ret = (OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdRxClass desc() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxClass isA() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxObject queryX(OdRxClass protocolClass) {
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Creates a new native curve; with no transaction open, the caller's wrapper is the one built
    /// with true.
    /// </summary>
    public static OdPrcNurbsCurve3d createObject() {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_createObject();
      OdPrcNurbsCurve3d ret = null;
      if (null != mTrans) {
        mTrans.AddObject((OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        ret = (OdPrcNurbsCurve3d)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual OdPrcContentCurve contentCurve() {
      // Returns a new wrapper, flagged false, over the curve's content as returned by native code.
      OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_contentCurve__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult getOdGeCurve(OdGeCurve3d pGeCurve, OdGeTol tol) {
      // Fills the caller-supplied OdGeCurve3d from this curve within tolerance tol; the result
      // code is returned, not thrown.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_getOdGeCurve__SWIG_0(swigCPtr, OdGeCurve3d.getCPtr(pGeCurve), OdGeTol.getCPtr(tol));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult getOdGeCurve(OdGeCurve3d pGeCurve) {
      // Calls the native overload with no tolerance argument.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_getOdGeCurve__SWIG_1(swigCPtr, OdGeCurve3d.getCPtr(pGeCurve));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setFromOdGeCurve(OdGeCurve3d geCurve, OdGeTol tol) {
      // Sets this curve from geCurve using tolerance tol; failure comes back in the OdResult.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_setFromOdGeCurve__SWIG_0(swigCPtr, OdGeCurve3d.getCPtr(geCurve), OdGeTol.getCPtr(tol));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setFromOdGeCurve(OdGeCurve3d geCurve) {
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_setFromOdGeCurve__SWIG_1(swigCPtr, OdGeCurve3d.getCPtr(geCurve));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdPrcParameterization parameterization() {
      // A new OdPrcParameterization wrapper, flagged false, is built on each call.
      OdPrcParameterization ret = new OdPrcParameterization(PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_parameterization(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdResult setParameterization(OdPrcParameterization parametrization) {
      // Passes the argument's pointer on and returns the native status as OdResult without
      // checking it.
      OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcNurbsCurve3d_setParameterization(swigCPtr, OdPrcParameterization.getCPtr(parametrization));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

  }
}
namespace Teigha.PRC {
  /// <summary>
  /// Managed handle for a native multiple vertex, a topology item that exposes a 3D point array and
  /// base topology data.
  /// </summary>
  public class OdPrcMultipleVertex : OdPrcTopoItem {
    private global::System.Runtime.InteropServices.HandleRef swigCPtr;
    private object locker = new object();

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public new static global::System.Runtime.InteropServices.HandleRef getCPtr(OdPrcMultipleVertex obj) {
      return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Same pointer split as the other two wrappers: the base class receives the upcast pointer,
    /// this class keeps cPtr.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcMultipleVertex(global::System.IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    ~OdPrcMultipleVertex() {
      Dispose();
    }
    public override void Dispose() {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // The double check under this lock keeps the native vertex from being deleted twice.
          lock(locker) {
            if (swigCPtr.Handle != global::System.IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcMultipleVertex(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
      base.Dispose();
    }

    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcMultipleVertex_prcType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMultipleVertex cast(OdRxObject pObj) {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcMultipleVertex_cast(OdRxObject.getCPtr(pObj));
      OdPrcMultipleVertex ret = null;
      if (null != mTrans) {
        // With a transaction open, the transaction holds the wrapper built with true and the
        // caller gets one built with false.
        mTrans.AddObject((OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        ret = (OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdRxClass desc() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxClass isA() {
      OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdRxObject queryX(OdRxClass protocolClass) {
      OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Creates a new native vertex under the same transaction rule as cast.
    /// </summary>
    public static OdPrcMultipleVertex createObject() {
      MemoryManager mMan = MemoryManager.GetMemoryManager();
      MemoryTransaction mTrans = mMan.GetCurrentTransaction();
      global::System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcMultipleVertex_createObject();
      OdPrcMultipleVertex ret = null;
      if (null != mTrans) {
        mTrans.AddObject((OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, true));
        ret = (OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, false);
      } else {
        ret = (OdPrcMultipleVertex)Helpers.odrxCreateObjectInternal(cPtr, true);
      }
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMultipleVertex_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMultipleVertex_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public OdGePoint3dArray points() {
      // Builds a new OdGePoint3dArray wrapper, flagged false, over the pointer the native accessor
      // returns, on every call.
      OdGePoint3dArray ret = new OdGePoint3dArray(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_points__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcBaseTopology baseTopology() {
      // Same pattern as points: a new OdPrcBaseTopology wrapper with its ownership flag false.
      OdPrcBaseTopology ret = new OdPrcBaseTopology(PRC_GlobalsPINVOKE.OdPrcMultipleVertex_baseTopology__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

  }
}
