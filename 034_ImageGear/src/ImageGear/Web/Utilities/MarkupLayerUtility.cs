using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
namespace ImageGear.Web.Utilities
{
    using ImageGear.Web.MarkupLayers;
    using ImageGear.ART;
    using ImageGear.ART.XML;
    using System.Xml;
    /// <summary>
    /// Static helpers for annotation layers: random layer ids, JSON serialization of layer info
    /// lists, and reading a page name out of ART XML.
    /// </summary>
    class MarkupLayerUtility
    {
        /// <summary>
        /// The random to be used when generate layer id's.
        /// </summary>
        static Random RandomLayerId = null;
        static DataContractJsonSerializer markupListSerializer;
        /// <summary>
        /// This is the set of valid layer id characters.
        /// </summary>
        static readonly string ValidLayerIdChars =
           StringTable.Get(24349);

        static MarkupLayerUtility()
        {
            MarkupListSerializer = new DataContractJsonSerializer(typeof(List<MarkupLayerInfo>));
        }

        /// <summary>
        /// This is the DataContractSerializer for MarkupLayerInfo lists.
        /// </summary>
        public static DataContractJsonSerializer MarkupListSerializer
        {
            get { return markupListSerializer; }
            private set { markupListSerializer = value; }
        }
        /// <summary>
        /// Generates a valid layer id.
        /// </summary>
        public static string NewLayerId()
        {
            string layerId = "";
            // The id characters string doubles as the lock object, so the lazy Random creation and
            // the draws are serialized across threads; Random is not safe for concurrent use.
            lock (ValidLayerIdChars)
            {
                if (RandomLayerId == null)
                {
                    // Seeds from milliseconds since the Unix epoch, reduced modulo int.MaxValue so
                    // the cast to int cannot overflow.
                    double milliseconds = DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    RandomLayerId = new Random((int)(milliseconds % int.MaxValue));
                }
                // Every id is exactly 48 characters, each drawn from the valid id character set.
                for (int i = 0; i < 48; i++)
                {
                    layerId += ValidLayerIdChars[RandomLayerId.Next(ValidLayerIdChars.Length)].ToString();
                }
            }
            return layerId;
        }
        /// <summary>
        /// This is a helper method to turn a MarkupLayerInfo list into a serialized JSON stream.
        /// </summary>
        /// <param name="markupList"></param>
        /// <returns></returns>
        internal static Stream MakeMarkupStreamFromList(List<MarkupLayerInfo> markupList)
        {
            Stream s;
            using (MemoryStream ms = new MemoryStream())
            {
                MarkupListSerializer.WriteObject(ms, markupList);
                // The result is copied out before the using block disposes the buffer the
                // serializer wrote into.
                s = ms.CopyToNewStream(new MemoryStream());
            }
            return s;
        }
        /// <summary>
        /// This is a helper method to turn a serialized JSON stream back into a MarkupLayerInfo list.
        /// </summary>
        /// <param name="layerList"></param>
        /// <returns></returns>
        internal static List<MarkupLayerInfo> MakeListFromMarkupStream(Stream layerList)
        {
            // The input is copied into a memory stream first, so the serializer reads from a
            // stream this method owns and disposes.
            using (MemoryStream ms = layerList.CopyToNewStream(new MemoryStream()))
            {
                // Yields null if the JSON deserializes to something other than a list of layer
                // info.
                return MarkupListSerializer.ReadObject(ms) as List<MarkupLayerInfo>;
            }
        }
        /// <summary>
        /// Gets the page name (if any) from the ART layer data.
        /// This is limited to the first page and first group in the view.
        /// </summary>
        /// <param name="artDataStream"></param>
        /// <returns></returns>
        internal static string GetPageNameFromARTStream(Stream artDataStream)
        {
            string pageName = null;
            using (MemoryStream ms = artDataStream.CopyToNewStream(new MemoryStream()))
            {
                using (XmlReader xmlReader = XmlReader.Create(ms))
                {
                    if (global::A.EFE.C.CanDeserialize(xmlReader))
                    {
                        ImGearARTDocumentXML artDocXml = global::A.EFE.C.Deserialize(xmlReader) as ImGearARTDocumentXML;
                        // Each level is checked for null and for being empty, so a document with
                        // no pages or no groups falls through to the default name.
                        if (artDocXml != null && artDocXml.ARTPage != null && artDocXml.ARTPage.Length > 0 && artDocXml.ARTPage[0].ARTGroup != null && artDocXml.ARTPage[0].ARTGroup.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(artDocXml.ARTPage[0].ARTGroup[0].Name))
                            {
                                pageName = artDocXml.ARTPage[0].ARTGroup[0].Name;
                            }

                        }
                    }
                }
            }

            // A null or empty name is replaced by a fixed table string, so callers never receive
            // null or empty.
            if (string.IsNullOrEmpty(pageName))
            {
                return StringTable.Get(24324);
            }
            return pageName;
        }
    }
}
