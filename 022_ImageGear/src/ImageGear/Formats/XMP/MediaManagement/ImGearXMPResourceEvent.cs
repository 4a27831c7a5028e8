/*
 * Holds one resource event as five optional typed fields and converts between those fields and the
 * flat name/value field arrays used by the structure base class. AssignFields fills the fields
 * from such an array, and GetFields writes back only the fields that are set, in a fixed order.
 * The internal constructor calls AssignFields directly, so an instance built from fields is
 * already populated when construction ends.
 */
using System;

using System.Collections.Generic;

using ImageGear.Core;
using StructureField = A.StructureField;




namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// ImGearXMPResourceEvent
    /// </summary>
    public class ImGearXMPResourceEvent : ImGearXMPStructure
    {
        /// <summary>
        /// URI and short name that identify the event structure type.
        /// </summary>
        internal const string Namespace = "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#";
        internal const string Name = "stEvt";

        #region Attributes

        /// <summary>
        /// Each field stays null until it is assigned, and GetFields treats null as absent.
        /// </summary>
        ImGearXMPString action;
        ImGearXMPString instanceID;
        ImGearXMPString parameters;
        ImGearXMPString softwareAgent;
        ImGearXMPDate when;

        #endregion
      
        /// <summary>
        /// Constructor
        /// </summary>
        public ImGearXMPResourceEvent()
            : base()
        { }  

        /// <summary>
        /// Builds an event from parsed fields; fieldsValues must not be null, because AssignFields
        /// reads its Length.
        /// </summary>
        internal ImGearXMPResourceEvent(StructureField[] fieldsValues)
        {
            AssignFields(fieldsValues);        
        }

        /// <summary>
        /// Gets/Sets the "Action" attribute.
        /// </summary>
        public ImGearXMPString Action
        {
            get { return action; }
            set { action = value; }
        }

        /// <summary>
        /// Gets/Sets the "InstanceID" attribute.
        /// </summary>
        public ImGearXMPString InstanceID
        {
            get { return instanceID; }
            set { instanceID = value; }
        }

        /// <summary>
        /// Gets/Sets the "Parameters" attribute.
        /// </summary>
        public ImGearXMPString Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// Gets/Sets the "SoftwareAgent" attribute.
        /// </summary>
        public ImGearXMPString SoftwareAgent
        {
            get { return softwareAgent; }
            set { softwareAgent = value; }
        }

        /// <summary>
        /// Gets/Sets the "When" attribute.
        /// </summary>
        public ImGearXMPDate When
        {
            get { return when; }
            set { when = value; }
        }

        internal override void SetValue(string value)
        { }

        /// <summary>
        /// Copies recognised properties into the matching fields. Names not listed are ignored. If
        /// a name appears twice, the later entry overwrites the earlier one. Fields not named in
        /// the array keep their current values, so calling this again merges rather than resets.
        /// </summary>
        internal override void AssignFields(StructureField[] fieldsValues)
        {
            for (int i = 0; i < fieldsValues.Length; ++i)
            {
                // Matching is exact and case-sensitive. For example, the fields ("action", x) and
                // ("when", y) set action and when and leave the other three untouched, while
                // "Action" would match nothing.
                switch (fieldsValues[i].Property)
                {
                    case "action":
                        action = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    case "instanceID":
                        instanceID = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    case "parameters":
                        parameters = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    case "softwareAgent":
                        softwareAgent = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    case "when":
                        // The date goes through the date type's Create factory; the other four
                        // fields go through the string type's factory.
                        when = ImGearXMPDate.Create(fieldsValues[i].Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Serializes the set fields in the order action, instanceID, parameters, softwareAgent,
        /// when. For example, if only softwareAgent and when are set, the result is a two-element
        /// array with softwareAgent first.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> pairs = new List<StructureField>();

            if (action != null)
                pairs.Add(new StructureField("action", action.Value.ToString()));

            if (instanceID != null)
                pairs.Add(new StructureField("instanceID", instanceID.Value.ToString()));

            if (parameters != null)
                pairs.Add(new StructureField("parameters", parameters.Value.ToString()));

            if (softwareAgent != null)
                pairs.Add(new StructureField("softwareAgent", softwareAgent.Value.ToString()));

            // The date is written through its own ToString, not through a Value member as the
            // strings are.
            if (when != null)
                pairs.Add(new StructureField("when", when.ToString()));

            // When no field is set, the result is null rather than an empty array, so callers must
            // check for null.
            if (pairs.Count > 0)
                return pairs.ToArray();
            else
                return null;

        }

        internal static ImGearXMPResourceEvent Parse(string value)
        {
            return null;
        }
    }
}
