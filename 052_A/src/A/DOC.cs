/*
 * Classifies a stream by running it through a fixed tree of detection nodes and returns WNC bit
 * flags, with WNC.A meaning no match. D reads up to 4736 bytes from each end of the stream and
 * passes both buffers and the stream to the root. Nodes either test byte signatures in those
 * buffers or reopen the rewound stream as a package or through CompoundFileDetector.L. The first
 * child that returns anything but WNC.A wins, so child order decides the result. E checks D's
 * result for a VDB against required flags.
 */
using System;
using System.IO;
using System.IO.Packaging;
using OfficeFormatHandler;
using ImageGear.Formats.Office;

namespace A
{
	internal static class DOC
	{
		/// <summary>
		/// Nothing is detected unless the stream exceeds 2048 bytes and the head read returns more
		/// than 2048 bytes. The probe length is the stream length capped at 4736. A 3000-byte
		/// stream gives head and tail buffers that both hold the whole file, and a 10000-byte
		/// stream gives its first and last 4736 bytes.
		/// </summary>
		internal static DOC.WNC D(Stream stream)
		{
			DOC.WNC result = DOC.WNC.A;
			long length = stream.Length;
			stream.Position = 0L;
			if (length > 2048L)
			{
				int probeLength = (int)Math.Min(length, 4736L);
				byte[] head = new byte[probeLength];
				if (stream.Read(head, 0, head.Length) > MinimumLength)
				{
					byte[] tail = new byte[probeLength];
					long position = stream.Seek((long)(-(long)probeLength), SeekOrigin.End);
					int tailRead = stream.Read(tail, 0, tail.Length);
					result = DOC.RootNode.Detect(head, tail, stream);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the result has B and every bit of required, so a required of
		/// WNC.A accepts any result that has B. An F in the result stores true under JOC.B(454) in
		/// document.O.
		/// </summary>
		internal static bool E(VDB document, DOC.WNC required)
		{
			bool result = false;
			DOC.WNC detected = DOC.D(document.FB);
			// A result of exactly B|F sets that key yet returns false, even when required is
			// WNC.A. For example, required C with a result of B|C|F returns true, while a result
			// of B|D returns false.
			if (detected == (DOC.WNC.B | DOC.WNC.F))
			{
				document.O[JOC.B(454)] = true;
				result = false;
			}
			else if ((detected & DOC.WNC.B) == DOC.WNC.B && (detected & required) == required)
			{
				if ((detected & DOC.WNC.F) == DOC.WNC.F)
				{
					document.O[JOC.B(454)] = true;
				}
				result = true;
			}
			return result;
		}

		private const int MinimumLength = 2048;

		private const int MaximumProbeLength = 4736;

		/// <summary>
		/// The branches run in order: an eight-byte signature refined by Unicode string searches
		/// and CompoundFileDetector.L checks, a four-byte signature refined by package content
		/// types and relationships, and a UTF-8 search refined by searches from offset 56. The
		/// first two branches carry B, so a matching signature returns at least B and skips the
		/// later branches; the third carries WNC.A. Likewise, the search from 512 returns B when
		/// its own children fail, which hides the three reader nodes after it.
		/// </summary>
		private static readonly DOC.FormatNode RootNode = new DOC.FormatNode(new DOC.FormatNode[]
		{
			new DOC.SignatureNode(new DOC.FormatNode[]
			{
				new DOC.SignatureSearchNode(new DOC.FormatNode[]
				{
					new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.F, JOC.B(10211), System.Text.Encoding.Unicode.GetBytes(JOC.B(10254)), 550),
					new DOC.SignatureSearchNode(new DOC.FormatNode[]
					{
						new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C | DOC.WNC.F, JOC.B(10287), System.Text.Encoding.Unicode.GetBytes(JOC.B(10322)), 0)
					}, DOC.WNC.B | DOC.WNC.C, JOC.B(10405), System.Text.Encoding.Unicode.GetBytes(JOC.B(10418)), 550),
					new DOC.SignatureSearchNode(new DOC.FormatNode[]
					{
						new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D | DOC.WNC.F, JOC.B(10443), System.Text.Encoding.Unicode.GetBytes(JOC.B(10322)), 0)
					}, DOC.WNC.B | DOC.WNC.D, JOC.B(10480), System.Text.Encoding.Unicode.GetBytes(JOC.B(8658)), 550),
					new DOC.SignatureSearchNode(new DOC.FormatNode[]
					{
						new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E | DOC.WNC.F, JOC.B(10495), System.Text.Encoding.Unicode.GetBytes(JOC.B(10322)), 0)
					}, DOC.WNC.B | DOC.WNC.E, JOC.B(10542), System.Text.Encoding.Unicode.GetBytes(JOC.B(10567)), 550),
					new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C, JOC.B(10606), OfficeDocumentKind.A),
					new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D, JOC.B(10606), OfficeDocumentKind.C),
					new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E, JOC.B(10606), OfficeDocumentKind.B)
				}, DOC.WNC.B, JOC.B(10647), System.Text.Encoding.Unicode.GetBytes(JOC.B(10730)), 512),
				new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C, JOC.B(10606), OfficeDocumentKind.A),
				new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D, JOC.B(10606), OfficeDocumentKind.C),
				new DOC.FormatReaderNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E, JOC.B(10606), OfficeDocumentKind.B)
			}, DOC.WNC.B, JOC.B(10751), new byte[]
			{
				208,
				207,
				17,
				224,
				161,
				177,
				26,
				225
			}, 0),
			new DOC.SignatureNode(new DOC.FormatNode[]
			{
				new DOC.PartContentTypeNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C, JOC.B(10836), JOC.B(10853)),
				new DOC.PartContentTypeNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D, JOC.B(11007), JOC.B(11026)),
				new DOC.PartContentTypeNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E, JOC.B(11168), JOC.B(11197)),
				new DOC.RelationshipTargetNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C, JOC.B(10836), JOC.B(11355)),
				new DOC.RelationshipTargetNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D, JOC.B(11007), JOC.B(11380)),
				new DOC.RelationshipTargetNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E, JOC.B(11168), JOC.B(11405))
			}, DOC.WNC.B, JOC.B(11438), new byte[]
			{
				80,
				75,
				3,
				4
			}, 0),
			new DOC.SignatureSearchNode(new DOC.FormatNode[]
			{
				new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.C, JOC.B(11473), System.Text.Encoding.UTF8.GetBytes(JOC.B(11490)), 56),
				new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.D, JOC.B(11515), System.Text.Encoding.UTF8.GetBytes(JOC.B(8658)), 56),
				new DOC.SignatureSearchNode(new DOC.FormatNode[0], DOC.WNC.B | DOC.WNC.E, JOC.B(11534), System.Text.Encoding.UTF8.GetBytes(JOC.B(11563)), 56)
			}, DOC.WNC.A, JOC.B(11578), System.Text.Encoding.UTF8.GetBytes(JOC.B(787)), 0)
		}, DOC.WNC.A, JOC.B(11585));

		private class FormatNode
		{
			public FormatNode(DOC.FormatNode[] children, DOC.WNC flags, string name)
			{
				this.Children = children;
				this.Flags = flags;
				this.Name = name;
			}

			/// <summary>
			/// Returns the first child result other than WNC.A. If every child returns WNC.A, or
			/// there are no children, the node's own Flags are returned.
			/// </summary>
			public virtual DOC.WNC Detect(byte[] head, byte[] tail, Stream stream)
			{
				DOC.WNC result = this.Flags;
				foreach (DOC.FormatNode child in this.Children)
				{
					DOC.WNC childResult = child.Detect(head, tail, stream);
					if (childResult != DOC.WNC.A)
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

			protected readonly DOC.FormatNode[] Children;

			protected readonly DOC.WNC Flags;

			private readonly string Name;
		}

		private class FormatReaderNode : DOC.FormatNode
		{
			public FormatReaderNode(DOC.FormatNode[] children, DOC.WNC flags, string name, OfficeDocumentKind format) : base(children, flags, name)
			{
				this.Format = format;
			}

			/// <summary>
			/// Ignores its children and the buffers; it rewinds the stream because CompoundFileDetector.L is handed
			/// the whole stream.
			/// </summary>
			public override DOC.WNC Detect(byte[] head, byte[] tail, Stream stream)
			{
				DOC.WNC result = DOC.WNC.A;
				stream.Position = 0L;
				if (CompoundFileDetector.L(this.Format, stream))
				{
					result = this.Flags;
				}
				return result;
			}

			private readonly OfficeDocumentKind Format;
		}

		/// <summary>
		/// Children are consulted only when Signature sits at Offset in the head or anywhere in the
		/// tail. For files of up to 4736 bytes the tail is the whole file, so a search node can
		/// then match bytes before its Offset.
		/// </summary>
		private class SignatureNode : DOC.FormatNode
		{
			public SignatureNode(DOC.FormatNode[] children, DOC.WNC flags, string name, byte[] signature, int offset) : base(children, flags, name)
			{
				this.Signature = signature;
				this.Offset = offset;
			}

			public override DOC.WNC Detect(byte[] head, byte[] tail, Stream stream)
			{
				DOC.WNC result = DOC.WNC.A;
				if (this.MatchesHead(head) || this.MatchesTail(tail))
				{
					result = base.Detect(head, tail, stream);
				}
				return result;
			}

			/// <summary>
			/// Requires offset plus signature length to be strictly below the buffer length, so an
			/// 8-byte signature at offset 0 needs a buffer of at least 9 bytes.
			/// </summary>
			protected bool MatchesAt(byte[] buffer, int offset)
			{
				bool flag = offset + this.Signature.Length < buffer.Length;
				if (flag)
				{
					for (int i = 0; i < this.Signature.Length; i++)
					{
						if (buffer[i + offset] != this.Signature[i])
						{
							flag = false;
							break;
						}
					}
				}
				return flag;
			}

			/// <summary>
			/// Tries each position from start while the position is below buffer.Length -
			/// Signature.Length, and stops at the first full match. For example, a 4-byte signature
			/// in a 10-byte buffer is tried at positions 0 to 5. Returns false if start is past
			/// that range.
			/// </summary>
			protected bool ContainsFrom(byte[] buffer, int start)
			{
				bool flag = false;
				for (int position = start; position < buffer.Length - this.Signature.Length; position++)
				{
					flag = true;
					for (int i = 0; i < this.Signature.Length; i++)
					{
						if (buffer[i + position] != this.Signature[i])
						{
							flag = false;
							break;
						}
					}
					if (flag)
					{
						break;
					}
				}
				return flag;
			}

			protected virtual bool MatchesHead(byte[] head)
			{
				return this.MatchesAt(head, this.Offset);
			}

			private bool MatchesTail(byte[] tail)
			{
				return this.ContainsFrom(tail, 0);
			}

			protected readonly byte[] Signature;

			protected readonly int Offset;
		}

		/// <summary>
		/// The head test searches from Offset onward instead of only at Offset.
		/// </summary>
		private class SignatureSearchNode : DOC.SignatureNode
		{
			public SignatureSearchNode(DOC.FormatNode[] children, DOC.WNC flags, string name, byte[] signature, int offset) : base(children, flags, name, signature, offset)
			{
			}

			protected override bool MatchesHead(byte[] head)
			{
				return this.ContainsFrom(head, this.Offset);
			}
		}

		/// <summary>
		/// A leaf that ignores the buffers and its children. It reports its Flags when the stream
		/// opens as a package holding a part whose content type starts with ContentTypePrefix.
		/// </summary>
		private class PartContentTypeNode : DOC.FormatNode
		{
			public PartContentTypeNode(DOC.FormatNode[] children, DOC.WNC flags, string name, string contentTypePrefix) : base(children, flags, name)
			{
				this.ContentTypePrefix = contentTypePrefix;
			}

			public override DOC.WNC Detect(byte[] head, byte[] tail, Stream stream)
			{
				if (!this.HasMatchingPart(stream))
				{
					return DOC.WNC.A;
				}
				return this.Flags;
			}

			private bool HasMatchingPart(Stream stream)
			{
				bool result = false;
				// Any exception is swallowed, so a stream that does not open as a package gives
				// WNC.A instead of ending detection.
				try
				{
					// Rewinds because D and earlier nodes moved the position; each node opens the
					// package afresh.
					stream.Position = 0L;
					using (Package package = Package.Open(stream))
					{
						foreach (PackagePart packagePart in package.GetParts())
						{
							result = packagePart.ContentType.StartsWith(this.ContentTypePrefix);
							if (result)
							{
								break;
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
		/// Works like PartContentTypeNode but matches only package-level relationships. A match
		/// needs a type ending in JOC.B(12181) and a target URI string ending in TargetSuffix.
		/// </summary>
		private class RelationshipTargetNode : DOC.FormatNode
		{
			public RelationshipTargetNode(DOC.FormatNode[] children, DOC.WNC flags, string name, string targetSuffix) : base(children, flags, name)
			{
				this.TargetSuffix = targetSuffix;
			}

			public override DOC.WNC Detect(byte[] head, byte[] tail, Stream stream)
			{
				if (!this.HasMatchingRelationship(stream))
				{
					return DOC.WNC.A;
				}
				return this.Flags;
			}

			private bool HasMatchingRelationship(Stream stream)
			{
				bool result = false;
				try
				{
					stream.Position = 0L;
					using (Package package = Package.Open(stream))
					{
						foreach (PackageRelationship packageRelationship in package.GetRelationships())
						{
							result = (packageRelationship.RelationshipType.EndsWith(JOC.B(12181)) && packageRelationship.TargetUri.ToString().EndsWith(this.TargetSuffix));
							if (result)
							{
								break;
							}
						}
					}
				}
				catch
				{
				}
				return result;
			}

			private readonly string TargetSuffix;
		}

		/// <summary>
		/// Every non-zero result the tree returns includes B. C, D and E pair with the
		/// OfficeDocumentKind.A, C and B reader nodes respectively, and F comes only from nodes
		/// nested under the search at 512.
		/// </summary>
		[Flags]
		internal enum WNC
		{
			A = 0,
			B = 1,
			C = 2,
			D = 4,
			E = 8,
			F = 256
		}
	}
}
