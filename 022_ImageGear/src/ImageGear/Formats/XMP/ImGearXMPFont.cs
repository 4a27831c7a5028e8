using ImageGear.Formats.Internal;
using System.Collections.Generic;
using StructureField = A.StructureField;






namespace ImageGear.Formats.XMP
{
	/// <summary>
	/// Represents an XMP structure value containing single value type property name as "stFont:fontName", "stFont:fontFamily"
	/// "stFont:fontFace", "stFont:fontType", "stFont:versionString", "stFont:composite"
	/// "stFont:fontFileName" and child font files 
	/// </summary>
	/// <remarks>
	/// <para>This class represents the type <code>Font</code> which is a structure property.  
	/// The structure would be a stored in the namespace URI is "http:ns.adobe.com/xap/1.0/sType/Font#" suggested 
	/// prefix is stFnt".
	/// </para>
	/// </remarks>
	public class ImGearXMPFont : ImGearXMPStructure
	{
		#region Public API

		internal const string FONT_STRUCTURE_NAMESPACE = /*http:ns.adobe.com/xap/1.0/sType/Font#*/ "http:ns.adobe.com/xap/1.0/sType/Font#";
		internal const string FONT_STRUCTURE_SUGGESTED_PREFIX = /*stFnt*/ "stFnt";

		public ImGearXMPFont()
		{
		}

		internal ImGearXMPFont(StructureField[] properties)
			: base(properties)
		{
		}

		#region Public Properties

		public ImGearXMPString FontName
		{
			get
			{
				return mFontName;
			}
			set
			{
				mFontName = value;
			}
		}

		public ImGearXMPString FontFamily
		{
			get
			{
				return mFontFamily;
			}
			set
			{
				mFontFamily = value;
			}
		}

		public ImGearXMPString FontFace
		{
			get
			{
				return mFontFace;
			}
			set
			{
				mFontFace = value;
			}
		}

		public ImGearXMPString FontType
		{
			get
			{
				return mFontType;
			}
			set
			{
				mFontType = value;
			}
		}

		public ImGearXMPString VersionString
		{
			get
			{
				return mVersionString;
			}
			set
			{
				mVersionString = value;
			}
		}

		public ImGearXMPBoolean Composite
		{
			get
			{
				return mComposite;
			}
			set
			{
				mComposite = value;
			}
		}

		public ImGearXMPString FontFileName
		{
			get
			{
				return mFontFileName;
			}
			set
			{
				mFontFileName = value;
			}
		}

		public ImGearXMPSeq<ImGearXMPString> ChildFontFiles
		{
			get
			{
				return mChildFontFiles;
			}
			set
			{
				mChildFontFiles = value;
			}
		}

		#endregion
		#endregion

		#region Non-Public Members

		// This method is to set the structure ,reading the 
		// property name first 
		internal override void SetValue(string value)
		{
		}

		// This method gets all the individual properties(qualifiers)
		// of all possible single value(value not structure or string) type
		// namely qualifier name, value pair.
		internal override void AssignFields(StructureField[] value)
		{
			for (int i = 0; i < value.Length; ++i)
			{
				string name = value[i].Property;
                // The hash selects a case and the name test inside confirms it. Unknown names are
                // skipped, and later duplicates overwrite earlier ones.
                uint hash = SimplifiedMetadata.StringHash.ComputeHash(name);
                #region switch(name)
                switch (hash)
                {
                    case 1500059187U: // case FONT_NAME:
                        {
                            if (name == StringTable.Get(250))
                            {
                                FontName = ImGearXMPString.Create(value[i].Value);
                            }//FONT_NAME

                            break;
                        }

                    case 2547825056U: // case FONT_FAMILY
                        {
                            if (name == StringTable.Get(267))
                            {
                                FontFamily = ImGearXMPString.Create(value[i].Value);
                            }//FONT_FAMILY

                            break;
                        }

                    case 2605667985U: // case FONT_FACE
                        {
                            if (name == StringTable.Get(288))
                            {
                                FontFace = ImGearXMPString.Create(value[i].Value);
                            }//FONT_FACE

                            break;
                        }

                    case 2492762040U: // case FONT_TYPE
                        {
                            if (name == StringTable.Get(305))
                            {
                                FontType = ImGearXMPString.Create(value[i].Value);
                            }//FONT_TYPE

                            break;
                        }

                    case 126303010U: // case VERSIONSTRING
                        {
                            if (name == StringTable.Get(322))
                            {
                                VersionString = ImGearXMPString.Create(value[i].Value);
                            }//VERSIONSTRING

                            break;
                        }                 

                    case 804491188U: // case COMPOSITE
                        {
                            if (name == StringTable.Get(349))
                            {
                                // A value other than "true" or "false" in any case leaves
                                // Composite null.
                                Composite = ImGearXMPBoolean.Create(value[i].Value);
                            }//COMPOSITE

                            break;
                        }

                    case 429455685U: // case FONT_FILENAME
                        {
                            if (name == StringTable.Get(368))
                            {
                                FontFileName = ImGearXMPString.Create(value[i].Value);
                            }//FONT_FILENAME

                            break;
                        }

                    case 2268925591U: // case CHILD_FONT_FILES
                        {
                            if (name == StringTable.Get(393))
                            {
                                // The sequence is built from the property's single string value,
                                // and GetProperties writes it back through ToString.
                                ChildFontFiles = ImGearXMPSeq<ImGearXMPString>.FromString(value[i].Value);
                            }//CHILD_FONT_FILES

                            break;
                        }
                }
                #endregion switch(name)
			}

		}

		//creates and returns an array of StructureField of all possible single value
		//type(value not structure or string) qualifier name, value pair
		//coming from this structure
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();

			if (FontName != null)
			{
				list.Add(new StructureField(StringTable.Get(250), FontName.Value.ToString()));
			}

			if (FontFamily != null)
			{
				list.Add(new StructureField(StringTable.Get(267), FontFamily.Value.ToString()));
			}
			if (FontFace != null)
			{
				list.Add(new StructureField(StringTable.Get(288), FontFace.Value.ToString()));
			}
			if (FontType != null)
			{
				list.Add(new StructureField(StringTable.Get(305), FontType.Value.ToString()));
			}
			if (VersionString != null)
			{
				list.Add(new StructureField(StringTable.Get(322), VersionString.Value.ToString()));
			}
			if (Composite != null)
			{
				// bool.ToString writes "True" or "False", and Create reads either back.
				list.Add(new StructureField(StringTable.Get(349), Composite.Value.ToString()));
			}
			if (FontFileName != null)
			{
				list.Add(new StructureField(StringTable.Get(368), FontFileName.Value.ToString()));
			}
			if (ChildFontFiles != null)
			{
				list.Add(new StructureField(StringTable.Get(393), ChildFontFiles.ToString()));
			}

			if (list.Count > 0)
			{
				return list.ToArray();
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region Private Members
		ImGearXMPString mFontName;
		ImGearXMPString mFontFamily;
		ImGearXMPString mFontFace;
		ImGearXMPString mFontType;
		ImGearXMPString mVersionString;
		ImGearXMPBoolean mComposite;
		ImGearXMPString mFontFileName;
		ImGearXMPSeq<ImGearXMPString> mChildFontFiles;
		#endregion
	}
}
