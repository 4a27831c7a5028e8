/*
 * Carries a warning code and description and delivers new warnings to one static ImGearAddWarning
 * callback. D and Warn both forward to Raise. Raise builds a warning and invokes the callback only
 * when one is set; otherwise the warning is dropped. The callback is process-wide, so setting
 * AddWarning replaces any earlier handler.
 */
namespace ImageGear.Core
{
	/// <include file='ImGearOnline.xml' path='doc/members/member[@name="T_ImageGear_Core_ImGearWarning"]/*' />
	public sealed class ImGearWarning
	{
		
		[System.Runtime.CompilerServices.SpecialName]
		public ImGearErrorCodes ErrorCode
		{
			get
			{
				return _errorCode;
			}
			set
			{
				_errorCode = value;
			}
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		public static ImGearAddWarning AddWarning
		{
			get
			{
				return _addWarning;
			}
			set
			{
				_addWarning = value;
			}
		}

		internal ImGearWarning(ImGearErrorCodes errorCode, string description)
		{
			_errorCode = errorCode;
			_description = description;
		}

		/// <summary>Raise, under the short name most callers use.</summary>
		internal static void D(ImGearErrorCodes errorCode, string description)
		{
			Raise(errorCode, description);
		}

		/// <summary>Raise, under the name the vector code (028) uses.</summary>
		internal static void Warn(ImGearErrorCodes errorCode, string description)
		{
			Raise(errorCode, description);
		}

		internal static void Raise(ImGearErrorCodes errorCode, string description)
		{
			if (_addWarning != null)
			{
				_addWarning(new ImGearWarning(errorCode, description));
			}
		}

		private ImGearErrorCodes _errorCode;

		private string _description;

		private static ImGearAddWarning _addWarning;
	}
}
