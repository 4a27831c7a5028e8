/*
 * Keeps a name, an optional description and a four-part version set through its setters, and
 * builds one cached LicenseValidator from them on demand in TryGetProfile. Reset clears the cache
 * and those inputs but not Enabled.
 */
using System;

namespace Palettes
{
	internal class ProfileHolder
	{
		// Fields
		private LicenseValidator validator;
		private ( uint, uint, uint, uint )? componentVersion;
		private string name;
		private string description;
		private bool enabled;

		// Properties
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		// Methods
		internal void Reset()
		{
			this.validator = null;
			this.componentVersion = null;
			this.name = null;
			this.description = null;
		}

		public void SetName( string value )
		{
			this.name = value;
		}

		public void SetDescription( string value )
		{
			this.description = value;
		}

		internal void SetKey( uint major, uint minor, uint build, uint revision )
		{
			this.componentVersion = ( major, minor, build, revision );
		}

		public bool TryGetProfile( out LicenseValidator result )
		{
			// With a name and a version set, the first call builds the validator, and later calls
			// return the same one even after the setters change, until Reset.
			if ( (this.name != null) && (this.componentVersion != null) ) {
				if ( this.validator == null ) {
					this.validator = new LicenseValidator();
					var ( major, minor, build, revision ) = this.componentVersion.Value;
					this.validator.SetComponentVersion( major, minor, build, revision );
					this.validator.SetProductKey( this.name );
					if ( this.description != null ) {
						this.validator.SetOwnerName( this.description );
					}
				}
				result = this.validator;
				return true;
			}
			if ( this.validator == null ) {
				string defaultKey = Resources.ResourceStrings.Qe();
				this.validator = new LicenseValidator();
				this.validator.SetComponentVersion( 0, 0, 0, 0 );
				this.validator.SetProductKey( defaultKey );
				try {
					this.validator.SetLicenseCode( ErrorCode.B, 10 );
					this.validator.ValidatePendingKeys();
					this.componentVersion = ( 0, 0, 0, 0 );
					this.name = Resources.ResourceStrings.Qe();
				} catch ( Exception ) {
					this.validator = null;
				}
			}
			result = this.validator;
			return ( this.validator != null );
		}
	}
}
