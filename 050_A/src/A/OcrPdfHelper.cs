/*
 * Builds the pieces of a tagged PDF page from OCR results with the ImageGear PDF API: the logical
 * structure tree, text runs fitted to a target width, fonts, and compressed page images.
 * StructRootDict prepares the document catalog, AddRootStructParent returns the container element,
 * MakeStructElem adds an OCR_Page element under it, and AddKidToRoot wraps each content item in a
 * BDC marked-content container whose MCID is registered in the ParentTree. Images go
 * CreatePDEImage → ConvertForCompression → GetColorSpace → GetEncodingFilter/InitEncodeParams →
 * GetPDEImage. No state is kept between calls; all of it lives in the PDF dictionaries passed in,
 * and callers own and dispose the objects returned.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPG;
using ImageGear.Formats.PDF;
using ImageGear.OCR;

namespace A
{
	/// <summary>
	/// Stateless helpers; every method works only on the document, page and dictionaries it is
	/// given.
	/// </summary>
	internal static class OcrPdfHelper
    {
		/// <summary>
		/// Keys and names used in the structure dictionaries. The OCR_* subtypes are custom tags
		/// that InitMarkDict maps to the standard Div, Figure and Part types through the RoleMap.
		/// </summary>
		private const string		StructTreeRootDictKey = "StructTreeRoot";
		private const string		kidsDictKey = "K";
		private const string		parentDictKey = "P";
		private const string		typeDictKey = "Type"; // struct elem dict type
		private const string		subtypeDictKey = "S"; // struct elem subtype
		private const string		pageObjDictKey = "Pg";
		private const string		textAltDictKey = "Alt";
		private const string		parentTreeDictKey = "ParentTree";
		private const string		parentTreeNextKeyDictKey = "ParentTreeNextKey";
		private const string		roleMapDictKey = "RoleMap";
		private const string		markInfoDictKey = "MarkInfo";
		private const string		markedDictKey = "Marked";
		private const string		structParentsDictKey = "StructParents";
		private const string		mCIDDictKey = "MCID";
		private const string		numsDictKey = "Nums";
		private const string		structSubDiv = "Div";
		private const string		structOCRZone = "OCR_Zone";
		private const string		structFigure = "Figure";
		private const string		structOCRImage = "OCR_Image";
		private const string		structPart = "Part";
		private const string		structOCRPage= "OCR_Page";
		private const string		structDocument = "Document";
		private const string		structTreeRoot = "StructTreeRoot";
		private const string		structElem = "StructElem";
		private const string		pageElem = "PageElem";
		private const string		figDescription = "The input image used for OCR of this page";

		/// <summary>
		/// Returns the value stored under key, or null when the key is absent, so callers can tell
		/// "missing" apart from an error. A null key or a null dict throws through ImGearException
		/// instead.
		/// </summary>
		private static ImGearPDFBasObj GetFromDict(
			ImGearPDFBasDict		dict,
			ImGearPDFAtom		key
			)
		{
			ImGearPDFBasObj	val = null;
			// Verify the inputs
			if( key == null)
				ImGearException.ThrowError(
					ImGearErrorCodes.ImGearErrorInvalidPointer,
					"Invalid dictionary key");
			// The key is checked first because this message reads key.String, which would fail on
			// a null key.
			if( dict == null)
				ImGearException.ThrowError(ImGearErrorCodes.ImGearErrorInvalidPointer,
					"No such dictionary: " + key.String);
			if( dict.Known(key))
				val = dict.Get(key);
			return val;
		}

		/// <summary>
		/// Makes sure markInfoDict holds a RoleMap dictionary, creating one if needed. It then maps
		/// OCR_Zone to Div, OCR_Image to Figure and OCR_Page to Part, overwriting any earlier
		/// entries for those three names.
		/// </summary>
		private static void InitMarkDict(
			ImGearPDFDocument		doc,
			ImGearPDFBasDict		markInfoDict
			)
		{
			ImGearPDFBasDict useMarkedContent = (ImGearPDFBasDict)GetFromDict(markInfoDict, new ImGearPDFAtom(roleMapDictKey));
			if (useMarkedContent == null)
			{
				useMarkedContent = new ImGearPDFBasDict(doc, true, 1);
				markInfoDict.Put(new ImGearPDFAtom(roleMapDictKey), useMarkedContent);
			}
			useMarkedContent.PutName(new ImGearPDFAtom(structOCRZone), false, new ImGearPDFAtom(structSubDiv));
			useMarkedContent.PutName(new ImGearPDFAtom(structOCRImage), false, new ImGearPDFAtom(structFigure));
			useMarkedContent.PutName(new ImGearPDFAtom(structOCRPage), false, new ImGearPDFAtom(structPart));
			useMarkedContent.Dispose();
		}

		/// <summary>
		/// Stores a new dictionary { Marked true } under MarkInfo in markInfoDict, replacing any
		/// MarkInfo already there.
		/// </summary>
		private static void SetMarkDict(ImGearPDFDocument doc, ImGearPDFBasDict markInfoDict)
		{
			using (ImGearPDFBasDict markDict = new ImGearPDFBasDict(doc, false, 1))
			{
				markDict.PutBool(new ImGearPDFAtom(markedDictKey), false, true);
				markInfoDict.Put(new ImGearPDFAtom(markInfoDictKey), markDict);
			}
		}

		/// <summary>
		/// Finds or creates the StructTreeRoot in the document catalog and returns it. The caller
		/// disposes the result. The RoleMap goes on the structure root, while MarkInfo goes on the
		/// catalog. Both are rewritten on every call, so calling it again is harmless.
		/// </summary>
		public static ImGearPDFBasDict StructRootDict(ImGearPDFDocument doc)
		{
			ImGearPDFBasDict structRoot = null;
			using(ImGearPDFBasDict docRoot = doc.GetRoot())
			{
				structRoot = (ImGearPDFBasDict)GetFromDict(
					docRoot,
					new ImGearPDFAtom(StructTreeRootDictKey));
				if (structRoot == null)
				{
					structRoot = new ImGearPDFBasDict(doc, true, 1 );
					structRoot.PutName(
						new ImGearPDFAtom(typeDictKey), 
						false, 
						new ImGearPDFAtom(StructTreeRootDictKey));
					docRoot.Put(
						new ImGearPDFAtom(StructTreeRootDictKey),
						structRoot);
				}
				// Runs even when the root already existed, so documents that came without the OCR
				// role mappings get them.
				InitMarkDict(doc, structRoot);
				SetMarkDict(doc, docRoot);
			}
			return structRoot;
		}

		/// <summary>
		/// Normalizes the structure root's K value into a parent element that can take more
		/// children. If K is a dictionary, that dictionary's own K is wrapped in a one-element
		/// array (or an empty array) and the dictionary is returned. If K is an array, the array is
		/// pushed one level down under a new PageElem StructElem that becomes the root's only kid.
		/// Any other K type returns null.
		/// </summary>
		private static ImGearPDFBasDict PageToStructParentDict(
			ImGearPDFDocument		doc,
			ImGearPDFBasDict		rootDict,
			ImGearPDFBasObj		pageObj
			)
		{
			ImGearPDFBasDict dict = null;
			if ((pageObj as ImGearPDFBasDict) != null)
			{
				dict = (ImGearPDFBasDict)pageObj;
				using(ImGearPDFBasObj kidsObj = GetFromDict(
					dict,
					new ImGearPDFAtom(kidsDictKey)))
				{
					// An existing K array, or a K of any other type, is left untouched.
					if (null == kidsObj || kidsObj is ImGearPDFBasDict)
					{
						using (ImGearPDFBasArray kidsArray = new ImGearPDFBasArray(doc, false, 1))
						{
							if (null != kidsObj)
							{
								kidsArray.Put(0, kidsObj);
							}
							dict.Put(new ImGearPDFAtom(kidsDictKey), kidsArray);
						}
					}
				}
			}
			else if ((pageObj as ImGearPDFBasArray) != null)
			{
				ImGearPDFBasArray pageArray = (ImGearPDFBasArray)pageObj;

				// The new intermediate element takes over the existing kids. Each kid dictionary
				// that is a StructElem, or that has no Type, gets this element as its P so the
				// parent links stay consistent.
				dict = new ImGearPDFBasDict(doc, true, 1);
				for (uint i = 0; i < pageArray.Length; i++)
				{
					using (ImGearPDFBasObj	kid = pageArray.Get(i))
					{
						if (null != kid && (kid as ImGearPDFBasDict) != null)
						{
							ImGearPDFBasDict kidDict = (ImGearPDFBasDict)kid;
							using (ImGearPDFBasName type = (ImGearPDFBasName)
								GetFromDict(kidDict, new ImGearPDFAtom(typeDictKey)))
							{
								if ((null == type) ||
									type.Value.String == structElem)
								{
									kidDict.Put(new ImGearPDFAtom(parentDictKey), dict);
								}
							}
						}
					}
				}
				// K is removed before the new element is stored so the root no longer references
				// pageArray directly. The same array then becomes the new element's K.
				rootDict.Remove(new ImGearPDFAtom(kidsDictKey));
				dict.Put(
					new ImGearPDFAtom(kidsDictKey),
					pageArray);
				dict.PutName(
					new ImGearPDFAtom(typeDictKey), 
					false, 
					new ImGearPDFAtom(structElem));
				dict.PutName(
					new ImGearPDFAtom(subtypeDictKey), 
					false, 
					new ImGearPDFAtom(pageElem));
				dict.Put(new ImGearPDFAtom(parentDictKey), rootDict);
				rootDict.Put(new ImGearPDFAtom(kidsDictKey), dict);

				// Disposes the caller's handle, since the array now belongs to the new element.
				pageArray.Dispose();
			}
			return dict;
		}

		/// <summary>
		/// Returns the StructElem under which OCR page elements are appended. Example: with no K on
		/// the root, this creates { Type StructElem, S PageElem, K [], P root } and sets root.K to
		/// it. Otherwise it delegates to PageToStructParentDict.
		/// </summary>
		public static ImGearPDFBasDict AddRootStructParent(
			ImGearPDFDocument		doc,
			ImGearPDFBasDict		rootDict)
		{
			ImGearPDFBasDict dict = null;
			ImGearPDFBasObj rootArrayObj = GetFromDict(
				rootDict,
				new ImGearPDFAtom(kidsDictKey));
			if (rootArrayObj != null)
			{
				// Here rootArrayObj is disposed by PageToStructParentDict only on the array path.
				dict = PageToStructParentDict(doc, rootDict, rootArrayObj);
			}
			else
			{
				dict = new ImGearPDFBasDict(doc, true, 1);
				ImGearPDFBasArray	rootArray = new ImGearPDFBasArray(doc, false, 1);
				try
				{
					dict.Put(new ImGearPDFAtom(kidsDictKey), rootArray);
					dict.PutName(
						new ImGearPDFAtom(typeDictKey), 
						false, 
						new ImGearPDFAtom(structElem));
					dict.PutName(
						new ImGearPDFAtom(subtypeDictKey), 
						false, 
						new ImGearPDFAtom(pageElem));
					dict.Put(new ImGearPDFAtom(parentDictKey), rootDict);
					rootDict.Put(new ImGearPDFAtom(kidsDictKey), dict);
				}
				finally
				{
					if(rootArray != null)
						rootArray.Dispose();
				}
			}
			return dict;
		}

		/// <summary>
		/// Creates a single text run of s at (x, y), fontSize high, horizontally scaled so its
		/// width approaches stretchedWidth. invisible sets render mode Invisible, which gives
		/// selectable text over the page image. The scale is a percentage. Example: a measured
		/// width of 80 with a target of 120 gives a scale of 150.
		/// </summary>
		public static ImGearPDEText GetMyText(string s,
			ImGearPDEFont font, int fontSize,
			bool stretchText, double x, double y,
			double stretchedWidth, bool invisible)
		{
			ImGearPDEText	thisText = null;
			ImGearPDEColorSpace cs = new ImGearPDEColorSpace(
				new ImGearPDFAtom(ImGearCommonPDFColorSpace.DeviceGray));
			ImGearPDEGraphicState gs = new ImGearPDEGraphicState();
			gs.StrokeColorSpec.Space = cs;
			gs.FillColorSpec.Space = cs;
			// FIXED_ONE is fixed-point 1.0, so these are a miter limit of 10, a flatness of 1 and
			// a line width of 1.
			gs.MiterLimit = 10 * ImGearPDF.FIXED_ONE;
			gs.Flatness = 1 * ImGearPDF.FIXED_ONE;
			gs.LineWidth = ImGearPDF.FIXED_ONE;

			// A scale of fontSize on both axes with no skew, translated to (x, y).
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			matrix.A = ImGearPDF.IntToFixed(fontSize);
			matrix.D = ImGearPDF.IntToFixed(fontSize);
			matrix.H = ImGearPDF.DoubleToFixed(x);
			matrix.V = ImGearPDF.DoubleToFixed(y);

			thisText = new ImGearPDEText();
			// If we need to stretch this, then let's figure out what the scale should be
			bool doingScale = false;
			if (stretchText)
			{
				// First add it to get the bbox
				thisText.Add(
					ImGearPDETextFlags.NewRun,
					0,
					s, 
					font,
					gs,
					null,
					matrix);
				// Now get the bbox
				ImGearPDFFixedRect bbox = thisText.GetBBox(
						ImGearPDETextFlags.NewRun,
						0);
				// See how wide that is and figure out a new size we'd need
				double width = ImGearPDF.FixedToDouble(bbox.Right) - ImGearPDF.FixedToDouble(bbox.Left);
				// A zero width, as with an empty or blank string, skips scaling, and doingScale
				// stays false.
				if (width != 0)
				{
					// Now figure out the difference.
					ImGearPDETextState st = thisText.GetState(
						ImGearPDETextFlags.NewRun,
						0);
					// Example: a target of 30 over a measured width of 100 gives 30, which is
					// below 50, so the run falls back to its natural 100% width.
					double scale = (stretchedWidth / width) * 100;
					// The theory is that the minimum width scaling will be 50%.
					// There's no point in stretching it so much that the text looks
					// too stretched.  So we'll in that case not stretch it any more
					// but do a quick add to make it look ok.
					if(scale < 50)
						scale = 100;
					st.Scale = ImGearPDF.DoubleToFixed(scale);
					// if this text is supposed to be invisible, notify the renderer
					if(invisible)
						st.RenderMode = (int)ImGearPDETextRenderModeEnums.Invisible;
					// Remove it, and re-add it with the scale
					thisText.Remove(
						ImGearPDETextFlags.NewRun,
						0,
						1);
					// The run is removed and added again so the new text state takes effect; the
					// first add only served to measure it.
					thisText.Add(
						ImGearPDETextFlags.NewRun,
						0,
						s, 
						font,
						gs,
						st,
						matrix);
					doingScale = true;
				}
			}
			else
			{
				thisText.Add(
					ImGearPDETextFlags.NewRun,
					0,
					s, 
					font,
					gs,
					null,
					matrix,
					null);
			}

			// Get it's bbox and see if we need to make a correction only if we're not doing the scale
			ImGearPDFFixedRect bbox1 = thisText.GetBBox(
					ImGearPDETextFlags.NewRun,
					0);
			double width1 = ImGearPDF.FixedToDouble(bbox1.Right) - ImGearPDF.FixedToDouble(bbox1.Left);
			// This second pass applies the width fit when the stretch path did not: always when
			// stretchText is false, and again when the measured width was 0. Here there is no 50%
			// floor, so a scale of 40 stays 40.
			if(width1 != 0)
			{
				if(!doingScale)
				{
					ImGearPDETextState st = thisText.GetState(
						ImGearPDETextFlags.NewRun,
						0);
					double scale = (stretchedWidth / width1) * 100;
					st.Scale = ImGearPDF.DoubleToFixed(scale);
					if(invisible)
						st.RenderMode = (int)ImGearPDETextRenderModeEnums.Invisible;
					thisText.RunSetState(0,st);
				}
			}
			cs.Dispose();
			gs.Dispose();

			return thisText;
		}

		/// <summary>
		/// Appends a new OCR_Page StructElem with an empty K array to rootDict's K array and
		/// returns it. rootDict must already hold a K array, as AddRootStructParent leaves it.
		/// Otherwise the cast or the Put call throws.
		/// </summary>
		public static ImGearPDFBasDict MakeStructElem(
			ImGearPDFDocument			doc,
			ImGearPDFBasDict			rootDict)
		{
			ImGearPDFBasDict	dict = new ImGearPDFBasDict(doc, true, 1);
			dict.PutName(
				new ImGearPDFAtom(typeDictKey), 
				false, 
				new ImGearPDFAtom(structElem));
			dict.PutName(
				new ImGearPDFAtom(subtypeDictKey), 
				false, 
				new ImGearPDFAtom(structOCRPage));
			dict.Put(new ImGearPDFAtom(parentDictKey), rootDict);
			using (ImGearPDFBasArray rootArray = new ImGearPDFBasArray(doc, false, 1))
			{
				dict.Put(new ImGearPDFAtom(kidsDictKey), rootArray);
				// Only the handle to the root's kids array is disposed here. The new dict is
				// returned to the caller.
				ImGearPDFBasArray priorRootArray = (ImGearPDFBasArray)
					GetFromDict(rootDict, new ImGearPDFAtom(kidsDictKey));
				try
				{
					priorRootArray.Put(
						priorRootArray.Length,
						dict);
				}
				finally
				{
					if(priorRootArray != null)
						priorRootArray.Dispose();
				}
			}

			return dict;
		}

		/// <summary>
		/// Returns the ParentTree value array for the page dictionary cxDict, creating the
		/// ParentTree, the Nums array, the page's StructParents key and the entry itself when
		/// needed. rootDict is the dictionary that holds ParentTree and ParentTreeNextKey. Nums is
		/// read as flat key/value pairs.
		/// </summary>
		private static ImGearPDFBasArray FindPageParentTreeArray(
			ImGearPDFDocument			doc, 
			ImGearPDFBasDict		cxDict,
			ImGearPDFBasDict		rootDict)
		{
			ImGearPDFBasDict		numsDict = null;
            ImGearPDFBasArray numsArray = null;
			ImGearPDFBasArray keyValue = null;
			// Find the array of objects for our parent tree mapping
			try
			{
				// -1 means the page has no StructParents yet. lastKey ends up as the largest
				// integer key seen in Nums.
				int key = -1;
				int lastKey = -1;
				bool createPerm = true;
				using (ImGearPDFBasObj parentVal =
					GetFromDict(cxDict, new ImGearPDFAtom(structParentsDictKey)))
				{
					if (null != parentVal && parentVal is ImGearPDFBasInt)
					{
						key = ((ImGearPDFBasInt)parentVal).Value;
					}
				}
				numsDict = (ImGearPDFBasDict)GetFromDict(
					rootDict,
					new ImGearPDFAtom(parentTreeDictKey));
				if (numsDict != null)
				{
					numsArray = (ImGearPDFBasArray)GetFromDict(
						numsDict,
						new ImGearPDFAtom(numsDictKey));
					if (numsArray != null)
					{
						// The search stops at the first integer equal to key that is followed by
						// an array. That array is reused, and no new key is allocated.
						for (uint i = 0; i < numsArray.Length;	i++)
						{
							using (ImGearPDFBasObj obj = numsArray.Get(i))
							{
								if ((obj as ImGearPDFBasInt) != null)
								{
									ImGearPDFBasInt curObj = (ImGearPDFBasInt)obj;
									if (curObj.Value == key)
									{
										if(i+1 < numsArray.Length)
										{
											ImGearPDFBasObj valObj = numsArray.Get(i+1);
											if ((valObj as ImGearPDFBasArray) != null)
											{
												keyValue = (ImGearPDFBasArray)valObj;
												lastKey = curObj.Value;
												createPerm = false;
												break;
											}
											if (curObj.Value > lastKey)
												valObj.Dispose();
										}
									}
									// Each integer in Nums raises lastKey, including values that
									// merely compare equal to key.
									if (curObj.Value > lastKey)
										lastKey = curObj.Value;
								}
							}
						}
					}
				}
				// Example: with Nums [0 a, 1 b] and a page without StructParents, lastKey goes
				// from 1 to 2, ParentTreeNextKey becomes 3 and the page gets StructParents 2.
				if (createPerm)
				{
					lastKey++;
					rootDict.PutInt(
						new ImGearPDFAtom(parentTreeNextKeyDictKey), false, lastKey+1);
				}
				// A page that had no key receives the newly allocated lastKey.
				if (key < 0)
				{
					cxDict.PutInt(
						new ImGearPDFAtom(structParentsDictKey), false, lastKey);
				}
				if(numsDict == null)
				{
					numsDict = new ImGearPDFBasDict(doc, true, 1);
					rootDict.Put(new ImGearPDFAtom(parentTreeDictKey), numsDict);
				}
				if(numsArray == null)
				{
					numsArray = new ImGearPDFBasArray(doc, false, 1);
					numsDict.Put(new ImGearPDFAtom(numsDictKey), numsArray);
				}
				// Appends the pair (lastKey, new empty array) to Nums. The returned array is the
				// live entry, so later Puts on it change the document.
				if (keyValue == null)
				{
					keyValue = new ImGearPDFBasArray(doc, false, 1);
					numsArray.PutInt(numsArray.Length, false, lastKey);
					numsArray.Put(numsArray.Length, keyValue);
				}
			}
			finally
			{
				// Only the intermediate handles are released. keyValue is returned for the caller
				// to dispose.
				if (null != numsDict)
				{
					numsDict.Dispose();
					numsDict = null;
				}
				if (null != numsArray)
				{
					numsArray.Dispose();
					numsArray = null;
				}
			}

			return keyValue;
		}

		/// <summary>
		/// Returns structDict's K as an array. A single kid, or a missing K, is first replaced by a
		/// new array holding that kid, or by an empty array. The caller disposes the result.
		/// </summary>
		private static ImGearPDFBasArray FindParentTreeArray(
			ImGearPDFDocument			doc,
			ImGearPDFBasDict			structDict
			)
		{
			ImGearPDFBasArray retObj = null;
			ImGearPDFBasObj val = GetFromDict(structDict, new ImGearPDFAtom(kidsDictKey));
			if (val is ImGearPDFBasArray)
			{
				retObj = (ImGearPDFBasArray)val;
			}
			else
			{
				retObj = new ImGearPDFBasArray(doc, false, 1);
				if (val != null)
				{
					retObj.Put(0, val);
					val.Dispose();
				}
				structDict.Put(new ImGearPDFAtom(kidsDictKey), retObj);
			}
			return retObj;
		}

		/// <summary>
		/// Tags item as a structure element under structDict and inserts it into pageContent at
		/// location. The item is wrapped in a BDC container whose MCID equals the element's index
		/// in the page's ParentTree array, so the marked content and the element point at each
		/// other.
		/// </summary>
		public static void AddKidToRoot(
			ImGearPDFDocument			doc,
			ImGearPDFPage			page,
			ImGearPDEContent			pageContent,
			ImGearPDFBasDict			rootDict,
			ImGearPDFBasDict			structDict,
			ImGearPDEContent			item,
			int					location)
		{
			// Get the dictionary for this object if it exists
			using (ImGearPDFBasDict cxDict = page.GetDictionary())
			{
				// This also assigns the page a StructParents key if it has none.
				using (ImGearPDFBasArray parentTreeArray = FindPageParentTreeArray(doc, cxDict, rootDict))
				{
					using (ImGearPDFBasArray kidArray = FindParentTreeArray(doc, structDict))
					{
						using (ImGearPDFBasDict structElemDict = new ImGearPDFBasDict(doc, true, 1))
						{
							// Example: a parent tree array that already holds 3 entries gives MCID
							// 3, and the element is stored at index 3.
							int curIndex = parentTreeArray.Length;
							string tag = structOCRZone;
							// The tag follows the item's last element: an image gives OCR_Image
							// (role-mapped to Figure), and anything else or an empty item gives
							// OCR_Zone (mapped to Div).
							if(item.ElementCount > 0)
							{
								using(ImGearPDEObject	obj = item.GetElement(item.ElementCount-1))
								{
									if(obj is ImGearPDEImage)
										tag = structOCRImage;
								}
							}
							structElemDict.PutName(
								new ImGearPDFAtom(subtypeDictKey), 
								false, 
								new ImGearPDFAtom(tag));
							structElemDict.PutName(
								new ImGearPDFAtom(typeDictKey), 
								false, 
								new ImGearPDFAtom(structElem));
							structElemDict.Put(new ImGearPDFAtom(parentDictKey), structDict);
							structElemDict.Put(new ImGearPDFAtom(pageObjDictKey), cxDict);
							// K holds the integer MCID rather than an array, which ties the
							// element to its marked content on the page named by Pg.
							structElemDict.PutInt(new ImGearPDFAtom(kidsDictKey), false, curIndex);
							kidArray.Put(kidArray.Length, structElemDict);
							// Stored at the index equal to the MCID so a lookup from marked
							// content finds this element.
							parentTreeArray.Put(curIndex, structElemDict);

							using (ImGearPDFBasDict mc = new ImGearPDFBasDict(doc, false, 1))
							{
								mc.PutInt(new ImGearPDFAtom(mCIDDictKey), false, curIndex);
								// The property dictionary { MCID n } plus the tag make up the BDC
								// operator's operands around the item's content.
								using (ImGearPDEContainer container = new ImGearPDEContainer(
										   new ImGearPDFAtom("BDC"), mc, true))
								{
									container.SetMCTag(new ImGearPDFAtom(tag));
									container.SetContent(item);
									pageContent.AddElement(location, container);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs the font work requested in fontFlags now. Subset takes priority over Embed, so both
		/// flags together only subset.
		/// </summary>
		public static void SaveFont(ImGearPDEFont font,
			ImGearPDFDocument doc,
			ImGearPDEFontCreateFlags fontFlags)
		{
			if ((fontFlags & ImGearPDEFontCreateFlags.ToUnicode) != 0)
				font.CreateToUnicodeNow(doc);
			if ((fontFlags & ImGearPDEFontCreateFlags.Widths) != 0)
				font.CreateWidthsNow(doc);
			if ((fontFlags & ImGearPDEFontCreateFlags.Subset) != 0)
				font.SubsetNow(doc);
			else if ((fontFlags & ImGearPDEFontCreateFlags.Embed) != 0)
				font.EmbedNow(doc);
		}

		/// <summary>
		/// ASCII only: 'A' through 'Z'. Accented capitals return false.
		/// </summary>
		private static bool UpperChar(char c)
		{
			if(c >= 'A' && c <= 'Z')
				return true;
			return false;
		}

		/// <summary>
		/// True for the lower-case letters that rise above the x-height (f h k l t b d) and the
		/// dotted i and j.
		/// </summary>
		private static bool RestartChar(char c)
		{
			switch(c)
			{
				case 'f':
				case 'h':
				case 'k':
				case 'l':
				case 't':
				case 'b':
				case 'd':
				case 'i':
				case 'j':
					return true;
			}
			return false;
		}

		/// <summary>
		/// True for the lower-case letters with descenders plus comma and semicolon. j is in both
		/// this set and RestartChar.
		/// </summary>
		private static bool DescendingChar(char c)
		{
			switch(c)
			{
				case 'g':
				case 'j':
				case 'q':
				case 'p':
				case 'y':
				case ';':
				case ',':
					return true;
			}
			return false;
		}

		private static bool LowerChar(char c)
		{
			if(c >= 'a' && c <= 'z')
				return true;
			return false;
		}

		/// <summary>
		/// Lists the pixel formats that compress accepts and asks ConversionMatcher to prepare page
		/// in one of them, honouring forceColorSpace. Example: JPEG accepts I8, RGB8, CMYK8 and
		/// BGR8, while LZW also accepts I1 and I4. CreatePDEImage treats a null result as a failed
		/// conversion.
		/// </summary>
		public static App.Core.ConversionContext ConvertForCompression(ImGearRasterPage page,
			bool convertFlag,
			ImGearColorSpaceIDs forceColorSpace,
			ImGearCompressions compress)
		{
			ArrayList formats = new ArrayList();
			ImGearSaveOptions saveOptions;
			switch (compress)
			{
				case ImGearCompressions.NONE:
				case ImGearCompressions.JPEG:
				case ImGearCompressions.LZW:
				case ImGearCompressions.RLE:
				case ImGearCompressions.DEFLATE:
				case ImGearCompressions.JPEG2000:
					// Example: RLE accepts 1-, 4- and 8-bit indexed images and 8-bit BGR, but not
					// RGB or CMYK.
					if (compress != ImGearCompressions.JPEG)
					{
						formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 1, 0, null));
						formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 4, 0, null));
					}
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
					if (compress != ImGearCompressions.RLE)
					{
						formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
						formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, null));
					}
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.BGR, 8, 0, null));
					break;
				// The CCITT fax codecs accept only 1-bit indexed (bilevel) data.
				case ImGearCompressions.CCITT_G3:
				case ImGearCompressions.CCITT_G32D:
				case ImGearCompressions.CCITT_G4:
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, 1, 0, null));
					break;
				// Any other value, AUTO included, accepts indexed 1 to 8 bits, the 8-bit colour
				// formats and 16-bit BGR.
				default:
					for (int bits = 1; bits <= 8; bits++)
					{
						formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.I, bits, 0, null));
					}
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, null));
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.BGR, 8, 0, null));
					formats.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.BGR, 16, 0, null));
					break;
			}
			saveOptions = new ImGearSaveOptions();
			saveOptions.ConversionMode = ImGearRasterConversionModes.Default;
			saveOptions.ForceColorspace = forceColorSpace;
			return App.Core.ConversionMatcher.PrepareSaveWithFlag(page, formats, saveOptions, convertFlag, true);
		}

		/// <summary>
		/// Chooses the PDF colour space for the encoded bits. 4 bits, and 8 bits without a palette,
		/// give DeviceGray. 1 bit, and 8 bits with a palette, build an indexed space over the
		/// palette. 24 bits gives the direct colour space. Any other depth throws
		/// UnsupportedBitDepth. The caller disposes the result.
		/// </summary>
		public static ImGearPDEColorSpace GetColorSpace(int bitDepth, ImGearRGBQuad[] palette)
		{
			ImGearPDEColorSpace colorSpace = null;
			ImGearPDEColorSpace baseSpace = null;
			try
			{
				switch (bitDepth)
				{
					// A 1-bit image always takes the palette path, so palette must not be null
					// here, or palette.Length throws.
					case 1:
						baseSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(BVD.B(20810)));
						break;
					case 4:
						colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(ImGearCommonPDFColorSpace.DeviceGray));
						break;
					case 8:
						if (palette != null)
							baseSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(BVD.B(20810)));
						else
							colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(ImGearCommonPDFColorSpace.DeviceGray));
						break;
					case 24:
						colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(BVD.B(20810)));
						break;
					default:
						ImGearException.ThrowError(ImGearErrorCodes.ImGearErrorUnsupportedBitDepth, BVD.B(20829), bitDepth);
						break;
				}
				if (baseSpace != null)
				{
					// Build an indexed color space from the palette
					ImGearPDEColorDataIndexed indexed = new ImGearPDEColorDataIndexed();
					indexed.BaseColorSpace = baseSpace;
					// HiVal is the highest index. Example: a 2-entry palette gives HiVal 1 and a
					// 6-byte lookup of R,G,B triplets.
					indexed.HiVal = palette.Length - 1;
					indexed.LookUp = new byte[palette.Length * 3];
					for (int i = 0; i < palette.Length; i++)
					{
						indexed.LookUp[i * 3] = palette[i].Red;
						indexed.LookUp[i * 3 + 1] = palette[i].Green;
						indexed.LookUp[i * 3 + 2] = palette[i].Blue;
					}
					colorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(BVD.B(20870)), indexed);
				}
				return colorSpace;
			}
			finally
			{
				// baseSpace is released on every path, including a throw, once the indexed space
				// has been built from it.
				if (baseSpace != null)
					baseSpace.Dispose();
			}
		}

		/// <summary>
		/// Maps the image's unit square to a width-by-height rectangle whose lower-left corner is
		/// at (x, y), with no rotation or skew.
		/// </summary>
		public static ImGearPDFFixedMatrix CreateMatrix(int x, int y, int width, int height)
		{
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			matrix.A = ImGearPDF.IntToFixed(width);
			matrix.D = ImGearPDF.IntToFixed(height);
			matrix.B = 0;
			matrix.C = 0;
			matrix.H = ImGearPDF.IntToFixed(x);
			matrix.V = ImGearPDF.IntToFixed(y);
			return matrix;
		}

		/// <summary>
		/// Returns a filter spec for the text encoding. ASCIIHex and ASCII85 get a name. Binary and
		/// any unlisted value leave the name unset. The result is never null.
		/// </summary>
		public static ImGearPDEFilterSpec GetEncodingFilter(ImGearPDFTextEncoding encoding)
		{
			ImGearPDEFilterSpec filterSpec = new ImGearPDEFilterSpec();
			switch (encoding)
			{
				case ImGearPDFTextEncoding.ASCIIHex:
					filterSpec.Name = new ImGearPDFAtom(BVD.B(20885));
					break;
				case ImGearPDFTextEncoding.ASCII85:
					filterSpec.Name = new ImGearPDFAtom(BVD.B(20914));
					break;
				case ImGearPDFTextEncoding.Binary:
					break;
			}
			return filterSpec;
		}

		/// <summary>
		/// Converts the JPEG codec's quality q into the value stored as the DCT Quality parameter.
		/// Higher q gives a smaller value. Example: q = 1 gives 25, q = 75 gives 0.54234 and q =
		/// 100 gives about 0.00833.
		/// </summary>
		private static double GetJpegQuality()
		{
			int q = ImGearCommonFormats.GetJpegCodec().Quality;
			double r = 0;
			// A logarithmic curve below 75. At q = 75 it reaches 25 − 24.45766 = 0.54234, where
			// the linear branch starts, so the two pieces join. A q of 0 makes Math.Log return
			// negative infinity, so r becomes positive infinity.
			if(q < 75)
			{
				r = -24.45766/Math.Log(75) * Math.Log(q) + 25;
			}
			else
			{
				r = (q-75)*-0.5340066666666667/25 + 0.54234;
			}
			return r;
		}

		/// <summary>
		/// Fills the three-entry ImageSampling and ChromaSampling arrays from the codec's
		/// decimation type. With null arrays it only reports the count of 3 for each, so callers
		/// first call it to size the arrays and then again to fill them.
		/// </summary>
		private static void ApplyJPEGDecimation(
			ImGearPDFBasArray		imageSamplingArray,
			ref uint				imageSamplingCount,
			ImGearPDFBasArray		chromaSamplingArray,
			ref uint				chromaSamplingCount)
		{
			ImGearDecimationTypes type = ImGearCommonFormats.GetJpegCodec().DecimationType;
			// An unlisted decimation type leaves the arrays unfilled, but the counts are still set
			// to 3.
			if(imageSamplingArray != null && chromaSamplingArray != null)
			{
				switch(type)
				{
					case ImGearDecimationTypes.itobAuto:
						imageSamplingArray.PutInt(0, false, 1);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 1);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob1Chroma2:
						imageSamplingArray.PutInt(0, false, 2);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 1);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma1:
						imageSamplingArray.PutInt(0, false, 1);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 2);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma2:
						imageSamplingArray.PutInt(0, false, 2);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 2);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itobAll2Chroma1:
						imageSamplingArray.PutInt(0, false, 2);
						imageSamplingArray.PutInt(1, false, 2);
						imageSamplingArray.PutInt(2, false, 2);
						chromaSamplingArray.PutInt(0, false, 2);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob4Chroma1:
						imageSamplingArray.PutInt(0, false, 4);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 2);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma4:
						imageSamplingArray.PutInt(0, false, 2);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 4);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itobAll4Chroma1:
						imageSamplingArray.PutInt(0, false, 4);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 1);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma2and1:
						imageSamplingArray.PutInt(0, false, 1);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 4);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma1and2:
						imageSamplingArray.PutInt(0, false, 4);
						imageSamplingArray.PutInt(1, false, 2);
						imageSamplingArray.PutInt(2, false, 2);
						chromaSamplingArray.PutInt(0, false, 1);
						chromaSamplingArray.PutInt(1, false, 1);
						chromaSamplingArray.PutInt(2, false, 1);
						break;
					case ImGearDecimationTypes.itob2Chroma2and2:
						imageSamplingArray.PutInt(0, false, 1);
						imageSamplingArray.PutInt(1, false, 1);
						imageSamplingArray.PutInt(2, false, 1);
						chromaSamplingArray.PutInt(0, false, 4);
						chromaSamplingArray.PutInt(1, false, 2);
						chromaSamplingArray.PutInt(2, false, 2);
						break;
					case ImGearDecimationTypes.itob4Chroma2and2:
						imageSamplingArray.PutInt(0, false, 4);
						imageSamplingArray.PutInt(1, false, 2);
						imageSamplingArray.PutInt(2, false, 2);
						chromaSamplingArray.PutInt(0, false, 4);
						chromaSamplingArray.PutInt(1, false, 2);
						chromaSamplingArray.PutInt(2, false, 2);
						break;
					default:
						break;
				}
			}
			imageSamplingCount = 3;
			chromaSamplingCount = 3;
		}

		/// <summary>
		/// Builds the filter spec for the image compression, with its parameter dictionary returned
		/// through encodeParams. The caller must dispose that dictionary. CCITT and JPEG get
		/// parameters. RLE, LZW and DEFLATE get only a filter name. NONE returns null, and
		/// JPEG2000, AUTO and any other value throw UnsupportedCompressionType.
		/// </summary>
		public static ImGearPDEFilterSpec InitEncodeParams(
			ImGearPDFDocument		doc,
			ref ImGearPDFBasDict		encodeParams,
			int				encodeWidth,
			int				encodeHeight,
			int				encodeBits,
			ImGearCompressions		compress)
		{
			ImGearPDEFilterSpec	filterSpec = new ImGearPDEFilterSpec();
			ImGearPDFAtom	atom = new ImGearPDFAtom();
			ImGearPDFBasArray imageSamplingArray = null;
			ImGearPDFBasArray chromaSamplingArray = null;
			uint sampleCount = 0;
			uint fillerCount = 0;

			switch (compress)
			{
				case (ImGearCompressions.CCITT_G3):
				case (ImGearCompressions.CCITT_G32D):
				case (ImGearCompressions.CCITT_G4):
					filterSpec.Name		= new ImGearPDFAtom(BVD.B(20941));
					encodeParams		= new ImGearPDFBasDict(doc, false, 2);
					// The K constant is reused as the CCITT K parameter name. It is the same key
					// string used in the structure tree.
					atom.String			= kidsDictKey;

					// PDF filter K:
					//  0 = 1D encoding - MH
					// >0 = 2D encoding - MMR
					// <0 = 2D encoding - MR   
					switch(compress)
					{
						case ImGearCompressions.CCITT_G32D:
							encodeParams.PutInt(atom, false, -1); // -1 for CCITT_G32D
							break;
						case ImGearCompressions.CCITT_G4:
							encodeParams.PutInt(atom, false, 4); // 4 for CCITT_G4
							break;
						case ImGearCompressions.CCITT_G3:
							encodeParams.PutInt(atom, false, 0); // 0 for CCITT_G3
							break;
					}
					// Columns is the row width in pixels, so a decoder knows where each scanline
					// ends.
					atom.String = "Columns";
					encodeParams.PutInt(atom, false, encodeWidth);
					filterSpec.DecodeParams = encodeParams;
					filterSpec.EncodeParams = encodeParams;
					break;
				case (ImGearCompressions.JPEG):
					filterSpec.Name = new ImGearPDFAtom(ImGearCommonPDFDecodeFilters.DCTDecode);
					encodeParams  = new ImGearPDFBasDict(doc, false, 3);
					atom.String   = "Columns";
					encodeParams.PutInt(atom, false, encodeWidth);
					atom.String = "Rows";
					encodeParams.PutInt(atom, false, encodeHeight);
					atom.String = "Colors";
					// Example: 24 bits gives 3 colours, while 8 bits or fewer gives 1.
					encodeParams.PutInt(atom, false, (encodeBits > 8)?encodeBits / 8:1);
					encodeParams.PutFixed(new ImGearPDFAtom("Quality"), false, ImGearPDF.DoubleToFixed(GetJpegQuality()));
					// The first call only learns the array sizes. The second call fills the arrays
					// just created.
					ApplyJPEGDecimation(null, ref sampleCount, null, ref fillerCount);
					imageSamplingArray = new ImGearPDFBasArray(doc, false, sampleCount);
					chromaSamplingArray = new ImGearPDFBasArray(doc, false, fillerCount);
					ApplyJPEGDecimation(imageSamplingArray, ref sampleCount, chromaSamplingArray, ref fillerCount);
					encodeParams.Put(new ImGearPDFAtom("ImageSampling"), imageSamplingArray);
					encodeParams.Put(new ImGearPDFAtom("ChromaSampling"), chromaSamplingArray);
					filterSpec.DecodeParams = encodeParams;
					filterSpec.EncodeParams = encodeParams;
					break;
				case ImGearCompressions.RLE:
					filterSpec.Name = new ImGearPDFAtom(ImGearCommonPDFDecodeFilters.RunLengthDecode);
					break;
				case (ImGearCompressions.LZW):
					filterSpec.Name = new ImGearPDFAtom(ImGearCommonPDFDecodeFilters.LZWDecode);
					break;
				case (ImGearCompressions.DEFLATE):
					filterSpec.Name = new ImGearPDFAtom(ImGearCommonPDFDecodeFilters.FlateDecode);
					break;
				// A null spec tells CreatePDEImage to add no compression filter.
				case ImGearCompressions.NONE:
					filterSpec = null;
					break;
				default:
					ImGearException.ThrowError(ImGearErrorCodes.ImGearErrorUnsupportedCompressionType);
					break;
			}
			return filterSpec;
		}

		/// <summary>
		/// Packs every scanline of page, laid out per info, into one contiguous buffer and wraps it
		/// in an ImGearPDEImage with the given matrix, colour space and filters. Rows are padded to
		/// whole bytes.
		/// </summary>
		public static ImGearPDEImage GetPDEImage(ImGearDIB	page,
			 App.Core.ConversionContext info, ImGearPDFFixedMatrix matrix,
			 ImGearPDEColorSpace space,
			 ImGearPDEFilterArray filters)
		{
			int bytesPerRow = 0;
			int lineLength = DBB.N(info.Depths);
			// Example: a width of 10 with lineLength 1 gives (10+7)>>3 = 2 bytes per row.
			// lineLength 12 is widened to 16, giving (160+7)>>3 = 20 bytes. lineLength 24 gives 30
			// bytes.
			switch(lineLength)
			{
				case 9: // 9 - 15 bits per pixel need 16 bit pixels
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
					bytesPerRow = ((page.Width * 16) + 7) >> 3;
					break;
				default:
					bytesPerRow = ((page.Width * lineLength) + 7) >> 3;
					break;
			}

			byte[] imageData = new byte[bytesPerRow * page.Height];

			int buffOffset = 0;
			for (int i = 0; i < page.Height; i++)
			{
				ImGearArrayRef scanLine = info.Layout(page, i, info);
				// Packing kind 0 means the scanline content is an int array that PackToBytes turns
				// into bytes. Other layouts are byte arrays.
				if (Palettes.PixelRowUtil.GetPackingKind(info.Depths) == 0)
				{
					Palettes.PixelRowUtil.PackToBytes((int[])scanLine.Content, imageData, buffOffset, bytesPerRow);
					buffOffset = buffOffset + bytesPerRow;
				}
				else if(info.Depths.Length == 1 && info.Depths[0] == 4)
				{
					// Grayscale 4-bit needs special evrolia because
					// Each scanline needs to be put to the left/right nybble
					Palettes.BitPacker.b((byte[])scanLine.Content, scanLine.Offset, imageData, buffOffset, bytesPerRow * 2);
					buffOffset += bytesPerRow * 2;
				}
				else
				{
					// Byte scanlines are copied as they are, starting at the scanline's own
					// offset, one padded row at a time.
					Array.Copy((byte[])scanLine.Content, scanLine.Offset, imageData, buffOffset, bytesPerRow);
					buffOffset = buffOffset + bytesPerRow;
				}
			}

			ImGearPDEImageAttrs attrs = new ImGearPDEImageAttrs();
			attrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
			// An indexed color space also needs the INDEXED flag on the image.
			if(space.Name.String == BVD.B(20870))
				attrs.Flags |= ImGearPDEImageAttrFlags.INDEXED;
			attrs.Width = page.Width;
			attrs.Height = page.Height;
			// Depths of 1 to 7 keep their value, 16 stays 16, and everything else, including 24,
			// is written as 8 bits per component.
			switch(lineLength)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					attrs.BitsPerComponent = lineLength;
					break;
				case 16:
					attrs.BitsPerComponent = 16;
					break;
				default:
					attrs.BitsPerComponent = 8;
					break;
			}

			// The EXTERNAL attribute flag is set on the image, and the INDEXED flag is added when
			// the colour space is indexed.
			ImGearPDEImage image = new ImGearPDEImage(attrs,
				matrix, ImGearPDEImageDataFlags.None,
				space, null, filters, null, imageData);
			return image;
		}

		/// <summary>
		/// Creates a font from the system font matching fontName and fontType, with the system
		/// encoding fontEncoding and fontFlags. The name and type atoms stay alive through the
		/// using blocks until the font has been created.
		/// </summary>
		public static ImGearPDEFont GetImGearPDEFont(string fontName,
			string fontType, string fontEncoding,
			ImGearPDEFontCreateFlags fontFlags)
		{
			// Create a pdfatom
			using (ImGearPDFAtom name = new ImGearPDFAtom(fontName))
			{
				using (ImGearPDFAtom type = new ImGearPDFAtom(fontType))
				{
					// Define the standard font we're going to use
					ImGearPDEFontAttrs attrs = new ImGearPDEFontAttrs();
					attrs.Name = name;
					attrs.Type = type;

					// Find the font
					using (ImGearPDFSysFont defFont = ImGearPDFSysFont.FindSysFont(attrs, ImGearPDESysFontMatchFlags.None))
					{
						ImGearPDFSysEncoding	baseEnc = new ImGearPDFSysEncoding(new ImGearPDFAtom(fontEncoding));

						// The encoding is disposed after the constructor returns as well as on a
						// throw, so only the font is handed to the caller.
						try
						{
							return new ImGearPDEFont(defFont, baseEnc,
								attrs.Name, fontFlags, null);
						}
						finally
						{
							if (baseEnc != null)
								baseEnc.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the PDF output options to font creation flags. Neither option gives no flags. PDF/A
		/// alone gives Embed|ToUnicode. Unicode text adds Widths and EncodeByGID, plus Subset when
		/// PDF/A is off. SaveFont later applies these flags.
		/// </summary>
		public static ImGearPDEFontCreateFlags GetFontCreateFlags(
			ImGearOCRPDFOutputOptions options)
		{
			// Figure out how to populate the save flags
			ImGearPDEFontCreateFlags saveFlags = 0;

			if(options.OptimizeForPdfa || options.UseUnicodeText)
			{
				saveFlags |= ImGearPDEFontCreateFlags.Embed | ImGearPDEFontCreateFlags.ToUnicode;

				if(options.UseUnicodeText)
				{
					if(options.OptimizeForPdfa)
						saveFlags |= ImGearPDEFontCreateFlags.Widths | ImGearPDEFontCreateFlags.EncodeByGID;
					else
						saveFlags |= ImGearPDEFontCreateFlags.Widths | ImGearPDEFontCreateFlags.EncodeByGID | ImGearPDEFontCreateFlags.Subset;
				}
			}
			return saveFlags;
		}

		/// <summary>
		/// Creates a MacRoman font. Any creation flag builds it from the matching system font, and
		/// no flags gives a plain font over character codes 0 to 255.
		/// </summary>
		public static ImGearPDEFont GetImGearPDEFont(string fontName,
			string fontType,
			ImGearPDEFontCreateFlags fontFlags)
		{
			// Create the font attributes
			ImGearPDEFontAttrs attrs = new ImGearPDEFontAttrs();
			attrs.Name = new ImGearPDFAtom(fontName);
			attrs.Type = new ImGearPDFAtom(fontType);
			attrs.Encoding = new ImGearPDFAtom(ImGearCommonPDFEncoding.MacRoman);

			ImGearPDEFont fontDef = null;

			// Any non-zero flag, including Widths alone, takes the system-font path.
			if (fontFlags != ImGearPDEFontCreateFlags.None)
			{
				// If we're embedding, then we should find the font indicated by the
				// name and use that to create an embedded font.
				fontDef = new ImGearPDEFont(ImGearPDFSysFont.FindSysFont(attrs, ImGearPDESysFontMatchFlags.None),
					fontFlags, null, null, null);
			}
			else
			{
				// Otherwise, we can use the standard constructor with a range
				fontDef = new ImGearPDEFont(attrs,
					0, // First Character
					255, // Last Character
					null, // Widths (unset)
					null, // encodingArray (same as builtin)
					null,
					null,
					0, // missingWidth (default 0)
					0, // fontBBoxWidth (default 0)
					0, // fontBBoxHeight (default 0)
					null);
			}
			return fontDef;
		}

		/// <summary>
		/// Builds a PDF image from the page's bitmap, placed in the rectangle (x, y, width,
		/// height). The pixels are converted to a format the compression accepts, and filters for
		/// ASCII85 and the compression are attached. The caller owns the returned image.
		/// </summary>
		public static ImGearPDEImage CreatePDEImage(ImGearPDFDocument doc,
			ImGearRasterPage page,
			ImGearCompressions compress,
			int x, int y, int width, int height)
		{
			int imageWidth = ((ImGearPage)page).DIB.Width;
			int imageHeight = ((ImGearPage)page).DIB.Height;
			int bitDepth = ((ImGearPage)page).DIB.BitDepth;
			// Pick a compression that suits the bit depth
			if (compress == ImGearCompressions.AUTO)
			{
				// AUTO chooses by depth: 1 bit gives CCITT G3 2D, 4 or 8 bits gives DEFLATE and 24
				// bits gives JPEG. Other depths keep AUTO, which InitEncodeParams rejects by
				// throwing.
				switch (bitDepth)
				{
					case 1:
						compress = ImGearCompressions.CCITT_G32D;
						break;
					case 4:
					case 8:
						compress = ImGearCompressions.DEFLATE;
						break;
					case 24:
						compress = ImGearCompressions.JPEG;
						break;
				}
			}
			// The conversion context supplies the target depths, colour space and palette, and it
			// is disposed when the image has been built.
			using (App.Core.ConversionContext info = ConvertForCompression(page, true, ImGearColorSpaceIDs.None, compress))
			{
				if (info == null)
					ImGearException.ThrowError(ImGearErrorCodes.ImGearErrorConversionFailed, BVD.B(21179), 13);
				// JPEG2000 with indexed 1, 4 or 8-bit data has no palette to build an indexed
				// space from, so it is rejected here.
				if (compress == ImGearCompressions.JPEG2000 &&
					info.Space.Value == ImGearColorSpaceIDs.I &&
					(info.Depths[0] == 1 || info.Depths[0] == 4 || info.Depths[0] == 8) &&
					info.Profile.Palette == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ImGearErrorInvalidPalette, BVD.B(21399));
				}
				int encodeBits = DBB.N(info.Depths);
				using (ImGearPDEColorSpace space = GetColorSpace(encodeBits, info.Profile.Palette))
				{
					ImGearPDFBasDict encodeParams = null;
					try
					{
						ImGearPDFFixedMatrix matrix = CreateMatrix(x, y, width, height);
						ImGearPDEFilterArray filters = new ImGearPDEFilterArray();
						// ASCII85 is added first, then the compression filter, when
						// InitEncodeParams returns one.
						ImGearPDEFilterSpec encodingSpec = GetEncodingFilter(ImGearPDFTextEncoding.ASCII85);
						if (encodingSpec != null)
							filters.AddSpec(encodingSpec);
						ImGearPDEFilterSpec compressSpec = InitEncodeParams(doc, ref encodeParams, imageWidth, imageHeight, encodeBits, compress);
						if (compressSpec != null)
							filters.AddSpec(compressSpec);
						// Encode parameters use the bitmap's own pixel size, while the matrix sets
						// the size on the page.
						return GetPDEImage(((ImGearPage)page).DIB, info, matrix, space, filters);
					}
					finally
					{
						// The parameter dictionary is released after the image has been built. The
						// colour space is released by the enclosing using.
						if (encodeParams != null)
							encodeParams.Dispose();
					}
				}
			}
		}
    }
}
