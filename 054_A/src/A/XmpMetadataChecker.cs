/*
 * Checks the XMP metadata of a PDF document during preflight and records every problem it finds as
 * an entry in a preflight report. Validate first has ReadMetadata load the catalog's metadata
 * stream as raw UTF-8 text and as a metadata tree. If the text parses as XML, Walk goes through
 * the tree: each node at depth one is read as extension schema declarations, recorded as a used
 * custom schema, or has its properties checked against a fixed list of known names. After the
 * walk, CheckExtensionSchemas matches used schemas to their declarations, CheckDefinedProperties
 * compares document info entries with their XMP values and looks up unknown properties, and
 * CheckHeader scans the first line of the text. The collected lists and extension info live in
 * fields that nothing resets, so a second Validate call on the same instance adds to what the
 * first call gathered.
 */
namespace A
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.PDF;
    using System.Collections.Generic;
    
    /// <summary>
    /// Holds the state of one validation run: the raw text and parsed tree from ReadMetadata, plus
    /// the property lists and extension info that the tree walk fills and the later checks read.
    /// </summary>
    internal sealed class XmpMetadataChecker
    {
        private ImGearPDFDocument document;
        
        private ImGearPDFPreflightReport report;
        
        private ImGearPDFPreflightProfile profile;
        
        /// <summary>
        /// The metadata stream decoded as UTF-8 by ReadMetadata. It stays null when the catalog has
        /// no metadata stream and is empty when the stream is empty; in both cases Validate never
        /// gets to CheckHeader, which reads it without a null check.
        /// </summary>
        private string xmpText;
        
        /// <summary>
        /// The parsed metadata tree. It is null when there is no stream, the stream is empty, or
        /// the parser returned null, and Validate then skips the walk and every tree-based check.
        /// </summary>
        private ImGearMetadataTree metadataTree;
        
        /// <summary>
        /// Created in the constructor over the same document. CheckInfoEntry passes it each info
        /// key through D, treats a false return as an issue, and compares the string that D puts
        /// out with the info value.
        /// </summary>
        private KQC infoReader;
        
        /// <summary>
        /// The document info keys that CheckDefinedProperties passes, one at a time, to
        /// CheckInfoEntry. The last two entries are the same two keys that ValuesMatch normalises
        /// before comparing, while the other six are compared exactly.
        /// </summary>
        private List<string> documentInfoKeys = new List<string>() { CVC.B(11759), CVC.B(11770), CVC.B(11783), CVC.B(11798), CVC.B(11815), CVC.B(11830), CVC.B(6486), CVC.B(6511) };
        
        /// <summary>
        /// Each entry is a property name, optionally followed by '/' and a structure tag.
        /// CheckProperty matches the part before the slash against a node name and uses the part
        /// after it to pick a structural check. The scan stops at the first match, so when a name
        /// appears more than once, only its first entry is used.
        /// </summary>
        private List<string> knownProperties = new List<string>() {
                CVC.B(11847),
                CVC.B(11864),
                CVC.B(11893),
                CVC.B(11914),
                CVC.B(11943),
                CVC.B(11966),
                CVC.B(11981),
                CVC.B(12010),
                CVC.B(12029),
                CVC.B(12056),
                CVC.B(12079),
                CVC.B(12104),
                CVC.B(12127),
                CVC.B(12146),
                CVC.B(12165),
                CVC.B(12180),
                CVC.B(12205),
                CVC.B(12230),
                CVC.B(12259),
                CVC.B(12290),
                CVC.B(12319),
                CVC.B(12348),
                CVC.B(12381),
                CVC.B(12414),
                CVC.B(12437),
                CVC.B(12474),
                CVC.B(12493),
                CVC.B(12518),
                CVC.B(12539),
                CVC.B(12568),
                CVC.B(12599),
                CVC.B(12628),
                CVC.B(12657),
                CVC.B(12690),
                CVC.B(12715),
                CVC.B(12738),
                CVC.B(12775),
                CVC.B(12794),
                CVC.B(12819),
                CVC.B(12840),
                CVC.B(11914),
                CVC.B(11943),
                CVC.B(11966),
                CVC.B(11981),
                CVC.B(12010),
                CVC.B(12029),
                CVC.B(12056),
                CVC.B(12079),
                CVC.B(12104),
                CVC.B(12127),
                CVC.B(12146),
                CVC.B(12165),
                CVC.B(12869),
                CVC.B(12928),
                CVC.B(12961),
                CVC.B(12988),
                CVC.B(13021),
                CVC.B(13080),
                CVC.B(13107),
                CVC.B(13136),
                CVC.B(13165),
                CVC.B(13206),
                CVC.B(13247),
                CVC.B(13290),
                CVC.B(13321),
                CVC.B(13358),
                CVC.B(13381),
                CVC.B(13418),
                CVC.B(13477),
                CVC.B(13510),
                CVC.B(13537),
                CVC.B(13570),
                CVC.B(13629),
                CVC.B(13656),
                CVC.B(13685),
                CVC.B(13714),
                CVC.B(13755),
                CVC.B(13796),
                CVC.B(13839),
                CVC.B(13870),
                CVC.B(13899),
                CVC.B(13932),
                CVC.B(13969),
                CVC.B(13996),
                CVC.B(14029),
                CVC.B(14070),
                CVC.B(14113),
                CVC.B(14156),
                CVC.B(14189),
                CVC.B(14220),
                CVC.B(14261),
                CVC.B(14306),
                CVC.B(14349),
                CVC.B(14382),
                CVC.B(14413),
                CVC.B(14454),
                CVC.B(14499),
                CVC.B(14560),
                CVC.B(14593),
                CVC.B(14634),
                CVC.B(14683),
                CVC.B(14726),
                CVC.B(14769),
                CVC.B(14802),
                CVC.B(14835),
                CVC.B(14874),
                CVC.B(14917),
                CVC.B(14948),
                CVC.B(15001),
                CVC.B(15046),
                CVC.B(15095),
                CVC.B(15122),
                CVC.B(15165),
                CVC.B(15184),
                CVC.B(15205),
                CVC.B(15232),
                CVC.B(15255),
                CVC.B(15284),
                CVC.B(15335),
                CVC.B(15382),
                CVC.B(15419),
                CVC.B(15448),
                CVC.B(15483),
                CVC.B(15516),
                CVC.B(15559),
                CVC.B(15596),
                CVC.B(15641),
                CVC.B(15674),
                CVC.B(15705),
                CVC.B(15770),
                CVC.B(15833),
                CVC.B(15868),
                CVC.B(15905),
                CVC.B(15938),
                CVC.B(15971),
                CVC.B(16002),
                CVC.B(16025),
                CVC.B(16062),
                CVC.B(16091),
                CVC.B(16126),
                CVC.B(16175),
                CVC.B(16224),
                CVC.B(16271),
                CVC.B(16296),
                CVC.B(16319),
                CVC.B(16344),
                CVC.B(16373),
                CVC.B(16400),
                CVC.B(16427),
                CVC.B(16454),
                CVC.B(16483),
                CVC.B(16510),
                CVC.B(16535),
                CVC.B(16560),
                CVC.B(16599),
                CVC.B(16622),
                CVC.B(16653),
                CVC.B(16698),
                CVC.B(16729),
                CVC.B(16750),
                CVC.B(16785),
                CVC.B(16814),
                CVC.B(16837),
                CVC.B(16866),
                CVC.B(16893),
                CVC.B(16924),
                CVC.B(16941),
                CVC.B(16968),
                CVC.B(17003),
                CVC.B(17026),
                CVC.B(17063),
                CVC.B(17104),
                CVC.B(17137),
                CVC.B(17178),
                CVC.B(17219),
                CVC.B(17258),
                CVC.B(17299),
                CVC.B(17342),
                CVC.B(17369),
                CVC.B(17410),
                CVC.B(17447)
            };
        
        /// <summary>
        /// Names of property nodes that CheckProperty could not find in knownProperties, in the
        /// order they were met. CheckDefinedProperties later looks each one up among the declared
        /// extension schema properties.
        /// </summary>
        internal List<string> undefinedProperties = new List<string>();
        
        internal List<string> additionalProperties = new List<string>();
        
        /// <summary>
        /// Filled during Walk: ReadExtensionSchemas sets the flags and declared schemas, and
        /// VisitNode appends the used schemas. CheckExtensionSchemas and CheckDefinedProperties
        /// read it, which is why both must run after Walk.
        /// </summary>
        private XmpMetadataChecker.ExtensionInfo extension = new XmpMetadataChecker.ExtensionInfo();
        
        /// <summary>
        /// Only stores the arguments and creates infoReader; nothing is read from the document
        /// until Validate runs.
        /// </summary>
        internal XmpMetadataChecker(ImGearPDFDocument document, ImGearPDFPreflightReport report, ImGearPDFPreflightProfile profile)
        {
            this.document = document;
            this.report = report;
            this.profile = profile;
            this.infoReader = new KQC(this.document);
        }

        /// <summary>
        /// Entry point. ReadMetadata must run first because it sets both metadataTree and xmpText,
        /// and Walk must run before the three checks that read what the walk collected.
        /// </summary>
        public void Validate()
        {
            // Only profile value 0 and PDFA_1B_2005 are checked; for any other profile the method
            // returns without touching the report.
            if (((int)(this.profile) == 0) 
                        || (this.profile == ImGearPDFPreflightProfile.PDFA_1B_2005))
            {
                // ReadMetadata builds an ImGearMetadataTree and returns it as a node, so this cast
                // only restores its type. A null result is recorded as an issue, but the text
                // checks below still run.
                this.metadataTree = ((ImGearMetadataTree)(this.ReadMetadata()));
                if ((this.metadataTree == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(5694));
                }

                // Stays false when there is no stream or the text is empty. Both cases therefore
                // fall to the else branch and record the not-well-formed issue as well.
                bool isWellFormed = false;
                if ((this.xmpText != null))
                {
                    if ((this.xmpText.Length > 0))
                    {
                        // A missing required substring is recorded, but parsing still goes ahead,
                        // so the same text can produce this issue and later ones too.
                        if ((this.xmpText.Contains(CVC.B(5793)) == false))
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(5808));
                        }

                        isWellFormed = this.IsWellFormedXml(this.xmpText);
                    }
                }

                // When the text is well formed but the tree is null, nothing further runs and no
                // extra issue is added beyond the one from the null check above.
                if (isWellFormed)
                {
                    if ((this.metadataTree != null))
                    {
                        // The root is depth 0, so its direct children are visited at depth 1, the
                        // only depth at which VisitNode acts.
                        this.Walk(this.metadataTree, 0);
                        // Runs before CheckDefinedProperties. The two share the declared schemas
                        // in extension but do not depend on each other's output.
                        this.CheckExtensionSchemas();
                        this.CheckDefinedProperties();
                        this.CheckHeader();
                    }
                }
                else
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(5911));
                }
            }
        }
        
        /// <summary>
        /// Reads the whole string with default XmlReader settings and reports false on any
        /// exception thrown while reading. Because the default settings prohibit DTD processing, a
        /// DOCTYPE declaration also makes the text count as not well formed.
        /// </summary>
        private bool IsWellFormedXml(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                try
                {
                    // The loop body is empty because only the act of reading matters: XmlReader
                    // throws at the first structural error it meets.
                    while (reader.Read())
                    {
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Isolates the first line of the text and records an issue for each of two substrings
        /// found anywhere in it.
        /// </summary>
        private void CheckHeader()
        {
            string firstLine = this.xmpText;
            // The first line ends at the first line feed. Only when there is none does it end at
            // the first carriage return. For "abc\r\ndef" the line feed is at index 4, so the line
            // is "abc\r" and still carries its carriage return.
            int lineEnd = firstLine.IndexOf(((char)(10)));
            if ((lineEnd < 0))
            {
                lineEnd = firstLine.IndexOf(((char)(13)));
            }

            // With no line break at all, the whole text counts as the first line.
            if ((lineEnd >= 0))
            {
                firstLine = firstLine.Substring(0, lineEnd);
            }

            if ((firstLine.IndexOf(CVC.B(5956)) >= 0))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(5967));
            }

            if ((firstLine.IndexOf(CVC.B(6074)) >= 0))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(6091));
            }
        }
        
        /// <summary>
        /// First compares every info key with its XMP value. Then each name in undefinedProperties
        /// must match some declared extension property, or it gets an issue that includes the name.
        /// </summary>
        private void CheckDefinedProperties()
        {
            foreach (string key in this.documentInfoKeys)
            {
                this.CheckInfoEntry(key);
            }

            foreach (string property in this.undefinedProperties)
            {
                bool found = false;
                // Linear search over every property of every declared schema. It breaks out of
                // both loops at the first match, so each undefined name costs at most one issue.
                foreach (XmpMetadataChecker.SchemaDefinition schema in this.extension.Schemas)
                {
                    foreach (XmpMetadataChecker.PropertyDefinition definition in schema.Properties)
                    {
                        // The expected name is the schema prefix, the fixed separator string, then
                        // the property name. A null Prefix or Name joins as an empty string under
                        // C# string concatenation, so it does not throw.
                        if (((schema.Prefix + (CVC.B(6204) + definition.Name)) == property))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                if ((found == false))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(6207) + property));
                }
            }
        }
        
        /// <summary>
        /// Compares one document info entry with its XMP counterpart and records at most one issue
        /// per key.
        /// </summary>
        private void CheckInfoEntry(string key)
        {
            // A null or empty result from NX ends the check for this key silently, so absent info
            // entries never produce issues.
            string infoValue = this.document.PDFDoc.NX(key);
            if ((infoValue != null))
            {
                if ((infoValue != string.Empty))
                {
                    string xmpValue;
                    // A false return means there is nothing to compare. The issue names the key,
                    // and the method returns before ValuesMatch runs.
                    if ((this.infoReader.D(key, out xmpValue) == false))
                    {
                        this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, ((CVC.B(6246) + key) 
                                        + CVC.B(6285)));
                        return;
                    }

                    if ((this.ValuesMatch(key, infoValue, xmpValue) == false))
                    {
                        this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(6246) + (key + CVC.B(6415))));
                    }
                }
            }
        }
        
        /// <summary>
        /// Compares an info value with an XMP value. For the two keys checked here, both strings
        /// are normalised first by removing several fixed substrings (not the same set on each
        /// side) and replacing one more on the XMP side. All other keys use an exact ordinal
        /// comparison.
        /// </summary>
        private bool ValuesMatch(string key, string infoValue, string xmpValue)
        {
            if (((key == CVC.B(6486)) 
                        || (key == CVC.B(6511))))
            {
                infoValue = infoValue.Replace(CVC.B(3820), "").Replace(CVC.B(6204), "").Replace(CVC.B(6526), "").Replace(CVC.B(6529), "");
                xmpValue = xmpValue.Replace(CVC.B(2863), "").Replace(CVC.B(6204), "").Replace(CVC.B(6529), "").Replace(CVC.B(6532), CVC.B(6543));
                string infoDate = infoValue;
                string xmpDate = xmpValue;
                // When the normalised XMP string is exactly two characters shorter, a fixed string
                // is inserted at index 12 before comparing. For example, an info string of 16
                // characters and an XMP string of 14 triggers the insert. String.Insert throws
                // when the XMP string has fewer than 12 characters.
                if ((xmpDate.Length == (infoDate.Length - 2)))
                {
                    xmpDate = xmpDate.Insert(12, CVC.B(6546));
                }

                return (infoDate == xmpDate);
            }

            return (infoValue == xmpValue);
        }
        
        /// <summary>
        /// Linear scan that returns the first direct child whose name equals the given name exactly
        /// (case-sensitive), or null when there are no children or none match. The tree argument
        /// must not be null.
        /// </summary>
        private ImGearMetadataNode FindChild(ImGearMetadataTree tree, string name)
        {
            ImGearMetadataNode result = null;
            if ((tree.Children != null))
            {
                if ((tree.Children.Count > 0))
                {
                    int index = 0;
                    while ((index < tree.Children.Count))
                    {
                        if ((tree.Children[index].Name == name))
                        {
                            result = tree.Children[index];
                            break;
                        }

                        index = (index + 1);
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Two-level lookup: first the named child of the node, then that child's fixed-name child,
        /// whose leaf Data is returned as a string. It returns null if either step finds nothing.
        /// The node must be a non-null tree, and the inner child must be a leaf, or the casts
        /// throw.
        /// </summary>
        private string GetChildValue(ImGearMetadataNode node, string name)
        {
            ImGearMetadataTree child = ((ImGearMetadataTree)(this.FindChild(((ImGearMetadataTree)(node)), name)));
            if ((child == null))
            {
                return null;
            }

            ImGearMetadataNode leaf = this.FindChild(child, CVC.B(6551));
            if ((leaf == null))
            {
                return null;
            }
            
            return ((ImGearMetadataLeaf)(leaf)).Data.ToString();
        }
        
        /// <summary>
        /// Same fixed-name lookup as GetChildValue but one level up, taken straight from the node.
        /// A leaf node, or a tree without that child, yields null.
        /// </summary>
        private string GetValue(ImGearMetadataNode node)
        {
            if ((node is ImGearMetadataTree))
            {
                ImGearMetadataTree tree = ((ImGearMetadataTree)(node));
                ImGearMetadataNode leaf = this.FindChild(tree, CVC.B(6551));
                if ((leaf == null))
                {
                    return null;
                }
                
                return ((ImGearMetadataLeaf)(leaf)).Data.ToString();
            }

            return null;
        }
        
        /// <summary>
        /// Reads one property declaration from the node's content child. Any of the four values
        /// that is absent stays null, and CheckSchemaProperties later reports each null separately.
        /// </summary>
        private XmpMetadataChecker.PropertyDefinition ReadProperty(ImGearMetadataNode node)
        {
            XmpMetadataChecker.PropertyDefinition property = new XmpMetadataChecker.PropertyDefinition();
            ImGearMetadataNode content = this.FindChild(((ImGearMetadataTree)(node)), CVC.B(6562));
            property.Name = this.GetChildValue(content, CVC.B(6575));
            property.Category = this.GetChildValue(content, CVC.B(6610));
            property.Description = this.GetChildValue(content, CVC.B(6653));
            property.ValueType = this.GetChildValue(content, CVC.B(6702));
            return property;
        }
        
        /// <summary>
        /// Reads one field declaration from the node's content child. Values that are absent stay
        /// null and are reported by CheckTypeFields.
        /// </summary>
        private XmpMetadataChecker.FieldDefinition ReadField(ImGearMetadataNode node)
        {
            XmpMetadataChecker.FieldDefinition field = new XmpMetadataChecker.FieldDefinition();
            ImGearMetadataNode content = this.FindChild(((ImGearMetadataTree)(node)), CVC.B(6562));
            field.Name = this.GetChildValue(content, CVC.B(6747));
            field.Description = this.GetChildValue(content, CVC.B(6747));
            field.ValueType = this.GetChildValue(content, CVC.B(6776));
            return field;
        }
        
        /// <summary>
        /// Reads one value type declaration. Type, namespace and description may each be null. The
        /// field list is optional; when it is present, its sequence child supplies the fields in
        /// document order.
        /// </summary>
        private XmpMetadataChecker.ValueTypeDefinition ReadValueType(ImGearMetadataNode node)
        {
            XmpMetadataChecker.ValueTypeDefinition valueType = new XmpMetadataChecker.ValueTypeDefinition();
            ImGearMetadataNode content = this.FindChild(((ImGearMetadataTree)(node)), CVC.B(6562));
            valueType.Type = this.GetChildValue(content, CVC.B(6815));
            valueType.NamespaceUri = this.GetChildValue(content, CVC.B(6842));
            valueType.Description = this.GetChildValue(content, CVC.B(6885));
            ImGearMetadataNode fieldsNode = this.FindChild(((ImGearMetadataTree)(content)), CVC.B(6926));
            if ((fieldsNode != null))
            {
                // The 'as' cast gives null when there is no sequence child or it is a leaf. The
                // loop below then dereferences it, so a fields node without a sequence tree throws
                // here.
                ImGearMetadataTree sequence = (this.FindChild(((ImGearMetadataTree)(fieldsNode)), CVC.B(6955)) as ImGearMetadataTree);
                int index = 0;
                while ((index < sequence.Children.Count))
                {
                    valueType.Fields.Add(this.ReadField(sequence.Children[index]));
                    index = (index + 1);
                }
            }
            
            return valueType;
        }
        
        /// <summary>
        /// Builds one declared schema from a bag item: namespace and prefix from the content child,
        /// an attribute value from the attributes child, then optional property and value type
        /// lists, each read in document order from a sequence child.
        /// </summary>
        private XmpMetadataChecker.SchemaDefinition ReadSchema(ImGearMetadataNode node)
        {
            XmpMetadataChecker.SchemaDefinition schema = new XmpMetadataChecker.SchemaDefinition();
            ImGearMetadataNode content = this.FindChild(((ImGearMetadataTree)(node)), CVC.B(6562));
            ImGearMetadataNode attributes = this.FindChild(((ImGearMetadataTree)(node)), CVC.B(6962));
            // The attributes child and its named attribute are not null-checked: the casts and the
            // Data access below require both to exist, and the attribute must be a leaf.
            ImGearMetadataNode attribute = this.FindChild(((ImGearMetadataTree)(attributes)), CVC.B(6981));
            schema.NamespaceUri = this.GetChildValue(content, CVC.B(6988));
            schema.Prefix = this.GetChildValue(content, CVC.B(7035));
            schema.AttributeValue = ((ImGearMetadataLeaf)(attribute)).Data.ToString();
            ImGearMetadataNode propertiesNode = this.FindChild(((ImGearMetadataTree)(content)), CVC.B(7070));
            if ((propertiesNode != null))
            {
                // Set as soon as the properties node exists, even if its sequence turns out to be
                // empty.
                schema.HasProperties = true;
                ImGearMetadataTree propertySequence = (this.FindChild(((ImGearMetadataTree)(propertiesNode)), CVC.B(6955)) as ImGearMetadataTree);
                int propertyIndex = 0;
                while ((propertyIndex < propertySequence.Children.Count))
                {
                    schema.Properties.Add(this.ReadProperty(propertySequence.Children[propertyIndex]));
                    propertyIndex = (propertyIndex + 1);
                }
            }
            
            ImGearMetadataNode valueTypesNode = this.FindChild(((ImGearMetadataTree)(content)), CVC.B(7109));
            if ((valueTypesNode != null))
            {
                ImGearMetadataTree valueTypeSequence = (this.FindChild(((ImGearMetadataTree)(valueTypesNode)), CVC.B(6955)) as ImGearMetadataTree);
                int valueTypeIndex = 0;
                while ((valueTypeIndex < valueTypeSequence.Children.Count))
                {
                    schema.ValueTypes.Add(this.ReadValueType(valueTypeSequence.Children[valueTypeIndex]));
                    valueTypeIndex = (valueTypeIndex + 1);
                }
            }
            
            return schema;
        }
        
        /// <summary>
        /// Descends three fixed levels: description, schemas container, then bag. Each flag is set
        /// as soon as its level is found as a tree, so CheckExtensionSchemas can tell which level
        /// is missing. Only bag children with one specific name become schema definitions; other
        /// children are skipped. Each call appends to the same Schemas list.
        /// </summary>
        private void ReadExtensionSchemas(ImGearMetadataTree tree)
        {
            ImGearMetadataNode description = this.FindChild(tree, CVC.B(7150));
            if (((description != null) 
                        && ((description is ImGearMetadataTree) == true)))
            {
                this.extension.HasDescription = true;
                ImGearMetadataNode schemas = this.FindChild(((ImGearMetadataTree)(description)), CVC.B(7171));
                if (((schemas != null) 
                            && ((schemas is ImGearMetadataTree) == true)))
                {
                    this.extension.HasSchemas = true;
                    ImGearMetadataNode schemaBag = this.FindChild(((ImGearMetadataTree)(schemas)), CVC.B(7214));
                    if (((schemaBag != null) 
                                && ((schemaBag is ImGearMetadataTree) == true)))
                    {
                        this.extension.HasSchemaBag = true;
                        ImGearMetadataTree bag = ((ImGearMetadataTree)(schemaBag));
                        int index = 0;
                        while ((index < bag.Children.Count))
                        {
                            ImGearMetadataNode item = bag.Children[index];
                            if ((item.Name == CVC.B(7221)))
                            {
                                this.extension.Schemas.Add(this.ReadSchema(item));
                            }

                            index = (index + 1);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns true for exactly 15 fixed names, compared exactly. One of them is also the name
        /// VisitNode handles first as the extension node, so that name never reaches this method at
        /// depth 1.
        /// </summary>
        private bool IsPredefinedSchema(string name)
        {
            bool result = false;
            if ((name == CVC.B(7230)))
            {
                result = true;
            }
            else
            {
                if ((name == CVC.B(7293)))
                {
                    result = true;
                }
                else
                {
                    if ((name == CVC.B(7350)))
                    {
                        result = true;
                    }
                    else
                    {
                        if ((name == CVC.B(7421)))
                        {
                            result = true;
                        }
                        else
                        {
                            if ((name == CVC.B(7498)))
                            {
                                result = true;
                            }
                            else
                            {
                                if ((name == CVC.B(7561)))
                                {
                                    result = true;
                                }
                                else
                                {
                                    if ((name == CVC.B(7618)))
                                    {
                                        result = true;
                                    }
                                    else
                                    {
                                        if ((name == CVC.B(7683)))
                                        {
                                            result = true;
                                        }
                                        else
                                        {
                                            if ((name == CVC.B(7746)))
                                            {
                                                result = true;
                                            }
                                            else
                                            {
                                                if ((name == CVC.B(7813)))
                                                {
                                                    result = true;
                                                }
                                                else
                                                {
                                                    if ((name == CVC.B(7896)))
                                                    {
                                                        result = true;
                                                    }
                                                    else
                                                    {
                                                        if ((name == CVC.B(7965)))
                                                        {
                                                            result = true;
                                                        }
                                                        else
                                                        {
                                                            if ((name == CVC.B(8052)))
                                                            {
                                                                result = true;
                                                            }
                                                            else
                                                            {
                                                                if ((name == CVC.B(8111)))
                                                                {
                                                                    result = true;
                                                                }
                                                                else
                                                                {
                                                                    if ((name == CVC.B(8170)))
                                                                    {
                                                                        result = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Looks the node's name up in knownProperties. A match with a structure tag runs the check
        /// for that tag: sequence, bag, struct or qualified value. A match with any other tail, or
        /// no tail, needs nothing more. A name with no match is added to undefinedProperties for
        /// CheckDefinedProperties.
        /// </summary>
        private void CheckProperty(ImGearMetadataNode node)
        {
            bool known = false;
            foreach (string entry in this.knownProperties)
            {
                // Splits every entry again on each call, so the cost is the length of the list for
                // every property visited.
                string[] parts = entry.Split('/');
                if ((node.Name == parts[0]))
                {
                    known = true;
                    if ((parts.Length > 1))
                    {
                        if ((parts[1] == CVC.B(6955)))
                        {
                            this.CheckSeqProperty(node);
                        }
                        
                        if ((parts[1] == CVC.B(7214)))
                        {
                            this.CheckBagProperty(node);
                        }
                        else if ((parts[1] == CVC.B(8237)))
                        {
                            this.CheckStructProperty(node);
                        }
                        else if ((parts[1] == CVC.B(6981)))
                        {
                            this.CheckQualifiedValue(node);
                        }
                    }

                    break;
                }
            }

            if ((known == false))
            {
                this.undefinedProperties.Add(node.Name);
            }
        }
        
        /// <summary>
        /// Looks for the content child, and failing that the description child, then checks each of
        /// its children as a property. Nested unknown names therefore also end up in
        /// undefinedProperties. A leaf node, or a tree with neither child, is skipped without an
        /// issue.
        /// </summary>
        private void CheckStructProperty(ImGearMetadataNode node)
        {
            if ((node is ImGearMetadataTree))
            {
                ImGearMetadataTree tree = ((ImGearMetadataTree)(node));
                ImGearMetadataNode content = this.FindChild(tree, CVC.B(6562));
                if ((content == null))
                {
                    content = this.FindChild(tree, CVC.B(7150));
                }

                if ((content != null))
                {
                    ImGearMetadataTree contentTree = ((ImGearMetadataTree)(content));
                    if (((contentTree.Children != null) 
                                && (contentTree.Children.Count > 0)))
                    {
                        foreach (ImGearMetadataNode child in contentTree.Children)
                        {
                            this.CheckProperty(child);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A value with no ':' splits into one part and is reported. For example, "abc" gives one
        /// part and an issue, while "x:abc" gives two parts and passes. A null value, from a leaf
        /// node or a missing value child, is not checked.
        /// </summary>
        private void CheckQualifiedValue(ImGearMetadataNode node)
        {
            string value = this.GetValue(node);
            if ((value != null))
            {
                if ((value.Split(':').Length == 1))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(8260) + node.Name));
                }
            }
        }
        
        /// <summary>
        /// The node passes only if it is a tree with a direct child named with the bag tag. Unlike
        /// CheckSeqProperty, a leaf node here is reported, because hasBag starts false.
        /// </summary>
        private void CheckBagProperty(ImGearMetadataNode node)
        {
            bool hasBag = false;
            if ((node is ImGearMetadataTree))
            {
                hasBag = false;
                ImGearMetadataTree tree = ((ImGearMetadataTree)(node));
                if ((tree.Children != null))
                {
                    if ((tree.Children.Count > 0))
                    {
                        foreach (object child in tree.Children)
                        {
                            if ((((ImGearMetadataNode)(child)).Name == CVC.B(7214)))
                            {
                                hasBag = true;
                                break;
                            }
                        }
                    }
                }
            }

            if ((hasBag == false))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(8327) + node.Name));
            }
        }
        
        /// <summary>
        /// The node is reported only if it is a tree with no direct child named with the sequence
        /// tag. Since hasSequence starts true, a leaf node passes without an issue.
        /// </summary>
        private void CheckSeqProperty(ImGearMetadataNode node)
        {
            bool hasSequence = true;
            if ((node is ImGearMetadataTree))
            {
                hasSequence = false;
                ImGearMetadataTree tree = ((ImGearMetadataTree)(node));
                if ((tree.Children != null))
                {
                    if ((tree.Children.Count > 0))
                    {
                        foreach (object child in tree.Children)
                        {
                            if ((((ImGearMetadataNode)(child)).Name == CVC.B(6955)))
                            {
                                hasSequence = true;
                                break;
                            }
                        }
                    }
                }
            }

            if ((hasSequence == false))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(8404) + node.Name));
            }
        }
        
        /// <summary>
        /// Records a depth-one node from a schema that is not predefined. Its name is stored as the
        /// schema name, which CheckExtensionSchemas later compares with declared namespace URIs.
        /// The names of its description's children are stored as the property names to be checked
        /// against the declaration. The description, when present, must be a tree or the cast
        /// throws.
        /// </summary>
        private XmpMetadataChecker.UsedSchema CreateUsedSchema(ImGearMetadataTree tree)
        {
            XmpMetadataChecker.UsedSchema usedSchema = new XmpMetadataChecker.UsedSchema();
            usedSchema.Name = ((ImGearMetadataNode)(tree)).Name;
            usedSchema.Tree = tree;
            ImGearMetadataNode description = this.FindChild(tree, CVC.B(7150));
            if ((description != null))
            {
                ImGearMetadataTree descriptionTree = ((ImGearMetadataTree)(description));
                if ((descriptionTree.Children != null))
                {
                    if ((descriptionTree.Children.Count > 0))
                    {
                        // Walks the children with an explicit enumerator and disposes it in the
                        // finally block when it is disposable, which is what foreach would do.
                        IEnumerator enumerator = descriptionTree.Children.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                ImGearMetadataNode child = ((ImGearMetadataNode)(enumerator.Current));
                                usedSchema.PropertyNames.Add(child.Name);
                            }
                        }
                        finally
                        {
                            IDisposable disposable = (enumerator as IDisposable);
                            if ((disposable != null))
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            
            return usedSchema;
        }
        
        /// <summary>
        /// Acts only on depth-one nodes and handles them in a fixed order: the extension node is
        /// parsed for schema declarations; a name that is not predefined is recorded as a used
        /// schema without checking its properties; a predefined schema has each child of its
        /// description checked through CheckProperty.
        /// </summary>
        private void VisitNode(ImGearMetadataTree tree, int depth)
        {
            // This test must come before IsPredefinedSchema, whose list also contains this name.
            // Otherwise the extension node would be checked as an ordinary predefined schema.
            if (((tree.Name == CVC.B(7421)) 
                        && (depth == 1)))
            {
                this.ReadExtensionSchemas(tree);
                return;
            }

            if ((depth == 1))
            {
                if ((this.IsPredefinedSchema(tree.Name) == false))
                {
                    XmpMetadataChecker.UsedSchema usedSchema = this.CreateUsedSchema(tree);
                    this.extension.UsedSchemas.Add(usedSchema);
                    return;
                }

                // A predefined schema without a description child is skipped without an issue. The
                // description must be a tree for the cast to succeed.
                ImGearMetadataNode description = this.FindChild(tree, CVC.B(7150));
                if ((description != null))
                {
                    ImGearMetadataTree descriptionTree = ((ImGearMetadataTree)(description));
                    if ((descriptionTree.Children != null))
                    {
                        if ((descriptionTree.Children.Count > 0))
                        {
                            IEnumerator enumerator = descriptionTree.Children.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    ImGearMetadataNode child = ((ImGearMetadataNode)(enumerator.Current));
                                    this.CheckProperty(child);
                                }
                            }
                            finally
                            {
                                IDisposable disposable = (enumerator as IDisposable);
                                if ((disposable != null))
                                {
                                    disposable.Dispose();
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Preorder traversal of tree children only; leaf children are never visited. VisitNode
        /// acts only at depth 1, so deeper recursion only traverses, with no effect on results.
        /// </summary>
        private void Walk(ImGearMetadataTree tree, int depth)
        {
            if (((tree.Children != null) 
                        && (tree.Children.Count > 0)))
            {
                int index = 0;
                while ((index < tree.Children.Count))
                {
                    if ((tree.Children[index] is ImGearMetadataTree))
                    {
                        this.VisitNode(((ImGearMetadataTree)(tree.Children[index])), (depth + 1));
                        this.Walk(((ImGearMetadataTree)(tree.Children[index])), (depth + 1));
                    }

                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Adds an issue with status Unfixable under one parent INCOMPLIANT_METADATA record, so all
        /// metadata problems end up grouped together. The first such record found in report.Records
        /// is reused. If there is none, a parent with a fixed message is inserted at position 0 of
        /// report.E.
        /// </summary>
        private void AddIssue(ImGearPDFPreflightReportCodes code, string message)
        {
            ImGearPDFPreflightReport issue = new ImGearPDFPreflightReport(code, ImGearPDFPreflightStatusCode.Unfixable, message, 0);
            ImGearPDFPreflightReport metadataRecord = null;
            // When Records is null, no search is done and a new parent record is inserted.
            if ((this.report.Records != null))
            {
                foreach (ImGearPDFPreflightReport record in this.report.Records)
                {
                    if ((record.Code == ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA))
                    {
                        metadataRecord = record;
                        break;
                    }
                }
            }

            if ((metadataRecord == null))
            {
                metadataRecord = new ImGearPDFPreflightReport(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, ImGearPDFPreflightStatusCode.Unfixable, CVC.B(8481), 0);
                this.report.E.Insert(0, metadataRecord);
            }
            
            metadataRecord.E.Add(issue);
        }
        
        /// <summary>
        /// Each missing value on a declared property adds its own issue, so a property with all
        /// four missing produces four issues. A non-null value type goes on to CheckValueType at
        /// property level.
        /// </summary>
        private void CheckSchemaProperties(XmpMetadataChecker.SchemaDefinition schema)
        {
            foreach (XmpMetadataChecker.PropertyDefinition property in schema.Properties)
            {
                if ((property.Name == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(8532));
                }

                if ((property.Category == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(8651));
                }

                if ((property.Description == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(8778));
                }
                
                if ((property.ValueType == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(8912));
                }
                else
                {
                    this.CheckValueType(property.ValueType, schema, false);
                }
            }
        }
        
        /// <summary>
        /// Validates a type name used by a property or field. The 38 fixed names tested first are
        /// accepted with no further checks; this list includes the four structure tags
        /// CheckProperty uses. Any other name must be declared among the schema's own value types,
        /// or it is reported with a message that depends on isField.
        /// </summary>
        private void CheckValueType(string valueType, XmpMetadataChecker.SchemaDefinition schema, bool isField)
        {
            if ((valueType == CVC.B(9042)))
            {
                return;
            }

            if ((valueType == CVC.B(9061)))
            {
                return;
            }

            if ((valueType == CVC.B(9068)))
            {
                return;
            }

            if ((valueType == CVC.B(7214)))
            {
                return;
            }

            if ((valueType == CVC.B(9079)))
            {
                return;
            }

            if ((valueType == CVC.B(9094)))
            {
                return;
            }

            if ((valueType == CVC.B(9107)))
            {
                return;
            }

            if ((valueType == CVC.B(9132)))
            {
                return;
            }

            if ((valueType == CVC.B(9149)))
            {
                return;
            }

            if ((valueType == CVC.B(9172)))
            {
                return;
            }

            if ((valueType == CVC.B(9181)))
            {
                return;
            }

            if ((valueType == CVC.B(489)))
            {
                return;
            }

            if ((valueType == CVC.B(9202)))
            {
                return;
            }

            if ((valueType == CVC.B(9229)))
            {
                return;
            }

            if ((valueType == CVC.B(9244)))
            {
                return;
            }

            if ((valueType == CVC.B(9251)))
            {
                return;
            }

            if ((valueType == CVC.B(9266)))
            {
                return;
            }

            if ((valueType == CVC.B(9279)))
            {
                return;
            }

            if ((valueType == CVC.B(9296)))
            {
                return;
            }

            if ((valueType == CVC.B(9309)))
            {
                return;
            }

            if ((valueType == CVC.B(9330)))
            {
                return;
            }

            if ((valueType == CVC.B(9351)))
            {
                return;
            }

            if ((valueType == CVC.B(9368)))
            {
                return;
            }

            if ((valueType == CVC.B(9377)))
            {
                return;
            }

            if ((valueType == CVC.B(9406)))
            {
                return;
            }

            if ((valueType == CVC.B(8237)))
            {
                return;
            }

            if ((valueType == CVC.B(6955)))
            {
                return;
            }

            if ((valueType == CVC.B(9433)))
            {
                return;
            }

            if ((valueType == CVC.B(9458)))
            {
                return;
            }

            if ((valueType == CVC.B(9477)))
            {
                return;
            }

            if ((valueType == CVC.B(9486)))
            {
                return;
            }

            if ((valueType == CVC.B(9505)))
            {
                return;
            }

            if ((valueType == CVC.B(9514)))
            {
                return;
            }

            if ((valueType == CVC.B(9521)))
            {
                return;
            }

            if ((valueType == CVC.B(6981)))
            {
                return;
            }

            if ((valueType == CVC.B(9528)))
            {
                return;
            }

            if ((valueType == CVC.B(9535)))
            {
                return;
            }

            if ((valueType == CVC.B(9550)))
            {
                return;
            }

            // The first declaration with a matching type is used. A missing namespace or
            // description is reported with a property or field message. Only property-level types
            // go on to check their fields, so this check never goes more than one level deep.
            foreach (XmpMetadataChecker.ValueTypeDefinition definition in schema.ValueTypes)
            {
                if ((definition.Type == valueType))
                {
                    if ((definition.NamespaceUri == null))
                    {
                        if ((isField == false))
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(9561));
                        }
                        else
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(9674));
                        }
                    }
                    
                    if ((definition.Description == null))
                    {
                        if ((isField == false))
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(9830));
                        }
                        else
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(9941));
                        }
                    }
                    
                    if ((isField == false))
                    {
                        this.CheckTypeFields(definition, schema);
                    }
                    
                    return;
                }
            }

            // The type is neither built in nor declared by the schema. Fields and properties get
            // different messages, and the early return keeps this to a single issue.
            if ((isField == true))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10095));
                return;
            }

            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10196));
        }
        
        /// <summary>
        /// Each field must carry a name, a description and a value type, and each one missing gives
        /// its own issue. Field types are checked with isField true, so a field whose type is a
        /// declared value type gets that type's namespace and description checked, but not its
        /// fields.
        /// </summary>
        private void CheckTypeFields(XmpMetadataChecker.ValueTypeDefinition valueType, XmpMetadataChecker.SchemaDefinition schema)
        {
            foreach (XmpMetadataChecker.FieldDefinition field in valueType.Fields)
            {
                if ((field.Name == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10303));
                }
                
                if ((field.Description == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10461));
                }

                if ((field.ValueType == null))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10633));
                }
                else
                {
                    this.CheckValueType(field.ValueType, schema, true);
                }
            }
        }
        
        /// <summary>
        /// Does nothing when no used custom schema was recorded, even if the extension declarations
        /// are malformed. Otherwise it stops at the first missing level of the extension structure
        /// with one issue. Then, for each used schema, it checks the first declaration whose
        /// namespace equals the used schema's name.
        /// </summary>
        private void CheckExtensionSchemas()
        {
            if ((this.extension.UsedSchemas.Count == 0))
            {
                return;
            }

            if ((this.extension.HasDescription == false))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(11339));
                return;
            }
            
            if ((this.extension.HasSchemas == false))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(11222));
                return;
            }
            
            if ((this.extension.HasSchemaBag == false))
            {
                this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(11074));
                return;
            }
            
            // The checks below run once for every used schema that matches. A declaration matched
            // by several used schemas therefore has its own property issues reported once for each
            // of them.
            for (int usedIndex = 0; (usedIndex < this.extension.UsedSchemas.Count); usedIndex = (usedIndex + 1))
            {
                bool declared = false;
                for (int schemaIndex = 0; (schemaIndex < this.extension.Schemas.Count); schemaIndex = (schemaIndex + 1))
                {
                    if ((this.extension.UsedSchemas[usedIndex].Name == this.extension.Schemas[schemaIndex].NamespaceUri))
                    {
                        declared = true;
                        // The declaration's attribute must equal a fixed value. On a mismatch, one
                        // issue is recorded and none of the three checks below run for this pair,
                        // but the schema still counts as declared.
                        if ((this.extension.Schemas[schemaIndex].AttributeValue != CVC.B(10801)))
                        {
                            this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10872));
                            break;
                        }
                        
                        this.CheckSchemaProperties(this.extension.Schemas[schemaIndex]);
                        this.CheckPropertiesDeclared(this.extension.UsedSchemas[usedIndex], this.extension.Schemas[schemaIndex]);
                        this.CheckStructuredValues(this.extension.UsedSchemas[usedIndex], this.extension.Schemas[schemaIndex]);
                        break;
                    }
                }

                // No declaration has a namespace equal to this used schema's name.
                if ((declared == false))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(10969));
                }
            }

            return;
        }
        
        /// <summary>
        /// Every property name used under the schema must equal the declared prefix, the separator
        /// and a declared property name. Each name without a match gets an issue that includes the
        /// name.
        /// </summary>
        private void CheckPropertiesDeclared(XmpMetadataChecker.UsedSchema usedSchema, XmpMetadataChecker.SchemaDefinition schema)
        {
            foreach (string propertyName in usedSchema.PropertyNames)
            {
                bool declared = false;
                foreach (XmpMetadataChecker.PropertyDefinition property in schema.Properties)
                {
                    if (((schema.Prefix + (CVC.B(6204) + property.Name)) == propertyName))
                    {
                        declared = true;
                        break;
                    }
                }

                if ((declared == false))
                {
                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, (CVC.B(11479) + propertyName));
                }
            }
        }
        
        /// <summary>
        /// For each declared property whose type is a schema-declared value type with at least one
        /// field, finds the used property by its qualified name. The property is reported when it
        /// has the plain value child but no content child. Built-in types and field-less types are
        /// not checked.
        /// </summary>
        private void CheckStructuredValues(XmpMetadataChecker.UsedSchema usedSchema, XmpMetadataChecker.SchemaDefinition schema)
        {
            // The description found, if any, must be a tree for this cast, and FindChild needs
            // usedSchema.Tree to be non-null, which CreateUsedSchema always sets.
            ImGearMetadataTree description = ((ImGearMetadataTree)(this.FindChild(usedSchema.Tree, CVC.B(7150))));
            if ((description != null))
            {
                foreach (XmpMetadataChecker.PropertyDefinition property in schema.Properties)
                {
                    // FindValueType returns the first declaration with that exact type, or null.
                    // Built-in type names therefore give null and are skipped.
                    XmpMetadataChecker.ValueTypeDefinition valueType = schema.FindValueType(property.ValueType);
                    if ((valueType != null))
                    {
                        if ((valueType.Fields.Count > 0))
                        {
                            string qualifiedName = (schema.Prefix + (CVC.B(6204) + property.Name));
                            ImGearMetadataTree propertyTree = ((ImGearMetadataTree)(this.FindChild(description, qualifiedName)));
                            if ((propertyTree != null))
                            {
                                ImGearMetadataNode leaf = this.FindChild(propertyTree, CVC.B(6551));
                                ImGearMetadataNode content = this.FindChild(propertyTree, CVC.B(6562));
                                if (((leaf != null) 
                                            && (content == null)))
                                {
                                    this.AddIssue(ImGearPDFPreflightReportCodes.INCOMPLIANT_METADATA, CVC.B(11566));
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads the catalog's metadata stream. It sets xmpText from the raw bytes, and it builds
        /// the tree only when the stream has at least one byte. When the key is absent or its value
        /// is not a stream, it returns null and leaves xmpText unchanged.
        /// </summary>
        private ImGearMetadataNode ReadMetadata()
        {
            ImGearMetadataTree tree = null;
            // The root dictionary is disposed when the using block ends, after the metadata stream
            // has been read and disposed.
            using (ImGearPDFBasDict root = this.document.GetRoot())
            {
                ImGearPDFBasStream metadataStream = null;
                ImGearPDFAtom metadataKey = new ImGearPDFAtom(CVC.B(11742));
                if (root.Known(metadataKey))
                {
                    metadataStream = (root.Get(metadataKey) as ImGearPDFBasStream);
                }

                if ((metadataStream != null))
                {
                    // Opened read-only because the stream is used only for reading the text and
                    // for parsing.
                    using (Stream stream = new MemoryStream(metadataStream.Value, false))
                    {
                        byte[] bytes = new byte[stream.Length];
                        // A single Read call on a MemoryStream copies the whole buffer here, since
                        // the array is sized to the stream's length.
                        stream.Read(bytes, 0, ((int)(stream.Length)));
                        // Rewinds after the full read so the parser below starts from the first
                        // byte.
                        stream.Seek(0, SeekOrigin.Begin);
                        // GetString keeps a leading UTF-8 byte order mark as the character U+FEFF.
                        // It is then part of the text that IsWellFormedXml and CheckHeader see.
                        this.xmpText = Encoding.UTF8.GetString(bytes);
                        if ((stream.Length > 0))
                        {
                            tree = VCC.O(stream);
                            if ((tree != null))
                            {
                                // Marks the parsed tree as XMP format before it is returned.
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
        /// Collected while walking the tree. The three flags record how deep the extension
        /// structure goes, and the two lists hold the declared schemas and the used custom schemas
        /// that CheckExtensionSchemas pairs up.
        /// </summary>
        internal sealed class ExtensionInfo
        {
            internal bool HasDescription = false;
            
            internal bool HasSchemas = false;
            
            internal bool HasSchemaBag = false;
            
            internal List<XmpMetadataChecker.SchemaDefinition> Schemas = new List<XmpMetadataChecker.SchemaDefinition>();
            
            internal List<XmpMetadataChecker.UsedSchema> UsedSchemas = new List<XmpMetadataChecker.UsedSchema>();
        }
        
        /// <summary>
        /// One declared property. Any value missing from the metadata stays null and is reported by
        /// CheckSchemaProperties.
        /// </summary>
        internal sealed class PropertyDefinition
        {
            internal string Name;
            
            internal string Category;
            
            internal string Description;
            
            internal string ValueType;
        }

        /// <summary>
        /// One declared field of a value type. Null values are reported by CheckTypeFields.
        /// </summary>
        internal sealed class FieldDefinition
        {
            internal string Name;
            
            internal string Description;
            
            internal string ValueType;
        }
        
        /// <summary>
        /// One value type declared by a schema. CheckValueType matches Type against the name a
        /// property or field uses, and CheckStructuredValues treats a non-empty Fields list as a
        /// structured type.
        /// </summary>
        internal sealed class ValueTypeDefinition
        {
            internal string Type;
            
            internal string NamespaceUri;
            
            internal string Description;
            
            internal List<XmpMetadataChecker.FieldDefinition> Fields = new List<XmpMetadataChecker.FieldDefinition>();
        }

        /// <summary>
        /// One declared extension schema. NamespaceUri is matched to used schema names, Prefix
        /// builds the qualified property names, and AttributeValue must equal a fixed value for its
        /// properties to be checked.
        /// </summary>
        internal sealed class SchemaDefinition
        {
            internal string NamespaceUri;
            
            internal string AttributeValue;
            
            internal string Prefix;
            
            internal bool HasProperties = false;
            
            internal List<XmpMetadataChecker.PropertyDefinition> Properties = new List<XmpMetadataChecker.PropertyDefinition>();
            
            internal List<XmpMetadataChecker.ValueTypeDefinition> ValueTypes = new List<XmpMetadataChecker.ValueTypeDefinition>();
            
            /// <summary>
            /// Returns the first value type whose Type equals the argument exactly. It returns null
            /// when there is no match, including for built-in names or a null argument that matches
            /// no declared type.
            /// </summary>
            internal XmpMetadataChecker.ValueTypeDefinition FindValueType(string type)
            {
                foreach (XmpMetadataChecker.ValueTypeDefinition valueType in this.ValueTypes)
                {
                    if ((valueType.Type == type))
                    {
                        return valueType;
                    }
                }

                return null;
            }
        }
        
        /// <summary>
        /// A depth-one custom schema as it appears in the metadata: its node name, its subtree for
        /// CheckStructuredValues, and the names of its description's children for
        /// CheckPropertiesDeclared.
        /// </summary>
        internal sealed class UsedSchema
        {
            internal string Name;
            
            internal ImGearMetadataTree Tree;
            
            internal List<string> PropertyNames = new List<string>();
        }
    }
}
