/*
 * Wraps a native OdPrcMath1dFraction object made of two OdPrcMath1d parts, which are set and read
 * through the numerator and denominator accessors. The evaluate method is computed entirely on the
 * native side. Every call goes through PRC_GlobalsPINVOKE with the swigCPtr handle and then
 * rethrows any pending native exception. Objects returned by createObject, cast, numerator and
 * denominator are wrapped according to the current MemoryManager transaction. Dispose deletes the
 * native object at most once before the base class releases its own handle.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdPrcMath1dFraction : OdPrcMath1d {
  /// <summary>
  /// Native pointer typed as this class; the base keeps the pointer produced by
  /// OdPrcMath1dFraction_SWIGUpcast.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Guards the check-and-delete in Dispose against a concurrent finalizer or a second Dispose.
  /// </summary>
  private Object locker = new Object();

  /// <summary>
  /// When cMemoryOwn is true, Dispose here deletes the native object. When it is false, deletion is
  /// left to the owner, such as a memory transaction.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcMath1dFraction(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMath1dFraction_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcMath1dFraction obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcMath1dFraction() {
    Dispose();
  }

  /// <summary>
  /// Deletes only while the handle is nonzero and still owned, so repeated calls delete nothing
  /// more. The handle is then zeroed and finalization suppressed.
  /// </summary>
  public override void Dispose() {
    if(swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(this.locker) {
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcMath1dFraction(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_prcType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// When a transaction is current, the transaction keeps the owning wrapper and the caller gets a
  /// non-owning one over the same smart pointer. Otherwise the caller's wrapper owns the object.
  /// </summary>
  new public static OdPrcMath1dFraction cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcMath1dFraction ret = null;
    if(mt != null) {
      mt.AddObject((OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The descriptor wrapper does not own the native class object.
  /// </summary>
  new public static Teigha.Core.OdRxClass desc() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)(Teigha.Core.Helpers.odrxCreateObjectInternal(
PRC_GlobalsPINVOKE.OdPrcMath1dFraction_desc(), false));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)(Teigha.Core.Helpers.odrxCreateObjectInternal(
PRC_GlobalsPINVOKE.OdPrcMath1dFraction_isA(swigCPtr), false));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = 
    Teigha.Core.Helpers.odrxCreateObjectInternal
(PRC_GlobalsPINVOKE.OdPrcMath1dFraction_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Applies the same transaction-dependent ownership as cast to a newly created native object.
  /// </summary>
  public static OdPrcMath1dFraction createObject() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_createObject();
    OdPrcMath1dFraction ret = null;
    if(mt != null) {
      mt.AddObject((OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMath1dFraction)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// prcOut and prcIn write and read this object's data through the compressed filer.
  /// </summary>
  new public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcMath1dFraction_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  new public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcMath1dFraction_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The value is passed by handle, so a null argument arrives as a zero pointer. The native status
  /// comes back as an OdResult instead of being thrown, so callers must check it.
  /// </summary>
  public Teigha.Core.OdResult setNumerator(OdPrcMath1d value) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcMath1dFraction_setNumerator(swigCPtr, OdPrcMath1d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each call creates new wrappers. Under a current transaction the returned wrapper does not own
  /// the smart pointer, so its lifetime follows that transaction rather than Dispose on the result.
  /// </summary>
  public OdPrcMath1d numerator() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_numerator(swigCPtr);
    OdPrcMath1d ret = null;
    if(mt != null) {
      mt.AddObject((OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses the same handle and status rules as setNumerator.
  /// </summary>
  public Teigha.Core.OdResult setDenominator(OdPrcMath1d value) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcMath1dFraction_setDenominator(swigCPtr, OdPrcMath1d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Works like numerator, including the transaction handling, but for the denominator part.
  /// </summary>
  public OdPrcMath1d denominator() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_denominator(swigCPtr);
    OdPrcMath1d ret = null;
    if(mt != null) {
      mt.AddObject((OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMath1d)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// dParam is evaluated natively; this wrapper adds only the pending-exception check.
  /// </summary>
  new public virtual double evaluate(double dParam) {
    double ret = PRC_GlobalsPINVOKE.OdPrcMath1dFraction_evaluate(swigCPtr, dParam);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
