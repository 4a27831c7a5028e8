/*
 * Reads DICOM data elements from a stream and writes them back out. In BGC, ReadElement reads a
 * header through ZC, AD and BD, works out where pixel data lies, picks a value parser by value
 * representation and runs it, while ReadElementHeader reads only the header and can report VR
 * mismatches. PixelDataReader serves deferred pixel data in fixed-size chunks from a recorded
 * offset. ElementWriter emits elements through SFC and back-patches each group's length once the
 * group is closed. Status field K carries each read's outcome, and values B and C end a read
 * early.
 */
using ImageGear.Core;
using ImageGear.Formats.DICOM;
using System;
using System.Collections.Generic;

namespace A
{
  internal partial class FGC : LY
  {
    internal partial class CGC
    {
      internal partial class BGC
      {
        /// <summary>
        /// Runs the header steps ZC, AD and BD in that order and checks status K after each, so no
        /// later step runs once K is B or C. U and V receive the tag and VR that were held before
        /// ZC runs.
        /// </summary>
        public NGC ReadElement(bool validate)
        {
          this.U = this.A;
          this.V = this.PC;
          this.ZC();
          if (this.K == NGC.B || this.K == NGC.C)
            return this.K;
          if (this.A == ImGearDICOMTagsIDs.NumberOfFrames && this.M == 0 && this.N)
            this.R = this.B.GB - 4L;
          this.AD(validate);
          if (this.K == NGC.B || this.K == NGC.C)
            return this.K;
          this.BD(validate);
          if (this.K == NGC.B || this.K == NGC.C)
            return this.K;
          // An Unknown VR on an element that is not an item or delimiter, with length G above BO
          // and not equal to CO, is reported only when FGC.EO is set, and the read continues
          // either way.
          if (this.PC == ImGearDICOMValueRepresentations.Unknown && this.A != ImGearDICOMTagsIDs.Item && (this.A != ImGearDICOMTagsIDs.ItemDelimitationItem && this.A != ImGearDICOMTagsIDs.SequenceDelimitationItem) && (this.G > FGC.BO && this.G != FGC.CO && FGC.EO))
            FGC.MOB(StringTable.Get(247503));
          // Pixel data decides here whether its value is loaded now or only located: a nonzero
          // offset in O defers it, as checked further down.
          if (this.A == ImGearDICOMTagsIDs.PixelData)
          {
            if (this.RC == FGC.CO)
            {
              // With RC equal to CO and M nonzero, the span is measured by skipping each block
              // whose marker FGC.POB matches, by the length FC returns, and then rewinding to
              // start so the value is read from its beginning. For example, starting at 1000 and
              // stopping at 1300 gives G = 296, and a zero span falls back to L.D.
              if (this.M != 0 && this.N)
              {
                long start = this.B.GB;
                while (FGC.POB(this.B) == -73728)
                {
                  this.B.OB((long) this.B.FC(), UDB.B);
                }
                uint length = (uint) (this.B.GB - start - 4L);
                this.B.OB(start, UDB.A);
                this.G = length > 0U ? length : this.L.D;
              }
              else
              {
                // Otherwise the value is taken to run to the end of the stream: G is the remaining
                // byte count, O and P hold its offset and size, and Q is set.
                this.G = (uint) (this.B.JB - this.B.GB);
                this.O = (uint) this.B.GB;
                this.P = this.G;
                this.Q = true;
              }
            }
            else if (this.M == 0 && this.N)
            {
              // A defined-length pixel value under M 0 and N has only its offset and size
              // recorded.
              this.O = (uint) this.B.GB;
              this.P = this.G;
            }
          }
          // The parser delegate X is chosen only when the value is to be read now, that is when O
          // is 0 or S forces it. Any VR not listed falls back to KB.
          if (this.O == 0U || this.S)
          {
            switch (PC)
            {
              case ImGearDICOMValueRepresentations.ApplicationEntity:
                this.X = new FGC.CGC.BGC.ZFC(this.LB);
                break;
              case ImGearDICOMValueRepresentations.AgeString:
                this.X = new FGC.CGC.BGC.ZFC(this.MB);
                break;
              case ImGearDICOMValueRepresentations.AttributeTag:
                this.X = new FGC.CGC.BGC.ZFC(this.NB);
                break;
              case ImGearDICOMValueRepresentations.CodeString:
                this.X = new FGC.CGC.BGC.ZFC(this.OB);
                break;
              case ImGearDICOMValueRepresentations.Date:
                this.X = new FGC.CGC.BGC.ZFC(this.PB);
                break;
              case ImGearDICOMValueRepresentations.DecimalString:
                this.X = new FGC.CGC.BGC.ZFC(this.QB);
                break;
              case ImGearDICOMValueRepresentations.DateTime:
                this.X = new FGC.CGC.BGC.ZFC(this.RB);
                break;
              case ImGearDICOMValueRepresentations.FloatingPointSingle:
                this.X = new FGC.CGC.BGC.ZFC(this.SB);
                break;
              case ImGearDICOMValueRepresentations.FloatingPointDouble:
                this.X = new FGC.CGC.BGC.ZFC(this.TB);
                break;
              case ImGearDICOMValueRepresentations.IntegerString:
                this.X = new FGC.CGC.BGC.ZFC(this.UB);
                break;
              case ImGearDICOMValueRepresentations.LongString:
                this.X = new FGC.CGC.BGC.ZFC(this.VB);
                break;
              case ImGearDICOMValueRepresentations.LongText:
                this.X = new FGC.CGC.BGC.ZFC(this.WB);
                break;
              case ImGearDICOMValueRepresentations.OtherByteString:
                this.X = new FGC.CGC.BGC.ZFC(this.XB);
                break;
              case ImGearDICOMValueRepresentations.OtherFloatString:
                this.X = new FGC.CGC.BGC.ZFC(this.YB);
                break;
              case ImGearDICOMValueRepresentations.OtherWordString:
                this.X = new FGC.CGC.BGC.ZFC(this.ZB);
                break;
              case ImGearDICOMValueRepresentations.PersonName:
                this.X = new FGC.CGC.BGC.ZFC(this.AC);
                break;
              case ImGearDICOMValueRepresentations.ShortString:
                this.X = new FGC.CGC.BGC.ZFC(this.BC);
                break;
              case ImGearDICOMValueRepresentations.SignedLong:
                this.X = new FGC.CGC.BGC.ZFC(this.CC);
                break;
              case ImGearDICOMValueRepresentations.SequenceOfItems:
                this.X = new FGC.CGC.BGC.ZFC(this.DC);
                break;
              case ImGearDICOMValueRepresentations.SignedShort:
                this.X = new FGC.CGC.BGC.ZFC(this.EC);
                break;
              case ImGearDICOMValueRepresentations.ShortText:
                this.X = new FGC.CGC.BGC.ZFC(this.FC);
                break;
              case ImGearDICOMValueRepresentations.Time:
                this.X = new FGC.CGC.BGC.ZFC(this.GC);
                break;
              case ImGearDICOMValueRepresentations.UniqueIdentifier:
                this.X = new FGC.CGC.BGC.ZFC(this.HC);
                break;
              case ImGearDICOMValueRepresentations.UnsignedLong:
                this.X = new FGC.CGC.BGC.ZFC(this.IC);
                break;
              case ImGearDICOMValueRepresentations.UnsignedShort:
                this.X = new FGC.CGC.BGC.ZFC(this.JC);
                break;
              case ImGearDICOMValueRepresentations.Unknown:
                this.X = new FGC.CGC.BGC.ZFC(this.KC);
                break;
              case ImGearDICOMValueRepresentations.UnlimitedText:
                this.X = new FGC.CGC.BGC.ZFC(this.LC);
                break;
              default:
                this.X = new FGC.CGC.BGC.ZFC(this.KB);
                break;
            }
          }
          if (this.O == 0U || this.S)
          {
            // Values of undefined length (RC equal to CO) and elements whose SC is Item are not
            // parsed here. Before parsing, B.KB checks that RC bytes fit past the current
            // position; if they do not, K becomes C and nothing is parsed.
            if (this.RC != FGC.CO && this.SC != ImGearDICOMTagsIDs.Item)
            {
              if (this.B.KB(this.B.GB + (long) this.RC))
                this.X();
              else
                this.K = NGC.C;
              if (FGC.EO)
              {
                FGC.NOB(StringTable.Get(247552));
                FGC.MOB(Convert.ToString(this.I));
              }
            }
          }
          else
          {
            // A deferred value gets a one-byte zero array in H as its placeholder, and K becomes
            // D, which is what the caller receives.
            this.H = (object) Array.CreateInstance(typeof (byte), 1);
            ((byte[]) this.H)[0] = (byte) 0;
            this.K = NGC.D;
          }
          // After a SpecificCharacterSet element, W is rebuilt from its value, whether it was
          // parsed as a single string or as a string array.
          if (this.A == ImGearDICOMTagsIDs.SpecificCharacterSet)
          {
            string charset = this.H as string;
            this.W = charset != null ? new NHC(charset) : new NHC(this.H as string[]);
          }
          return this.K;
        }

        /// <summary>
        /// Reads only an element's header: ZC and AD, then optional VR checks, then BD. No value
        /// parser runs and K is not inspected.
        /// </summary>
        public void ReadElementHeader(bool validate, bool option)
        {
          this.ZC();
          this.AD(validate);
          if (validate)
          {
            // When validate is set and F.F differs from E.ValueRepresentation, flag picks which of
            // two messages is logged under FGC.EO. The switch sets flag through its VR test for
            // the listed pixel-value, palette and LUT tags and for PixelData, and clears it for
            // every other tag. An SH/LO swap in either direction, or None against LO or SH in E,
            // then sets it.
            bool flag = true;
            if (this.F.F != ImGearDICOMValueRepresentations.Unknown || this.F.F != ImGearDICOMValueRepresentations.None)
            {
              if (this.F.F != this.E.ValueRepresentation)
              {
                switch (this.A)
                {
                  case ImGearDICOMTagsIDs.SmallestImagePixelValue:
                  case ImGearDICOMTagsIDs.LargestImagePixelValue:
                  case ImGearDICOMTagsIDs.SmallestPixelValueInSeries:
                  case ImGearDICOMTagsIDs.LargestPixelValueInSeries:
                  case ImGearDICOMTagsIDs.PixelPaddingValue:
                  case ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor:
                  case ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor:
                  case ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor:
                  case ImGearDICOMTagsIDs.RedPaletteColorLookupTableData:
                  case ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData:
                  case ImGearDICOMTagsIDs.BluePaletteColorLookupTableData:
                  case ImGearDICOMTagsIDs.LUTDescriptor:
                    if (this.F.F != ImGearDICOMValueRepresentations.SignedShort || this.F.F != ImGearDICOMValueRepresentations.UnsignedShort)
                    {
                      flag = true;
                      break;
                    }
                    flag = false;
                    break;
                  case ImGearDICOMTagsIDs.PixelData:
                    if (this.F.F != ImGearDICOMValueRepresentations.OtherByteString || this.F.F != ImGearDICOMValueRepresentations.OtherWordString)
                    {
                      flag = true;
                      break;
                    }
                    flag = false;
                    break;
                  default:
                    flag = false;
                    break;
                }
                if (this.F.F == ImGearDICOMValueRepresentations.ShortString && this.E.ValueRepresentation == ImGearDICOMValueRepresentations.LongString || this.F.F == ImGearDICOMValueRepresentations.LongString && this.E.ValueRepresentation == ImGearDICOMValueRepresentations.ShortString)
                  flag = true;
                if (this.F.F == ImGearDICOMValueRepresentations.None && (this.E.ValueRepresentation == ImGearDICOMValueRepresentations.LongString || this.E.ValueRepresentation == ImGearDICOMValueRepresentations.ShortString))
                  flag = true;
                if (flag)
                {
                  if (FGC.EO)
                    FGC.MOB(StringTable.Get(247571));
                }
                else if (FGC.EO)
                  FGC.MOB(StringTable.Get(247743));
              }
            }
          }
          this.BD(validate);
        }

        /// <summary>
        /// Holds a byte array together with a logical length that starts at 512.
        /// </summary>
        internal class GrowableBuffer
        {
          private byte[] buffer;
          private int length;

          public GrowableBuffer()
          {
            this.buffer = new byte[this.length = 512];
          }

          public int Length
          {
            get
            {
              return this.length;
            }
            // Setting a Length larger than the array allocates a new array sized by KCB.G from
            // twice the length, and the old bytes are not copied into it. A smaller Length keeps
            // the current array.
            set
            {
              this.length = value;
              if (this.length <= this.buffer.Length)
                return;
              this.buffer = new byte[KCB.G(this.length << 1, 8)];
            }
          }

          public byte[] Buffer
          {
            get
            {
              return this.buffer;
            }
          }
        }

        /// <summary>
        /// Parameterless value parser that ReadElement stores in X and invokes to read the current
        /// value.
        /// </summary>
        private delegate void ZFC();
      }
    }

    /// <summary>
    /// Reads deferred pixel data in chunks of up to 262144 bytes into one reusable buffer, starting
    /// at the offset given to the constructor.
    /// </summary>
    internal class PixelDataReader
    {
      private const int ChunkSize = 262144;
      private byte[] buffer;
      private YDB stream;
      private int offset;
      private int length;

      /// <summary>
      /// Seeks the stream to offset at once, so the first Read starts there.
      /// </summary>
      public PixelDataReader(YDB stream, int offset, int length)
      {
        this.stream = stream;
        this.offset = offset;
        this.length = length;
        this.buffer = new byte[FGC.PixelDataReader.ChunkSize];
        this.stream.OB((long) this.offset, UDB.A);
      }

      public byte[] Buffer
      {
        get
        {
          return this.buffer;
        }
      }

      public int Capacity
      {
        get
        {
          return FGC.PixelDataReader.ChunkSize;
        }
      }

      public int Length
      {
        get
        {
          return this.length;
        }
      }

      /// <summary>
      /// Reads count bytes into the start of Buffer from wherever the stream currently is, without
      /// seeking, and overwrites the previous chunk. count must not exceed Capacity.
      /// </summary>
      public void Read(int count)
      {
        this.stream.MB(this.buffer, 0, count);
      }
    }

    /// <summary>
    /// Writes elements to Output through SFC and maintains group length elements. group holds the
    /// open group number, with ushort.MaxValue meaning none is open, and GroupLengthOffsets holds
    /// the positions still to be patched.
    /// </summary>
    private class ElementWriter
    {
      public YDB Output;
      public NFC.MFC Settings;
      private FGC.TFC encoder;
      public int Depth;
      public FGC.SFC Current;
      private ushort group;
      public Stack<long> GroupLengthOffsets;
      private FGC.VFC options;
      private XY context;
      private YGC converter;
      private ImGearRasterPage page;
      private FGC.PixelDataReader pixelData;
      private NHC charset;

      /// <summary>
      /// Uses source for pixel data, reading from offset options.J for options.K bytes.
      /// </summary>
      public ElementWriter(YDB output, YDB source, FGC.VFC options, NFC.MFC settings)
      {
        this.Initialize(output, settings);
        this.pixelData = new FGC.PixelDataReader(source, (int) options.J, (int) options.K);
        this.options = options;
      }

      /// <summary>
      /// Leaves Settings null and builds the encoder without settings.
      /// </summary>
      public ElementWriter(YDB output)
      {
        this.group = ushort.MaxValue;
        this.GroupLengthOffsets = new Stack<long>();
        this.charset = NHC.I;
        this.Output = output;
        this.Settings = (NFC.MFC) null;
        this.encoder = new FGC.TFC();
      }

      public ElementWriter(YDB output, NFC.MFC settings)
      {
        this.Initialize(output, settings);
      }

      /// <summary>
      /// Pixel values come from page and context here rather than from a source stream, and a
      /// converter is built from settings.ZC.
      /// </summary>
      public ElementWriter(YDB output, NFC.MFC settings, ImGearRasterPage page, XY context, FGC.VFC options)
      {
        this.group = ushort.MaxValue;
        this.GroupLengthOffsets = new Stack<long>();
        this.charset = NHC.I;
        this.Output = output;
        this.Settings = settings;
        this.encoder = new FGC.TFC(settings.ZC);
        this.converter = VGC.B(settings.ZC);
        this.options = options;
        this.context = context;
        this.page = page;
      }

      private void Initialize(YDB output, NFC.MFC settings)
      {
        this.group = ushort.MaxValue;
        this.GroupLengthOffsets = new Stack<long>();
        this.charset = NHC.I;
        this.Output = output;
        this.Settings = settings;
        this.encoder = new FGC.TFC(settings.ZC);
      }

      /// <summary>
      /// Pops the most recent group-length position, writes there the number of bytes after its
      /// four-byte value, and then returns to the end. For example, start 132 with output at 300
      /// writes 164. With nothing pushed it does nothing.
      /// </summary>
      public void CloseGroup()
      {
        if (this.GroupLengthOffsets.Count <= 0)
          return;
        long start = this.GroupLengthOffsets.Pop();
        long end = this.Output.GB;
        this.Output.OB(start, UDB.A);
        this.Output.IB((uint) (end - start - 4L));
        this.Output.OB(end, UDB.A);
      }

      /// <summary>
      /// Closes any open group first, then writes a group length element for tag newGroup &lt;&lt;
      /// 16 (group 2 gives 131072) with FGC.CO as a placeholder value. It pushes the position AB
      /// returns so CloseGroup can patch it.
      /// </summary>
      public void OpenGroup(ushort newGroup, bool flag)
      {
        if (this.group != ushort.MaxValue)
          this.CloseGroup();
        this.group = newGroup;
        int tag = (int) newGroup << 16;
        FGC.SFC element = new FGC.SFC(this.Output, tag, ImGearDICOMValueRepresentations.UnsignedLong, (object) FGC.CO, flag);
        this.GroupLengthOffsets.Push(element.AB());
      }

      public void WriteElement(int tag, ImGearDICOMValueRepresentations valueRepresentation, object value, bool flag)
      {
        new FGC.SFC(this.Output, tag, valueRepresentation, value, flag).Z();
      }

      /// <summary>
      /// A new group opens only when its number is higher than the open one or none is open, the
      /// element is at the writer's Depth, and the open group is not ushort.MaxValue - 1.
      /// </summary>
      private bool ShouldOpenGroup(ushort newGroup, int depth)
      {
        if ((this.group < newGroup || this.group == ushort.MaxValue) && (depth == this.Depth && this.group != ushort.MaxValue - 1))
          return true;
        return false;
      }

      /// <summary>
      /// Tag 524293 replaces the character set handed to this and every later element, building it
      /// from a string or string-array value. With a pixel data reader the element takes its pixels
      /// from the stream; otherwise it takes them from page and context.
      /// </summary>
      public void WriteElement(ImGearMetadataLeaf leaf, bool flag)
      {
        if (leaf.Tag == 524293)
        {
          this.charset = (leaf.Data as string) is string data ? new NHC(data) : new NHC(leaf.Data as string[]);
        }
        if (this.pixelData != null)
          this.Current = new FGC.SFC(this.Output, leaf, flag, this.converter, this.pixelData, this.options, this.Settings, this.Depth, this.charset);
        else
          this.Current = new FGC.SFC(this.Output, leaf, flag, this.page, this.context, this.converter, this.options, this.Settings, this.Depth, this.charset);
        // Elements whose R is false are skipped entirely, with no change to the open group.
        if (!this.Current.R)
          return;
        // Group-length handling applies to group 2, and to other groups only when Settings.AD is
        // set.
        if (this.Settings.AD || this.Current.Q == (ushort) 2)
        {
          if (this.ShouldOpenGroup(this.Current.Q, this.Depth))
            this.OpenGroup(this.Current.Q, flag);
        }
        this.Current.Z();
      }
    }
  }
}
