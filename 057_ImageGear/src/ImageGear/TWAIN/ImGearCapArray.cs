/*
 * Keeps a TWAIN array container: a header struct (TW_ARRAY unless a subclass changes ConType)
 * followed by NumItems fixed-size slots. Reset frees any old block and allocates only the header
 * with a zero count. Each Add grows the block by one slot, relocks it and writes the new item
 * last. Item addresses are the ItemList offset plus index times GetValSize, checked against
 * NumItems.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    public class ImGearCapArray: ImGearCap
    {
        /// <summary>
        /// ResetInternal must precede ID, whose setter calls Reset and sizes slots by the array
        /// container kind.
        /// </summary>
        public ImGearCapArray(ImGearCapabilities capabilityId)
        {
            ResetInternal();	
            ID = capabilityId;      
        }

        public object this[int index]
        {
            set { SetValue(index, value); }
            get { return GetValue(index); }
        }

        public int Count
        {
            get { return Count_; }
        }

        public void Add(object value)
        {
            AddValueToArray(value);
        }

        /// <summary>
        /// Rebuilds an empty container with the item type mapped from ID, discarding every item.
        /// </summary>
        public void Clear()
        {
            Reset(ImGearCap.GetCorValueType(this.ID));
        }

        #region internal
    
        /// <summary>
        /// Header struct whose field offsets are looked up; ImGearCapEnumeration replaces it in
        /// ResetInternal.
        /// </summary>
        internal System.Type ConType = typeof(TW_ARRAY);
        
        internal ImGearCapArray(TW_CAPABILITY twCap)
        {
            CommonActions(twCap);	
        }

        internal ImGearCapArray()
        { }

        /// <summary>
        /// Setting the type only rewrites the 16-bit ItemType; existing slots keep their old size
        /// and bytes.
        /// </summary>
        internal override TwDefValType ValueType
        {
            set
            {
                System.Int16 ItemType = Convert.ToInt16(value);
                Marshal.WriteInt16(
                    GetMemberPtr(ConType, "ItemType"),
                    ItemType);
            }
            get
            {
                System.Int16 ItemType = Marshal.ReadInt16(GetMemberPtr(ConType, "ItemType"));
                return (TwDefValType)ItemType;
            }
        }

        internal override void ResetInternal()
        {
            mTwCapability.ConType = (ushort)ImGearContainerType.ARRAY;
        }

        internal override void Reset(TwDefValType type)
        {
            // free current container if exists
            if (mHContainerPtr != System.IntPtr.Zero)
            {
                // The old block is unlocked and freed before a header-only block replaces it, so
                // no items survive a Reset.
                bool invalid = GlobalUnlock(mTwCapability.hContainer);
                mHContainerPtr = IntPtr.Zero;
                Marshal.FreeHGlobal(mTwCapability.hContainer);
                mTwCapability.hContainer = IntPtr.Zero;
            }
            mTwCapability.hContainer = Marshal.AllocHGlobal(Marshal.SizeOf(ConType));
            mHContainerPtr = GlobalLock(mTwCapability.hContainer);
            if (mHContainerPtr == System.IntPtr.Zero)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
            }

            ValueType = type;
            Count_ = 0;
        }

        internal int Count_
        {
            get { return Marshal.ReadInt32(GetMemberPtr(ConType, "NumItems")); }
            set { Marshal.WriteInt32(GetMemberPtr(ConType, "NumItems"), value); }
        }

        internal object GetValue(int index)
        {
            return ReadValFromPtr(GetItemMemberPtr(index));
        }

        internal void SetValue(int index, object value)
        {
            WriteValIntoPtr(GetItemMemberPtr(index),value);
        }

        /// <summary>
        /// Example: a Uint16 array with 2 items grows to header size plus 3 × 2 bytes, and the
        /// value goes to index 2. ReAllocHGlobal may move the block, so it is relocked. Count_ is
        /// raised before the write because GetItemMemberPtr rejects an index equal to the old
        /// count.
        /// </summary>
        internal void AddValueToArray(object value)
        {
            int newCnt = Count_+1;

            bool invalid = GlobalUnlock(mTwCapability.hContainer);
            mHContainerPtr = IntPtr.Zero;
            int newSize = Marshal.SizeOf(ConType) + (GetValSize(ValueType) * newCnt);
            IntPtr tmp = Marshal.ReAllocHGlobal(mTwCapability.hContainer, new IntPtr(newSize));
            mTwCapability.hContainer = tmp;

            mHContainerPtr = GlobalLock(mTwCapability.hContainer);
            if (mHContainerPtr == System.IntPtr.Zero)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
            }
            Count_ = newCnt;

            WriteValIntoPtr(GetItemMemberPtr(Count_-1), value);
        }

        /// <summary>
        /// Valid indexes are 0 to Count_ − 1; index 2 of a Uint16 array lies at ItemList + 4.
        /// </summary>
        private IntPtr GetItemMemberPtr(int index)
        {
            if (index < 0 || index >= Count_)
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidIndex);
            }
            return new IntPtr(GetMemberPtr(ConType, "ItemList").ToInt64()+(GetValSize(ValueType) * index));
        }
        #endregion	
        
    }
}
