/*
 * Metered licensing by feature name: get and release features, and consume counts, where
 * TryConsume returns a bool and Consume returns nothing. It also offers Flush, request and
 * completion events, and LastError.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal interface IMeteredLicenseManager
	{
		MeteredLicensingErrorCode LastError { get; }

		event EventHandler<YCB> Requested;

		event EventHandler<ZCB> Completed;

		FBB GetFeature(string name);

		void Release(string name);

		bool TryConsume(string name, int count);

		void Consume(string name, int count);

		void Flush();
	}
}
