/*
 * Reads and writes documents built from length-prefixed structured fields that carry one-bit
 * raster images, registered under the PICT format identifiers. Every field starts with an 8-byte
 * header: a 2-byte length that counts the header itself, a 4-byte identifier and 2 more bytes, so
 * each reader moves to the next field by skipping length minus 8 bytes. WO counts BeginImage
 * fields, PJB records where they sit, RP finds the descriptor and picture data for one page and
 * passes the data start to IocaFormat.NT, and TP then decodes the rows according to the
 * compression type NT reported. JP recognises a stream from its first field and a scan for image
 * fields. EQ writes the begin fields, the encoded rows and the end fields, and when appending it
 * first uses PrepareAppend to move to the old EndDocument field so it can be overwritten.
 */
using System;
using System.Collections;


using ImageGear.Core;
using ImageGear.Formats;



namespace A
{
	/// <summary>
	/// Format filter whose public overrides are called by the LY framework. The nested OJB carries
	/// page information from RP to TP and UP.
	/// </summary>
	internal class RJB : LY
    {
        /// <summary>
        /// Size of every field header: length, identifier and two trailing bytes. The code below
        /// writes the literal 8 directly instead of using this constant.
        /// </summary>
        private const ushort FieldHeaderLength = 8;


        public RJB()
		{
            InitializeFormatInfo();
		}


        /// <summary>
        /// In each triplet, the first byte counts the whole triplet. For example, the 6 here covers
        /// all six bytes, and the 5 in the next triplet covers its five. WriteBeginFields writes
        /// both triplets into the BeginDocument field.
        /// </summary>
        private static byte[] CharacterSetTriplet = new byte[] { 6, 0x01, 0x03, 0xD4, 0x03, 0x52 };
        private static byte[] InterchangeSetTriplet = new byte[] { 5, 0x18, 0x01, 0x0C, 0x00 };
        private static byte[] DescriptorPositionTriplet = new byte[] { 3, 0x43, 0x01 };
        /// <summary>
        /// The leading 9 counts these three bytes and also the two 3-byte extents that
        /// WriteBeginFields writes right after them, 3 + 3 + 3 = 9.
        /// </summary>
        private static byte[] ObjectAreaSizeTriplet = new byte[] { 9, 0x4C, 0x02 };


        /// <summary>
        /// Fills the format identity fields of the base class, the format ID and its three names,
        /// once in the constructor.
        /// </summary>
        private void InitializeFormatInfo()
        {
            A = ImGearFormats.MAC_PICT;

            B = "PICT";
            C = "Macintosh PICT";
            D = "PICT";
        }


        /// <summary>
        /// Returns the page count as the number of BeginImage fields met while walking the fields
        /// from the current position. The walk stops at a header whose length is below 8 or on any
        /// exception, such as reading past the end, and the count so far is kept.
        /// </summary>
        public override int WO(VDB stream, BY options)
        {

            int num = 0;
            // The byte order must be set before the first multi-byte read, or the length and
            // identifier values come out wrong.
            stream.BC = ABB.B;


            try
            {

                for (; ; )
                {

                    // A length below 8 cannot even cover the header, so it ends the walk; skipping
                    // a negative amount would move backwards.
                    ushort opcodeLen = (ushort)stream.DC(); // 2 bytes
                    StructuredFieldId opcode = (StructuredFieldId)stream.FC();          // 4 bytes
                    short datalen = stream.DC(); // 2 bytes
                    if (opcodeLen < 8)
                    {
                        break;
                    }
                    if (opcode == StructuredFieldId.BeginImage)
                    {
                        num++;
                        stream.OB((long)(opcodeLen - 8), RDB.Current);
                    }
                    else
                    {
                        long position = stream.OB((long)(opcodeLen - 8), RDB.Current);
                    }
                }
            }
            catch (System.Exception)
            {
                // EndOfStreamException is normal, just means we hit the end of the file.
            }

            return num;
        }


        /// <summary>
        /// Decodes the raster rows of one page, choosing the decoder method from the type code
        /// VB.D.F that IocaFormat.NT parsed in RP. Types 128, 129, 130 and 1 use GWB methods L, P,
        /// M and O respectively. Every other code raises IMG_ERR_BADFILETYPE with a message, and
        /// the 'break' after each ThrowError only matters if ThrowError returns.
        /// </summary>
        public override void TP(ImGearRasterPage page, VDB stream, IY info)
        {
            OJB pageInfo = (OJB)info;


            switch (pageInfo.VB.D.F)
            {
                case 128:
                    {
                        // The first GWB argument is an inversion flag taken from the header's
                        // Polarity. The OJB constructor sets Polarity to 0, so this flag is false
                        // unless something else sets Polarity to 1.
                        GWB decoder = new GWB(pageInfo.D.Polarity == 1, false);
                        // Moves back four bytes from where the stream stands, so the source built
                        // next starts reading there. DataLength limits how many bytes the source
                        // may consume.
                        long position = stream.OB(-4L, RDB.Current);

                        HJB source = new HJB(stream.FB, stream.BC, false, 65535, pageInfo.D.DataLength);
                        decoder.L(source, 0, page.DIB, pageInfo.D.Height, 0, false, false, false);

                        return;
                    }
                case 129:
                    {
                        GWB decoder2 = new GWB(pageInfo.D.Polarity == 1, false);
                        long position2 = stream.OB(-4L, RDB.Current);

                        HJB source2 = new HJB(stream.FB, stream.BC, false, 65535, pageInfo.D.DataLength);
                        decoder2.P(source2, 0, page.DIB, pageInfo.D.Height, 0);
                        return;
                    }
                case 130:
                    {
                        // Unlike the other supported types, this one takes its inversion flag from
                        // VB.D.K: a value of 1 gives false and any other value gives true.
                        GWB decoder3 = new GWB((pageInfo.VB.D.K == 1) ? false : true, false);
                        stream.OB(-4L, RDB.Current);

                        HJB source3 = new HJB(stream.FB, stream.BC, false, 65535, pageInfo.D.DataLength);
                        decoder3.M(source3, 0, page.DIB, pageInfo.D.Height, 0);
                        return;
                    }
                case 131:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "Direct color (24bpp) PICT images are not supported.");
                    break;
                case 1:
                    {
                        GWB decoder4 = new GWB(pageInfo.D.Polarity == 1, false);
                        long position3 = stream.OB(-4L, RDB.Current);

                        HJB source4 = new HJB(stream.FB, stream.BC, false, 65535, pageInfo.D.DataLength);
                        decoder4.O(source4, 0, page.DIB, pageInfo.D.Height, 0);
                        return;
                    }
                case 3:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "Direct color (16bpp) PICT images are not supported.");
                    break;
                case 6:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "Direct color (32bpp) PICT images are not supported.");
                    break;
                case 8:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "JPEG PICT images are not supported.");
                    break;
                case 10:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "Group IV PICT images are not supported.");
                    break;
                case 11:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "\'Mixed\' PICT images are not supported.");
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, "Unrecognized PICT image type specified.");
                    break;
            }
        }



        /// <summary>
        /// Answers whether the stream holds any image by rewinding to offset 0 and walking the
        /// fields. It returns true at the first BeginImage or ImagePictureData field, and false at
        /// a header length below 8, at the end of data, or on any exception.
        /// </summary>
        internal bool ContainsImage(VDB stream)
        {
            // The rewind is needed because JP calls this after its own 5-byte read has already
            // moved the position.
            stream.OB(0L, RDB.Begin);


            stream.BC = ABB.B;
            try
            {
                for (; ; )
                {

                    ushort opcodeLen = (ushort)stream.DC(); // 2 bytes
                    StructuredFieldId opcode = (StructuredFieldId)stream.FC();          // 4 bytes
                    short datalen = stream.DC(); // 2 bytes

                    if (opcodeLen < 8)
                    {
                        break;
                    }
                    switch (opcode)
                    {
                        case StructuredFieldId.BeginImage:
                        case StructuredFieldId.ImagePictureData:
                            return true;
                    }
                    long position = stream.OB((long)(opcodeLen - 8), RDB.Current);
                }
            }
            catch (System.Exception)
            {
                // Consume any type of exception -- we are only interested in
                // identifying the format
            }
            return false;
        }


        /// <summary>
        /// Builds the page list. PJB.P records the offset of every BeginImage field and rewinds the
        /// stream, then PJB.Q attaches an empty metadata tree. The 'flag' and 'options' arguments
        /// are not used.
        /// </summary>
        public override KY CQ(VDB stream, bool flag, BY options)
        {
            PJB pageList = new PJB();
            pageList.P(stream);
            pageList.Q();
            return pageList;
        }


        /// <summary>
        /// Maps the descriptor's unit byte back to resolution units, mirroring the values
        /// WriteBeginFields writes: 0 gives TEN_INCHES, 1 gives TEN_CENTIMETERS, and anything else,
        /// including the writer's 2, gives NO_ABS.
        /// </summary>
        private ImGearResolutionUnits ToResolutionUnits(byte unitBase)
        {
            ImGearResolutionUnits newUnits = ImGearResolutionUnits.NO_ABS;

            switch (unitBase)
            {
                case 0:
                    newUnits = ImGearResolutionUnits.TEN_INCHES;
                    break;
                case 1:
                    newUnits = ImGearResolutionUnits.TEN_CENTIMETERS;
                    break;
                default:
                    newUnits = ImGearResolutionUnits.NO_ABS;
                    break;
            }
            return newUnits;
        }


        /// <summary>
        /// Builds an OJB for one page by walking the fields from offset 0 until the
        /// ImagePictureData field that belongs to pageIndex. It then lets IocaFormat.NT parse the
        /// start of that data. Every ImageDataDescriptor met on the way overwrites the header, so
        /// the last one before the chosen picture data wins. A bad field length throws
        /// InvalidDataException.
        /// </summary>
        public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options)
        {
            // Index of the current image: it starts at -1 and each BeginImage adds one. For
            // example, picture data after the third BeginImage has opNum 2 and matches pageIndex
            // 2.
            int opNum = -1;

            stream.BC = ABB.B;
            OJB retVal = new OJB();

            stream.OB(0L, RDB.Begin);
            bool flag = true;
            do
            {
                ushort opcodeLen = (ushort)stream.DC(); // 2 bytes
                StructuredFieldId opcode = (StructuredFieldId)stream.FC();          // 4 bytes
                short datalen = stream.DC(); // 2 bytes
                // A field must cover its own header, and a descriptor must also cover its 9-byte body.
                if (opcodeLen < 8 || (opcode == StructuredFieldId.ImageDataDescriptor && opcodeLen < 17))
                {
                    throw new System.IO.InvalidDataException();
                }
                if (opcode != StructuredFieldId.ImageDataDescriptor)
                {
                    if (opcode != StructuredFieldId.BeginImage)
                    {
                        if (opcode == StructuredFieldId.ImagePictureData)
                        {
                            // For page 0, the first ImagePictureData field is taken even if no
                            // BeginImage came before it, because the test below accepts pageIndex
                            // 0 whatever opNum is.
                            if (pageIndex == 0)
                            {
                                retVal.D.DataLength = (ushort)(opcodeLen - 8);
                            }
                            // When the data matches, the stream is deliberately not skipped
                            // forward. It stays at the first payload byte, where IocaFormat.NT
                            // starts reading after the loop ends.
                            if (pageIndex == 0 || pageIndex == opNum)
                            {
                                retVal.D.DataLength = (ushort)(opcodeLen - 8);
                                flag = false;
                            }
                            else if (opNum < pageIndex)
                            {
                                stream.OB((long)(opcodeLen - 8), RDB.Current);
                            }

                            // In a do-while, 'continue' jumps to the 'while (flag)' test, so
                            // clearing flag above ends the loop right here.
                            continue;
                        }
                    }
                    else
                    {
                        opNum++;
                        stream.OB((long)(opcodeLen - 8), RDB.Current);
                        continue;
                    }
                    stream.OB((long)(opcodeLen - 8), RDB.Current);
                    continue;
                }

                // Reads the 9-byte body in the same order WriteBeginFields writes it: unit byte, X
                // and Y resolution, width, height. The 17-byte minimum checked above guarantees
                // the header plus this body is present.
                retVal.D.UnitBase = stream.LB(); // 1 byte
                retVal.D.XResolution = stream.DC(); // 2 bytes
                retVal.D.YResolution = stream.DC(); // 2 bytes
                retVal.D.Width = stream.DC(); // 2 bytes
                retVal.D.Height = stream.DC(); // 2 bytes

                // The resolution is stored as a fraction with denominator 1, in the units chosen
                // by the unit byte. For example, unit byte 0 with XResolution 3000 gives 3000 per
                // TEN_INCHES.
                retVal.D.Resolution.XNumerator = retVal.D.XResolution;
                retVal.D.Resolution.XDenominator = 1;

                retVal.D.Resolution.YNumerator = retVal.D.YResolution;
                retVal.D.Resolution.YDenominator = 1;

                retVal.D.Resolution.Units = this.ToResolutionUnits(retVal.D.UnitBase);
                long position;
                // Skips any descriptor bytes past the 9 just read, for example 3 extra bytes when
                // the field length is 20.
                position = stream.OB((long)(opcodeLen - 17), RDB.Current);
            }
            while (flag);
            // IocaFormat.NT parses the start of the picture data. Its width and height replace the ones
            // from the descriptor.
            long startPosition = stream.GB;
            retVal.VB = IocaFormat.NT(stream);
            retVal.D.Width = retVal.VB.D.D;
            retVal.D.Height = retVal.VB.D.E;
            long endPosition = stream.GB;
            // Removes the bytes IocaFormat.NT consumed from the remaining data length. For example, 1000
            // bytes with 20 consumed leaves 980. If nothing would remain, the length that IocaFormat.NT
            // reported is used instead.
            if (retVal.D.DataLength - (endPosition - startPosition) > 0L)
            {
                retVal.D.DataLength = (ushort)(retVal.D.DataLength - (endPosition - startPosition));
            }
            else
            {
                retVal.D.DataLength = retVal.VB.D.J;
            }
            // The page always gets a two-entry palette: entry 0 is black (0,0,0) and entry 1 is
            // white (255,255,255).
            retVal.CL = new ImGearRGBQuad[2];
            retVal.CL[0].Red = (retVal.CL[0].Green = (retVal.CL[0].Blue = 0));
            retVal.CL[1].Red = (retVal.CL[1].Green = (retVal.CL[1].Blue = byte.MaxValue));

            retVal.CL[0].Reserved = (retVal.CL[1].Reserved = 0);

            // Metadata leaves use IDs 1001 to 1009, in this order: parsed width, parsed height,
            // VB.D.I, X and Y resolution, VB.D.H, the unit byte, the type code F and VB.D.K.
            if (readMetadata)
            {
                retVal.AL = new ImGearMetadataTree(ImGearMetadataFormats.IMG_META_PICT, 6);
                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1001, retVal.VB.D.D, ImGearNativeDataTypes.IMG_TYPE_I4, false));
                int heightIndex = retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1002, retVal.VB.D.E, ImGearNativeDataTypes.IMG_TYPE_I4, false));

                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1003, retVal.VB.D.I, ImGearNativeDataTypes.IMG_TYPE_I4, false));
                int resolutionIndex = retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1004, retVal.D.XResolution, ImGearNativeDataTypes.IMG_TYPE_I4, false));
                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1005, retVal.D.YResolution, ImGearNativeDataTypes.IMG_TYPE_I4, false));

                int entryIndex = retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1006, retVal.VB.D.H, ImGearNativeDataTypes.IMG_TYPE_I2, false));
                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1007, retVal.D.UnitBase, ImGearNativeDataTypes.IMG_TYPE_I2, false));

                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1008, retVal.VB.D.F, ImGearNativeDataTypes.IMG_TYPE_I2, false));
                retVal.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IMG_META_PICT, 1009, retVal.VB.D.K, ImGearNativeDataTypes.IMG_TYPE_I4, false));
            }

            return retVal;
        }


        /// <summary>
        /// Offers the one-bit black color space IMG_CLR_BLACK1 as the only target, so GZ.U builds a
        /// converter that reduces the page to one bit per pixel for saving.
        /// </summary>
        public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
        {
            ArrayList arrayList = new ArrayList();
            int index = arrayList.Add(new EZ(ImGearColorSpaceIDs.IMG_CLR_BLACK1, 1, 0, null));
            return GZ.U(page, arrayList, saveOptions, flag);
        }


        /// <summary>
        /// Detection test. The stream must have 5 bytes; bytes 2 to 4, the first three bytes of the
        /// first field's identifier right after its 2-byte length, must match one of three accepted
        /// prefixes; and ContainsImage must then find an image field.
        /// </summary>
        public override bool JP(VDB stream)
        {
            if (!stream.KB(5L))
            {
                return false;
            }
            byte[] tmp = stream.LC(5);
            // Each parenthesised group is true when the bytes differ from one accepted prefix, so
            // the && chain rejects only when all three differ. ContainsImage runs only when a
            // prefix matched.
            if (((tmp[2] != 0xD3 || tmp[3] != 0xA6 || tmp[4] != 0xFB) && (tmp[2] != 0xD3 || tmp[3] != 0xA8 || tmp[4] != 0xA8) && (tmp[2] != 0xD3 || tmp[3] != 0xA8 || tmp[4] != 0xDF)) || !ContainsImage(stream))
            {
                return false;
            }
            return true;
        }


        public override BY PP()
        {
            return new QJB();
        }


        /// <summary>
        /// Creates the empty raster page that TP fills, sized from the width and height
        /// IocaFormat.NT reported. It uses one sample per pixel and attaches the resolution and
        /// metadata collected in RP.
        /// </summary>
        public override ImGearRasterPage UP(IY info)
        {
            OJB pageInfo = (OJB)info;

            int[] samplesPerPixel = new int[] { 1 };
            ImGearRasterPage tmpRasterPage = new ImGearRasterPage(
                pageInfo.D.Width, // width
                pageInfo.D.Height, // height
                new ImGearColorSpace( ImGearColorSpaceIDs.IMG_CLR_RGB ),       // ImGearColorSpace
                samplesPerPixel,                                   // samples per pixel
                false
                );
            tmpRasterPage.DIB.ImageResolution = (IImGearResolution)pageInfo.D.Resolution;
            tmpRasterPage.Metadata.Child = info.AL;

            return tmpRasterPage;
        }


        /// <summary>
        /// Prepares an existing document for appending a page. It walks the fields from the start
        /// until it reaches a field whose identifier equals StructuredFieldId.EndDocument, and
        /// leaves the position at the start of that field's header so the new fields overwrite it.
        /// It returns false for an empty stream, or when no such field is found before KB fails for
        /// the next 8-byte header.
        /// </summary>
        private bool PrepareAppend(VDB stream)
        {
            // After seeking to the end, GB is the stream length, so 0 means there is nothing to
            // append to.
            long endPosition = stream.OB(0L, RDB.End);
            if (stream.GB == 0L)
            {
                return false;
            }
            long startPosition = stream.OB(0L, RDB.Begin);
            uint num = 0u;
            while (stream.KB(stream.GB + 8L) && num != 3551111168u)
            {

                ushort opcodeLen = (ushort)stream.DC(); // 2 bytes
                num = (uint)stream.FC();      // 4 bytes
                short datalen = stream.DC(); // 2 bytes
                if (num == 3551111168u)
                {
                    // Moves back over the 8-byte header just read, so the loop ends positioned at
                    // the start of the EndDocument field.
                    stream.OB(-8L, RDB.Current);
                }
                else
                {
                    long position = stream.OB((long)(opcodeLen - 8), RDB.Current);
                }
            }
            if (num != 3551111168u)
            {
                return false;
            }
            // Overwrites the 8 bytes at offset 8, the first 8 bytes of the document name in the
            // BeginDocument field, with 0xFF, as WriteBeginFields writes them when it creates a
            // document. The position is then restored to the EndDocument field.
            byte[] blankName = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                blankName[i] = byte.MaxValue;
            }
            long currentPosition = stream.GB;
            long namePosition = stream.OB(8L, RDB.Begin);
            stream.IB(blankName);
            stream.OB(currentPosition, RDB.Begin);
            return true;
        }


        /// <summary>
        /// Saves one page. It gets a one-bit converter through GQ, chooses where to start writing,
        /// writes the begin fields, encodes the rows with the encoder for the requested
        /// compression, and closes with the end fields. Only NONE, AUTO, CCITT_G3 and DEFLATE have
        /// an encoding branch.
        /// </summary>
        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions saveOptions, BY options)
        {
            stream.BC = ABB.B;
            QJB fileOptions = (QJB)options;
            using (XY converter = base.GQ(page, options, compression, saveOptions))
            {
                if (converter == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_COMPRESSION_NOT_SUPPORTED, string.Empty, 6, (int)compression);
                }
                // JP leaves the position where its reads stopped, so a stream that is no
                // recognised document is written from 0; PrepareAppend finds its own way to the end.
                if (mode != ImGearSavingModes.IMG_SAVEMODE_CREATE && !(JP(stream) && PrepareAppend(stream)))
                {
                    long position = stream.OB(0L, RDB.Begin);
                }
                // WriteBeginFields writes the BeginDocument field only when the position is 0. A
                // fresh or rewound stream gets a new document header, while an append continues
                // inside the existing document.
                WriteBeginFields(page, stream, fileOptions, converter, compression);
                switch (compression)
                {
                    case ImGearCompressions.NONE:
                    case ImGearCompressions.AUTO:
                        {
                            // Each branch follows the same order: create the output, call Q on the
                            // encoder, call S for every row with a flag that is true only on the
                            // last row, then call R and finally output.NC(true). Skipping R or NC
                            // can leave encoded bytes unwritten.
                            HJB output = new HJB(stream.FB, stream.BC, false, 8153, page, stream, compression);
                            IWB encoder = new MWB(output, false, false, page.DIB.Width, ZZ.NCB, false, false);
                            encoder.Q();
                            for (int i = 0; i < page.DIB.Height; i++)
                            {
                                // A null row from the converter is replaced by GDB.M(width), so
                                // the encoder always receives a full-width row.
                                int[] scanline = (int[])converter.K(page.DIB, i, converter).Content;
                                if (scanline == null)
                                {
                                    scanline = GDB.M(page.DIB.Width);
                                }

                                encoder.S(stream, scanline, page.DIB.Width, i == page.DIB.Height - 1);
                            }
                            encoder.R(true);
                            output.NC(true);
                            break;
                        }
                    case ImGearCompressions.CCITT_G3:
                        {
                            HJB output = new HJB(stream.FB, stream.BC, false, 8153, page, stream, compression);
                            IWB encoder = new JWB(output, false, false, page.DIB.Width);
                            encoder.Q();
                            for (int i = 0; i < page.DIB.Height; i++)
                            {
                                ImGearArrayRef currScanline = converter.K(page.DIB, i, converter);
                                int[] scanline = (int[])currScanline.Content;
                                if (scanline == null)
                                {
                                    scanline = GDB.M(page.DIB.Width);
                                }
                                encoder.S(stream, scanline, page.DIB.Width, i == page.DIB.Height - 1);
                            }
                            encoder.R();
                            output.NC(true);
                            break;
                        }
                    case ImGearCompressions.DEFLATE:
                        {
                            // DEFLATE uses IocaFormat.MT() as the output size limit, where the
                            // other branches pass 8153.
                            HJB output = new HJB(stream.FB, stream.BC, false, IocaFormat.MT(), page, stream, compression);
                            IWB encoder = new KWB(output, false, false, page.DIB.Width);
                            encoder.Q();
                            for (int i = 0; i < page.DIB.Height; i++)
                            {
                                int[] scanline = (int[])converter.K(page.DIB, i, converter).Content;
                                if (scanline == null)
                                {
                                    scanline = GDB.M(page.DIB.Width);
                                }
                                encoder.S(stream, scanline, page.DIB.Width, i == page.DIB.Height - 1);
                            }
                            encoder.R();
                            output.NC(true);
                            break;
                        }
                }
                // The end fields are written after the encoding switch, in every case.
                WriteEndFields(stream);
            }
        }

        /// <summary>
        /// Writes the fields that end the image, the page and the document.
        /// </summary>
        /// <param name="stream"></param>
        private void WriteEndFields(VDB stream)
        {
            // EndImage and EndPage have no body, so each length is just the 8-byte header.
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.EndImage);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.EndPage);
            stream.IB((ushort)0);
            // 16 = 8-byte header + the 8 padding bytes written at the end of this method.
            ushort length = 16;
            stream.IB(length);
            stream.IB((uint)StructuredFieldId.EndDocument);
            stream.IB((ushort)0);
            byte[] padding = new byte[8];
            RAB.O(padding, byte.MaxValue);
            stream.IB(padding);
        }


        /// <summary>
        /// Writes every field from the document start up to the image data. It writes BeginDocument
        /// only at offset 0, then BeginPage, the active environment group with the PageDescriptor,
        /// BeginImage, and the object environment group with the area descriptor, area position and
        /// ImageDataDescriptor. Each length written is 8 header bytes plus the body that follows
        /// it.
        /// </summary>
        private void WriteBeginFields(ImGearRasterPage page, VDB stream, QJB fileOptions, XY converter, ImGearCompressions compression)
        {



            ImGearResolution resolution;
            byte unitBase;
            ushort unitsPerBase;
            byte[] xExtent;
            byte[] yExtent;
            byte[] zeroes;
            if (stream.GB == 0L)
            {
                // 29 = 8-byte header + 10-byte name + 6-byte triplet + 5-byte triplet.
                ushort headerLength = 29;
                stream.IB(headerLength);
                stream.IB((uint)StructuredFieldId.BeginDocument);
                stream.IB((ushort)0);
                // The name is eight 0xFF bytes followed by two zero bytes. PrepareAppend later
                // rewrites those eight 0xFF bytes at offset 8.
                byte[] documentName = new byte[10];
                documentName[0] = (documentName[1] = (documentName[2] = (documentName[3] = (documentName[4] = (documentName[5] = (documentName[6] = (documentName[7] = byte.MaxValue)))))));
                documentName[8] = (documentName[9] = 0);
                stream.IB(documentName);
                stream.IB(CharacterSetTriplet);
                stream.IB(InterchangeSetTriplet);
            }
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.BeginPage);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.BeginActiveEnvironmentGroup);
            stream.IB((ushort)0);
            // 23 = 8-byte header + 2 unit bytes + two 2-byte units-per-base values + two 3-byte
            // extents + 3 zero bytes.
            stream.IB((ushort)23);
            stream.IB((uint)StructuredFieldId.PageDescriptor);
            stream.IB((ushort)0);
            resolution = (ImGearResolution)page.DIB.ImageResolution;
            // Metric units are converted to TEN_CENTIMETERS with unit byte 1, and inch units to
            // TEN_INCHES with unit byte 0. Any other unit keeps its numbers and gets unit byte 2,
            // which ToResolutionUnits reads back as NO_ABS.
            if (resolution.Units == ImGearResolutionUnits.CENTIMETERS || resolution.Units == ImGearResolutionUnits.TEN_CENTIMETERS || resolution.Units == ImGearResolutionUnits.METERS)
            {
                unitBase = 1;
                resolution.ConvertUnits(ImGearResolutionUnits.TEN_CENTIMETERS);
            }
            else if (resolution.Units == ImGearResolutionUnits.INCHES || resolution.Units == ImGearResolutionUnits.TEN_INCHES)
            {
                unitBase = 0;
                resolution.ConvertUnits(ImGearResolutionUnits.TEN_INCHES);
            }
            else
            {
                unitBase = 2;
            }
            stream.IB(unitBase);
            stream.IB(unitBase);
            unitsPerBase = 14400;
            stream.IB(unitsPerBase);
            stream.IB(unitsPerBase);
            // The extent is the page size in 14400ths of the unit base. For example, width 2400 at
            // XNumerator 3000 gives 14400 * 2400 / 3000 = 11520. A zero numerator is treated as 1
            // to avoid dividing by zero.
            long width = unitsPerBase * page.DIB.Width / ((resolution.XNumerator == 0) ? 1 : resolution.XNumerator);
            xExtent = new byte[4];
            CBB.O((uint)width, xExtent, 0, ABB.B);
            // CBB.O writes the value into four bytes using the stream's byte order, and only three
            // of them are written, starting at index 1.
            stream.IB(xExtent, 1, 3);
            long height = unitsPerBase * page.DIB.Height / ((resolution.YNumerator == 0) ? 1 : resolution.YNumerator);
            yExtent = new byte[4];
            CBB.O((uint)height, yExtent, 0, ABB.B);
            stream.IB(yExtent, 1, 3);
            zeroes = new byte[3];
            stream.IB(zeroes);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.EndActiveEnvironmentGroup);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.BeginImage);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.BeginObjectEnvironmentGroup);
            stream.IB((ushort)0);
            // 28 = 8-byte header + 3-byte position triplet + 2 bytes + 2 unit bytes + two 2-byte
            // units-per-base values + the 9-byte size triplet with its two extents.
            stream.IB((ushort)28);
            stream.IB((uint)StructuredFieldId.ObjectAreaDescriptor);
            stream.IB((ushort)0);
            stream.IB(DescriptorPositionTriplet);
            stream.IB((ushort)2123);
            stream.IB(unitBase);
            stream.IB(unitBase);
            stream.IB(unitsPerBase);
            stream.IB(unitsPerBase);
            stream.IB(ObjectAreaSizeTriplet);
            stream.IB(xExtent, 1, 3);
            stream.IB(yExtent, 1, 3);
            // 32 = 8-byte header + 2 single bytes + two groups of 11 bytes each (two 3-byte zero
            // runs, two 2-byte values and one byte).
            stream.IB((ushort)32);
            stream.IB((uint)StructuredFieldId.ObjectAreaPosition);
            stream.IB((ushort)0);
            stream.IB((byte)1);
            stream.IB((byte)23);
            stream.IB(zeroes);
            stream.IB(zeroes);
            stream.IB((ushort)0);
            stream.IB((ushort)0x2D00);
            stream.IB((byte)0);
            stream.IB(zeroes);
            stream.IB(zeroes);
            stream.IB((ushort)0);
            stream.IB((ushort)0x2D00);
            stream.IB((byte)1);
            // 17 = 8-byte header + the 9-byte body that RP reads back: unit byte, two resolutions,
            // width and height. The resolution values are written after the unit conversion above.
            stream.IB((ushort)17);
            stream.IB((uint)StructuredFieldId.ImageDataDescriptor);
            stream.IB((ushort)0);
            stream.IB(unitBase);
            stream.IB((ushort)resolution.XNumerator);
            stream.IB((ushort)resolution.YNumerator);
            stream.IB((ushort)page.DIB.Width);
            stream.IB((ushort)page.DIB.Height);
            stream.IB((ushort)8);
            stream.IB((uint)StructuredFieldId.EndObjectEnvironmentGroup);
            stream.IB((ushort)0);
        }


        /// <summary>
        /// Page information passed from RP to TP and UP. D holds the header values read from the
        /// fields, and VB holds the result of IocaFormat.NT, which supplies the type code, the
        /// final dimensions and the compression.
        /// </summary>
        public class OJB : IY
        {
		    public ImageHeader D;
            public IocaFormat.JJB VB;
            
            public OJB()
		    {
                D.Polarity = 0;
		    }

            /// <summary>
            /// The compression reported for the page comes from VB, so it is meaningful only after
            /// RP has assigned VB.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return VB.ZK;
                }
            }
        }


        /// <summary>
        /// Page list returned by CQ. It stores the offset of each image and a metadata tree.
        /// </summary>
        public class PJB : KY
        {



            public PJB()
			{
			}

            /// <summary>
            /// Records, for each BeginImage field, the stream position just after its 8-byte
            /// header, then rewinds to offset 0. A header length below 8 stops the walk, and so
            /// does EndOfStreamException. Any other exception, unlike in WO and ContainsImage,
            /// passes to the caller.
            /// </summary>
            public void P(VDB stream)
			{
                ArrayList arrayList = new ArrayList();
                long position;
                position = stream.OB(0L, RDB.Begin);
                stream.BC = ABB.B;
                try
                {
                    for (; ; )
                    {
                        ushort opcodeLen = (ushort)stream.DC(); // 2 bytes
                        StructuredFieldId opcode = (StructuredFieldId)stream.FC();          // 4 bytes
                        short datalen = stream.DC(); // 2 bytes

                        if (opcodeLen < 8)
                        {
                            break;
                        }
                        if (opcode == StructuredFieldId.BeginImage)
                        {
                            // GB is read after the header, so each stored offset points 8 bytes
                            // into the BeginImage field. The position is cast to int when stored.
                            int index = arrayList.Add((int)stream.GB);
                            position = stream.OB((long)(opcodeLen - 8), RDB.Current);
                        }
                        else
                        {
                            position = stream.OB((long)(opcodeLen - 8), RDB.Current);
                        }
                    }
                }
                catch (System.IO.EndOfStreamException)
                {
                    // Consume Error
                }

                // Copies the collected offsets into the pageOffsets array, keeping the order of
                // the images in the file.
                pageOffsets = new int[arrayList.Count];
                for (int i = 0; i < arrayList.Count; i++)
                {
                    pageOffsets[i] = (int)arrayList[i];
                }
                position = stream.OB(0L, RDB.Begin);
			}

            /// <summary>
            /// Gives the page list an empty metadata tree in the same format as the per-page
            /// metadata from RP.
            /// </summary>
            public void Q()
			{
                base.pageMetadata = new ImGearMetadataTree(ImGearMetadataFormats.IMG_META_PICT, 6);
			}
		}


        /// <summary>
        /// Options type returned by PP. EQ casts its options argument to this type.
        /// </summary>
        public class QJB : BY
        {
		    /// <summary> Constructor
            /// </summary>
            public QJB()
			{
			}
		}



        /// <summary>
        /// Identifiers compared against the 4-byte value read from each field header and written by
        /// WriteBeginFields and WriteEndFields. PrepareAppend compares against the EndDocument
        /// value as a raw uint.
        /// </summary>
        internal enum StructuredFieldId : uint
        {
		    BeginOverlay = 3551059712u,
		    EndOverlay = 3551125248u,
		    BeginImage = 3551066880u,
		    EndImage = 3551132416u,
		    ImageDataDescriptor = 3550935808u,
		    BeginDocument = 3551045632u,
		    EndDocument = 3551111168u,
		    BeginPage = 3551047424u,
		    EndPage = 3551112960u,
		    BeginActiveEnvironmentGroup = 3551054080u,
		    EndActiveEnvironmentGroup = 3551119616u,
		    ImagePictureData = 3555654400u,
		    PageDescriptor = 3550916352u,
		    PresentationTextDescriptor = 3551632128u,
		    BeginObjectEnvironmentGroup = 3551053568u,
		    EndObjectEnvironmentGroup = 3551119104u,
		    ObjectAreaDescriptor = 3550898944u,
		    ObjectAreaPosition = 3551292160u,
		    BeginPresentationText = 3551042304u,
		    PresentationTextData = 3555629824u,
		    MapCodedFont = 3551234560u,
		    Unknown = 201491456u
        }


        /// <summary>
        /// The same field identifiers under the short names the label-document filter (LabelDocumentFormat) uses.
        /// </summary>
        internal enum MJB : uint
        {
            A = StructuredFieldId.BeginOverlay,
            B = StructuredFieldId.EndOverlay,
            C = StructuredFieldId.BeginImage,
            D = StructuredFieldId.EndImage,
            E = StructuredFieldId.ImageDataDescriptor,
            F = StructuredFieldId.BeginDocument,
            G = StructuredFieldId.EndDocument,
            H = StructuredFieldId.BeginPage,
            I = StructuredFieldId.EndPage,
            J = StructuredFieldId.BeginActiveEnvironmentGroup,
            K = StructuredFieldId.EndActiveEnvironmentGroup,
            L = StructuredFieldId.ImagePictureData,
            M = StructuredFieldId.PageDescriptor,
            N = StructuredFieldId.PresentationTextDescriptor,
            O = StructuredFieldId.BeginObjectEnvironmentGroup,
            P = StructuredFieldId.EndObjectEnvironmentGroup,
            Q = StructuredFieldId.ObjectAreaDescriptor,
            R = StructuredFieldId.ObjectAreaPosition,
            S = StructuredFieldId.BeginPresentationText,
            T = StructuredFieldId.PresentationTextData,
            U = StructuredFieldId.MapCodedFont,
            V = StructuredFieldId.Unknown
        }


        /// <summary>
        /// Header values for one page. RP fills it from the ImageDataDescriptor and the picture
        /// data, and TP and UP read it.
        /// </summary>
        internal struct ImageHeader
        {
            /// <summary>
            /// The unit byte from the descriptor: 0 and 1 map to tens of inches and tens of
            /// centimeters, and other values map to NO_ABS.
            /// </summary>
            public byte UnitBase;

            public short XResolution;

            public short YResolution;

            public short Width;

            public short Height;

            /// <summary>
            /// Number of picture-data bytes left for the decoder. It starts as the field length
            /// minus 8, and RP reduces it by what IocaFormat.NT consumed.
            /// </summary>
            public ushort DataLength;

            /// <summary>
            /// A value of 1 sets the inversion flag of the decoders for types 128, 129 and 1.
            /// </summary>
            public byte Polarity;

            public ImGearResolution Resolution;
        }
    }
}
