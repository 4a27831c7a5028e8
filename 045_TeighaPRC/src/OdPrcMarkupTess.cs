/*
 * Wraps a native OdPrcMarkupTess object for .NET. Each member forwards to a PRC_GlobalsPINVOKE
 * entry point through the handle in swigCPtr, and most of them then rethrow any exception the
 * native call left pending. New wrappers come from createObject and cast, which check the current
 * MemoryManager transaction to decide which wrapper owns the native object. The markup data is
 * read through the codes, text, coordinates, label and behaviour accessors, written and read with
 * prcOut and prcIn, and exchanged with an OdPrcMarkupTessBuf against an OdPrcFileStructure.
 * Dispose releases the native object at most once, then lets the base class drop its own handle.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class OdPrcMarkupTess : OdPrcBaseTessData {
  /// <summary>
  /// Pointer to the native object, typed as this class. The base class keeps the upcast pointer
  /// separately, and HandleRef keeps this wrapper reachable during each native call.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock, so an explicit Dispose and the finalizer cannot both delete the native
  /// object.
  /// </summary>
  private Object locker = new Object();

  /// <summary>
  /// The base receives the pointer after OdPrcMarkupTess_SWIGUpcast converts it, while the
  /// unconverted pointer is kept here. When cMemoryOwn is true, Dispose deletes the native object.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcMarkupTess(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMarkupTess_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native calls receive a null pointer instead of this
  /// method throwing.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcMarkupTess obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcMarkupTess() {
    Dispose();
  }

  public override void Dispose() {
    if(swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(this.locker) {
          // Checked again under the lock because another thread may have finished deleting between
          // the outer test and taking the lock.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Ownership is cleared before the delete call, so any re-entry finds nothing left to
            // release.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcMarkupTess(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // With the handle zeroed, later Dispose calls skip straight to the base release, and later
      // native calls get a null pointer.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcMarkupTess_prcType(swigCPtr);
    // Native errors are recorded rather than thrown across the boundary; each call checks the
    // pending flag and rethrows it here as a managed exception.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public static OdPrcMarkupTess cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMarkupTess_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcMarkupTess ret = null;
    // With a transaction open, the transaction gets an owning wrapper and the caller gets a
    // non-owning wrapper over the same smart pointer, so release is left to the transaction. With
    // none, the returned wrapper owns the object and frees it on Dispose or finalization.
    if(mt != null) {
      mt.AddObject((OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The class descriptor is wrapped with ownership false, so disposing the result never deletes
  /// the native descriptor.
  /// </summary>
  new public static Teigha.Core.OdRxClass desc() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)(Teigha.Core.Helpers.odrxCreateObjectInternal(
PRC_GlobalsPINVOKE.OdPrcMarkupTess_desc(), false));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  new public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)(Teigha.Core.Helpers.odrxCreateObjectInternal(
PRC_GlobalsPINVOKE.OdPrcMarkupTess_isA(swigCPtr), false));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned protocol object is wrapped without ownership.
  /// </summary>
  new public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = 
    Teigha.Core.Helpers.odrxCreateObjectInternal
(PRC_GlobalsPINVOKE.OdPrcMarkupTess_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Wraps the newly created native object with the same transaction-dependent ownership as cast.
  /// </summary>
  public static OdPrcMarkupTess createObject() {
    Teigha.Core.MemoryManager mgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction mt = mgr.GetCurrentTransaction();
    IntPtr smartPointer = PRC_GlobalsPINVOKE.OdPrcMarkupTess_createObject();
    OdPrcMarkupTess ret = null;
    if(mt != null) {
      mt.AddObject((OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true));
      ret = (OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, false);
    } else {
      ret = (OdPrcMarkupTess)Teigha.Core.Helpers.odrxCreateObjectInternal(smartPointer, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes this object's data to the compressed filer; prcIn reads it back from the same kind of
  /// stream.
  /// </summary>
  new public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcMarkupTess_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  new public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcMarkupTess_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The array wrapper is created with ownership false, so disposing it does not free the native
  /// array; text and coordinates below follow the same rule.
  /// </summary>
  public Teigha.Core.OdInt32Array codes() {
    Teigha.Core.OdInt32Array ret = new Teigha.Core.OdInt32Array(PRC_GlobalsPINVOKE.OdPrcMarkupTess_codes__SWIG_0(swigCPtr), false);
    return ret;
  }

  public Teigha.Core.OdStringArray text() {
    Teigha.Core.OdStringArray ret = new Teigha.Core.OdStringArray(PRC_GlobalsPINVOKE.OdPrcMarkupTess_text__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Teigha.Core.OdFloatArray coordinates() {
    Teigha.Core.OdFloatArray ret = new Teigha.Core.OdFloatArray(PRC_GlobalsPINVOKE.OdPrcMarkupTess_coordinates__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setLabel(string label) {
    PRC_GlobalsPINVOKE.OdPrcMarkupTess_setLabel(swigCPtr, label);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public string label() {
    string ret = PRC_GlobalsPINVOKE.OdPrcMarkupTess_label(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The signed byte passes through unchanged; what its values mean is decided natively.
  /// </summary>
  public void setBehaviour(sbyte behaviour) {
    PRC_GlobalsPINVOKE.OdPrcMarkupTess_setBehaviour(swigCPtr, behaviour);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public sbyte behaviour() {
    sbyte ret = PRC_GlobalsPINVOKE.OdPrcMarkupTess_behaviour(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The native status integer is cast to OdResult and returned, so callers must inspect it. A
  /// pending native exception is thrown before the status can be returned.
  /// </summary>
  public Teigha.Core.OdResult getOdPrcMarkupTessBuf(SWIGTYPE_p_OdPrcMarkupTessBufPtr pMkpTessBuf, OdPrcFileStructure pFs) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcMarkupTess_getOdPrcMarkupTessBuf(swigCPtr, SWIGTYPE_p_OdPrcMarkupTessBufPtr.getCPtr(pMkpTessBuf), OdPrcFileStructure.getCPtr(pFs));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes the same arguments as getOdPrcMarkupTessBuf and reports its status the same way.
  /// </summary>
  public Teigha.Core.OdResult setFromOdPrcMarkupTessBuf(SWIGTYPE_p_OdPrcMarkupTessBufPtr pMkpTessBuf, OdPrcFileStructure pFs) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcMarkupTess_setFromOdPrcMarkupTessBuf(swigCPtr, SWIGTYPE_p_OdPrcMarkupTessBufPtr.getCPtr(pMkpTessBuf), OdPrcFileStructure.getCPtr(pFs));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The value is passed by handle, so a null array reaches native code as a zero pointer.
  /// </summary>
  public void setcodes(Teigha.Core.OdUInt32Array value) {
    PRC_GlobalsPINVOKE.OdPrcMarkupTess_setcodes(swigCPtr, Teigha.Core.OdUInt32Array.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
