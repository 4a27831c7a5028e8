/*
 * Exposes a native PRC 3D tessellation object to .NET. Each method passes the stored native
 * pointer through PRC_GlobalsPINVOKE and then rethrows any exception the native call left pending.
 * Objects come from createObject or cast. When a MemoryTransaction is active, both register an
 * owning wrapper with it; otherwise the caller receives the owning wrapper. Array getters return
 * non-owning wrappers over native coordinate, normal, texture, index and face data, while paired
 * setters and getters handle flags, the crease angle and the calculated state. Dispose, called
 * directly or by the finalizer, deletes the native object at most once and then disposes the base
 * part.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using Teigha.Core;

/// <summary>
/// The base class receives the upcast native pointer, while this class keeps the original pointer
/// in swigCPtr for its own calls.
/// </summary>
public class OdPrc3dTess : OdPrcBaseTessData {
  /// <summary>
  /// Native pointer passed to every call below; HandleRef keeps this wrapper reachable for the
  /// length of a native call, and Dispose sets it to zero after release.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Per-instance lock that serializes the ownership check and native delete in Dispose.
  /// </summary>
  private Object locker = new Object();

  /// <summary>
  /// cMemoryOwn true makes this wrapper delete the native object in Dispose; false leaves deletion
  /// to another holder, such as a MemoryTransaction.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public OdPrc3dTess(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrc3dTess_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrc3dTess obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of a
    // NullReferenceException being raised here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Finalizer path: an owned native object that was never disposed explicitly is still deleted
  /// through Dispose.
  /// </summary>
  ~OdPrc3dTess() {
    Dispose();
  }

  public override void Dispose() {
    // A zero handle means already disposed; then only finalizer suppression and base disposal run.
    if (swigCPtr.Handle != IntPtr.Zero) {
      if (swigCMemOwn) {
        lock(locker) {
          // Rechecked inside the lock, so a caller that waited finds ownership already cleared and
          // skips the delete.
          if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            // Ownership is cleared before the native delete so no later path deletes the same
            // pointer again.
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrc3dTess(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      // Zeroing the handle makes later Dispose calls skip the native branch entirely.
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
    // Base disposal runs last, after this class has released its own pointer.
    base.Dispose();
  }

  public override uint prcType() {
    uint ret = PRC_GlobalsPINVOKE.OdPrc3dTess_prcType(swigCPtr);
    // Native errors are recorded as pending and rethrown here; the same check follows every native
    // call in this class, so a failed call never returns a value.
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new OdPrc3dTess cast(OdRxObject pObj) {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    OdPrc3dTess ret = null;
    // Asks native code for the object viewed as this type; a null pObj becomes a zero pointer
    // through getCPtr.
    IntPtr ptr=PRC_GlobalsPINVOKE.OdPrc3dTess_cast(OdRxObject.getCPtr(pObj));
    // With an active transaction, an owning wrapper goes to the transaction and the caller gets a
    // non-owning wrapper over the same pointer, so disposing the returned object leaves the native
    // object alive. Without one, the caller's wrapper owns it.
    if(mt!=null)
    {
        mt.AddObject(((OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, true)));
        ret = ((OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, false));
    }
    else
	ret = (OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, true);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static new OdRxClass desc() {
    // false: the returned wrapper does not own the class descriptor, so disposing it does not
    // delete the descriptor.
    OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dTess_desc(), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override OdRxClass isA() {
    OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dTess_isA(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override OdRxObject queryX(OdRxClass protocolClass) {
    // Returns a non-owning wrapper for whatever native object the query yields for protocolClass.
    OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrc3dTess_queryX(swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static OdPrc3dTess createObject() {
    MemoryManager mgr=MemoryManager.GetMemoryManager();
    MemoryTransaction mt=mgr.GetCurrentTransaction();
    OdPrc3dTess ret = null;
    // Uses the same ownership split as cast: the transaction, when present, holds the owning
    // wrapper.
    IntPtr ptr=PRC_GlobalsPINVOKE.OdPrc3dTess_createObject();
    if(mt!=null)
    {
        mt.AddObject(((OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, true)));
        ret = ((OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, false));
    }
    else
	ret = (OdPrc3dTess)Helpers.odrxCreateObjectInternal(ptr, true);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void prcOut(OdPrcCompressedFiler pStream) {
    // Writes this tessellation to the compressed PRC stream; prcIn below reads it from one, and
    // both pass the native pointer of pStream.
    PRC_GlobalsPINVOKE.OdPrc3dTess_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public OdUInt32Array wireIndex() {
    // false: the returned array wrapper does not own the native index array, so disposing it does
    // not free that data. The same holds for every array getter below.
    OdUInt32Array ret = new OdUInt32Array(PRC_GlobalsPINVOKE.OdPrc3dTess_wireIndex__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdUInt32Array triangulatedIndex() {
    OdUInt32Array ret = new OdUInt32Array(PRC_GlobalsPINVOKE.OdPrc3dTess_triangulatedIndex__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdFloatArray normalCoordinate() {
    OdFloatArray ret = new OdFloatArray(PRC_GlobalsPINVOKE.OdPrc3dTess_normalCoordinate__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdFloatArray textureCoordinate() {
    OdFloatArray ret = new OdFloatArray(PRC_GlobalsPINVOKE.OdPrc3dTess_textureCoordinate__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdPrcTessFaceArray faceTessellation() {
    OdPrcTessFaceArray ret = new OdPrcTessFaceArray(PRC_GlobalsPINVOKE.OdPrc3dTess_faceTessellation__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public OdFloatArray coordinates() {
    OdFloatArray ret = new OdFloatArray(PRC_GlobalsPINVOKE.OdPrc3dTess_coordinates__SWIG_0(swigCPtr), false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The sbyte is passed through unchanged, and native code interprets its value.
  /// </summary>
  public void setNormalsRecalculationFlags(sbyte normals_recalculation_flags) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setNormalsRecalculationFlags(swigCPtr, normals_recalculation_flags);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public sbyte normalsRecalculationFlags() {
    sbyte ret = PRC_GlobalsPINVOKE.OdPrc3dTess_normalsRecalculationFlags(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setCreaseAngle(double crease_angle) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setCreaseAngle(swigCPtr, crease_angle);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public double creaseAngle() {
    double ret = PRC_GlobalsPINVOKE.OdPrc3dTess_creaseAngle(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setHasFaces(bool has_faces) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setHasFaces(swigCPtr, has_faces);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool hasFaces() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_hasFaces(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setHasLoops(bool has_loops) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setHasLoops(swigCPtr, has_loops);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool hasLoops() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_hasLoops(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setMustRecalculateNormals(bool must_recalculate_normals) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setMustRecalculateNormals(swigCPtr, must_recalculate_normals);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool mustRecalculateNormals() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_mustRecalculateNormals(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void setIsCalculated(bool is_calculated) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setIsCalculated(swigCPtr, is_calculated);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool isCalculated() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_isCalculated(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the native result as a bool; the overload below calls a separate native entry that
  /// takes no tolerance.
  /// </summary>
  public bool optimize(double dTolerance) {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_optimize__SWIG_0(swigCPtr, dTolerance);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool optimize() {
    bool ret = PRC_GlobalsPINVOKE.OdPrc3dTess_optimize__SWIG_1(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Only the native pointer of value is handed over; this wrapper stores no managed reference to
  /// value.
  /// </summary>
  public void setcoordinates(OdFloatArray value) {
    PRC_GlobalsPINVOKE.OdPrc3dTess_setcoordinates(swigCPtr, OdFloatArray.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
