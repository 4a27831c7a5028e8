/*
 * Holds the nine optional fields of a resource reference (instance, document and version IDs,
 * rendition class and parameters, and four manager fields) as XMP strings, and converts them to
 * and from StructField arrays. Loading happens in the internal constructor, which compares each
 * entry's A member against nine ResourceStrings keys and wraps the matching a member in a new
 * ImGearXMPString. ToAttributes writes the fields that are not null back in declaration order,
 * reusing the same keys, so a reference that is loaded and then written keeps its key-to-field
 * pairing. The public properties read and replace the fields directly.
 */
using System.Collections.Generic;
using App.ByteConversion;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// Class representing XMPResourceReference
    /// </summary>
    public class ImGearXMPResourceReference : ImGearXMPStructure
    {
        /// <summary>
        /// Namespace URI and type prefix that identify the reference structure; both are
        /// compile-time constants visible across the assembly.
        /// </summary>
        internal const string ResourceRefNamespaceUri = "http://ns.adobe.com/xap/1.0/sType/ResourceRef#";
        internal const string ResourceRefTypeName = "stRef";
        /// <summary>
        /// Each field starts null and stays null unless a property sets it or the constructor finds
        /// its key; null fields are omitted on output.
        /// </summary>
        private ImGearXMPString instanceId;
        private ImGearXMPString documentId;
        private ImGearXMPString versionId;
        private ImGearXMPString renditionClass;
        private ImGearXMPString renditionParams;
        private ImGearXMPString manager;
        private ImGearXMPString managerVariant;
        private ImGearXMPString manageTo;
        private ImGearXMPString manageUI;

        /// <summary>
        /// Constructor for ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPResourceReference()
        {
        }


        #region Public Properties
        
        /// <summary>
        /// Get and set InstanceID of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString InstanceID
        {
            get { return instanceId; }
            // Like every setter here, this stores the object as given, with no copying or
            // validation; null clears the field.
            set { instanceId = value; }
        }

        /// <summary>
        /// Get and set DocumentID of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString DocumentID
        {
            get { return documentId; }
            set { documentId = value; }
        }
  
        /// <summary>
        /// Get and set VersionID of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString VersionID
        {
            get { return versionId; }
            set { versionId = value; }
        }

        /// <summary>
        /// Get and set RenditionClass of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString RenditionClass
        {
            get { return renditionClass; }
            set { renditionClass = value; }
        }

        /// <summary>
        /// Get and set RenditionParams of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString RenditionParams
        {
            get { return renditionParams; }
            set { renditionParams = value; }
        }

        /// <summary>
        /// Get and set Manager of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString Manager
        {
            get { return manager; }
            set { manager = value; }
        }

        /// <summary>
        /// Get and set ManagerVariant of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString ManagerVariant
        {
            get { return managerVariant; }
            set { managerVariant = value; }
        }

        /// <summary>
        /// Get and set ManageTo of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString ManageTo
        {
            get { return manageTo; }
            set { manageTo = value; }
        }

        /// <summary>
        /// Get and set ManageUI of ImGearXMPResourceReference
        /// </summary>
        public ImGearXMPString ManageUI
        {
            get { return manageUI; }
            set { manageUI = value; }
        }
        
        #endregion Public Properties

        #region Internal Methods
        internal override void LoadValue(string value)
        {
        }
        
        /// <summary>
        /// Each value is wrapped with new ImGearXMPString rather than FromString, unlike the event
        /// and version structures. A repeated key keeps its last value, and unknown keys are
        /// ignored. For example, entries keyed sy() and TB() set instanceId and manager, and the
        /// other seven fields stay null. A null array throws at fields.Length.
        /// </summary>
        internal ImGearXMPResourceReference(StructField[] fields)
        {
            int i = 0;
            for (i = 0; i < fields.Length; i++)
            {
                string name = fields[i].A;
                // The sy() key is the same key the event structure uses for its instance ID.
                if (name == ResourceStrings.sy())
                    this.instanceId = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.sZ())
                    this.documentId = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.sz())
                    this.versionId = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.TA())
                    this.renditionClass = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.Ta())
                    this.renditionParams = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.TB())
                    this.manager = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.Tb())
                    this.managerVariant = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.TC())
                    this.manageTo = new ImGearXMPString(fields[i].a);
                else if (name == ResourceStrings.Tc())
                    this.manageUI = new ImGearXMPString(fields[i].a);
            }
        }
        
        internal override void LoadAttributes(StructField[] fields)
        {
        }
        
        /// <summary>
        /// Passes each Value to StructField directly, without the ToString call the event and
        /// version structures use. The nine fields are written in declaration order, which matches
        /// the constructor's matching order.
        /// </summary>
        internal override StructField[] ToAttributes()
        {
            List<StructField> list = new List<StructField>();

            if (this.instanceId != null)
                list.Add(new StructField(ResourceStrings.sy(), this.instanceId.Value));
            if (this.documentId != null)
                list.Add(new StructField(ResourceStrings.sZ(), this.documentId.Value));
            if (this.versionId != null)
                list.Add(new StructField(ResourceStrings.sz(), this.versionId.Value));
            if (this.renditionClass != null)
                list.Add(new StructField(ResourceStrings.TA(), this.renditionClass.Value));
            if (this.renditionParams != null)
                list.Add(new StructField(ResourceStrings.Ta(), this.renditionParams.Value));
            if (this.manager != null)
                list.Add(new StructField(ResourceStrings.TB(), this.manager.Value));
            if (this.managerVariant != null)
                list.Add(new StructField(ResourceStrings.Tb(), this.managerVariant.Value));
            if (this.manageTo != null)
                list.Add(new StructField(ResourceStrings.TC(), this.manageTo.Value));
            if (this.manageUI != null)
                list.Add(new StructField(ResourceStrings.Tc(), this.manageUI.Value));

            // Returns null rather than an empty array when no field is set, so callers must check
            // for null.
            if (list.Count > 0)
                return list.ToArray();

            return null;
        }
        #endregion Internal Methods
    }
}
