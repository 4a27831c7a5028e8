namespace A
{
	using System;
	using ImageGear.Core;

	/// <summary>
	/// Connection to the licensing service: K fetches a feature's license and L does so in the
	/// background (reported by D); M reports usage and N does so in the background (reported by E).
	/// J is the last error and O cancels what is pending.
	/// </summary>
	internal interface NBB
	{
		event EventHandler<ZCB> D;

		event EventHandler<YCB> E;

		MeteredLicensingErrorCode J { get; }

		FBB K(string meteringId);

		void L(string meteringId);

		bool M(string meteringId, int count);

		void N(string meteringId, int count);

		void O();
	}
}
