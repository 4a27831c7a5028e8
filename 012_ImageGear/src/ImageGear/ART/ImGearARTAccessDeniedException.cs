/*
 * Exception raised with the access-denied error code when an access check fails. It carries the
 * rights that were required, the page involved and the object being accessed, so a handler can
 * report which check refused the call.
 */
using ImageGear.Core;

namespace ImageGear.ART
{
	public class ImGearARTAccessDeniedException: ImGearException
	{
		#region Public MTAG's

		public ImGearARTAccessRights RequiredAccessRights
		{
			get
			{
				return this.accessRights;
			}
			private set
			{
				this.accessRights = value;
			}
		}

		public ImGearARTPage ArtPage
		{
			get
			{
				return this.page;
			}
			private set
			{
				this.page = value;
			}
		}

		public object SecureObject
		{
			get
			{
				return this.secureObject;
			}
			private set
			{
				this.secureObject = value;
			}
		}
		#endregion

		#region Internal MTAG's

		/// <summary>
		/// Only code in this assembly can raise it, and the three values are fixed here because
		/// their setters are private.
		/// </summary>
		internal ImGearARTAccessDeniedException( ImGearARTAccessRights accessRights, ImGearARTPage page, object secureObject ) : base(ImGearErrorCodes.ART_EC_ACCESS_DENIED)
		{
			this.RequiredAccessRights = accessRights;
			this.ArtPage = page;
			this.SecureObject = secureObject;
		}
		#endregion

		#region Private Members
		private ImGearARTAccessRights accessRights;
		private ImGearARTPage page;
		private object secureObject;
		#endregion
	}
}
