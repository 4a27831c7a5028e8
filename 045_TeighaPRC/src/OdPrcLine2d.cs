/*
 * Wraps a native two-dimensional line object as a managed class whose methods each forward to one
 * PRC_GlobalsPINVOKE entry point, passing the stored handle. Whether a wrapper frees its native
 * object depends on the ownership flag chosen at creation, and Dispose releases that object at
 * most once. Besides stream input and output, typing queries and transformation access, the line
 * converts to and from OdGeCurve2d, with overloads that either take an explicit tolerance or omit
 * it. Native failures are carried back as pending exceptions, which every method rethrows after
 * its call.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;


public class OdPrcLine2d : OdPrcCurve2d {
  /// <summary>
  /// Native pointer for this class's own entry points; the base receives the upcast pointer
  /// separately.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Guards the delete in Dispose so the native object is released at most once.
  /// </summary>
  private Object locker = new Object();

  /// <summary>
  /// The ownership flag goes to the base unchanged; this wrapper keeps the original pointer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public OdPrcLine2d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcLine2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Null input maps to a zero handle instead of throwing.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcLine2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Ensures an undisposed owning wrapper still releases its native object when collected.
  /// </summary>
  ~OdPrcLine2d() {
    Dispose();
  }

  /// <summary>
  /// Non-owning wrappers skip the delete but still zero the handle, suppress finalization and
  /// dispose the base.
  /// </summary>
  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock (locker) {
          // Second test under the lock closes the race between threads that both passed the outer
          // check.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Cleared before deletion, so a repeated Dispose cannot delete twice.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcLine2d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes later Dispose calls skip the release block.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcLine2d_prcType(swigCPtr);
    // Rethrows any exception the native call recorded; otherwise the value is returned.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Inside a memory transaction, the transaction receives the owning wrapper and the caller gets a
  /// non-owning one over the same pointer; outside one, the caller's wrapper owns the object.
  /// </summary>
  public static OdPrcLine2d cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcLine2d_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcLine2d ret = null;
    if (currentTransaction != null) {
      currentTransaction.AddObject((OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      ret = (OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Descriptor returned without ownership.
  /// </summary>
  public static Teigha.Core.OdRxClass desc() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcLine2d_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcLine2d_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returned object never owns its native counterpart.
  /// </summary>
  public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcLine2d_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false) as Teigha.Core.OdRxObject;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Ownership follows the same transaction rule as cast.
  /// </summary>
  public static OdPrcLine2d createObject() {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcLine2d_createObject();
    OdPrcLine2d ret = null;
    if (currentTransaction != null) {
      currentTransaction.AddObject((OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      ret = (OdPrcLine2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Serializes to the compressed filer; prcIn is the matching read.
  /// </summary>
  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcLine2d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcLine2d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Non-owning matrix wrapper.
  /// </summary>
  public Teigha.Core.OdGeMatrix2d getGeMatrix2d() {
    Teigha.Core.OdGeMatrix2d ret = new Teigha.Core.OdGeMatrix2d(PRC_GlobalsPINVOKE.OdPrcLine2d_getGeMatrix2d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Failure is reported through the returned OdResult unless the native side records an exception.
  /// </summary>
  public Teigha.Core.OdResult setTransformation(OdPrcTransformation2d trans) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcLine2d_setTransformation(swigCPtr, OdPrcTransformation2d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTransformation2d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcLine2d_transformation(swigCPtr);
    // Null when the native side has no transformation.
    OdPrcTransformation2d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation2d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdPrcContentCurve contentCurve() {
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcLine2d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Converts the line into the caller-supplied OdGeCurve2d within the given tolerance; the outcome
  /// comes back as OdResult.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve2d pGeCurve, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcLine2d_getOdGeCurve__SWIG_0(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(pGeCurve), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// No tolerance is passed here; a separate native entry point is called, so the tolerance used is
  /// set on the native side.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve2d pGeCurve) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcLine2d_getOdGeCurve__SWIG_1(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(pGeCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Replaces this line's data from an OdGeCurve2d, checked against the given tolerance; the status
  /// is returned, not thrown.
  /// </summary>
  public virtual Teigha.Core.OdResult setFromOdGeCurve(Teigha.Core.OdGeCurve2d geCurve, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcLine2d_setFromOdGeCurve__SWIG_0(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(geCurve), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Tolerance-free overload, mapped to its own native entry point.
  /// </summary>
  public virtual Teigha.Core.OdResult setFromOdGeCurve(Teigha.Core.OdGeCurve2d geCurve) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcLine2d_setFromOdGeCurve__SWIG_1(swigCPtr, Teigha.Core.OdGeCurve2d.getCPtr(geCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
