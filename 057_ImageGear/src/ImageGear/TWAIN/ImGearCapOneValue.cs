/*
 * Holds a single-item TWAIN container laid out as TW_ONEVALUE. The item sits at its Item field,
 * and the bytes of items larger than 4 bytes run past the struct.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    public sealed class ImGearCapOneValue : ImGearCap
    {
        public ImGearCapOneValue(ImGearCapabilities capabilityId)
        {
            ResetInternal();
            ID = capabilityId;      
        }

        internal ImGearCapOneValue(TW_CAPABILITY twCap)
        {
            CommonActions(twCap);	
        }

        /// <summary>
        /// Reads and writes the item with the conversions of the current ValueType.
        /// </summary>
        public object Value
        {
            set
            {
                IntPtr ptr = GetMemberPtr(typeof(TW_ONEVALUE), "Item");
                WriteValIntoPtr(ptr, value);
            }
            get 
            {
                IntPtr ptr = GetMemberPtr(typeof(TW_ONEVALUE), "Item");
                return ReadValFromPtr(ptr);
            }  
        }

        /// <summary>
        /// Changing the type goes through Reset, which may grow the block and rewrites the header.
        /// </summary>
        internal override TwDefValType ValueType
        {
            set
            {
                Reset(value);
            }
            get
            {
                System.UInt16 ItemType = (ushort)Marshal.ReadInt16(GetMemberPtr(typeof(TW_ONEVALUE), "ItemType"));
                return (TwDefValType)ItemType;
            }
        }

        internal override void ResetInternal()
        {
            mTwCapability.ConType = (ushort)ImGearContainerType.ONEVALUE;
        }

        /// <summary>
        /// The needed size is SizeOf(TW_ONEVALUE) plus any amount by which the item exceeds 4
        /// bytes: Str255 adds 252, small numbers add nothing. The block is allocated once and only
        /// ever grown. The old size comes from the ItemType still in memory, so it must be read
        /// before the new header is written.
        /// </summary>
        internal override void Reset(TwDefValType type)
        {
            int reqSize = GetOneValueSize(type);
            if (mHContainerPtr == System.IntPtr.Zero)
            {
                mTwCapability.hContainer = Marshal.AllocHGlobal(reqSize);
                mHContainerPtr = GlobalLock(mTwCapability.hContainer);
                if (mHContainerPtr == System.IntPtr.Zero)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
                }
            }
            else
            {
                if (GetOneValueSize(ValueType) < reqSize)
                {
                    bool invalid = GlobalUnlock(mTwCapability.hContainer);
                    IntPtr tmp=Marshal.ReAllocHGlobal(mTwCapability.hContainer, new IntPtr(reqSize));
                    mTwCapability.hContainer = tmp;
                    mHContainerPtr = GlobalLock(mTwCapability.hContainer);
                    if (mHContainerPtr == System.IntPtr.Zero)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);

                    }
                }
            }

            TW_ONEVALUE twOneVal = new TW_ONEVALUE();
            twOneVal.ItemType =(ushort)type;
            // A fresh header carrying the new ItemType is copied over the start of the block.
            Marshal.StructureToPtr(twOneVal, mHContainerPtr,true);
        }

        private int GetOneValueSize(TwDefValType type)
        {
            return (Marshal.SizeOf(typeof(TW_ONEVALUE)) + Math.Max(GetValSize(type)-Marshal.SizeOf(typeof(UInt32)), 0));        
        }
    }
}
