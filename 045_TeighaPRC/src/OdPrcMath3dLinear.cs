/*
 * Wraps the linear form of the three-dimensional math object. It exposes a matrix through mat and
 * an array of doubles through vect and setVect, and also provides its own type code, point
 * transform and stream methods. Every call goes through OdPrcMath3dLinear entry points with this
 * level's own pointer, while both base classes keep upcast pointers to the same native object.
 * Ownership follows its bases: cast and createObject give the owning wrapper to the current memory
 * transaction when there is one. When this wrapper owns the object, Dispose deletes through the
 * most derived entry point before chaining to OdPrcMath3d.Dispose.
 */
namespace Teigha.PRC
{
  using global::System;
  using global::System.Runtime.InteropServices;

  public class OdPrcMath3dLinear : OdPrcMath3d {
    /// <summary>
    /// Pointer for the OdPrcMath3dLinear entry points; the base levels hold their own upcast
    /// copies.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// Lock owned by this level alone, guarding the delete in this Dispose.
    /// </summary>
    private Object locker = new Object();

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public OdPrcMath3dLinear(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public static HandleRef getCPtr(OdPrcMath3dLinear obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~OdPrcMath3dLinear() {
      Dispose();
    }

    public override void Dispose() {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          lock(locker) {
            // This is the only level that deletes when the wrapper owns the object. Clearing the
            // shared flag before delete_OdPrcMath3dLinear means the base Dispose calls that follow
            // find it false and delete nothing.
            if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
              swigCMemOwn = false;
              PRC_GlobalsPINVOKE.delete_OdPrcMath3dLinear(swigCPtr);
            }
          }
          swigCMemOwn = false;
        }
        // With the handle zeroed, a second Dispose, for example from the finalizer after an
        // explicit call, skips the release block.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }

    public virtual uint prcType() {
      // Uses the linear entry point, so the code can differ from the one OdPrcMath3d.prcType
      // reports for other objects.
      uint ret = PRC_GlobalsPINVOKE.OdPrcMath3dLinear_prcType(swigCPtr);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath3dLinear cast(Teigha.Core.OdRxObject pObj) {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath3dLinear_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
      global::Teigha.PRC.OdPrcMath3dLinear retObj = null;
      if (mt != null)
      {
          // The transaction receives the owning wrapper; the caller receives a non-owning wrapper
          // over the same cast pointer.
          mt.AddObject((global::System.IDisposable)(OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public static Teigha.Core.OdRxClass desc() {
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_desc(), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxClass isA() {
      Teigha.Core.OdRxClass ret =(Teigha.Core.OdRxClass)global::Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_isA(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
      Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public static OdPrcMath3dLinear createObject() {
      global::Teigha.Core.MemoryManager tm = global::Teigha.Core.MemoryManager.GetMemoryManager();              
      global::Teigha.Core.MemoryTransaction mt = tm.GetCurrentTransaction();           
      global::System.IntPtr ret = PRC_GlobalsPINVOKE.OdPrcMath3dLinear_createObject();
      global::Teigha.PRC.OdPrcMath3dLinear retObj = null;
      // Without a transaction, the caller's wrapper owns the new object and must be disposed to
      // release it.
      if (mt != null)
      {
          mt.AddObject((global::System.IDisposable)(OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true));          
          retObj = (OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, false);           
      } else 
          retObj =  (OdPrcMath3dLinear)global::Teigha.Core.Helpers.odrxCreateObjectInternal(ret, true);          
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return retObj;
    }

    public virtual void prcOut(OdPrcCompressedFiler pStream) {
      // Streams this object into pStream through the linear entry point; prcIn is its reading
      // counterpart.
      PRC_GlobalsPINVOKE.OdPrcMath3dLinear_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void prcIn(OdPrcCompressedFiler pStream) {
      PRC_GlobalsPINVOKE.OdPrcMath3dLinear_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public Teigha.Core.OdGeMatrix3d mat() {
      // The matrix wrapper is created with ownership false. Unlike the other methods, no
      // pending-exception check follows this call.
      return new Teigha.Core.OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_mat__SWIG_0(swigCPtr), false);
    }

    public void setVect(Teigha.Core.OdGeDoubleArray value) {
      // Passes the caller's array pointer to the native setter; a null value becomes a zero handle
      // through getCPtr.
      PRC_GlobalsPINVOKE.OdPrcMath3dLinear_setVect(swigCPtr, Teigha.Core.OdGeDoubleArray.getCPtr(value));
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    }

    public Teigha.Core.OdGeDoubleArray vect() {
      // The array is wrapped with ownership false, the same way mat wraps its matrix.
      Teigha.Core.OdGeDoubleArray ret = new Teigha.Core.OdGeDoubleArray(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_vect(swigCPtr), false);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public virtual Teigha.Core.OdGePoint3d transformPoint(Teigha.Core.OdGePoint3d ptBase) {
      // The result point is wrapped with ownership true, so the returned OdGePoint3d owns its
      // native value.
      Teigha.Core.OdGePoint3d ret = new Teigha.Core.OdGePoint3d(PRC_GlobalsPINVOKE.OdPrcMath3dLinear_transformPoint(swigCPtr, Teigha.Core.OdGePoint3d.getCPtr(ptBase)), true);
      if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

  }

}
