/*
 * Wraps a native dotting fill pattern so managed code can create, cast, serialize and configure
 * it. Every member forwards to a PRC_GlobalsPINVOKE entry point through swigCPtr, then checks for
 * a native exception left pending by that call and throws it before returning. createObject and
 * cast register their result with the current memory transaction when one exists; otherwise the
 * caller's wrapper holds the native object. Dispose frees the native object at most once, whether
 * it is called directly or from the finalizer, and then runs the base cleanup.
 */
using System;
using System.Runtime.InteropServices;

namespace Teigha.PRC {

public class OdPrcDottingPattern : OdPrcFillPattern {
  /// <summary>
  /// Handle to the native object as this derived type. The base class gets the upcast address of
  /// the same object instead, from the constructor.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock around the native delete, so that a direct Dispose and a finalizer-driven
  /// one cannot both free the object.
  /// </summary>
  private Object locker = new Object();
  
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrcDottingPattern(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcDottingPattern_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcDottingPattern obj) {
    // A null wrapper becomes a zero handle, so native calls receive a null pointer instead of this
    // line throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcDottingPattern() {
    // This runs only when Dispose was never called, because Dispose suppresses finalization.
    Dispose();
  }

  public override void Dispose() {
    // A zero handle means the object was already released or never attached, so no delete is
    // attempted.
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // The condition is tested again under the lock, because another thread may have deleted
          // the object and cleared the flag after the outer test.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // The flag is cleared before the delete, so any later or overlapping call sees false
            // and cannot free the object a second time.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcDottingPattern(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // After zeroing, later native calls through this wrapper pass a null pointer, and later
      // Dispose calls skip the delete branch.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    // Base cleanup runs only after the derived native object has been handled.
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcDottingPattern_prcType(swigCPtr);
    // A failure inside the native call is recorded as pending and rethrown here as a managed
    // exception, so ret is never returned after an error.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrcDottingPattern cast(Teigha.Core.OdRxObject pObj) {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcDottingPattern ret = null;
    // A null pObj reaches the native cast as a zero pointer, through OdRxObject.getCPtr.
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcDottingPattern_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    if (MemTr != null) {
      // With an active transaction, two wrappers share retCPtr. The wrapper made with true goes to
      // the transaction, and the one made with false is returned, so ownership rests with the
      // transaction's copy.
      MemTr.AddObject((IDisposable)(OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      // With no transaction, the returned wrapper is created with true and is responsible for the
      // native object.
      ret = (OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new Teigha.Core.OdRxClass desc() {
    // The class descriptor is wrapped with false and is never added to a transaction, unlike the
    // results of cast and createObject.
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcDottingPattern_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcDottingPattern_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    // protocolClass goes through getCPtr, so a null class reaches native code as a zero pointer.
    // The result is returned uncast.
    Teigha.Core.OdRxObject ret = global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcDottingPattern_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new static OdPrcDottingPattern createObject() {
    global::Teigha.Core.MemoryManager MemMgr = global::Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction MemTr = MemMgr.GetCurrentTransaction();
    OdPrcDottingPattern ret = null;
    // This follows the same ownership split as cast: the transaction keeps the wrapper made with
    // true when a transaction is active.
    IntPtr retCPtr = PRC_GlobalsPINVOKE.OdPrcDottingPattern_createObject();
    if (MemTr != null) {
      MemTr.AddObject((IDisposable)(OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true)); 
      ret = (OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, false);
    }
    else {
      ret = (OdPrcDottingPattern)global::Teigha.Core.Helpers.odrxCreateObjectInternal(retCPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public new virtual void prcOut(OdPrcCompressedFiler pStream) {
    // The filer's handle is forwarded as it is. prcIn below takes the same kind of stream for the
    // reverse direction.
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public new virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setColor(SWIGTYPE_p_OdPrcColorIndex color_index) {
    // Each setColor overload maps to its own native entry point, chosen by the argument list; no
    // defaults are filled in on the managed side.
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setColor__SWIG_0(swigCPtr, SWIGTYPE_p_OdPrcColorIndex.getCPtr(color_index));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setColor() {
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setColor__SWIG_1(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public SWIGTYPE_p_OdPrcColorIndex color() {
    // The result is wrapped with true, so this wrapper owns the returned color index, whereas
    // getTrueColor wraps its result with false.
    SWIGTYPE_p_OdPrcColorIndex ret = new SWIGTYPE_p_OdPrcColorIndex(PRC_GlobalsPINVOKE.OdPrcDottingPattern_color(swigCPtr), true);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcRgbColor getTrueColor() {
    OdPrcRgbColor ret = new OdPrcRgbColor(PRC_GlobalsPINVOKE.OdPrcDottingPattern_getTrueColor(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// preventDuplication is passed straight through. The three-argument overload calls a separate
  /// native entry instead of supplying a value here.
  /// </summary>
  public void setColor(double r, double g, double b, bool preventDuplication) {
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setColor__SWIG_2(swigCPtr, r, g, b, preventDuplication);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setColor(double r, double g, double b) {
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setColor__SWIG_3(swigCPtr, r, g, b);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void setPitch(uint pitch) {
    // The pitch is an unsigned value, so a negative value cannot be passed from this side.
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setPitch(swigCPtr, pitch);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public uint pitch() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcDottingPattern_pitch(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setZigzag(bool zigzag) {
    PRC_GlobalsPINVOKE.OdPrcDottingPattern_setZigzag(swigCPtr, zigzag);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool zigzag() {
    bool ret = PRC_GlobalsPINVOKE.OdPrcDottingPattern_zigzag(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
