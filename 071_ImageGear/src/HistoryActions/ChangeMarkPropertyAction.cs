/*
 * Keeps one annotation edit per object as a reversible history entry, covering mark properties,
 * moves, rotations, flips, selection, group and page properties, z-order and point edits. Each
 * constructor captures both sides of the edit: Apply writes the earlier state back onto the
 * PageCollection and Revert writes the later state again, and either returns false when the target
 * mark, group, property or method can't be found. Marks are found by the z-order number taken at
 * construction, selection entries by their index and groups by name. WriteTo and ReadFrom move the
 * same fields through an XmlSerializer over a matching XML class, so CreateNew's blank instance
 * can be refilled from a saved history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Palettes;

using Annotations;
using AnnotationCollections;
using AnnotationModels;
using Resources;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;

using System.Xml.Serialization;

namespace HistoryActions
{
    // internal class for history action (settings attribute to mark).
    internal class ChangeMarkPropertyAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number of the mark when the action was built; Apply and Revert find the mark
        /// again with GetItem using this number, so the mark must still sit at that z-order when
        /// the action runs.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Property path on the mark; it may be dotted, such as Outer.Inner, and Apply and Revert
        /// walk it one segment at a time.
        /// </summary>
        private string propertyName = null;

        /// <summary>
        /// Value before the edit; Apply sets it back.
        /// </summary>
        private object oldValue = null;
        /// <summary>
        /// Value after the edit; Revert sets it again.
        /// </summary>
        private object newValue = null;
        #endregion

        // constructor
        internal ChangeMarkPropertyAction()
        {
        }

        // constructor
        internal ChangeMarkPropertyAction(string guid, Mark mark, string propertyName,
            object oldValue, object newValue)
        {
            // The guid is kept in the base MarkGroup member and is written and read as RecordGUID.
            MarkGroup = guid;
            // The mark is stored as its z-order number, not as a reference, which lets the action
            // be saved and later matched against a reloaded page.
            markId = mark.GetZOrder();
            this.propertyName = propertyName;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            // Returns a blank action of the same type; its fields stay at their defaults until
            // ReadFrom fills them.
            return new ChangeMarkPropertyAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangeMarkActionXML is the xml class to serialize
            ImGearARTHistoryChangeMarkActionXML xml = new ImGearARTHistoryChangeMarkActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            xml.PropertyName = propertyName;
            xml.NewValue = new ImGearARTPropertyXML();
            xml.OldValue = new ImGearARTPropertyXML();
            // The points property is stored in the text form Mark.ToValueText produces, and
            // ReadFrom turns it back with Mark.ParseValue, so both methods must test the same
            // property name.
            if (propertyName == ResourceStrings.litPointsStr())
            {
                xml.NewValue.Item = Mark.ToValueText(newValue);
                xml.OldValue.Item = Mark.ToValueText(oldValue);
            }
            else
            {
                // Enum values are written as their integer value; every other value goes through
                // the base ConvertFromXml helper.
                xml.NewValue.Item = newValue is Enum ? (int)newValue : ConvertFromXml(newValue);
                xml.OldValue.Item = oldValue is Enum ? (int)oldValue : ConvertFromXml(oldValue);
            }
            // The serializer type must match the class ReadFrom deserializes, or a saved history
            // can't be read back.
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeMarkActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeMarkActionXML));
            ImGearARTHistoryChangeMarkActionXML xml =
                (ImGearARTHistoryChangeMarkActionXML)ser.Deserialize(stream);
            // Fields are restored in the same meaning WriteTo stored them: MarkID back to the
            // z-order number, RecordGUID back to MarkGroup.
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            propertyName = xml.PropertyName;
            if (propertyName == ResourceStrings.litPointsStr())
            {
                // Both items are cast to string, since WriteTo stored text for this property.
                newValue = Mark.ParseValue((string)xml.NewValue.Item);
                oldValue = Mark.ParseValue((string)xml.OldValue.Item);
            }
            else
            {
                // Values that were enums are stored as plain integers, so they come back as
                // whatever ConvertToXml gives for that integer, not as the enum type.
                newValue = ConvertToXml(xml.NewValue.Item);
                oldValue = ConvertToXml(xml.OldValue.Item);
            }
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            // Returns false without touching anything when no mark has this z-order number.
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Text marks don't take the value through reflection: the mark gets a fresh userData
            // dictionary holding a single entry, the property name mapped to the old value as
            // text, and GetValueText is then called on it; its return value is not used.
            if (mark is TextMark)
            {
                mark.userData = new Dictionary<string, string>();
                // A null old value is written as the ResourceStrings null literal, since the
                // dictionary holds strings.
                mark.userData.Add(propertyName, oldValue != null ? oldValue.ToString() : ResourceStrings.litNull());
                ((TextMark)mark).GetValueText();
            }
            else
            {
                object o = mark;
                Type type = mark.GetType();
                // The property path is walked one segment at a time. For Outer.Inner, props is two
                // entries: step 0 reads Outer from the mark and moves type to Outer's declared
                // type, step 1 sets Inner on that object.
                string[] props = propertyName.Split(new char[] { '.' });
                for (int i = 0; i < props.Length; i++)
                {
                    PropertyInfo pi = type.GetProperty(props[i]);
                    // A missing segment returns false; since only getters run before the last
                    // segment, nothing has been changed at that point.
                    if (pi == null)
                    {
                        return false;
                    }
                    // Every segment but the last only reads, moving o and type one level deeper;
                    // type is the declared property type, not the runtime type of o.
                    if (i < props.Length - 1)
                    {
                        o = pi.GetValue(o, null);
                        type = pi.PropertyType;
                    }
                    else
                    {
                        // Only the last segment is written, with the old value, so it must be
                        // assignable to that property's type.
                        pi.SetValue(o, oldValue, null);
                    }
                }
            }
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            // Mirrors Apply exactly, but writes newValue, so the two methods must keep the same
            // lookup and path rules.
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            if (mark is TextMark)
            {
                mark.userData = new Dictionary<string, string>();
                // The new value goes into userData the same way Apply stores the old one, with the
                // null literal standing in for null.
                mark.userData.Add(propertyName, newValue != null ? newValue.ToString() : ResourceStrings.litNull());
                ((TextMark)mark).GetValueText();
            }
            else
            {
                object o = mark;
                Type type = mark.GetType();
                string[] props = propertyName.Split(new char[] { '.' });
                for (int i = 0; i < props.Length; i++)
                {
                    PropertyInfo pi = type.GetProperty(props[i]);
                    if (pi == null)
                    {
                        return false;
                    }
                    if (i < props.Length - 1)
                    {
                        o = pi.GetValue(o, null);
                        type = pi.PropertyType;
                    }
                    else
                    {
                        // Last segment of the path receives the value after the edit.
                        pi.SetValue(o, newValue, null);
                    }
                }
            }
            return true;
        }
    }

    // internal class for history action (move mark by offset).
    internal class MoveMarkAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Horizontal distance the edit moved the mark; Apply moves by its negation, Revert by the
        /// value itself.
        /// </summary>
        private int offsetX = 0;
        /// <summary>
        /// Vertical distance, used the same way as offsetX.
        /// </summary>
        private int offsetY = 0;
        #endregion

        // constructor
        internal MoveMarkAction()
        {
        }

        // constructor
        internal MoveMarkAction(string guid, Mark mark, int offsetX, int offsetY)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new MoveMarkAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryMoveMarkActionXML is the xml class to serialize
            ImGearARTHistoryMoveMarkActionXML xml = new ImGearARTHistoryMoveMarkActionXML();
            xml.MarkID = markId;
            xml.OffsetX = offsetX;
            xml.OffsetY = offsetY;
            xml.RecordGUID = MarkGroup;
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryMoveMarkActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryMoveMarkActionXML));
            ImGearARTHistoryMoveMarkActionXML xml =
                (ImGearARTHistoryMoveMarkActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            offsetX = xml.OffsetX;
            offsetY = xml.OffsetY;
            MarkGroup = xml.RecordGUID;
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Moves back by the opposite offset; for a recorded move of (10, -5), this calls
            // MoveTo(-10, 5).
            mark.MoveTo(-offsetX, -offsetY);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Moves by the recorded offset again, the reverse of Apply.
            mark.MoveTo(offsetX, offsetY);
            return true;
        }
    }

    // internal class for history action (rotate mark).
    internal class RotateMarkAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Point the rotation turned around; both directions rotate around this same point.
        /// </summary>
        private ImGearPoint center = null;
        /// <summary>
        /// Rotation that was applied; saved as its integer value and cast back on read.
        /// </summary>
        private ImGearRotationValues rotation;
        #endregion

        // constructor
        internal RotateMarkAction()
        {
        }

        // constructor
        internal RotateMarkAction(string guid, Mark mark, ImGearPoint center, ImGearRotationValues rotation)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.center = center;
            this.rotation = rotation;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new RotateMarkAction();
        }

        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryRotateMarkActionXML is the xml class to serialize
            ImGearARTHistoryRotateMarkActionXML xml = new ImGearARTHistoryRotateMarkActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            // The center point is written through ArtPageConverter and read back with
            // ArtPageConverter.ToPoint.
            xml.Center = ArtPageConverter.ToPointXml(center);
            xml.RotationAngle = (int)rotation;
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryRotateMarkActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryRotateMarkActionXML));
            ImGearARTHistoryRotateMarkActionXML xml =
                (ImGearARTHistoryRotateMarkActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            center = ArtPageConverter.ToPoint(xml.Center);
            rotation = (ImGearRotationValues)xml.RotationAngle;
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Undoes a rotation by completing the turn: 90 is undone with 270, 180 with 180 and
            // 270 with 90. Any other rotation value matches no case, leaves the mark as is and
            // still returns true.
            switch (rotation)
            {
                case ImGearRotationValues.VALUE_90:
                    mark.Rotate(center, ImGearRotationValues.VALUE_270);
                    break;
                case ImGearRotationValues.VALUE_180:
                    mark.Rotate(center, ImGearRotationValues.VALUE_180);
                    break;
                case ImGearRotationValues.VALUE_270:
                    mark.Rotate(center, ImGearRotationValues.VALUE_90);
                    break;
            }
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Repeats the recorded rotation around the same center.
            mark.Rotate(center, rotation);
            return true;
        }
    }

    // internal class for history action (flip mark).
    internal class FlipMarkAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Point the flip was made around; the same point is used in both directions.
        /// </summary>
        private ImGearPoint center = null;
        /// <summary>
        /// Flip mode that was applied; saved as its integer value and cast back on read.
        /// </summary>
        private ImGearFlipModes flipMode;
        #endregion

        // constructor
        internal FlipMarkAction()
        {
        }

        // constructor
        internal FlipMarkAction(string guid, Mark mark, ImGearPoint center, ImGearFlipModes flipMode)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.center = center;
            this.flipMode = flipMode;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new FlipMarkAction();
        }

        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryFlipMarkActionXML is the xml class to serialize
            ImGearARTHistoryFlipMarkActionXML xml = new ImGearARTHistoryFlipMarkActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            xml.Center = ArtPageConverter.ToPointXml(center);
            xml.FlipMode = (int)flipMode;
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryFlipMarkActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryFlipMarkActionXML));
            ImGearARTHistoryFlipMarkActionXML xml =
                (ImGearARTHistoryFlipMarkActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            center = ArtPageConverter.ToPoint(xml.Center);
            flipMode = (ImGearFlipModes)xml.FlipMode;
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // The same flip call serves both directions, since repeating a flip about the same
            // center and mode returns the mark to where it was.
            mark.Flip(center, flipMode);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Same call as in Apply.
            mark.Flip(center, flipMode);
            return true;
        }
    }

    // internal class for history action (select/unselect mark).
    internal class SelectMarkAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Index of the selection entry, looked up with FindById, not a z-order number as in the
        /// mark actions.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Selection state captured from the entry when the action was built; Apply sets the
        /// opposite, Revert sets this value.
        /// </summary>
        private bool isSelected = false;
        #endregion

        // constructor
        internal SelectMarkAction()
        {
        }

        // constructor
        internal SelectMarkAction(string guid, SelectionItem mark)
        {
            MarkGroup = guid;
            markId = mark.index;
            // The state is read from the entry at construction, so the action must be built after
            // the selection changes for Apply to restore the earlier state.
            isSelected = mark.IsSelected();
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new SelectMarkAction();
        }

        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistorySelectMarkActionXML is the xml class to serialize
            ImGearARTHistorySelectMarkActionXML xml = new ImGearARTHistorySelectMarkActionXML();
            xml.MarkID = markId;
            xml.IsSelected = isSelected;
            xml.RecordGUID = MarkGroup;
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistorySelectMarkActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistorySelectMarkActionXML));
            ImGearARTHistorySelectMarkActionXML xml =
                (ImGearARTHistorySelectMarkActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            isSelected = xml.IsSelected;
            MarkGroup = xml.RecordGUID;
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            SelectionItem mark = desktop.FindById(markId);
            if (mark == null)
            {
                return false;
            }
            // Sets the inverse of the recorded state; with isSelected true, Apply leaves the entry
            // unselected.
            mark.SetSelected(!isSelected);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            SelectionItem mark = desktop.FindById(markId);
            if (mark == null)
            {
                return false;
            }
            // Sets the recorded state again.
            mark.SetSelected(isSelected);
            return true;
        }
    }

    // internal class for history action (settings attribute to a group of marks).
    internal class ChangeGroupPropertyAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Name of the group, used with groups.FindByName to find it again.
        /// </summary>
        private string groupName = null;

        /// <summary>
        /// Name of a property declared on AnnotationGroup; unlike the mark action, the name is not
        /// split into a path.
        /// </summary>
        private string propertyName = null;

        /// <summary>
        /// Value before the edit; Apply sets it back.
        /// </summary>
        private object oldValue = null;
        /// <summary>
        /// Value after the edit; Revert sets it again.
        /// </summary>
        private object newValue = null;
        #endregion

        // constructor
        internal ChangeGroupPropertyAction()
        {
        }

        // constructor
        internal ChangeGroupPropertyAction(string guid, AnnotationGroup groupOfMarks, string propertyName,
            object oldValue, object newValue)
        {
            MarkGroup = guid;
            // The group is kept by name, so a rename in between changes whether the lookup finds
            // it.
            groupName = groupOfMarks.GetName();
            this.propertyName = propertyName;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new ChangeGroupPropertyAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangeGroupActionXML is the xml class to serialize
            ImGearARTHistoryChangeGroupActionXML xml = new ImGearARTHistoryChangeGroupActionXML();
            xml.GroupName = groupName;
            xml.PropertyName = propertyName;
            xml.RecordGUID = MarkGroup;
            xml.NewValue = new ImGearARTPropertyXML();
            // Enum values are written as their integer value, other values through ConvertFromXml;
            // there is no special case by property name here.
            xml.NewValue.Item = newValue is Enum ? (int)newValue : ConvertFromXml(newValue);
            xml.OldValue = new ImGearARTPropertyXML();
            xml.OldValue.Item = oldValue is Enum ? (int)oldValue : ConvertFromXml(oldValue);
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
            ImGearARTHistoryChangeGroupActionXML xml =
                (ImGearARTHistoryChangeGroupActionXML)ser.Deserialize(stream);
            groupName = xml.GroupName;
            MarkGroup = xml.RecordGUID;
            propertyName = xml.PropertyName;
            // Both values go through ConvertToXml, so a value that was an enum comes back in the
            // form that helper gives for its integer.
            newValue = ConvertToXml(xml.NewValue.Item);
            oldValue = ConvertToXml(xml.OldValue.Item);
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            // When the changed property is the one named by litData, the group is found by its
            // value instead of by groupName: before Apply the group holds newValue, so for a
            // change from A to B it looks up B and then sets A.
            AnnotationGroup groupOfMarks = propertyName != ResourceStrings.litData() ? desktop.groups.FindByName(groupName) : desktop.groups.FindByName((string)newValue);
            if (groupOfMarks == null)
            {
                return false;
            }
            // The property is looked up on the AnnotationGroup type itself, so a name declared
            // only on a derived type is not found.
            PropertyInfo pi = typeof(AnnotationGroup).GetProperty(propertyName);
            if (pi == null)
            {
                return false;
            }
            // Writes the old value onto the group; it must be assignable to the property's type.
            pi.SetValue(groupOfMarks, oldValue, null);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            // Mirror of Apply: before Revert the group holds oldValue, so for a change from A to B
            // it looks up A and then sets B.
            AnnotationGroup groupOfMarks = propertyName != ResourceStrings.litData() ? desktop.groups.FindByName(groupName) : desktop.groups.FindByName((string)oldValue);
            if (groupOfMarks == null)
            {
                return false;
            }
            PropertyInfo pi = typeof(AnnotationGroup).GetProperty(propertyName);
            if (pi == null)
            {
                return false;
            }
            // Writes the new value onto the group.
            pi.SetValue(groupOfMarks, newValue, null);
            return true;
        }
    }

    // internal class for history action (settings attribute to a page).
    internal class ChangePagePropertyAction : HistoryAction
    {
        #region defs

        /// <summary>
        /// Name of a property declared on PageCollection, set by reflection on the desktop passed
        /// to Apply and Revert.
        /// </summary>
        private string propertyName = null;

        /// <summary>
        /// Value before the edit; Apply sets it back.
        /// </summary>
        private object oldValue = null;
        /// <summary>
        /// Value after the edit; Revert sets it again.
        /// </summary>
        private object newValue = null;
        #endregion

        // constructor
        internal ChangePagePropertyAction()
        {
        }

        // constructor
        internal ChangePagePropertyAction(string guid, PageCollection page, string propertyName,
            object oldValue, object newValue)
        {
            MarkGroup = guid;
            this.propertyName = propertyName;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new ChangePagePropertyAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangePageActionXML is the xml class to serialize
            ImGearARTHistoryChangePageActionXML xml = new ImGearARTHistoryChangePageActionXML();
            xml.RecordGUID = MarkGroup;
            xml.PropertyName = propertyName;
            xml.NewValue = new ImGearARTPropertyXML();
            xml.OldValue = new ImGearARTPropertyXML();
            // Orientation properties are stored as the integer of their Value, and ReadFrom
            // rebuilds them as ImageOrientation objects.
            if (propertyName == ResourceStrings.litOrientationStr() || propertyName == ResourceStrings.litDisplayOrientationStr())
            {
                // Both values must implement IImGearOrientation here, or the cast throws.
                xml.NewValue.Item = (int)((IImGearOrientation)newValue).Value;
                xml.OldValue.Item = (int)((IImGearOrientation)oldValue).Value;
            }
            else if (propertyName == ResourceStrings.litDataStr())
            {
                // Raster page data is stored as the text EncodeRasterPage returns, and ReadFrom
                // decodes it with DecodeRasterPage.
                xml.NewValue.Item = ArtPageConverter.EncodeRasterPage((ImGearRasterPage)newValue);
                xml.OldValue.Item = ArtPageConverter.EncodeRasterPage((ImGearRasterPage)oldValue);
            }
            else
            {
                // All other properties follow the same rule as the mark and group actions: enums
                // as integers, the rest through ConvertFromXml.
                xml.NewValue.Item = newValue is Enum ? (int)newValue : ConvertFromXml(newValue);
                xml.OldValue.Item = oldValue is Enum ? (int)oldValue : ConvertFromXml(oldValue);
            }
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePageActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePageActionXML));
            ImGearARTHistoryChangePageActionXML xml =
                (ImGearARTHistoryChangePageActionXML)ser.Deserialize(stream);
            MarkGroup = xml.RecordGUID;
            propertyName = xml.PropertyName;
            // The property-name tests must match those in WriteTo, since each branch expects the
            // item in the form that branch wrote.
            if (propertyName == ResourceStrings.litOrientationStr() || propertyName == ResourceStrings.litDisplayOrientationStr())
            {
                // The stored integer is cast to ImGearOrientationModes and wrapped in a new
                // ImageOrientation.
                newValue = new ImageOrientation((ImGearOrientationModes)xml.NewValue.Item);
                oldValue = new ImageOrientation((ImGearOrientationModes)xml.OldValue.Item);
            }
            else if (propertyName == ResourceStrings.litDataStr())
            {
                newValue = ArtPageConverter.DecodeRasterPage((string)xml.NewValue.Item);
                oldValue = ArtPageConverter.DecodeRasterPage((string)xml.OldValue.Item);
            }
            else
            {
                newValue = ConvertToXml(xml.NewValue.Item);
                oldValue = ConvertToXml(xml.OldValue.Item);
            }
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            // No mark or group lookup is needed: the property is set straight onto the
            // PageCollection passed in.
            PropertyInfo pi = typeof(PageCollection).GetProperty(propertyName);
            if (pi == null)
            {
                return false;
            }
            // Writes the old value onto the page; it must be assignable to the property's type.
            pi.SetValue(desktop, oldValue, null);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            PropertyInfo pi = typeof(PageCollection).GetProperty(propertyName);
            if (pi == null)
            {
                return false;
            }
            // Writes the new value onto the page.
            pi.SetValue(desktop, newValue, null);
            return true;
        }
    }

    // internal class for history action (chage marks z-order).
    internal class ChangeZOrderAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order arrangement after the edit, kept as a string and handed whole to
        /// itemSet.SetZOrder.
        /// </summary>
        private string newZOrder = null;

        /// <summary>
        /// Z-order arrangement before the edit, in the same string form.
        /// </summary>
        private string oldZOrder = null;
        #endregion

        // constructor
        internal ChangeZOrderAction()
        {
        }

        // constructor
        internal ChangeZOrderAction(string guid, string newZOrder,
            string oldZOrder)
        {
            MarkGroup = guid;
            this.newZOrder = newZOrder;
            this.oldZOrder = oldZOrder;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new ChangeZOrderAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangeZOrderActionXML is the xml class to serialize
            ImGearARTHistoryChangeZOrderActionXML xml = new ImGearARTHistoryChangeZOrderActionXML();
            xml.NewZOrder = newZOrder;
            xml.OldZOrder = oldZOrder;
            xml.RecordGUID = MarkGroup;
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeZOrderActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangeZOrderActionXML));
            ImGearARTHistoryChangeZOrderActionXML xml =
                (ImGearARTHistoryChangeZOrderActionXML)ser.Deserialize(stream);
            MarkGroup = xml.RecordGUID;
            newZOrder = xml.NewZOrder;
            oldZOrder = xml.OldZOrder;
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            // An empty arrangement string makes the action return false and leave the z-order as
            // it is.
            if (oldZOrder == string.Empty)
            {
                return false;
            }
            // Restores the whole arrangement at once, not one mark at a time.
            desktop.itemSet.SetZOrder(oldZOrder);
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            // Same empty check as Apply, on the arrangement after the edit.
            if (newZOrder == string.Empty)
            {
                return false;
            }
            desktop.itemSet.SetZOrder(newZOrder);
            return true;
        }
    }

    // internal class for history action (add point to mark).
    internal class AddPointAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Point that was appended to the mark.
        /// </summary>
        private ImGearPoint newPoint = null;
        #endregion

        // constructor
        internal AddPointAction()
        {
        }

        // constructor
        internal AddPointAction(string guid, Mark mark, ImGearPoint newPoint)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.newPoint = newPoint;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new AddPointAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangePointsActionXML is the xml class to serialize
            ImGearARTHistoryChangePointsActionXML xml = new ImGearARTHistoryChangePointsActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            // The point goes into NewPoints as a one-element array; ReadFrom reads element 0.
            xml.NewPoints = new ImGearARTXMLpoint[] { ArtPageConverter.ToPointXml(newPoint) };
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ImGearARTHistoryChangePointsActionXML xml =
                (ImGearARTHistoryChangePointsActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            newPoint = ArtPageConverter.ToPoint(xml.NewPoints[0]);
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Point methods are found by reflection under names from ResourceStrings; a mark type
            // without the method makes the action return false without change.
            MethodInfo m = mark.GetType().GetMethod(ResourceStrings.litRemoveFromPointsMethod());
            if (m == null)
            {
                return false;
            }
            // Removes one point at the last index; for a mark with 5 points this invokes the
            // method with (4, 1). This relies on the added point still being last.
            m.Invoke(mark, new object[] { mark.Points().Count - 1, 1 });
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            MethodInfo m = mark.GetType().GetMethod(ResourceStrings.litAddPointMethod());
            if (m == null)
            {
                return false;
            }
            // Appends the recorded point again.
            m.Invoke(mark, new object[] { newPoint });
            return true;
        }
    }

    // internal class for history action (chage mark points).
    internal class ReplacePointsAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Index where the replaced points start.
        /// </summary>
        private int pointIndex = 0;

        /// <summary>
        /// Points the edit removed, starting at pointIndex; Apply puts them back in, Revert removes
        /// that many again.
        /// </summary>
        private ImGearPoint[] points = null;
        #endregion

        // constructor
        internal ReplacePointsAction()
        {
        }

        // constructor
        internal ReplacePointsAction(string guid, Mark mark, int pointIndex, ImGearPoint[] points)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.pointIndex = pointIndex;
            this.points = points;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new ReplacePointsAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangePointsActionXML is the xml class to serialize
            ImGearARTHistoryChangePointsActionXML xml = new ImGearARTHistoryChangePointsActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            xml.Index = pointIndex;
            // These points are written as OldPoints together with Index; ReadFrom rebuilds the
            // array from the same two fields.
            xml.OldPoints = new ImGearARTXMLpoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                xml.OldPoints[i] = ArtPageConverter.ToPointXml(points[i]);
            }
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ImGearARTHistoryChangePointsActionXML xml =
                (ImGearARTHistoryChangePointsActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            pointIndex = xml.Index;
            points = new ImGearPoint[xml.OldPoints.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = ArtPageConverter.ToPoint(xml.OldPoints[i]);
            }
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // Apply puts the saved points back in at pointIndex and shifts the current points from
            // there on behind them. The current tail is copied into oldPoints first, since the set
            // pass would overwrite it.
            int markPointCount = mark.Points().Count;
            // For 5 current points, pointIndex 2 and 3 saved points s0 to s2, the array holds 5 -
            // 2 + 3 = 6 entries: s0, s1, s2, p2, p3, p4.
            ImGearPoint[] oldPoints = new ImGearPoint[markPointCount - pointIndex + points.Length];
            MethodInfo gpm = mark.GetType().GetMethod(ResourceStrings.litGetPointMethod());
            if (gpm == null)
            {
                return false;
            }
            for (int i = 0; i < oldPoints.Length; i++)
            {
                // The first points.Length entries come from the saved points; the rest read
                // current points pointIndex through markPointCount - 1.
                oldPoints[i] = i < points.Length ? points[i] : (ImGearPoint)gpm.Invoke(mark, new object[] { i - points.Length + pointIndex });
            }
            gpm = mark.GetType().GetMethod(ResourceStrings.litSetPointMethod());
            if (gpm == null)
            {
                return false;
            }
            // Overwrites the current tail; in the example, indexes 2 to 4 become s0, s1, s2.
            for (int i = 0; i < markPointCount - pointIndex; i++)
            {
                gpm.Invoke(mark, new object[] { i + pointIndex, oldPoints[i] });
            }
            gpm = mark.GetType().GetMethod(ResourceStrings.litAddPointMethod());
            if (gpm == null)
            {
                return false;
            }
            // Appends the remaining entries; in the example p2, p3 and p4 follow, giving p0, p1,
            // s0, s1, s2, p2, p3, p4.
            for (int i = markPointCount - pointIndex; i < oldPoints.Length; i++)
            {
                gpm.Invoke(mark, new object[] { oldPoints[i] });
            }
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            MethodInfo m = mark.GetType().GetMethod(ResourceStrings.litRemoveFromPointsMethod());
            if (m == null)
            {
                return false;
            }
            // Removes as many points as were saved, starting at pointIndex; in the example 3
            // points from index 2, which brings 8 back to 5.
            m.Invoke(mark, new object[] { pointIndex, points.Length });
            return true;
        }
    }

    // internal class for history action (change mark point).
    internal class ChangePointAction : HistoryAction
    {
        #region defs
        /// <summary>
        /// Z-order number used with GetItem to find the mark again.
        /// </summary>
        private int markId = 0;

        /// <summary>
        /// Index of the single point that was changed.
        /// </summary>
        private int pointIndex = 0;

        /// <summary>
        /// Point after the edit; Revert sets it again.
        /// </summary>
        private ImGearPoint newPoint = null;
        /// <summary>
        /// Point before the edit; Apply sets it back.
        /// </summary>
        ImGearPoint oldPoint = null;
        #endregion

        // constructor
        internal ChangePointAction()
        {
        }

        // constructor
        internal ChangePointAction(string guid, Mark mark, int pointIndex,
            ImGearPoint oldPoint, ImGearPoint newPoint)
        {
            MarkGroup = guid;
            markId = mark.GetZOrder();
            this.pointIndex = pointIndex;
            this.oldPoint = oldPoint;
            this.newPoint = newPoint;
        }

        // create new action
        protected override HistoryAction CreateNew()
        {
            return new ChangePointAction();
        }
        
        // when save history list as a file
        internal override void WriteTo(Stream stream)
        {
            // the ImGearARTHistoryChangePointsActionXML is the xml class to serialize
            ImGearARTHistoryChangePointsActionXML xml = new ImGearARTHistoryChangePointsActionXML();
            xml.MarkID = markId;
            xml.RecordGUID = MarkGroup;
            xml.Index = pointIndex;
            // Both points are stored as one-element arrays, and ReadFrom reads element 0 of each.
            xml.OldPoints = new ImGearARTXMLpoint[] { ArtPageConverter.ToPointXml(oldPoint) };
            xml.NewPoints = new ImGearARTXMLpoint[] { ArtPageConverter.ToPointXml(newPoint) };
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ser.Serialize(stream, xml);
        }

        // when load history list as a file
        internal override void ReadFrom(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
            ImGearARTHistoryChangePointsActionXML xml =
                (ImGearARTHistoryChangePointsActionXML)ser.Deserialize(stream);
            markId = xml.MarkID;
            MarkGroup = xml.RecordGUID;
            pointIndex = xml.Index;
            oldPoint = ArtPageConverter.ToPoint(xml.OldPoints[0]);
            newPoint = ArtPageConverter.ToPoint(xml.NewPoints[0]);
        }

        // undo
        internal override bool Apply(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            // The setter is found by reflection under a ResourceStrings name; if the mark type
            // lacks it, Apply returns false without change.
            MethodInfo m = mark.GetType().GetMethod(ResourceStrings.litSetPointMethod());
            if (m == null)
            {
                return false;
            }
            // Puts the old point back at the recorded index; the point count stays the same.
            m.Invoke(mark, new object[] { pointIndex, oldPoint });
            return true;
        }

        // redo
        internal override bool Revert(PageCollection desktop)
        {
            Mark mark = desktop.GetItem(markId);
            if (mark == null)
            {
                return false;
            }
            MethodInfo m = mark.GetType().GetMethod(ResourceStrings.litSetPointMethod());
            if (m == null)
            {
                return false;
            }
            // Puts the new point back at the recorded index.
            m.Invoke(mark, new object[] { pointIndex, newPoint });
            return true;
        }
    }
}
