/*
 * Static licensing entry points that keep all state in one shared ProfileHolder. The public
 * setters pass a solution name, four key words and a license string to the holder. GetStatus
 * reports Licensed whenever the holder yields a profile. The internal gates return a page
 * unchanged when a profile exists or the holder is Enabled; otherwise they pass it to
 * App.ByteConversion.W. CheckFeature locks the holder, sets a feature code on the profile and
 * returns the profile's validation result.
 */
using System.Text;
using HistoryActions;

namespace ImageGear.Core
{
	/// <include file='ImGearOnline.xml' path='doc/members/member[@name="T_ImageGear_Core_ImGearLicense"]/*' />
	public sealed partial class ImGearLicense
	{
		/// <summary>
		/// Numeric values are fixed: Licensed is 1 and Evaluation is 0.
		/// </summary>
		public enum ImGearLicenseStatus
		{
			Licensed = 1,
			Evaluation = 0
		}

		
		public ImGearLicense()
		{
			
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_SetSolutionName"]/*' />
		public static void SetSolutionName(string solutionName)
		{
			profileHolder.SetName(solutionName);
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_SetSolutionKey"]/*' />
		public static void SetSolutionKey(long key1, long key2, long key3, long key4)
		{
			// Each long is split into its bytes, and the first four are read back as a uint. On a
			// little-endian machine this keeps the low 32 bits; for example, 0x100000005 becomes
			// 5.
			uint key5 = System.BitConverter.ToUInt32(System.BitConverter.GetBytes(key1), 0);
			uint key6 = System.BitConverter.ToUInt32(System.BitConverter.GetBytes(key2), 0);
			uint key7 = System.BitConverter.ToUInt32(System.BitConverter.GetBytes(key3), 0);
			uint key8 = System.BitConverter.ToUInt32(System.BitConverter.GetBytes(key4), 0);
			profileHolder.SetKey(key5, key6, key7, key8);
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_SetLicenseKey"]/*' />
		public static void SetLicenseKey(string licenseKey)
		{
			profileHolder.SetDescription(licenseKey);
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_SetOEMLicenseKey"]/*' />
		public static void SetOEMLicenseKey(string licenseKey)
		{
			// Stores the key the same way SetLicenseKey does.
			profileHolder.SetDescription(licenseKey);
		}


		internal static void SetEvaluationMode(bool internalCheck)
		{
			// When Enabled is true, RequirePageLicense and RequireLicensedOperation return pages
			// unchanged even without a profile.
			profileHolder.Enabled = internalCheck;
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_GetStatus"]/*' />
		public static ImGearLicenseStatus GetStatus()
		{
			// RequireFeature runs first, so when a profile exists and the feature check fails,
			// GetStatus throws instead of returning a status.
			RequireFeature(Palettes.ErrorCode.B, Resources.ResourceStrings.ar());
			Palettes.LicenseValidator license;
			return profileHolder.TryGetProfile(out license) ? ImGearLicenseStatus.Licensed : ImGearLicenseStatus.Evaluation;
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearLicense_Reset"]/*' />
		public static void Reset()
		{
			profileHolder.Reset();
		}

		internal static ImGearPage RequirePageLicense(ImGearPage page)
		{
			Palettes.LicenseValidator license;

			if (profileHolder.TryGetProfile(out license) || profileHolder.Enabled)
			{
				return page;
			}

			// Without a profile or Enabled, a non-raster page is refused with NOT_LICENSED, and
			// only raster pages continue.
			var rasterPage = page as ImGearRasterPage;
			if (rasterPage == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, Resources.ResourceStrings.pu());
				return null;
			}

			// The raster page is passed to W.a, and that call's result is returned in place of the
			// original page.
			return App.ByteConversion.W.a(rasterPage);
		}

		internal static TPage RequireLicensedOperation<TPage>(TPage page, App.ByteConversion.IPageProvider<TPage> opt) where TPage : ImGearPage
		{
			Palettes.LicenseValidator license;
			if (profileHolder.TryGetProfile(out license) || profileHolder.Enabled)
			{
				return page;
			}

			// Without a profile or Enabled, the page and the provider go to W.A, and its result is
			// returned.
			return App.ByteConversion.W.A(page, opt);
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal static bool IsLicensed()
		{
			Palettes.LicenseValidator license;
			// Returns true exactly when the holder yields no profile.
			return !profileHolder.TryGetProfile(out license);
		}

		internal static void RequireFeature(Palettes.ErrorCode featureCode, string feature)
		{
			if (!CheckFeature(featureCode))
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, Resources.ResourceStrings.pV() + feature + Resources.ResourceStrings.pv());
			}
		}

		internal static bool CheckFeature(Palettes.ErrorCode featureCode)
		{
			// The lock keeps the set-code and validate calls on the shared profile together, so
			// concurrent checks cannot interleave them.
			lock (profileHolder)
			{
				if (profileHolder.TryGetProfile(out var license))
				{
					license.SetLicenseCode(featureCode, 10);
					return license.ValidatePendingKeys();
				}
				// With no profile, every feature check passes.
				return true;
			}
		}

		/// <summary>
		/// A single holder, created at type initialization and shared by all static members of this
		/// class.
		/// </summary>
		private static Palettes.ProfileHolder profileHolder = new Palettes.ProfileHolder();
		internal static bool evaluationOverride = false;
    }
}
