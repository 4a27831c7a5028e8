/*
 * Classifies a seekable stream as a Word, Excel or PowerPoint file, possibly flagged as encrypted,
 * by walking a fixed tree of detector nodes. DetectFormat reads a header sample from the start and
 * a trailer sample from the end. It passes both buffers and the stream to the root node. Each node
 * tests its own condition and, if it holds, asks its children in order and keeps the first
 * non-None answer. Leaf tests match byte signatures in the samples, run a compound-file check on
 * the stream, or open the stream as a package and inspect part content types. IsFormat turns the
 * resulting flags into a yes/no answer and records encryption on the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;


namespace A
{
	internal static class OfficeFormatDetector
	{
		/// <summary>
		/// Streams of this many bytes or fewer are never classified, and the header read must also
		/// return more than this.
		/// </summary>
		private const int MinimumLength = 2048;

		/// <summary>
		/// Upper bound on both sample buffers; shorter streams are sampled whole.
		/// </summary>
		private const int SampleLength = 4736;

		internal static OfficeFormatDetector.OfficeFormat DetectFormat(Stream stream)
		{
			OfficeFormatDetector.OfficeFormat result = OfficeFormatDetector.OfficeFormat.None;
			long length = stream.Length;
			// Rewinds so the header read starts at byte 0; the stream must support Length,
			// Position and Seek.
			stream.Position = 0L;
			if (length > MinimumLength)
			{
				// Example: length 3000 gives 3000-byte samples, and seeking -3000 from the end
				// lands on byte 0, so the trailer repeats the header; length 10000 gives 4736-byte
				// samples, with the trailer covering bytes 5264 to 9999.
				int sampleLength = (int)Math.Min(length, SampleLength);
				byte[] header = new byte[sampleLength];
				// A read returning 2048 bytes or fewer leaves the result None; the stream position
				// is left wherever the last read or node put it.
				if (stream.Read(header, 0, header.Length) > MinimumLength)
				{
					byte[] trailer = new byte[sampleLength];
					stream.Seek(-(long)sampleLength, SeekOrigin.End);
					stream.Read(trailer, 0, trailer.Length);
					result = OfficeFormatDetector.Root.Detect(header, trailer, stream);
				}
			}
			return result;
		}

		internal static bool IsFormat(VDB document, OfficeFormatDetector.OfficeFormat format)
		{
			bool result = false;
			OfficeFormatDetector.OfficeFormat detected = OfficeFormatDetector.DetectFormat(document.FB);
			// Exactly Office|Encrypted (value 257) means an encrypted file whose application was
			// not identified, so it is flagged but reported as not matching.
			if (detected == (OfficeFormatDetector.OfficeFormat.Office | OfficeFormatDetector.OfficeFormat.Encrypted))
			{
				document.O["HasPassword"] = true;
				result = false;
			}
			else if ((detected & OfficeFormatDetector.OfficeFormat.Office) == OfficeFormatDetector.OfficeFormat.Office && (detected & format) == format)
			{
				// Reached when the Office bit and every bit of format are set; e.g. detected 259
				// (Office|Word|Encrypted) with format Word passes and flags the password, and
				// format None passes for any Office result.
				if ((detected & OfficeFormatDetector.OfficeFormat.Encrypted) == OfficeFormatDetector.OfficeFormat.Encrypted)
				{
					document.O["HasPassword"] = true;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Children are tried in array order and the first non-None answer wins, so array order
		/// sets priority between overlapping tests.
		/// </summary>
		private static OfficeFormatDetector.FormatNode CreateRoot()
		{
			OfficeFormatDetector.FormatNode[] noChildren = new OfficeFormatDetector.FormatNode[0];
			OfficeFormatDetector.OfficeFormat office = OfficeFormatDetector.OfficeFormat.Office;
			OfficeFormatDetector.OfficeFormat word = office | OfficeFormatDetector.OfficeFormat.Word;
			OfficeFormatDetector.OfficeFormat excel = office | OfficeFormatDetector.OfficeFormat.Excel;
			OfficeFormatDetector.OfficeFormat powerPoint = office | OfficeFormatDetector.OfficeFormat.PowerPoint;
			OfficeFormatDetector.OfficeFormat encrypted = OfficeFormatDetector.OfficeFormat.Encrypted;

			// Searches the header from byte 512; the encrypted child comes first, and each
			// application node has an encrypted child searched from byte 0 that upgrades it. Since
			// this node returns plain Office when no child matches, a match here stops
			// compoundFile from trying its own DocumentCheckNodes.
			OfficeFormatDetector.FormatNode compoundStreams = new OfficeFormatDetector.SearchSignatureNode(new OfficeFormatDetector.FormatNode[]
			{
				new OfficeFormatDetector.SearchSignatureNode(noChildren, office | encrypted, KOC.B(10211), Encoding.Unicode.GetBytes(KOC.B(10254)), 550),
				new OfficeFormatDetector.SearchSignatureNode(new OfficeFormatDetector.FormatNode[]
				{
					new OfficeFormatDetector.SearchSignatureNode(noChildren, word | encrypted, KOC.B(10287), Encoding.Unicode.GetBytes(KOC.B(10322)), 0)
				}, word, KOC.B(10405), Encoding.Unicode.GetBytes(KOC.B(10418)), 550),
				new OfficeFormatDetector.SearchSignatureNode(new OfficeFormatDetector.FormatNode[]
				{
					new OfficeFormatDetector.SearchSignatureNode(noChildren, excel | encrypted, KOC.B(10443), Encoding.Unicode.GetBytes(KOC.B(10322)), 0)
				}, excel, KOC.B(10480), Encoding.Unicode.GetBytes(KOC.B(8658)), 550),
				new OfficeFormatDetector.SearchSignatureNode(new OfficeFormatDetector.FormatNode[]
				{
					new OfficeFormatDetector.SearchSignatureNode(noChildren, powerPoint | encrypted, KOC.B(10495), Encoding.Unicode.GetBytes(KOC.B(10322)), 0)
				}, powerPoint, KOC.B(10542), Encoding.Unicode.GetBytes(KOC.B(10567)), 550),
				new OfficeFormatDetector.DocumentCheckNode(noChildren, word, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.A),
				new OfficeFormatDetector.DocumentCheckNode(noChildren, excel, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.C),
				new OfficeFormatDetector.DocumentCheckNode(noChildren, powerPoint, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.B)
			}, office, KOC.B(10647), Encoding.Unicode.GetBytes(KOC.B(10730)), 512);

			// Matches the eight bytes at header offset 0 or anywhere in the trailer; its
			// DocumentCheckNodes run only when compoundStreams returned None.
			OfficeFormatDetector.FormatNode compoundFile = new OfficeFormatDetector.SignatureNode(new OfficeFormatDetector.FormatNode[]
			{
				compoundStreams,
				new OfficeFormatDetector.DocumentCheckNode(noChildren, word, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.A),
				new OfficeFormatDetector.DocumentCheckNode(noChildren, excel, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.C),
				new OfficeFormatDetector.DocumentCheckNode(noChildren, powerPoint, KOC.B(10606), OfficeFormatHandler.OfficeDocumentKind.B)
			}, office, KOC.B(10751), new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }, 0);

			// If the signature matches but no part content type does, the result is Office alone,
			// which IsFormat accepts only for format None or Office.
			OfficeFormatDetector.FormatNode package = new OfficeFormatDetector.SignatureNode(new OfficeFormatDetector.FormatNode[]
			{
				new OfficeFormatDetector.PackageContentTypeNode(noChildren, word, KOC.B(10836), KOC.B(10853)),
				new OfficeFormatDetector.PackageContentTypeNode(noChildren, excel, KOC.B(10978), KOC.B(10997)),
				new OfficeFormatDetector.PackageContentTypeNode(noChildren, powerPoint, KOC.B(11116), KOC.B(11145))
			}, office, KOC.B(11266), new byte[] { 0x50, 0x4B, 0x03, 0x04 }, 0);

			// Its own Format is None, so a signature match with no matching child yields None;
			// children search the UTF-8 header from byte 56.
			OfficeFormatDetector.FormatNode xml = new OfficeFormatDetector.SearchSignatureNode(new OfficeFormatDetector.FormatNode[]
			{
				new OfficeFormatDetector.SearchSignatureNode(noChildren, word, KOC.B(11301), Encoding.UTF8.GetBytes(KOC.B(11318)), 56),
				new OfficeFormatDetector.SearchSignatureNode(noChildren, excel, KOC.B(11343), Encoding.UTF8.GetBytes(KOC.B(8658)), 56),
				new OfficeFormatDetector.SearchSignatureNode(noChildren, powerPoint, KOC.B(11362), Encoding.UTF8.GetBytes(KOC.B(11391)), 56)
			}, OfficeFormatDetector.OfficeFormat.None, KOC.B(11406), Encoding.UTF8.GetBytes(KOC.B(787)), 0);

			// With Format None, a stream matching no branch yields None.
			return new OfficeFormatDetector.FormatNode(new OfficeFormatDetector.FormatNode[]
			{
				compoundFile,
				package,
				xml
			}, OfficeFormatDetector.OfficeFormat.None, KOC.B(11413));
		}

		/// <summary>
		/// Built once at type initialisation and shared by all calls; nodes keep no per-call state.
		/// </summary>
		private static readonly OfficeFormatDetector.FormatNode Root = OfficeFormatDetector.CreateRoot();

		private class FormatNode
		{
			public FormatNode(OfficeFormatDetector.FormatNode[] children, OfficeFormatDetector.OfficeFormat format, string name)
			{
				this.Children = children;
				this.Format = format;
				this.Name = name;
			}

			/// <summary>
			/// Returns the first child result that is not None, otherwise this node's Format; a
			/// leaf with no children therefore returns its Format whenever its Detect is reached.
			/// </summary>
			public virtual OfficeFormatDetector.OfficeFormat Detect(byte[] header, byte[] trailer, Stream stream)
			{
				OfficeFormatDetector.OfficeFormat result = this.Format;
				foreach (OfficeFormatDetector.FormatNode child in this.Children)
				{
					OfficeFormatDetector.OfficeFormat childResult = child.Detect(header, trailer, stream);
					if (childResult != OfficeFormatDetector.OfficeFormat.None)
					{
						result = childResult;
						break;
					}
				}
				return result;
			}

			public override string ToString()
			{
				return this.Name;
			}

			protected readonly OfficeFormatDetector.FormatNode[] Children;

			protected readonly OfficeFormatDetector.OfficeFormat Format;

			private readonly string Name;
		}

		private class DocumentCheckNode : OfficeFormatDetector.FormatNode
		{
			public DocumentCheckNode(OfficeFormatDetector.FormatNode[] children, OfficeFormatDetector.OfficeFormat format, string name, OfficeFormatHandler.OfficeDocumentKind documentType) : base(children, format, name)
			{
				this.DocumentType = documentType;
			}

			/// <summary>
			/// Ignores the samples and children; rewinds because earlier reads moved the stream,
			/// then reports Format only when the check returns true.
			/// </summary>
			public override OfficeFormatDetector.OfficeFormat Detect(byte[] header, byte[] trailer, Stream stream)
			{
				OfficeFormatDetector.OfficeFormat result = OfficeFormatDetector.OfficeFormat.None;
				stream.Position = 0L;
				if (CompoundFileDetector.L(this.DocumentType, stream))
				{
					result = this.Format;
				}
				return result;
			}

			private readonly OfficeFormatHandler.OfficeDocumentKind DocumentType;
		}

		private class SignatureNode : OfficeFormatDetector.FormatNode
		{
			public SignatureNode(OfficeFormatDetector.FormatNode[] children, OfficeFormatDetector.OfficeFormat format, string name, byte[] signature, int offset) : base(children, format, name)
			{
				this.Signature = signature;
				this.Offset = offset;
			}

			public override OfficeFormatDetector.OfficeFormat Detect(byte[] header, byte[] trailer, Stream stream)
			{
				OfficeFormatDetector.OfficeFormat result = OfficeFormatDetector.OfficeFormat.None;
				// A signature at the fixed header offset or anywhere in the trailer opens the
				// node; only then are children consulted.
				if (this.MatchesHeader(header) || this.ContainsInTrailer(trailer))
				{
					result = base.Detect(header, trailer, stream);
				}
				return result;
			}

			protected bool MatchesAt(byte[] data, int offset)
			{
				// Returns false without comparing when offset plus signature length is not below
				// data.Length, which keeps every index inside data.
				bool result = offset + this.Signature.Length < data.Length;
				if (result)
				{
					for (int i = 0; i < this.Signature.Length; i++)
					{
						if (data[i + offset] != this.Signature[i])
						{
							result = false;
							break;
						}
					}
				}
				return result;
			}

			protected bool ContainsFrom(byte[] data, int offset)
			{
				bool result = false;
				// Tries each start position from offset up to data.Length - Signature.Length - 1
				// and stops at the first full match; an offset past that range yields false.
				for (int i = offset; i < data.Length - this.Signature.Length; i++)
				{
					result = true;
					for (int j = 0; j < this.Signature.Length; j++)
					{
						if (data[j + i] != this.Signature[j])
						{
							result = false;
							break;
						}
					}
					if (result)
					{
						break;
					}
				}
				return result;
			}

			protected virtual bool MatchesHeader(byte[] header)
			{
				return this.MatchesAt(header, this.Offset);
			}

			private bool ContainsInTrailer(byte[] trailer)
			{
				return this.ContainsFrom(trailer, 0);
			}

			protected readonly byte[] Signature;

			protected readonly int Offset;
		}

		private class SearchSignatureNode : OfficeFormatDetector.SignatureNode
		{
			public SearchSignatureNode(OfficeFormatDetector.FormatNode[] children, OfficeFormatDetector.OfficeFormat format, string name, byte[] signature, int offset) : base(children, format, name, signature, offset)
			{
			}

			protected override bool MatchesHeader(byte[] header)
			{
				// Searches rather than compares, so an Offset of 512 means the signature may start
				// anywhere from byte 512 onward.
				return this.ContainsFrom(header, this.Offset);
			}
		}

		private class PackageContentTypeNode : OfficeFormatDetector.FormatNode
		{
			public PackageContentTypeNode(OfficeFormatDetector.FormatNode[] children, OfficeFormatDetector.OfficeFormat format, string name, string contentTypePrefix) : base(children, format, name)
			{
				this.ContentTypePrefix = contentTypePrefix;
			}

			public override OfficeFormatDetector.OfficeFormat Detect(byte[] header, byte[] trailer, Stream stream)
			{
				if (!this.HasMatchingPart(stream))
				{
					return OfficeFormatDetector.OfficeFormat.None;
				}
				return this.Format;
			}

			private bool HasMatchingPart(Stream stream)
			{
				bool result = false;
				// Any exception from opening or enumerating the package is swallowed, so a stream
				// that is not a readable package yields false.
				try
				{
					stream.Position = 0L;
					using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(stream))
					{
						using (IEnumerator<PackagePart> enumerator = package.GetParts().GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								// The first part whose content type begins with the prefix ends
								// the scan.
								result = enumerator.Current.ContentType.StartsWith(this.ContentTypePrefix);
								if (result)
								{
									break;
								}
							}
						}
					}
				}
				catch
				{
				}
				return result;
			}

			private readonly string ContentTypePrefix;
		}

		/// <summary>
		/// Values combine as bit flags, e.g. Office|Word is 3; Encrypted uses a separate bit so it
		/// can be added to any application result.
		/// </summary>
		[Flags]
		internal enum OfficeFormat
		{
			None = 0,
			Office = 1,
			Word = 2,
			Excel = 4,
			PowerPoint = 8,
			Encrypted = 256
		}
	}
}
