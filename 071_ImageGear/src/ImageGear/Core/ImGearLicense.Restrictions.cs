using System.Drawing;

namespace ImageGear.Core
{
	// The licence checks the page display and the metadata classes call. A licence feature has the same number as
	// the validator's feature code. Without a licence profile the feature checks pass, as RequireFeature does, and
	// what the display draws is marked instead.
	public sealed partial class ImGearLicense
	{
		private static bool nonCommercialVersion;

		/// <summary>Requires the feature for the component; throws NOT_LICENSED when the licence profile does not allow it.</summary>
		internal static void LockLicense(ImGearLicenseFeature feature, string component)
		{
			RequireFeature((Palettes.ErrorCode)(int)feature, component);
		}

		/// <summary>Requires the feature for the component; throws NOT_LICENSED when the licence profile does not allow it.</summary>
		internal static void CheckFeature(ImGearLicenseFeature feature, string component)
		{
			RequireFeature((Palettes.ErrorCode)(int)feature, component);
		}

		/// <summary>Whether the display runs as the non-commercial version.</summary>
		internal static void NonCommercialVersion(bool value)
		{
			nonCommercialVersion = value;
		}

		/// <summary>
		/// Marks what the display drew in the rectangle when there is no licence profile and evaluation mode is not
		/// set: the rectangle is crossed from corner to corner, as an unlicensed page is when it is saved.
		/// </summary>
		internal static void CheckRestrictions(A.MBB device, IImGearRectangle rect, ImGearOrientationModes orientation)
		{
			Palettes.LicenseValidator license;
			if (profileHolder.TryGetProfile(out license) || profileHolder.Enabled || device == null || rect == null || rect.IsEmpty())
			{
				return;
			}
			Graphics graphics = device.Z();
			if (graphics == null)
			{
				return;
			}
			using (Pen pen = new Pen(Color.Black, 1))
			{
				graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Bottom);
				graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Top);
			}
		}
	}
}
