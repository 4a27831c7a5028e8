/*
 * Gathers what a PDF font needs later: its subtype, a flag, two parsed maps and a converted copy
 * of its embedded program. The constructor reads the font dictionary returned by FJ twice, first
 * in LoadCharacterMaps and then in LoadEmbeddedFont, and that order matters. Fonts without the
 * flag and outside three excluded subtypes get an encoding map, read from a named resource file or
 * an embedded stream. They also get a collection map, read from a file named by two strings nested
 * in the dictionary. Embedded fonts have their stream bytes kept in FontFile and passed with both
 * subtypes to GUC. Resource files resolve under a directory built from ImGearPDF.W.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.IO;

    internal class FontData
    {
        /// <summary>
        /// Raw bytes of the embedded stream. Stays null when the font is not embedded or when none
        /// of the three stream keys is present.
        /// </summary>
        internal byte[] FontFile;
        /// <summary>
        /// Result of GUC.I on FontFile; null whenever FontFile is null.
        /// </summary>
        internal byte[] ConvertedFont;
        /// <summary>
        /// Both maps are set only in the branch of LoadCharacterMaps that handles fonts without the
        /// flag; otherwise they stay null.
        /// </summary>
        internal FTC EncodingMap;
        internal FTC CollectionMap;
        /// <summary>
        /// Starts as a default name and is overwritten from the dictionary's entry. ReadFontFile
        /// overwrites it again for one subtype.
        /// </summary>
        internal string Subtype;
        internal bool HasToUnicode;
        internal ImGearPDEFont Font { get; set; }

        /// <summary>
        /// Stays empty unless the embedded stream's dictionary names a subtype.
        /// </summary>
        internal string EmbeddedSubtype { get; set; }

        public FontData(ImGearPDEFont font)
        {
            this.FontFile = null;
            this.Subtype = CVC.B(0x741f);
            this.EmbeddedSubtype = "";
            this.Font = font;
            this.HasToUnicode = false;
            // Must run before LoadEmbeddedFont, because it sets Subtype, which ReadFontFile tests
            // and GUC receives.
            this.LoadCharacterMaps();
            this.LoadEmbeddedFont();
        }

        private string GetResourcePath()
        {
            return (ImGearPDF.W + CVC.B(0x730b));
        }

        /// <summary>
        /// Joins directory and name by plain concatenation. It throws FileNotFoundException unless
        /// the full path starts with the directory's full path, compared case-insensitively. With
        /// root "/app/res/", the name "../x" resolves to "/app/x" and is rejected.
        /// </summary>
        private static string GetResourceFile(string directory, string name)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator keeps a sibling such as "/app/res2/x" from matching the root
            // "/app/res".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string path = Path.GetFullPath(directory + name);
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new FileNotFoundException(null, name);
            }
            return path;
        }

        private void LoadCharacterMaps()
        {
            Stream inStream;
            ImGearPDFBasDict fJ = this.Font.FJ();
            if (fJ.Known(new ImGearPDFAtom(CVC.B(0xb99))))
            {
                ImGearPDFBasObj obj2 = fJ.Get(new ImGearPDFAtom(CVC.B(0xb99)));
                if (obj2 is ImGearPDFBasName)
                {
                    ImGearPDFBasName name = (ImGearPDFBasName) obj2;
                    this.Subtype = name.Value.String;
                }
            }
            if (fJ.Known(new ImGearPDFAtom(CVC.B(0x7330))))
            {
                this.HasToUnicode = true;
            }
            // Maps are built only when the flag entry is absent and the subtype is none of the
            // three excluded names.
            if ((!this.HasToUnicode && (this.Subtype != CVC.B(0x7343))) && ((this.Subtype != CVC.B(0x734e)) && (this.Subtype != CVC.B(0x735f))))
            {
                ImGearPDFBasObj obj3 = fJ.Get(new ImGearPDFAtom(CVC.B(0x736a)));
                ITC itc = new ITC();
                this.EncodingMap = null;
                string filename = this.GetResourcePath();
                // A name selects a resource file. Any other value is cast to a stream, so a value
                // that is neither throws here.
                if (obj3 is ImGearPDFBasName)
                {
                    inStream = new FileStream(GetResourceFile(filename, (obj3 as ImGearPDFBasName).Value.String), FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // The stream's bytes are wrapped in a MemoryStream, which is read after the
                    // PDF stream object is disposed.
                    using (ImGearPDFBasStream stream = (ImGearPDFBasStream) obj3)
                    {
                        inStream = new MemoryStream(stream.Value);
                    }
                }
                // The same ITC instance parses both maps, and each call receives the resource
                // directory along with the stream.
                this.EncodingMap = itc.V(filename, inStream);
                inStream.Close();
                this.CollectionMap = null;
                // Follows a fixed chain: an array entry, its first element as a dictionary, a
                // nested dictionary, then two string entries. A missing link or a different type
                // makes a later cast or access throw.
                ImGearPDFBasObj obj4 = fJ.Get(new ImGearPDFAtom(CVC.B(0x737b)));
                ImGearPDFBasObj obj5 = (obj4 as ImGearPDFBasArray).Get(0);
                ImGearPDFBasObj obj6 = (obj5 as ImGearPDFBasDict).Get(new ImGearPDFAtom(CVC.B(0x739a)));
                ImGearPDFBasObj obj7 = (obj6 as ImGearPDFBasDict).Get(new ImGearPDFAtom(CVC.B(0x7108)));
                ImGearPDFBasObj obj8 = (obj6 as ImGearPDFBasDict).Get(new ImGearPDFAtom(CVC.B(0x70f7)));
                string baseName = (obj7 as ImGearPDFBasString).Value;
                // One special value skips file loading and builds the map from that name.
                // Otherwise the file name is the second string, a separator string, the first
                // string and a suffix.
                if (baseName != CVC.B(0x6be8))
                {
                    string str3 = (obj8 as ImGearPDFBasString).Value + CVC.B(0x1981) + baseName + CVC.B(0x73b5);
                    inStream = new FileStream(GetResourceFile(filename, str3), FileMode.Open, FileAccess.Read);
                    this.CollectionMap = itc.V(filename, inStream);
                    inStream.Close();
                }
                else
                {
                    this.CollectionMap = new FTC(CVC.B(0x6be8));
                }
                // The chain objects are released innermost first, after both maps are built.
                if (obj8 != null)
                {
                    obj8.Dispose();
                }
                if (obj7 != null)
                {
                    obj7.Dispose();
                }
                if (obj6 != null)
                {
                    obj6.Dispose();
                }
                if (obj5 != null)
                {
                    obj5.Dispose();
                }
                if (obj4 != null)
                {
                    obj4.Dispose();
                }
            }
        }

        private void LoadEmbeddedFont()
        {
            if (this.Font.IsEmbedded)
            {
                this.ConvertEmbeddedFont();
            }
        }

        private void ConvertEmbeddedFont()
        {
            this.ReadFontFile();
            if (this.FontFile != null)
            {
                GUC guc = new GUC(this.FontFile, this.Subtype, this.EmbeddedSubtype);
                this.ConvertedFont = guc.I();
            }
        }

        private void ReadFontFile()
        {
            ImGearPDFBasDict fJ = this.Font.FJ();
            // For one subtype, the dictionary is replaced by the first element of an array entry
            // and Subtype is re-read from it, so GUC receives the inner subtype.
            if (this.Subtype == CVC.B(0x73c0))
            {
                fJ = (ImGearPDFBasDict) (fJ.Get(new ImGearPDFAtom(CVC.B(0x737b))) as ImGearPDFBasArray).Get(0);
                ImGearPDFBasObj obj2 = fJ.Get(new ImGearPDFAtom(CVC.B(0xb99)));
                if (obj2 is ImGearPDFBasName)
                {
                    ImGearPDFBasName name = (ImGearPDFBasName) obj2;
                    this.Subtype = name.Value.String;
                }
            }
            ImGearPDFBasDict dict = (ImGearPDFBasDict) fJ.Get(new ImGearPDFAtom(CVC.B(0x73cb)));
            ImGearPDFBasStream stream = null;
            // Three stream keys are tried in order, and the first one present wins.
            stream = this.GetStream(dict, CVC.B(0x73e8));
            if (stream == null)
            {
                stream = this.GetStream(dict, CVC.B(0x73f9));
            }
            if (stream == null)
            {
                stream = this.GetStream(dict, CVC.B(0x740c));
            }
            if (stream != null)
            {
                // The stream's dictionary is read only for its subtype entry; the dictionary and
                // the stream are both disposed once FontFile is taken.
                using (ImGearPDFBasDict dict2 = stream.Dict)
                {
                    ImGearPDFAtom key = new ImGearPDFAtom(CVC.B(0xb99));
                    if (dict2.Known(key))
                    {
                        using (ImGearPDFBasObj obj5 = dict2.Get(key))
                        {
                            if (obj5 is ImGearPDFBasName)
                            {
                                this.EmbeddedSubtype = (obj5 as ImGearPDFBasName).Value.String;
                            }
                        }
                    }
                    this.FontFile = stream.Value;
                }
                stream.Dispose();
            }
        }

        /// <summary>
        /// Returns null when the key is absent. A present value that is not a stream throws on the
        /// cast.
        /// </summary>
        private ImGearPDFBasStream GetStream(ImGearPDFBasDict dict, string keyName)
        {
            ImGearPDFAtom key = new ImGearPDFAtom(keyName);
            if (dict.Known(key))
            {
                return (ImGearPDFBasStream) dict.Get(key);
            }
            return null;
        }
    }
}
