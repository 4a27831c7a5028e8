/*
 * Reads structured-field label records into a LabelPage and draws their text onto a raster page
 * with System.Drawing. Each record has a length, a type from FC and a reserved value; the length
 * counts those 8 header bytes, because every skip uses length minus 8. JP tests the first five
 * bytes, WO counts S records, and RP walks records up to the requested S record, gathering page
 * attributes, control-sequence state and font entries in the shared page.Data. UP sizes an RGB
 * raster page from that data. TP reads the records again, buffers mapped character bytes in Data.G
 * and calls DrawText whenever a control sequence, a full buffer or the end of a T record
 * interrupts the text.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
 /// <summary>
 /// Plugin class for structured-field label documents.
 /// </summary>
 internal class LabelDocumentFormat : LY
 {
  public LabelDocumentFormat()
  {
   InitFormatInfo();
   // InitPA registers the VERTICAL_DPI parameter that PP later reads back by name.
   InitPA();
  }

  // Checks for a control sequence prefix without consuming it.
  internal bool IsControlSequence(VDB infile)
  {
   ushort code;

   // The -2 passed to OB matches the +2 that ParseControlSequences passes after a positive check,
   // so the two calls must stay in step if the prefix size changes.
   code = (ushort)infile.DC();
   infile.OB(-2, (RDB)1);
   return (code == 0x2BD3);
  }

  // Loads the page attributes.
  internal void LoadPageAttributes(VDB infile, LabelPage page)
  {
   // Fields are taken in file order: two values from LB, two from DC, two 3-byte sizes and a final
   // DC value; reordering any read misaligns every later field.
   page.Data.A.A       = infile.LB();
   page.Data.A.B       = infile.LB();
   page.Data.A.C       = (ushort)infile.DC();
   page.Data.A.D       = (ushort)infile.DC();

   byte[] array = infile.LC(3);
   // The three bytes are combined most significant first, e.g. 0x00 0x2F 0xD0 gives 12240, and the
   // result is then scaled by Data.B, which RP sets from VerticalDpi; with the default 1.0 it
   // stays 12240.
   page.Data.A.E       = (uint)array[0] << 16 | (uint)array[1] << 8 | array[2];
   page.Data.A.E       = (uint)(page.Data.A.E * page.Data.B);
   array               = infile.LC(3);
   // The second size is built the same way; RP copies A.E into Data.P and A.F into Data.Q, and UP
   // turns those into the raster dimensions.
   page.Data.A.F       = (uint)array[0] << 16 | (uint)array[1] << 8 | array[2];
   page.Data.A.F       = (uint)(page.Data.A.F * page.Data.B);

   page.Data.A.G       = infile.DC();

  }

  // Handles a chain of control sequences.
  internal uint ParseControlSequences(VDB infile, LabelPage page, int bytes)
  {
   // count sums only the length bytes of the handled sequences; the two prefix bytes skipped per
   // chain are not included, so TP's running index advances by this value alone.
   uint count = 0;
   bool is_single = false;

   // The loop runs once with count 0 and type 0, then continues while the last length byte was
   // non-zero and count is below bytes; e.g. bytes 10 with lengths 4 and 6 stops after two
   // sequences because count reaches 10.
   for (byte type = 0; (count < bytes) && ((count == 0 && type == 0) ||
                         (type > 0)); count += type)
   {

    // A prefix is required before the first sequence and after any case that assigns false to
    // is_single; if none is found the chain ends. Every other function byte, including unlisted
    // ones, leaves is_single true, and the next sequence is read with no prefix.
    if(!is_single)
     if(!IsControlSequence(infile))
      break;
     else
      infile.OB(2, (RDB)1);               // Skip over prefix.
    // begin marks the length byte and the length counts from there, so the OB call after the
    // switch gets begin + type, whatever number of bytes the case body read.
    long begin = infile.GB;
    // A zero length ends the chain at once, and count is not increased for it.
    type = infile.LB();
    if (type == 0)
     break;
    // att chooses the case below; it sits after the length byte and is counted inside type.
    byte att = infile.LB();
    is_single = true;

    switch(att)
    {
       ///////////////////
      case (byte)192:
      case (byte)193:
      {
       // 192 ends the chain and 193 continues it; both store into Data.K, which the 216/217 case
       // later copies into Data.C.
       if (att == (byte)192)
        is_single = false;

       ushort val = (ushort)infile.DC();
       // In every operand handler, values above 32767 are ignored; an accepted value is multiplied
       // by Data.B, so with Data.B 2.0 a value of 720 stores 1440.
       if (val <= 32767)
        page.Data.K = (uint)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)194:
      {
       is_single = false;
      }
      break;
       ///////////////////
      case (byte)196:
      {
       is_single = false;
      }
      break;
        ///////////////////
      case (byte)198:
      case (byte)199:
      {
       // 198/199 set Data.C outright while 200/201 add to it, so a 198 with 1000 followed by a 201
       // with 250 leaves Data.C at 1250 when Data.B is 1.0.
       if (att == (byte)198)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
        page.Data.C = (uint)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)200:
      case (byte)201:
      {
       if (att == (byte)200)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
        page.Data.C += (uint)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)208:
      case (byte)209:
      {
       // 208/209 store Data.L, the step that 216/217 later add to Data.D.
       if (att == (byte)208)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
        page.Data.L = (int)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)210:
      case (byte)211:
      {
       // 210/211 set Data.D and 212/213 add to it, mirroring 198 to 201 for Data.C; DrawText uses
       // Data.C and Data.D as the text position.
       if (att == (byte)210)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
        page.Data.D = (uint)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)212:
      case (byte)213:
      {
       if (att == (byte)212)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
        page.Data.D += (uint)(val * page.Data.B);
      }
      break;
        ///////////////////
      case (byte)216:
      case (byte)217:
      {
       if (att == (byte)216)
        is_single = false;

       // 216/217 take no operand: Data.C returns to the value held in Data.K and Data.D moves by
       // Data.L, e.g. K 720, D 2000 and L 240 give C 720 and D 2240.
       page.Data.C = (uint)page.Data.K;
       page.Data.D = (uint)((long)page.Data.D + page.Data.L);
      }
      break;
        ///////////////////
      case (byte)246:
      case (byte)247:
      {
       if (att == (byte)246)
        is_single = false;

       ushort val = (ushort)infile.DC();
       if (val <= 32767)
       {
        // 246/247 accumulate into Data.M and set Data.N, the flag DrawText checks before choosing
        // a font from Data.J.
        page.Data.M += (int)(val * page.Data.B);
        page.Data.N  = true;
       }
      }
      break;
        ///////////////////
      case (byte)218:
      case (byte)219:
      {
       if (att == (byte)218)
        is_single = false;

       // The text bytes are whatever follows the first four bytes of the sequence; they are copied
       // into Data.G only when there is at least one and KB accepts the end position, otherwise
       // RAB.O is applied to Data.G with 0 and Data.E keeps its earlier value.
       if (type-4 > 0
        && infile.KB(infile.GB + type-4))
       {
        Array.Copy(infile.LC(type-4), page.Data.G, type-4);
        page.Data.E     = (uint)(type - 4);
       }
       else
        RAB.O(page.Data.G, 0);
       // When Data.H is 2 or less the bytes are translated through Data.F; each index is a byte,
       // so only the first 256 entries of CharMap are reached.
       if(page.Data.H <= 2)
        for(int i = 0;
            i < page.Data.E;
            i++ )
          page.Data.G[i] = page.Data.F[page.Data.G[i]];

       // The text is drawn at once at the current Data.C and Data.D, and the count is reset so the
       // next characters start a new buffer.
       if(page.Data.E > 0)
       {
        DrawText(page);
        page.Data.E = 0;
       }
      }
      break;
        ///////////////////
      case (byte)238:
      case (byte)239:
      {
       if (att == (byte)238)
        is_single     = false;

       // fcount is a repeat total and needs type of at least 6: the type-6 bytes after it are
       // drawn about fcount / (type-6) times, rounded up, at one position, e.g. fcount 10 with
       // type 8 copies 2 bytes and calls DrawText for i = 0, 2, 4, 6, 8, five times.
       ushort fcount = (ushort)infile.DC();
       if (fcount <= 32767 && type >= 6)
       {
        Array.Copy(infile.LC(type-6), page.Data.G, type-6);
        page.Data.E   = (uint)(type - 6);
        // The Data.E check also keeps the loop from stepping by zero when type is exactly 6.
        if(page.Data.E > 0)
         for(int i     = 0;
          i < (int)fcount;
          i += type-6)
          DrawText(page);
       }
      }
      break;
        ///////////////////
      case (byte)248:
      case (byte)249:
      {
       if (att == (byte)248)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)228:
      case (byte)229:
      case (byte)230:
      case (byte)231:
      {
       // 228 and 230 end the chain, 229 and 231 continue it; none of the four reads an operand.
       if (att == (byte)228)
        is_single     = false;
       if (att == (byte)230)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)116:
      case (byte)117:
      {
       if (att == (byte)116)
        is_single     = false;
       // The operand of 116/117 is read and discarded.
       infile.DC();
      }
      break;
        ///////////////////
      case (byte)128:
      case (byte)129:
      {
       if (att == (byte)128)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)240:
      case (byte)241:
      {
       if (att == (byte)240)
        is_single     = false;
       // Data.H is a font index: if it is not below Data.I, the count of entries in Data.J, the
       // character table goes back to CharMap; otherwise Data.N is set so DrawText uses
       // Data.J[Data.H].
       page.Data.H    = infile.LB();
       if(page.Data.I <= page.Data.H)
        page.Data.F   = CharMap;
       else
        page.Data.N   = true;
      }
      break;
        ///////////////////
      case (byte)242:
      case (byte)243:
      {
       if (att == (byte)242)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)244:
      case (byte)245:
      {
       if (att == (byte)244)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)114:
      case (byte)115:
      {
       if (att == (byte)114)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)118:
      case (byte)119:
      {
       if (att == (byte)118)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)120:
      case (byte)121:
      {
       if (att == (byte)120)
        is_single     = false;
      }
      break;
        ///////////////////
      case (byte)122:
      {
      }
      break;
        ///////////////////
      case (byte)123:
      {
      }
      break;
        ///////////////////
      case (byte)124:
      {
      }
      break;
        ///////////////////
      case (byte)125:
      {
      }
      break;
        ///////////////////
      case (byte)126:
      {
      }
      break;
        ///////////////////
      case (byte)127:
      {
      }
      break;
        ///////////////////
      case (byte)195:
      {
      }
      break;
        ///////////////////
      case (byte)197:
      {
      }
      break;
        ///////////////////
      case (byte)202:
      {
      }
      break;
        ///////////////////
      case (byte)203:
      {
      }
      break;
        ///////////////////
      case (byte)204:
      {
      }
      break;
        ///////////////////
      case (byte)205:
      {
      }
      break;
        ///////////////////
      case (byte)206:
      {
      }
      break;
        ///////////////////
      case (byte)207:
      {
      }
      break;
        ///////////////////
      case (byte)214:
      {
      }
      break;
        ///////////////////
      case (byte)215:
      {
      }
      break;
        ///////////////////
      case (byte)220:
      {
      }
      break;
        ///////////////////
      case (byte)221:
      {
      }
      break;
        ///////////////////
      case (byte)222:
      {
      }
      break;
        ///////////////////
      case (byte)223:
      {
      }
      break;
        ///////////////////
      case (byte)224:
      {
      }
      break;
        ///////////////////
      case (byte)225:
      {
      }
      break;
        ///////////////////
      case (byte)226:
      {
      }
      break;
        ///////////////////
      case (byte)227:
      {
      }
      break;
        ///////////////////
      case (byte)232:
      {
      }
      break;
        ///////////////////
      case (byte)233:
      {
      }
      break;
        ///////////////////
      case (byte)234:
      {
      }
      break;
        ///////////////////
      case (byte)235:
      {
      }
      break;
        ///////////////////
      case (byte)236:
      {
      }
      break;
        ///////////////////
      case (byte)237:
      {
      }
      break;
    }
    long end = infile.OB(begin + type, (RDB)0);
   }
   return count;
  }

  // Handles a font setup record.
  internal void LoadFontRecord(VDB infile, LabelPage page, int size)
  {
   // idx adds up the entry lengths and is compared with size, the full record length from RP; RP
   // calls OB with the record end afterwards, wherever this loop stops.
   int idx = 0;

   while (idx < size )
   {
    ushort bytes   = (ushort)infile.DC();
    idx           += bytes;
    // Only entries of type V are parsed; other entries are passed over by their length minus 6,
    // parsed ones by their length minus 14, the difference covering the four DC values read.
    RJB.MJB id     = (RJB.MJB)infile.FC();
    if(id == RJB.MJB.V)          // Parse fields only.
    {
     // Data.J grows five slots at a time: with I 0 and J null a 5-entry array is made, at I 5 a
     // 10-entry array receives the first five entries, and the values in between reuse the current
     // array.
     if(page.Data.I % 5 == 0)
     {
      if(page.Data.J == null)
       page.Data.J  = new JLB[page.Data.I+5];
      else
      {
       JLB[] newfields = page.Data.J;
       page.Data.J = new JLB[page.Data.I+5];
       newfields.CopyTo((Array)page.Data.J, 0);
      }
     }

     page.Data.J[page.Data.I].A  = (ushort)infile.DC();
     page.Data.J[page.Data.I].B  = (ushort)infile.DC();
     page.Data.J[page.Data.I].C  = (ushort)infile.DC();    // font style code
     page.Data.J[page.Data.I].D  = (ushort)infile.DC();    // font size
     // D is scaled by Data.B like the other lengths; DrawText multiplies it by the vertical DPI
     // and divides by 1440, so 240 at 96 DPI gives a size of 16.
     page.Data.J[page.Data.I].D  = (ushort)(page.Data.J[page.Data.I].D * page.Data.B);
     // Data.I is the count of stored entries and the bound against which Data.H is checked in the
     // 240/241 case and in DrawText.
     page.Data.I++;
     long end = infile.OB(bytes - 14, (RDB)1);       // skip rest of record
    }
    else
     infile.OB(bytes - 6, (RDB)1);                           // unknown record, skip it
   }

  }

  // Loads a label page.
  public override IY RP(VDB infile,
                        int iPage,
                        bool loadMetadata,
                        BY pOptions)
  {
   // pOptions must be the LoadOptions built by PP; the cast throws InvalidCastException for any
   // other type.
   LoadOptions loadOptions = (LoadOptions)pOptions;
   LabelPage   outpage     = new LabelPage();
   int   _pageIdx    = 0;

   // Data.B scales every length read from the file: page sizes, positions, steps and font sizes
   // are all multiplied by it.
   outpage.Data.B    = loadOptions.VerticalDpi;
   // Data.G holds 256 text bytes; TP flushes it when Data.E reaches 256 so writes stay inside it.
   outpage.Data.G    = new byte[256];
   outpage.Data.F    = CharMap;
   outpage.Data.O    = Color.FromArgb(0, 0, 0);
   outpage.Data.N    = false;

   // BC is set before the first DC call; WO and TP set it the same way before they read.
   infile.BC         = (ABB)1;

   RJB.MJB   rectype;
   bool      keepgoing = true;
   do
   {
    // A length under 8 ends the scan, and after each record OB is given whereat + reclen - 8 as
    // the start of the next one.
    ushort reclen     = (ushort)infile.DC();
    rectype           = (RJB.MJB)infile.FC();                  // record type
    infile.DC();                                               // reserved
    long whereat      = infile.GB;    // record data should start here
    if (reclen < 8)
     break;

    switch(rectype)
    {
     // M and N records both overwrite the page attributes, so the last one read before the
     // stopping S record wins; the control sequences in N records change positions and fonts but
     // draw nothing while graphics is still null.
     case RJB.MJB.M:
     {
      LoadPageAttributes(infile, outpage);
     }
     break;

     case RJB.MJB.S:
     {
      // iPage 0 stops at the first S record, while iPage 2 passes two and stops at the third, when
      // _pageIdx has reached 2. The break leaves only the switch, so OB still receives the record
      // end before the loop exits.
      if(iPage == 0 || iPage == _pageIdx)
      {
       keepgoing  = false;
       break;
      }
      _pageIdx++;
     }
     break;

     case RJB.MJB.N:
     {
      LoadPageAttributes(infile, outpage);
      // reclen, header included, is the byte limit given to ParseControlSequences; its return
      // value is not used.
      int nypos  = (int)ParseControlSequences(infile, outpage, reclen);
     }
     break;

     case RJB.MJB.U:
     {
      LoadFontRecord(infile, outpage, reclen);
     }
     break;
    }
    long end    = infile.OB((long)whereat + reclen - 8, (RDB)0);
   } while (keepgoing);

   // Transfer the page size to the page attributes.
   outpage.Data.P  = (short)outpage.Data.A.E;
   // Both sizes are cast to short, so values above 32767 wrap to negatives, e.g. 40000 becomes
   // -25536.
   outpage.Data.Q  = (short)outpage.Data.A.F;
   // CL receives 256 entries from Palette read as RGB triples: entry c takes bytes 3c to 3c+2, so
   // entry 5 takes bytes 15, 16 and 17.
   outpage.CL   = new ImGearRGBQuad[256];
   for (int c = 0; c < 256; c++)
   {
    int index   = c * 3;
    outpage.CL[c].Red   = Palette[index];
    outpage.CL[c].Green = Palette[index+1];
    outpage.CL[c].Blue  = Palette[index+2];
   }
   // UP copies Data.R onto the raster page's DIB as its resolution.
   outpage.Data.R  = new ImGearResolution(ImGearResolutionUnits.NO_ABS);

   if(loadMetadata)
   {
    // Metadata is built only on request: two UINT16 leaves numbered 1001 and 1002 carry Data.P and
    // Data.Q, and UP attaches AL to the raster page.
    outpage.AL   = new ImGearMetadataTree((ImGearMetadataFormats)8, 8);
    outpage.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)8,
                                                    1001,
                                                    outpage.Data.P,
                                                    ImGearNativeDataTypes.UINT16,
                                                    false));
    outpage.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)8,
                                                    1002,
                                                    outpage.Data.Q,
                                                    ImGearNativeDataTypes.UINT16,
                                                    false));
   }

   return outpage;
  }

  // Describes the color formats that can be saved.
  public override XY GQ(ImGearRasterPage page,
                        BY pOptions,
                        ImGearCompressions comp,
                        ImGearSaveOptions saveOptions,
                        bool verify)
  {
   // A single entry is offered and handed to GZ.U with the page, save options and verify flag,
   // which produces the result.
   ArrayList formats = new ArrayList();
   formats.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));
   return GZ.U(page, formats, saveOptions, verify);
  }

  // Not supported.
  public override void EQ(ImGearRasterPage page,
                          VDB outfile,
                          int pageOrdinal,
                          ImGearCompressions comp,
                          ImGearSavingModes savingMode,
                          ImGearSaveOptions gif_options,
                          BY pOptions)
  {
  }

  // Checks the structured field identifier of the first record.
  public override bool JP(VDB infile)
  {
   // Five bytes are required, and fewer means the input is rejected. Bytes 0 and 1, where RP reads
   // the record length, are not checked; bytes 2 to 4 must be D3 A8 followed by 9B or A8.
   if(!infile.KB(5))
    return false;

   byte[] array                = infile.LC(5);

   return ( (array[2] == 0xD3 && array[3] == 0xA8 && array[4] == 0x9B) ||
            (array[2] == 0xD3 && array[3] == 0xA8 && array[4] == 0xA8));
  }

  // Counts the pages in the file.
  public override int WO(VDB infile, BY pOptions)
  {
   // idx counts S records only; every record, counted or not, is passed over by its length minus
   // the 8 header bytes.
   int idx = 0;

   infile.BC        = (ABB)1;
   ushort   reclen;

   // Any exception raised while reading ends the count and the pages found so far are returned; a
   // length below 8 also ends it.
   try
   {
    RJB.MJB   rectype;
    do
    {
     reclen        = (ushort)infile.DC();
     rectype       = (RJB.MJB)infile.FC();      // record type
     infile.DC();                               // reserved

     if(reclen < 8)
      break;

     if(rectype == RJB.MJB.S)
     {
      idx++;
      infile.OB(reclen - 8, (RDB)1);
     }
     else
      infile.OB(reclen - 8, (RDB)1);
    } while (true);
   }
   catch (Exception)
   {
   }

   return idx;
  }

  // Draws the pending text at the current position.
  internal void DrawText(LabelPage page)
  {
   // graphics is assigned only in TP, so calls made while RP parses control sequences return here
   // without drawing.
   if (graphics == null)
    return;
   string       family = "Courier";
   FontStyle    fonts  = FontStyle.Regular;

   // When Data.N is false, textFont keeps its previous value, which starts as TP's Courier at 24
   // document units.
   if(page.Data.N)
   {
    // Data.H must be below both Data.I and the array length; otherwise 12-point Courier is used
    // instead of indexing past the entries.
    if(page.Data.J != null
       && page.Data.H < page.Data.I
       && (int)page.Data.H < page.Data.J.Length)
    {
     // The style code chooses family and style; codes not listed, including 416, keep regular
     // Courier.
     switch(page.Data.J[(int)page.Data.H].C)
     {
      case 420:
       fonts = FontStyle.Bold;
       break;
      case 424:
       fonts = FontStyle.Italic;
       break;
      case 428:
       fonts = FontStyle.Bold | FontStyle.Italic;
       break;

      case 2304:
       family = "Letter Gothic";
       break;
      case 2305:
       family = "Letter Gothic";
       fonts  = FontStyle.Bold;
       break;
      case 2306:
       family = "Letter Gothic";
       fonts  = FontStyle.Italic;
       break;
      case 2307:
       family = "Letter Gothic";
       fonts  = FontStyle.Bold | FontStyle.Italic;
       break;
      case 2308:
       family = "Times New Roman";
       break;
      case 2309:
       family = "Times New Roman";
       fonts  = FontStyle.Bold;
       break;
      case 2310:
       family = "Times New Roman";
       fonts  = FontStyle.Italic;
       break;
      case 2311:
       family = "Times New Roman";
       fonts  = FontStyle.Bold | FontStyle.Italic;
       break;

      case 416:
      default:
       break;
     }

     // The size is integer arithmetic, D * DpiY / 1440 truncated, e.g. D 240 at 96 DPI gives 16,
     // passed as the em size in points.
     int size = (page.Data.J[(int)page.Data.H].D * (int)graphics.DpiY / 1440);
     textFont = new Font(family,
                    size,
                    fonts);
    }
    else
    {
     textFont = new Font("Courier",
                    12f,
                    FontStyle.Regular,
                    GraphicsUnit.Point);
    }
   }

   // The position uses the same 1440 divisor with truncation: Data.C 1440 at 96 DPI gives x 96,
   // and Data.D 720 gives y 48.
   Point position
    = new Point((int)page.Data.C * (int)graphics.DpiX / 1440,
                (int)page.Data.D * (int)graphics.DpiY / 1440);
   SolidBrush brush
    = new SolidBrush(Color.Black);
   uint idx = 0;

   // Counts the bytes before the first zero in Data.G, so drawing stops at a zero byte even if
   // Data.E is larger; e.g. two non-zero bytes then a zero with E 5 draws two characters.
   for(idx = 0;
       (idx < page.Data.G.Length)
        && (page.Data.G[idx] != 0);
       idx++ ) {}
   page.Data.E = Math.Min(idx, page.Data.E);
   // IBB.E receives the clamped count and the buffer starting at offset 0.
   string text = IBB.E((int)page.Data.E, page.Data.G, 0);

   // StringFormat.GenericTypographic leaves out the extra padding DrawString adds by default,
   // keeping the glyphs at the computed point.
   graphics.DrawString(text,
                  textFont,
                  brush,
                  position.X,
                  position.Y,
                  StringFormat.GenericTypographic);
  }

  // Renders the label to the ImGearRasterPage.
  public override void TP(ImGearRasterPage page,
                          VDB infile,
                          IY pLabelPage)
  {
   LabelPage     labelpage     = (LabelPage)pLabelPage;
   // Text is drawn on a 24-bit bitmap of the destination size and copied row by row into page.DIB
   // at the end.
   Bitmap        tempdib       = new Bitmap(page.DIB.Width,
                                            page.DIB.Height,
                                            System.Drawing.Imaging.PixelFormat.Format24bppRgb );
   // graphics and textFont are instance fields that DrawText reads, and each TP call replaces
   // them.
   graphics                    = Graphics.FromImage(tempdib);
   graphics.Clear(Color.White);
   graphics.TextRenderingHint  = TextRenderingHint.AntiAlias;
   graphics.PageUnit           = GraphicsUnit.Pixel;
   textFont                    = new Font("Courier",
                                          24f,
                                          FontStyle.Regular,
                                          GraphicsUnit.Document);

   // OB is called with 0 before any record is read, and BC is set again as in RP.
   long start = infile.OB(0, (RDB)0);

   infile.BC                   = (ABB)1;
   ushort               fsize;
   RJB.MJB              rectype;
   try
   {
    // The loop ends when FB's position reaches its length, a record shorter than 8 appears, or
    // EndOfStreamException escapes a read.
    do
    {
     fsize                     = (ushort)infile.DC();
     rectype                   = (RJB.MJB)infile.FC();                      // record type
     infile.DC();                               // reserved
     if(fsize < 8)
      break;

     // S records are skipped whole, so T records of every page in the stream are drawn onto the
     // one bitmap.
     if(rectype == RJB.MJB.S)
     {
      long end                 = infile.OB(fsize - 8, (RDB)1);
     }
     else if(rectype == RJB.MJB.T)
     {
      // idx walks the fsize - 8 data bytes, advancing one per character and by the returned count
      // for each control-sequence chain.
      for(ushort idx = 0; idx < fsize - 8;)
      {
       bool is_compr           = IsControlSequence(infile);
       // Pending text is flushed before a control sequence, which may move the position or change
       // the font, and when 256 bytes are buffered, the size of Data.G; the buffer is then cleared
       // through RAB.O.
       if(labelpage.Data.E >= 256 || (is_compr && labelpage.Data.E > 0))
       {
        {
         DrawText(labelpage);
         labelpage.Data.E      = 0;
         RAB.O(labelpage.Data.G, 0);
        }
       }
       if(is_compr)
        idx                   += (ushort)ParseControlSequences(infile, labelpage, fsize-8-idx);
       else
       {
        // Each plain byte is translated through Data.F before buffering; the byte index reaches
        // only the first 256 entries of CharMap.
        byte pos              = infile.LB();
        labelpage.Data.G[(int)labelpage.Data.E] = labelpage.Data.F[pos];
        labelpage.Data.E++;
        idx++;
       }
      }

      // Text left at the end of a T record is drawn here; continue goes straight to the loop test
      // when nothing is pending.
      if(labelpage.Data.E <= 0)
       continue;
      DrawText(labelpage);
      labelpage.Data.E        = 0;
     }
     else
      infile.OB(fsize - 8, (RDB)1);

    } while(infile.FB.Position < infile.FB.Length );
   }
   catch (EndOfStreamException)
   {
    // End of data reached, keep what was drawn.
   }

   // The bitmap is wrapped as an ImGearRasterPage and each of its rows is copied into page.DIB
   // from column 0, with page.DIB cast to LBB for UpdateRowFrom.
   ImGearRasterPage   labelPage = ImGearRasterPage.CreateFromImage(tempdib);
   {
    LBB               destDib    = (LBB)page.DIB;

    for(int i = 0; i < labelPage.DIB.Height; i++)
     destDib.UpdateRowFrom(0, i, labelPage.DIB.GetRowCopy(0, i, labelPage.DIB.Width));
   }
  }

  // Creates the raster page that the label is rendered to.
  public override ImGearRasterPage UP(IY pLabelPage)
  {
   // A 10x10 bitmap is made only to read DpiX and DpiY from a Graphics on it; both objects are
   // disposed right away.
   Bitmap        screen        = new Bitmap(10,
                                            10,
                                            System.Drawing.Imaging.PixelFormat.Format24bppRgb );
   Graphics      gr            = Graphics.FromImage(screen);
   gr.Clear(Color.White);
   float         dpiX          = gr.DpiX;
   float         dpiY          = gr.DpiY;
   screen.Dispose();
   gr.Dispose();

   LabelPage     labelpage     = (LabelPage)pLabelPage;
   int[]         depths        = new int[] { 8, 8, 8 };

   // Each size is multiplied by the DPI, divided by 1440 and rounded by adding 0.5: 12240 at 96
   // DPI gives 816 and 15840 gives 1056. The first argument uses Data.P with dpiY, the second
   // Data.Q with dpiX.
   return new ImGearRasterPage((short)(dpiY * labelpage.Data.P / 1440f + 0.5),
                               (short)(dpiX * labelpage.Data.Q / 1440f + 0.5),
                               new ImGearColorSpace(ImGearColorSpaceIDs.RGB),
                               depths,
                               false)
   {
    DIB      = { ImageResolution = labelpage.Data.R },
    Metadata = { Child = pLabelPage.AL }
   };
  }

  public override BY PP()
  {
   // VerticalDpi comes from the VERTICAL_DPI parameter that InitPA registers with 1.0; RP
   // multiplies every length by it, so 2.0 doubles page sizes, positions and font sizes.
   return new LoadOptions() { VerticalDpi = (double)G.GetByName("VERTICAL_DPI").Value };
  }

  private void InitPA()
  {
   G.B(new ImGearControlParameter("VERTICAL_DPI", 1.0));
  }

  internal class LoadOptions : BY
  {
   public LoadOptions() : base()   {   }
   /// <summary>
   /// RP stores this value in Data.B as the multiplier for lengths read from the file.
   /// </summary>
   public double VerticalDpi;
  }

  #region Private stuff
  /// <summary>
  /// graphics stays null until TP assigns it, and DrawText returns early while it is null.
  /// </summary>
  private Graphics graphics;
  private Font textFont;

  private void InitFormatInfo()
  {
   base.A                     = (ImGearFormats)8;
   base.B                     = MOB.B(6665);
   base.C                     = MOB.B(6665);
   base.D                     = MOB.B(6676);
  }
  #endregion

  // Holds all the data which pertains to a label page.
  public class LabelPage : IY
  {
   /// <summary>
   /// Data carries the parsing state shared by RP, ParseControlSequences, LoadFontRecord, DrawText,
   /// TP and UP; the constructor leaves it at its default and RP fills it in.
   /// </summary>
   public KLB Data;
   public override ImGearCompressions ZK
   {
    get { return ImGearCompressions.NONE; }
   }
   public LabelPage()
   {
   }
  }

  /// <summary>
  /// Translation table for text bytes, assigned to Data.F by RP and restored by the 240/241 case;
  /// every lookup in this file uses a byte index, so only its first 256 entries are read.
  /// </summary>
  private static readonly byte[] CharMap = new byte[512]
              {
                0x00, 0x01, 0x02, 0x03, 0xDC, 0x09, 0xC3, 0x9F,
                0xCA, 0xB2, 0xD5, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F,
                0x10, 0x11, 0x12, 0x13, 0xDB, 0xDA, 0x08, 0xC1,
                0x18, 0x19, 0xC8, 0xF2, 0x1A, 0x1D, 0x1E, 0x1F,
                0xC4, 0xB3, 0xC0, 0xD9, 0xBF, 0x0A, 0x17, 0x1B,
                0xB4, 0xC2, 0xC5, 0xB0, 0xB1, 0x05, 0x06, 0x07,
                0xCD, 0xBA, 0x16, 0xBC, 0xBB, 0xC9, 0xCC, 0x04,
                0xB9, 0xCB, 0xCE, 0xDF, 0xF4, 0xF5, 0xFE, 0x1C,
                0x20, 0xFF, 0x83, 0x84, 0x85, 0xA0, 0xC6, 0x86,
                0x87, 0xA4, 0x24, 0x2E, 0x3C, 0x28, 0x2B, 0x7C,
                0x26, 0x82, 0x88, 0x89, 0x8A, 0xA1, 0x8C, 0x8B,
                0x8D, 0xE1, 0x21, 0x9C, 0x2A, 0x29, 0x3B, 0xAA,
                0x2D, 0x2F, 0xB6, 0x8E, 0xB7, 0xB5, 0xC7, 0x8F,
                0x80, 0xA5, 0xDD, 0x2C, 0x25, 0x5F, 0x3E, 0x3F,
                0xBD, 0x90, 0xD2, 0xD3, 0xD4, 0xD6, 0xD7, 0xD8,
                0xDE, 0x60, 0x3A, 0x23, 0x40, 0x27, 0x3D, 0x22,
                0xBE, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66, 0x67,
                0x68, 0x69, 0xAE, 0xAF, 0xD0, 0xEC, 0xE7, 0xF1,
                0xF8, 0x6A, 0x6B, 0x6C, 0x6D, 0x6E, 0x6F, 0x70,
                0x71, 0x72, 0xA6, 0xA7, 0x91, 0xF7, 0x92, 0xCF,
                0xE6, 0xEE, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78,
                0x79, 0x7A, 0xAD, 0xA8, 0xD1, 0xED, 0xE8, 0xA9,
                0x9B, 0x5B, 0x9D, 0xFA, 0xB8, 0x15, 0x14, 0xAC,
                0xAB, 0xF3, 0x5E, 0x5D, 0x7E, 0xF9, 0xEF, 0x9E,
                0x7B, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47,
                0x48, 0x49, 0xF0, 0x93, 0x94, 0x95, 0xA2, 0xE4,
                0x7D, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x4F, 0x50,
                0x51, 0x52, 0xFB, 0x96, 0x81, 0x97, 0xA3, 0x98,
                0x5C, 0xF6, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
                0x59, 0x5A, 0xFD, 0xE2, 0x99, 0xE3, 0xE0, 0xE5,
                0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37,
                0x38, 0x39, 0xFC, 0xEA, 0x9A, 0xEB, 0xE9, 0x7F,
                0x00, 0x01, 0x02, 0x03, 0x37, 0x2D, 0x2E, 0x2F,
                0x16, 0x05, 0x25, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F,
                0x10, 0x11, 0x12, 0x13, 0xB6, 0xB5, 0x32, 0x26,
                0x18, 0x19, 0x1C, 0x27, 0x3F, 0x1D, 0x1E, 0x1F,
                0x40, 0x5A, 0x7F, 0x7B, 0x4A, 0x6C, 0x50, 0x7D,
                0x4D, 0x5D, 0x5C, 0x4E, 0x6B, 0x60, 0x4B, 0x61,
                0xF0, 0xF1, 0xF2, 0xF3, 0xF4, 0xF5, 0xF6, 0xF7,
                0xF8, 0xF9, 0x7A, 0x5E, 0x4C, 0x7E, 0x6E, 0x6F,
                0x7C, 0xC1, 0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xC7,
                0xC8, 0xC9, 0xD1, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6,
                0xD7, 0xD8, 0xD9, 0xE2, 0xE3, 0xE4, 0xE5, 0xE6,
                0xE7, 0xE8, 0xE9, 0xB1, 0xE0, 0xBB, 0xBA, 0x6D,
                0x79, 0x81, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
                0x88, 0x89, 0x91, 0x92, 0x93, 0x94, 0x95, 0x96,
                0x97, 0x98, 0x99, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6,
                0xA7, 0xA8, 0xA9, 0xC0, 0x4F, 0xD0, 0xBC, 0xFF,
                0x68, 0xDC, 0x51, 0x42, 0x43, 0x44, 0x47, 0x48,
                0x52, 0x53, 0x54, 0x57, 0x56, 0x58, 0x63, 0x67,
                0x71, 0x9C, 0x9E, 0xCB, 0xCC, 0xCD, 0xDB, 0xDD,
                0xDF, 0xEC, 0xFC, 0xB0, 0x5B, 0xB2, 0xBF, 0x07,
                0x45, 0x55, 0xCE, 0xDE, 0x49, 0x69, 0x9A, 0x9B,
                0xAB, 0xAF, 0x5F, 0xB8, 0xB7, 0xAA, 0x8A, 0x8B,
                0x2B, 0x2C, 0x09, 0x21, 0x28, 0x65, 0x62, 0x64,
                0xB4, 0x38, 0x31, 0x34, 0x33, 0x70, 0x80, 0x24,
                0x22, 0x17, 0x29, 0x06, 0x20, 0x2A, 0x46, 0x66,
                0x1A, 0x35, 0x08, 0x39, 0x36, 0x30, 0x3A, 0x9F,
                0x8C, 0xAC, 0x72, 0x73, 0x74, 0x0A, 0x75, 0x76,
                0x77, 0x23, 0x15, 0x14, 0x04, 0x6A, 0x78, 0x3B,
                0xEE, 0x59, 0xEB, 0xED, 0xCF, 0xEF, 0xA0, 0x8E,
                0xAE, 0xFE, 0xFB, 0xFD, 0x8D, 0xAD, 0xA1, 0xBE,
                0xCA, 0x8F, 0x1B, 0xB9, 0x3C, 0x3D, 0xE1, 0x9D,
                0x90, 0xBD, 0xB3, 0xDA, 0xFA, 0xEA, 0x3E, 0x41
              };

  // Global palette mapped on to a RGB color space.
  private static readonly byte[] Palette =
             new byte[768]
              {
                0x00, 0x00, 0x00, 0x55, 0x00, 0x00, 0xAA, 0x00, 0x00, 0xFF, 0x00, 0x00,
                0x00, 0x24, 0x00, 0x55, 0x24, 0x00, 0xAA, 0x24, 0x00, 0xFF, 0x24, 0x00,
                0x00, 0x49, 0x00, 0x55, 0x49, 0x00, 0xAA, 0x49, 0x00, 0xFF, 0x49, 0x00,
                0x00, 0x6D, 0x00, 0x55, 0x6D, 0x00, 0xAA, 0x6D, 0x00, 0xFF, 0x6D, 0x00,
                0x00, 0x92, 0x00, 0x55, 0x92, 0x00, 0xAA, 0x92, 0x00, 0xFF, 0x92, 0x00,
                0x00, 0xB6, 0x00, 0x55, 0xB6, 0x00, 0xAA, 0xB6, 0x00, 0xFF, 0xB6, 0x00,
                0x00, 0xDB, 0x00, 0x55, 0xDB, 0x00, 0xAA, 0xDB, 0x00, 0xFF, 0xDB, 0x00,
                0x00, 0xFF, 0x00, 0x55, 0xFF, 0x00, 0xAA, 0xFF, 0x00, 0xFF, 0xFF, 0x00,
                0x00, 0x00, 0x24, 0x55, 0x00, 0x24, 0xAA, 0x00, 0x24, 0xFF, 0x00, 0x24,
                0x00, 0x24, 0x24, 0x55, 0x24, 0x24, 0xAA, 0x24, 0x24, 0xFF, 0x24, 0x24,
                0x00, 0x49, 0x24, 0x55, 0x49, 0x24, 0xAA, 0x49, 0x24, 0xFF, 0x49, 0x24,
                0x00, 0x6D, 0x24, 0x55, 0x6D, 0x24, 0xAA, 0x6D, 0x24, 0xFF, 0x6D, 0x24,
                0x00, 0x92, 0x24, 0x55, 0x92, 0x24, 0xAA, 0x92, 0x24, 0xFF, 0x92, 0x24,
                0x00, 0xB6, 0x24, 0x55, 0xB6, 0x24, 0xAA, 0xB6, 0x24, 0xFF, 0xB6, 0x24,
                0x00, 0xDB, 0x24, 0x55, 0xDB, 0x24, 0xAA, 0xDB, 0x24, 0xFF, 0xDB, 0x24,
                0x00, 0xFF, 0x24, 0x55, 0xFF, 0x24, 0xAA, 0xFF, 0x24, 0xFF, 0xFF, 0x24,
                0x00, 0x00, 0x49, 0x55, 0x00, 0x49, 0xAA, 0x00, 0x49, 0xFF, 0x00, 0x49,
                0x00, 0x24, 0x49, 0x55, 0x24, 0x49, 0xAA, 0x24, 0x49, 0xFF, 0x24, 0x49,
                0x00, 0x49, 0x49, 0x55, 0x49, 0x49, 0xAA, 0x49, 0x49, 0xFF, 0x49, 0x49,
                0x00, 0x6D, 0x49, 0x55, 0x6D, 0x49, 0xAA, 0x6D, 0x49, 0xFF, 0x6D, 0x49,
                0x00, 0x92, 0x49, 0x55, 0x92, 0x49, 0xAA, 0x92, 0x49, 0xFF, 0x92, 0x49,
                0x00, 0xB6, 0x49, 0x55, 0xB6, 0x49, 0xAA, 0xB6, 0x49, 0xFF, 0xB6, 0x49,
                0x00, 0xDB, 0x49, 0x55, 0xDB, 0x49, 0xAA, 0xDB, 0x49, 0xFF, 0xDB, 0x49,
                0x00, 0xFF, 0x49, 0x55, 0xFF, 0x49, 0xAA, 0xFF, 0x49, 0xFF, 0xFF, 0x49,
                0x00, 0x00, 0x6D, 0x55, 0x00, 0x6D, 0xAA, 0x00, 0x6D, 0xFF, 0x00, 0x6D,
                0x00, 0x24, 0x6D, 0x55, 0x24, 0x6D, 0xAA, 0x24, 0x6D, 0xFF, 0x24, 0x6D,
                0x00, 0x49, 0x6D, 0x55, 0x49, 0x6D, 0xAA, 0x49, 0x6D, 0xFF, 0x49, 0x6D,
                0x00, 0x6D, 0x6D, 0x55, 0x6D, 0x6D, 0xAA, 0x6D, 0x6D, 0xFF, 0x6D, 0x6D,
                0x00, 0x92, 0x6D, 0x55, 0x92, 0x6D, 0xAA, 0x92, 0x6D, 0xFF, 0x92, 0x6D,
                0x00, 0xB6, 0x6D, 0x55, 0xB6, 0x6D, 0xAA, 0xB6, 0x6D, 0xFF, 0xB6, 0x6D,
                0x00, 0xDB, 0x6D, 0x55, 0xDB, 0x6D, 0xAA, 0xDB, 0x6D, 0xFF, 0xDB, 0x6D,
                0x00, 0xFF, 0x6D, 0x55, 0xFF, 0x6D, 0xAA, 0xFF, 0x6D, 0xFF, 0xFF, 0x6D,
                0x00, 0x00, 0x92, 0x55, 0x00, 0x92, 0xAA, 0x00, 0x92, 0xFF, 0x00, 0x92,
                0x00, 0x24, 0x92, 0x55, 0x24, 0x92, 0xAA, 0x24, 0x92, 0xFF, 0x24, 0x92,
                0x00, 0x49, 0x92, 0x55, 0x49, 0x92, 0xAA, 0x49, 0x92, 0xFF, 0x49, 0x92,
                0x00, 0x6D, 0x92, 0x55, 0x6D, 0x92, 0xAA, 0x6D, 0x92, 0xFF, 0x6D, 0x92,
                0x00, 0x92, 0x92, 0x55, 0x92, 0x92, 0xAA, 0x92, 0x92, 0xFF, 0x92, 0x92,
                0x00, 0xB6, 0x92, 0x55, 0xB6, 0x92, 0xAA, 0xB6, 0x92, 0xFF, 0xB6, 0x92,
                0x00, 0xDB, 0x92, 0x55, 0xDB, 0x92, 0xAA, 0xDB, 0x92, 0xFF, 0xDB, 0x92,
                0x00, 0xFF, 0x92, 0x55, 0xFF, 0x92, 0xAA, 0xFF, 0x92, 0xFF, 0xFF, 0x92,
                0x00, 0x00, 0xB6, 0x55, 0x00, 0xB6, 0xAA, 0x00, 0xB6, 0xFF, 0x00, 0xB6,
                0x00, 0x24, 0xB6, 0x55, 0x24, 0xB6, 0xAA, 0x24, 0xB6, 0xFF, 0x24, 0xB6,
                0x00, 0x49, 0xB6, 0x55, 0x49, 0xB6, 0xAA, 0x49, 0xB6, 0xFF, 0x49, 0xB6,
                0x00, 0x6D, 0xB6, 0x55, 0x6D, 0xB6, 0xAA, 0x6D, 0xB6, 0xFF, 0x6D, 0xB6,
                0x00, 0x92, 0xB6, 0x55, 0x92, 0xB6, 0xAA, 0x92, 0xB6, 0xFF, 0x92, 0xB6,
                0x00, 0xB6, 0xB6, 0x55, 0xB6, 0xB6, 0xAA, 0xB6, 0xB6, 0xFF, 0xB6, 0xB6,
                0x00, 0xDB, 0xB6, 0x55, 0xDB, 0xB6, 0xAA, 0xDB, 0xB6, 0xFF, 0xDB, 0xB6,
                0x00, 0xFF, 0xB6, 0x55, 0xFF, 0xB6, 0xAA, 0xFF, 0xB6, 0xFF, 0xFF, 0xB6,
                0x00, 0x00, 0xDB, 0x55, 0x00, 0xDB, 0xAA, 0x00, 0xDB, 0xFF, 0x00, 0xDB,
                0x00, 0x24, 0xDB, 0x55, 0x24, 0xDB, 0xAA, 0x24, 0xDB, 0xFF, 0x24, 0xDB,
                0x00, 0x49, 0xDB, 0x55, 0x49, 0xDB, 0xAA, 0x49, 0xDB, 0xFF, 0x49, 0xDB,
                0x00, 0x6D, 0xDB, 0x55, 0x6D, 0xDB, 0xAA, 0x6D, 0xDB, 0xFF, 0x6D, 0xDB,
                0x00, 0x92, 0xDB, 0x55, 0x92, 0xDB, 0xAA, 0x92, 0xDB, 0xFF, 0x92, 0xDB,
                0x00, 0xB6, 0xDB, 0x55, 0xB6, 0xDB, 0xAA, 0xB6, 0xDB, 0xFF, 0xB6, 0xDB,
                0x00, 0xDB, 0xDB, 0x55, 0xDB, 0xDB, 0xAA, 0xDB, 0xDB, 0xFF, 0xDB, 0xDB,
                0x00, 0xFF, 0xDB, 0x55, 0xFF, 0xDB, 0xAA, 0xFF, 0xDB, 0xFF, 0xFF, 0xDB,
                0x00, 0x00, 0xFF, 0x55, 0x00, 0xFF, 0xAA, 0x00, 0xFF, 0xFF, 0x00, 0xFF,
                0x00, 0x24, 0xFF, 0x55, 0x24, 0xFF, 0xAA, 0x24, 0xFF, 0xFF, 0x24, 0xFF,
                0x00, 0x49, 0xFF, 0x55, 0x49, 0xFF, 0xAA, 0x49, 0xFF, 0xFF, 0x49, 0xFF,
                0x00, 0x6D, 0xFF, 0x55, 0x6D, 0xFF, 0xAA, 0x6D, 0xFF, 0xFF, 0x6D, 0xFF,
                0x00, 0x92, 0xFF, 0x55, 0x92, 0xFF, 0xAA, 0x92, 0xFF, 0xFF, 0x92, 0xFF,
                0x00, 0xB6, 0xFF, 0x55, 0xB6, 0xFF, 0xAA, 0xB6, 0xFF, 0xFF, 0xB6, 0xFF,
                0x00, 0xDB, 0xFF, 0x55, 0xDB, 0xFF, 0xAA, 0xDB, 0xFF, 0xFF, 0xDB, 0xFF,
                0x00, 0xFF, 0xFF, 0x55, 0xFF, 0xFF, 0xAA, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
              };
 }
}
