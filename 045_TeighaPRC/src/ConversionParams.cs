/*
 * Wraps a native conversion-settings object so .NET code can read and set its fields through
 * platform-invoke calls. Each property getter or setter makes one native accessor call and then
 * rethrows any exception the native side left pending, so failures surface as managed exceptions
 * right after the call that caused them. The wrapper holds a handle to the native object and a
 * flag saying whether it must free that object. Dispose, called directly or from the finalizer,
 * frees it at most once and clears the handle.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

public class ConversionParams : IDisposable {
  /// <summary>
  /// Native pointer; HandleRef keeps this wrapper reachable for the duration of a native call, so
  /// the finalizer cannot run mid-call.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True only when this wrapper must delete the native object; a wrapper built with false never
  /// deletes it.
  /// </summary>
  protected bool swigCMemOwn;
  private object locker = new object();

  [EditorBrowsable(EditorBrowsableState.Never)]
  public ConversionParams(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public static HandleRef getCPtr(ConversionParams obj) {
    // A null wrapper maps to a zero handle, so passing null to a native accessor sends a null
    // pointer instead of throwing here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ConversionParams() {  
    Dispose();  
  }

  public virtual void Dispose() {
    // The unlocked checks skip the lock when there is nothing to free. The repeat of the check
    // inside the lock means two concurrent Dispose calls delete the native object at most once.
    if(swigCPtr.Handle != IntPtr.Zero) {
      if(swigCMemOwn) {
        lock(locker)
        {

          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_ConversionParams(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    // After an explicit Dispose the finalizer is not run again. A later Dispose call finds a zero
    // handle and does nothing.
    GC.SuppressFinalize(this);
  }

  public bool isDefault {
    set {
      PRC_GlobalsPINVOKE.ConversionParams_isDefault_set(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = PRC_GlobalsPINVOKE.ConversionParams_isDefault_get(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public ConversionMode mode {
    set {
      // The enum crosses the boundary as its int value. The getter casts back without checking, so
      // an undefined native value comes back as an unnamed ConversionMode.
      PRC_GlobalsPINVOKE.ConversionParams_mode_set(swigCPtr, (int)value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      ConversionMode ret = (ConversionMode)PRC_GlobalsPINVOKE.ConversionParams_mode_get(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double modelScale {
    set {
      PRC_GlobalsPINVOKE.ConversionParams_modelScale_set(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      double ret = PRC_GlobalsPINVOKE.ConversionParams_modelScale_get(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double cameraZ {
    set {
      PRC_GlobalsPINVOKE.ConversionParams_cameraZ_set(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      double ret = PRC_GlobalsPINVOKE.ConversionParams_cameraZ_get(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool bExtentsMode {
    set {
      PRC_GlobalsPINVOKE.ConversionParams_bExtentsMode_set(swigCPtr, value);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = PRC_GlobalsPINVOKE.ConversionParams_bExtentsMode_get(swigCPtr);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public Teigha.Core.OdGeExtents3d extents {
    set {
      // A null value is passed as a zero pointer through getCPtr.
      PRC_GlobalsPINVOKE.ConversionParams_extents_set(swigCPtr, Teigha.Core.OdGeExtents3d.getCPtr(value));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      IntPtr cPtr = PRC_GlobalsPINVOKE.ConversionParams_extents_get(swigCPtr);
      // The wrapper is created as non-owning, so disposing it never deletes the native extents; a
      // zero pointer yields null.
      Teigha.Core.OdGeExtents3d ret = (cPtr == IntPtr.Zero) ? null : new Teigha.Core.OdGeExtents3d(cPtr, false);
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Creates a fresh native object and takes ownership of it, so this wrapper's Dispose or
  /// finalizer deletes it.
  /// </summary>
  public ConversionParams() : this(PRC_GlobalsPINVOKE.new_ConversionParams(), true) {
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
