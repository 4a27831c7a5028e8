/*
 * Wraps a native PRC product occurrence: the native pointer is held in a HandleRef, and each
 * method forwards to a matching entry point in PRC_GlobalsPINVOKE. After every native call the
 * wrapper checks SWIGPendingException and rethrows any exception the native side recorded, so
 * native errors surface in the calling C# method. createObject and cast decide who owns the new
 * native object by whether a MemoryManager transaction is current. Accessors for sub-structures
 * return non-owning wrappers that rely on this object staying alive. Dispose deletes the native
 * object at most once, under a per-instance lock.
 */
namespace Teigha.PRC {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	
	public class OdPrcProductOccurrence : OdPrcBaseWithGraphics {
	  /// <summary>
	  /// Pointer to this derived native type, used for every call in this class; the base class
	  /// receives the upcast pointer instead. It is reset to zero by Dispose, after which the
	  /// wrapper must not be used.
	  /// </summary>
	  private HandleRef swigCPtr;
	  /// <summary>
	  /// Per-instance lock so the finalizer and an explicit Dispose cannot both delete the native
	  /// object.
	  /// </summary>
	  private object locker = new object();
	
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public OdPrcProductOccurrence(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_SWIGUpcast(cPtr), cMemoryOwn) {
	    swigCPtr = new HandleRef(this, cPtr);
	  }
	
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public static HandleRef getCPtr(OdPrcProductOccurrence obj) {
	    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
	    // throwing here.
	    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
	  }
	
	  ~OdPrcProductOccurrence() {
	    // Runs only if Dispose was never called, because Dispose suppresses finalization.
	    Dispose();
	  }
	
	  public override void Dispose() {
	    if(swigCPtr.Handle != IntPtr.Zero) {
	      // The outer checks skip the lock when the object is not owned or has already been
	      // released.
	      if (swigCMemOwn) {
	        lock(locker) {
	          // Rechecked inside the lock because another thread may have released the object
	          // between the outer check and taking the lock.
	          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
	            // Ownership is cleared before the delete, so a re-entrant Dispose during deletion
	            // cannot delete twice.
	            swigCMemOwn = false;
	            PRC_GlobalsPINVOKE.delete_OdPrcProductOccurrence(swigCPtr);
	          }
	        }
	        swigCMemOwn = false;
	      }
	      // A zero handle makes a repeated Dispose skip straight to the base release.
	      swigCPtr = new HandleRef(null, IntPtr.Zero);
	    }
	    GC.SuppressFinalize(this);
	    // The base holds its own upcast handle and releases it separately.
	    base.Dispose();
	  }
	
	  public virtual uint prcType() {
	    uint ret = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_prcType(swigCPtr);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public static new OdPrcProductOccurrence cast(Teigha.Core.OdRxObject pObj) {
	    Teigha.Core.MemoryManager mmr = Teigha.Core.MemoryManager.GetMemoryManager();
	    Teigha.Core.MemoryTransaction mt = mmr.GetCurrentTransaction();
	    // A null pObj becomes a zero pointer through getCPtr.
	    IntPtr resultCPtr = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_cast(Teigha.Core.OdRxObject.getCPtr(pObj));
	    OdPrcProductOccurrence result = null;
	    // With a current transaction, two wrappers share one native pointer. The owning one goes
	    // to the transaction through AddObject, and the caller gets a non-owning one, which should
	    // not be used after the transaction has disposed its copy. Without a transaction, the
	    // returned wrapper owns the object and its Dispose deletes it.
	    if (mt != null) {
	        mt.AddObject((OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, true));
	        result = (OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, false);
	    }
	    else
	        result = (OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, true);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return result;
	  }
	
	  public static new Teigha.Core.OdRxClass desc() {
	    // The class descriptor is wrapped without ownership, so disposing the result never deletes
	    // it.
	    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_desc(), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public virtual Teigha.Core.OdRxClass isA() {
	    Teigha.Core.OdRxClass ret = (Teigha.Core.OdRxClass)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_isA(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public new virtual Teigha.Core.OdRxObject queryX(Teigha.Core.OdRxClass protocolClass) {
	    // The result is a non-owning wrapper around whatever the native queryX returns for
	    // protocolClass.
	    Teigha.Core.OdRxObject ret = Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_queryX(swigCPtr, Teigha.Core.OdRxClass.getCPtr(protocolClass)), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  /// <summary>
	  /// Uses the same ownership split as cast: the transaction's wrapper owns the object when a
	  /// transaction is current, otherwise the returned wrapper does.
	  /// </summary>
	  public static new OdPrcProductOccurrence createObject() {
	    Teigha.Core.MemoryManager mmr = Teigha.Core.MemoryManager.GetMemoryManager();
	    Teigha.Core.MemoryTransaction mt = mmr.GetCurrentTransaction();
	    IntPtr resultCPtr = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_createObject();
	    OdPrcProductOccurrence result = null;
	    if (mt != null) {
	        mt.AddObject((OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, true));
	        result = (OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, false);
	    }
	    else
	        result = (OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(resultCPtr, true);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return result;
	  }
	
	  /// <summary>
	  /// The filer is passed by pointer; a null filer reaches native code as a zero pointer.
	  /// </summary>
	  public virtual void prcOut(OdPrcCompressedFiler pStream) {
	    PRC_GlobalsPINVOKE.OdPrcProductOccurrence_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	  }
	
	  public virtual void prcIn(OdPrcCompressedFiler pStream) {
	    PRC_GlobalsPINVOKE.OdPrcProductOccurrence_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	  }
	
	  public Teigha.Core.OdResult setLocation(OdPrcTransformation3d location) {
	    // The native status is converted to OdResult and returned rather than thrown, so callers
	    // must check it to know whether the location was accepted.
	    Teigha.Core.OdResult ret = (Teigha.Core.OdResult)PRC_GlobalsPINVOKE.OdPrcProductOccurrence_setLocation(swigCPtr, OdPrcTransformation3d.getCPtr(location));
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcTransformation3d location() {
	    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_location(swigCPtr);
	    // A zero native pointer yields null, so callers must handle the absence of a location.
	    OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcReferencesOfProductOccurrence referencesOfProductOccurrence() {
	    // Unlike location, this pointer is wrapped without a zero check. The wrapper does not own
	    // the native data and must not outlive this occurrence.
	    OdPrcReferencesOfProductOccurrence ret = new OdPrcReferencesOfProductOccurrence(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_referencesOfProductOccurrence__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcProductInformation productInformation() {
	    OdPrcProductInformation ret = new OdPrcProductInformation(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_productInformation__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  /// <summary>
	  /// This and the following array accessors each wrap a separate native array without
	  /// ownership, following the same lifetime rule as referencesOfProductOccurrence.
	  /// </summary>
	  public OdPrcObjectIdArray entityReference() {
	    OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_entityReference__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcMarkups markups() {
	    OdPrcMarkups ret = new OdPrcMarkups(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_markups__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcObjectIdArray annotationViews() {
	    OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_annotationViews__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcObjectIdArray displayFilter() {
	    OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_displayFilter__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcObjectIdArray entityFilter() {
	    OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_entityFilter__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcObjectIdArray sceneDisplayParameters() {
	    OdPrcObjectIdArray ret = new OdPrcObjectIdArray(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_sceneDisplayParameters__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcUserData userData() {
	    OdPrcUserData ret = new OdPrcUserData(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_userData__SWIG_0(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  /// <summary>
	  /// The sbyte is passed through unchanged; no range is enforced on the C# side.
	  /// </summary>
	  public void setProductBehaviour(sbyte product_behaviour) {
	    PRC_GlobalsPINVOKE.OdPrcProductOccurrence_setProductBehaviour(swigCPtr, product_behaviour);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	  }
	
	  public sbyte productBehaviour() {
	    sbyte ret = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_productBehaviour(swigCPtr);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  /// <summary>
	  /// The stack is an opaque SWIG type that C# cannot inspect, so it is handed to native code by
	  /// pointer and any traversal state stays native.
	  /// </summary>
	  public void traverseDeep(SWIGTYPE_p_OdStackT_OdSmartPtrT_OdPrcProductOccurrence_t_t stackPO) {
	    PRC_GlobalsPINVOKE.OdPrcProductOccurrence_traverseDeep(swigCPtr, SWIGTYPE_p_OdStackT_OdSmartPtrT_OdPrcProductOccurrence_t_t.getCPtr(stackPO));
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	  }
	
	  /// <summary>
	  /// Calls its own native entry point, distinct from traverseDeep, with the same stack
	  /// argument.
	  /// </summary>
	  public void traverseDeepNoExternals(SWIGTYPE_p_OdStackT_OdSmartPtrT_OdPrcProductOccurrence_t_t stackPO) {
	    PRC_GlobalsPINVOKE.OdPrcProductOccurrence_traverseDeepNoExternals(swigCPtr, SWIGTYPE_p_OdStackT_OdSmartPtrT_OdPrcProductOccurrence_t_t.getCPtr(stackPO));
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	  }
	
	  public OdPrcProductOccurrence getExternalData() {
	    // The result is non-owning, so disposing it leaves the native external data alone.
	    OdPrcProductOccurrence ret = (OdPrcProductOccurrence)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_getExternalData(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcPartDefinition getPartDefinition() {
	    // The part definition is wrapped without ownership, like the other related-object
	    // accessors.
	    OdPrcPartDefinition ret = (OdPrcPartDefinition)Teigha.Core.Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcProductOccurrence_getPartDefinition(swigCPtr), false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	  public OdPrcTransformation3d getLocation() {
	    // Separate native entry point from location(), with the same null-on-zero handling of the
	    // result.
	    IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcProductOccurrence_getLocation(swigCPtr);
	    OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
	    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
	    return ret;
	  }
	
	}
}
