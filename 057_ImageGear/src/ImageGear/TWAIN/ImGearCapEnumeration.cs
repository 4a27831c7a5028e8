/*
 * Extends the array container with current and default indexes. ResetInternal switches the header
 * struct to TW_ENUMERATION, so every inherited offset lookup and header size uses that struct.
 */
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    public sealed class ImGearCapEnumeration : ImGearCapArray
    {
        public ImGearCapEnumeration(ImGearCapabilities capabilityId)
        {
            ResetInternal();	
            ID = capabilityId;      
        }

        /// <summary>
        /// Both indexes live in the header. Their setters accept only 0 to Count − 1, so with no
        /// items every value is rejected. Reset does not write them, so set them after adding
        /// items.
        /// </summary>
        public int CurrentValueIndex
        {
            set
            {
                if (value < 0 || value >= Count_)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidIndex, TW_USERINTERFACE_DEF_CS.cwrongSeqInit_wMsg);
                }
                Marshal.WriteInt32(GetMemberPtr(ConType, "CurrentIndex"), value);
            }
            get { return Marshal.ReadInt32(GetMemberPtr(ConType,"CurrentIndex")); }
        }

        public int DefaultValueIndex
        {
            set
            {
                if (value < 0 || value >= Count_)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidIndex, TW_USERINTERFACE_DEF_CS.cwrongSeqInit_wMsg);
                }
                Marshal.WriteInt32(GetMemberPtr(ConType, "DefaultIndex"), value);
            }
            get { return Marshal.ReadInt32(GetMemberPtr(ConType, "DefaultIndex"));}
        }

        internal ImGearCapEnumeration(TW_CAPABILITY twCap)
            : base(twCap)
        { }

        internal override void ResetInternal()
        {
            ConType = typeof(TW_ENUMERATION);
            mTwCapability.ConType = (ushort)ImGearContainerType.ENUMERATION;
        }
    }
}
