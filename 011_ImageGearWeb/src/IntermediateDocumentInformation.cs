/*
 * Holds facts about a converted document and stores them as one line of comma-separated key:value
 * text at the start of a stream, which the stream constructor parses back. Integers and booleans
 * are written with ToString, while the three strings are Base64 of their UTF-8 bytes, so no
 * written value can contain the ',' or ':' separators. Reading matches by key, so the order in
 * which pairs are written does not matter, and an absent key leaves that field at its initial
 * value.
 */
using System;
using System.Text;
using System.Linq;
using System.IO;
using System.Collections.Generic;

namespace ImageGear.Web
{
    public class IntermediateDocumentInformation
    {
        public int formatId;
        public int pageCount;
        public int pageCountConfidence;
        public string contentType = "";
        public string format = "";
        public string formatDescription = "";
        public bool isRaster;
        public bool isVector;
        public bool isSvgCompliant;

        public IntermediateDocumentInformation()
        {
            // Only this constructor sets 100; the stream constructor does not chain here, so a
            // stream without pageCountConfidence leaves it at 0.
            pageCountConfidence = 100;
        }
        /// <summary>
        /// Reads the information previously written by SerializeToStream.
        /// </summary>
        /// <param name="stream"></param>
        public IntermediateDocumentInformation(Stream stream)
        {
            if (stream != null)
            {
                if (stream.CanRead)
                {
                    // Reading always starts from offset 0 and runs to the end of the stream, so
                    // the stream must be seekable and should hold only the serialized text.
                    long currentPosition = stream.Seek(0, System.IO.SeekOrigin.Begin);
                    StringBuilder sb = new StringBuilder();

                    byte[] buffer = new byte[2048 * 32];

                    int readLength;
                    while ((readLength = stream.Read(buffer, 0, buffer.Length)) != 0)
                        sb.Append(Encoding.UTF8.GetString(buffer, 0, readLength));

                    string preAnH3LL = sb.ToString();
                    if (!String.IsNullOrWhiteSpace(preAnH3LL))
                    {
                        // For "formatId:5,isRaster:True" this yields two pieces, each split again
                        // on ':'; a piece that does not give exactly two parts is skipped, and a
                        // repeated key makes Dictionary.Add throw.
                        string[] splitter = preAnH3LL.Split(new char[] { ',' });
                        string[] items;

                        Dictionary<string, string> outputKeys = new Dictionary<string, string>();
                        foreach (string splitterItem in splitter)
                            if ((items = splitterItem.Split(new char[] { ':' })).Length == 2)
                                outputKeys.Add(items[0], items[1]);

                        if (outputKeys.ContainsKey("contentType"))
                            contentType = Encoding.UTF8.GetString(Convert.FromBase64String(outputKeys["contentType"]));

                        if (outputKeys.ContainsKey("formatId"))
                            int.TryParse(outputKeys["formatId"], out this.formatId);

                        if (outputKeys.ContainsKey("format"))
                            format = Encoding.UTF8.GetString(Convert.FromBase64String(outputKeys["format"]));

                        if (outputKeys.ContainsKey("formatDescription"))
                            formatDescription = Encoding.UTF8.GetString(Convert.FromBase64String(outputKeys["formatDescription"]));

                        if (outputKeys.ContainsKey("pageCount"))
                            int.TryParse(outputKeys["pageCount"], out this.pageCount);

                        if (outputKeys.ContainsKey("pageCountConfidence"))
                            int.TryParse(outputKeys["pageCountConfidence"], out this.pageCountConfidence);

                        if (outputKeys.ContainsKey("isRaster"))
                            bool.TryParse(outputKeys["isRaster"], out this.isRaster);

                        if (outputKeys.ContainsKey("isVector"))
                            bool.TryParse(outputKeys["isVector"], out this.isVector);

                        if (outputKeys.ContainsKey("isSvgCompliant"))
                            bool.TryParse(outputKeys["isSvgCompliant"], out this.isSvgCompliant);
                    }
                }
                else
                    throw new Exception("Stream is empty");
            }
            else
                throw new Exception("Stream is empty");
        }
        /// <summary>
        /// Writes the information to the beginning of the stream.
        /// </summary>
        /// <param name="stream"></param>
        public void SerializeToStream(Stream stream)
        {
            if (stream != null)
            {
                if (stream.CanWrite)
                {
                    Dictionary<string, string> outputKeys
                        = new Dictionary<string, string>() {
                            {"formatId", formatId.ToString() },
                            {"pageCount", pageCount.ToString() },
                            {"pageCountConfidence", pageCountConfidence.ToString() },
                            {"isRaster", isRaster.ToString() },
                            {"isVector", isVector.ToString() },
                            {"isSvgCompliant", isSvgCompliant.ToString() }
                        };
                    // A null string field is left out of the output, and reading that output back
                    // gives "" for it, not null.
                    if (contentType != null)
                        outputKeys["contentType"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(contentType));
                    if (format != null)
                        outputKeys["format"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(format));
                    if (formatDescription != null)
                        outputKeys["formatDescription"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(formatDescription));

                    byte[] buffer =  Encoding.UTF8.GetBytes(
                                        outputKeys.Aggregate("", (k, kV) => { return (!k.Equals("") ? k + "," : "") + kV.Key + ":" + kV.Value; })
                                    );

                    // Bytes are written over the start of the stream, matching the constructor
                    // above, which also reads from offset 0.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    stream.Write(buffer, 0, buffer.Length);
                }
                else
                    throw new Exception("Stream is empty");
            }
            else
                throw new Exception("Stream is empty");
        }
    }
}
