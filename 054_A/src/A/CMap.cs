/*
 * Maps character codes, given as byte sequences, to Unicode strings and to CIDs. GetCodeFromArray
 * packs 1 or 2 bytes big-endian into an int that keys the single- or double-byte tables, which
 * AddMapping fills and Lookup reads. In identity mode Lookup returns the code itself as a char.
 * ToCid first requires a codespace match, then tries exact Unicode-to-CID entries before the CID
 * ranges. UseCmap merges another map's codespaces and byte mappings, but not its CID data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace A
{
	internal class CMap
	{
		private int wMode;
		private string name;
		private string version;
		private int type;
		private string registry;
		private string ordering;
		private int supplement;
		private bool isIdentity;
		private List<CodespaceRange> codespaceRanges = new List<CodespaceRange>();
		private Dictionary<int, string> singleByteMappings = new Dictionary<int, string>();
		private Dictionary<int, string> doubleByteMappings = new Dictionary<int, string>();
		private Dictionary<int, string> cidToUnicode = new Dictionary<int, string>();
		private Dictionary<string, int> unicodeToCid = new Dictionary<string, int>();
		private List<CidRange> cidRanges = new List<CidRange>();
		private static String trackedUnicode = CVC.B( 17484 );
		/// <summary>
		/// Code of the most recent AddMapping whose string equals trackedUnicode; stays -1 until
		/// such a mapping is added.
		/// </summary>
		private int trackedCode = -1;
		public CMap()
		{
			this.IsIdentity = false;
		}

		public CMap( String codeSpace )
		{
			// Any other codeSpace leaves IsIdentity at its default false.
			if (codeSpace == CVC.B( 27624 ))
				this.IsIdentity = true;
		}

		public int WMode
		{
			get { return this.wMode; }
			set { this.wMode = value; }
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public string Version
		{
			get { return this.version; }
			set { this.version = value; }
		}

		public int Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public string Registry
		{
			get { return this.registry; }
			set { this.registry = value; }
		}

		public string Ordering
		{
			get { return this.ordering; }
			set { this.ordering = value; }
		}

		public int Supplement
		{
			get { return this.supplement; }
			set { this.supplement = value; }
		}

		public bool IsIdentity
		{
			get { return this.isIdentity; }
			set { this.isIdentity = value; }
		}

		public string Lookup( byte[] code, int offset, int length )
		{
			return Lookup( GetCodeFromArray( code, offset, length ), length );
		}

		public String Lookup( int code, int length )
		{
			string retval = null;
			if (IsIdentity)
			{
				// Identity mode ignores length and the tables; for example, code 0x4E2D becomes a
				// one-char string.
				retval = "" + (char)code;
			}
			else
			{
				if (length == 1)
				{
					// A code missing from the table makes the indexer throw KeyNotFoundException;
					// a length other than 1 or 2 returns null.
					retval = singleByteMappings[code];
				}
				else if (length == 2)
				{
					retval = doubleByteMappings[code];
				}
			}
			return retval;
		}

		public string ToUnicode( int cid )
		{
			// Exact CID entries win; otherwise the first range in insertion order that covers cid
			// supplies a single char.
			if (this.cidToUnicode.ContainsKey( cid ))
			{
				return cidToUnicode[cid];
			}
			else
			{
				foreach (CidRange map in cidRanges)
				{
					int mappedValue = map.Unmap( cid );
					if (mappedValue != -1)
					{
						return "" + (char)mappedValue;
					}
				}
			}
			return null;
		}

		public int ToCid( byte[] code, int offset, int length )
		{
			// With no codespace ranges this is always false, so ToCid returns -1.
			if (IsInCodespaceRange( code, offset, length ))
			{
				int cid = GetCodeFromArray( code, offset, length );
				StringBuilder builder = new StringBuilder();
				// The code becomes one char, truncated to 16 bits; for example, bytes {0x00,0x41}
				// give 0x41, so the key is "A".
				builder.Append( (char)cid );
				if (this.unicodeToCid.ContainsKey( builder.ToString() ))
				{
					return unicodeToCid[builder.ToString()];
				}
				foreach (CidRange map in cidRanges)
				{
					int mappedValue = map.Map( (char)cid );
					if (mappedValue != -1)
					{
						return mappedValue;
					}
				}
				return -1;
			}
			else
			{
				return -1;
			}
		}

		private int GetCodeFromArray( byte[] code, int offset, int length )
		{
			int retval = 0;
			for (int i = 0; i < length; i++)
			{
				retval <<= 8;
				// Adding 256 and taking the remainder leaves a byte's 0..255 value unchanged; for
				// example, {0x12,0x34} gives 0x1234 = 4660.
				retval |= (int)((code[offset + i] + 256) % 256);
			}
			return retval;
		}

		public void AddMapping( byte[] codes, string unicode )
		{
			int len = codes.Length;
			int value = GetCodeFromArray( codes, 0, len );
			if (trackedUnicode.Equals( unicode ))
			{
				trackedCode = value;
			}
			if (len == 1)
			{
				// Dictionary.Add throws ArgumentException if this code is already mapped.
				singleByteMappings.Add( value, unicode );
			}
			else if (len == 2)
			{
				doubleByteMappings.Add( value, unicode );
			}
			else
			{
				throw new IOException( CVC.B( 27531 ) + codes.Length );
			}
		}

		public void AddCidMapping( int cid, String unicode )
		{
			// Duplicate cid or unicode throws, and a failure on the reverse entry leaves the
			// forward entry already added.
			cidToUnicode.Add( cid, unicode );
			unicodeToCid.Add( unicode, cid );
		}

		public void AddCidRange( char rangeStart, char rangeEnd, int startCid )
		{
			cidRanges.Add( new CidRange( rangeStart, rangeEnd, startCid ) );
		}

		public void AddCodespaceRange( CodespaceRange range )
		{
			codespaceRanges.Add( range );
		}

		public void UseCmap( CMap other )
		{
			codespaceRanges.AddRange( other.codespaceRanges );
			foreach (int code in other.singleByteMappings.Keys)
			{
				// Codes already present here make Add throw.
				singleByteMappings.Add( code, other.singleByteMappings[code] );
			}
			foreach (int code in other.doubleByteMappings.Keys)
			{
				doubleByteMappings.Add( code, other.doubleByteMappings[code] );
			}
		}

		public bool IsInCodespaceRange( byte[] code )
		{
			return IsInCodespaceRange( code, 0, code.Length );
		}

		public bool IsInCodespaceRange( byte[] code, int offset, int length )
		{
			foreach (CodespaceRange range in codespaceRanges)
			{
				// Null entries are skipped.
				if (range != null && range.Matches( code, offset, length ))
				{
					return true;
				}
			}
			return false;
		}
	}
}
