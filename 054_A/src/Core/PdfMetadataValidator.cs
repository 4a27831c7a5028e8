/*
 * Checks a PDF's embedded XML metadata stream against a set of structural rules and records each
 * problem as a child entry of a preflight report. ReadMetadata keeps both the raw packet text and
 * a parsed metadata tree. A depth-first walk over the tree then fills shared state: extension
 * schema descriptions, records for non-standard schemas, and names of properties not in the known
 * list. After the walk, later passes cross-check records, document info entries and unknown
 * properties against that state. The later passes depend on the state being complete, so the walk
 * must finish before any of them runs.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using hb;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace Core
{
    /// <summary>
    /// Single-use validator: the lists and state fields fill up during one Validate call and are
    /// never cleared, so a second call on the same instance would add to the earlier results.
    /// </summary>
    internal sealed class PdfMetadataValidator
    {
        private ImGearPDFDocument document;

        private PreflightReport report;

        private ImGearPDFPreflightProfile profile;

        /// <summary>
        /// Whole metadata stream decoded as UTF-8 by ReadMetadata. It stays null when the catalog
        /// has no metadata stream and is empty when the stream has no bytes.
        /// </summary>
        private string xmlPacket;

        /// <summary>
        /// Parsed form of xmlPacket. It is null when there is no stream, the stream is empty, or
        /// the codec returns nothing.
        /// </summary>
        private ImGearMetadataTree metadataTree;

        /// <summary>
        /// Looks up the metadata-side value for a document info key so ValidateInfoEntry can
        /// compare the two.
        /// </summary>
        private PdfMetadataMapper metadataMapper;

        /// <summary>
        /// Eight document info keys, each checked by ValidateInfoEntry against the metadata.
        /// </summary>
        private List<string> infoKeys = new List<string>
		{
			(ResourceStrings.bR()),
			(ResourceStrings.br()),
			(ResourceStrings.bS()),
			(ResourceStrings.bs()),
			(ResourceStrings.aC()),
			(ResourceStrings.ab()),
			(ResourceStrings.bF()),
			(ResourceStrings.be())
		};

        /// <summary>
        /// Entries are either a bare property name or a name, a '/', and a kind. CheckProperty
        /// splits on '/' and uses the kind to pick a further check. Only the first entry whose name
        /// part matches is used.
        /// </summary>
        private List<string> knownProperties = new List<string>
		{
			(ResourceStrings.bT()),
			(ResourceStrings.bt()),
			(ResourceStrings.bH()),
			(ResourceStrings.bU()),
			(ResourceStrings.bu()),
			(ResourceStrings.bV()),
			(ResourceStrings.bv()),
			(ResourceStrings.bW()),
			(ResourceStrings.bw()),
			(ResourceStrings.bX()),
			(ResourceStrings.bx()),
			(ResourceStrings.bY()),
			(ResourceStrings.by()),
			(ResourceStrings.bZ()),
			(ResourceStrings.bz()),
			(ResourceStrings.CA()),
			(ResourceStrings.Ca()),
			(ResourceStrings.CB()),
			(ResourceStrings.Cb()),
			(ResourceStrings.aR()),
			(ResourceStrings.ar()),
			(ResourceStrings.aS()),
			(ResourceStrings.CC()),
			(ResourceStrings.Cc()),
			(ResourceStrings.CD()),
			(ResourceStrings.Cd()),
			(ResourceStrings.CE()),
			(ResourceStrings.Ce()),
			(ResourceStrings.CF()),
			(ResourceStrings.Cf()),
			(ResourceStrings.CG()),
			(ResourceStrings.Cg()),
			(ResourceStrings.CH()),
			(ResourceStrings.Ch()),
			(ResourceStrings.CI()),
			(ResourceStrings.Ci()),
			(ResourceStrings.CJ()),
			(ResourceStrings.Cj()),
			(ResourceStrings.CK()),
			(ResourceStrings.Ck()),
			(ResourceStrings.bU()),
			(ResourceStrings.bu()),
			(ResourceStrings.bV()),
			(ResourceStrings.bv()),
			(ResourceStrings.bW()),
			(ResourceStrings.bw()),
			(ResourceStrings.bX()),
			(ResourceStrings.bx()),
			(ResourceStrings.bY()),
			(ResourceStrings.by()),
			(ResourceStrings.bZ()),
			(ResourceStrings.bz()),
			(ResourceStrings.CL()),
			(ResourceStrings.Cl()),
			(ResourceStrings.CM()),
			(ResourceStrings.Cm()),
			(ResourceStrings.CN()),
			(ResourceStrings.Cn()),
			(ResourceStrings.CO()),
			(ResourceStrings.Co()),
			(ResourceStrings.CP()),
			(ResourceStrings.Cp()),
			(ResourceStrings.CQ()),
			(ResourceStrings.Cq()),
			(ResourceStrings.CR()),
			(ResourceStrings.Cr()),
			(ResourceStrings.CS()),
			(ResourceStrings.Cs()),
			(ResourceStrings.CT()),
			(ResourceStrings.Ct()),
			(ResourceStrings.CU()),
			(ResourceStrings.Cu()),
			(ResourceStrings.CV()),
			(ResourceStrings.Cv()),
			(ResourceStrings.CW()),
			(ResourceStrings.Cw()),
			(ResourceStrings.CX()),
			(ResourceStrings.Cx()),
			(ResourceStrings.CY()),
			(ResourceStrings.Cy()),
			(ResourceStrings.CZ()),
			(ResourceStrings.Cz()),
			(ResourceStrings.cA()),
			(ResourceStrings.ca()),
			(ResourceStrings.cB()),
			(ResourceStrings.cb()),
			(ResourceStrings.cC()),
			(ResourceStrings.cc()),
			(ResourceStrings.cD()),
			(ResourceStrings.cd()),
			(ResourceStrings.cE()),
			(ResourceStrings.ce()),
			(ResourceStrings.cF()),
			(ResourceStrings.cf()),
			(ResourceStrings.cG()),
			(ResourceStrings.cg()),
			(ResourceStrings.cH()),
			(ResourceStrings.ch()),
			(ResourceStrings.cI()),
			(ResourceStrings.ci()),
			(ResourceStrings.cJ()),
			(ResourceStrings.cj()),
			(ResourceStrings.cK()),
			(ResourceStrings.ck()),
			(ResourceStrings.cL()),
			(ResourceStrings.cl()),
			(ResourceStrings.cM()),
			(ResourceStrings.cm()),
			(ResourceStrings.cN()),
			(ResourceStrings.cn()),
			(ResourceStrings.cO()),
			(ResourceStrings.co()),
			(ResourceStrings.cP()),
			(ResourceStrings.cp()),
			(ResourceStrings.cQ()),
			(ResourceStrings.cq()),
			(ResourceStrings.cR()),
			(ResourceStrings.cr()),
			(ResourceStrings.cS()),
			(ResourceStrings.cs()),
			(ResourceStrings.cT()),
			(ResourceStrings.ct()),
			(ResourceStrings.cU()),
			(ResourceStrings.cu()),
			(ResourceStrings.cV()),
			(ResourceStrings.cv()),
			(ResourceStrings.cW()),
			(ResourceStrings.cw()),
			(ResourceStrings.cX()),
			(ResourceStrings.cx()),
			(ResourceStrings.cY()),
			(ResourceStrings.cy()),
			(ResourceStrings.cZ()),
			(ResourceStrings.cz()),
			(ResourceStrings.DA()),
			(ResourceStrings.Da()),
			(ResourceStrings.DB()),
			(ResourceStrings.Db()),
			(ResourceStrings.DC()),
			(ResourceStrings.Dc()),
			(ResourceStrings.DD()),
			(ResourceStrings.Dd()),
			(ResourceStrings.DE()),
			(ResourceStrings.De()),
			(ResourceStrings.DF()),
			(ResourceStrings.Df()),
			(ResourceStrings.DG()),
			(ResourceStrings.Dg()),
			(ResourceStrings.DH()),
			(ResourceStrings.Dh()),
			(ResourceStrings.DI()),
			(ResourceStrings.Di()),
			(ResourceStrings.DJ()),
			(ResourceStrings.Dj()),
			(ResourceStrings.DK()),
			(ResourceStrings.Dk()),
			(ResourceStrings.DL()),
			(ResourceStrings.Dl()),
			(ResourceStrings.DM()),
			(ResourceStrings.Dm()),
			(ResourceStrings.DN()),
			(ResourceStrings.Dn()),
			(ResourceStrings.DO()),
			(ResourceStrings.Do()),
			(ResourceStrings.DP()),
			(ResourceStrings.Dp()),
			(ResourceStrings.DQ()),
			(ResourceStrings.Dq()),
			(ResourceStrings.DR()),
			(ResourceStrings.Dr()),
			(ResourceStrings.DS()),
			(ResourceStrings.Ds()),
			(ResourceStrings.DT()),
			(ResourceStrings.Dt()),
			(ResourceStrings.DU()),
			(ResourceStrings.Du()),
			(ResourceStrings.DV()),
			(ResourceStrings.Dv()),
			(ResourceStrings.DW()),
			(ResourceStrings.Dw()),
			(ResourceStrings.DX())
		};

        /// <summary>
        /// Names of properties that matched no known entry. Each one must later be declared by an
        /// extension schema header, or ValidateInfoAndExtensions reports it.
        /// </summary>
        internal List<string> unknownNodes = new List<string>();

        internal List<string> extraNames = new List<string>();

        /// <summary>
        /// Filled during the tree walk, then read by ValidateRecords and ValidateInfoAndExtensions.
        /// </summary>
        private ValidationState state = new ValidationState();

        /// <summary>
        /// Only stores its arguments and builds the mapper over the same document. No metadata is
        /// read until Validate runs.
        /// </summary>
        internal PdfMetadataValidator(ImGearPDFDocument pdfDocument, PreflightReport preflightReport, ImGearPDFPreflightProfile preflightProfile)
        {
            document = pdfDocument;
            report = preflightReport;
            profile = preflightProfile;
            metadataMapper = new PdfMetadataMapper(document);
        }

        public void Validate()
        {
            if (profile != default(ImGearPDFPreflightProfile))
            {
                return;
            }
            // Sets both metadataTree and xmlPacket. The steps below need the raw text even when
            // parsing gave no tree.
            metadataTree = (ImGearMetadataTree)ReadMetadata();
            if (metadataTree == null)
            {
                AddError(CharacterCode.Code31, ResourceStrings.Dx());
            }
            // isWellFormed stays false when the packet is null or empty. That path reports the
            // not-well-formed error, so an empty stream gives that error as well as the
            // missing-tree error above.
            bool isWellFormed = false;
            if (xmlPacket != null && xmlPacket.Length > 0)
            {
                if (!xmlPacket.Contains(ResourceStrings.DY()))
                {
                    AddError(CharacterCode.Code31, ResourceStrings.Dy());
                }
                // The substring check above and this parse are independent, so a packet can
                // receive both errors.
                isWellFormed = IsWellFormedXml(xmlPacket);
            }
            // The structural checks run only when the text parses as XML and a tree exists. A
            // well-formed packet whose tree is null gets only the missing-tree error.
            if (isWellFormed)
            {
                if (metadataTree != null)
                {
                    // Depth 0 is the tree root, so its direct children are visited at depth 1, the
                    // only depth VisitNode acts on. This must come first because it fills the
                    // state and unknownNodes that the next three calls read.
                    VisitChildren(metadataTree, 0);
                    ValidateRecords();
                    ValidateInfoAndExtensions();
                    CheckPacketHeader();
                    return;
                }
            }
            else
            {
                AddError(CharacterCode.Code31, ResourceStrings.DZ());
            }
        }

        /// <summary>
        /// Runs an XmlReader over the whole text and discards every node. Any exception thrown
        /// while reading counts as not well-formed. Only errors raised inside the loop are caught,
        /// not errors from creating the reader.
        /// </summary>
        private bool IsWellFormedXml(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                try
                {
                    while (reader.Read())
                    {
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looks only at the packet's first line and reports each of two substrings separately if
        /// it appears there. It relies on Validate having already ensured xmlPacket is non-empty.
        /// </summary>
        private void CheckPacketHeader()
        {
            string firstLine = xmlPacket;
            // A line feed is searched for first and a carriage return only if there is none. For
            // example, "ab\r\ncd" cuts at index 3, so the first line is "ab\r" with the carriage
            // return kept. A packet with no line break is checked as a whole.
            int lineEnd = firstLine.IndexOf('\n');
            if (lineEnd < 0)
            {
                lineEnd = firstLine.IndexOf('\r');
            }
            if (lineEnd >= 0)
            {
                firstLine = firstLine.Substring(0, lineEnd);
            }
            if (firstLine.IndexOf(ResourceStrings.Dz()) >= 0)
            {
                AddError(CharacterCode.Code31, ResourceStrings.dA());
            }
            if (firstLine.IndexOf(ResourceStrings.da()) >= 0)
            {
                AddError(CharacterCode.Code31, ResourceStrings.dB());
            }
        }

        /// <summary>
        /// Checks every info key first, then every name in unknownNodes. A name passes if any
        /// header in any section spells it as the section prefix, the separator from
        /// ResourceStrings.o, and the header's Version. It is built the same way as in
        /// ValidateRecordProperties.
        /// </summary>
        private void ValidateInfoAndExtensions()
        {
            foreach (string key in infoKeys)
            {
                ValidateInfoEntry(key);
            }
            // Searches all extension sections, not only one tied to the property's schema, so a
            // declaration anywhere in the packet is enough.
            foreach (string nodeName in unknownNodes)
            {
                bool declared = false;
                foreach (SectionInfo section in state.Sections)
                {
                    foreach (HeaderInfo header in section.Headers)
                    {
                        if (section.Prefix + ResourceStrings.o() + header.Version == nodeName)
                        {
                            declared = true;
                            break;
                        }
                    }
                    if (declared)
                    {
                        break;
                    }
                }
                if (!declared)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.db() + nodeName);
                }
            }
        }

        /// <summary>
        /// Empty or missing info values are skipped. For a present value, a key with no metadata
        /// counterpart and a value that differs give two different errors, each with the key in the
        /// message.
        /// </summary>
        private void ValidateInfoEntry(string key)
        {
            // Reads the entry from the underlying document's info dictionary, not from the
            // metadata tree.
            string infoValue = document.GetNativeDocument().GetInfo(key);
            if (infoValue != null && infoValue != string.Empty)
            {
                string metadataValue;
                if (!metadataMapper.TryGetMetadataValue(key, out metadataValue))
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dC() + key + ResourceStrings.dc());
                    return;
                }
                if (!ValuesMatch(key, infoValue, metadataValue))
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dC() + key + ResourceStrings.dD());
                }
            }
        }

        /// <summary>
        /// Plain keys must match exactly. For the two keys bF and be, both strings are first
        /// normalized by removing several characters before they are compared.
        /// </summary>
        private bool ValuesMatch(string key, string infoValue, string metadataValue)
        {
            if (key == ResourceStrings.bF() || key == ResourceStrings.be())
            {
                // The two sides use different removal sets. The metadata side also replaces dF
                // with df, because the two stores write the same value in different forms.
                infoValue = infoValue.Replace(ResourceStrings.dd(), ResourceStrings.K()).Replace(ResourceStrings.o(), ResourceStrings.K()).Replace(ResourceStrings.al(), ResourceStrings.K()).Replace(ResourceStrings.dE(), ResourceStrings.K());
                metadataValue = metadataValue.Replace(ResourceStrings.de(), ResourceStrings.K()).Replace(ResourceStrings.o(), ResourceStrings.K()).Replace(ResourceStrings.dE(), ResourceStrings.K()).Replace(ResourceStrings.dF(), ResourceStrings.df());
                string normalizedInfo = infoValue;
                string normalizedMetadata = metadataValue;
                // If the normalized metadata is exactly two characters shorter, dG is inserted at
                // index 12 before comparing. For example, 22 info characters and 20 metadata
                // characters trigger the insert, while 22 and 21 compare as they are. Metadata
                // shorter than 12 characters would make Insert throw.
                if (normalizedMetadata.Length == normalizedInfo.Length - 2)
                {
                    normalizedMetadata = normalizedMetadata.Insert(12, ResourceStrings.dG());
                }
                return normalizedInfo == normalizedMetadata;
            }
            return infoValue == metadataValue;
        }

        /// <summary>
        /// Linear search of direct children only. It returns the first child with an exactly equal
        /// name, or null when there are no children or no match.
        /// </summary>
        private ImGearMetadataNode FindChild(ImGearMetadataTree tree, string name)
        {
            ImGearMetadataNode found = null;
            if (tree.Children != null && tree.Children.Count > 0)
            {
                for (int i = 0; i < tree.Children.Count; i++)
                {
                    if (tree.Children[i].Name == name)
                    {
                        found = tree.Children[i];
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Two-level lookup: the named child of node, then that child's aL leaf, whose Data is
        /// returned as text. Either level missing gives null. It expects node to be a tree and the
        /// aL child to be a leaf, because it casts both.
        /// </summary>
        private string GetChildValue(ImGearMetadataNode node, string name)
        {
            ImGearMetadataTree child = (ImGearMetadataTree)FindChild((ImGearMetadataTree)node, name);
            if (child == null)
            {
                return null;
            }
            ImGearMetadataNode valueNode = FindChild(child, ResourceStrings.aL());
            if (valueNode == null)
            {
                return null;
            }
            return ((ImGearMetadataLeaf)valueNode).Data.ToString();
        }

        /// <summary>
        /// Like GetChildValue but reads the aL leaf of node itself. A leaf node, or a tree without
        /// aL, gives null.
        /// </summary>
        private string GetNodeValue(ImGearMetadataNode node)
        {
            if (node is ImGearMetadataTree)
            {
                ImGearMetadataTree tree = (ImGearMetadataTree)node;
                ImGearMetadataNode valueNode = FindChild(tree, ResourceStrings.aL());
                if (valueNode == null)
                {
                    return null;
                }
                return ((ImGearMetadataLeaf)valueNode).Data.ToString();
            }
            return null;
        }

        /// <summary>
        /// Reads four fields from the dg child. A field that is absent stays null, and
        /// ValidateHeaders reports each null field separately.
        /// </summary>
        private HeaderInfo ReadHeaderInfo(ImGearMetadataNode node)
        {
            HeaderInfo header = new HeaderInfo();
            ImGearMetadataNode fields = FindChild((ImGearMetadataTree)node, ResourceStrings.dg());
            header.Version = GetChildValue(fields, ResourceStrings.dH());
            header.Subject = GetChildValue(fields, ResourceStrings.dh());
            header.Author = GetChildValue(fields, ResourceStrings.dI());
            header.Keywords = GetChildValue(fields, ResourceStrings.di());
            return header;
        }

        /// <summary>
        /// Reads the fields of one item inside a group from the node's dg child. Absent fields stay
        /// null and are reported by ValidateGroupItems.
        /// </summary>
        private SubInfo ReadSubInfo(ImGearMetadataNode node)
        {
            SubInfo item = new SubInfo();
            ImGearMetadataNode fields = FindChild((ImGearMetadataTree)node, ResourceStrings.dg());
            item.Title = GetChildValue(fields, ResourceStrings.dJ());
            item.Label = GetChildValue(fields, ResourceStrings.dJ());
            item.Reference = GetChildValue(fields, ResourceStrings.dj());
            return item;
        }

        /// <summary>
        /// Reads a group's identifier, category and owner, plus its items from the bO list under
        /// dl. A group without dl keeps an empty Items list, which makes ValidateRecordValues skip
        /// it.
        /// </summary>
        private GroupInfo ReadGroupInfo(ImGearMetadataNode node)
        {
            GroupInfo group = new GroupInfo();
            ImGearMetadataNode fields = FindChild((ImGearMetadataTree)node, ResourceStrings.dg());
            group.Identifier = GetChildValue(fields, ResourceStrings.dK());
            group.Category = GetChildValue(fields, ResourceStrings.dk());
            group.Owner = GetChildValue(fields, ResourceStrings.dL());
            ImGearMetadataNode itemsNode = FindChild((ImGearMetadataTree)fields, ResourceStrings.dl());
            if (itemsNode != null)
            {
                ImGearMetadataTree itemList = FindChild((ImGearMetadataTree)itemsNode, ResourceStrings.bO()) as ImGearMetadataTree;
                for (int i = 0; i < itemList.Children.Count; i++)
                {
                    group.Items.Add(ReadSubInfo(itemList.Children[i]));
                }
            }
            return group;
        }

        /// <summary>
        /// Builds one extension schema description. Key is later matched against record names, and
        /// Prefix combined with each header Version gives the property names the schema declares.
        /// </summary>
        private SectionInfo ReadSectionInfo(ImGearMetadataNode node)
        {
            SectionInfo section = new SectionInfo();
            ImGearMetadataNode fields = FindChild((ImGearMetadataTree)node, ResourceStrings.dg());
            // The type is read from a leaf at bl/bM outside dg. The code expects both nodes to be
            // present, because it casts and dereferences them without checks.
            ImGearMetadataNode typeNode = FindChild((ImGearMetadataTree)node, ResourceStrings.bl());
            ImGearMetadataNode typeValue = FindChild((ImGearMetadataTree)typeNode, ResourceStrings.bM());
            section.Key = GetChildValue(fields, ResourceStrings.dM());
            section.Prefix = GetChildValue(fields, ResourceStrings.dm());
            section.Type = ((ImGearMetadataLeaf)typeValue).Data.ToString();
            ImGearMetadataNode headersNode = FindChild((ImGearMetadataTree)fields, ResourceStrings.dN());
            ImGearMetadataNode groupsNode;
            // HasChildren is set only here, and only when the headers node exists, even if its
            // list turns out empty.
            if (headersNode != null)
            {
                section.HasChildren = true;
                ImGearMetadataTree headerList = FindChild((ImGearMetadataTree)headersNode, ResourceStrings.bO()) as ImGearMetadataTree;
                for (int i = 0; i < headerList.Children.Count; i++)
                {
                    section.Headers.Add(ReadHeaderInfo(headerList.Children[i]));
                }
            }
            groupsNode = FindChild((ImGearMetadataTree)fields, ResourceStrings.dn());
            if (groupsNode != null)
            {
                ImGearMetadataTree groupList = FindChild((ImGearMetadataTree)groupsNode, ResourceStrings.bO()) as ImGearMetadataTree;
                for (int i = 0; i < groupList.Children.Count; i++)
                {
                    section.Groups.Add(ReadGroupInfo(groupList.Children[i]));
                }
            }
            return section;
        }

        /// <summary>
        /// Follows bP, then dO, then bN from the given node. Each level reached sets a flag that
        /// ValidateRecords later uses to report the first missing level. Only bn children of the
        /// final list become sections, in document order.
        /// </summary>
        private void ReadExtensionSchemas(ImGearMetadataTree tree)
        {
            ImGearMetadataNode rootNode = FindChild(tree, ResourceStrings.bP());
            if (rootNode != null && rootNode is ImGearMetadataTree)
            {
                state.HasRootNode = true;
                ImGearMetadataNode metadataNode = FindChild((ImGearMetadataTree)rootNode, ResourceStrings.dO());
                if (metadataNode != null && metadataNode is ImGearMetadataTree)
                {
                    state.HasMetadataNode = true;
                    ImGearMetadataNode schemaNode = FindChild((ImGearMetadataTree)metadataNode, ResourceStrings.bN());
                    if (schemaNode != null && schemaNode is ImGearMetadataTree)
                    {
                        state.HasSchemaNode = true;
                        ImGearMetadataTree schemaList = (ImGearMetadataTree)schemaNode;
                        for (int i = 0; i < schemaList.Children.Count; i++)
                        {
                            ImGearMetadataNode child = schemaList.Children[i];
                            if (child.Name == ResourceStrings.bn())
                            {
                                state.Sections.Add(ReadSectionInfo(child));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for fifteen fixed names. VisitNode checks properties directly under schemas
        /// with these names, and stores every other depth-1 schema as a record for the extension
        /// checks.
        /// </summary>
        private bool IsStandardSchema(string name)
        {
            bool isStandard = false;
            if (name == ResourceStrings.bj())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.bk())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.@do())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dP())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dp())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.bh())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.bi())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dQ())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dq())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dR())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dr())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dS())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.ds())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dT())
            {
                isStandard = true;
            }
            else if (name == ResourceStrings.dt())
            {
                isStandard = true;
            }
            return isStandard;
        }

        /// <summary>
        /// Compares the node's name with each entry's name part. The first match decides which
        /// check runs, if any. A node that matches no entry is only queued in unknownNodes, and is
        /// reported later unless an extension schema declares it.
        /// </summary>
        private void CheckProperty(ImGearMetadataNode node)
        {
            bool known = false;
            foreach (string entry in knownProperties)
            {
                // Splitting on '/' gives one part for a bare name, so the check stops there. With
                // two parts the second selects the check.
                string[] parts = entry.Split(new char[]
				{
					'/'
				});
                if (node.Name == parts[0])
                {
                    known = true;
                    if (parts.Length <= 1)
                    {
                        break;
                    }
                    // After the array check the loop does not stop here. It falls through to the
                    // comparisons below, which cannot match bO, so it reaches the final break.
                    if (parts[1] == ResourceStrings.bO())
                    {
                        CheckArrayType(node);
                    }
                    if (parts[1] == ResourceStrings.bN())
                    {
                        CheckContainerType(node);
                        break;
                    }
                    if (parts[1] == ResourceStrings.dU())
                    {
                        CheckStructure(node);
                        break;
                    }
                    // A kind that matches none of the four values is accepted without further
                    // checks.
                    if (!(parts[1] == ResourceStrings.bM()))
                    {
                        break;
                    }
                    CheckQualifiedValue(node);
                    break;
                }
            }
            // A name is queued once for each occurrence, so a repeated unknown property is
            // checked, and possibly reported, once for each time it appears.
            if (!known)
            {
                unknownNodes.Add(node.Name);
            }
        }

        /// <summary>
        /// Recurses into a structured value by running CheckProperty on each child of its dg node,
        /// or of its bP node when dg is absent. A leaf node or a structure with neither child is
        /// accepted silently.
        /// </summary>
        private void CheckStructure(ImGearMetadataNode node)
        {
            if (node is ImGearMetadataTree)
            {
                ImGearMetadataTree tree = (ImGearMetadataTree)node;
                // The two child names are tried in turn, so a structure that has both is checked
                // only through dg.
                ImGearMetadataNode content = FindChild(tree, ResourceStrings.dg());
                if (content == null)
                {
                    content = FindChild(tree, ResourceStrings.bP());
                }
                if (content != null)
                {
                    ImGearMetadataTree contentTree = (ImGearMetadataTree)content;
                    if (contentTree.Children != null && contentTree.Children.Count > 0)
                    {
                        foreach (ImGearMetadataNode child in contentTree.Children)
                        {
                            CheckProperty(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a value whose text contains no ':'. For example, "abc" splits into one part and
        /// is reported, "x:abc" splits into two and passes, and "" also splits into one part and is
        /// reported. A missing value, null from GetNodeValue, is not reported.
        /// </summary>
        private void CheckQualifiedValue(ImGearMetadataNode node)
        {
            string value = GetNodeValue(node);
            if (value != null && value.Split(new char[]
			{
				':'
			}).Length == 1)
            {
                AddError(CharacterCode.Code31, ResourceStrings.du() + node.Name);
            }
        }

        /// <summary>
        /// Passes only when the node is a tree with a direct child named bN. A leaf node, or a tree
        /// with no children, is reported, and the message includes the node's name.
        /// </summary>
        private void CheckContainerType(ImGearMetadataNode node)
        {
            bool found = false;
            if (node is ImGearMetadataTree)
            {
                found = false;
                ImGearMetadataTree tree = (ImGearMetadataTree)node;
                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (object child in tree.Children)
                    {
                        if (((ImGearMetadataNode)child).Name == ResourceStrings.bN())
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            if (!found)
            {
                AddError(CharacterCode.Code31, ResourceStrings.dV() + node.Name);
            }
        }

        /// <summary>
        /// Unlike CheckContainerType, found starts as true here. A leaf node therefore passes, and
        /// only a tree lacking a direct bO child is reported.
        /// </summary>
        private void CheckArrayType(ImGearMetadataNode node)
        {
            bool found = true;
            if (node is ImGearMetadataTree)
            {
                found = false;
                ImGearMetadataTree tree = (ImGearMetadataTree)node;
                if (tree.Children != null && tree.Children.Count > 0)
                {
                    foreach (object child in tree.Children)
                    {
                        if (((ImGearMetadataNode)child).Name == ResourceStrings.bO())
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            if (!found)
            {
                AddError(CharacterCode.Code31, ResourceStrings.dv() + node.Name);
            }
        }

        /// <summary>
        /// Captures a non-standard schema node and the names of the direct children under its bP
        /// node. ValidateRecordProperties checks those names, and ValidateRecordValues searches
        /// SourceNode again later.
        /// </summary>
        private RecordInfo CreateRecordInfo(ImGearMetadataTree tree)
        {
            RecordInfo record = new RecordInfo();
            record.Name = tree.Name;
            record.SourceNode = tree;
            ImGearMetadataNode content = FindChild(tree, ResourceStrings.bP());
            if (content != null)
            {
                ImGearMetadataTree contentTree = (ImGearMetadataTree)content;
                if (contentTree.Children != null && contentTree.Children.Count > 0)
                {
                    foreach (ImGearMetadataNode child in contentTree.Children)
                    {
                        record.ChildNames.Add(child.Name);
                    }
                }
            }
            return record;
        }

        /// <summary>
        /// Acts only at depth 1, meaning direct children of the tree root. Deeper calls do nothing,
        /// although VisitChildren still walks all of them.
        /// </summary>
        private void VisitNode(ImGearMetadataTree tree, int depth)
        {
            // The dP schema is handled as the holder of extension schema descriptions. It is
            // tested before IsStandardSchema, which also lists dP, so its contents are never
            // checked as ordinary properties.
            if (tree.Name == ResourceStrings.dP() && depth == 1)
            {
                ReadExtensionSchemas(tree);
                return;
            }
            // A non-standard schema is stored as a record, and its properties are checked later
            // against extension sections. A standard schema has each direct child of its bP node
            // checked by CheckProperty now.
            if (depth == 1)
            {
                RecordInfo record;
                if (!IsStandardSchema(tree.Name))
                {
                    record = CreateRecordInfo(tree);
                    state.Records.Add(record);
                    return;
                }
                ImGearMetadataNode content = FindChild(tree, ResourceStrings.bP());
                if (content != null)
                {
                    ImGearMetadataTree contentTree = (ImGearMetadataTree)content;
                    if (contentTree.Children != null && contentTree.Children.Count > 0)
                    {
                        foreach (ImGearMetadataNode child in contentTree.Children)
                        {
                            CheckProperty(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pre-order, depth-first walk that descends only through tree nodes and skips leaves. Each
        /// child gets its own VisitNode call before its subtree is walked.
        /// </summary>
        private void VisitChildren(ImGearMetadataTree tree, int depth)
        {
            if (tree.Children != null && tree.Children.Count > 0)
            {
                for (int i = 0; i < tree.Children.Count; i++)
                {
                    if (tree.Children[i] is ImGearMetadataTree)
                    {
                        // Called with depth + 1 so the child's depth is one more than its
                        // parent's. That is why the root's direct children arrive at depth 1.
                        VisitNode((ImGearMetadataTree)(tree.Children[i]), depth + 1);
                        VisitChildren((ImGearMetadataTree)(tree.Children[i]), depth + 1);
                    }
                }
            }
        }

        /// <summary>
        /// All errors from this class go into one Code31 group under the report, with Mode.Maximum
        /// and 0 as fixed arguments. The group is found by code, or created once and placed first
        /// in the report's children. Each later error is appended to it.
        /// </summary>
        private void AddError(CharacterCode code, string message)
        {
            PreflightReport item = new PreflightReport(code, Mode.Maximum, message, 0);
            // Only the first existing child with Code31 is used, so errors from this class collect
            // under a single group even across several calls.
            PreflightReport group = null;
            if (report.ReadOnlyChildren != null)
            {
                foreach (PreflightReport child in report.ReadOnlyChildren)
                {
                    if (child.Code == CharacterCode.Code31)
                    {
                        group = child;
                        break;
                    }
                }
            }
            if (group == null)
            {
                group = new PreflightReport(CharacterCode.Code31, Mode.Maximum, ResourceStrings.dW(), 0);
                report.ChildItems.Insert(0, group);
            }
            group.ChildItems.Add(item);
        }

        /// <summary>
        /// Each header must carry all four fields. Every missing field gives its own error, so one
        /// empty header can give four. A present Keywords value is then checked as a type name
        /// against the section's groups.
        /// </summary>
        private void ValidateHeaders(SectionInfo section)
        {
            foreach (HeaderInfo header in section.Headers)
            {
                if (header.Version == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dw());
                }
                if (header.Subject == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dX());
                }
                if (header.Author == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dx());
                }
                if (header.Keywords == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.dY());
                }
                else
                {
                    ValidateValueType(header.Keywords, section, false);
                }
            }
        }

        /// <summary>
        /// Accepts a fixed set of built-in type names at once. Any other name must match the
        /// Identifier of a group in the same section. The isItem flag selects header or item
        /// wording for each message.
        /// </summary>
        private void ValidateValueType(string valueType, SectionInfo section, bool isItem)
        {
            if (valueType == ResourceStrings.dy())
            {
                return;
            }
            if (valueType == ResourceStrings.bo())
            {
                return;
            }
            if (valueType == ResourceStrings.dZ())
            {
                return;
            }
            if (valueType == ResourceStrings.bN())
            {
                return;
            }
            if (valueType == ResourceStrings.dz())
            {
                return;
            }
            if (valueType == ResourceStrings.EA())
            {
                return;
            }
            if (valueType == ResourceStrings.Ea())
            {
                return;
            }
            if (valueType == ResourceStrings.EB())
            {
                return;
            }
            if (valueType == ResourceStrings.Eb())
            {
                return;
            }
            if (valueType == ResourceStrings.EC())
            {
                return;
            }
            if (valueType == ResourceStrings.Ec())
            {
                return;
            }
            if (valueType == ResourceStrings.ED())
            {
                return;
            }
            if (valueType == ResourceStrings.Ed())
            {
                return;
            }
            if (valueType == ResourceStrings.EE())
            {
                return;
            }
            if (valueType == ResourceStrings.Ee())
            {
                return;
            }
            if (valueType == ResourceStrings.EF())
            {
                return;
            }
            if (valueType == ResourceStrings.Ef())
            {
                return;
            }
            if (valueType == ResourceStrings.EG())
            {
                return;
            }
            if (valueType == ResourceStrings.Eg())
            {
                return;
            }
            if (valueType == ResourceStrings.EH())
            {
                return;
            }
            if (valueType == ResourceStrings.Eh())
            {
                return;
            }
            if (valueType == ResourceStrings.EI())
            {
                return;
            }
            if (valueType == ResourceStrings.Ei())
            {
                return;
            }
            if (valueType == ResourceStrings.EJ())
            {
                return;
            }
            if (valueType == ResourceStrings.Ej())
            {
                return;
            }
            if (valueType == ResourceStrings.dU())
            {
                return;
            }
            if (valueType == ResourceStrings.bO())
            {
                return;
            }
            if (valueType == ResourceStrings.EK())
            {
                return;
            }
            if (valueType == ResourceStrings.Ek())
            {
                return;
            }
            if (valueType == ResourceStrings.EL())
            {
                return;
            }
            if (valueType == ResourceStrings.El())
            {
                return;
            }
            if (valueType == ResourceStrings.EM())
            {
                return;
            }
            if (valueType == ResourceStrings.Em())
            {
                return;
            }
            if (valueType == ResourceStrings.EN())
            {
                return;
            }
            if (valueType == ResourceStrings.bM())
            {
                return;
            }
            if (valueType == ResourceStrings.En())
            {
                return;
            }
            if (valueType == ResourceStrings.EO())
            {
                return;
            }
            if (valueType == ResourceStrings.Eo())
            {
                return;
            }
            // Only the first group with a matching Identifier is checked. Category and Owner are
            // each reported when missing, and the method returns.
            foreach (GroupInfo group in section.Groups)
            {
                if (group.Identifier == valueType)
                {
                    if (group.Category == null)
                    {
                        if (!isItem)
                        {
                            AddError(CharacterCode.Code31, ResourceStrings.EP());
                        }
                        else
                        {
                            AddError(CharacterCode.Code31, ResourceStrings.Ep());
                        }
                    }
                    if (group.Owner == null)
                    {
                        if (!isItem)
                        {
                            AddError(CharacterCode.Code31, ResourceStrings.EQ());
                        }
                        else
                        {
                            AddError(CharacterCode.Code31, ResourceStrings.Eq());
                        }
                    }
                    // Recursion is limited to one level: ValidateGroupItems calls back with isItem
                    // set to true, and that path never goes into items again.
                    if (!isItem)
                    {
                        ValidateGroupItems(group, section);
                    }
                    return;
                }
            }
            // No built-in name and no group matched, so the type is unknown. Items and headers get
            // different messages.
            if (isItem)
            {
                AddError(CharacterCode.Code31, ResourceStrings.ER());
                return;
            }
            AddError(CharacterCode.Code31, ResourceStrings.Er());
        }

        /// <summary>
        /// Each item must have a title, a label and a reference. A present reference is then
        /// checked as a type name in the same section, with item wording for any error.
        /// </summary>
        private void ValidateGroupItems(GroupInfo group, SectionInfo section)
        {
            foreach (SubInfo item in group.Items)
            {
                if (item.Title == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.ES());
                }
                if (item.Label == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.Es());
                }
                if (item.Reference == null)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.ET());
                }
                else
                {
                    ValidateValueType(item.Reference, section, true);
                }
            }
        }

        /// <summary>
        /// Runs only when the walk found non-standard schemas. It reports just the first missing
        /// level of the extension container (root, then metadata, then schema list), and in that
        /// case checks no records. Otherwise each record is matched by name to the first section
        /// whose Key equals it.
        /// </summary>
        private void ValidateRecords()
        {
            if (state.Records.Count > 0)
            {
                if (state.HasRootNode)
                {
                    if (state.HasMetadataNode)
                    {
                        if (state.HasSchemaNode)
                        {
                            for (int recordIndex = 0; recordIndex < state.Records.Count; recordIndex++)
                            {
                                bool matched = false;
                                for (int sectionIndex = 0; sectionIndex < state.Sections.Count; sectionIndex++)
                                {
                                    // Only the first section with an equal Key is used. A record
                                    // without one gets its own "no matching section" error after
                                    // the inner loop.
                                    if (state.Records[recordIndex].Name == state.Sections[sectionIndex].Key)
                                    {
                                        matched = true;
                                        // A matched section whose Type differs from Et is
                                        // reported, and its headers, properties and values are
                                        // skipped.
                                        if (state.Sections[sectionIndex].Type != ResourceStrings.Et())
                                        {
                                            AddError(CharacterCode.Code31, ResourceStrings.EU());
                                            break;
                                        }
                                        ValidateHeaders(state.Sections[sectionIndex]);
                                        ValidateRecordProperties(state.Records[recordIndex], state.Sections[sectionIndex]);
                                        ValidateRecordValues(state.Records[recordIndex], state.Sections[sectionIndex]);
                                        break;
                                    }
                                }
                                if (!matched)
                                {
                                    AddError(CharacterCode.Code31, ResourceStrings.Eu());
                                }
                            }
                            return;
                        }
                        AddError(CharacterCode.Code31, ResourceStrings.EV());
                        return;
                    }
                    AddError(CharacterCode.Code31, ResourceStrings.Ev());
                    return;
                }
                AddError(CharacterCode.Code31, ResourceStrings.EW());
            }
        }

        /// <summary>
        /// Every property under the record must be declared by a header of its matched section. The
        /// expected name is Prefix, then the ResourceStrings.o separator, then the header's
        /// Version. For example, prefix P and Version V give P, then the separator, then V.
        /// </summary>
        private void ValidateRecordProperties(RecordInfo record, SectionInfo section)
        {
            foreach (string childName in record.ChildNames)
            {
                bool declared = false;
                foreach (HeaderInfo header in section.Headers)
                {
                    if (section.Prefix + ResourceStrings.o() + header.Version == childName)
                    {
                        declared = true;
                        break;
                    }
                }
                if (!declared)
                {
                    AddError(CharacterCode.Code31, ResourceStrings.Ew() + childName);
                }
            }
        }

        /// <summary>
        /// For each header whose Keywords names a group that has items, the property with that
        /// header's full name is looked up. It is reported when it holds a plain aL value and has
        /// no dg fields child. Headers without such a group, or properties that are absent, are
        /// skipped.
        /// </summary>
        private void ValidateRecordValues(RecordInfo record, SectionInfo section)
        {
            ImGearMetadataTree content = (ImGearMetadataTree)FindChild(record.SourceNode, ResourceStrings.bP());
            if (content != null)
            {
                foreach (HeaderInfo header in section.Headers)
                {
                    // FindGroup compares with ==, so a header with null Keywords matches a group
                    // whose Identifier is also null.
                    GroupInfo group = section.FindGroup(header.Keywords);
                    if (group != null && group.Items.Count > 0)
                    {
                        string propertyName = section.Prefix + ResourceStrings.o() + header.Version;
                        ImGearMetadataTree property = (ImGearMetadataTree)FindChild(content, propertyName);
                        if (property != null)
                        {
                            ImGearMetadataNode valueNode = FindChild(property, ResourceStrings.aL());
                            ImGearMetadataNode fieldsNode = FindChild(property, ResourceStrings.dg());
                            if (valueNode != null && fieldsNode == null)
                            {
                                AddError(CharacterCode.Code31, ResourceStrings.EX());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the metadata stream from the document root under key ak, stores its bytes as UTF-8
        /// text in xmlPacket, then parses the same bytes into a metadata tree. It returns null when
        /// there is no stream or the stream has no bytes.
        /// </summary>
        private ImGearMetadataNode ReadMetadata()
        {
            ImGearMetadataTree tree = null;
            using (ImGearPDFBasDict root = document.GetRoot())
            {
                ImGearPDFBasStream metadataStream = null;
                ImGearPDFAtom metadataKey = new ImGearPDFAtom(ResourceStrings.ak());
                // The entry is used only if it exists and is a stream. Any other object type
                // leaves metadataStream null, so xmlPacket also stays null.
                if (root.Known(metadataKey))
                {
                    metadataStream = (root.Get(metadataKey) as ImGearPDFBasStream);
                }
                if (metadataStream != null)
                {
                    using (Stream stream = new MemoryStream(metadataStream.Value, false))
                    {
                        // The whole stream is copied into a buffer of its full length before
                        // decoding. For a zero-length stream the buffer is empty and xmlPacket
                        // becomes "".
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        // The read above left the position at the end. Rewinding lets the codec
                        // parse from the first byte.
                        stream.Seek(0L, SeekOrigin.Begin);
                        xmlPacket = Encoding.UTF8.GetString(buffer);
                        // Only a non-empty stream is parsed, and only a non-null result gets its
                        // Format and Tag set.
                        if (stream.Length > 0L)
                        {
                            tree = global::App.ByteConversion.XmpCodec.ReadMetadata(stream);
                            if (tree != null)
                            {
                                tree.Format = ImGearMetadataFormats.XMP;
                                tree.Tag = 14;
                            }
                        }
                    }
                    metadataStream.Dispose();
                }
            }
            return tree;
        }

        /// <summary>
        /// One header entry of an extension schema, read by ReadHeaderInfo. Version forms part of a
        /// declared property name, and Keywords is checked as a type name.
        /// </summary>
        internal class HeaderInfo
        {
            internal string Version;

            internal string Subject;

            internal string Author;

            internal string Keywords;
        }

        /// <summary>
        /// One item in a group, read by ReadSubInfo. Reference is checked as a type name by
        /// ValidateGroupItems.
        /// </summary>
        internal class SubInfo
        {
            internal string Title;

            internal string Label;

            internal string Reference;
        }

        /// <summary>
        /// A group declared in an extension schema. ValidateValueType and FindGroup find it by
        /// Identifier.
        /// </summary>
        internal class GroupInfo
        {
            internal string Identifier;

            internal string Category;

            internal string Owner;

            internal List<SubInfo> Items = new List<SubInfo>();
        }

        /// <summary>
        /// One extension schema description gathered by ReadSectionInfo. Records are matched to it
        /// by Key, and its headers define the names that properties may use.
        /// </summary>
        internal class SectionInfo
        {
            internal string Key;

            internal string Type;

            internal string Prefix;

            /// <summary>
            /// Set by ReadSectionInfo when a headers node exists. No other shown code reads it.
            /// </summary>
            internal bool HasChildren;

            /// <summary>
            /// Linear search that returns the first group whose Identifier equals the argument, or
            /// null if none does.
            /// </summary>
            internal GroupInfo FindGroup(string identifier)
            {
                foreach (GroupInfo group in Groups)
                {
                    if (group.Identifier == identifier)
                    {
                        return group;
                    }
                }
                return null;
            }

            internal List<HeaderInfo> Headers = new List<HeaderInfo>();

            internal List<GroupInfo> Groups = new List<GroupInfo>();
        }

        /// <summary>
        /// A depth-1 schema that is not standard. Name is matched against section keys, and
        /// ChildNames lists its direct properties for checking.
        /// </summary>
        internal class RecordInfo
        {
            internal string Name;

            internal ImGearMetadataTree SourceNode;

            internal List<string> ChildNames = new List<string>();
        }

        /// <summary>
        /// Shared results of the tree walk. The three flags record how far ReadExtensionSchemas got
        /// into the extension container, and the two lists collect sections and records for the
        /// later passes.
        /// </summary>
        internal class ValidationState
        {
            internal bool HasRootNode;

            internal bool HasMetadataNode;

            internal bool HasSchemaNode;

            internal List<SectionInfo> Sections = new List<SectionInfo>();

            internal List<RecordInfo> Records = new List<RecordInfo>();
        }
    }
}
