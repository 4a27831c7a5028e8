/*
 * Wraps a native 2D curve that holds two OdPrcMath1d functions and an optional 2D transformation,
 * and exposes creation, casting, serialization and conversion into a Teigha geometry curve. Every
 * member passes swigCPtr to a PRC_GlobalsPINVOKE entry point and rethrows any native exception
 * left pending by that call. The setters report problems through an OdResult status rather than by
 * throwing, so callers must check the returned value. functionX, functionY, createObject and cast
 * register their wrappers with the current memory transaction when there is one. Dispose deletes
 * the native curve at most once and then runs the base cleanup.
 */
using System;
using System.Runtime.InteropServices;

namespace Teigha.PRC {

public class OdPrcEquationCurve2d : OdPrcCurve2d {
  /// <summary>
  /// Pointer to the native curve as this type. The base class keeps its own upcast pointer to the
  /// same object, set in the constructor.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Lock that serialises the native delete between a direct Dispose and the finalizer.
  /// </summary>
  private Object locker = new Object();
  
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcEquationCurve2d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_SWIGUpcast(cPtr), cMemoryOwn) {
    // This keeps the original address, while the base was given the address from
    // OdPrcEquationCurve2d_SWIGUpcast. Both refer to the same native object.
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcEquationCurve2d obj) {
    // A null argument yields a zero handle, which native calls receive as a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcEquationCurve2d() {
    // This is reached only if Dispose never ran, since Dispose calls GC.SuppressFinalize.
    Dispose();
  }

  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // The second test guards against another thread that deleted the curve and cleared
          // swigCMemOwn while this one waited for the lock.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Clearing ownership before the delete keeps any later Dispose from freeing the same
            // native curve again.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcEquationCurve2d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // With the handle zeroed, a repeated Dispose skips straight to the base cleanup.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_prcType(swigCPtr);
    // If the native call failed, its pending exception is thrown here and the type code is
    // discarded.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcEquationCurve2d cast(Teigha.Core.OdRxObject pObj) {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcEquationCurve2d ret = null;
    // The native cast receives pObj's handle, which is a zero pointer when pObj is null.
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    if (MemTr != null) {
      // Under a transaction, the wrapper created with true is given to the transaction and a
      // second wrapper created with false is returned, so the two share retCPtr.
      MemTr.AddObject((IDisposable)(OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      // Without a transaction, the caller's wrapper is created with true and carries the ownership
      // itself.
      ret = (OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new Teigha.Core.OdRxClass desc() {
    // The descriptor is wrapped with false and is not registered with any transaction.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static OdPrcEquationCurve2d createObject() {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcEquationCurve2d ret = null;
    // This uses the same transaction-dependent ownership split as cast, applied to a newly created
    // native curve.
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_createObject();
    if (MemTr != null) {
      MemTr.AddObject((IDisposable)(OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      ret = (OdPrcEquationCurve2d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual void prcOut(OdPrcCompressedFiler pStream) {
    // pStream's handle is forwarded unchanged; prcIn below passes the same kind of stream for
    // reading.
    PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public new virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public Teigha.Core.OdGeMatrix2d getGeMatrix2d() {
    // The matrix wrapper is created with false, so it does not own the native matrix it points to.
    Teigha.Core.OdGeMatrix2d ret = new Teigha.Core.OdGeMatrix2d(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_getGeMatrix2d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setTransformation(OdPrcTransformation2d trans) {
    // The outcome comes back as an OdResult status cast from the native return value; a rejected
    // transformation is reported here, not thrown.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_setTransformation(swigCPtr, OdPrcTransformation2d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTransformation2d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_transformation(swigCPtr);
    // A zero pointer means the curve has no transformation, and it is returned as null. The
    // non-null wrapper is created with false, so it does not own the object.
    OdPrcTransformation2d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation2d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual OdPrcContentCurve contentCurve() {
    // Unlike transformation, this result is always wrapped even if the pointer is zero, and the
    // wrapper does not take ownership.
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setFunctionX(OdPrcMath1d value) {
    // Failure is reported through the returned OdResult, so callers must check it rather than
    // expect an exception.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_setFunctionX(swigCPtr, OdPrcMath1d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcMath1d functionX() {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcMath1d ret = null;
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_functionX(swigCPtr);
    if (MemTr != null) {
      // The transaction keeps the wrapper created with true, and the caller gets a second wrapper
      // over the same pointer created with false.
      MemTr.AddObject((IDisposable)(OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      // With no transaction active, the returned function wrapper is created with true.
      ret = (OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdResult setFunctionY(OdPrcMath1d value) {
    // This mirrors setFunctionX for the Y function and returns its own OdResult status.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_setFunctionY(swigCPtr, OdPrcMath1d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcMath1d functionY() {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcMath1d ret = null;
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_functionY(swigCPtr);
    if (MemTr != null) {
      // This uses the same ownership split as functionX: the transaction holds the wrapper made
      // with true and the caller gets the one made with false.
      MemTr.AddObject((IDisposable)(OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      ret = (OdPrcMath1d)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve2d pGeCurve, Teigha.Core.OdGeTol tol) {
    // The target geometry curve and the tolerance are passed as handles. The result is an OdResult
    // status rather than a new curve object.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_getOdGeCurve__SWIG_0(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(pGeCurve), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve2d pGeCurve) {
    // This overload omits the tolerance and calls a separate native entry point, so no tolerance
    // value is chosen on the managed side.
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcEquationCurve2d_getOdGeCurve__SWIG_1(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(pGeCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
