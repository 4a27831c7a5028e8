/*
 * Licence session: Open returns an FCB; Start and Stop; IsAllowed checks an integer feature.
 */
namespace A
{
	internal interface ILicenseSession
	{
		FCB Open();

		void Start();

		void Stop();

		bool IsAllowed(int feature);
	}
}
