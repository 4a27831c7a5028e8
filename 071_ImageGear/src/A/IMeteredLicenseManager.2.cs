/*
 * Declares the metered-licensing contract: get or create named packages, check and raise a
 * package's count, report an error code, and raise events when the max count grows or a check-in
 * interval elapses.
 */
namespace A {
	using System;
	using System.Management;

	using ImageGear.Core;

	internal interface IMeteredLicenseManager {
		ImageGear.Core.MeteredLicensingErrorCode ErrorCode { get; }

		event EventHandler<BDB> MaxCountIncremented;
		event EventHandler<CDB> CheckInIntervalElapsed;

		IBB GetPackage(string packageName);
		void CreatePackage(string packageName);
		bool IsIncrementExpired(string packageName, int count);

		void IncrementMaxCount(string packageName, int count);

		void Update();

	}
}
