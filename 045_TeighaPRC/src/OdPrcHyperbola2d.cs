/*
 * Wraps a native two-dimensional hyperbola curve object behind a managed class, forwarding every
 * operation through PRC_GlobalsPINVOKE using the stored handle. Instances come from createObject,
 * cast, or the constructor; all three decide whether the wrapper owns the native memory, and only
 * an owning wrapper deletes it in Dispose. Each native call is followed by a check for a pending
 * exception, so a failure recorded on the native side surfaces as a managed throw before any
 * result is returned. The hyperbola's axes, parameterization type and 2D transformation are read
 * and written directly on the native object, with nothing cached here.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;


public class OdPrcHyperbola2d : OdPrcCurve2d {
  /// <summary>
  /// Handle to this class's own native pointer, kept apart from the base class's handle, which
  /// receives the upcast pointer; reset to IntPtr.Zero once disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock that serializes the ownership check and the native delete in Dispose.
  /// </summary>
  private Object locker = new Object();

  /// <summary>
  /// Passes the upcast pointer and the same ownership flag to the base, then keeps the raw pointer
  /// for calls specific to this class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public OdPrcHyperbola2d(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null object yields a zero handle, so native calls receive a null pointer instead of the
  /// method throwing.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcHyperbola2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Finalizer path: runs Dispose so an owning wrapper that was never disposed still frees its
  /// native object.
  /// </summary>
  ~OdPrcHyperbola2d() {
    Dispose();
  }

  /// <summary>
  /// Trace for an owning wrapper: on the first call the handle is non-zero and the inherited
  /// swigCMemOwn is true, so the native object is deleted and the handle zeroed; on a second call,
  /// for example from the finalizer, the handle is zero and only SuppressFinalize and base.Dispose
  /// run.
  /// </summary>
  public override void Dispose() {
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock (locker) {
          // Re-checked inside the lock so that two threads passing the outer test cannot both
          // reach the delete.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Ownership is cleared before the delete so that any later Dispose sees a non-owning
            // wrapper.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcHyperbola2d(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    // Base disposal runs last, after this class has released its own handle.
    base.Dispose();
  }

  public virtual uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_prcType(swigCPtr);
    // The native layer stores an error instead of throwing across the boundary; this line rethrows
    // it, so ret is discarded on failure.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the native cast result as a wrapper; with a memory transaction active, an owning
  /// wrapper is registered with the transaction and a second, non-owning wrapper over the same
  /// pointer is returned, so disposing the returned object frees nothing.
  /// </summary>
  public static OdPrcHyperbola2d cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcHyperbola2d ret = null;
    if (currentTransaction != null) {
      currentTransaction.AddObject((OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      // Without a transaction, the caller's wrapper owns the native object and must be disposed to
      // release it.
      ret = (OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Class descriptor wrapped without ownership, so disposing it never deletes the native
  /// descriptor.
  /// </summary>
  public static Teigha.Core.OdRxClass desc() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual Teigha.Core.OdRxClass isA() {
    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned extension object is non-owning; as-cast yields null if the created wrapper is not
  /// an OdRxObject.
  /// </summary>
  public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false) as Teigha.Core.OdRxObject;
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same ownership split as cast: inside a transaction the transaction holds the owning wrapper.
  /// </summary>
  public static OdPrcHyperbola2d createObject() {
    Teigha.Core.MemoryManager memoryManager = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_createObject();
    OdPrcHyperbola2d ret = null;
    if (currentTransaction != null) {
      currentTransaction.AddObject((OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    } else {
      ret = (OdPrcHyperbola2d)Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes the curve to the compressed stream; prcIn reads it back through the same filer type.
  /// </summary>
  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcHyperbola2d_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcHyperbola2d_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Matrix wrapper does not own its native data.
  /// </summary>
  public Teigha.Core.OdGeMatrix2d getGeMatrix2d() {
    Teigha.Core.OdGeMatrix2d ret = new Teigha.Core.OdGeMatrix2d(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_getGeMatrix2d(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Native status is cast to OdResult and returned rather than thrown; only pending exceptions
  /// throw.
  /// </summary>
  public Teigha.Core.OdResult setTransformation(OdPrcTransformation2d trans) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHyperbola2d_setTransformation(swigCPtr, OdPrcTransformation2d.getCPtr(trans));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTransformation2d transformation() {
    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_transformation(swigCPtr);
    // A zero pointer means no transformation is set and yields null; otherwise the wrapper is
    // non-owning.
    OdPrcTransformation2d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation2d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual OdPrcContentCurve contentCurve() {
    OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcHyperbola2d_contentCurve__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Value goes to the native object unchanged, with no managed range check.
  /// </summary>
  public void setSemiImageAxis(double semi_image_axis) {
    PRC_GlobalsPINVOKE.OdPrcHyperbola2d_setSemiImageAxis(swigCPtr, semi_image_axis);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double semiImageAxis() {
    double ret = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_semiImageAxis(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setSemiAxis(double semi_axis) {
    PRC_GlobalsPINVOKE.OdPrcHyperbola2d_setSemiAxis(swigCPtr, semi_axis);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double semiAxis() {
    double ret = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_semiAxis(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the native status for the byte value; any validation happens on the native side.
  /// </summary>
  public Teigha.Core.OdResult setParameterizationType(byte value) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHyperbola2d_setParameterizationType(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public byte parameterizationType() {
    byte ret = PRC_GlobalsPINVOKE.OdPrcHyperbola2d_parameterizationType(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
