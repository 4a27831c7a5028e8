/*
 * Answers, from fixed in-memory tables, which font file on disk backs a font family and style, and
 * which styles each family is treated as having. Two public dictionaries give absolute font paths.
 * One is keyed by a packed family-and-style number from FontFamilyStyleHelper, and the other by
 * family alone for the regular face. The query methods read two private tables: a per-family list
 * of styles and a fixed set of four styles in use. Static field initializers build all tables once
 * and nothing in the class writes to them afterwards, so the methods keep no state between calls
 * and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLia.DocumentObjects
{
    /// <summary>
    /// Field initializers run in declaration order, so the two public path tables are built before
    /// the two private style tables. Building the packed table calls
    /// FontFamilyStyleHelper.ReturnFamilyStyle once per entry. If that helper or any initializer
    /// throws, the failure surfaces as a TypeInitializationException on first use of any member,
    /// and later uses of the class fail the same way.
    /// </summary>
    public static class FontReferences
    {
        /// <summary>
        /// Maps a packed family-and-style number to an absolute path under C:\Windows\Fonts. Each
        /// key is FontFamilyStyleHelper.ReturnFamilyStyle(family, style) cast to uint, with style
        /// being Regular, Bold, Italic|Bold or Italic, and each family here has all four. Lookups
        /// must build the key the same way, because only the number is stored, and the indexer
        /// throws KeyNotFoundException on a miss. The initializer adds entries through Add, so two
        /// pairs that pack to one number would make type initialization fail with
        /// ArgumentException. The readonly modifier fixes only the field reference; the public
        /// dictionary's contents stay open to change.
        /// </summary>
        public static readonly Dictionary<uint, string> FontFamilyStyleToFile_Windows7_March13 = new Dictionary<uint, string>
        {

			  {(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Agency,FontStyle.Regular) , @"C:\Windows\Fonts\agencyr.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Agency,FontStyle.Bold) , @"C:\Windows\Fonts\agencyb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Agency,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\agencyr.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Agency,FontStyle.Italic) , @"C:\Windows\Fonts\agencyr.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Angsana,FontStyle.Regular) , @"C:\Windows\Fonts\angsa.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Angsana,FontStyle.Bold) , @"C:\Windows\Fonts\angsab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Angsana,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\angsaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Angsana,FontStyle.Italic) , @"C:\Windows\Fonts\angsai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ArialUnicode,FontStyle.Regular) , @"C:\Windows\Fonts\arialuni.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ArialUnicode,FontStyle.Bold) , @"C:\Windows\Fonts\arialuni.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ArialUnicode,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\arialuni.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ArialUnicode,FontStyle.Italic) , @"C:\Windows\Fonts\arialuni.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Arial,FontStyle.Regular) , @"C:\Windows\Fonts\arial.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Arial,FontStyle.Bold) , @"C:\Windows\Fonts\arialbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Arial,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\arialbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Arial,FontStyle.Italic) , @"C:\Windows\Fonts\ariali.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BaskervilleOldFace,FontStyle.Regular) , @"C:\Windows\Fonts\baskvill.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BaskervilleOldFace,FontStyle.Bold) , @"C:\Windows\Fonts\baskvill.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BaskervilleOldFace,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\baskvill.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BaskervilleOldFace,FontStyle.Italic) , @"C:\Windows\Fonts\baskvill.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Batang,FontStyle.Regular) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Batang,FontStyle.Bold) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Batang,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Batang,FontStyle.Italic) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bell,FontStyle.Regular) , @"C:\Windows\Fonts\bell.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bell,FontStyle.Bold) , @"C:\Windows\Fonts\bellb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bell,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\bell.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bell,FontStyle.Italic) , @"C:\Windows\Fonts\belli.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bodoni,FontStyle.Regular) , @"C:\Windows\Fonts\bod_r.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bodoni,FontStyle.Bold) , @"C:\Windows\Fonts\bod_b.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bodoni,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\bod_bi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Bodoni,FontStyle.Italic) , @"C:\Windows\Fonts\bod_i.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookAntiqua,FontStyle.Regular) , @"C:\Windows\Fonts\bkant.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookAntiqua,FontStyle.Bold) , @"C:\Windows\Fonts\bkant.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookAntiqua,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\bkant.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookAntiqua,FontStyle.Italic) , @"C:\Windows\Fonts\bkant.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookmanOldStyle,FontStyle.Regular) , @"C:\Windows\Fonts\bookos.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookmanOldStyle,FontStyle.Bold) , @"C:\Windows\Fonts\bookosb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookmanOldStyle,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\bookosbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.BookmanOldStyle,FontStyle.Italic) , @"C:\Windows\Fonts\bookosi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Browallia,FontStyle.Regular) , @"C:\Windows\Fonts\browa.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Browallia,FontStyle.Bold) , @"C:\Windows\Fonts\browab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Browallia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\browaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Browallia,FontStyle.Italic) , @"C:\Windows\Fonts\browai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Calibri,FontStyle.Regular) , @"C:\Windows\Fonts\calibri.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Calibri,FontStyle.Bold) , @"C:\Windows\Fonts\calibrib.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Calibri,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\calibriz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Calibri,FontStyle.Italic) , @"C:\Windows\Fonts\calibrii.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cambria,FontStyle.Regular) , @"C:\Windows\Fonts\cambria.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cambria,FontStyle.Bold) , @"C:\Windows\Fonts\cambriab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cambria,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\cambriaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cambria,FontStyle.Italic) , @"C:\Windows\Fonts\cambriai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Candara,FontStyle.Regular) , @"C:\Windows\Fonts\Candara.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Candara,FontStyle.Bold) , @"C:\Windows\Fonts\Candarab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Candara,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\Candaraz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Candara,FontStyle.Italic) , @"C:\Windows\Fonts\Candarai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Centaur,FontStyle.Regular) , @"C:\Windows\Fonts\centaur.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Centaur,FontStyle.Bold) , @"C:\Windows\Fonts\centaur.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Centaur,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\centaur.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Centaur,FontStyle.Italic) , @"C:\Windows\Fonts\centaur.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturyGothic,FontStyle.Regular) , @"C:\Windows\Fonts\gothic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturyGothic,FontStyle.Bold) , @"C:\Windows\Fonts\gothicb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturyGothic,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\gothicbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturyGothic,FontStyle.Italic) , @"C:\Windows\Fonts\gothici.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturySchoolbook,FontStyle.Regular) , @"C:\Windows\Fonts\censcbk.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturySchoolbook,FontStyle.Bold) , @"C:\Windows\Fonts\schlbkb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturySchoolbook,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\schlbkbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CenturySchoolbook,FontStyle.Italic) , @"C:\Windows\Fonts\schlbki.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Chiller,FontStyle.Regular) , @"C:\Windows\Fonts\chiller.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Chiller,FontStyle.Bold) , @"C:\Windows\Fonts\chiller.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Chiller,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\chiller.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Chiller,FontStyle.Italic) , @"C:\Windows\Fonts\chiller.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ComicSans,FontStyle.Regular) , @"C:\Windows\Fonts\comic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ComicSans,FontStyle.Bold) , @"C:\Windows\Fonts\comicbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ComicSans,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\comic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.ComicSans,FontStyle.Italic) , @"C:\Windows\Fonts\comic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Consolas,FontStyle.Regular) , @"C:\Windows\Fonts\Consola.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Consolas,FontStyle.Bold) , @"C:\Windows\Fonts\Consolab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Consolas,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\Consolaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Consolas,FontStyle.Italic) , @"C:\Windows\Fonts\Consolai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Constantia,FontStyle.Regular) , @"C:\Windows\Fonts\constan.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Constantia,FontStyle.Bold) , @"C:\Windows\Fonts\constanb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Constantia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\constanz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Constantia,FontStyle.Italic) , @"C:\Windows\Fonts\constani.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Corbel,FontStyle.Regular) , @"C:\Windows\Fonts\corbel.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Corbel,FontStyle.Bold) , @"C:\Windows\Fonts\corbelb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Corbel,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\corbelz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Corbel,FontStyle.Italic) , @"C:\Windows\Fonts\corbeli.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cordia,FontStyle.Regular) , @"C:\Windows\Fonts\cordia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cordia,FontStyle.Bold) , @"C:\Windows\Fonts\cordiab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cordia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\cordiaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Cordia,FontStyle.Italic) , @"C:\Windows\Fonts\cordiai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CourierNew,FontStyle.Regular) , @"C:\Windows\Fonts\cour.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CourierNew,FontStyle.Bold) , @"C:\Windows\Fonts\courbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CourierNew,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\courbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.CourierNew,FontStyle.Italic) , @"C:\Windows\Fonts\couri.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dillenia,FontStyle.Regular) , @"C:\Windows\Fonts\upcdl.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dillenia,FontStyle.Bold) , @"C:\Windows\Fonts\upcdb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dillenia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\upcdbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dillenia,FontStyle.Italic) , @"C:\Windows\Fonts\upcdi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dotum,FontStyle.Regular) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dotum,FontStyle.Bold) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dotum,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Dotum,FontStyle.Italic) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Elephant,FontStyle.Regular) , @"C:\Windows\Fonts\elephnt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Elephant,FontStyle.Bold) , @"C:\Windows\Fonts\elephnt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Elephant,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\elephnt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Elephant,FontStyle.Italic) , @"C:\Windows\Fonts\elephnti.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Eucrosia,FontStyle.Regular) , @"C:\Windows\Fonts\upcel.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Eucrosia,FontStyle.Bold) , @"C:\Windows\Fonts\upceb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Eucrosia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\upcebi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Eucrosia,FontStyle.Italic) , @"C:\Windows\Fonts\upcei.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Euphemia,FontStyle.Regular) , @"C:\Windows\Fonts\euphemia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Euphemia,FontStyle.Bold) , @"C:\Windows\Fonts\euphemia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Euphemia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\euphemia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Euphemia,FontStyle.Italic) , @"C:\Windows\Fonts\euphemia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FangSong,FontStyle.Regular) , @"C:\Windows\Fonts\simfang.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FangSong,FontStyle.Bold) , @"C:\Windows\Fonts\simfang.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FangSong,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\simfang.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FangSong,FontStyle.Italic) , @"C:\Windows\Fonts\simfang.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicBook,FontStyle.Regular) , @"C:\Windows\Fonts\frabk.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicBook,FontStyle.Bold) , @"C:\Windows\Fonts\frabk.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicBook,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\frabk.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicBook,FontStyle.Italic) , @"C:\Windows\Fonts\frabkit.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicDemi,FontStyle.Regular) , @"C:\Windows\Fonts\fradm.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicDemi,FontStyle.Bold) , @"C:\Windows\Fonts\fradm.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicDemi,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\fradm.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FranklinGothicDemi,FontStyle.Italic) , @"C:\Windows\Fonts\fradmit.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Freesia,FontStyle.Regular) , @"C:\Windows\Fonts\upcfl.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Freesia,FontStyle.Bold) , @"C:\Windows\Fonts\upcfb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Freesia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\upcfbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Freesia,FontStyle.Italic) , @"C:\Windows\Fonts\upcfi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FreestyleScript,FontStyle.Regular) , @"C:\Windows\Fonts\freescpt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FreestyleScript,FontStyle.Bold) , @"C:\Windows\Fonts\freescpt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FreestyleScript,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\freescpt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.FreestyleScript,FontStyle.Italic) , @"C:\Windows\Fonts\freescpt.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Garamond,FontStyle.Regular) , @"C:\Windows\Fonts\GARA.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Garamond,FontStyle.Bold) , @"C:\Windows\Fonts\GARABD.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Garamond,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\GARA.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Garamond,FontStyle.Italic) , @"C:\Windows\Fonts\GARAIT.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Georgia,FontStyle.Regular) , @"C:\Windows\Fonts\georgia.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Georgia,FontStyle.Bold) , @"C:\Windows\Fonts\georgiab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Georgia,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\georgiaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Georgia,FontStyle.Italic) , @"C:\Windows\Fonts\georgiai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.GillSans,FontStyle.Regular) , @"C:\Windows\Fonts\gil_____.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.GillSans,FontStyle.Bold) , @"C:\Windows\Fonts\gilb____.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.GillSans,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\gilbi___.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.GillSans,FontStyle.Italic) , @"C:\Windows\Fonts\gili____.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gulim,FontStyle.Regular) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gulim,FontStyle.Bold) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gulim,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gulim,FontStyle.Italic) , @"C:\Windows\Fonts\gulim.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gungsuh,FontStyle.Regular) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gungsuh,FontStyle.Bold) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gungsuh,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Gungsuh,FontStyle.Italic) , @"C:\Windows\Fonts\batang.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Haettenschweiler,FontStyle.Regular) , @"C:\Windows\Fonts\hatten.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Haettenschweiler,FontStyle.Bold) , @"C:\Windows\Fonts\hatten.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Haettenschweiler,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\hatten.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Haettenschweiler,FontStyle.Italic) , @"C:\Windows\Fonts\hatten.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Impact,FontStyle.Regular) , @"C:\Windows\Fonts\impact.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Impact,FontStyle.Bold) , @"C:\Windows\Fonts\impact.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Impact,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\impact.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Impact,FontStyle.Italic) , @"C:\Windows\Fonts\impact.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Jasmine,FontStyle.Regular) , @"C:\Windows\Fonts\upcjl.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Jasmine,FontStyle.Bold) , @"C:\Windows\Fonts\upcjb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Jasmine,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\upcjbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Jasmine,FontStyle.Italic) , @"C:\Windows\Fonts\upcji.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Leelawadee,FontStyle.Regular) , @"C:\Windows\Fonts\leelawad.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Leelawadee,FontStyle.Bold) , @"C:\Windows\Fonts\leelawdb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Leelawadee,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\leelawdb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Leelawadee,FontStyle.Italic) , @"C:\Windows\Fonts\leelawad.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Lily,FontStyle.Regular) , @"C:\Windows\Fonts\upcll.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Lily,FontStyle.Bold) , @"C:\Windows\Fonts\upclb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Lily,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\upclbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Lily,FontStyle.Italic) , @"C:\Windows\Fonts\upcli.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaConsole,FontStyle.Regular) , @"C:\Windows\Fonts\lucon.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaConsole,FontStyle.Bold) , @"C:\Windows\Fonts\lucon.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaConsole,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\lucon.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaConsole,FontStyle.Italic) , @"C:\Windows\Fonts\lucon.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaSansUnicode,FontStyle.Regular) , @"C:\Windows\Fonts\LSANS.TTF"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaSansUnicode,FontStyle.Bold) , @"C:\Windows\Fonts\LSANSD.TTF"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaSansUnicode,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\LSANSDI.TTF"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.LucidaSansUnicode,FontStyle.Italic) , @"C:\Windows\Fonts\LSANSI.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MalgunGothic,FontStyle.Regular) , @"C:\Windows\Fonts\malgun.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MalgunGothic,FontStyle.Bold) , @"C:\Windows\Fonts\malgunbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MalgunGothic,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\malgun.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MalgunGothic,FontStyle.Italic) , @"C:\Windows\Fonts\malgun.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Meiryo,FontStyle.Regular) , @"C:\Windows\Fonts\meiryo.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Meiryo,FontStyle.Bold) , @"C:\Windows\Fonts\meiryob.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Meiryo,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\meiryo.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Meiryo,FontStyle.Italic) , @"C:\Windows\Fonts\meiryo.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MicrosoftSansSerif,FontStyle.Regular) , @"C:\Windows\Fonts\micross.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MicrosoftSansSerif,FontStyle.Bold) , @"C:\Windows\Fonts\micross.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MicrosoftSansSerif,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\micross.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MicrosoftSansSerif,FontStyle.Italic) , @"C:\Windows\Fonts\micross.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MingLiU,FontStyle.Regular) , @"C:\Windows\Fonts\mingliu.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MingLiU,FontStyle.Bold) , @"C:\Windows\Fonts\mingliub.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MingLiU,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\mingliu.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MingLiU,FontStyle.Italic) , @"C:\Windows\Fonts\mingliu.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSGothic,FontStyle.Regular) , @"C:\Windows\Fonts\msgothic.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSGothic,FontStyle.Bold) , @"C:\Windows\Fonts\msgothic.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSGothic,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\msgothic.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSGothic,FontStyle.Italic) , @"C:\Windows\Fonts\msgothic.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSMincho,FontStyle.Regular) , @"C:\Windows\Fonts\msmincho.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSMincho,FontStyle.Bold) , @"C:\Windows\Fonts\msmincho.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSMincho,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\msmincho.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSMincho,FontStyle.Italic) , @"C:\Windows\Fonts\msmincho.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSReferenceSansSerif,FontStyle.Regular) , @"C:\Windows\Fonts\REFSAN.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSReferenceSansSerif,FontStyle.Bold) , @"C:\Windows\Fonts\REFSAN.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSReferenceSansSerif,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\REFSAN.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.MSReferenceSansSerif,FontStyle.Italic) , @"C:\Windows\Fonts\REFSAN.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.OCRAExtended,FontStyle.Regular) , @"C:\Windows\Fonts\ocraext.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.OCRAExtended,FontStyle.Bold) , @"C:\Windows\Fonts\ocraext.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.OCRAExtended,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\ocraext.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.OCRAExtended,FontStyle.Italic) , @"C:\Windows\Fonts\ocraext.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.PalatinoLinotype,FontStyle.Regular) , @"C:\Windows\Fonts\pala.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.PalatinoLinotype,FontStyle.Bold) , @"C:\Windows\Fonts\palab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.PalatinoLinotype,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\palabi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.PalatinoLinotype,FontStyle.Italic) , @"C:\Windows\Fonts\palai.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Rockwell,FontStyle.Regular) , @"C:\Windows\Fonts\rock.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Rockwell,FontStyle.Bold) , @"C:\Windows\Fonts\rockb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Rockwell,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\rockbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Rockwell,FontStyle.Italic) , @"C:\Windows\Fonts\rocki.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SegoeUI,FontStyle.Regular) , @"C:\Windows\Fonts\segoeui.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SegoeUI,FontStyle.Bold) , @"C:\Windows\Fonts\segoeuib.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SegoeUI,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\segoeuiz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SegoeUI,FontStyle.Italic) , @"C:\Windows\Fonts\segoeuii.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimHei,FontStyle.Regular) , @"C:\Windows\Fonts\simhei.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimHei,FontStyle.Bold) , @"C:\Windows\Fonts\simhei.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimHei,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\simhei.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimHei,FontStyle.Italic) , @"C:\Windows\Fonts\simhei.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimSun,FontStyle.Regular) , @"C:\Windows\Fonts\simsun.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimSun,FontStyle.Bold) , @"C:\Windows\Fonts\simsunb.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimSun,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\simsun.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.SimSun,FontStyle.Italic) , @"C:\Windows\Fonts\simsun.ttc"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Sylfaen,FontStyle.Regular) , @"C:\Windows\Fonts\sylfaen.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Sylfaen,FontStyle.Bold) , @"C:\Windows\Fonts\sylfaen.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Sylfaen,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\sylfaen.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Sylfaen,FontStyle.Italic) , @"C:\Windows\Fonts\sylfaen.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Symbol,FontStyle.Regular) , @"C:\Windows\Fonts\symbol.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Symbol,FontStyle.Bold) , @"C:\Windows\Fonts\symbol.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Symbol,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\symbol.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Symbol,FontStyle.Italic) , @"C:\Windows\Fonts\symbol.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Tahoma,FontStyle.Regular) , @"C:\Windows\Fonts\tahoma.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Tahoma,FontStyle.Bold) , @"C:\Windows\Fonts\tahomabd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Tahoma,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\tahoma.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Tahoma,FontStyle.Italic) , @"C:\Windows\Fonts\tahoma.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THKrub,FontStyle.Regular) , @"C:\Windows\Fonts\TH Krub.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THKrub,FontStyle.Bold) , @"C:\Windows\Fonts\TH Krub Bold.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THKrub,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\TH Krub Bold Italic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THKrub,FontStyle.Italic) , @"C:\Windows\Fonts\TH Krub Italic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THSarabun,FontStyle.Regular) , @"C:\Windows\Fonts\THSarabun.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THSarabun,FontStyle.Bold) , @"C:\Windows\Fonts\THSarabun Bold.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THSarabun,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\THSarabun BoldItalic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.THSarabun,FontStyle.Italic) , @"C:\Windows\Fonts\THSarabun Italic.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.TimesNewRoman,FontStyle.Regular) , @"C:\Windows\Fonts\times.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.TimesNewRoman,FontStyle.Bold) , @"C:\Windows\Fonts\timesbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.TimesNewRoman,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\timesbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.TimesNewRoman,FontStyle.Italic) , @"C:\Windows\Fonts\timesi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Trebuchet,FontStyle.Regular) , @"C:\Windows\Fonts\trebuc.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Trebuchet,FontStyle.Bold) , @"C:\Windows\Fonts\trebucbd.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Trebuchet,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\trebucbi.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Trebuchet,FontStyle.Italic) , @"C:\Windows\Fonts\trebucit.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Verdana,FontStyle.Regular) , @"C:\Windows\Fonts\verdana.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Verdana,FontStyle.Bold) , @"C:\Windows\Fonts\verdanab.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Verdana,FontStyle.Italic | FontStyle.Bold) , @"C:\Windows\Fonts\verdanaz.ttf"},
{(uint)FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Verdana,FontStyle.Italic) , @"C:\Windows\Fonts\verdanai.ttf"},

		};
        /// <summary>
        /// Maps a family alone to the path of its regular face, for callers that have neither a
        /// style nor a packed key. For each family the path matches that family's Regular entry in
        /// the packed table; for example, Bodoni gives bod_r.ttf in both, so editing one table
        /// without the other lets them disagree. Some families share a file: Dotum and Gulim both
        /// give gulim.ttc, and Batang and Gungsuh both give batang.ttc. A .ttc is a TrueType
        /// collection of several faces, so the path does not by itself pick the face. Paths are
        /// plain strings and nothing here checks that the files exist.
        /// </summary>
        public static readonly Dictionary<FontFamily, string> RegularFontFamiliesToFile_Windows7_March13 = new Dictionary<FontFamily, string>
{
								
			{FontFamily.Agency, @"C:\Windows\Fonts\agencyr.ttf"},
{FontFamily.Angsana, @"C:\Windows\Fonts\angsa.ttf"},
{FontFamily.ArialUnicode, @"C:\Windows\Fonts\arialuni.ttf"},
{FontFamily.Arial, @"C:\Windows\Fonts\arial.ttf"},
{FontFamily.BaskervilleOldFace, @"C:\Windows\Fonts\baskvill.ttf"},
{FontFamily.Batang, @"C:\Windows\Fonts\batang.ttc"},
{FontFamily.Bell, @"C:\Windows\Fonts\bell.ttf"},
{FontFamily.Bodoni, @"C:\Windows\Fonts\bod_r.ttf"},
{FontFamily.BookAntiqua, @"C:\Windows\Fonts\bkant.ttf"},
{FontFamily.BookmanOldStyle, @"C:\Windows\Fonts\bookos.ttf"},
{FontFamily.Browallia, @"C:\Windows\Fonts\browa.ttf"},
{FontFamily.Calibri, @"C:\Windows\Fonts\calibri.ttf"},
{FontFamily.Cambria, @"C:\Windows\Fonts\cambria.ttc"},
{FontFamily.Candara, @"C:\Windows\Fonts\Candara.ttf"},
{FontFamily.Centaur, @"C:\Windows\Fonts\centaur.ttf"},
{FontFamily.Cordia, @"C:\Windows\Fonts\cordia.ttf"},
{FontFamily.CenturyGothic, @"C:\Windows\Fonts\gothic.ttf"},
{FontFamily.CenturySchoolbook, @"C:\Windows\Fonts\censcbk.ttf"},
{FontFamily.Chiller, @"C:\Windows\Fonts\chiller.ttf"},
{FontFamily.ComicSans, @"C:\Windows\Fonts\comic.ttf"},
{FontFamily.Consolas, @"C:\Windows\Fonts\Consola.ttf"},
{FontFamily.Constantia, @"C:\Windows\Fonts\constan.ttf"},
{FontFamily.Corbel, @"C:\Windows\Fonts\corbel.ttf"},
{FontFamily.CourierNew, @"C:\Windows\Fonts\cour.ttf"},
{FontFamily.Dillenia, @"C:\Windows\Fonts\upcdl.ttf"},
{FontFamily.Dotum, @"C:\Windows\Fonts\gulim.ttc"},
{FontFamily.Elephant, @"C:\Windows\Fonts\elephnt.ttf"},
{FontFamily.Eucrosia, @"C:\Windows\Fonts\upcel.ttf"},
{FontFamily.Euphemia, @"C:\Windows\Fonts\euphemia.ttf"},
{FontFamily.FangSong, @"C:\Windows\Fonts\simfang.ttf"},
{FontFamily.FranklinGothicBook, @"C:\Windows\Fonts\frabk.ttf"},
{FontFamily.FranklinGothicDemi, @"C:\Windows\Fonts\fradm.ttf"},
{FontFamily.Freesia, @"C:\Windows\Fonts\upcfl.ttf"},
{FontFamily.FreestyleScript, @"C:\Windows\Fonts\freescpt.ttf"},
{FontFamily.Garamond, @"C:\Windows\Fonts\GARA.ttf"},
{FontFamily.Georgia, @"C:\Windows\Fonts\georgia.ttf"},
{FontFamily.GillSans, @"C:\Windows\Fonts\gil_____.ttf"},
{FontFamily.Gulim, @"C:\Windows\Fonts\gulim.ttc"},
{FontFamily.Gungsuh, @"C:\Windows\Fonts\batang.ttc"},
{FontFamily.Haettenschweiler, @"C:\Windows\Fonts\hatten.ttf"},
{FontFamily.Impact, @"C:\Windows\Fonts\impact.ttf"},
{FontFamily.Jasmine, @"C:\Windows\Fonts\upcjl.ttf"},
{FontFamily.Leelawadee, @"C:\Windows\Fonts\leelawad.ttf"},
{FontFamily.Lily, @"C:\Windows\Fonts\upcll.ttf"},
{FontFamily.LucidaConsole, @"C:\Windows\Fonts\lucon.ttf"},
{FontFamily.LucidaSansUnicode, @"C:\Windows\Fonts\LSANS.TTF"},
{FontFamily.MalgunGothic, @"C:\Windows\Fonts\malgun.ttf"},
{FontFamily.Meiryo, @"C:\Windows\Fonts\meiryo.ttc"},
{FontFamily.MicrosoftSansSerif, @"C:\Windows\Fonts\micross.ttf"},
{FontFamily.MingLiU, @"C:\Windows\Fonts\mingliu.ttc"},
{FontFamily.MSGothic, @"C:\Windows\Fonts\msgothic.ttc"},
{FontFamily.MSMincho, @"C:\Windows\Fonts\msmincho.ttc"},
{FontFamily.MSReferenceSansSerif, @"C:\Windows\Fonts\REFSAN.ttf"},
{FontFamily.OCRAExtended, @"C:\Windows\Fonts\ocraext.ttf"},
{FontFamily.PalatinoLinotype, @"C:\Windows\Fonts\pala.ttf"},
{FontFamily.Rockwell, @"C:\Windows\Fonts\rock.ttf"},
{FontFamily.SegoeUI, @"C:\Windows\Fonts\segoeui.ttf"},
{FontFamily.SimHei, @"C:\Windows\Fonts\simhei.ttf"},
{FontFamily.SimSun, @"C:\Windows\Fonts\simsun.ttc"},
{FontFamily.Sylfaen, @"C:\Windows\Fonts\sylfaen.ttf"},
{FontFamily.Symbol, @"C:\Windows\Fonts\symbol.ttf"},
{FontFamily.Tahoma, @"C:\Windows\Fonts\tahoma.ttf"},
{FontFamily.THKrub, @"C:\Windows\Fonts\TH Krub.ttf"},
{FontFamily.THSarabun, @"C:\Windows\Fonts\THSarabun.ttf"},
{FontFamily.TimesNewRoman, @"C:\Windows\Fonts\times.ttf"},
{FontFamily.Trebuchet, @"C:\Windows\Fonts\trebuc.ttf"},
{FontFamily.Verdana, @"C:\Windows\Fonts\verdana.ttf"},


		};

        /// <summary>
        /// Gives the styles _familyStyleDictionary lists for a family, or an empty list for a
        /// family it does not hold. The other queries go by this list, not by the packed path
        /// table. The path table still has entries for styles a family lacks here, pointing at
        /// another face of the same family. For example, Agency Italic and Agency Italic|Bold both
        /// give agencyr.ttf, the Regular file, and Leelawadee Italic|Bold gives leelawdb.ttf, the
        /// Bold file. Checking a style against this list tells a caller whether the class counts
        /// that style as supported before trusting a looked-up path.
        /// </summary>
        public static List<FontStyle> GetSupportedStyles(FontFamily inputFamily)
        {
            // Starts as a new empty list, so a family missing from _familyStyleDictionary still
            // gets a non-null result that callers can loop over or test with Count == 0 without a
            // null check. Each miss allocates its own list, so two callers asking about an unknown
            // family do not share it. Filling one of those lists has no effect on the table. For a
            // known family this list is replaced by the stored one below.
            List<FontStyle> outputStyles = new List<FontStyle>();

            // ContainsKey guards the indexer on the next statement, which throws
            // KeyNotFoundException for an absent key. The dictionary was built without a custom
            // comparer, so the family must equal a key under the default equality for FontFamily.
            // The families keyed here are the same ones keyed in the path tables, so a family that
            // resolves to a path also resolves here.
            if (_familyStyleDictionary.ContainsKey(inputFamily))
            {
                // Replaces the empty default with the table's own list, in initializer order. For
                // example, ComicSans gives Regular, Bold; FranklinGothicDemi gives Regular,
                // Italic; and Arial gives Regular, Bold, Italic|Bold, Italic. The list object is
                // handed out as is, not copied, so items a caller adds or removes change what
                // SupportsStyle and SupportsAllStyles answer for that family from then on.
                outputStyles = _familyStyleDictionary[inputFamily];
            }

            // The result is never null here: it is either the fresh empty list or a list from the
            // initializer, and no initializer entry is null. An empty result means the family is
            // unknown, since no family in the table has an empty list.
            return outputStyles;
        }

        /// <summary>
        /// Reports whether a family's style list is as long as the four-entry
        /// _currentlySupportedStyles. Arial lists Regular, Bold, Italic|Bold and Italic, and Count
        /// 4 equals 4, so it gives true. Bell lists Regular, Bold and Italic, Count 3, so it gives
        /// false. ArialUnicode lists only Regular, Count 1, so it also gives false. The answer
        /// follows both lists as they are at call time, so it changes if either changes, for
        /// instance through the list returned by GetSupportedStyles.
        /// </summary>
        public static bool SupportsAllStyles(FontFamily inputFamily)
        {
            // Defaults to true, and only the branch below clears it. Any call that skips that
            // branch reports full support, including one for a family absent from
            // _familyStyleDictionary. SupportsStyle returns false for every style of an absent
            // family, so the two methods can disagree about the same family.
            bool supportsAllStyles = true;

            // The && short-circuits, so the indexer runs only after ContainsKey has found the
            // family and cannot throw KeyNotFoundException here. Tahoma's list holds Regular and
            // Bold, so Count 2 is compared with 4; 2 != 4 and the flag is cleared. Verdana's list
            // has Count 4, so 4 != 4 is false and the flag stays true.
            if (_familyStyleDictionary.ContainsKey(inputFamily) && _familyStyleDictionary[inputFamily].Count != _currentlySupportedStyles.Count)
            {
                // Reached only for a known family whose list length differs from that of
                // _currentlySupportedStyles. With the tables as initialized, every family with
                // fewer than four styles lands here, for example Agency with 2, Bell with 3 and
                // BaskervilleOldFace with 1. Only the count matters, not which styles the list
                // holds.
                supportsAllStyles = false;
            }

            // Single exit: true for an unknown family or one whose list length equals the style
            // set's, false otherwise. The method reads both tables and writes to neither.
            return supportsAllStyles;
        }

        /// <summary>
        /// Tells whether one exact style value is in a family's list. The value is matched whole,
        /// never split into flags. Bell lists Regular, Bold and Italic but not Italic|Bold, so
        /// SupportsStyle(Bell, FontStyle.Italic | FontStyle.Bold) is false even though Bold and
        /// Italic each give true. IsCurrentlySupportedStyle answers the question without a family,
        /// so a style can pass there and still fail here; Italic does so for Tahoma.
        /// </summary>
        public static bool SupportsStyle(FontFamily family, FontStyle style)
        {
            // False unless both lookups succeed. An absent family and a style missing from the
            // family's list both end on this default, and the caller cannot tell which caused it.
            // ArialUnicode with Bold and an unknown family with Regular both give false.
            bool supportsStyle = false;

            // The family check runs first and short-circuits, so the indexer never runs for an
            // absent family. Contains scans a list of at most four entries using the default
            // equality for FontStyle. Elephant's list is Regular, Italic, so Italic gives true and
            // Bold gives false. The packed path table still maps Elephant Bold to elephnt.ttf, the
            // same file as Elephant Regular.
            if (_familyStyleDictionary.ContainsKey(family) && _familyStyleDictionary[family].Contains(style))
            {
                // Set only when the exact FontStyle value is in the family's list; once set,
                // nothing resets it before the return.
                supportsStyle = true;
            }

            // Returns the flag without side effects. Neither table is changed, so repeated calls
            // with the same arguments give the same answer while the tables stay as initialized.
            return supportsStyle;
        }

        /// <summary>
        /// Tests a style against the fixed four-value set only, with no family involved. Passing
        /// here does not mean a given family has the style: Italic passes, yet MalgunGothic lists
        /// only Regular and Bold. Italic|Bold passes as one listed value. These four are also the
        /// only styles used to build keys of the packed path table, so a style that fails here was
        /// used for no key there.
        /// </summary>
        public static bool IsCurrentlySupportedStyle(FontStyle style)
        {
            // False by default; only an exact match in _currentlySupportedStyles below sets it,
            // and nothing resets it afterwards.
            bool isSupportedStyle = false;

            // List.Contains scans the four entries in order using the default equality for
            // FontStyle. Regular, Bold, Italic|Bold and Italic each match one entry. Any other
            // value, such as a different combination of flags, matches none and leaves the flag
            // false.
            if (_currentlySupportedStyles.Contains(style))
            {
                // Set only on a match; this is the sole way the method returns true.
                isSupportedStyle = true;
            }

            // The answer depends only on the fixed four-style list and not on any family table.
            return isSupportedStyle;
        }

        /// <summary>
        /// The four styles the class works with, in the order Regular, Bold, Italic|Bold, Italic,
        /// which is the same order each family's four entries take in the packed path table. Its
        /// Count of 4 is what SupportsAllStyles measures every family list against. Adding a fifth
        /// style here would make Arial and every other four-entry family stop counting as complete.
        /// Removing one would have the same effect, because their count would then exceed the
        /// set's. The field is private and not readonly, and no member of the class reassigns or
        /// modifies it.
        /// </summary>
        private static List<FontStyle> _currentlySupportedStyles = new List<FontStyle>
        {
            FontStyle.Regular,
            FontStyle.Bold,
            FontStyle.Italic | FontStyle.Bold,
            FontStyle.Italic
        };

        /// <summary>
        /// Per-family list of the styles the query methods accept. Every list starts with Regular
        /// and uses only the four values of _currentlySupportedStyles. Single-entry families such
        /// as Impact, Symbol and Gulim hold Regular alone. Partial families hold Regular plus one
        /// or two others, for example Elephant with Italic or Garamond with Bold and Italic. Field
        /// initializers run in textual order, so this field is still null while the public path
        /// tables above are built. An initializer there that read it would throw
        /// NullReferenceException during type initialization.
        /// </summary>
        private static Dictionary<FontFamily, List<FontStyle>> _familyStyleDictionary = new Dictionary<FontFamily, List<FontStyle>>
        {
																					
			{FontFamily.Agency, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.Angsana, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.ArialUnicode, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Arial, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.BaskervilleOldFace, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Batang, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Bell, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Bodoni, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.BookAntiqua, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.BookmanOldStyle, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Browallia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Calibri, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Cambria, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Candara, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Centaur, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Cordia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.CenturyGothic, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.CenturySchoolbook, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Chiller, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.ComicSans, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.Consolas, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Constantia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Corbel, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.CourierNew, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Dillenia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Dotum, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Elephant, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Eucrosia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Euphemia, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.FangSong, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.FranklinGothicBook, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Italic
																						}
																					},
			{FontFamily.FranklinGothicDemi, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Freesia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.FreestyleScript, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Garamond, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Georgia, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.GillSans, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Gulim, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Gungsuh, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Haettenschweiler, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Impact, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Jasmine, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Leelawadee, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.Lily, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.LucidaConsole, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.LucidaSansUnicode, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.MalgunGothic, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.Meiryo, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.MicrosoftSansSerif, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.MingLiU, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.MSGothic, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.MSMincho, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.MSReferenceSansSerif, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.OCRAExtended, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.PalatinoLinotype, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Rockwell, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.SegoeUI, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.SimHei, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.SimSun, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.Sylfaen, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Symbol, new List<FontStyle>
																						{
																						FontStyle.Regular
																						}
																					},
			{FontFamily.Tahoma, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold
																						}
																					},
			{FontFamily.THKrub, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.THSarabun, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.TimesNewRoman, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Trebuchet, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},
			{FontFamily.Verdana, new List<FontStyle>
																						{
																						FontStyle.Regular,
			FontStyle.Bold,
			FontStyle.Italic | FontStyle.Bold,
			FontStyle.Italic
																						}
																					},


		};
    }
}
