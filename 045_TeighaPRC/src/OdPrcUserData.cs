/*
 * Wraps a native user-data block that can be created fresh and written to or read from a
 * compressed filer stream. It also exposes its raw bits as a binary-data wrapper. Lifetime follows
 * an owned-handle pattern: Dispose deletes the native object under a lock, only once and only when
 * owned.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

public class OdPrcUserData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  private object locker = new object();

  [EditorBrowsable(EditorBrowsableState.Never)]
  public OdPrcUserData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public static HandleRef getCPtr(OdPrcUserData obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~OdPrcUserData() {  
    Dispose();  
  }

  public virtual void Dispose() {
    if(swigCPtr.Handle != IntPtr.Zero) {
      if(swigCMemOwn) {
        lock(locker)
        {

          if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
            swigCMemOwn = false;
            PRC_GlobalsPINVOKE.delete_OdPrcUserData(swigCPtr);
          }
        }
        swigCMemOwn = false;
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
    GC.SuppressFinalize(this);
  }

  public OdPrcUserData() : this(PRC_GlobalsPINVOKE.new_OdPrcUserData(), true) {
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A null stream is passed as a zero pointer, and native exceptions are rethrown after the call.
  /// </summary>
  public void prcOut(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcUserData_prcOut(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  public void prcIn(OdPrcCompressedFiler pStream) {
    PRC_GlobalsPINVOKE.OdPrcUserData_prcIn(swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
    if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending) throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns a non-owning wrapper, so disposing it leaves the native bit data in place.
  /// </summary>
  public Teigha.Core.OdBitBinaryData bitData() {
    return new Teigha.Core.OdBitBinaryData(PRC_GlobalsPINVOKE.OdPrcUserData_bitData__SWIG_0(swigCPtr), false);
  }

}
}
