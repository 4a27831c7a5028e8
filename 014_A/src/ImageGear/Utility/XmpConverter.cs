/*
 * Turns XMP metadata from XML text into ImGearMetadataTree form and back, and finds or replaces
 * the XMP subtree held inside TIFF, PDF, PS, Photoshop, JPEG, PNG, GIF, JPEG 2000 and JPX metadata
 * trees. Parsing starts at Convert(Stream) and descends through Convert(reader),
 * ConvertResourceStubProperties, ConvertPropertyElements, ConvertSimpleProperty,
 * ConvertArrayProperty and ChainArray. Each level hands its children a ReadSubtree reader, so a
 * nested call cannot read past the element it was given. A TextKeyValuePairList of prefix and
 * namespace pairs is passed down, and scopes add their declarations to it. Writing starts at
 * Convert(tree), which emits SCHEMA children through WriteSchema, WriteProperty, AddChildren and
 * WriteArray. The internal Set, Update and Copy methods change the XMP node or its TIFF and EXIF
 * schema records when a file is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Utility
{
	/// <summary>
	/// Has only static members; the private constructor below keeps the type from being
	/// instantiated.
	/// </summary>
	internal class XmpConverter
	{
		const string kW3C_RDF_NS = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		const string kRDF = "rdf";
		const string kRDF2 = "RDF";
		const string kDESC = "Description";
		const string kXML = "xml";
		const string kXMLNS = "xmlns";
		const string kXMP = "XMP Data";

		/// <summary>
		/// Tag numbers that ConvertUuidBox and SetUuidBoxMetadata use for the box tree, the leaf
		/// that holds its UUID bytes, and the child that carries the XMP data.
		/// </summary>
		const int UUID_BOX_TAG = 28;
		const int UUID_TAG = 29;
		const int UUID_DATA_TAG = 31;

		private XmpConverter() { }

		/// <summary>
		/// Sixteen bytes stored as the UUID leaf of each box that SetUuidBoxMetadata creates for
		/// JPEG 2000 and JPX.
		/// </summary>
		internal static byte[] MY_OLD_GUID = new byte[]{0xBE, 0x7A, 0xCF, 0xCB, 0x97, 0xA9, 0x42, 0xE8, 0x9C, 0x71, 0x99, 0x94, 0x91, 0xE3, 0xAF, 0xAC};

		/// <summary>
		/// Walks every element and attribute of the stream as XML but builds nothing, so its effect
		/// is to let XmlReader throw on malformed input; those exceptions are not caught here.
		/// </summary>
		public static void Validate(Stream inStm)
		{
			using (XmlReader rdr = XmlReader.Create(inStm))	
			{
				ProcessXml(rdr);
			}
		}// Validate

		private static void ProcessXml(XmlReader rdr)
		{
			while (rdr.Read())
			{
				switch (rdr.NodeType)
				{
					case XmlNodeType.Element:
						ProcessXmlElement(rdr);
						break;
					case XmlNodeType.EndElement:
						break;
                }
			}
		}

		/// <summary>
		/// Called when the reader is on an element: reads its attributes, then consumes child nodes
		/// and recurses on nested elements. The first EndElement it meets belongs to this element,
		/// because the recursive calls consume the end tags of nested elements.
		/// </summary>
		private static void ProcessXmlElement(XmlReader rdr)
		{
			bool done = false;

			ProcessAttributes(rdr);

			while (rdr.Read() && !done)
			{
				switch (rdr.NodeType)
				{
				case XmlNodeType.Element:
					ProcessXmlElement(rdr);
					break;

				case XmlNodeType.EndElement:
					done = true;
					break;
				}
			}
		}

		private static void ProcessAttributes(XmlReader rdr)
		{
			if (rdr.HasAttributes)
			{
				rdr.MoveToFirstAttribute();

				do
				{
					ProcessAttribute(rdr);
				} while (rdr.MoveToNextAttribute());

				// Returns from the attribute nodes to the element, so the caller's next Read
				// continues with the element's content rather than from an attribute.
				rdr.MoveToElement();
			}
		}

		private static void ProcessAttribute(XmlReader rdr)
		{
		}

		/// <summary>
		/// Calls Read until it returns false, which leaves the reader at the end of its input.
		/// </summary>
		private static void SkipToNextMetadataTree(XmlReader rdr)
		{
			bool fRet;

			do 
			{
				fRet = rdr.Read();
			} while (fRet);
		}

		/// <summary>
		/// Returns the root even when parsing fails. Nodes added before an ImGearException or
		/// XmlException stay in place, and the message goes to ImGearWarning.D instead of
		/// propagating; exceptions of other types are not caught.
		/// </summary>
		public static ImGearMetadataTree Convert(Stream inStm)
		{
			ImGearMetadataTree root = new ImGearMetadataTree();
			TextKeyValuePairList prefixList = new TextKeyValuePairList();

			try
			{
				using (XmlReader rdr = XmlReader.Create(inStm))	
				{
					Convert(rdr, root, prefixList);
				}
			}
			catch (ImGearException e)
			{
				ImGearWarning.D(ImGearErrorCodes.XMPCONV_INVALID_ARG, "Unable to parse the XMP metadata content. Error: " + e.Message);
			}
			catch (System.Xml.XmlException e)
			{
				ImGearWarning.D(ImGearErrorCodes.XMPCONV_INVALID_ARG, "Unable to parse the XMP metadata content. Error: " + e.Message);
			}
			return root;
		}

		/// <summary>
		/// Acts only when the reader sits on an attribute node whose name begins with the
		/// GFC.B(31215) string. The rest of the name is stored as the key and the attribute value
		/// as the namespace that Lookup later returns for that prefix.
		/// </summary>
		private static void CollectPrefix(XmlReader rdr, TextKeyValuePairList prefixList)
		{
			if (rdr.NodeType == XmlNodeType.Attribute)
			{
				if (rdr.Name.StartsWith(GFC.B(31215)))
				{
					prefixList.Add(new TextKeyValuePair(rdr.Name.Substring(GFC.B(31215).Length), rdr.Value));
				}
			}
		}

		/// <summary>
		/// Searches down the tree for the first element named by GFC.B(31319). An element with
		/// another name is entered through a subtree reader and the search repeats one level lower.
		/// If a subtree has no further element, the EOF check throws, and Convert(Stream) turns
		/// that into a warning.
		/// </summary>
		private static void Convert(XmlReader rdr, ImGearMetadataTree root, TextKeyValuePairList prefixList)
		{
			// Make a list here so that we can later remove all that
			// were defined at this scope.
			TextKeyValuePairList newPrefixes = new TextKeyValuePairList();

			while (rdr.Read() && rdr.NodeType != XmlNodeType.Element)
				CollectPrefix(rdr, newPrefixes);

			// EOF is true only when Read ran out of input before an element turned up.
			if (rdr.EOF)
				ImGearException.ThrowError(ImGearErrorCodes.XMPCONV_INVALID_ARG, GFC.B(31228));

			prefixList.AddRange(newPrefixes);

			// Once the matching element is reached, its content is handed to
			// ConvertResourceStubProperties, which is called again until it reports that the
			// subtree reader is exhausted.
			if (rdr.Name == GFC.B(31319))
			{
				using (XmlReader subXmr = rdr.ReadSubtree())
				{
					// A new subtree reader starts before its root, so this Read puts it on the
					// element itself.
					subXmr.Read();
					while (ConvertResourceStubProperties(subXmr, root, prefixList))
					{ }
				}
			}
			else 
			{
				using (XmlReader subXmr = rdr.ReadSubtree())
				{
					subXmr.Read();
					// The recursive call starts with a Read, so it moves past this element and
					// looks at its descendants.
					Convert(subXmr, root, prefixList);       
				}
			}

			// List.Remove compares the struct fields by value and drops the first equal pair, so
			// each pair pushed at this scope is taken back out once before returning to the
			// enclosing scope.
			foreach (TextKeyValuePair p in newPrefixes)
				prefixList.Remove(p);
		}

		/// <summary>
		/// Reads forward until a node's name equals the GFC.B(31319) string and reports an error if
		/// the input ends first. It then feeds that element's subtree to
		/// ConvertResourceStubProperties until the subtree reader runs out.
		/// </summary>
		private static void ConvertXMLDocument(XmlReader rdr, ImGearMetadataTree root, TextKeyValuePairList prefixList)
		{
			bool foundRDFNode = false;

			do
			{
				foundRDFNode = rdr.Read();

				if (!foundRDFNode)
					break;
			} while (rdr.Name != GFC.B(31319));

			if (!foundRDFNode)
				ImGearException.ThrowError(ImGearErrorCodes.XMPCONV_INVALID_ARG, GFC.B(31228));
      
			using (XmlReader subXmr = rdr.ReadSubtree())			
			{
				subXmr.Read(); // move to first descendant
				bool isSomethingRead;
				do
				{
					isSomethingRead = ConvertResourceStubProperties(subXmr, root, prefixList);
				} while (isSomethingRead);
			}
		}

		private static bool ConvertResourceStubProperties(XmlReader rdr, ImGearMetadataTree root, TextKeyValuePairList prefixList)
		{   // add namespace declarations from this scope into prefixList, pass list to any calls that need it,
			// and then remove all our declarations before returning.

			// grab prefixes from attributes on the RDF element
			TextKeyValuePairList newPrefixes = new TextKeyValuePairList();
			bool fRet = true;

			// Skips nodes, collecting prefix declarations on the way, until the reader reaches a
			// node named by GFC.B(31334). If the input ends first, fRet is false, nothing is
			// converted, and the final Read returns false, which stops the caller's loop.
			while (fRet && rdr.Name != GFC.B(31334))
			{
				CollectPrefix(rdr, newPrefixes);
				fRet = rdr.Read();
			}

			if (fRet)
			{
				// Add to list and pass it down
				prefixList.AddRange(newPrefixes);

				string qualifiedAttributeName = null;
				string prefix = null; 
            
				if (rdr.HasAttributes) // get attributes
				{
					rdr.MoveToFirstAttribute();

					do
					{
						if (rdr.Name == GFC.B(31365))
						{
							string ABOUT = rdr.Value;
						}
						else if (rdr.Name.StartsWith(GFC.B(31215)))
						{
							// Declarations found on the matched element go straight into
							// prefixList instead of newPrefixes, so the removal loop at the end
							// does not take them out again.
							prefix = rdr.Name.Substring(GFC.B(31215).Length); 
							String id = rdr.Value;
							prefixList.Add(new TextKeyValuePair(prefix, id));
						}
						else
						{
							qualifiedAttributeName = rdr.Name;
							String id = SplitQualifiedName(qualifiedAttributeName);
							// SplitQualifiedName gives null for an unprefixed name, and no stored
							// key is null, so unprefixed attributes and attributes with undeclared
							// prefixes add nothing.
							if (prefixList.Lookup(id) != null)
								AddProperty(root, qualifiedAttributeName, rdr.Value, prefixList);
						}

					} while (rdr.MoveToNextAttribute());

					// The reader must leave the attribute nodes before Read or ReadSubtree can
					// move through the element's content.
					rdr.MoveToElement(); // go back to the element
				}

				// The reader is normally already on the matched element. The subtree reader then
				// starts on that element, so ConvertPropertyElements sees it first and then each
				// following element of its content.
				while (fRet && rdr.NodeType != XmlNodeType.Element)
					fRet = rdr.Read();

				if (fRet)
				{
					using (XmlReader subXmr = rdr.ReadSubtree())
					{
						subXmr.Read();
						while (ConvertPropertyElements(subXmr, root, prefixList))
						{ }
					}
				}

				foreach (TextKeyValuePair p in newPrefixes)
					prefixList.Remove(p);
			}
        
			// The caller repeats this method while the Read succeeds, so one call handles one
			// matched element and the next call goes on from the node after it.
			return rdr.Read();
		}

		/// <summary>
		/// Finds the SCHEMA tree whose name is the namespace bound to the prefix of qualifiedName,
		/// creating it with MakeArray when absent. It then adds a new PROPERTY tree for the name
		/// under that schema's INFO child and returns it. For example, "dc:title" with "dc" bound
		/// to N goes under the SCHEMA named N. It returns null when the prefix is not declared.
		/// </summary>
		private static ImGearMetadataTree AddArray(ImGearMetadataTree root, String qualifiedName, TextKeyValuePairList prefixList)
		{
			String prefix = SplitQualifiedName(qualifiedName);
			string ns = prefixList.Lookup(prefix);

			if (ns == null)
				return null;

			ImGearMetadataTree propertySchema = null;
			for (int i = 0; i < root.Children.Count; i++)
			{
				if (root.Children[i].Name == ns)
				{
					propertySchema = root.Children[i] as ImGearMetadataTree;
					break;
				}
			}

			if (propertySchema == null)
			{
				propertySchema = MakeArray(prefix, ns);
				root.Children.Add(propertySchema);
			}

			// Remove by qualified name runs before the add, so the new PROPERTY tree takes the
			// place of one already stored under that name.
			ImGearMetadataTree tree = propertySchema.Children.M(ImGearXMPTagIDs.INFO);
			tree.Children.Remove(qualifiedName);

			ImGearMetadataTree ret = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY, qualifiedName);
			tree.Children.Add(ret);
			return ret;
		}

		/// <summary>
		/// Builds the layout that the writer reads back: a SCHEMA tree named by the namespace,
		/// holding an INFO tree for properties, a PREFIX leaf with empty text, and an ENTRY that
		/// pairs the prefix with the namespace. LookUp uses that ENTRY to get the prefix back when
		/// the schema is written.
		/// </summary>
		private static ImGearMetadataTree MakeArray(string prefix, string ns)
		{
			ImGearMetadataTree propertySchema = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.SCHEMA, ns);

			ImGearMetadataTree info = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.INFO);
			propertySchema.Children.Add(info);

			ImGearMetadataLeaf prefixleaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PREFIX, "", ImGearNativeDataTypes.TEXT, false);
			propertySchema.Children.AddOrdered(prefixleaf);

			AddSchemaToArray(propertySchema, prefix, ns);

			return propertySchema;
		}

		/// <summary>
		/// Appends an ENTRY tree holding PREFIX_VALUE and SCHEMA_VALUE text leaves.
		/// GrabPrefixAndNamespace, LookUp and FindPropertySchema read these two leaves back.
		/// </summary>
		internal static void AddSchemaToArray(ImGearMetadataTree tree, String prefix, String ns)
		{
			ImGearMetadataTree entry = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.ENTRY);
			tree.Children.AddOrdered(entry);

			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PREFIX_VALUE, prefix, ImGearNativeDataTypes.TEXT, false);
			entry.Children.AddOrdered(leaf);

			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.SCHEMA_VALUE, ns, ImGearNativeDataTypes.TEXT, false);
			entry.Children.AddOrdered(leaf);
		}

		/// <summary>
		/// Handles a property given as an attribute: the value becomes a PROPERTY_VALUE leaf under
		/// the PROPERTY tree from AddArray. Nothing is added when the prefix has no namespace.
		/// </summary>
		private static void AddProperty(ImGearMetadataTree root, String qualifiedName, String value, TextKeyValuePairList prefixList)
		{
			ImGearMetadataTree propertySchema = AddArray(root, qualifiedName, prefixList);

			if (propertySchema != null)
			{
				ImGearMetadataLeaf leafValue = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, value, ImGearNativeDataTypes.TEXT, false);
				propertySchema.Children.Add(leafValue);
			}
		}
    
		/// <summary>
		/// The ENTRY that AddPathProperty adds goes on root, which ConvertSimpleProperty passes as
		/// the property tree. AddChildren later writes that ENTRY as a namespace declaration on the
		/// property's element, while the member itself becomes a PROPERTY tree with one value leaf
		/// inside structTree.
		/// </summary>
		private static void AddStructMember(ImGearMetadataTree root, ImGearMetadataTree structTree, String qualifiedName, String value, TextKeyValuePairList prefixList)
		{
			AddPathProperty(root, qualifiedName, prefixList);
			ImGearMetadataTree structField = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY, qualifiedName);
			structTree.Children.Add(structField);
			ImGearMetadataLeaf leafValue = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, value, ImGearNativeDataTypes.TEXT, false);
			structField.Children.Add(leafValue);
		}
    
		/// <summary>
		/// Moves to the next element, gives it a PROPERTY tree through AddArray, and fills that
		/// tree from the element's subtree. Elements whose prefix has no namespace are passed over.
		/// The return value of the final Read drives the caller's loop.
		/// </summary>
		private static bool ConvertPropertyElements(XmlReader rdr, ImGearMetadataTree root, TextKeyValuePairList prefixList)
		{
			bool fRet = true;
			while (fRet && rdr.NodeType != XmlNodeType.Element)
				fRet = rdr.Read();

			if (fRet)
			{
				ImGearMetadataTree propertySchema = AddArray(root, rdr.Name, prefixList);
				if (propertySchema != null)
				{
					using (XmlReader subXmr = rdr.ReadSubtree())
					{
						ConvertSimpleProperty(subXmr, propertySchema, prefixList);
					}
				}
			}

			return rdr.Read();
		}

		/// <summary>
		/// Adds an ENTRY for the namespace of propertyName only when the prefix is declared and the
		/// tree has no ENTRY for that namespace yet, so repeated members from one namespace produce
		/// one declaration.
		/// </summary>
		private static void AddPathProperty(ImGearMetadataTree tree, string propertyName, TextKeyValuePairList prefixList)
		{
			String prefix = SplitQualifiedName(propertyName);
			string path = prefixList.Lookup(prefix);
			if (path != null)
			{
				ImGearMetadataTree propertyExists = FindPropertySchema(tree, path);
				if (propertyExists == null)
				{
					AddSchemaToArray(tree, prefix, path);
				}
			}
		}
    
		/// <summary>
		/// Scans the direct children for ENTRY trees and returns the first whose SCHEMA_VALUE leaf
		/// data equals ns, or null when none matches.
		/// </summary>
		private static ImGearMetadataTree FindPropertySchema(ImGearMetadataTree root, string ns)
		{
			ImGearMetadataTree ret = null;
			for (int index = 0; index < root.Children.Count; index++)
			{
				if (root.Children[index].Tag == (int)ImGearXMPTagIDs.ENTRY)
				{
					if (root.Children[index] is ImGearMetadataTree)
					{
						ImGearMetadataTree tree = root.Children[index] as ImGearMetadataTree;
						string s = tree.Children.L(ImGearXMPTagIDs.SCHEMA_VALUE).Data as string;
						if (s == ns)
						{
							ret = tree;
							break;
						}
					}
				}        
			}
			return ret;
		}

		/// <summary>
		/// True when a tree child's name equals the GFC.B(31384) string; ConvertSimpleProperty uses
		/// this to decide whether a structure becomes a LANG_ALTERNATIVE.
		/// </summary>
		private static bool IsQualifiedTypes(ImGearMetadataTree tree)
		{
			bool found = false;

			for (int m = 0; m < tree.Children.Count && !found; m++)
			{
				if (tree.Children[m] is ImGearMetadataTree)
				{
					if (tree.Children[m].Name == GFC.B(31384))
					{
						found = true;
						break;
					}
				}
			}

			return found;
		}

		/// <summary>
		/// Reshapes a STRUCTURE_ARRAY whose members include one named by GFC.B(31384). That
		/// member's value leaf is cloned onto the parent property, the other members are cloned
		/// into a new LANG_ALTERNATIVE tree, an ENTRY whose prefix is GFC.B(31403) is dropped from
		/// the parent, and the new tree replaces the container. Other containers come back
		/// unchanged.
		/// </summary>
		private static ImGearMetadataTree ConvertToLangAlt(ImGearMetadataTree container)
		{
			if (container.Tag == (int)ImGearXMPTagIDs.STRUCTURE_ARRAY)
			{
				ImGearMetadataTree ret = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.LANG_ALTERNATIVE);
				int x = 0;
				ImGearMetadataLeaf leaf = null;
				for (x = 0; x < container.Children.Count; x++)
				{
					if (container.Children[x] is ImGearMetadataTree)
					{
						if (container.Children[x].Name == GFC.B(31384))
						{
							leaf = (container.Children[x] as ImGearMetadataTree).Children.L(ImGearXMPTagIDs.PROPERTY_VALUE);
							break;
						}
					}
				}
				// ConvertSimpleProperty adds the container directly to the property tree, so its
				// Parent is that property.
				ImGearMetadataTree chainedProperty = container.Parent as ImGearMetadataTree;
				if (leaf != null)
				{
					chainedProperty.Children.Add(leaf.Clone());
				}
				for (x = 0; x < container.Children.Count; x++)
				{
					if (container.Children[x].Name != GFC.B(31384))
					{
						// The tag is changed on the original before Clone, so the copy in the new
						// tree carries LANG_ALTERNATIVE_VALUE, which WriteStructMembers accepts.
						container.Children[x].Tag = (int)ImGearXMPTagIDs.LANG_ALTERNATIVE_VALUE;
						ret.Children.Add(container.Children[x].Clone());
					}
				}
				// Only the first ENTRY with that prefix is removed; the loop stops after it.
				for (x = 0; x < chainedProperty.Children.Count; x++)
				{
					if (chainedProperty.Children[x] is ImGearMetadataTree)
					{
						if (chainedProperty.Children[x].Tag == (int)ImGearXMPTagIDs.ENTRY)
						{
							leaf = (chainedProperty.Children[x] as ImGearMetadataTree).Children.L(ImGearXMPTagIDs.PREFIX_VALUE);
							if (leaf.Data as string == GFC.B(31403))
							{
								chainedProperty.Children.Remove(chainedProperty.Children[x]);
								break;
							}
						}
					}
				}
				// The original container is removed and the new tree appended, so the parent ends
				// up with the LANG_ALTERNATIVE in its place.
				chainedProperty.Children.Remove(container);
				chainedProperty.Children.Add(ret);
				return ret;
			}
			else
				return container;
		}

		/// <summary>
		/// Fills tree from one property element. Attributes can mark a resource stub, set the
		/// language, add prefix declarations, or add struct members. The first child element or
		/// text node then decides the value: nested structure members, an array, or text. A
		/// property with neither still gets an empty PROPERTY_VALUE leaf.
		/// </summary>
		private static void ConvertSimpleProperty(XmlReader rdr, ImGearMetadataTree tree, TextKeyValuePairList prefixList)
		{
			bool isResourceStub = false;
			ImGearMetadataTree arrayTree = null;
			String lang = null;

			TextKeyValuePairList newPrefixes = prefixList.Copy(); // shallow copy list

			rdr.Read();
			if (rdr.HasAttributes)
			{
				rdr.MoveToFirstAttribute();

				do
				{	// Check for resource stub
					// An attribute named by GFC.B(31410) with the value GFC.B(31437) marks the
					// element as a resource stub, whose child elements are read as structure
					// members.
					if (rdr.Name == GFC.B(31410))
					{
						if (rdr.Value == GFC.B(31437))
						{
							isResourceStub = true;
							// In a do-while, continue jumps to the MoveToNextAttribute condition,
							// so the marker attribute is not also treated as a struct member.
							continue;
						}
					}
					// Declarations go into the copied list, so they apply to this property and its
					// descendants but not to the caller's list.
					if(rdr.Name.StartsWith(GFC.B(31215)))
					{
						string prefix = rdr.Name.Substring(GFC.B(31215).Length);
						String id = rdr.Value;
						newPrefixes.Add(new TextKeyValuePair(prefix,id));
					}

					if (rdr.Name == GFC.B(31454))
					{
						lang = rdr.Value;
					}
					else
					{
						string qualifiedName = rdr.Name;
						String id = SplitQualifiedName(qualifiedName);
						// The STRUCTURE_ARRAY is created the first time an attribute with a
						// declared prefix turns up, so properties without such attributes get no
						// empty container.
						if (newPrefixes.Lookup(id) != null)
						{
							if (arrayTree == null)
							{
								arrayTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.STRUCTURE_ARRAY);
								tree.Children.Add(arrayTree);
							}
							AddStructMember(tree, arrayTree, qualifiedName, rdr.Value, newPrefixes);
						}
					}

				} while (rdr.MoveToNextAttribute());

				rdr.MoveToElement();
			}

			bool foundTextChild = false;
			// Stops at the first Element or Text node. Whitespace between tags reports its own
			// node type, so indentation is not taken as the value.
			while (rdr.Read() && !foundTextChild)
			{
				switch (rdr.NodeType)
				{
				case XmlNodeType.Element:
					// For a resource stub, ConvertSimpleStructureProperty reads members from this
					// reader until the subtree is exhausted, adding them to the same
					// STRUCTURE_ARRAY as any attribute members.
					if (isResourceStub)
					{
						if(arrayTree == null)
						{
							arrayTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.STRUCTURE_ARRAY);
							tree.Children.Add(arrayTree);
						}
						do
						{
						} while (ConvertSimpleStructureProperty(rdr, tree, arrayTree, newPrefixes));
						// If a member is named by GFC.B(31384), the structure is rewritten in
						// place as a LANG_ALTERNATIVE.
						if (IsQualifiedTypes(arrayTree))
						{
							arrayTree = ConvertToLangAlt(arrayTree);
						}
					}
					else
					{		
						using (XmlReader subXmr = rdr.ReadSubtree())
						{
							ConvertArrayProperty(subXmr, tree, newPrefixes);
						}
					}
					foundTextChild = true;
					break;
				// The XML_LANG leaf is added before the value leaf, and only when a language
				// attribute was seen.
				case XmlNodeType.Text:
					if (lang != null)
					{
						ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.XML_LANG, lang, ImGearNativeDataTypes.TEXT, false);
						tree.Children.Add(leaf);
					}
					ImGearMetadataLeaf valueLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, rdr.Value, ImGearNativeDataTypes.TEXT,false);
					tree.Children.Add(valueLeaf);
					foundTextChild = true;
					break;
				}
			}

			// A property with no child element or text still gets a value leaf, holding an empty
			// string.
			if (!foundTextChild)
			{
				ImGearMetadataLeaf emptyValLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, string.Empty, ImGearNativeDataTypes.TEXT, false);
				tree.Children.Add(emptyValLeaf);
			}
		}

		/// <summary>
		/// Reads the container element of an array value and maps its name to ALTERNATIVE, BAG or
		/// SEQUENCE by comparing with three GFC.B strings. The matching container tree is filled by
		/// ChainArray. An element with any other name adds nothing to tree.
		/// </summary>
		private static void ConvertArrayProperty(XmlReader rdr, ImGearMetadataTree tree, TextKeyValuePairList prefixList)
		{
			bool isArray = false;
			int arrType = 0;

			rdr.Read();

			string curName = rdr.Name;

			if (curName == GFC.B(31471))
			{
				isArray = true;
				arrType = (int)ImGearXMPTagIDs.ALTERNATIVE;
			}
			else if (curName == GFC.B(31486))
			{
				isArray = true;
				arrType = (int)ImGearXMPTagIDs.BAG;
			}
			else if (curName == GFC.B(31501))
			{
				isArray = true;
				arrType = (int)ImGearXMPTagIDs.SEQUENCE;
			}

			if (isArray) // found arrays
			{   // Create tree to hold array

				ImGearMetadataTree arrayTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, arrType);
				tree.Children.Add(arrayTree);

				using (XmlReader subXmr = rdr.ReadSubtree())
				{
					ChainArray(subXmr, arrayTree, prefixList);
				}
			}
		}

		/// <summary>
		/// Turns each element named by the GFC.B(31516) string into a BRANCHING child of the array
		/// tree, parsing it with ConvertSimpleProperty. Items can therefore hold text, a language,
		/// nested arrays or structures.
		/// </summary>
		private static void ChainArray(XmlReader rdr, ImGearMetadataTree tree, TextKeyValuePairList prefixList)
		{
			rdr.Skip();

			while (rdr.Read())
			{
				// Moves past non-element nodes such as whitespace and end tags; if the reader runs
				// out, the name check below fails and the outer loop ends.
				while (rdr.NodeType != XmlNodeType.Element && rdr.Read())
				{ }

				String LI_EL = rdr.Name;

				if (LI_EL == GFC.B(31516))
				{   // Create tree to branch out
					ImGearMetadataTree newTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.BRANCHING);
					tree.Children.Add(newTree);

					using (XmlReader subXmr = rdr.ReadSubtree())
					{
						ConvertSimpleProperty(subXmr, newTree, prefixList);
					}
				}
			}
		}
     
		/// <summary>
		/// Reads one structure member: ensures tree has an ENTRY for the member's namespace, adds a
		/// PROPERTY tree named by the member to arrayTree, and parses the member's value
		/// recursively. It returns the next Read, which turns false at the end of the property's
		/// subtree reader and ends the caller's do-while.
		/// </summary>
		private static bool ConvertSimpleStructureProperty(XmlReader rdr, ImGearMetadataTree tree, ImGearMetadataTree arrayTree, TextKeyValuePairList prefixList)
		{
			bool fRet = true;
			while (fRet && rdr.NodeType != XmlNodeType.Element)
				fRet = rdr.Read();

			if (fRet)
			{
				String qualifiedName = rdr.Name;
				AddPathProperty(tree, qualifiedName, prefixList);
				ImGearMetadataTree entry = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY, rdr.Name);
				arrayTree.Children.Add(entry);
				using (XmlReader subXmr = rdr.ReadSubtree())
				{	// Go to value
					ConvertSimpleProperty(subXmr, entry, prefixList); 
				}
			}
			return rdr.Read(); // go to next struct member
		}

		public static byte[] Convert(ImGearMetadataTree tree)
		{	// Callout to convert an XMP tree to a byte[]
			return Convert(tree, true);
		}

		/// <summary>
		/// Writes the tree as indented XML without a declaration into a MemoryStream. The writer is
		/// disposed before the stream is read; with default settings it leaves the stream open.
		/// Returns null when an ImGearException or XmlException is caught, after the message goes
		/// to ImGearWarning.D.
		/// </summary>
		public static byte[] Convert(ImGearMetadataTree tree, bool includeXPacket)
		{
			byte[] ret = null;
      
			try
			{
				using (MemoryStream stm = new MemoryStream())
				{
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.OmitXmlDeclaration = true;
					settings.Indent = true;
					using(XmlWriter xmw = XmlWriter.Create(stm, settings))
					{
						BeginConversion(xmw, tree, includeXPacket);
						xmw.Flush();
					}
					stm.Seek(0, SeekOrigin.Begin);
					byte[] code = new byte[3];
					stm.Read(code, 0, 3);
					// The writer's default UTF-8 encoding puts EF BB BF at the start. When those
					// three bytes are present, they are left out of the result; a 103-byte stream
					// yields 100 bytes.
					if (code[0] == 0xEF && code[1] == 0xBB && code[2] == 0xBF)
					{	// Remove UTF-8 Byte Marker
						long retLen = stm.Seek(0, SeekOrigin.End) - 3;
						stm.Seek(3, SeekOrigin.Begin);
						ret = new byte[retLen];
						int success = stm.Read(ret, 0, (int)retLen);
					}
					else
						ret = stm.ToArray();
				}
			}
			catch (ImGearException e)
			{
				ImGearWarning.D(ImGearErrorCodes.XMPCONV_INVALID_ARG, "Error generating an XMP packet. Error: " + e.Message);
			}
			catch (System.Xml.XmlException e)
			{
				ImGearWarning.D(ImGearErrorCodes.XMPCONV_INVALID_ARG, "Error generating an XMP packet. Error: " + e.Message);
			}

			return ret;
		}

		/// <summary>
		/// Writes an optional opening processing instruction, two nested wrapper elements, one
		/// element per SCHEMA child, and an optional closing instruction. The two WriteEndElement
		/// calls close the wrappers in reverse order before the closing instruction.
		/// </summary>
		private static void BeginConversion(XmlWriter wtr, ImGearMetadataTree tree, bool includeXPacket)
		{
			if (includeXPacket)
				wtr.WriteProcessingInstruction(GFC.B(31586), GFC.B(31601));

			wtr.WriteStartElement(GFC.B(31680), GFC.B(31683), GFC.B(31698));

			wtr.WriteStartElement(GFC.B(31403), GFC.B(31727), GFC.B(31734));
			// Children that are not SCHEMA trees, such as leaves, are not written.
			for (int lcl_i = 0; lcl_i < tree.Children.Count; lcl_i++)
			{
				ImGearMetadataTree trees = tree.Children[lcl_i] as ImGearMetadataTree;
				if (trees != null && trees.Tag == (int)ImGearXMPTagIDs.SCHEMA)
				{
					WriteSchema(wtr, trees);
				}
			}
			wtr.WriteEndElement();

			wtr.WriteEndElement();

			if (includeXPacket)
				wtr.WriteProcessingInstruction(GFC.B(31586), GFC.B(31821));
		}

		/// <summary>
		/// Writes one element per schema: first a namespace declaration for each ENTRY child with
		/// both prefix and namespace, then each PROPERTY under INFO. Declarations have to come
		/// first, because XmlWriter accepts attributes only before an element's content.
		/// </summary>
		private static void WriteSchema(XmlWriter wtr, ImGearMetadataTree tree)
		{
			wtr.WriteStartElement(GFC.B(31403), GFC.B(31836), GFC.B(31734));
			wtr.WriteAttributeString(GFC.B(31403), GFC.B(31859), GFC.B(31734), "");
      
			TextKeyValuePairList kvp = new TextKeyValuePairList();
			for (int lcl_i = 0; lcl_i < tree.Children.Count; lcl_i++)
			{
				if (tree.Children[lcl_i].Tag == (int)ImGearXMPTagIDs.ENTRY)
				{
					if (tree.Children[lcl_i] is ImGearMetadataTree)
					{
						TextKeyValuePair pair = GrabPrefixAndNamespace((tree.Children[lcl_i]) as ImGearMetadataTree);
						// GrabPrefixAndNamespace returns a pair with a null Key when either leaf
						// is missing, so incomplete ENTRY trees produce no declaration.
						if (pair.Key != null)
						{
							kvp.Add(pair);
							wtr.WriteAttributeString(GFC.B(31870), pair.Key, null, pair.Value);
						}
					}
				}
			}

			string ns = tree.Name;
			// The schema's own prefix is found by matching its name against the ENTRY namespaces.
			// Without a match, the element is written with its declarations but no properties.
			string prefix = LookUp(tree, ns);

			if (ns != null && prefix != null)
			{
				ImGearMetadataTree properties = tree.Children.M(ImGearXMPTagIDs.INFO);
				if (properties != null)
				{
					for (int m = 0; m < properties.Children.Count; m++)
					{
						if (properties.Children[m].Tag == (int)ImGearXMPTagIDs.PROPERTY)
						{
							if (properties.Children[m] is ImGearMetadataTree)
							{
								WriteProperty(wtr, properties.Children[m] as ImGearMetadataTree, prefix, ns, kvp);
							}
						}
					}
				}
			}
			wtr.WriteEndElement();
		}

		/// <summary>
		/// Reads the PREFIX_VALUE and SCHEMA_VALUE leaves of an ENTRY tree. It returns them as a
		/// pair only when both hold strings; otherwise it returns a default pair whose Key is null,
		/// which callers test for.
		/// </summary>
		private static TextKeyValuePair GrabPrefixAndNamespace(ImGearMetadataTree tree)
		{
			String pref = null;
			ImGearMetadataLeaf leaf = tree.Children.L(ImGearXMPTagIDs.PREFIX_VALUE);
			if (leaf != null)
			{
				pref = leaf.Data as string;
			}

			string ns = null;
			leaf = tree.Children.L(ImGearXMPTagIDs.SCHEMA_VALUE);
			if (leaf != null)
			{
				ns = leaf.Data as string;
			}
			
			if (pref != null && ns != null) 
			{
				return new TextKeyValuePair(pref, ns);
			}
			else
				return new TextKeyValuePair();
		}

		/// <summary>
		/// Returns the text before the first colon: "dc:title" gives "dc". A name with no colon, or
		/// one starting with a colon, gives null.
		/// </summary>
		static String SplitQualifiedName(String name)
		{
			int index = name.IndexOf(':');

			if (index <= 0)
				return null;
			return name.Substring(0, index);
		}

		/// <summary>
		/// Writes one property element. A name that does not begin with the schema prefix uses its
		/// own prefix, resolved through uriList, and is skipped when that prefix has no namespace.
		/// The local name is the text after the prefix and colon, so prefix "dc" and "dc:title"
		/// give "title".
		/// </summary>
		private static void WriteProperty(XmlWriter wtr, ImGearMetadataTree tree, String prefix, String ns, TextKeyValuePairList uriList)
		{
			string qualifiedName = tree.Name;
			string activePrefix, newNs;
			if (qualifiedName.IndexOf(prefix) != 0)
			{	// Property schema is different from resource schema
				string newPrefix = SplitQualifiedName(qualifiedName);
				string newNS = uriList.Lookup(newPrefix);
				if (newNS == null)
				{
					return;
				}
				activePrefix = newPrefix;
				newNs = newNS;
			}
			else
			{
				activePrefix = prefix;
				newNs = ns;
			}

			string name = qualifiedName.Substring(activePrefix.Length +1);

			wtr.WriteStartElement(activePrefix, name, newNs);
      
			AddChildren(wtr, tree, uriList);

			wtr.WriteEndElement();
		}

		/// <summary>
		/// Writes a property's content, scanning its children in order until one supplies the
		/// value: an array, a structure or language alternative, or a plain text value. ENTRY
		/// children written before that point become namespace declarations, and since XmlWriter
		/// accepts attributes only before content, ENTRY children must come before the value
		/// children.
		/// </summary>
		private static void AddChildren(XmlWriter wtr, ImGearMetadataTree tree, TextKeyValuePairList uriList)
		{
			if (tree.Children.Count == 0)
				return;

			bool value = false;
			// A copy, so declarations made on this element reach its descendants but not its
			// siblings.
			TextKeyValuePairList newList = uriList.Copy();

			for (int m = 0; m < tree.Children.Count && !value; m++)
			{
				ImGearMetadataNode part = tree.Children[m];
				if (part is ImGearMetadataTree)
				{
					// When the tree also has a LANG_ALTERNATIVE child, the ENTRY branch writes the
					// GFC.B(31881) attribute as well; the LANG_ALTERNATIVE case below leaves it
					// out so it is not written twice.
					if (part.Tag == (int)ImGearXMPTagIDs.ENTRY)
					{
						TextKeyValuePair pair = GrabPrefixAndNamespace(part as ImGearMetadataTree);
						if (pair.Key == null)
							continue;

						wtr.WriteAttributeString(GFC.B(31870), pair.Key, null, pair.Value);
						if (tree.Children.M(ImGearXMPTagIDs.LANG_ALTERNATIVE) != null)
							wtr.WriteAttributeString(GFC.B(31403), GFC.B(31881), null, GFC.B(31437));
						newList.Add(pair);
						continue;
					}

					ImGearMetadataTree child = part as ImGearMetadataTree;
					// Struct members are written with the prefix taken from the first member's
					// name; members from other namespaces are resolved again in WriteProperty.
					switch (child.Tag)
					{
						case (int)ImGearXMPTagIDs.ALTERNATIVE:
						case (int)ImGearXMPTagIDs.BAG:
						case (int)ImGearXMPTagIDs.SEQUENCE:
							WriteArray(wtr, child, newList);
							value = true;
							break;
						case (int)ImGearXMPTagIDs.STRUCTURE_ARRAY:
						case (int)ImGearXMPTagIDs.LANG_ALTERNATIVE:
							if (child.Tag != (int)ImGearXMPTagIDs.LANG_ALTERNATIVE)
								wtr.WriteAttributeString(GFC.B(31403), GFC.B(31881), GFC.B(31734), GFC.B(31437));
							if (child.Children.Count > 0)
							{
								string childPrefix = SplitQualifiedName(child.Children[0].Name);
								string childNs = newList.Lookup(childPrefix);
								WriteStructMembers(wtr, child, childPrefix, childNs, newList);
							}
							value = true;
							break;
					}
					continue;
				}
				// Beside a LANG_ALTERNATIVE, the value is wrapped in its own element and the scan
				// goes on; otherwise the text ends the scan.
				if (part is ImGearMetadataLeaf && part.Tag == (int)ImGearXMPTagIDs.PROPERTY_VALUE)
				{
					if ((part.Parent as ImGearMetadataTree).Children.M((int)ImGearXMPTagIDs.LANG_ALTERNATIVE) != null)
					{
						wtr.WriteStartElement(GFC.B(31403), GFC.B(31900), GFC.B(31734));
						WriteValue(wtr, part as ImGearMetadataLeaf);
						wtr.WriteEndElement();
					}
					else
					{
						WriteValue(wtr, part as ImGearMetadataLeaf);
						value = true;
					}
				}
			}
		}

		/// <summary>
		/// Only string data is written; a leaf holding any other type produces no text.
		/// </summary>
		private static void WriteValue(XmlWriter wtr, ImGearMetadataLeaf leaf)
		{
			if (leaf.Data is string)
				wtr.WriteString((string)leaf.Data);
		}

		/// <summary>
		/// Writes an array container element whose name depends on ALTERNATIVE, BAG or SEQUENCE,
		/// with one item element per BRANCHING child. Other tags write nothing. The item's XML_LANG
		/// leaf becomes a language attribute, which has to be written before AddChildren adds
		/// content.
		/// </summary>
		private static void WriteArray(XmlWriter wtr, ImGearMetadataTree tree, TextKeyValuePairList uriList)
		{
			string arrayName = tree.Tag == (int)ImGearXMPTagIDs.ALTERNATIVE ? GFC.B(31925)
				: tree.Tag == (int)ImGearXMPTagIDs.BAG ? GFC.B(31918)
				: tree.Tag == (int)ImGearXMPTagIDs.SEQUENCE ? GFC.B(31911)
				: null;
			if (arrayName == null)
				return;

			// Multiple tags go in a rdf:<ARRAY_TYPE>
			wtr.WriteStartElement(GFC.B(31403), arrayName, GFC.B(31734));
			for (int lcl_i = 0; lcl_i < tree.Children.Count; lcl_i++) 
			{	// Retrieve individual items
				if (tree.Children[lcl_i].Tag == (int)ImGearXMPTagIDs.BRANCHING)
				{
					if (tree.Children[lcl_i] is ImGearMetadataTree)
					{
						ImGearMetadataTree any = tree.Children[lcl_i] as ImGearMetadataTree;
						wtr.WriteStartElement(GFC.B(31403), GFC.B(31932), GFC.B(31734));

						// Add missing xml:lang attribute
						ImGearMetadataLeaf leaf = any.Children.L(ImGearXMPTagIDs.XML_LANG);
						if (leaf != null)
						{
							string x = leaf.Data as string;
							if (x != null)
								wtr.WriteAttributeString(GFC.B(31937), GFC.B(31944), null, x);
						}

						AddChildren(wtr, any, uriList);
						wtr.WriteEndElement();
					}
				}
			}
			wtr.WriteEndElement();
		}

		/// <summary>
		/// Writes each PROPERTY or LANG_ALTERNATIVE_VALUE tree of a structure or language
		/// alternative as an element; other children are passed over.
		/// </summary>
		private static void WriteStructMembers(XmlWriter wtr, ImGearMetadataTree tree, String prefix, String ns, TextKeyValuePairList uriList)
		{
			for (int lcl_i = 0; lcl_i < tree.Children.Count; lcl_i++)
			{
				if (tree.Children[lcl_i].Tag == (int)ImGearXMPTagIDs.PROPERTY ||
					tree.Children[lcl_i].Tag == (int)ImGearXMPTagIDs.LANG_ALTERNATIVE_VALUE)
				{
					if (tree.Children[lcl_i] is ImGearMetadataTree)
					{
						WriteProperty(wtr, tree.Children[lcl_i] as ImGearMetadataTree, prefix, ns, uriList);
					}
				}
			}
		}

		/// <summary>
		/// Reverse of the ENTRY mapping: returns the prefix of the first ENTRY whose SCHEMA_VALUE
		/// equals name, or null when there is no match or that ENTRY lacks a prefix leaf.
		/// </summary>
		internal static string LookUp(ImGearMetadataTree tree, string name)
		{
			string path = null;
			for (int m = 0; m < tree.Children.Count; m++)
			{
				if (tree.Children[m].Tag == (int)ImGearXMPTagIDs.ENTRY && tree.Children[m] is ImGearMetadataTree)
				{
					ImGearMetadataTree bleaf = (ImGearMetadataTree)tree.Children[m];
					ImGearMetadataLeaf lb = bleaf.Children.L(ImGearXMPTagIDs.SCHEMA_VALUE);
					if (lb.Data as string == name)
					{
						lb = bleaf.Children.L(ImGearXMPTagIDs.PREFIX_VALUE);
						if (lb == null)
							break;
						path = lb.Data as string;
						break;
					}
				}    
			}
			return path;
		}

		/// <summary>
		/// Returns the XMPMETA child of the first APP1 tree at the top level that has one, or null.
		/// The Set methods rely on this node's Parent being the APP1 segment.
		/// </summary>
		private static ImGearMetadataTree ConvertJPEG(ImGearMetadataHead head)
		{
			ImGearMetadataTree rootTree = null;
			ImGearMetadataTree tlc = head.Child as ImGearMetadataTree;
			if (tlc != null)
			{
				foreach (ImGearMetadataNode node in tlc.Children)
				{
					if (node.Tag == (int)ImGearJPEGTagIDs.APP1 && node is ImGearMetadataTree)
					{
						rootTree = ((ImGearMetadataTree)node).Children.M(ImGearJPEGTagIDs.XMPMETA);
                        if (rootTree != null) break;
					}
				}
			}
			return rootTree;
		}

		private static ImGearMetadataTree ConvertPNGGifExtension(ImGearMetadataTree pngtree)
		{
			return ConvertApplicationTree(pngtree, ImGearPNGTagIDs.GIFX_APPLICATION_IDENTIFIER, ImGearPNGTagIDs.GIFX_AUTHENTICATION_CODE, ImGearPNGTagIDs.TEXT);
		}

		/// <summary>
		/// Shared by GIF and by the PNG GIF extension. Returns the textTag child only when the
		/// keyword leaf is TEXT with a string equal to GFC.B(3127) and the code leaf is BYTE data
		/// of exactly the three bytes 'X', 'M', 'P'. Any other combination gives null.
		/// </summary>
		private static ImGearMetadataTree ConvertApplicationTree(ImGearMetadataTree pngtree, System.Enum keywordTag, System.Enum compFlagTag, System.Enum textTag)
		{
			ImGearMetadataTree rootTree = null;
			ImGearMetadataLeaf pngkeywordleaf = pngtree.Children.L(keywordTag);
			if (pngkeywordleaf != null)
			{
				if (pngkeywordleaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)pngkeywordleaf.NativeType == ImGearNativeDataTypes.TEXT && pngkeywordleaf.Data is string)
				{
					if ((string)pngkeywordleaf.Data == GFC.B(3127))
					{
						ImGearMetadataLeaf pngcflag = pngtree.Children.L(compFlagTag);
						if (pngcflag != null && pngcflag.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)pngcflag.NativeType == ImGearNativeDataTypes.BYTE && pngcflag.Data is byte[])
						{
							byte[] array = (byte[])pngcflag.Data;
							if (array.Length == 3 && array[0] == (byte)'X' && array[1] == (byte)'M' && array[2] == (byte)'P')
							{
								rootTree = pngtree.Children.M(textTag);
							}
						}
					}
				}
			}
			return rootTree;
		}

		/// <summary>
		/// Returns the TEXT child of the first ITXT chunk that has one, or the result of the first
		/// GIFX chunk that passes ConvertApplicationTree, whichever comes first. A tree whose
		/// format is not PNG gives null.
		/// </summary>
		private static ImGearMetadataTree ConvertPNG(ImGearMetadataHead head)
		{
			ImGearMetadataTree rootTree = null;
			ImGearMetadataTree png = head.Child as ImGearMetadataTree;
			if (png != null && png.Format == ImGearMetadataFormats.PNG)
			{
				foreach (ImGearMetadataNode node in png.Children)
				{
					if (node is ImGearMetadataTree)
					{
						if (node.Tag == (int)ImGearPNGTagIDs.ITXT)
						{
							rootTree = ((ImGearMetadataTree)node).Children.M(ImGearPNGTagIDs.TEXT);
							if (rootTree == null)
								continue;
							break;
						}
						if (node.Tag == (int)ImGearPNGTagIDs.GIFX)
						{
							rootTree = ConvertPNGGifExtension((ImGearMetadataTree)node);
							if (rootTree != null)
								break;
						}
					}
				}
			}
			return rootTree;
		}

		internal static ImGearMetadataTree ConvertGIFImageTree(ImGearMetadataTree gifTree)
		{
			return ConvertApplicationTree(gifTree, ImGearGIFTagIDs.AID_IDENT, ImGearGIFTagIDs.AUTH_CODE, ImGearGIFTagIDs.APPLICATION_DATA);
		}

		/// <summary>
		/// Looks at APPLICATION_EXTENSION trees at the top level and one level down inside
		/// APPLICATION_EXTENSION_RES trees, and returns the first XMP data node found.
		/// </summary>
		private static ImGearMetadataTree ConvertGIF(ImGearMetadataHead head)
		{
			ImGearMetadataTree rootTree = null;
			ImGearMetadataTree gif = head.Child as ImGearMetadataTree;
			if (gif != null)
			{	
				if (gif.Format == ImGearMetadataFormats.GIF)
				{
					foreach (ImGearMetadataNode node in gif.Children)
					{
						if (node.Tag == (int)ImGearGIFTagIDs.APPLICATION_EXTENSION && node is ImGearMetadataTree)
						{
							rootTree = ConvertGIFImageTree((ImGearMetadataTree)node);
						}
						else if (node.Tag == (int)ImGearGIFTagIDs.APPLICATION_EXTENSION_RES && node is ImGearMetadataTree)
						{
							foreach (ImGearMetadataNode subNode in ((ImGearMetadataTree)node).Children)
							{
								if (subNode.Tag == (int)ImGearGIFTagIDs.APPLICATION_EXTENSION && subNode is ImGearMetadataTree)
								{
									rootTree = ConvertGIFImageTree((ImGearMetadataTree)subNode);
									if (rootTree != null) break;
								}
							}
						}
						if (rootTree != null) break;
					}
				}
			}
			return rootTree;
		}

		/// <summary>
		/// Returns the dataTag child of the first boxTag tree that has one, provided the top-level
		/// tree has the expected format.
		/// </summary>
		private static ImGearMetadataTree ConvertUuidBox(ImGearMetadataHead head, ImGearMetadataFormats type, int boxTag, int dataTag)	
		{
			ImGearMetadataTree rootTree = null;
			ImGearMetadataTree tlc = head.Child as ImGearMetadataTree;
			if (tlc != null && tlc.Format == type)
			{
				foreach (ImGearMetadataNode node in tlc.Children)
				{
					if (node is ImGearMetadataTree && node.Tag == boxTag)
					{
						ImGearMetadataTree appdescsIt = (ImGearMetadataTree)node;
						if (appdescsIt != null)
						{
							rootTree = appdescsIt.Children.M(dataTag);
							if (rootTree != null) break;
						}
					}
				}
			}
			return rootTree;
		}

		private static ImGearMetadataTree ConvertJPEG2000(ImGearMetadataHead head)
		{
			return ConvertUuidBox(head, ImGearMetadataFormats.JPEG2000, UUID_BOX_TAG, UUID_DATA_TAG);
		}

		private static ImGearMetadataTree ConvertJPX(ImGearMetadataHead head)
		{
			return ConvertUuidBox(head, ImGearMetadataFormats.JPX, UUID_BOX_TAG, UUID_DATA_TAG);
		}

		/// <summary>
		/// Dispatches on the top-level format to locate the node holding the XMP packet. BMP,
		/// EPSTIFF, PHOTOSHOPLARGE and unlisted formats yield null, as do a null head or child. For
		/// JPEG, PNG, GIF and the UUID box formats, the node comes from inside the tree, so its
		/// Parent is the container that the matching Set method removes.
		/// </summary>
		internal static ImGearMetadataTree ConvertMetadataHead(ImGearMetadataHead head)
		{
			if (head == null || head.Child == null)
				return null;

			ImGearMetadataTree xmp = null;
			switch (head.Child.Format)
			{
				case ImGearMetadataFormats.PDF:
					xmp = head.I(new Enum[] { ImGearPDFTagIDs.METADATA }) as ImGearMetadataTree;
					break;
				case ImGearMetadataFormats.PS:
					xmp = head.I(new Enum[] { ImGearPSTagIDs.METADATA }) as ImGearMetadataTree;
					break;
				case ImGearMetadataFormats.TIFF:
					xmp = head.I(new Enum[] { ImGearTIFTagIDs.XMLPACKET }) as ImGearMetadataTree;
					break;
				case ImGearMetadataFormats.PHOTOSHOP:
					xmp = head.I(new Enum[] { ImGearPSDTagIDs.PS50RES, ImGearPSDTagIDs.PS50NAMED, ImGearPSDTagIDs.RESOURCE_DATA }) as ImGearMetadataTree;
					break;
				case ImGearMetadataFormats.JPEG:
					xmp = ConvertJPEG(head);
					break;
				case ImGearMetadataFormats.PNG:
					xmp = ConvertPNG(head);
					break;
				case ImGearMetadataFormats.GIF:
					xmp = ConvertGIF(head);
					break;
				case ImGearMetadataFormats.JPEG2000:
					xmp = ConvertJPEG2000(head);
					break;
				case ImGearMetadataFormats.JPX:
					xmp = ConvertJPX(head);
					break;
				case ImGearMetadataFormats.BMP:
					break;
				case ImGearMetadataFormats.EPSTIFF:
					break;
				case ImGearMetadataFormats.PHOTOSHOPLARGE:
					break;
			}
			return xmp;
		}

		/// <summary>
		/// Replaces the PNG XMP chunk: the container of the XMP found by ConvertPNG is removed, and
		/// a new ITXT chunk is built with keyword, compression flag 1, method 0, and empty language
		/// and translated keyword. The passed node is retagged as that chunk's TEXT child, which
		/// ConvertPNG looks for. A null node only removes.
		/// </summary>
		private static void SetPNGMetadata(ImGearMetadataHead head, ImGearMetadataTree node)
		{
			ImGearMetadataTree chunk = ConvertPNG(head);
			if (chunk != null)
			{
				if (chunk.Parent != null)
				{
					if (chunk.Parent.Parent != null)
					{
						((ImGearMetadataTree)chunk.Parent.Parent).Children.Remove(chunk.Parent);
					}
				}
			}

			if (node == null)
				return;

			chunk = new ImGearMetadataTree(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT);
			((ImGearMetadataTree)head.Child).Children.Add(chunk);

			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT_KEYWORD, GFC.B(10058), ImGearNativeDataTypes.TEXT, false);
			chunk.Children.Add(leaf);
			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT_COMPRESSION_FLAG, (byte)1, ImGearNativeDataTypes.BYTE, false);
			chunk.Children.Add(leaf);
			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT_COMPRESSION_METHOD, (byte)0, ImGearNativeDataTypes.BYTE, false);
			chunk.Children.Add(leaf);
			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT_LANGUAGE_TAG, string.Empty, ImGearNativeDataTypes.TEXT, false);
			chunk.Children.Add(leaf);
			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.ITXT_TRANSLATED_KEYWORD, string.Empty, ImGearNativeDataTypes.TEXT, false);
			chunk.Children.Add(leaf);

			// The caller's node is changed in place and attached, so it now belongs to the PNG
			// tree.
			node.Format = ImGearMetadataFormats.PNG;
			node.Tag = (int)ImGearPNGTagIDs.TEXT;
			node.Name = GFC.B(3047);
			chunk.Children.Add(node);
		}

		/// <summary>
		/// Replaces the GIF XMP extension. The new extension holds the same identifier string and
		/// 'X','M','P' code that ConvertApplicationTree checks, so ConvertGIF can find the data
		/// again. A null node only removes the old extension.
		/// </summary>
		private static void SetGIFMetadata(ImGearMetadataHead head, ImGearMetadataTree node)
		{
			ImGearMetadataTree extension = ConvertGIF(head);
			if (extension != null && extension.Parent != null)
			{
				if (extension.Parent.Parent != null)
				{
					((ImGearMetadataTree)extension.Parent.Parent).Children.Remove(extension.Parent);
				}
			}

			if (node == null)
				return;

			extension = new ImGearMetadataTree(ImGearMetadataFormats.GIF, (int)ImGearGIFTagIDs.APPLICATION_EXTENSION);
			((ImGearMetadataTree)head.Child).Children.Add(extension);

			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, (int)ImGearGIFTagIDs.AID_IDENT, GFC.B(3127), ImGearNativeDataTypes.TEXT, true);
			extension.Children.Add(leaf);
			leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, (int)ImGearGIFTagIDs.AUTH_CODE, new byte[] { (byte)'X', (byte)'M', (byte)'P' }, ImGearNativeDataTypes.BYTE, true);
			extension.Children.Add(leaf);

			node.Format = ImGearMetadataFormats.GIF;
			node.Tag = (int)ImGearGIFTagIDs.APPLICATION_DATA;
			node.Name = GFC.B(3047);
			extension.Children.Add(node);
		}

		/// <summary>
		/// Removes the box that holds the found XMP, then, unless node is null, adds a new box with
		/// the UUID leaf and node retagged as its data child. The removal relies on the found node
		/// having a parent box with a parent of its own.
		/// </summary>
		private static void SetUuidBoxMetadata(ImGearMetadataHead head, ImGearMetadataTree node, ImGearMetadataFormats type, int boxTag, int uuidTag, int dataTag)
		{
			ImGearMetadataTree box = ConvertUuidBox(head, type, boxTag, dataTag);
			if (box != null)
			{
				((ImGearMetadataTree)box.Parent.Parent).Children.Remove(box.Parent);
			}

			if (node == null)
				return;

			box = new ImGearMetadataTree(type, boxTag);
			((ImGearMetadataTree)head.Child).Children.Add(box);

			ImGearMetadataLeaf uuidLeaf = new ImGearMetadataLeaf(type, uuidTag, MY_OLD_GUID, ImGearNativeDataTypes.BYTE, true);
			box.Children.Add(uuidLeaf);

			node.Format = type;
			node.Tag = dataTag;
			node.Name = GFC.B(3047);
			box.Children.Add(node);
		}

		private static void SetJPEG2000Metadata(ImGearMetadataHead head, ImGearMetadataTree node)
		{
			SetUuidBoxMetadata(head, node, ImGearMetadataFormats.JPEG2000, UUID_BOX_TAG, UUID_TAG, UUID_DATA_TAG);
		}

		private static void SetJPXMetadata(ImGearMetadataHead head, ImGearMetadataTree node)
		{
			SetUuidBoxMetadata(head, node, ImGearMetadataFormats.JPX, UUID_BOX_TAG, UUID_TAG, UUID_DATA_TAG);
		}

		/// <summary>
		/// Puts node in the XMP position for the top-level format, removing the old XMP first; a
		/// null node removes it without a replacement. An error is reported through
		/// ImGearException.ThrowError when there is no top-level child. BMP, EPSTIFF and
		/// PHOTOSHOPLARGE are left unchanged.
		/// </summary>
		internal static void SetMetadata(ImGearMetadataHead metadata, ImGearMetadataTree node)
		{
			if (metadata.Child == null)
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, GFC.B(27422));

			ImGearMetadataTree source = (ImGearMetadataTree)metadata.Child;
			switch (metadata.Child.Format)
			{
				case ImGearMetadataFormats.TIFF:
					// For TIFF, PDF and PS, the old node is removed by tag and the new one
					// inserted with AddOrdered, with format and tag set to match.
					source.Children.Remove((int)ImGearTIFTagIDs.XMLPACKET);
					if (node != null)
					{
						node.Format = ImGearMetadataFormats.TIFF;
						node.Tag = (int)ImGearTIFTagIDs.XMLPACKET;
						source.Children.AddOrdered(node);
					}
					break;
				case ImGearMetadataFormats.PDF:
					source.Children.Remove((int)ImGearPDFTagIDs.METADATA);
					if (node != null)
					{
						node.Format = ImGearMetadataFormats.PDF;
						node.Tag = (int)ImGearPDFTagIDs.METADATA;
						source.Children.AddOrdered(node);
					}
					break;
				case ImGearMetadataFormats.PS:
					source.Children.Remove((int)ImGearPSTagIDs.METADATA);
					if (node != null)
					{
						node.Format = ImGearMetadataFormats.PS;
						node.Tag = (int)ImGearPSTagIDs.METADATA;
						source.Children.AddOrdered(node);
					}
					break;
				case ImGearMetadataFormats.PHOTOSHOP:
					// The Photoshop resource tree is reached through a two-step PCB path, and its
					// RESOURCE_DATA child is replaced.
					ImGearMetadataTree resources = source.N(new PCB[] { new PCB(ImGearMetadataFormats.PHOTOSHOP, ImGearPSDTagIDs.PS50RES), new PCB(ImGearMetadataFormats.PHOTOSHOP, ImGearPSDTagIDs.PS50NAMED, GFC.B(3047)) });
					resources.Children.Remove((int)ImGearPSDTagIDs.RESOURCE_DATA);
					if (node != null)
					{
						node.Format = ImGearMetadataFormats.PHOTOSHOP;
						node.Tag = (int)ImGearPSDTagIDs.RESOURCE_DATA;
						resources.Children.AddOrdered(node);
					}
					break;
				case ImGearMetadataFormats.JPEG:
					ImGearMetadataTree jpegTree = metadata.Child as ImGearMetadataTree;
					ImGearMetadataTree toKill = null;
					// Only the first APP1 that holds an XMPMETA child is removed, so other APP1
					// segments stay in place.
					for (int i = 0; i < jpegTree.Children.Count; i++)
					{
						if (jpegTree.Children[i].Tag == (int)ImGearJPEGTagIDs.APP1)
						{
							if (jpegTree.Children[i] is ImGearMetadataTree)
							{
								ImGearMetadataTree app1 = jpegTree.Children[i] as ImGearMetadataTree;
								if (app1.Children.M(ImGearJPEGTagIDs.XMPMETA) != null)
								{
									toKill = app1;
									break;
								}
							}
						}
					}
					if (toKill != null)
					{
						source.Children.Remove(toKill);
					}
					// The new APP1 gets the identifier string from GFC.B(31953) as a TEXT leaf,
					// followed by node as its XMPMETA child.
					if (node != null)
					{
						ImGearMetadataTree newApp1 = new ImGearMetadataTree(ImGearMetadataFormats.JPEG, (int)ImGearJPEGTagIDs.APP1);
						source.Children.AddOrdered(newApp1);

						string identifier = GFC.B(31953);
						ImGearMetadataLeaf identifierLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, (int)ImGearJPEGTagIDs.APP1_IDENTIFIER, identifier, ImGearNativeDataTypes.TEXT, true);
						newApp1.Children.Add(identifierLeaf);

						node.Format = ImGearMetadataFormats.JPEG;
						node.Tag = (int)ImGearJPEGTagIDs.XMPMETA;
						newApp1.Children.AddOrdered(node);
					}
					break;
				case ImGearMetadataFormats.PNG:
					SetPNGMetadata(metadata, node);
					break;
				case ImGearMetadataFormats.GIF:
					SetGIFMetadata(metadata, node);
					break;
				case ImGearMetadataFormats.JPEG2000:
					SetJPEG2000Metadata(metadata, node);
					break;
				case ImGearMetadataFormats.JPX:
					SetJPXMetadata(metadata, node);
					break;
				case ImGearMetadataFormats.BMP:
				case ImGearMetadataFormats.EPSTIFF:
				case ImGearMetadataFormats.PHOTOSHOPLARGE:
					break;
			}
		}

		/// <summary>
		/// Records are keyed by schema and record name joined with a backslash: schema "S" and
		/// record "R" give "S\R".
		/// </summary>
		internal static void RemoveXMPonSave(ImGearMetadataTree recordTree, String xmlSchemaName, String recordName)
		{
			String fullXMLPath = String.Format("{0}\\{1}", xmlSchemaName, recordName);
			recordTree.Children.Remove(fullXMLPath);
		}

		/// <summary>
		/// Finds the PROPERTY tree under the backslash-joined key or creates it, then passes a new
		/// PROPERTY_VALUE text leaf to Children.P.
		/// </summary>
		internal static void AddXMPonSave(ImGearMetadataTree recordTree, String xmlSchemaName, String recordName, String recordValue)
		{
			String fullXMLPath = String.Format("{0}\\{1}", xmlSchemaName, recordName);
			ImGearMetadataTree infoTree = recordTree.Children.M(fullXMLPath);

			if (infoTree == null)
			{
				infoTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY, fullXMLPath);
				recordTree.Children.Add(infoTree);
			}

			infoTree.Children.P(new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, recordValue, ImGearNativeDataTypes.TEXT, false));
		}

		/// <summary>
		/// Rebuilds the record as one container of containerType holding one BRANCHING item per
		/// array element, each with the element's ToString text. For example {8, 8, 8} gives three
		/// items of "8", and an empty array gives an empty container.
		/// </summary>
		internal static void AddXMPonSave(ImGearMetadataTree recordTree, String xmlSchemaName, String recordName, System.Array recordList, ImGearXMPTagIDs containerType)
		{
			String fullXMLPath = String.Format("{0}\\{1}", xmlSchemaName, recordName);
			ImGearMetadataTree infoTree = recordTree.Children.M(fullXMLPath);
			if (infoTree == null)
			{
				infoTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY, fullXMLPath);
				recordTree.Children.Add(infoTree);
			}
            // Clearing first drops the previous value leaf or container, so the record holds only
            // the new container.
            infoTree.Children.Clear();
            ImGearMetadataTree container = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)containerType);
            infoTree.Children.Add(container);
			for (int index = 0; index < recordList.Length; index++)
			{
				ImGearMetadataTree item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.BRANCHING);
				container.Children.Add(item);
				item.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.PROPERTY_VALUE, recordList.GetValue(index).ToString(), ImGearNativeDataTypes.TEXT, false));
			}
		}

		/// <summary>
		/// Copies one source leaf into the record as text; a missing leaf or null data removes the
		/// record instead.
		/// </summary>
		internal static void CopyTagOnSave(ImGearMetadataTree sourceTree, ImGearMetadataTree infoTree, System.Enum tag, String xmlSchemaName, String recordName)
		{
			ImGearMetadataLeaf leaf = sourceTree.Children.L(tag);
			if (leaf == null || leaf.Data == null)
			{
				RemoveXMPonSave(infoTree, xmlSchemaName, recordName);
				return;
			}
			AddXMPonSave(infoTree, xmlSchemaName, recordName, leaf.Data.ToString());
		}

		/// <summary>
		/// Same as CopyTagOnSave for array data; a leaf whose data is not an array removes the
		/// record.
		/// </summary>
		internal static void CopyArrayTagOnSave(ImGearMetadataTree sourceTree, ImGearMetadataTree infoTree, System.Enum tag, String xmlSchemaName, String recordName, ImGearXMPTagIDs containerType)
		{
			ImGearMetadataLeaf leaf = sourceTree.Children.L(tag);
			if (leaf == null || !(leaf.Data is System.Array))
			{
				RemoveXMPonSave(infoTree, xmlSchemaName, recordName);
				return;
			}
			AddXMPonSave(infoTree, xmlSchemaName, recordName, leaf.Data as System.Array, containerType);
		}

		/// <summary>
		/// Updates the leaf found through a four-part name path to the MIME type of the format's
		/// filter, or to an empty string when the filter has none. Nothing changes when that leaf
		/// does not exist.
		/// </summary>
		internal static void UpdateFormat(ImGearMetadataTree xmpTree, ImGearFormats format)
		{
			ImGearMetadataLeaf formatLeaf = xmpTree.Children.LookUpLeaf(new string[] { GFC.B(32025), GFC.B(32090), GFC.B(32111), GFC.B(32130) });
			if (formatLeaf != null)
			{
				string mimeType = ImGearFileFormats.Filters.Get(format).MIMEType;
				formatLeaf.Data = mimeType == null ? "" : mimeType;
			}
		}

		/// <summary>
		/// Maps the top-level metadata format to an image format. BMP, EPSTIFF and PHOTOSHOPLARGE
		/// stay UNKNOWN, which skips the update.
		/// </summary>
		internal static void UpdateFormat(ImGearMetadataTree xmpTree, ImGearMetadataHead head)
		{
			if (head != null)
			{
				if (head.Child != null)
				{
					ImGearFormats format = ImGearFormats.UNKNOWN;
					switch (head.Child.Format)
					{
						case ImGearMetadataFormats.TIFF:
							format = ImGearFormats.TIFF;
							break;
						case ImGearMetadataFormats.JPEG:
							format = ImGearFormats.JPEG;
							break;
						case ImGearMetadataFormats.PNG:
							format = ImGearFormats.PNG;
							break;
						case ImGearMetadataFormats.GIF:
							format = ImGearFormats.GIF;
							break;
						case ImGearMetadataFormats.PDF:
							format = ImGearFormats.PDF;
							break;
						case ImGearMetadataFormats.PS:
							format = ImGearFormats.PS;
							break;
						case ImGearMetadataFormats.PHOTOSHOP:
							format = ImGearFormats.PHOTOSHOP;
							break;
						case ImGearMetadataFormats.JPEG2000:
							format = ImGearFormats.JPEG2000;
							break;
						case ImGearMetadataFormats.JPX:
							format = ImGearFormats.JPX;
							break;
						case ImGearMetadataFormats.BMP:
							break;
						case ImGearMetadataFormats.EPSTIFF:
							break;
						case ImGearMetadataFormats.PHOTOSHOPLARGE:
							break;
					}
					if (format != ImGearFormats.UNKNOWN)
					{
						UpdateFormat(xmpTree, format);
					}
				}
			}
		}

		/// <summary>
		/// Copies TIFF tag values into the INFO records of the schema named by GFC.B(32141),
		/// removing records whose tag is missing. It returns without changes when the schema or its
		/// INFO tree is absent.
		/// </summary>
		internal static void UpdateTIFFSchema(ImGearMetadataTree xmpTree, ImGearMetadataTree tiffTree)
		{
			ImGearMetadataTree schemaTree = xmpTree.Children.M(GFC.B(32141));
			if (schemaTree == null)
				return;

			ImGearMetadataTree infoTree = schemaTree.Children.M(ImGearXMPTagIDs.INFO);
			if (infoTree == null)
				return;

			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.IMAGE_WIDTH, GFC.B(32200), GFC.B(32209));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.IMAGE_LENGTH, GFC.B(32200), GFC.B(32230));
			// Bits per sample and YCbCr subsampling are stored as BAG arrays, with one item per
			// array element.
			CopyArrayTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.BITS_PER_SAMPLE, GFC.B(32200), GFC.B(32253), ImGearXMPTagIDs.BAG);
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.COMPRESSION, GFC.B(32200), GFC.B(32280));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.PHOTOMETRIC_INTERPRETATION, GFC.B(32200), GFC.B(32303));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.SAMPLES_PER_PIXEL, GFC.B(32200), GFC.B(32354));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.PLANAR_CONFIGURATION, GFC.B(32200), GFC.B(32385));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.X_RESOLUTION, GFC.B(32200), GFC.B(32424));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.Y_RESOLUTION, GFC.B(32200), GFC.B(32447));
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.RESOLUTION_UNIT, GFC.B(32200), GFC.B(32470));
			CopyArrayTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.YCBCR_SUBSAMPLING, GFC.B(32200), GFC.B(32499), ImGearXMPTagIDs.BAG);
			CopyTagOnSave(tiffTree, infoTree, ImGearTIFTagIDs.YCBCR_POSITIONING, GFC.B(32200), GFC.B(32532));
		}

		/// <summary>
		/// Applies only when the top-level tree is a TIFF tree.
		/// </summary>
		internal static void UpdateTIFFSchema(ImGearMetadataTree xmpTree, ImGearMetadataHead head)
		{
			if (head != null)
			{
				if (head.Child != null)
				{
					if (head.Child.Format == ImGearMetadataFormats.TIFF && head.Child is ImGearMetadataTree)
					{
						UpdateTIFFSchema(xmpTree, (ImGearMetadataTree)head.Child);
					}
				}
			}
		}

		/// <summary>
		/// Copies EXIF values into the schema named by GFC.B(32565) in the same way as the TIFF
		/// update, storing the components configuration as a BAG.
		/// </summary>
		internal static void UpdateEXIFSchema(ImGearMetadataTree xmpTree, ImGearMetadataTree exifTree)
		{
			ImGearMetadataTree schemaTree = xmpTree.Children.M(GFC.B(32565));
			if (schemaTree == null)
				return;

			ImGearMetadataTree infoTree = schemaTree.Children.M(ImGearXMPTagIDs.INFO);
			if (infoTree == null)
				return;

			CopyTagOnSave(exifTree, infoTree, ImGearEXIFTagIDs.COLOR_SPACE, GFC.B(32624), GFC.B(32633));
			CopyTagOnSave(exifTree, infoTree, ImGearEXIFTagIDs.PIXEL_X_DIMENSION, GFC.B(32624), GFC.B(32654));
			CopyTagOnSave(exifTree, infoTree, ImGearEXIFTagIDs.PIXEL_Y_DIMENSION, GFC.B(32624), GFC.B(32685));
			CopyArrayTagOnSave(exifTree, infoTree, ImGearEXIFTagIDs.COMPONENTS_CONFIGURATION, GFC.B(32624), GFC.B(32716), ImGearXMPTagIDs.BAG);
		}

		/// <summary>
		/// Runs only when NZB.CB returns a tree for the head.
		/// </summary>
		internal static void UpdateEXIFSchema(ImGearMetadataTree xmpTree, ImGearMetadataHead head)
		{
			ImGearMetadataTree exifTree = NZB.CB(head);
			if (exifTree != null)
			{
				UpdateEXIFSchema(xmpTree, exifTree);
			}
		}

		/// <summary>
		/// Builds the TIFF schema records from the page, creating INFO when it is missing. The
		/// array pageInfo.C is stored as a BAG, and its length goes under the record that
		/// UpdateTIFFSchema fills from SAMPLES_PER_PIXEL.
		/// </summary>
		private static void UpdateTIFFSchemaFromPage(ImGearMetadataTree xmpTree, ImGearPage page, XY pageInfo)
		{
			ImGearMetadataTree schemaTree = xmpTree.Children.M(GFC.B(32141));
			if (schemaTree != null)
			{
				ImGearMetadataTree infoTree = schemaTree.Children.M(ImGearXMPTagIDs.INFO);
				if (infoTree == null)
				{
					infoTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.INFO);
					schemaTree.Children.Add(infoTree);
				}
				// Clear drops every record already in INFO, so only the records written below
				// remain.
				infoTree.Children.Clear();

				AddXMPonSave(infoTree, GFC.B(32200), GFC.B(32209), page.DIB.Width.ToString());
				AddXMPonSave(infoTree, GFC.B(32200), GFC.B(32763), page.DIB.Height.ToString());
				AddXMPonSave(infoTree, GFC.B(32200), GFC.B(32253), pageInfo.C, ImGearXMPTagIDs.BAG);
				AddXMPonSave(infoTree, GFC.B(32200), GFC.B(32354), pageInfo.C.Length.ToString());
				AddXMPonSave(infoTree, GFC.B(32200), GFC.B(32280), 8.ToString());
			}
		}

		private static void UpdateEXIFSchemaFromPage(ImGearMetadataTree xmpTree, ImGearPage page)
		{
			ImGearMetadataTree schemaTree = xmpTree.Children.M(GFC.B(32565));
			if (schemaTree != null)
			{
				ImGearMetadataTree infoTree = schemaTree.Children.M(ImGearXMPTagIDs.INFO);
				if (infoTree == null)
				{
					infoTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.INFO);
					schemaTree.Children.Add(infoTree);
				}
				infoTree.Children.Clear();

				AddXMPonSave(infoTree, GFC.B(32624), GFC.B(32654), page.DIB.Width.ToString());
				AddXMPonSave(infoTree, GFC.B(32624), GFC.B(32685), page.DIB.Height.ToString());
			}
		}

		/// <summary>
		/// Refreshes both the TIFF and the EXIF schema; each step does nothing when its schema is
		/// absent from the tree.
		/// </summary>
		internal static void UpdateSchemasFromPage(ImGearMetadataTree xmpTree, ImGearPage page, XY pageInfo)
		{
			UpdateTIFFSchemaFromPage(xmpTree, page, pageInfo);
			UpdateEXIFSchemaFromPage(xmpTree, page);
		}

		/// <summary>
		/// A value type, so List.Remove compares Key and Value field by field; the default value,
		/// with a null Key, is the not-found result of GrabPrefixAndNamespace.
		/// </summary>
		private struct TextKeyValuePair
		{
			public string Key;
			public string Value;

			public TextKeyValuePair(string key, string value)
			{
				this.Key = key;
				this.Value = value;
			}
		}

		/// <summary>
		/// An ordered list of prefix and namespace pairs that may hold duplicates.
		/// </summary>
		private class TextKeyValuePairList : List<TextKeyValuePair>
		{
			public TextKeyValuePairList()
			{
			}

			/// <summary>
			/// Linear search returning the value of the first pair with the key, so an earlier pair
			/// wins over a later one with the same key; null when absent.
			/// </summary>
			public string Lookup(string key)
			{
				string value = null;
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Key == key)
					{
						value = this[i].Value;
						break;
					}
				}
				return value;
			}

			/// <summary>
			/// A new list holding the same pairs; adding to or removing from it leaves this list
			/// unchanged.
			/// </summary>
			public TextKeyValuePairList Copy()
			{
				TextKeyValuePairList copy = new TextKeyValuePairList();
				foreach (TextKeyValuePair pair in this)
				{
					copy.Add(pair);
				}
				return copy;
			}
		}
	}
}
