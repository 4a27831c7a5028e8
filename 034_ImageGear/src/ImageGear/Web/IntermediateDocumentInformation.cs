/*
 * Stores and round-trips a document description as comma-separated "key:value" text. Two short
 * keys carry numbers ("ff" format id, "pc" page count), one more ("pcc") the page count
 * confidence, three carry booleans ("r", "v", "s") and three carry strings ("ct", "f", "fd").
 * SerializeToStream writes this text from the start of a writable stream, and the Stream
 * constructor rewinds and parses it back. String values are Base64 of their UTF-8 bytes, so any
 * comma or colon inside them cannot split a pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ImageGear.Web
{
    /// <summary>
    /// Used to provide information about a document.
    /// </summary>
    public class IntermediateDocumentInformation
    {        
        public int formatId;
        public string format = string.Empty;
        public string formatDescription = string.Empty;
        public string contentType = string.Empty;
        public int pageCount = 0;
        /// <summary>
        /// Defaults to 100 only when the field is never parsed; a present "pcc" value that fails to
        /// parse sets it to 0.
        /// </summary>
        public int pageCountConfidence = 100;
        public bool isRaster = false;
        public bool isVector = false;
        public bool isSvgCompliant = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IntermediateDocumentInformation()
        {            
        }

        /// <summary>
        /// Constructor that takes the Stream.
        /// </summary>
        public IntermediateDocumentInformation(Stream stream)
        {
            // A null stream, or one that cannot be read, falls through to the exception at the
            // end.
            if (stream != null)
            {
                if (stream.CanRead)
                {
                    // Rewind to find the serialized data                    
                    long offset = stream.Seek(0, SeekOrigin.Begin);

                    // read the file into a string
                    StringBuilder strbldr = new StringBuilder();
                    byte[] buff = new byte[65536];
                    int bytesRead;
                    while ((bytesRead = stream.Read(buff, 0, buff.Length)) != 0)
                    {
                        strbldr.Append(Encoding.UTF8.GetString(buff, 0, bytesRead));
                    }

                    string inputString = strbldr.ToString();

                    // Empty or whitespace-only content leaves every field at its default and does
                    // not throw.
                    if (string.IsNullOrWhiteSpace(inputString))
                    {
                        return;
                    }
                    string[] varvals = inputString.Split(',');

                    Dictionary<string, string> input = new Dictionary<string, string>();
                    
                    foreach (string varval in varvals)
                    {
                        // A pair that does not split into exactly two parts, such as "pc" or
                        // "a:b:c", is skipped.
                        var pair = varval.Split(':');
                        if (pair.Length == 2)
                        {
                            // Dictionary.Add throws ArgumentException if the same key appears
                            // twice in the text.
                            input.Add(pair[0], pair[1]);
                        }
                    }

                    // set variables
                    if (input.ContainsKey("ct"))
                    {
                        // Convert.FromBase64String throws FormatException if the value is not
                        // valid Base64, aborting construction.
                        contentType = Encoding.UTF8.GetString(Convert.FromBase64String(input["ct"]));
                    }

                    if (input.ContainsKey("ff"))
                    {
                        // TryParse writes 0 to the field when parsing fails, replacing its
                        // default.
                        int.TryParse(input["ff"], out formatId);
                    }

                    if (input.ContainsKey("f"))
                    {
                        format = Encoding.UTF8.GetString(Convert.FromBase64String(input["f"]));
                    }

                    if (input.ContainsKey("fd"))
                    {
                        formatDescription = Encoding.UTF8.GetString(Convert.FromBase64String(input["fd"]));
                    }

                    if (input.ContainsKey("pc"))
                    {
                        int.TryParse(input["pc"], out pageCount);
                    }

                    if (input.ContainsKey("pcc"))
                    {
                        int.TryParse(input["pcc"], out pageCountConfidence);
                    }

                    if (input.ContainsKey("r"))
                    {
                        // bool.TryParse ignores case, so the "True"/"False" written by
                        // SerializeToStream read back correctly.
                        bool.TryParse(input["r"], out isRaster);
                    }

                    if (input.ContainsKey("v"))
                    {
                        bool.TryParse(input["v"], out isVector);
                    }

                    if (input.ContainsKey("s"))
                    {
                        bool.TryParse(input["s"], out isSvgCompliant);
                    }

                    return;
                }
            }
            throw new System.Exception("Stream Cannot be read");

        }

        /// <summary>
        ///  Write the IntermediateDocumentInformation to the stream
        /// </summary>
        public void SerializeToStream(Stream stream)
        {  
            if (stream != null)
            {
                // Writing requires the stream to be writable.
                if (stream.CanWrite)
                {
                   
                    // Numbers and booleans are stored as plain text; only the string fields are
                    // encoded below.
                    Dictionary<string, string> serializer = new Dictionary<string, string>() {
                        { "ff", formatId.ToString() },
                        { "pc", pageCount.ToString() },
                        { "pcc", pageCountConfidence.ToString() },
                        { "r", isRaster.ToString() },
                        { "v", isVector.ToString() },
                        { "s", isSvgCompliant.ToString() }
                    };

                    // A null string field is left out entirely, so reading it back gives the
                    // default empty string rather than null.
                    if(contentType != null)
                    {
                        serializer["ct"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(contentType));
                    }

                    // For example, "Sample" is written as f:U2FtcGxl.
                    if(format != null)
                    {
                        serializer["f"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(format));
                    }

                    if(formatDescription != null)
                    {
                        serializer["fd"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(formatDescription));
                    }

                    // read the data
                    byte[] buff = Encoding.UTF8.GetBytes(serializer.Aggregate("", (a, b) => (!a.Equals("") ? a + "," : "") + b.Key + ":" + b.Value));

                    // seek to 0
                    stream.Seek(0, SeekOrigin.Begin);

                    // write the stream
                    stream.Write(buff, 0, buff.Length);
                    return;
                }
            }
            // Reached when the stream is null or not writable.
            throw new Exception("Stream Cannot serialize to stream");

        }
    }
}
