/*
 * Converts NotateXpress annotation XML into ImageGear ART objects: one page, one group per layer,
 * and one mark per layer item. LoadPage(stream, pageIndex) asks the shared reader for one parsed
 * page, then the private LoadPage walks its layers and items and builds marks through a
 * NotateXpressMarkBuilder. LoadEvents handlers can supply layer passwords, and can veto the page,
 * groups and marks. Unknown XML attributes recorded by the reader go into UserDataAttributes;
 * unknown elements and unmapped NotateXpress attributes are sent out through DroppedMark and
 * DroppedAttribute events. Lookups in the reader's Elements list depend on the order in which
 * page, layers and items are visited.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ImageGear.ART;

namespace A
{
    /// <summary>Provides methods to load annotations in the NotateXpress format.</summary>
    internal class NotateXpressAnnotationsLoader
    {
        
        /// <summary>
        /// Holds the event handlers and stays null until LoadEvents is assigned. The private
        /// LoadPage reads it unconditionally at the CreatingPage check for every converted page, so
        /// it must be set before LoadPage is called. Otherwise the NullReferenceException is caught
        /// in LoadPage(stream, pageIndex) and turned into a ThrowError call with FileFormatInvalid.
        /// </summary>
        ImGearARTLoadEvents mLoadEvents = null;
        /// <summary>
        /// One document manager serves every call. Its Elements list supplies the
        /// unknown content and the version index used by the LoadUnknown* helpers, so they depend
        /// on the last LoadPage call on this instance.
        /// </summary>
        ImageGear.ART.NotateXpress.Internal.NotateXpressAnnotationsReader mNotateXpressXmlDocumentManager = new ImageGear.ART.NotateXpress.Internal.NotateXpressAnnotationsReader();

        /// <summary>Initializes a new instance of the <see cref="NotateXpressAnnotationsLoader" /> class.</summary>
        /// <overloads>Initializes a new instance of the <see cref="NotateXpressAnnotationsLoader" /> class.</overloads>
        public NotateXpressAnnotationsLoader()
        {
        }

        /// <summary>Specifies events that may occur during reading annotations and applies events that occur.</summary>
        public ImGearARTLoadEvents LoadEvents
        {
            // Plain accessor pair with no validation; the object returned or set here is the one
            // whose handlers the next LoadPage call invokes.
            get
            {
                return mLoadEvents;
            }
            set
            {
                mLoadEvents = value;
            }
        }

        /// <summary>Indicates whether a stream contains NotateXpress XML document.</summary>
        /// <param name="stream">Type: <see cref="Stream" />
        /// <para>Required. Stream from which a NotateXpress XML document is read.</para>
        /// </param>
        /// <returns>Type: <see cref="T:Boolean" />
        /// <para><see langword="true" /> if a document exists in the stream; otherwise, <see langword="false" />.</para>
        /// </returns>
        public static bool IsSupported(System.IO.Stream stream)
        {
            // A static check that needs no loader instance and does not use this loader's reader
            // field; the stream goes straight to the reader's IsNotateXpressStream.
            return ImageGear.ART.NotateXpress.Internal.NotateXpressAnnotationsReader.IsNotateXpressStream(stream);
        }

        /// <summary>Reads annotations from a XML stream and returns one annotation <see cref="ImGearARTPage" /> object that corresponds to the type of annotations contained in the stream.</summary>
        /// <param name="stream">Type: <see cref="Stream" />
        /// <para>Required. Stream in which annotations are stored.</para>
        /// </param>
        /// <param name="pageIndex">Type: <see cref="T:Int32" />
        /// <para>Required. An integer that specifies the index of the page to be read from the stream. The index starts from 0.</para>
        /// </param>
        /// <returns>Type: <see cref="ImGearARTPage" />
        /// <para>An <see cref="ImGearARTPage" /> object containing annotations.</para>
        /// </returns>
        public ImGearARTPage LoadPage(System.IO.Stream stream, int pageIndex)
        {
            // Stays null when the reader returns no page for pageIndex. The converted page can
            // also be null when a CreatingPage handler sets IgnorePage, so callers must handle a
            // null return.
            ImGearARTPage result = null;
            long initialPosition = stream.Position;

            // The try covers both parsing and conversion. An exception thrown by any LoadEvents
            // handler during conversion therefore also lands in the catch below.
            try
            {
                // ReadPage runs on the shared reader whose Elements list the LoadUnknown* helpers
                // search during conversion. The conversion below must therefore run right after
                // it, on this same instance.
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPage annotationsPage =
                mNotateXpressXmlDocumentManager.ReadPage(stream, pageIndex);

                // A null page leaves result null; no conversion happens and no events fire.
                if (annotationsPage != null)
                {
                    result = LoadPage(annotationsPage);
                }
            }
            catch (System.Exception )
            {
                // Every exception type is caught here and replaced by a ThrowError call with
                // FileFormatInvalid and a fixed message. The caught exception is not passed along,
                // so its type and details do not reach the caller through this path.
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.FileFormatInvalid, "Both images and annotations are present and the pageIndex property is beyond the range of the images.");
            }

            return result;
        }

        /// <summary>
        /// Builds the ART page in a fixed order: metadata, aspect kind, page-level unknown
        /// attributes, then for each layer a group with its attributes, dropped elements and marks,
        /// and finally the CreatingPage event. Each mark is built by NotateXpressMarkBuilder,
        /// reported through DroppedAttribute, and offered to CreatingMark. Each group is offered to
        /// CreatingGroup after all its marks are added.
        /// </summary>
        ImGearARTPage LoadPage(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPage annotationsPage)
        {
            ImGearARTPage page = new ImGearARTPage();

            // Document metadata is assigned directly, so a value missing in the XML stays whatever
            // the parsed page holds, including null.
            page.Author = annotationsPage.Author;
            page.Subject = annotationsPage.Subject;
            page.Comments = annotationsPage.Comments;
            page.Title = annotationsPage.Title;
            
            // -1 stands for a missing resolution. If a value is present but is not an integer,
            // int.TryParse sets the variable to 0, which also fails the positive test below.
            int resolutionX = -1;
            int resolutionY = -1;

            if (!string.IsNullOrEmpty( annotationsPage.RecalibrateXdpi ))
            {
                int.TryParse( annotationsPage.RecalibrateXdpi, out resolutionX );
            }

            if (!string.IsNullOrEmpty(annotationsPage.RecalibrateYdpi))
            {
                int.TryParse(annotationsPage.RecalibrateYdpi, out resolutionY);
            }

            // A positive value on either axis is enough for Absolute. Example: RecalibrateXdpi
            // "300" and an empty RecalibrateYdpi give 300 and -1, so Absolute. Both empty give -1
            // and -1, and "abc" gives 0, so both of those cases are Relative.
            if (resolutionX > 0 || resolutionY > 0)
            {
                page.AspectKind = ImGearARTAspectKind.Absolute;
            }
            else
            {
                page.AspectKind = ImGearARTAspectKind.Relative;
            }
            
            // Page attributes are looked up before any layer or item. This overload always uses
            // FindByItem, so its result does not depend on an earlier lookup position.
            LoadUnknownAttributes(annotationsPage, page);

            // One builder serves every layer and item of the page. Its resolutions stay fixed for
            // the whole page, ImageDecodePassword is reassigned for each layer, and Mark and
            // IsSelected are overwritten by each Load call.
            NotateXpressMarkBuilder mappings = new NotateXpressMarkBuilder();
            mappings.ResolutionX = resolutionX;
            mappings.ResolutionY = resolutionY;

            // With no layers the page gets no groups, but it still goes through the CreatingPage
            // event below.
            if (annotationsPage.Layer != null)
            {
                foreach (ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayer layer in annotationsPage.Layer)
                {
                    // A non-empty Password marks a protected layer. Its name and description are
                    // decrypted only after the caller supplies a password that Verify accepts.
                    if (!string.IsNullOrEmpty(layer.Password))
                    {
                        // Without a password handler the whole layer is skipped. No group is
                        // created, none of its items become marks, and no unknown-element or
                        // CreatingGroup events fire for it.
                        if (LoadEvents.GetNotateXpressLayerPassword == null)
                        {
                            // cann't decrypt attributes.
                            continue;
                        }
                        // The display name is derived from the stored password value. When that
                        // yields nothing, the layer's stored LayerName is shown instead; it has
                        // not been decrypted at this point.
                        string displayName = NotateXpressLayerPassword.GetDisplayName(layer.Password);
                        
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = layer.LayerName;
                        }
                        // get password
                        ImGearARTGetNotateXpressLayerPasswordEventArgs args = new ImGearARTGetNotateXpressLayerPasswordEventArgs(displayName);
                        
                        // The handler is called synchronously with a null sender and is expected
                        // to fill args.LayerPassword. A null or empty reply skips the layer the
                        // same way a missing handler does.
                        LoadEvents.GetNotateXpressLayerPassword(null, args);

                        if (string.IsNullOrEmpty(args.LayerPassword))
                        {
                            // cann't decrypt attributes.
                            continue;
                        }

                        // Verify checks the entered password against the layer's stored Password
                        // value. A mismatch skips the layer without asking for the password again.
                        if (!NotateXpressLayerPassword.Verify(layer.Password, args.LayerPassword))
                        {
                            // wrong password.
                            continue;
                        }

                        // The parsed layer object is changed in place. LayerName and Description
                        // are replaced by their decrypted text, and Password by the plain
                        // password, which later becomes the builder's ImageDecodePassword.
                        layer.LayerName = NotateXpressLayerPassword.Decrypt(layer.LayerName, args.LayerPassword);
                        layer.Description = NotateXpressLayerPassword.Decrypt(layer.Description, args.LayerPassword);
                        layer.Password = args.LayerPassword;
                    }

                    // Group names must be unique on the page, so a name already used by an earlier
                    // layer gets a numbered variant.
                    string groupName = layer.LayerName;
                    groupName = GetNonDublicateGroupName(page.Groups, groupName);
                    
                    // The group is added to the page before its marks, so mark handling and
                    // CreatingMark handlers see a group that already belongs to the page.
                    ImGearARTGroup group = new ImGearARTGroup(groupName, layer.Description);
                    page.Groups.Add(group);

                    // Visibility is copied before any marks are added, so the group's marks join a
                    // group that already carries the layer's visibility.
                    group.Visible = layer.Visible;

                    // Both calls search the shared Elements list for this layer, and their results
                    // can depend on earlier lookups. The page, then layer, then item order and
                    // this attribute-then-element order should therefore be kept.
                    LoadUnknownAttributes(layer, group);
                    LoadUnknownElements(layer, page, group);

                    // For an unprotected layer this passes whatever Password the XML held,
                    // possibly null or empty. For a protected layer it is the verified plain
                    // password.
                    mappings.ImageDecodePassword = layer.Password;
                    
                    if (layer.Items != null)
                    {
                        // Items are handled in the order layer.Items yields them, so ids and group
                        // positions follow that order.
                        foreach (object item in layer.Items)
                        {
                            // Null entries are skipped before an id is requested from the page.
                            if (item != null)
                            {
                                bool unlockItem = false;
                                
                                ImageGear.ART.Internal.ImGearARTGroupMember mark = null;
                                
                                // The id is requested from the page before the builder runs and is
                                // passed into Load as the mark's index.
                                int markIndex = page.NextFreeId();
                                
                                // When Load returns false, mark stays null and the item is dropped
                                // without any event.
                                if (mappings.Load(item, markIndex))
                                {
                                    // Mark and IsSelected are read right away, because the next
                                    // Load call on the shared builder overwrites them.
                                    mark = mappings.Mark;
                                    unlockItem = mappings.IsSelected;
                                }

                                if (mark != null)
                                {
                                    // The value returned by InternalAdd is kept for MarkSelect
                                    // below. The mark is also added to the page's markList.
                                    int addedIndex = group.InternalAdd(mark);
                                    int markID = page.markList.Add(mark);

                                    // Unknown attributes go into the inner mark's
                                    // UserDataAttributes, and then the element pass raises
                                    // DroppedAttribute events. Both happen before CreatingMark, so
                                    // a mark that a handler later ignores has still produced these
                                    // events.
                                    LoadUnknownAttributes(item, mark.Mark);
                                    LoadUnknownElements(item, mark.Mark);

                                    //Select Item.
                                    if (unlockItem)
                                    {
                                        // Selection is applied before CreatingMark, so a handler
                                        // sees the mark already selected.
                                        page.MarkSelect(addedIndex, true);
                                    }

                                    if (LoadEvents.CreatingMark != null)
                                    {
                                        // The event args carry the page, the group and the inner
                                        // mark. Setting IgnoreMark removes the mark through
                                        // page.MarkRemove after it was already added to the group
                                        // and to markList.
                                        ImGearARTCreatingMarkEventArgs args = new ImGearARTCreatingMarkEventArgs(page, group, mark.Mark);
                                        LoadEvents.CreatingMark(null, args);
                                        if (args.IgnoreMark)
                                        {
                                            page.MarkRemove(mark.Mark);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Raised once per layer after all its items are processed. IgnoreGroup removes
                    // the group from page.Groups.
                    if (LoadEvents.CreatingGroup != null)
                    {
                        ImGearARTCreatingGroupEventArgs args = new ImGearARTCreatingGroupEventArgs(page, group);
                        LoadEvents.CreatingGroup(null, args);
                        if (args.IgnoreGroup)
                        {
                            page.Groups.Remove(group);
                        }
                    }
                }
            }

            // LoadEvents is dereferenced here for every converted page, even one without layers.
            if (LoadEvents.CreatingPage != null)
            {
                ImGearARTCreatingPageEventArgs args = new ImGearARTCreatingPageEventArgs(page);
                LoadEvents.CreatingPage(null, args);
                if (args.IgnorePage)
                {
                    // Setting IgnorePage makes both LoadPage overloads return null, after all
                    // groups and marks were already built and their events raised.
                    page = null;
                }
            }
            return page;
        }

        /// <summary>
        /// Returns a name that groups.Find does not report. It tries the format with an empty
        /// placeholder first, then with numbers 1 to 9999. Example: null becomes the format
        /// "LAYER{0}", so the candidates are "LAYER", "LAYER1", "LAYER2"; a given name gets its
        /// number in parentheses, as in "Notes(1)".
        /// </summary>
        static string GetNonDublicateGroupName(ImGearARTGroupArray groups, string groupName )
        {
            string result;
            string countedNameFormat;

            if (groupName == null)
            {
                groupName = "LAYER";
                // Without a name the number follows LAYER directly, with no parentheses around it.
                countedNameFormat = groupName + "{0}";
            }
            else
            {
                // The group name becomes part of a composite format string, so its braces are
                // escaped to keep them as literal text.
                countedNameFormat = groupName.Replace("{", "{{").Replace("}", "}}") + "({0})";
            }

            // The first candidate fills the placeholder with an empty string. Example with braces:
            // "A{b}" gives the format "A{{b}}({0})", which renders numbered names such as
            // "A{b}(1)".
            result = string.Format( countedNameFormat, string.Empty);
            
            // Find returning null means no group has that name; this is the only uniqueness test
            // made.
            if (groups.Find(result) == null )
            {
                return result;
            }

            // Bounds the numbered search to the numbers 1 through 9999.
            const int maxCount = 10000;
            
            
            for (int number = 1; number < maxCount; ++number)
            {
                result = string.Format(countedNameFormat, number);

                if (groups.Find(result) == null)
                {
                    return result;
                }
            }

            // Reached only when every numbered candidate is taken. The base name is then returned,
            // which is "LAYER" for null input.
            return groupName;
        }

        /// <summary>
        /// Reads a string member by name through reflection, first as a public field and then as a
        /// public property. The first non-empty string wins, and null is returned when neither
        /// gives one. Members holding non-string values count as missing because of the as casts.
        /// </summary>
        string GetStringValue(object o, string name)
        {
            // The runtime type is used, so members declared on a concrete item type are found even
            // when the caller passes the item as object.
            System.Type type = o.GetType();

            System.Reflection.FieldInfo field = type.GetField(name);

            if (field != null)
            {
                string result = field.GetValue(o) as string;
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            // Reached when no field exists, or when the field held a null, empty or non-string
            // value.
            System.Reflection.PropertyInfo property = type.GetProperty(name);

            if (property != null)
            {
                string result = property.GetValue(o, null) as string;
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Copies the page element's unknown XML attributes and two named values into the ART
        /// page's UserDataAttributes.
        /// </summary>
        void LoadUnknownAttributes(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPage xmlObject, ImGearARTPage imgObject)
        {
            // When no entry matches the page, no unknown attributes are copied, and only the two
            // named values below can be added.
            ImageGear.ART.NotateXpress.Internal.AnnotationElementData att1 = mNotateXpressXmlDocumentManager.Elements.FindByItem(xmlObject);

            if (att1 != null)
            {
                // Each unknown attribute becomes a user-data entry with the same name and text.
                foreach (KeyValuePair<string, string> pair in att1.UnknownAttributes)
                {
                    imgObject.UserDataAttributes.Add(pair.Key, pair.Value);
                }
            }
            
            // NOGearHoldFile and NOGearHoldFolder are stored under their own names when the XML
            // object carries them as non-empty strings. If its type has no such member, nothing is
            // added.
            string tempStr = GetStringValue(xmlObject, "NOGearHoldFile");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFile", tempStr);
            }

            tempStr = GetStringValue(xmlObject, "NOGearHoldFolder");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFolder", tempStr);
            }
        }

        /// <summary>
        /// Copies a layer's unknown attributes into its group. Unlike the page overload, the lookup
        /// method here depends on whether Elements already has a last index.
        /// </summary>
        void LoadUnknownAttributes(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayer xmlObject, ImGearARTGroup imgObject)
        {
            ImageGear.ART.NotateXpress.Internal.AnnotationElementData att1 = null;

            // A GetLastIndex below zero selects FindByItem and any other value selects
            // FindNextByItem, so the result depends on lookups already made for this page.
            if (mNotateXpressXmlDocumentManager.Elements.GetLastIndex() >= 0)
            {
                att1 = mNotateXpressXmlDocumentManager.Elements.FindNextByItem(xmlObject);
            }
            else
            {
                att1 = mNotateXpressXmlDocumentManager.Elements.FindByItem(xmlObject);
            }
            

            if (att1 != null)
            {

                foreach (KeyValuePair<string, string> pair in att1.UnknownAttributes)
                {
                    imgObject.UserDataAttributes.Add(pair.Key, pair.Value);
                }
            }

            // The named values are read from the layer object itself, independent of whether an
            // Elements entry was found.
            string tempStr = GetStringValue(xmlObject, "NOGearHoldFile");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFile", tempStr);
            }

            tempStr = GetStringValue(xmlObject, "NOGearHoldFolder");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFolder", tempStr);
            }
        }

        /// <summary>
        /// Variant for layer items, taking the item as object because many item classes reach it.
        /// Entries land in the inner ImGearARTMark's UserDataAttributes.
        /// </summary>
        void LoadUnknownAttributes(object xmlObject, ImGearARTMark imgObject)
        {
            ImageGear.ART.NotateXpress.Internal.AnnotationElementData att1 = null;

            // Same lookup choice as for layers. Items are looked up after their layer's attribute
            // and element lookups.
            if (mNotateXpressXmlDocumentManager.Elements.GetLastIndex() >= 0)
            {
                att1 = mNotateXpressXmlDocumentManager.Elements.FindNextByItem(xmlObject);
            }
            else
            {
                att1 = mNotateXpressXmlDocumentManager.Elements.FindByItem(xmlObject);
            }

            if (att1 != null)
            {

                foreach (KeyValuePair<string, string> pair in att1.UnknownAttributes)
                {
                    imgObject.UserDataAttributes.Add(pair.Key, pair.Value);
                }
            }
            
            // Read by reflection on the item's runtime type. Item classes without these members
            // simply add nothing.
            string tempStr = GetStringValue(xmlObject, "NOGearHoldFile");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFile", tempStr);
            }

            tempStr = GetStringValue(xmlObject, "NOGearHoldFolder");
            if (!string.IsNullOrEmpty(tempStr))
            {
                imgObject.UserDataAttributes.Add("NOGearHoldFolder", tempStr);
            }
        }

        /// <summary>
        /// Reports the layer's unknown child elements, one DroppedMark event per element name. Each
        /// event carries the page and the group the element was found under.
        /// </summary>
        void LoadUnknownElements(object xmlObject, ImGearARTPage imgPage, ImGearARTGroup imgGroop)
        {
            // Without a DroppedMark handler, no search of the Elements list is made here for this
            // layer.
            if (LoadEvents.DroppedMark != null)
            {
                ImageGear.ART.NotateXpress.Internal.AnnotationElementData att1 = null;

                if (mNotateXpressXmlDocumentManager.Elements.GetLastIndex() >= 0)
                {
                    att1 = mNotateXpressXmlDocumentManager.Elements.FindNextByItem(xmlObject);
                }
                else
                {
                    att1 = mNotateXpressXmlDocumentManager.Elements.FindByItem(xmlObject);
                }

                if (att1 != null)
                {

                    // Names are reported in the order UnknownElements yields them; the handler
                    // receives only the name, not the element content.
                    foreach (string elementName in att1.UnknownElements)
                    {
                        LoadEvents.DroppedMark(null,
                            new ImGearARTDroppedMarkEventArgs(imgPage, imgGroop, elementName));
                    }
                }
            }
        }

        /// <summary>
        /// Sends each item to the typed overload that matches its runtime class and casts the mark
        /// to the ART class paired with it. The first matching branch wins, and item classes not
        /// listed here raise no DroppedAttribute events.
        /// </summary>
        void LoadUnknownElements(object xmlObject, ImGearARTMark markObject)
        {
            if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText;
                // The as cast yields null when the builder produced a different mark class, and
                // that null is then what the event args carry.
                ImGearARTText mark = markObject as ImGearARTText;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight;
                // Block highlights are paired with ImGearARTRectangle, the same mark class used
                // for plain rectangles below.
                ImGearARTRectangle mark = markObject as ImGearARTRectangle;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle;
                ImGearARTRectangle mark = markObject as ImGearARTRectangle;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse;
                ImGearARTEllipse mark = markObject as ImGearARTEllipse;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon;
                ImGearARTPolygon mark = markObject as ImGearARTPolygon;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine;
                ImGearARTPolyline mark = markObject as ImGearARTPolyline;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine;
                ImGearARTLine mark = markObject as ImGearARTLine;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand;
                // Freehand items share ImGearARTPolyline with polylines, but they keep their own
                // overload and element name.
                ImGearARTPolyline mark = markObject as ImGearARTPolyline;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp;
                // Stamps are paired with ImGearARTText, the same mark class as text items.
                ImGearARTText mark = markObject as ImGearARTText;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage;
                // Image items are paired with ImGearARTImage.
                ImGearARTImage mark = markObject as ImGearARTImage;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler;
                // Rulers are paired with ImGearARTRuler.
                ImGearARTRuler mark = markObject as ImGearARTRuler;
                LoadUnknownElements(note, mark);
            }
            else if (xmlObject is ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote)
            {
                ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote note = xmlObject as ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote;
                // Notes are paired with ImGearARTPopupText.
                ImGearARTPopupText mark = markObject as ImGearARTPopupText;
                LoadUnknownElements(note, mark);
            }
        }


        /// <summary>
        /// Reports text item attributes as one DroppedAttribute event holding an XML-like fragment,
        /// followed by separate events for ItemName and ToolTipText. Nothing is built when no
        /// DroppedAttribute handler exists.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerText note, ImGearARTText mark )
        {

            if ( LoadEvents.DroppedAttribute != null )
            {
                // Example: with CreateTime "t" and Locked true, the fragment is the opening
                // "<NotateXpressAnnotationsPageLayerText " line, then CreateTime = "t" and Locked
                // = "True" each on its own line, then "/>" and
                // "<NotateXpressAnnotationsPageLayerText/>".
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerText ");
                // Each attribute is written as its name, a spaced equals sign and the quoted value
                // with a trailing space, one per line through AppendLine.
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");
                
                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                // Value-type attributes are written only when their Specified flag is set, and
                // string attributes only when non-empty, so attributes absent from the XML are
                // left out.
                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }

                if (note.TextLockedSpecified)
                {
                    // string.Format renders booleans as True or False, so flags appear capitalized
                    // in the fragment.
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "TextLocked", note.TextLocked));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // WangType closes the text attribute list; TextLocked above appears only for text
                // and note items.
                if (note.WangTypeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "WangType", note.WangType));
                }
                
                // The attribute list is closed with "/>" and followed by a separate self-closing
                // element line; both are appended for every item.
                dropedMarkAttribute.AppendLine("/>");

                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerText/>");
                

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ItemName and ToolTipText are each sent in their own event wrapped in a CDATA
                // section, and only when non-empty.
                if( !string.IsNullOrEmpty(note.ItemName) )
                {
                    string strXml = @"<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = @"<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }

        /// <summary>
        /// Block highlights report CreateTime, Locked, ShowHandles, Moveable, Sizeable,
        /// GroupNumber, Fixed and UserDraw. No hatch or WangType values are checked for them.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerBlockHighlight note, ImGearARTRectangle mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                // The opening tag carries this overload's element name, so handlers can tell which
                // item class the fragment came from.
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerBlockHighlight ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                // Locked, ShowHandles, Moveable, Sizeable and Fixed each need their Specified
                // flag; GroupNumber is a string and is written when non-empty.
                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // UserDraw is reported only for block highlights and rectangles.
                if (note.UserDrawSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "UserDraw", note.UserDraw));
                }

                dropedMarkAttribute.AppendLine("/>");

                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerBlockHighlight/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // When the fragment event is raised, it comes before the ItemName and ToolTipText
                // events for the same mark.
                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Rectangles report the common attributes (CreateTime, Locked, ShowHandles, Moveable,
        /// Sizeable, GroupNumber, Fixed) plus UserDraw, HatchStyle, HatchColor and WangType.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRectangle note, ImGearARTRectangle mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerRectangle ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                if (note.UserDrawSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "UserDraw", note.UserDraw));
                }

                // HatchStyle goes through ToString, which gives the same text string.Format would
                // produce; HatchColor is written as its stored string.
                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }

                // WangType appears only for text, rectangle, stamp and note items.
                if (note.WangTypeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "WangType", note.WangType));
                }
                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerRectangle/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ItemName is sent after the fragment and before ToolTipText, as in every typed
                // overload.
                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Ellipses report the common attributes plus HatchStyle and HatchColor, with no UserDraw
        /// or WangType.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerEllipse note, ImGearARTEllipse mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerEllipse ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // The hatch values come after Fixed for ellipses, whereas text items write them
                // right after CreateTime.
                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }

                dropedMarkAttribute.AppendLine("/>");
                // The trailing element line repeats the ellipse element name used in the opening
                // tag.
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerEllipse/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Polygons report the same set as ellipses: the common attributes plus the two hatch
        /// values.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolygon note, ImGearARTPolygon mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerPolygon ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // HatchStyle needs its Specified flag, while HatchColor is a string tested for
                // emptiness.
                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }
                
                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerPolygon/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ItemName text is placed inside the CDATA section exactly as stored on the item.
                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Polylines report only the common attributes: CreateTime, Locked, ShowHandles, Moveable,
        /// Sizeable, GroupNumber and Fixed.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerPolyLine note, ImGearARTPolyline mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerPolyLine ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // With only common attributes, the closing lines follow Fixed directly.
                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerPolyLine/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Lines report the same common set as polylines and freehand items, under their own
        /// element name.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerLine note, ImGearARTLine mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerLine ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerLine/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // The ItemName event carries the same ImGearARTLine mark as the fragment event.
                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Freehand items report the common set under the freehand element name, although their
        /// mark is an ImGearARTPolyline.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerFreehand note, ImGearARTPolyline mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerFreehand ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerFreehand/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ToolTipText is the last event raised for a freehand item.
                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Stamps report the common set plus HatchStyle, HatchColor and WangType. The order matches
        /// text items except that TextLocked is absent.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerStamp note, ImGearARTText mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerStamp ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                // As for text items, the hatch values are written right after CreateTime.
                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // WangType is the last attribute written for stamps.
                if (note.WangTypeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "WangType", note.WangType));
                }
                
                dropedMarkAttribute.AppendLine("/>");
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerStamp/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Image items report the common set plus HatchStyle, HatchColor, BackStyle, FillColor and
        /// AutoSize.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerImage note, ImGearARTImage mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerImage ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.HatchStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchStyle", note.HatchStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.HatchColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "HatchColor", note.HatchColor));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // BackStyle and AutoSize need their Specified flags and are written through
                // ToString; FillColor is a string written when non-empty.
                if (note.BackStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "BackStyle", note.BackStyle.ToString()));
                }

                if (!string.IsNullOrEmpty(note.FillColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "FillColor", note.FillColor));
                }

                if (note.AutoSizeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "AutoSize", note.AutoSize.ToString()));
                }
                dropedMarkAttribute.AppendLine("/>");

                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerImage/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ItemName for image items follows the same CDATA wrapping as the other item
                // classes.
                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Rulers report the common set plus BeginPointStyle, EndPointStyle, RulerLength,
        /// ShowGauge, BackStyle, BackColor and TextColor.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerRuler note, ImGearARTRuler mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerRuler ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                // BeginPointStyle and EndPointStyle are gated separately, so a ruler can report
                // one end style without the other.
                if (note.BeginPointStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "BeginPointStyle", note.BeginPointStyle.ToString()));
                }

                if (note.EndPointStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "EndPointStyle", note.EndPointStyle.ToString()));
                }

                // RulerLength is a string here, so it is copied as written in the XML rather than
                // reformatted as a number.
                if (!string.IsNullOrEmpty(note.RulerLength))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "RulerLength", note.RulerLength));
                }

                if (note.ShowGaugeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowGauge", note.ShowGauge.ToString()));
                }

                if (note.BackStyleSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "BackStyle", note.BackStyle.ToString()));
                }

                // BackColor and TextColor are strings and are written only when non-empty.
                if (!string.IsNullOrEmpty(note.BackColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "BackColor", note.BackColor));
                }

                if (!string.IsNullOrEmpty(note.TextColor))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "TextColor", note.TextColor));
                }

                dropedMarkAttribute.AppendLine("/>");

                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerRuler/>");
                
                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
        /// <summary>
        /// Notes report the common set plus TextLocked and WangType; their mark is an
        /// ImGearARTPopupText.
        /// </summary>
        void LoadUnknownElements(ImageGear.ART.NotateXpress.Xml.NotateXpressAnnotationsPageLayerNote note, ImGearARTPopupText mark)
        {

            if (LoadEvents.DroppedAttribute != null)
            {
                StringBuilder dropedMarkAttribute = new StringBuilder("<NotateXpressAnnotationsPageLayerNote ");
                string labelFormat = "{0} = \"{1}\" ";

                dropedMarkAttribute.AppendLine("");

                int root = dropedMarkAttribute.Length;

                if (!string.IsNullOrEmpty(note.CreateTime))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "CreateTime", note.CreateTime));
                }

                // TextLocked needs its Specified flag, as for text items.
                if (note.TextLockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "TextLocked", note.TextLocked));
                }

                if (note.LockedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Locked", note.Locked));
                }

                if (note.ShowHandlesSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "ShowHandles", note.ShowHandles));
                }

                if (note.MoveableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Moveable", note.Moveable));
                }

                if (note.SizeableSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Sizeable", note.Sizeable));
                }

                if (!string.IsNullOrEmpty(note.GroupNumber))
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "GroupNumber", note.GroupNumber));
                }

                if (note.FixedSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "Fixed", note.Fixed));
                }

                if (note.WangTypeSpecified)
                {
                    dropedMarkAttribute.AppendLine(string.Format(labelFormat, "WangType", note.WangType));
                }

                dropedMarkAttribute.AppendLine("/>");
                // The trailing element line uses the note element name.
                dropedMarkAttribute.AppendLine("<NotateXpressAnnotationsPageLayerNote/>");

                if (root != dropedMarkAttribute.Length)
                {
                    string strXml = dropedMarkAttribute.ToString();
                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                if (!string.IsNullOrEmpty(note.ItemName))
                {
                    string strXml = "<ItemName><![CDATA[" + note.ItemName + "]]></ItemName>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }

                // ToolTipText is the last event raised for a note, after the fragment and any
                // ItemName event.
                if (!string.IsNullOrEmpty(note.ToolTipText))
                {
                    string strXml = "<ToolTipText><![CDATA[" + note.ToolTipText + "]]></ToolTipText>";

                    LoadEvents.DroppedAttribute(null,
                        new ImGearARTDroppedAttributeEventArgs(mark, strXml));
                }
            }
        }
    }
}
