/*
 * Static argument checks that report failure through ImGearException.ThrowError. Overloads without
 * a message forward an empty string, while Fail uses "Invalid Argument". The condition checks all
 * funnel into RequireTrue with code PARAMETER_HAS_INVALID_VALUE. RequireEqual calls value.Equals,
 * so a null value throws NullReferenceException before any check.
 */
using ImageGear.Core;

namespace Palettes {
	/// <exclude/>
	internal sealed class Guard
	{
		/// <summary>
		/// The private constructor prevents instantiation, since every member is static.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		private Guard() { }

	    #region Condition checks
		/// <exclude/>
		public static void RequireNotNull(object parameter) { RequireNotNull(parameter, string.Empty); }
		/// <exclude/>
		public static void RequireNotNull(object parameter, string message) { RequireTrue(parameter != null, message); }
		/// <exclude/>
		public static void RequireEqual(object value, object expected) { RequireEqual(value, expected, string.Empty); }
		/// <exclude/>
		public static void RequireEqual(object value, object expected, string message) { RequireTrue(value.Equals(expected), message); }
		/// <exclude/>
		public static void RequireTrue(bool condition) { RequireTrue(condition, string.Empty); }
		/// <exclude/>
		public static void RequireTrue(bool condition, string message)
		{
			// Only a false condition reaches ThrowError. A true condition returns without effect.
			if (!condition)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, message);
		}
		/// <exclude/>
		public static void Fail() {  Fail("Invalid Argument"); }
		/// <exclude/>
		public static void Fail(string message) { RequireTrue(false, message); }
		/// <exclude/>
		public static void ThrowNotImplemented2() { ThrowNotImplemented(string.Empty); }
		/// <exclude/>
		public static void ThrowNotImplemented2(string message) { ThrowNotImplemented(message); }
		/// <exclude/>
		public static void ThrowNotImplemented() { ThrowNotImplemented(string.Empty); }
		/// <exclude/>
		public static void ThrowNotImplemented(string message)
		{
			// Unlike the condition checks, this reports unconditionally and uses the
			// NOT_IMPLEMENTED_YET code.
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, message);
		}
	    #endregion Condition checks
	}
}
