/*
 * Wraps one metadata tree and links the tree back to its wrapper through UserData. The static
 * helpers split separated strings into arrays and join arrays back into strings.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Formats
{
	public class ImGearFormatMetadata
	{
		protected internal ImGearFormatMetadata(ImGearMetadataTree root)
		{
			this.Root_ = root;
			// The back link means each tree handed to a wrapper can reach that wrapper.
			this.Root_.UserData = this;
		}

		internal ImGearMetadataTree GetRootTree()
		{
			return this.Root_;
		}

		// The root tree under the names the metadata classes use for it.
		internal ImGearMetadataTree Tree
		{
			get { return this.Root_; }
		}

		internal ImGearMetadataTree I
		{
			get { return this.Root_; }
		}

		internal ImGearMetadataTree tree
		{
			get { return this.Root_; }
		}

		internal ImGearMetadataTree FormatNode
		{
			get { return this.Root_; }
		}

		internal ImGearMetadataTree Element
		{
			get { return this.Root_; }
		}

		internal ImGearMetadataTree _Parent
		{
			get { return this.Root_; }
		}

		protected internal static string[] StringToStringArray(string value, char separator)
		{
			string[] result = null;
			// An empty string gives null, not an array.
			if (value != null && value.Length > 0)
			{
				result = value.Split(new char[]
				{
					separator
				});
			}
			return result;
		}

		protected internal static string StringArrayToString(string[] value, char separator)
		{
			string result = null;
			// An empty array gives null and a null array throws; { "a", "b" } with ',' gives
			// "a,b".
			if (value.Length != 0)
			{
				result = string.Join(new string(separator, 1), value);
			}
			return result;
		}

		internal virtual ImGearFormatMetadata Duplicate()
		{
			// Unless overridden, duplicating raises INTERNAL_FAILURE.
			ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			return null;
		}

		protected internal ImGearMetadataTree Root_;
	}
}
