/*
 * Builds the payloads of several PNG-style chunks from a metadata tree and hands each one to REB
 * along with its chunk type. Each top-level writer (LKB, OKB, SKB, WKB, ZKB, ALB) first checks the
 * head's child for its format and tree shape. It then finds its subtree or leaf, joins the bytes
 * returned by small field readers, and calls REB once; if the expected subtree is absent it writes
 * nothing. Most field readers follow one pattern: look up a leaf by tag, accept it only when both
 * its NativeType and its runtime Data type match, and otherwise report BAD_METADATA_DATA through
 * ImGearWarning.D and return a preset default. WKB and SKB accept GIF trees as well as PNG trees,
 * and an isGif flag picks GIF or PNG tag IDs in the readers.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace A
{
    internal partial class GZB : LY
    {
        /// <summary>
        /// Writes the calibration chunk only when the head's child is a PNG-format tree holding a
        /// PCAL subtree; a null head, another format or no PCAL returns without writing. The
        /// payload is GKB's bytes and a zero, then HKB's bytes for X0 and X1, one byte each from
        /// IKB for equation type and parameter count, and finally the parameter entries.
        /// </summary>
        private static void LKB(XYB writer, ImGearMetadataHead head)
        {
            if (head != null)
            {
                // A GIF-format tree is ignored here, even though WKB and SKB accept GIF.
                if (head.Child != null && head.Child.Format == ImGearMetadataFormats.PNG && head.Child is ImGearMetadataTree)
                {
                    ImGearMetadataTree calibration = (head.Child as ImGearMetadataTree).Children.M(ImGearPNGTagIDs.PCAL);
                    if (calibration != null)
                    {
                        // A List<byte> lets each field append whatever length it produces; the
                        // buffer is flattened once with ToArray for REB.
                        List<byte> data = new List<byte>();
                        data.AddRange(GKB(calibration));
                        data.Add(0);
                        data.AddRange(HKB(calibration, ImGearPNGTagIDs.PCAL_X0, JFC.B(8622)));
                        data.AddRange(HKB(calibration, ImGearPNGTagIDs.PCAL_X1, JFC.B(8649)));
                        data.Add(IKB(calibration, ImGearPNGTagIDs.PCAL_EQUATIONTYPE, JFC.B(8674)));
                        data.Add(IKB(calibration, ImGearPNGTagIDs.PCAL_PARAMCOUNT, JFC.B(8701)));
                        byte[] chunkType;
                        // start marks where the parameter entries begin, so no zero is added
                        // between the parameter-count byte and the first entry.
                        int start = data.Count;
                        // Only subtree children with Tag 1883789736 count as parameters; leaves
                        // and subtrees with other tags are skipped. Each parameter adds JKB's
                        // bytes, a zero, then KKB's bytes, so two parameters give J1 0 K1 0 J2 0
                        // K2 with no trailing zero.
                        foreach (ImGearMetadataNode node in calibration.Children)
                        {
                            if (node is ImGearMetadataTree && node.Tag == 1883789736)
                            {
                                ImGearMetadataTree parameters = (ImGearMetadataTree)node;
                                // A zero byte separates each string from the one before it.
                                if (data.Count > start)
                                {
                                    data.Add(0);
                                }
                                data.AddRange(JKB(parameters));
                                data.Add(0);
                                data.AddRange(KKB(parameters));
                            }
                        }
                        // The chunk type is the one the reader takes for the calibration chunk.
                        chunkType = LBB.A(JFC.B(6846));
                        // The full buffer is passed with its own count as the length.
                        int written = REB(writer, chunkType, data.ToArray(), data.Count);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the unit byte for the scale chunk, defaulting to 1 when the leaf is missing or
        /// is not a CHAR leaf holding a single byte. A value of 0 or above 2 is reported but still
        /// returned, so a stored 3 gives a warning and the byte 3 is written.
        /// </summary>
        private static byte MKB(ImGearMetadataTree tree)
        {
            byte unit = 1;
            ImGearMetadataLeaf leaf = tree.Children.L(ImGearPNGTagIDs.SCAL_UNIT);
            if (leaf != null)
            {
                // Both the NativeType test and the runtime type test must pass; a CHAR leaf whose
                // Data is a byte[] rather than one byte falls to the warning branch.
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte)
                {
                    unit = (byte)leaf.Data;
                    if (unit == 0 || unit > 2)
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(20373));
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(20482));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(20640));
            }
            return unit;
        }
        /// <summary>
        /// Produces the text of a DOUBLE leaf for the scale chunk, with name placed before the
        /// warning text. A missing or mistyped leaf returns the bytes LBB.A gives for JFC.B(20814)
        /// instead.
        /// </summary>
        private static byte[] NKB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId, string name)
        {
            byte[] value = LBB.A(JFC.B(20814));
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.DOUBLE && leaf.Data != null && leaf.Data is double)
                {
                    // The double is formatted with the invariant culture, so the decimal
                    // separator is always a period.
                    value = LBB.A(((double)leaf.Data).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(20827));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(20991));
            }
            return value;
        }
        /// <summary>
        /// Writes the scale chunk for a PNG tree with a SCAL subtree: the unit byte, the width
        /// text, a zero, then the height text with no trailing zero. For example, unit 1, width 2.5
        /// and height 0.125 give the byte 1, the bytes for "2.5", a 0, and the bytes for "0.125".
        /// </summary>
        private static void OKB(XYB writer, ImGearMetadataHead head)
        {
            if (head != null)
            {
                if (head.Child != null)
                {
                    if (head.Child.Format == ImGearMetadataFormats.PNG && head.Child is ImGearMetadataTree)
                    {
                        ImGearMetadataTree scale = (head.Child as ImGearMetadataTree).Children.M(ImGearPNGTagIDs.SCAL);
                        if (scale != null)
                        {
                            List<byte> data = new List<byte>();
                            data.Add(MKB(scale));
                            data.AddRange(NKB(scale, ImGearPNGTagIDs.SCAL_WIDTH, JFC.B(21171)));
                            data.Add(0);
                            data.AddRange(NKB(scale, ImGearPNGTagIDs.SCAL_HEIGHT, JFC.B(21182)));
                            byte[] chunkType = LBB.A(JFC.B(6855));
                            REB(writer, chunkType, data.ToArray(), data.Count);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the application identifier fitted to exactly 8 characters before LBB.A converts
        /// it. Shorter text is padded on the right with spaces, so "ABC" gets five spaces. Longer
        /// text is cut to its first 8 characters and reported, so "ABCDEFGHIJ" becomes "ABCDEFGH".
        /// A missing or mistyped leaf returns the JFC.B(21195) default, which is not padded or cut.
        /// </summary>
        private static byte[] PKB(ImGearMetadataTree tree, bool isGif)
        {
            byte[] applicationId = LBB.A(JFC.B(21195));
            // The Enum cast lets one lookup take either the GIF tag or the PNG tag, chosen by
            // isGif.
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.APPID : (Enum)ImGearPNGTagIDs.GIFX_APPID);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING && leaf.Data != null && leaf.Data is string)
                {
                    string text = (string)leaf.Data;
                    if (text.Length < 8)
                    {
                        text = text.PadRight(8);
                    }
                    else if (text.Length > 8)
                    {
                        text = text.Substring(0, 8);
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(21212));
                    }
                    applicationId = LBB.A(text);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(21418));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(21620));
            }
            return applicationId;
        }
        /// <summary>
        /// Returns 3 authentication bytes. A shorter array is copied into the zeroed buffer and
        /// reported, so {7, 8} gives {7, 8, 0}. A longer array is cut to its first 3 bytes and
        /// reported. An array of exactly 3 bytes is returned as the same array object, not a copy.
        /// Missing or mistyped leaves give three zeros.
        /// </summary>
        private static byte[] QKB(ImGearMetadataTree tree, bool isGif)
        {
            byte[] authCode = new byte[3];
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.AUTHCODE : (Enum)ImGearPNGTagIDs.GIFX_AUTHCODE);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte[])
                {
                    byte[] source = (byte[])leaf.Data;
                    if (source.Length < 3)
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(21820));
                        Array.Copy(source, authCode, source.Length);
                    }
                    else if (source.Length > 3)
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22024));
                        Array.Copy(source, authCode, authCode.Length);
                    }
                    else
                    {
                        authCode = source;
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22226));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22436));
            }
            return authCode;
        }
        /// <summary>
        /// Returns the application data. A leaf under APPDATA or GIFX_APPDATA is accepted only when
        /// its NativeType equals UM and its Data is a byte[]; otherwise a warning is given and the
        /// result stays empty. The APPDATA_BLOCKS subtree is tried, through YCC.GB, only when that
        /// leaf is absent, so a present but mistyped leaf never falls back to the blocks.
        /// </summary>
        private static byte[] RKB(ImGearMetadataTree tree, bool isGif)
        {
            byte[] applicationData = new byte[0];
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.APPDATA : (Enum)ImGearPNGTagIDs.GIFX_APPDATA);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == (ImGearNativeDataTypes)UM && leaf.Data != null && leaf.Data is byte[])
                {
                    applicationData = (byte[])leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22644));
                }
            }
            else
            {
                ImGearMetadataTree blocks = tree.Children.M(isGif ? (Enum)ImGearGIFTagIDs.APPDATA_BLOCKS : (Enum)ImGearPNGTagIDs.GIFX_APPDATA_BLOCKS);
                if (blocks != null)
                {
                    applicationData = YCC.GB(blocks);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22820));
                }
            }
            return applicationData;
        }
        /// <summary>
        /// Writes one application-extension chunk whose payload is the identifier bytes from PKB,
        /// the 3 bytes from QKB and the data from RKB, in that order. Because each reader returns a
        /// default instead of failing, a chunk is written even when every field is missing.
        /// </summary>
        private static void SKB(XYB writer, ImGearMetadataTree extension, bool isGif)
        {
            List<byte> data = new List<byte>();
            data.AddRange(PKB(extension, isGif));
            data.AddRange(QKB(extension, isGif));
            data.AddRange(RKB(extension, isGif));
            byte[] chunkType = LBB.A(JFC.B(6864));
            int written = REB(writer, chunkType, data.ToArray(), data.Count);
        }
        /// <summary>
        /// Walks the top-level children of a GIF or PNG tree and writes one chunk per matching
        /// extension subtree, in child order, through the tree overload. For GIF, subtrees tagged
        /// 255 are written directly, and subtrees tagged 4095 have their direct children tagged 255
        /// written. For PNG, subtrees tagged 1732855416 are written. With skipKnown true, a GIF
        /// extension is left out when YCC.VB returns non-null for it; the PNG branch ignores
        /// skipKnown.
        /// </summary>
        private static void SKB(XYB writer, ImGearMetadataHead head, bool skipKnown)
        {
            if (head != null)
            {
                if (head.Child != null && head.Child is ImGearMetadataTree)
                {
                    // A tree in any other format writes nothing; isGif is passed down so the field
                    // readers use GIF tag IDs.
                    bool isGif = head.Child.Format == ImGearMetadataFormats.GIF;
                    bool isPng = head.Child.Format == ImGearMetadataFormats.PNG;
                    if (isGif || isPng)
                    {
                        foreach (ImGearMetadataNode node in (head.Child as ImGearMetadataTree).Children)
                        {
                            if (node is ImGearMetadataTree)
                            {
                                if (isGif)
                                {
                                    ImGearMetadataTree extension = (ImGearMetadataTree)node;
                                    if (node.Tag == 255)
                                    {
                                        if (!skipKnown || YCC.VB(extension) == null)
                                        {
                                            // This resolves to the tree overload, because
                                            // extension is an ImGearMetadataTree and not a head.
                                            SKB(writer, extension, isGif);
                                        }
                                    }
                                    else if (node.Tag == 4095)
                                    {
                                        // Only direct children of the 4095 subtree are examined;
                                        // deeper nesting is not searched.
                                        foreach (ImGearMetadataNode child in extension.Children)
                                        {
                                            if (child is ImGearMetadataTree && child.Tag == 255)
                                            {
                                                extension = (ImGearMetadataTree)child;
                                                if (skipKnown)
                                                {
                                                    if (YCC.VB(extension) != null)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                SKB(writer, extension, isGif);
                                            }
                                        }
                                    }
                                }
                                else if (node.Tag == 1732855416)
                                {
                                    SKB(writer, (ImGearMetadataTree)node, isGif);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the disposal byte from a CHAR leaf unchanged, with no range check, or 0 with a
        /// warning when the leaf is missing or mistyped.
        /// </summary>
        private static byte TKB(ImGearMetadataTree tree, bool isGif)
        {
            byte disposal = 0;
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.GCE_DISPOSAL : (Enum)ImGearPNGTagIDs.GIFG_DISPOSAL);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte)
                {
                    disposal = (byte)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(22986));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(23168));
            }
            return disposal;
        }
        /// <summary>
        /// Maps a BOOL leaf to 1 for true and 0 for false; a missing or mistyped leaf gives 0 after
        /// a warning.
        /// </summary>
        private static byte UKB(ImGearMetadataTree tree, bool isGif)
        {
            byte userInput = 0;
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.GCE_USERINPUT : (Enum)ImGearPNGTagIDs.GIFG_USERINPUT);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.BOOL && leaf.Data != null && leaf.Data is bool)
                {
                    userInput = ((bool)leaf.Data ? (byte)1 : (byte)0);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(23348));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(23530));
            }
            return userInput;
        }
        /// <summary>
        /// Returns the delay as 2 bytes written by FBB.O in DBB.N order, or two zero bytes on a
        /// missing or mistyped leaf. The ushort-to-short cast keeps the 16-bit pattern, so 65535 is
        /// passed as -1.
        /// </summary>
        private static byte[] VKB(ImGearMetadataTree tree, bool isGif)
        {
            byte[] delay = new byte[2];
            ImGearMetadataLeaf leaf = tree.Children.L(isGif ? (Enum)ImGearGIFTagIDs.GCE_DELAY : (Enum)ImGearPNGTagIDs.GIFG_DELAY);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.SHORT && leaf.Data != null && leaf.Data is ushort)
                {
                    FBB.O((short)(ushort)leaf.Data, delay, 0, DBB.N);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(23710));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(23882));
            }
            return delay;
        }
        /// <summary>
        /// Writes the control chunk as disposal byte, user-input byte and 2 delay bytes. For GIF,
        /// the first two come from the GCE_PACKED subtree and the delay from the GCE tree itself; a
        /// GCE without GCE_PACKED is reported and nothing is written. For PNG, all three fields
        /// come directly from the GIFG subtree.
        /// </summary>
        private static void WKB(XYB writer, ImGearMetadataHead head)
        {
            if (head != null)
            {
                if (head.Child != null)
                {
                    if (head.Child is ImGearMetadataTree)
                    {
                        bool isGif = head.Child.Format == ImGearMetadataFormats.GIF;
                        bool isPng = head.Child.Format == ImGearMetadataFormats.PNG;
                        if (isGif || isPng)
                        {
                            // If neither GCE nor GIFG is found, nothing is written and no warning
                            // is given.
                            ImGearMetadataTree control = (head.Child as ImGearMetadataTree).Children.M(isGif ? (Enum)ImGearGIFTagIDs.GCE : (Enum)ImGearPNGTagIDs.GIFG);
                            if (control != null)
                            {
                                // One chunk type serves both source formats, so GIF and PNG trees
                                // produce chunks of the same type.
                                byte[] chunkType = LBB.A(JFC.B(6873));
                                ImGearMetadataTree packed;
                                if (isGif)
                                {
                                    packed = control.Children.M(ImGearGIFTagIDs.GCE_PACKED);
                                    if (packed != null)
                                    {
                                        List<byte> gifData = new List<byte>();
                                        gifData.Add(TKB(packed, isGif));
                                        gifData.Add(UKB(packed, isGif));
                                        gifData.AddRange(VKB(control, isGif));
                                        int gifWritten = REB(writer, chunkType, gifData.ToArray(), gifData.Count);
                                        return;
                                    }
                                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(24052));
                                    return;
                                }
                                List<byte> pngData = new List<byte>();
                                pngData.Add(TKB(control, isGif));
                                pngData.Add(UKB(control, isGif));
                                pngData.AddRange(VKB(control, isGif));
                                int pngWritten = REB(writer, chunkType, pngData.ToArray(), pngData.Count);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a 4-byte offset from an INT leaf, written by FBB.O in DBB.H order, not the DBB.N
        /// order used by VKB, BLB and CLB. Four zero bytes are returned when the leaf is missing or
        /// mistyped, and name comes first in the warning text.
        /// </summary>
        private static byte[] XKB(ImGearMetadataTree tree, ImGearPNGTagIDs tagId, string name)
        {
            byte[] offset = new byte[4];
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.INT && leaf.Data != null && leaf.Data is int)
                {
                    FBB.O((int)leaf.Data, offset, 0, DBB.H);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24252));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24420));
            }
            return offset;
        }
        /// <summary>
        /// Returns the unit byte for the offset chunk, defaulting to 0 on a missing or mistyped
        /// leaf; unlike MKB it does no range check.
        /// </summary>
        private static byte YKB(ImGearMetadataTree tree)
        {
            byte unit = 0;
            ImGearMetadataLeaf leaf = tree.Children.L(ImGearPNGTagIDs.OFFS_UNIT);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte)
                {
                    unit = (byte)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(24562));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, JFC.B(24758));
            }
            return unit;
        }
        /// <summary>
        /// Writes the offset chunk for a PNG tree with an OFFS subtree: 4 bytes of X, 4 bytes of Y,
        /// then the unit byte, 9 bytes in all. Fields that fail their checks keep their zero
        /// defaults, so the payload stays 9 bytes.
        /// </summary>
        private static void ZKB(XYB writer, ImGearMetadataHead head)
        {
            if (head != null)
            {
                if (head.Child != null && head.Child.Format == ImGearMetadataFormats.PNG && head.Child is ImGearMetadataTree)
                {
                    ImGearMetadataTree offsets = (head.Child as ImGearMetadataTree).Children.M(ImGearPNGTagIDs.OFFS);
                    if (offsets != null)
                    {
                        List<byte> data = new List<byte>();
                        data.AddRange(XKB(offsets, ImGearPNGTagIDs.OFFS_X, JFC.B(24928)));
                        data.AddRange(XKB(offsets, ImGearPNGTagIDs.OFFS_Y, JFC.B(24949)));
                        data.Add(YKB(offsets));
                        byte[] chunkType = LBB.A(JFC.B(6882));
                        REB(writer, chunkType, data.ToArray(), data.Count);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the raw bytes of a FRAC leaf into a chunk unchanged, using the array's full
        /// length. Unlike the other writers it gives no warning: a missing leaf, a NativeType other
        /// than UM or Data that is not a byte[] simply writes nothing.
        /// </summary>
        private static void ALB(XYB writer, ImGearMetadataHead head)
        {
            if (head != null)
            {
                if (head.Child != null && head.Child.Format == ImGearMetadataFormats.PNG)
                {
                    if (head.Child is ImGearMetadataTree)
                    {
                        ImGearMetadataLeaf fractal = (head.Child as ImGearMetadataTree).Children.L(ImGearPNGTagIDs.FRAC);
                        if (fractal != null && fractal.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)fractal.NativeType == (ImGearNativeDataTypes)UM && fractal.Data != null && fractal.Data is byte[])
                        {
                            byte[] data = (byte[])fractal.Data;
                            byte[] chunkType = LBB.A(JFC.B(6891));
                            int written = REB(writer, chunkType, data, data.Length);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads an integer leaf into 4 bytes in DBB.N order. With isShort true it takes a
        /// SHORT/ushort leaf widened to int, so 300 stays 300; otherwise it takes an INT/int leaf.
        /// Warnings begin with name.
        /// </summary>
        private static byte[] BLB(ImGearMetadataTree tree, Enum tagId, string name, bool isShort)
        {
            byte[] bytes = new byte[4];
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                int value = 0;
                if (isShort)
                {
                    if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.SHORT && leaf.Data != null && leaf.Data is ushort)
                    {
                        value = (ushort)leaf.Data;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                    }
                }
                else if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.INT && leaf.Data != null && leaf.Data is int)
                {
                    value = (int)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                }
                // This runs for any present leaf, so a mistyped leaf still writes the encoded 0. A
                // missing leaf skips it and leaves the buffer zeroed.
                FBB.O(value, bytes, 0, DBB.N);
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25112));
            }
            return bytes;
        }
        /// <summary>
        /// Works like BLB but unsigned: isShort takes a SHORT/ushort leaf widened to uint, and
        /// otherwise a UINT/uint leaf. A value above int.MaxValue, such as 3000000000, keeps its
        /// bits when written into 4 bytes in DBB.N order.
        /// </summary>
        private static byte[] CLB(ImGearMetadataTree tree, Enum tagId, string name, bool isShort)
        {
            byte[] bytes = new byte[4];
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                uint value = 0;
                if (isShort)
                {
                    if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.SHORT && leaf.Data != null && leaf.Data is ushort)
                    {
                        value = (ushort)leaf.Data;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                    }
                }
                else
                {
                    if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT && leaf.Data != null && leaf.Data is uint)
                    {
                        value = (uint)leaf.Data;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                    }
                }
                FBB.O(value, bytes, 0, DBB.N);
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25112));
            }
            return bytes;
        }
        /// <summary>
        /// Returns one CHAR byte from the leaf at tagId, or 0 with a name-prefixed warning when the
        /// leaf is missing or mistyped.
        /// </summary>
        private static byte DLB(ImGearMetadataTree tree, Enum tagId, string name)
        {
            byte value = 0;
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte)
                {
                    value = (byte)leaf.Data;
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25112));
            }
            return value;
        }
        /// <summary>
        /// Works like QKB for any tag: it fits a CHAR byte array to exactly 3 bytes, zero-padding
        /// shorter input and cutting longer input, with a warning in both cases. It returns the
        /// source array itself when that array already has 3 bytes. Missing or mistyped leaves
        /// yield three zeros.
        /// </summary>
        private static byte[] ELB(ImGearMetadataTree tree, Enum tagId, string name)
        {
            byte[] value = new byte[3];
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.CHAR && leaf.Data != null && leaf.Data is byte[])
                {
                    byte[] source = (byte[])leaf.Data;
                    if (source.Length < 3)
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25252));
                        Array.Copy(source, value, source.Length);
                    }
                    else if (source.Length > 3)
                    {
                        ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25369));
                        Array.Copy(source, value, value.Length);
                    }
                    else
                    {
                        value = source;
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25112));
            }
            return value;
        }
        /// <summary>
        /// Returns the bytes LBB.A gives for a STRING leaf, with no padding or terminator added. A
        /// missing or mistyped leaf gives an empty array, so a caller joining fields gets no bytes
        /// at all for this field.
        /// </summary>
        private static byte[] FLB(ImGearMetadataTree tree, Enum tagId, string name)
        {
            byte[] value = new byte[0];
            ImGearMetadataLeaf leaf = tree.Children.L(tagId);
            if (leaf != null)
            {
                if (leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.STRING && leaf.Data != null && leaf.Data is string)
                {
                    value = LBB.A((string)leaf.Data);
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(24970));
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.BAD_METADATA_DATA, name + JFC.B(25112));
            }
            return value;
        }
    }
}
