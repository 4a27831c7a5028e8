/*
 * Classifies a seekable stream as one of several office container layouts by walking a fixed tree
 * of detector nodes and returning a combination of DetectedFormats flags. D reads up to 4736 bytes
 * from the head and from the tail of the stream, then passes both buffers and the stream to the
 * root node. Signature nodes test byte patterns in those buffers, while the other leaf nodes
 * rewind the stream and inspect it through System.IO.Packaging or CompoundFileDetector.L. A node
 * that matches defers to its children in order and falls back to its own flags when none of them
 * hit, so the first matching path down the tree decides the result. E wraps D to test a VDB's
 * stream against an expected flag set and stores a dictionary entry when the F bit turns up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using ImageGear.Core;

namespace A
{
    internal static class OfficeSchemaDetector
    {
        /// <summary>
        /// Streams of this length or shorter get DetectedFormats.A without any reading, and the
        /// head read must also return more than this many bytes before the tree is consulted.
        /// </summary>
        private const int CARVE_allowed = 2048;

        /// <summary>
        /// Size of both the head and tail buffers, capped at the stream length; for a 3000-byte
        /// stream both buffers are 3000 bytes long and hold the same bytes.
        /// </summary>
        private const int CARVE_minDataLength = 4736;

        /// <summary>
        /// Used as a start index, not an upper bound: the nested Unicode searches in the classic
        /// branch scan the head buffer from index 550 onward.
        /// </summary>
        private const int OffsetLimit = 550;

        /// <summary>
        /// Start index for the three OD child searches, which scan the head buffer from index 56
        /// onward.
        /// </summary>
        private const int OdSchemaLimit = 56;

        /// <summary>
        /// Root of the tree, with A as its own flags so that an unmatched stream yields A. Its
        /// children are tried in order: an eight-byte signature at offset 0, a four-byte signature
        /// at offset 0, and a UTF-8 search over the whole head buffer; each of these also matches
        /// anywhere in the tail buffer. A hit on the search that starts at 512 returns at least B,
        /// so the StreamNodes listed after it run only when that search fails. In the OOXML branch,
        /// content-type checks precede relationship checks, and the first hit ends the branch.
        /// </summary>
        private static readonly SchemaNode masterSchema = new SchemaNode(
            new SchemaNode[]
            {
                // Classic MS formats
                new SignatureNode(
                    new SchemaNode[]
                    {
                        new SignatureSearchNode(
                            new SchemaNode[]
                            {
                                new SignatureSearchNode(
                                    new SchemaNode[0],
                                    DetectedFormats.B | DetectedFormats.F,
                                    LOC.B(10310),
                                    System.Text.Encoding.Unicode.GetBytes(LOC.B(10353)),
                                    OffsetLimit),
                                new SignatureSearchNode(
                                    new SchemaNode[]
                                    {
                                        new SignatureSearchNode(
                                            new SchemaNode[0],
                                            DetectedFormats.B | DetectedFormats.C | DetectedFormats.F,
                                            LOC.B(10386),
                                            System.Text.Encoding.Unicode.GetBytes(LOC.B(10421)),
                                            0),
                                    },
                                    DetectedFormats.B | DetectedFormats.C,
                                    LOC.B(10504),
                                    System.Text.Encoding.Unicode.GetBytes(LOC.B(10517)),
                                    OffsetLimit),
                                new SignatureSearchNode(
                                    new SchemaNode[]
                                    {
                                        new SignatureSearchNode(
                                            new SchemaNode[0],
                                            DetectedFormats.B | DetectedFormats.D | DetectedFormats.F,
                                            LOC.B(10542),
                                            System.Text.Encoding.Unicode.GetBytes(LOC.B(10421)),
                                            0),
                                    },
                                    DetectedFormats.B | DetectedFormats.D,
                                    LOC.B(10579),
                                    System.Text.Encoding.Unicode.GetBytes(LOC.B(8757)),
                                    OffsetLimit),
                                new SignatureSearchNode(
                                    new SchemaNode[]
                                    {
                                        new SignatureSearchNode(
                                            new SchemaNode[0],
                                            DetectedFormats.B | DetectedFormats.E | DetectedFormats.F,
                                            LOC.B(10594),
                                            System.Text.Encoding.Unicode.GetBytes(LOC.B(10421)),
                                            0),
                                    },
                                    DetectedFormats.B | DetectedFormats.E,
                                    LOC.B(10641),
                                    System.Text.Encoding.Unicode.GetBytes(LOC.B(10666)),
                                    OffsetLimit),
                                // Streams identifiers.
                                new StreamNode(
                                    new SchemaNode[0],
                                    DetectedFormats.B | DetectedFormats.C,
                                    LOC.B(10705),
                                    OfficeFormatHandler.OfficeDocumentKind.A),
                                new StreamNode(
                                    new SchemaNode[0],
                                    DetectedFormats.B | DetectedFormats.D,
                                    LOC.B(10705),
                                    OfficeFormatHandler.OfficeDocumentKind.C),
                                new StreamNode(
                                    new SchemaNode[0],
                                    DetectedFormats.B | DetectedFormats.E,
                                    LOC.B(10705),
                                    OfficeFormatHandler.OfficeDocumentKind.B),
                            },
                            DetectedFormats.B,
                            LOC.B(10746),
                            System.Text.Encoding.Unicode.GetBytes(LOC.B(10829)),
                            512),
                        // Streams identifiers.
                        new StreamNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.C,
                            LOC.B(10705),
                            OfficeFormatHandler.OfficeDocumentKind.A),
                        new StreamNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.D,
                            LOC.B(10705),
                            OfficeFormatHandler.OfficeDocumentKind.C),
                        new StreamNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.E,
                            LOC.B(10705),
                            OfficeFormatHandler.OfficeDocumentKind.B),
                    },
                    DetectedFormats.B,
                    LOC.B(10850),
                    new byte[]
                    {
                        208, 207, 17, 224, 161, 177, 26, 225,
                    },
                    0),

                // OOXML.
                new SignatureNode(
                    new SchemaNode[]
                    {
                        // Word
                        new ContentTypeNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.C,
                            LOC.B(10935),
                            LOC.B(10952)),
                        // Excel
                        new ContentTypeNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.D,
                            LOC.B(11106),
                            LOC.B(11125)),
                        // PowerPoint
                        new ContentTypeNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.E,
                            LOC.B(11267),
                            LOC.B(11296)),
                        new RelationshipNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.C,
                            LOC.B(10935),
                            LOC.B(11454)),
                        new RelationshipNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.D,
                            LOC.B(11106),
                            LOC.B(11479)),
                        new RelationshipNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.E,
                            LOC.B(11267),
                            LOC.B(11504)),
                    },
                    DetectedFormats.B,
                    LOC.B(11537),
                    new byte[]
                    {
                        80, 75, 3, 4,
                    },
                    0),

                // OD
                new SignatureSearchNode(
                    new SchemaNode[]
                    {
                        // OpenText
                        new SignatureSearchNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.C,
                            LOC.B(11572),
                            System.Text.Encoding.UTF8.GetBytes(LOC.B(11589)),
                            OdSchemaLimit),
                        // OpenSpreadsheet
                        new SignatureSearchNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.D,
                            LOC.B(11614),
                            System.Text.Encoding.UTF8.GetBytes(LOC.B(8757)),
                            OdSchemaLimit),
                        // OpenPresentation
                        new SignatureSearchNode(
                            new SchemaNode[0],
                            DetectedFormats.B | DetectedFormats.E,
                            LOC.B(11633),
                            System.Text.Encoding.UTF8.GetBytes(LOC.B(11662)),
                            OdSchemaLimit),
                    },
                    DetectedFormats.A,
                    LOC.B(11677),
                    System.Text.Encoding.UTF8.GetBytes(LOC.B(787)),
                    0),
            },
            DetectedFormats.A,
            LOC.B(11684));

        /// <summary>
        /// Bit flags combined along the matched path. A means nothing matched, and every node below
        /// the root carries B. C, D and E separate the branches that the tree's own comments label
        /// Word, Excel and PowerPoint. F appears only on the nested Unicode searches of the classic
        /// branch.
        /// </summary>
        [Flags]
        internal enum DetectedFormats
        {
            A = 0,
            B = 1,
            C = 2,
            D = 4,
            E = 8,
            F = 256,
        }

        /// <summary>
        /// Needs a seekable stream, since it reads Length, sets Position and seeks from the end.
        /// Trace for a 10000-byte stream: chunkLength is 4736, the head buffer gets bytes 0 to
        /// 4735, the tail seek lands at 5264, and the tail buffer gets bytes 5264 to 9999.
        /// </summary>
        internal static DetectedFormats D(Stream stream)
        {
            DetectedFormats result = DetectedFormats.A;

            long dataLength = stream.Length;
            // Rewinds so the head buffer starts at the first byte, whatever position the caller
            // left.
            stream.Position = 0;

            if (dataLength > CARVE_allowed)
            {
                int chunkLength = (int)Math.Min(dataLength, CARVE_minDataLength);

                byte[] startData = new byte[chunkLength];

                // A single Read may return fewer bytes than requested. The tree only runs when
                // more than 2048 bytes arrived; otherwise the result stays A. Any bytes the read
                // does not fill stay zero.
                if (stream.Read(startData, 0, startData.Length) > CARVE_allowed)
                {
                    byte[] endData = new byte[chunkLength];

                    // Moves to chunkLength bytes before the end so the tail buffer covers the last
                    // chunkLength bytes; for a stream of 4736 bytes or fewer this is position 0
                    // and both buffers cover the same bytes.
                    long retVal = stream.Seek(-chunkLength, SeekOrigin.End);
                    int res = stream.Read(endData, 0, endData.Length);

                    // Nodes that inspect the stream rewind it to 0 first, so they do not depend on
                    // where these reads left it.
                    result = masterSchema.Identify(startData, endData, stream);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the tree reports B and every bit of expected; an expected of A
        /// adds no bit, so any result with B passes. Examples: detected B|C|F with expected B|C
        /// returns true and sets the entry; detected B|D with expected B|C returns false; detected
        /// exactly B|F returns false but still sets the entry.
        /// </summary>
        internal static bool E(VDB document, DetectedFormats expected)
        {
            bool result = false;
            // D rewinds and reads document.FB, and its position afterwards is wherever detection
            // ended.
            DetectedFormats detected = D(document.FB);

            // Exactly B|F comes only from the first nested search of the classic branch, since no
            // other node carries that pair alone. It stores the entry yet rejects the document
            // whatever expected holds.
            if (detected == (DetectedFormats.B | DetectedFormats.F))
            {
                ((Dictionary<string, object>)document.O)[LOC.B(454)] = true;
                result = false;
            }
            else if ((detected & DetectedFormats.B) == DetectedFormats.B && (detected & expected) == expected)
            {
                // The same dictionary entry is set for any accepted result that also carries F,
                // such as B|C|F.
                if ((detected & DetectedFormats.F) == DetectedFormats.F)
                {
                    ((Dictionary<string, object>)document.O)[LOC.B(454)] = true;
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Base node that holds its children, the flags it reports and a description that only
        /// ToString reads. On its own it acts as a pure grouping node, as the root does.
        /// </summary>
        private class SchemaNode
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
            protected readonly SchemaNode[] children;
            /// <summary>
            /// Flags reported when this node matches and none of its children do; the leaf
            /// subclasses report them directly on a match.
            /// </summary>
            protected readonly DetectedFormats result;
            private readonly string description;

            public SchemaNode(SchemaNode[] children, DetectedFormats res, string description)
            {
                this.children = children;
                result = res;
                this.description = description;
            }

            /// <summary>
            /// Children are tried in array order, and the first non-A child result is returned
            /// whole, with no merging of flags. With no children, or no child hit, the node's own
            /// flags come back, even when those are A, as for the root.
            /// </summary>
            public virtual DetectedFormats Identify(byte[] startData, byte[] endData, Stream stream)
            {
                DetectedFormats identified = result;
                foreach (SchemaNode handler in children)
                {
                    DetectedFormats res = handler.Identify(startData, endData, stream);

                    if (res != DetectedFormats.A)
                    {
                        identified = res;
                        break;
                    }
                }

                return identified;
            }

            public override string ToString()
            {
                return description;
            }
        }

        /// <summary>
        /// Leaf node that ignores both byte buffers and asks CompoundFileDetector.L about the whole stream. Its
        /// children are never consulted.
        /// </summary>
        private class StreamNode : SchemaNode
        {
            /// <summary>
            /// Argument for CompoundFileDetector.L. In the tree, kind A goes with flags B|C, kind C
            /// with B|D, and kind B with B|E.
            /// </summary>
            private readonly OfficeFormatHandler.OfficeDocumentKind streamId;

            public StreamNode(SchemaNode[] children, DetectedFormats res, string description, OfficeFormatHandler.OfficeDocumentKind streamId)
                : base(children, res, description)
            {
                this.streamId = streamId;
            }

            /// <summary>
            /// Ignores the children and both buffers; the result is this node's flags when the call
            /// returns true, otherwise A.
            /// </summary>
            public override DetectedFormats Identify(byte[] startData, byte[] endData, Stream stream)
            {
                DetectedFormats identified = DetectedFormats.A;
                // Rewinds first, since the head and tail reads or earlier nodes have moved the
                // stream.
                stream.Position = 0L;
                if (CompoundFileDetector.L(streamId, stream))
                {
                    identified = result;
                }

                return identified;
            }
        }

        /// <summary>
        /// Matches a byte signature either at a fixed offset in the head buffer or anywhere in the
        /// tail buffer, then lets SchemaNode.Identify consult the children.
        /// </summary>
        private class SignatureNode : SchemaNode
        {
            protected readonly byte[] signature;
            /// <summary>
            /// For this class, the exact head index where the signature must start;
            /// SignatureSearchNode reuses it as the first index of a scan.
            /// </summary>
            protected readonly int offset;

            public SignatureNode(SchemaNode[] children, DetectedFormats res, string description, byte[] signature, int offset)
                : base(children, res, description)
            {
                this.signature = signature;
                this.offset = offset;
            }

            public override DetectedFormats Identify(byte[] startData, byte[] endData, Stream stream)
            {
                DetectedFormats identified = DetectedFormats.A;

                // A tail match alone is enough. After any match the node returns its own flags
                // unless a child hits, so the OD node, whose own flags are A, still yields A when
                // only its own signature matches.
                if (MatchesStart(startData) || MatchesEnd(endData))
                {
                    identified = base.Identify(startData, endData, stream);
                }

                return identified;
            }

            /// <summary>
            /// Compares only when index plus signature length is strictly less than the buffer
            /// length, then checks byte by byte and stops at the first difference. Example: an
            /// eight-byte signature at index 0 in a 4736-byte buffer compares bytes 0 to 7.
            /// </summary>
            protected bool MatchesAt(byte[] data, int index)
            {
                bool matched = index + signature.Length < data.Length;
                if (matched)
                {
                    for (int i = 0; i < signature.Length; ++i)
                    {
                        if (data[i + index] != signature[i])
                        {
                            matched = false;
                            break;
                        }
                    }
                }

                return matched;
            }

            /// <summary>
            /// Scans candidate start positions from index up to, but not including, data.Length
            /// minus the signature length. Example: a 4-byte signature in a 3000-byte buffer
            /// searched from 56 tests starts 56 through 2995. An index at or past that bound
            /// returns false without comparing.
            /// </summary>
            protected bool ContainsFrom(byte[] data, int index)
            {
                bool found = false;

                for (int j = index; j < data.Length - signature.Length; ++j)
                {
                    // Reset for each candidate and cleared on the first differing byte; the outer
                    // loop exits on the first full match, so found ends true only when some
                    // position matched.
                    found = true;
                    for (int i = 0; i < signature.Length; ++i)
                    {
                        if (data[i + j] != signature[i])
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                return found;
            }

            /// <summary>
            /// Virtual so that SignatureSearchNode can replace the fixed-offset test with a scan;
            /// the tail test is private and cannot be overridden.
            /// </summary>
            protected virtual bool MatchesStart(byte[] startData)
            {
                return MatchesAt(startData, offset);
            }

            /// <summary>
            /// Searches the whole tail buffer from index 0, whatever offset holds.
            /// </summary>
            private bool MatchesEnd(byte[] endData)
            {
                return ContainsFrom(endData, 0);
            }
        }

        /// <summary>
        /// Same as SignatureNode except that the head test scans from offset onward instead of
        /// requiring the signature exactly at offset; with offset 0 the whole head buffer is
        /// searched.
        /// </summary>
        private class SignatureSearchNode : SignatureNode
        {
            public SignatureSearchNode(SchemaNode[] children, DetectedFormats res, string description, byte[] signature, int offset)
                : base(children, res, description, signature, offset)
            {
            }

            protected override bool MatchesStart(byte[] startData)
            {
                return ContainsFrom(startData, offset);
            }
        }

        /// <summary>
        /// Leaf that ignores both buffers and reports its flags when any package part's content
        /// type begins with the configured string; its children are never consulted.
        /// </summary>
        private class ContentTypeNode : SchemaNode
        {
            private readonly string contentType;

            public ContentTypeNode(SchemaNode[] children, DetectedFormats res, string description, string contentType)
                : base(children, res, description)
            {
                this.contentType = contentType;
            }

            public override DetectedFormats Identify(byte[] startData, byte[] endData, Stream stream)
            {
                return HasContentType(stream) ? result : DetectedFormats.A;
            }

            /// <summary>
            /// Details for this method can be initially found here:
            /// @see https://msdn.microsoft.com/en-us/library/ee658669(v=office.14).aspx, "2.2.2 Default Content Types Stream".
            /// It formally defines "Default Content Types Stream" a.k.a. "[Content_Types].xml".
            /// The examples in this specification can be observed in real documents, here's a fragment for DOCX:
            /// <Default Extension="jpeg" ContentType="image/jpeg" />
            /// <Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml" />
            /// <Default Extension="wmf" ContentType="image/x-wmf" />
            /// <Default Extension="xml" ContentType="application/xml" />
            /// <Override PartName="/word/document.xml" ContentType="application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml" />
            /// </summary>
            private bool HasContentType(Stream stream)
            {
                bool retVal = false;

                try
                {
                    // Rewinds so the package is read from the start of the stream, whatever
                    // earlier nodes left.
                    stream.Position = 0L;
                    // The catch below takes every exception type. retVal keeps the value it held
                    // when the exception was thrown, which is false unless a match was already
                    // recorded.
                    using (Package package = Package.Open(stream))
                    {
                        foreach (PackagePart part in package.GetParts())
                        {
                            // A prefix test, so the configured string also matches content types
                            // that extend it. Parts are checked in enumeration order, and the
                            // first hit ends the loop.
                            retVal = part.ContentType.StartsWith(contentType);
                            if (retVal)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // In most cases this means that the file is not an OOXML file.
                }

                return retVal;
            }
        }

        /// <summary>
        /// Leaf that ignores both buffers and reports its flags when a package-level relationship
        /// matches both suffix tests; its children are never consulted.
        /// </summary>
        private class RelationshipNode : SchemaNode
        {
            private readonly string targetSuffix;

            public RelationshipNode(SchemaNode[] children, DetectedFormats res, string description, string targetSuffix)
                : base(children, res, description)
            {
                this.targetSuffix = targetSuffix;
            }

            public override DetectedFormats Identify(byte[] startData, byte[] endData, Stream stream)
            {
                return HasMainDocument(stream) ? result : DetectedFormats.A;
            }

            /// <summary>
            /// An official account of how an OOXML relationships-based package is structured can be found here:
            /// https://msdn.microsoft.com/en-us/library/ee361921(v=office.14).aspx, "1.2 OPC Overview".
            /// It includes formal descriptions for all we're using here.
            /// For a detailed informal overview you may refer to the techical roadmap developed
            /// by MS here (this technical paper examines the general sctructure for OOXML packages):
            /// https://msdn.microsoft.com/en-us/library/aa338205(office.11).aspx
            /// </summary>
            private bool HasMainDocument(Stream stream)
            {
                bool retVal = false;

                try
                {
                    // Rewinds for the same reason as in ContentTypeNode, because an earlier node
                    // may have read the stream.
                    stream.Position = 0L;
                    using (Package package = Package.Open(stream))
                    {
                        // GetRelationships on the package returns only the package's own
                        // relationships, not those of its parts.
                        foreach (PackageRelationship rel in package.GetRelationships())
                        {
                            // Both suffix tests must pass on the same relationship. The type
                            // suffix is shared by all three RelationshipNodes, while targetSuffix
                            // tells them apart.
                            retVal = rel.RelationshipType.EndsWith(LOC.B(12280)) && rel.TargetUri.ToString().EndsWith(targetSuffix);
                            if (retVal)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // In most cases this means that the file is not an OOXML file.
                }

                return retVal;
            }
        }
    }
}
