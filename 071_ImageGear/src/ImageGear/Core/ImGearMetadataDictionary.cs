/*
 * Resolves metadata tag records per format by checking runtime-added custom dictionaries before
 * the built-in ones, and falls back to a placeholder record when neither has the tag. AddRecord
 * and Reset maintain the shared static custom list that LookUp and AddRecord both scan.
 */
using System.Collections;
using ImageGear.Formats;
using App.ByteConversion;
using HistoryActions;
using Palettes;

namespace ImageGear.Core
{
	public class ImGearMetadataDictionary
	{
	/***** private *****/
		
		private ImGearMetadataDictionary()
		{
		}

		/// <summary>
		/// Runs the initializer once, before any static member is first used.
		/// </summary>
		static ImGearMetadataDictionary ()
		{
			MetadataDictionaryInitializer.Initialize();
		}

       
		internal static MetadataDictionaryBase[] BuiltInFormats;

		internal static ArrayList CustomFormats;

		public static IImGearMetadataDictRecord LookUp(ImGearMetadataFormats format, int tag) {
      IImGearMetadataDictRecord r; 			
			// Custom dictionaries are searched first, so a record added for a format and tag takes
			// precedence over a built-in one.
			if(CustomFormats!=null && CustomFormats.Count>0) {
				for(int i=0; i<CustomFormats.Count; ++i) {
					ListMetadataDict ssl = (ListMetadataDict)CustomFormats[i];
					if(ssl.m_format==format) {
						r = ssl.Lookup(tag);
						if(r!=null) {
							return r;
						}
					}
				}
			}
			MetadataDictionaryBase ssk = null;
			if(BuiltInFormats!=null) {
				// Only the first built-in dictionary matching the format is consulted.
				foreach(MetadataDictionaryBase sk in BuiltInFormats) {
					if(sk.m_format==format) {
						ssk = sk;
						break;
					}
				}
			}
			if(ssk!=null) {
				r = ssk.Lookup(tag);
				if(r!=null) {
					return r;
				}
			}
			// Unknown tags get a tag-0 record instead of null.
			return (IImGearMetadataDictRecord) new ImGearCommonMetadataDictRecord(0, Resources.ResourceStrings.aV());
		}

		public static void AddRecord(ImGearMetadataFormats format, IImGearMetadataDictRecord record) {
			// While CustomFormats is null, the record is not stored.
			if(CustomFormats!=null) {
				for(int i=0; i<CustomFormats.Count; ++i) {
					ListMetadataDict t = (ListMetadataDict)CustomFormats[i];
					if(t.m_format==format) {
						t.Add(record);
						return;
					}
				}
				ListMetadataDict cxq = new ListMetadataDict(format, format.ToString());
				cxq.Add(record);
				CustomFormats.Add(cxq);
			}
		}

		public static void Reset() {
			// Discards every custom record.
			CustomFormats = new ArrayList();
		}

		internal static string GetFormatName(ImGearMetadataFormats k) {
			if(BuiltInFormats!=null) {
				foreach(MetadataDictionaryBase n in BuiltInFormats) {
					// The first matching built-in name wins.
					if(n.m_format==k) {
						return n.m_name;
					}
				}
			}
			return Resources.ResourceStrings.aV();
		}
	}
}
