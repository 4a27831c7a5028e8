/*
 * Reads and writes a multi-page container in which a signature and a 1024-entry offset table sit
 * at the start of the stream and each offset points to a page stored in PCX form. The page count
 * and header come from reading table entries until the first zero. Saving rewrites the whole table
 * before handing the page to PcxFormat, and in APPEND mode it first copies the existing entries
 * and adds one for the new page. Reading a page locates its offset in the table and delegates
 * decoding to a PcxFormat instance kept in PageInfo, which TP and UP later reuse.
 */
namespace A
{
    using System;
    using System.IO;
    using ImageGear.Core;
    using ImageGear.Formats;

    internal class DcxFormat : LY
    {
        private const uint DcxSignature = 987654321u;

        private const int MaxPages = 1024;

        private const int FirstPageOffset = 4100;

        public DcxFormat()
        {
            this.Initialize();
        }

        public override XY GQ(ImGearRasterPage page, BY formatOptions, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
        {
            return new PcxFormat().GQ(page, formatOptions, compression, saveOptions, flag);
        }

        private void Initialize()
        {
            this.A = ImGearFormats.DCX;
            B = MOB.B(904);
            C = MOB.B(911);
            D = MOB.B(952);
        }

        public override KY CQ(VDB stream, bool flag, BY formatOptions)
        {
            DcxFormat.HeaderInfo info = new DcxFormat.HeaderInfo();
            info.Load(stream);
            return info;
        }

        public override BY PP()
        {
            return new DcxFormat.EHB();
        }

        /// <summary>
        /// Counts table entries from stream offset 4 up to the first zero, capped at 1024. A table
        /// whose first entry is zero still reports one page, so the result is never below 1.
        /// </summary>
        public override int WO(VDB stream, BY formatOptions)
        {
            int result = 0;
            stream.OB(4, RDB.B);

            for (int i = 0; i < 1024; i++)
            {
                if ((uint)stream.FC() == 0u)
                {
                    break;
                }
                result++;
            }
            if (result == 0)
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Every one of the 1024 slots is rewritten, so unused slots must be zeroed first to avoid
        /// leaving stale offsets.
        /// </summary>
        private void WriteHeader(ImGearRasterPage page, VDB stream, ImGearSavingModes savingMode)
        {
            DcxFormat.PageInfo header = new DcxFormat.PageInfo();
            int i;
            for (i = 0; i < 1024; i++)
            {
                header.Offsets[i] = 0;
            }
            i = 0;
            // Only an existing stream that passes the signature check in JP contributes entries;
            // otherwise i stays 0 and the table is treated as new.
            if (savingMode == ImGearSavingModes.APPEND)
            {
                if (this.JP(stream))
                {
                    try
                    {
                        i = 0;
                        while (i < 1024)
                        {
                            header.Offsets[i] = (uint)stream.FC();
                            if (header.Offsets[i] == 0u)
                            {
                                break;
                            }
                            i++;
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        ImGearWarning.D(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, MOB.B(963));
                    }
                }
            }
            header.Signature = 987654321u;
            // When not appending, i is always 0 here, so a non-append save always writes a
            // one-page table pointing at 4100.
            if (i == 0)
            {
                header.PageCount = 1;
                header.Offsets[0] = 4100;
            }
            else if (savingMode == ImGearSavingModes.APPEND)
            {
                header.PageCount = i + 1;
                stream.OB(0, RDB.C);
                header.Offsets[i] = (uint)stream.GB;
            }
            stream.OB(0, RDB.Begin);
            stream.IB((int)header.Signature);
            i = 0;
            while (i < 1024)
            {
                stream.IB(header.Offsets[i]);
                i++;
            }
            // After the table is rewritten, the position is moved again with OB(0, RDB.C) so the
            // PCX data that follows lands at the offset just recorded in the table.
            if (savingMode == ImGearSavingModes.APPEND)
            {
                stream.OB(0, RDB.C);
            }
        }

        /// <summary>
        /// The header must be written before the PCX encoder runs, because in APPEND mode
        /// WriteHeader leaves the stream where the new page's data belongs.
        /// </summary>
        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY formatOptions)
        {
            stream.BC = default(ABB);
            this.WriteHeader(page, stream, savingMode);
            new PcxFormat().EQ(page, stream, pageIndex, compression, savingMode, saveOptions, null);
        }

        /// <summary>
        /// Builds a PageInfo whose PcxFormat and PageData are used later by TP and UP.
        /// </summary>
        public override IY RP(VDB stream, int pageIndex, bool flag, BY formatOptions)
        {
            DcxFormat.PageInfo header = new DcxFormat.PageInfo();
            stream.OB(0, RDB.Begin);
            header.Signature = (uint)stream.FC();
            header.PageCount = 0;
            int i;
            for (i = 0; i < 1024; i++)
            {
                header.Offsets[i] = 0u;
            }
            i = 0;
            while (i < 1024)
            {
                header.Offsets[i] = (uint)stream.FC();
                // Because the entry is unsigned, only a zero ends the scan.
                if (header.Offsets[i] <= 0u)
                {
                    break;
                }
                i++;
            }
            header.PageCount = i;
            while (i < 1024)
            {
                header.Offsets[i] = 0u;
                i++;
            }
            // If pageIndex is not below PageCount, PageFormat and PageData stay null, so TP, UP
            // and ZK need an index that was in range.
            if (pageIndex < header.PageCount)
            {
                stream.OB(header.Offsets[pageIndex], RDB.Begin);
                if (pageIndex >= header.PageCount - 1)
                {
                    // The position is saved and restored around OB(0, RDB.C), so the PCX reader
                    // still starts at the page offset.
                    long position = stream.GB;
                    stream.OB(0, RDB.C);
                    stream.OB(position, RDB.Begin);
                }
                PcxFormat format = new PcxFormat();
                header.PageFormat = format;
                header.PageData = format.RP(stream, pageIndex, flag, formatOptions);
            }
            return header;
        }

        /// <summary>
        /// Resets BC and checks from the start of the stream, so any previous position is ignored,
        /// and a stream that fails KB(4) is rejected without reading.
        /// </summary>
        public override bool JP(VDB stream)
        {
            stream.BC = default(ABB);
            stream.OB(0, RDB.Begin);
            if (!stream.KB(4))
            {
                return false;
            }
            return stream.FC() == 987654321u;
        }

        public override void TP(ImGearRasterPage page, VDB stream, IY pageInfo)
        {
            DcxFormat.PageInfo info = (DcxFormat.PageInfo)pageInfo;
            info.PageFormat.TP(page, stream, info.PageData);
        }

        /// <summary>
        /// CL is copied from the PCX page data so the container's PageInfo reports the same value
        /// after decoding.
        /// </summary>
        public override ImGearRasterPage UP(IY pageInfo)
        {
            DcxFormat.PageInfo info = (DcxFormat.PageInfo)pageInfo;
            ImGearRasterPage result = info.PageFormat.UP(info.PageData);
            info.CL = info.PageData.CL;
            return result;
        }

        public class EHB : BY
        {
        }

        private class PageInfo : IY
        {
            public uint Signature;

            public int PageCount;

            public PcxFormat PageFormat;

            public IY PageData;

            public uint[] Offsets = new uint[1024];

            /// <summary>
            /// Reads through PageData, so it is usable only after RP has found the page.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return this.PageData.ZK;
                }
            }
        }

        private class HeaderInfo : KY
        {
            public uint Signature;

            public uint Count;

            /// <summary>
            /// Unlike RP, entries are read as signed ints, so a negative value also ends the scan.
            /// </summary>
            public void Load(VDB stream)
            {
                stream.BC = default(ABB);
                stream.OB(0, RDB.Begin);
                this.Signature = (uint)stream.FC();
                int[] array = new int[1024];
                this.Count = 0u;
                while (this.Count < 1024u)
                {
                    array[this.Count] = stream.FC();
                    if (array[this.Count] <= 0)
                    {
                        break;
                    }
                    this.Count += 1u;
                }
                // pageOffsets holds only the entries before the terminator, while metadata leaf
                // 501 below stores the whole 1024-slot array, including the trailing zeros.
                base.pageOffsets = new int[this.Count];
                for (int i = 0; i < base.GetPageCount(); i += 1)
                {
                    base.pageOffsets[i] = array[i];
                }
                base.pageMetadata = new ImGearMetadataTree((ImGearMetadataFormats)4, 4);
                base.pageMetadata.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)4, 500, this.Signature, ImGearNativeDataTypes.UINT32, true));
                base.pageMetadata.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)4, 501, array, ImGearNativeDataTypes.UINT32, true));
            }
        }
    }
}
