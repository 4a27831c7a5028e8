/*
 * Holds the five optional parts of a resource event (action, instance ID, parameters, software
 * agent and time) as XMP value objects, and converts them to and from arrays of StructField
 * entries. LoadAttributes fills the fields by comparing each entry's A member against five
 * ResourceStrings keys. ToAttributes writes one entry back for each field that is not null, in a
 * fixed order. The public properties read and replace the same fields directly, with no checks.
 */
using System;
using System.Collections.Generic;
using App.ByteConversion;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// Class representing XMPResourceEvent
    /// </summary>
    public class ImGearXMPResourceEvent : ImGearXMPStructure
    {
        /// <summary>
        /// Namespace URI and type prefix that identify this structure kind in XMP; both are
        /// compile-time constants visible across the assembly.
        /// </summary>
        internal const string ResourceEventNamespaceUri = "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#";
        internal const string ResourceEventTypeName = "stEvt";
        /// <summary>
        /// Every field starts null and stays null until a property or LoadAttributes sets it;
        /// ToAttributes leaves out any field that is still null.
        /// </summary>
        private ImGearXMPString action;
        private ImGearXMPString instanceId;
        private ImGearXMPString parameters;
        private ImGearXMPString softwareAgent;
        private ImGearXMPDate when;
        /// <summary>
        /// Construction for ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPResourceEvent()
        {
        }
        #region Public Properties
        /// <summary>
        /// Get and set Action of ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPString Action
        {
            get { return action; }
            // Setters store the given object as it is; assigning null removes that part from the
            // next ToAttributes output.
            set { action = value; }
        }

        /// <summary>
        /// Get and set InstanceID of ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPString InstanceID
        {
            get { return instanceId; }
            set { instanceId = value; }
        }
        /// <summary>
        /// Get and set Parameters of ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPString Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// Get and set SoftwareAgent of ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPString SoftwareAgent
        {
            get { return softwareAgent; }
            set { softwareAgent = value; }
        }
        /// <summary>
        /// Get and set When of ImGearXMPResourceEvent
        /// </summary>
        public ImGearXMPDate When
        {
            get { return when; }
            set { when = value; }
        }
        #endregion Public Properties

        #region Internal Methods
        internal override void LoadValue(string value)
        {
        }

        /// <summary>
        /// Entries are handled in array order, so a repeated key keeps its last value, and keys
        /// matching none of the five are skipped. Fields are not reset first, so a part that is
        /// absent from the array keeps its earlier value. For example, entries keyed TD() and then
        /// Te() set action and when and leave the other three untouched. A null array throws at
        /// fields.Length.
        /// </summary>
        internal override void LoadAttributes(StructField[] fields)
        {
            int i = 0;
            for (i = 0; i < fields.Length; i++)
            {
                string name = fields[i].A;
                if (name == ResourceStrings.TD())
                    this.action = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.sy())
                    this.instanceId = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.Td())
                    this.parameters = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.TE())
                    this.softwareAgent = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.Te())
                    this.when = ImGearXMPDate.FromString(fields[i].a);
            }
        }

        /// <summary>
        /// Routes the fields through LoadAttributes, so construction and later reloads share the
        /// same key matching.
        /// </summary>
        internal ImGearXMPResourceEvent(StructField[] fields)
        {
            this.LoadAttributes(fields);
        }

        /// <summary>
        /// Emits entries in the order action, instance ID, parameters, software agent, when, and
        /// skips null fields.
        /// </summary>
        internal override StructField[] ToAttributes()
        {
            List<StructField> list = new List<StructField>();

            if (this.action != null)
                list.Add(new StructField(ResourceStrings.TD(), this.action.Value.ToString()));
            if (this.instanceId != null)
                list.Add(new StructField(ResourceStrings.sy(), this.instanceId.Value.ToString()));
            if (this.parameters != null)
                list.Add(new StructField(ResourceStrings.Td(), this.parameters.Value.ToString()));
            if (this.softwareAgent != null)
                list.Add(new StructField(ResourceStrings.TE(), this.softwareAgent.Value.ToString()));
            // The date is written through its own ToString, while the string parts are written
            // through Value.ToString.
            if (this.when != null)
                list.Add(new StructField(ResourceStrings.Te(), this.when.ToString()));

            // When all five fields are null, the method returns null rather than an empty array,
            // so callers must test for null before using the result.
            if (list.Count > 0)
                return list.ToArray();

            return null;
        }
        #endregion Internal Methods

        internal static ImGearXMPResourceEvent ParseEvent(string value)
        {
            ImGearXMPResourceEvent resourceEvent = null;
            return resourceEvent;
        }
    }
}
