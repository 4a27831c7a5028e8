/*
 * Keeps a user word list for OCR in memory and stores it as a text file with one word per line.
 * The file is encoded in the code page chosen by the file extension or by the CodePage property.
 * The constructor that takes a path loads the file when it exists. The default constructor points
 * at a file in the temp directory named after ImGearOCR.DefaultDictionaryFileName and loads
 * nothing. Edits set a modified flag, and Flush or Dispose writes the list back only when that
 * flag is set.
 */
namespace ImageGear.OCR
{
    using A;
    using ImageGear.Core;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class ImGearOCRDictionary : IDisposable, ICollection<string>, IEnumerable<string>, System.Collections.IEnumerable
    {
        private bool disposed;
        /// <summary>
        /// Set by Add, Clear and a successful Remove; cleared after a load that found a file and
        /// after each save.
        /// </summary>
        private bool modified;
        private string dictionaryFileBase;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Empty means the extension is derived from CodePage; otherwise it holds the extension
        /// given to the path constructor.
        /// </summary>
        private string fileExtension = "";
        private ImGearOCRDictionaryCodePage codePage = ImGearOCRDictionaryCodePage.LATIN1;
        private readonly List<string> words = new List<string>();

        public ImGearOCRDictionary()
        {
            string str = ImGearOCR.DefaultDictionaryFileName;
            string tempPath = Path.GetTempPath();
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(str);
            string extension = Path.GetExtension(str);
            this.codePage = this.GetCodePageFromExtension(extension);
            // GetTempPath ends in a separator, so GetDirectoryName returns the temp directory
            // itself; fileExtension stays empty, so the extension comes from the code page.
            this.DictionaryFileBase = Path.Combine(Path.GetDirectoryName(tempPath), fileNameWithoutExtension);
        }

        public ImGearOCRDictionary(string dictionaryFilePath)
        {
            if ((dictionaryFilePath == null) || (dictionaryFilePath == ""))
            {
                throw new ImGearOCRException("Dictionary file name cannot be empty. If you want to use default dictionary use ImGearOCRDictionary() constructor.");
            }
            string fullPath = Path.GetFullPath(dictionaryFilePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(dictionaryFilePath);
            string extension = Path.GetExtension(dictionaryFilePath);
            // An unrecognised extension falls back to LATIN1 but is still kept as the file's
            // extension.
            this.codePage = this.GetCodePageFromExtension(extension);
            this.fileExtension = extension;
            this.DictionaryFileBase = Path.Combine(Path.GetDirectoryName(fullPath), fileNameWithoutExtension);
            lock (this.syncRoot)
            {
                this.Load();
            }
        }

        private string DictionaryFileBase
        {
            get
            {
                return this.dictionaryFileBase;
            }
            set
            {
                this.dictionaryFileBase = value;
            }
        }

        private string EffectiveExtension
        {
            get
            {
                if (this.fileExtension.Length > 0)
                {
                    return this.fileExtension;
                }
                // A code page whose numeric value is 852 gives ".dic852".
                return (".dic" + ((int) this.CodePage).ToString());
            }
        }

        public string DictionaryFilePath
        {
            get
            {
                return (this.DictionaryFileBase + this.EffectiveExtension);
            }
        }

        private ImGearOCRDictionaryCodePage GetCodePageFromExtension(string extension)
        {
            // Matches are exact and case-sensitive. Each code page accepts two extensions, one
            // from BVD.B and one literal, and any other extension maps to LATIN1.
            if ((extension == BVD.B(3691)) || (extension == ".dic852"))
            {
                return ImGearOCRDictionaryCodePage.CENTRALEUROPE;
            }
            if ((extension == BVD.B(3709)) || (extension == ".dic855"))
            {
                return ImGearOCRDictionaryCodePage.CYRILLIC;
            }
            if ((extension == ".dic1252") || (extension == ".dic437"))
            {
                return ImGearOCRDictionaryCodePage.LATIN1;
            }
            if ((extension == BVD.B(3745)) || (extension == ".dic737"))
            {
                return ImGearOCRDictionaryCodePage.GREEK;
            }
            if ((extension == BVD.B(3763)) || (extension == ".dic857"))
            {
                return ImGearOCRDictionaryCodePage.TURKISH;
            }
            if ((extension == BVD.B(3781)) || (extension == ".dic775"))
            {
                return ImGearOCRDictionaryCodePage.BALTIC;
            }
            return ImGearOCRDictionaryCodePage.LATIN1;
        }

        public void Flush()
        {
            object obj2 = this.syncRoot;
            lock (obj2)
            {
                this.Save();
            }
        }

        private void Load()
        {
            // Clear sets modified, and only reading a file resets it, so a dictionary whose file
            // does not exist yet is written, creating the file, on the first Flush.
            this.Clear();
            if (File.Exists(this.DictionaryFilePath))
            {
                // The enum's numeric value is used as the code page identifier.
                Encoding encoding = Encoding.GetEncoding((int) this.CodePage);
                string[] collection = File.ReadAllLines(this.DictionaryFilePath, encoding);
                this.words.AddRange(collection);
                this.modified = false;
            }
        }

        private void Save()
        {
            if (this.modified)
            {
                Encoding encoding = Encoding.GetEncoding((int) this.CodePage);
                File.WriteAllLines(this.DictionaryFilePath, this.words, encoding);
                this.modified = false;
            }
        }

        public ImGearOCRDictionaryCodePage CodePage
        {
            get
            {
                return this.codePage;
            }
            set
            {
                // Switches the path to the extension derived from the code page, but neither marks
                // the list modified nor reloads it, so Flush writes nothing until the words
                // change.
                this.fileExtension = "";
                this.codePage = value;
            }
        }

        public int Count
        {
            get
            {
                return this.words.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Flushes only when reached from Dispose(), and only on the first call; later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Flush();
                }
                this.disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Duplicates are kept; the word is appended without a check.
        /// </summary>
        public void Add(string item)
        {
            this.modified = true;
            this.words.Add(item);
        }

        public void Clear()
        {
            this.modified = true;
            this.words.Clear();
        }

        public bool Contains(string item)
        {
            return this.words.Contains(item);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            this.words.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Marks the list modified only when an item was actually removed.
        /// </summary>
        public bool Remove(string item)
        {
            bool flag = this.words.Remove(item);
            this.modified |= flag;
            return flag;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.words.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.words.GetEnumerator();
        }
    }
}
