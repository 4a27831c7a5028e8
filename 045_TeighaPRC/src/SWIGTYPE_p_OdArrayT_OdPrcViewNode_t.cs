/*
 * Opaque handle to a native array of view nodes with no operations of its own. It never frees the
 * pointer it holds, and the futureUse argument is ignored.
 */
namespace Teigha.PRC {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_OdArrayT_OdPrcViewNode_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_OdArrayT_OdPrcViewNode_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_OdArrayT_OdPrcViewNode_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_OdArrayT_OdPrcViewNode_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
