/*
 * Holds a TWAIN range container laid out as TW_RANGE. Its five value fields share one read path
 * and one write path, keyed by field name.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    public sealed class ImGearCapRange : ImGearCap
    {
        public ImGearCapRange(ImGearCapabilities capabilityId)
        {
			ResetInternal();	
			ID = capabilityId;      
        }

        /// <summary>
        /// Each of these properties reads or writes one TW_RANGE field with the conversions of the
        /// current ValueType.
        /// </summary>
        public object MinValue
        {
            set { SetRangeMemberValue("MinValue", value); }
            get { return GetRangeMemberValue("MinValue");}
        }

        public object MaxValue
        {
            set { SetRangeMemberValue("MaxValue", value); }
            get { return GetRangeMemberValue("MaxValue");}				
        }
        
        public object StepSize
        {
            set { SetRangeMemberValue("StepSize", value); }
            get { return GetRangeMemberValue("StepSize"); }				
        }

        public object CurrentValue
        {
            set { SetRangeMemberValue("CurrentValue", value); }
            get { return GetRangeMemberValue("CurrentValue"); }				
        }

        public object DefaultValue
        {
            set { SetRangeMemberValue("DefaultValue", value); }
            get { return GetRangeMemberValue("DefaultValue"); }				
        }
        
        internal ImGearCapRange(TW_CAPABILITY twCap)
        {
            CommonActions(twCap);
        }

        /// <summary>
        /// ItemType is written directly as 16 bits; unlike ImGearCapOneValue, changing it never
        /// reallocates.
        /// </summary>
        internal override TwDefValType ValueType
        {
            set
            {
                Marshal.WriteInt16(
                    GetMemberPtr(typeof(TW_RANGE), "ItemType"),
                    Convert.ToInt16(value));
            }
            get
            {
                return (TwDefValType)(Marshal.ReadInt16(GetMemberPtr(typeof(TW_RANGE), "ItemType")));
            }
        }

        internal override void ResetInternal()
        {
            mTwCapability.ConType = (ushort)ImGearContainerType.RANGE;
        }

        /// <summary>
        /// The block is allocated once at the size of TW_RANGE. Later calls only rewrite ItemType
        /// and leave the stored values as they are.
        /// </summary>
        internal override void Reset(TwDefValType type)
        {
            if (mHContainerPtr == System.IntPtr.Zero)
            {
                mTwCapability.hContainer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TW_RANGE)));
                mHContainerPtr = GlobalLock(mTwCapability.hContainer);
                if (mHContainerPtr == System.IntPtr.Zero)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
                }
            }

            ValueType = type;          
        }

        private object GetRangeMemberValue(string memberName)
        {
            IntPtr ptr = GetMemberPtr(typeof(TW_RANGE), memberName);

            return ReadValFromPtr(ptr);
        }

        /// <summary>
        /// Only long or double values pass, such as 5L or 5.0 but not int 5; anything else is
        /// reported as InvalidArgument. Values from the getters of integer or Fix32 ranges already
        /// have these types.
        /// </summary>
        private void SetRangeMemberValue(string memberName, object val)
        {
            if (!IsNumeric(val))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument);
            }
            IntPtr ptr = GetMemberPtr(typeof(TW_RANGE), memberName);
            WriteValIntoPtr(ptr, val);
        }

        private bool IsNumeric(object val)
        {
            return (val is System.Int64 || val is System.Double);
        }
    }
}
