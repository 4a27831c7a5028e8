/*
 * Wraps a native PRC helix curve object behind a handle and forwards every member to a matching
 * native entry point. After each native call the wrapper checks for a pending native exception and
 * rethrows it in managed code. Objects handed back are wrapped either as owners, which delete the
 * native object on disposal, or as borrowers, which never do. When a memory transaction is
 * current, an owning wrapper is parked in that transaction and the caller receives a borrowing
 * one. The helix is configured through paired setters and getters for two unit vectors and three
 * one-dimensional law objects.
 */
namespace Teigha.PRC {
  public class OdPrcHelixType1Curve : OdPrcCurve3d {
    /// <summary>
    /// Raw native pointer for this object; HandleRef keeps the wrapper reachable while a native
    /// call runs, and Dispose resets it to zero so later disposal does nothing.
    /// </summary>
    private System.Runtime.InteropServices.HandleRef swigCPtr;
    /// <summary>
    /// Per-instance lock that serialises native deletion when the finalizer and an explicit Dispose
    /// race.
    /// </summary>
    private object locker = new object();

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcHelixType1Curve(System.IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static System.Runtime.InteropServices.HandleRef getCPtr(OdPrcHelixType1Curve obj) {
      // A null wrapper yields a zero handle, so native calls receive a null pointer instead of the
      // code throwing here.
      return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Runs Dispose for wrappers that were never disposed explicitly.
    /// </summary>
    ~OdPrcHelixType1Curve() {
      Dispose();
    }

    public override void Dispose() {
      if(swigCPtr.Handle != System.IntPtr.Zero) {
        if(swigCMemOwn) {
          lock(locker) {
            // Checked again under the lock because another thread may have deleted the object
            // between the outer test and acquiring the lock; ownership is cleared before the
            // delete so a second entry cannot delete twice.
            if(swigCPtr.Handle != System.IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcHelixType1Curve(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // The handle is zeroed whether or not this wrapper owned the object, so a borrowing
        // wrapper also stops pointing at native memory after Dispose.
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      // Finalization is suppressed before the base class releases its own upcast handle, so the
      // finalizer never reruns this path.
      System.GC.SuppressFinalize(this);
      base.Dispose();
    }

    public virtual uint prcType() {
      uint ret = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_prcType(swigCPtr);
      // Errors raised on the native side are stored as a pending exception and only surface here,
      // after the call returns.
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Asks the native side to cast pObj to this type. With a current transaction, two wrappers
    /// share one pointer: the owning one goes to the transaction and the caller gets a non-owning
    /// one, so the native object lives until the transaction ends. Without a transaction the
    /// returned wrapper owns it.
    /// </summary>
    public static OdPrcHelixType1Curve cast(Teigha.Core.OdRxObject pObj) {
    Teigha.Core.MemoryManager memMgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction newMemTr = memMgr.GetCurrentTransaction();
    System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
    OdPrcHelixType1Curve ret = null;
    if(newMemTr != null){
      newMemTr.AddObject((OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }else{
      ret = (OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static Teigha.Core.OdRxClass desc() {
      // Class descriptor for this type itself, wrapped without ownership so disposing it never
      // deletes the descriptor.
      Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
      // Unlike desc, this asks the instance for its runtime class, which can differ when the
      // native object is of a derived type.
      Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      // Looks up a protocol extension for the given class; the result is wrapped without
      // ownership.
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Creates a new native helix and wraps it with the same transaction-or-caller ownership split
    /// as cast.
    /// </summary>
    public static OdPrcHelixType1Curve createObject() {
    Teigha.Core.MemoryManager memMgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction newMemTr = memMgr.GetCurrentTransaction();
    System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_createObject();
    OdPrcHelixType1Curve ret = null;
    if(newMemTr != null){
      newMemTr.AddObject((OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }else{
      ret = (OdPrcHelixType1Curve) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      // Writes this curve to the compressed filer; the stream's handle is passed as is, so a null
      // filer reaches native code as a null pointer.
      PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      // Reads this curve's data from the compressed filer into the native object.
      PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public Teigha.Core.OdGeMatrix3d getGeMatrix3d() {
      // The matrix wrapper is created with ownership false, so disposing it never frees the native
      // matrix memory.
      Teigha.Core.OdGeMatrix3d ret = new Teigha.Core.OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_getGeMatrix3d(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdResult setTransformation(OdPrcTransformation3d trans) {
      // Status is reported through the returned OdResult, not by an exception, unless the native
      // side also sets a pending exception.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setTransformation(swigCPtr, OdPrcTransformation3d.getCPtr(trans));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public OdPrcTransformation3d transformation() {
      System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_transformation(swigCPtr);
      // The only accessor here that maps a zero pointer to null, so callers must handle a missing
      // transformation.
      OdPrcTransformation3d ret = (cPtr == System.IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdGePoint3d start() {
      // Point wrapper is non-owning, like the matrix above.
      Teigha.Core.OdGePoint3d ret = new Teigha.Core.OdGePoint3d(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_start__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual OdPrcContentCurve contentCurve() {
      // Content curve data is returned as a non-owning wrapper over native memory.
      OdPrcContentCurve ret = new OdPrcContentCurve(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_contentCurve__SWIG_0(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public void setTrigonometricOrientation(bool trigonometric_orientation) {
      // Passes the flag straight through; trigonometricOrientation reads it back.
      PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setTrigonometricOrientation(swigCPtr, trigonometric_orientation);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool trigonometricOrientation() {
      bool ret = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_trigonometricOrientation(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdResult setUnitZ(Teigha.Core.OdGeVector3d value) {
      // Returns a native status code, so a rejected vector shows up in the result rather than as a
      // thrown exception.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setUnitZ(swigCPtr, Teigha.Core.OdGeVector3d.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdGeVector3d unitZ() {
      // Non-owning wrapper around the stored Z vector.
      Teigha.Core.OdGeVector3d ret = new Teigha.Core.OdGeVector3d(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_unitZ(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdResult setUnitU(Teigha.Core.OdGeVector3d value) {
      // Same status-code contract as setUnitZ.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setUnitU(swigCPtr, Teigha.Core.OdGeVector3d.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdGeVector3d unitU() {
      // Non-owning wrapper around the stored U vector.
      Teigha.Core.OdGeVector3d ret = new Teigha.Core.OdGeVector3d(PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_unitU(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public Teigha.Core.OdResult setRadiusLaw(OdPrcMath1d value) {
      // Hands the law's handle to native code; this wrapper keeps no reference to the passed
      // object.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setRadiusLaw(swigCPtr, OdPrcMath1d.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Getters for the three laws use the transaction split: with a transaction the caller's
    /// wrapper does not own the law, otherwise disposing the returned wrapper deletes it.
    /// </summary>
    public OdPrcMath1d radiusLaw() {
    Teigha.Core.MemoryManager memMgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction newMemTr = memMgr.GetCurrentTransaction();
    System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_radiusLaw(swigCPtr);
    OdPrcMath1d ret = null;
    if(newMemTr != null){
      newMemTr.AddObject((OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }else{
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public Teigha.Core.OdResult setZLaw(OdPrcMath1d value) {
      // Same pattern as setRadiusLaw, for the Z law.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setZLaw(swigCPtr, OdPrcMath1d.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Same ownership handling as radiusLaw.
    /// </summary>
    public OdPrcMath1d zLaw() {
    Teigha.Core.MemoryManager memMgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction newMemTr = memMgr.GetCurrentTransaction();
    System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_zLaw(swigCPtr);
    OdPrcMath1d ret = null;
    if(newMemTr != null){
      newMemTr.AddObject((OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }else{
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

    public Teigha.Core.OdResult setThetaLaw(OdPrcMath1d value) {
      // Same pattern as setRadiusLaw, for the theta law.
      Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_setThetaLaw(swigCPtr, OdPrcMath1d.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    /// <summary>
    /// Same ownership handling as radiusLaw.
    /// </summary>
    public OdPrcMath1d thetaLaw() {
    Teigha.Core.MemoryManager memMgr = Teigha.Core.MemoryManager.GetMemoryManager();
    Teigha.Core.MemoryTransaction newMemTr = memMgr.GetCurrentTransaction();
    System.IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_thetaLaw(swigCPtr);
    OdPrcMath1d ret = null;
    if(newMemTr != null){
      newMemTr.AddObject((OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true));
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, false);
    }else{
      ret = (OdPrcMath1d) Teigha.Core.Helpers.odrxCreateObjectInternal(cPtr, true);
    }
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Fills the caller-supplied geometry curve from this helix using the given tolerance; success or
  /// failure comes back as OdResult.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve3d pGeCurve, Teigha.Core.OdGeTol tol) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_getOdGeCurve__SWIG_0(swigCPtr, Teigha.Core.OdGeCurve3d.getCPtr(pGeCurve), Teigha.Core.OdGeTol.getCPtr(tol));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same conversion through the native overload that takes no tolerance argument.
  /// </summary>
  public virtual Teigha.Core.OdResult getOdGeCurve(Teigha.Core.OdGeCurve3d pGeCurve) {
    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcHelixType1Curve_getOdGeCurve__SWIG_1(swigCPtr, Teigha.Core.OdGeCurve3d.getCPtr(pGeCurve));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}
}
