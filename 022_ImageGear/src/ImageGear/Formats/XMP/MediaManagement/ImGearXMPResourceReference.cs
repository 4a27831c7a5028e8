/*
 * Represents a resource reference structure as nine optional string fields. The internal
 * constructor decodes an array of name/value fields into these fields. GetFields encodes the
 * fields that are set back into such an array, in declaration order, and returns null when none is
 * set. The public properties read and replace the fields directly, with no validation.
 */
using System.Collections.Generic;

using ImageGear.Core;
using StructureField = A.StructureField;




namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// ImGearXMPResourceRef
    /// </summary>
    public class ImGearXMPResourceReference : ImGearXMPStructure
    {
        /// <summary>
        /// URI and short name that identify the reference structure type.
        /// </summary>
        internal const string Namespace = "http://ns.adobe.com/xap/1.0/sType/ResourceRef#";
        internal const string Name = "stRef";

        #region Attributes

        /// <summary>
        /// A null field means the property is absent, and GetFields skips it.
        /// </summary>
        ImGearXMPString instanceID;
        ImGearXMPString documentID;
        ImGearXMPString versionID;
        ImGearXMPString renditionClass;
        ImGearXMPString renditionParams;
        ImGearXMPString manager;
        ImGearXMPString managerVariant;
        ImGearXMPString manageTo;
        ImGearXMPString manageUI;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ImGearXMPResourceReference()
            : base()
        { }

        /// <summary>
        /// Decodes the fields at construction time, building each value with the string wrapper's
        /// constructor. fieldsValues must not be null, because its Length is read. Entries whose
        /// names are not listed are ignored.
        /// </summary>
        internal ImGearXMPResourceReference(StructureField[] fieldsValues)
        {
            for (int i = 0; i < fieldsValues.Length; ++i)
            {
                // The switch matches names exactly and case-sensitively. A repeated name
                // overwrites the earlier value. For example, ("documentID", a) followed by
                // ("documentID", b) leaves documentID holding b.
                switch (fieldsValues[i].Property)
                {
                    case "instanceID":
                        instanceID = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "documentID":
                        documentID = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "versionID":
                        versionID = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "renditionClass":
                        renditionClass = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "renditionParams":
                        renditionParams = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "manager":
                        manager = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "managerVariant":
                        managerVariant = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "manageTo":
                        manageTo = new ImGearXMPString(fieldsValues[i].Value);
                        break;

                    case "manageUI":
                        manageUI = new ImGearXMPString(fieldsValues[i].Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the "InstanceID" attribute.
        /// </summary>
        public ImGearXMPString InstanceID
        {
            get { return instanceID; }
            // Assigning null removes this field from the output of GetFields; the same holds for
            // every setter in this class.
            set { instanceID = value; }
        }

        /// <summary>
        /// Gets/Sets the "DocumentID" attribute.
        /// </summary>
        public ImGearXMPString DocumentID
        {
            get { return documentID; }
            set { documentID = value; }
        }

        /// <summary>
        /// Gets/Sets the "VersionID" attribute.
        /// </summary>
        public ImGearXMPString VersionID
        {
            get { return versionID; }
            set { versionID = value; }
        }

        /// <summary>
        /// Gets/Sets the "RenditionClass" attribute.
        /// </summary>
        public ImGearXMPString RenditionClass
        {
            get { return renditionClass; }
            set { renditionClass = value; }
        }

        /// <summary>
        /// Gets/Sets the "RenditionParams" attribute.
        /// </summary>
        public ImGearXMPString RenditionParams
        {
            get { return renditionParams; }
            set { renditionParams = value; }
        }

        /// <summary>
        /// Gets/Sets the "Manager" attribute.
        /// </summary>
        public ImGearXMPString Manager
        {
            get { return manager; }
            set { manager = value; }
        }

        /// <summary>
        /// Gets/Sets the "ManagerVariant" attribute.
        /// </summary>
        public ImGearXMPString ManagerVariant
        {
            get { return managerVariant; }
            set { managerVariant = value; }
        }

        /// <summary>
        /// Gets/Sets the "ManageTo" attribute.
        /// </summary>
        public ImGearXMPString ManageTo
        {
            get { return manageTo; }
            set { manageTo = value; }
        }

        /// <summary>
        /// Gets/Sets the "ManageUI" attribute.
        /// </summary>
        public ImGearXMPString ManageUI
        {
            get { return manageUI; }
            set { manageUI = value; }
        }

        internal override void SetValue(string value)
        { }

        internal override void AssignFields(StructureField[] fieldsValues)
        { }

        /// <summary>
        /// Emits one pair per non-null field, in the fixed order instanceID, documentID, versionID,
        /// renditionClass, renditionParams, manager, managerVariant, manageTo, manageUI. Unlike the
        /// event and version structures, it passes each wrapper's Value straight through, without
        /// calling ToString.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> pairs = new List<StructureField>();

            // For example, if only manager and instanceID are set, the result is [instanceID,
            // manager]. Output order follows these checks, not the order in which the fields were
            // assigned.
            if (instanceID != null)
                pairs.Add(new StructureField("instanceID", instanceID.Value));

            if (documentID != null)
                pairs.Add(new StructureField("documentID", documentID.Value));

            if (versionID != null)
                pairs.Add(new StructureField("versionID", versionID.Value));

            if (renditionClass != null)
                pairs.Add(new StructureField("renditionClass", renditionClass.Value));

            if (renditionParams != null)
                pairs.Add(new StructureField("renditionParams", renditionParams.Value));

            if (manager != null)
                pairs.Add(new StructureField("manager", manager.Value));

            if (managerVariant != null)
                pairs.Add(new StructureField("managerVariant", managerVariant.Value));

            if (manageTo != null)
                pairs.Add(new StructureField("manageTo", manageTo.Value));

            if (manageUI != null)
                pairs.Add(new StructureField("manageUI", manageUI.Value));

            // An object with nothing set yields null instead of an empty array, so callers that
            // iterate the result must check for null first.
            if (pairs.Count > 0)
                return pairs.ToArray();
            else
                return null;
        }
    }
}
