/*
 * Exposes a native PRC blend surface as a managed class, forwarding each call through
 * PRC_GlobalsPINVOKE with the native pointer held in swigCPtr. After every native call the code
 * checks SWIGPendingException, so an error raised on the native side is rethrown as a managed
 * exception once the call returns. The methods that hand back new wrappers (cast, createObject and
 * the three curve getters) look at the MemoryManager's current transaction. With a transaction
 * open, an owning wrapper is registered with it and a non-owning wrapper is returned; with none,
 * the caller receives the owning wrapper. Dispose deletes the native object only when this wrapper
 * owns it, then hands off to the base class.
 */
namespace Teigha.PRC
{
    using Teigha.Core;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The base constructor receives the pointer after OdPrcBlend01Surface_SWIGUpcast, so the base
    /// part of the wrapper and this class each keep their own handle to the same native object.
    /// </summary>
    public class OdPrcBlend01Surface : OdPrcSurface
    {
        /// <summary>
        /// Pointer used for every call made from this class; Dispose resets it to zero, and a
        /// second Dispose then skips the release.
        /// </summary>
        private HandleRef swigCPtr;
        /// <summary>
        /// Per-instance lock used only by Dispose, so that an explicit Dispose and the finalizer
        /// cannot both delete the native object.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// cMemoryOwn is passed to the base class and ends up in swigCMemOwn, which decides whether
        /// Dispose deletes the native object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OdPrcBlend01Surface(IntPtr cPtr, bool cMemoryOwn) : base(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_SWIGUpcast(cPtr), cMemoryOwn)
        {
            this.swigCPtr = new HandleRef(this, cPtr);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static HandleRef getCPtr(OdPrcBlend01Surface obj)
        {
            // A null wrapper becomes a zero handle, so passing null to a setter such as
            // setCenterCurve hands native code a null pointer instead of throwing here.
            return ((obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr);
        }

        /// <summary>
        /// Only does work if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~OdPrcBlend01Surface()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            // These outer checks run without the lock as a cheap early exit; the check inside the
            // lock is the one that decides.
            if (this.swigCPtr.Handle != IntPtr.Zero)
            {
                if (this.swigCMemOwn)
                {
                    lock (this.locker)
                    {
                        // Checked again under the lock because another thread may have released
                        // the object between the outer check and taking the lock.
                        if ((this.swigCPtr.Handle != IntPtr.Zero) && this.swigCMemOwn)
                        {
                            // Ownership is cleared before the native delete, so a caller that
                            // takes the lock next sees false and does not delete a second time.
                            this.swigCMemOwn = false;
                            PRC_GlobalsPINVOKE.delete_OdPrcBlend01Surface(this.swigCPtr);
                        }
                    }
                    this.swigCMemOwn = false;
                }
                // The handle is zeroed even for a non-owning wrapper, so this wrapper no longer
                // refers to the native object after Dispose.
                this.swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            // Stops the finalizer from running Dispose again on an object that has already been
            // torn down.
            GC.SuppressFinalize(this);
            base.Dispose();
        }

        public virtual uint prcType()
        {
            uint num = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_prcType(this.swigCPtr);
            // Native code cannot throw across the call boundary, so it records a pending exception
            // that is collected and thrown here; every method below follows the same pattern.
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return num;
        }

        /// <summary>
        /// A null pObj reaches native code as a zero pointer through OdRxObject.getCPtr.
        /// </summary>
        public static OdPrcBlend01Surface cast(OdRxObject pObj)
        {
            MemoryManager memoryManager = MemoryManager.GetMemoryManager();
            MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_cast(OdRxObject.getCPtr(pObj));
            OdPrcBlend01Surface ret = null;
            // Two wrappers are made over the same pointer. The transaction keeps the owning one,
            // and the caller gets one created with ownership false, whose Dispose never deletes
            // the native object.
            if (currentTransaction != null)
            {
                currentTransaction.AddObject((OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, true));
                ret = (OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, false);
            }
            else
            {
                // With no transaction, the caller owns the result and is responsible for disposing
                // it.
                ret = (OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, true);
            }
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public static OdRxClass desc()
        {
            // The class descriptor is wrapped without ownership, so disposing the result does not
            // release it.
            OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_desc(), false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public virtual OdRxClass isA()
        {
            // Returns the runtime class of the native object, which can differ from desc() when
            // the native object is of a derived type.
            OdRxClass ret = (OdRxClass)Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_isA(this.swigCPtr), false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public virtual OdRxObject queryX(OdRxClass protocolClass)
        {
            // The returned object is wrapped without ownership, the same as in desc and isA.
            OdRxObject ret = Helpers.odrxCreateObjectInternal(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_queryX(this.swigCPtr, OdRxClass.getCPtr(protocolClass)), false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        /// <summary>
        /// Uses the same transaction-aware ownership split as cast.
        /// </summary>
        public static OdPrcBlend01Surface createObject()
        {
            MemoryManager memoryManager = MemoryManager.GetMemoryManager();
            MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_createObject();
            OdPrcBlend01Surface ret = null;
            if (currentTransaction != null)
            {
                currentTransaction.AddObject((OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, true));
                ret = (OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, false);
            }
            else
            {
                ret = (OdPrcBlend01Surface)Helpers.odrxCreateObjectInternal(cPtr, true);
            }
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        /// <summary>
        /// Serializes the native surface into the supplied compressed filer.
        /// </summary>
        public virtual void prcOut(OdPrcCompressedFiler pStream)
        {
            PRC_GlobalsPINVOKE.OdPrcBlend01Surface_prcOut(this.swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
        }

        /// <summary>
        /// Reads the native surface state back from the filer, the counterpart of prcOut.
        /// </summary>
        public virtual void prcIn(OdPrcCompressedFiler pStream)
        {
            PRC_GlobalsPINVOKE.OdPrcBlend01Surface_prcIn(this.swigCPtr, OdPrcCompressedFiler.getCPtr(pStream));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
        }

        public OdGeMatrix3d getGeMatrix3d()
        {
            // The matrix wrapper is created with ownership false, so its lifetime depends on the
            // native side and not on this wrapper.
            OdGeMatrix3d ret = new OdGeMatrix3d(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_getGeMatrix3d(this.swigCPtr), false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdResult setTransformation(OdPrcTransformation3d trans)
        {
            // The native status comes back as an OdResult value rather than an exception; only a
            // pending native exception causes a throw.
            OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcBlend01Surface_setTransformation(this.swigCPtr, OdPrcTransformation3d.getCPtr(trans));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdPrcTransformation3d transformation()
        {
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_transformation(this.swigCPtr);
            // A zero pointer yields null, so the caller must check the result; contentSurface, by
            // contrast, wraps its pointer without any check.
            OdPrcTransformation3d ret = (cPtr == IntPtr.Zero) ? null : new OdPrcTransformation3d(cPtr, false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdPrcContentSurface contentSurface()
        {
            // Non-owning view of the content surface data inside this object.
            OdPrcContentSurface ret = new OdPrcContentSurface(PRC_GlobalsPINVOKE.OdPrcBlend01Surface_contentSurface__SWIG_0(this.swigCPtr), false);
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdResult setCenterCurve(OdPrcCurve value)
        {
            // A failed native status shows up in the returned OdResult, not as an exception, so
            // callers need to check it.
            OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcBlend01Surface_setCenterCurve(this.swigCPtr, OdPrcCurve.getCPtr(value));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        /// <summary>
        /// Follows the same transaction-aware ownership split as cast, so inside a transaction the
        /// returned curve does not own the native object.
        /// </summary>
        public OdPrcCurve centerCurve()
        {
            MemoryManager memoryManager = MemoryManager.GetMemoryManager();
            MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_centerCurve(this.swigCPtr);
            OdPrcCurve ret = null;
            if (currentTransaction != null)
            {
                currentTransaction.AddObject((OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true));
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, false);
            }
            else
            {
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true);
            }
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdResult setOriginCurve(OdPrcCurve value)
        {
            // Same status-return behavior as setCenterCurve.
            OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcBlend01Surface_setOriginCurve(this.swigCPtr, OdPrcCurve.getCPtr(value));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        /// <summary>
        /// Uses the same transaction-aware wrapping as centerCurve.
        /// </summary>
        public OdPrcCurve originCurve()
        {
            MemoryManager memoryManager = MemoryManager.GetMemoryManager();
            MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_originCurve(this.swigCPtr);
            OdPrcCurve ret = null;
            if (currentTransaction != null)
            {
                currentTransaction.AddObject((OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true));
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, false);
            }
            else
            {
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true);
            }
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        public OdResult setTangentCurve(OdPrcCurve value)
        {
            // Same status-return behavior as setCenterCurve.
            OdResult ret = (OdResult)PRC_GlobalsPINVOKE.OdPrcBlend01Surface_setTangentCurve(this.swigCPtr, OdPrcCurve.getCPtr(value));
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }

        /// <summary>
        /// Uses the same transaction-aware wrapping as centerCurve; the non-owning result should
        /// not be kept in use once the transaction has released its owning wrapper.
        /// </summary>
        public OdPrcCurve tangentCurve()
        {
            MemoryManager memoryManager = MemoryManager.GetMemoryManager();
            MemoryTransaction currentTransaction = memoryManager.GetCurrentTransaction();
            IntPtr cPtr = PRC_GlobalsPINVOKE.OdPrcBlend01Surface_tangentCurve(this.swigCPtr);
            OdPrcCurve ret = null;
            if (currentTransaction != null)
            {
                currentTransaction.AddObject((OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true));
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, false);
            }
            else
            {
                ret = (OdPrcCurve)Helpers.odrxCreateObjectInternal(cPtr, true);
            }
            if (PRC_GlobalsPINVOKE.SWIGPendingException.Pending)
            {
                throw PRC_GlobalsPINVOKE.SWIGPendingException.Retrieve();
            }
            return ret;
        }
    }
}
