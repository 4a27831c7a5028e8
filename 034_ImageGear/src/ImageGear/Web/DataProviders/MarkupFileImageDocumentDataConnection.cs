/*
 * Reads one document's image with a configurable number of retries, and writes type-named images
 * and raw data through MarkupFileImageDataConnection. Before handing an image to the base Write,
 * it copies the raw-data location and templates path from the document's context data onto the
 * image.
 */
using A;
using ImageGear.Formats.Common;
using System;
using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    public class MarkupFileImageDocumentDataConnection : MarkupImageDocumentDataConnection
    {
        public MarkupFileImageDocumentDataConnection(MarkupFileImageDataConnection connection,
                                                   string documentIdentifier,
                                                   NameValueCollection contextData)
            : base(connection, documentIdentifier, contextData)
        {
        }

        private MarkupFileImageDataProvider _typedProvider { get { return Provider as MarkupFileImageDataProvider; } }

        public override Stream Read()
        {
            // Loop runs while tryRead <= maxRead, giving up to maxRead + 1 attempts with no delay.
            // With maxRead = 2 the attempts are 0, 1 and 2, and the third failure throws. A
            // negative maxRead skips the loop and returns null.
            int tryRead = 0;
            int maxRead = _typedProvider.MaxRetryIfReadFile;
            Stream stream = null;

            while (tryRead <= maxRead)
            {
                try
                {
                    stream = (ArtDataConnection as MarkupFileImageDataConnection).Read(DocumentIdentifier);

                    Provider.InvokeArtOnRead(ref stream
                        , DocumentIdentifier
                        , DocumentContextData);

                    // A null stream from the connection or the hook counts as a failed attempt and
                    // is retried.
                    if (stream == null)
                        throw new InvalidOperationException("Art document can't be read.");
                    break;
                }
                catch (Exception e)
                {
                    // Each failure resets the stream and is traced; only the last allowed attempt
                    // rethrows, keeping just the message.
                    stream = null;
                    Diagnostics.Trace(TraceArguments.Verbose, "Read Album folder: " + string.Concat("Can't read image: ", DocumentIdentifier, ", Exception: {0}"), e.Message);
                    // raise exception when reach last time retry
                    if (tryRead >= maxRead)
                        throw new InvalidOperationException(e.Message);
                }
                tryRead++;
            }

            return stream;
        }

        /// <summary>
        /// The file name is only the name derived from the type, not DocumentIdentifier, resolved
        /// under the storage root.
        /// </summary>
        public override void WriteImage(ImageDataProvider.BType type, Stream stream)
        {
            (ArtDataConnection as MarkupFileImageDataConnection).Write(MapTypeToDocumentIdentifier(type), stream);
        }

        public override void WriteRawData(Stream stream)
        {
            try
            {
                (ArtDataConnection as MarkupFileImageDataConnection).WriteRawData(DocumentIdentifier, stream);
            }
            catch (Exception e)
            {
                // Rethrown as InvalidOperationException, with DocumentIdentifier placed in front
                // of the message.
                throw new InvalidOperationException(DocumentIdentifier + " " + e.Message);
            }
        }

        public override void Write(ImageBase image)
        {
            var rawDataLocation = "";
            var templatesPath = "";
            NameValueCollection rawDataLocationList = null;

            // A non-blank raw-data location replaces the image's context data with a new
            // collection, plus the raw-data list when present.
            if (IronForgeImageContextDataHelper.ReadRawDataLocation(DocumentContextData, out rawDataLocation))
            {
                if (!String.IsNullOrWhiteSpace(rawDataLocation))
                {
                    image.ImageContextData = new NameValueCollection
                    {
                        { IronForgeImageContextDataHelper.RawDataLocation, rawDataLocation }
                    };
                    if (IronForgeImageContextDataHelper.ReadRawDataList(DocumentContextData, out rawDataLocationList))
                    {
                        image.ImageContextData.Add(rawDataLocationList);
                    }
                }
            }
            if (IronForgeImageContextDataHelper.ReadTemplatesPath(DocumentContextData, out templatesPath))
            {
                if (!String.IsNullOrWhiteSpace(templatesPath))
                {
                    // The templates path is added to whatever collection exists; if no raw-data
                    // location was found, the image's earlier context data is kept and extended.
                    if (image.ImageContextData == null)
                    image.ImageContextData = new NameValueCollection
                    {
                        { IronForgeImageContextDataHelper.TemplatesPath, templatesPath }
                    };
                    else
                        image.ImageContextData.Add(IronForgeImageContextDataHelper.TemplatesPath, templatesPath);

                }
            }

            base.Write(image);
        }

        protected override void Closed()
        {
        }

        /// <summary>
        /// Group, Fill, Image and Tab map to their own names. Textures, Active, ActivePointer,
        /// ActivePointerMiniature and ActiveMiniature all break out and map to "Textures". Any
        /// other value throws.
        /// </summary>
        private static string MapTypeToDocumentIdentifier(ImageDataProvider.BType type)
        {
            switch (type)
            {
                case ImageDataProvider.BType.Textures:
                    {
                        break;
                    }
                case ImageDataProvider.BType.Group:
                case ImageDataProvider.BType.Fill:
                case ImageDataProvider.BType.Image:
                case ImageDataProvider.BType.Tab:
                    {
                        return (type.ToString());
                    }
                default:
                    {
                        if (type == ImageDataProvider.BType.Active)
                        {
                            break;
                        }
                        else
                        {
                            if (type == ImageDataProvider.BType.ActivePointer)
                            {
                                break;
                            }
                            if (type == ImageDataProvider.BType.ActivePointerMiniature)
                            {
                                break;
                            }
                            else
                            {
                                if (type == ImageDataProvider.BType.ActiveMiniature)
                                {
                                    break;
                                }
                                throw new Exception("Unsupported image type: " + type.ToString());
                            }
                        }
                    }
            }
            return "Textures";
        }
    }
}
