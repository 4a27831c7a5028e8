using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Progression orders.
	/// </summary>
	public enum ImGearJPEG2KProgressionOrders
	{
		/// <summary>
		/// Sets a Layer-Resolution-Component-Position progressive mode.
		/// </summary>
		LRCP,

		/// <summary>
		/// Sets a Resolution-Layer-Component-Position progressive mode.
		/// </summary>
		RLCP,

		/// <summary>
		/// Sets a Resolution-Position-Component-Layer progressive mode.
		/// </summary>
		RPCL,

		/// <summary>
		/// Sets a Position-Component-Resolution-Layer progressive mode.
		/// </summary>
		PCRL,

		/// <summary>
		/// Sets a Component-Position-Resolution-Layer progressive mode.
		/// </summary>
		CPRL,
	}

}
