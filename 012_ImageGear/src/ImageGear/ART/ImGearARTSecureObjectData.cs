using System;
#if !MAC_AG_BUILD
using System.Xml.Serialization;
#endif // !MAC_AG_BUILD

namespace ImageGear.ART
{
	/// <summary>
	/// Secure base class for the custom data of the security aware ART objects
	/// (ImGearARTModel, ImGearARTPage and ImGearARTArea).
	/// </summary>
    public class ImGearARTSecureObjectData : ICloneable
    {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ImGearARTSecureObjectData()
        {
        }

		#region public methods

        /// <summary>
		/// returns a string representation of the secure data.
		/// </summary>
		/// <returns>a string representation of the secure data.</returns>
		public virtual string GetSerializationString()
		{
			return null;
		}
		#endregion

		#region interface ICloneable
		/// <summary>
		/// Creates and returns a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
        public virtual object Clone()
		{
			return null;
		}
		#endregion
	} // end of class ImGearARTSecureObjectData 
	// end of namespace ImageGear.ART
}
