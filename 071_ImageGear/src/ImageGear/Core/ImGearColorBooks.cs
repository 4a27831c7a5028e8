using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ImageGear.Core
{
	/// <summary>
	/// A colour book: named spot colours of one vendor, all in one colour model.
	/// </summary>
	public sealed class ImGearColorBook : IImGearColorBook, System.Collections.IEnumerable
	{
		private readonly ImGearSpotColorVendorID vendorID;
		private readonly string fileName;
		private readonly string title;
		private readonly string prefix;
		private readonly string postfix;
		private readonly string description;
		private readonly int colorsPerPage;
		private readonly int keyColorPage;
		private readonly ImGearColorSpaceIDs colorType;
		private readonly List<ImGearColorBookColor> colors = new List<ImGearColorBookColor>();

		private ImGearColorBook(ImGearSpotColorVendorID vendorID, string fileName, string title, string prefix, string postfix,
			string description, int colorsPerPage, int keyColorPage, ImGearColorSpaceIDs colorType)
		{
			this.vendorID = vendorID;
			this.fileName = fileName;
			this.title = title;
			this.prefix = prefix;
			this.postfix = postfix;
			this.description = description;
			this.colorsPerPage = colorsPerPage;
			this.keyColorPage = keyColorPage;
			this.colorType = colorType;
		}

		/// <summary>Creates an empty book and adds it to <see cref="ImGearColorBooks"/>.</summary>
		public static ImGearColorBook Create(ImGearSpotColorVendorID vendorID, string title, ImGearColorSpaceIDs colorType)
		{
			ImGearColorBook book = new ImGearColorBook(vendorID, string.Empty, title, string.Empty, string.Empty, string.Empty, 0, 0, colorType);
			ImGearColorBooks.Add(book);
			return book;
		}

		public ImGearSpotColorVendorID VendorID { get { return vendorID; } }

		public string FileName { get { return fileName; } }

		public string Title { get { return title; } }

		public string Prefix { get { return prefix; } }

		public string Postfix { get { return postfix; } }

		public string Description { get { return description; } }

		public int NumberOfColors { get { return colors.Count; } }

		public int ColorsPerPage { get { return colorsPerPage; } }

		public int KeyColorPage { get { return keyColorPage; } }

		public ImGearColorSpaceIDs ColorType { get { return colorType; } }

		public ImGearColorBookColor[] Colors { get { return colors.ToArray(); } }

		public System.Collections.IEnumerator GetEnumerator()
		{
			return colors.GetEnumerator();
		}

		/// <summary>Adds a colour to the book.</summary>
		public void Add(ImGearColorBookColor color)
		{
			colors.Add(color);
		}

		/// <summary>The colour with the given identifier, or null.</summary>
		public ImGearColorBookColor Get(long colorID)
		{
			foreach (ImGearColorBookColor color in colors)
			{
				if (color.ID == colorID)
				{
					return color;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a colour book file: signature "8BCB", version, book identifier, title, prefix,
		/// postfix and description strings, colour count, colours per page, key colour page,
		/// colour model (0 RGB, 2 CMYK, 7 Lab), then per colour its name, a six-character code and
		/// its components (3 bytes, or 4 for CMYK). Numbers are big-endian, strings are a 32-bit
		/// length and UTF-16 characters.
		/// </summary>
		internal static ImGearColorBook Read(string fileName)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
			{
				if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "8BCB")
				{
					return null;
				}
				ReadUInt16(reader);
				ImGearSpotColorVendorID vendorID = (ImGearSpotColorVendorID)ReadUInt16(reader);
				string title = ReadString(reader);
				string prefix = ReadString(reader);
				string postfix = ReadString(reader);
				string description = ReadString(reader);
				int count = ReadUInt16(reader);
				int perPage = ReadUInt16(reader);
				int keyPage = ReadUInt16(reader);
				int model = ReadUInt16(reader);
				ImGearColorSpaceIDs colorType;
				int components;
				switch (model)
				{
				case 0:
					colorType = ImGearColorSpaceIDs.RGB;
					components = 3;
					break;
				case 2:
					colorType = ImGearColorSpaceIDs.CMYK;
					components = 4;
					break;
				case 7:
					colorType = ImGearColorSpaceIDs.LAB;
					components = 3;
					break;
				default:
					return null;
				}
				ImGearColorBook book = new ImGearColorBook(vendorID, fileName, title, prefix, postfix, description, perPage, keyPage, colorType);
				for (int i = 0; i < count; i++)
				{
					string name = ReadString(reader);
					string code = Encoding.ASCII.GetString(reader.ReadBytes(6)).Trim();
					ImGearPixel pixel = new ImGearPixel(components, 8);
					for (int c = 0; c < components; c++)
					{
						pixel[c] = reader.ReadByte();
					}
					long id;
					if (!long.TryParse(code, out id))
					{
						id = i;
					}
					book.Add(new ImGearColorBookColor(name, id, pixel, colorType));
				}
				return book;
			}
		}

		private static int ReadUInt16(BinaryReader reader)
		{
			byte[] bytes = reader.ReadBytes(2);
			return (bytes[0] << 8) | bytes[1];
		}

		private static string ReadString(BinaryReader reader)
		{
			byte[] lengthBytes = reader.ReadBytes(4);
			int length = (lengthBytes[0] << 24) | (lengthBytes[1] << 16) | (lengthBytes[2] << 8) | lengthBytes[3];
			string text = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length * 2));
			return text.TrimEnd('\0');
		}
	}

	/// <summary>The colour books loaded in the process, found by vendor or by index.</summary>
	public static class ImGearColorBooks
	{
		private static readonly List<ImGearColorBook> books = new List<ImGearColorBook>();

		/// <summary>Loads the books of the given files, after removing the loaded ones.</summary>
		public static void Initialize(string[] fileNames)
		{
			books.Clear();
			if (fileNames == null)
			{
				return;
			}
			foreach (string fileName in fileNames)
			{
				AddBookFromFile(fileName);
			}
		}

		/// <summary>
		/// Loads a book file; returns its index, or -2 when the file can't be read as a colour
		/// book.
		/// </summary>
		public static int AddBookFromFile(string fileName)
		{
			ImGearColorBook book;
			try
			{
				book = ImGearColorBook.Read(fileName);
			}
			catch (IOException)
			{
				book = null;
			}
			catch (UnauthorizedAccessException)
			{
				book = null;
			}
			if (book == null)
			{
				return -2;
			}
			return Add(book);
		}

		internal static int Add(ImGearColorBook book)
		{
			books.Add(book);
			return books.Count - 1;
		}

		/// <summary>The first loaded book of the vendor, or null.</summary>
		public static ImGearColorBook Get(ImGearSpotColorVendorID vendorID)
		{
			foreach (ImGearColorBook book in books)
			{
				if (book.VendorID == vendorID)
				{
					return book;
				}
			}
			return null;
		}

		public static ImGearColorBook GetByIndex(int index)
		{
			return books[index];
		}

		public static ImGearColorBook[] GetAllBooks()
		{
			return books.ToArray();
		}

		public static void RemoveAt(int index)
		{
			books.RemoveAt(index);
		}

		/// <summary>
		/// The books that may hold a colour of the vendor: a synonym identifier (Pantone,
		/// Focoltone, Trumatch, Toyo, HKS, DIC) stands for every book of that vendor; any other
		/// identifier stands for itself.
		/// </summary>
		public static ImGearSpotColorVendorID[] GetSynonyms(ImGearSpotColorVendorID vendorID)
		{
			switch (vendorID)
			{
			case ImGearSpotColorVendorID.SynPantone:
				return new ImGearSpotColorVendorID[]
				{
					ImGearSpotColorVendorID.PantoneCoated, ImGearSpotColorVendorID.PantoneProcess, ImGearSpotColorVendorID.PantoneProSlim,
					ImGearSpotColorVendorID.PantoneUncoated, ImGearSpotColorVendorID.PantoneMatte, ImGearSpotColorVendorID.PantonePastelCoated,
					ImGearSpotColorVendorID.PantonePastelUncoated, ImGearSpotColorVendorID.PantoneMetallic, ImGearSpotColorVendorID.PantoneProSlimEuro,
					ImGearSpotColorVendorID.PantoneProcessUncoated
				};
			case ImGearSpotColorVendorID.SynFocoltone:
				return new ImGearSpotColorVendorID[] { ImGearSpotColorVendorID.Focoltone };
			case ImGearSpotColorVendorID.SynTrumatch:
				return new ImGearSpotColorVendorID[] { ImGearSpotColorVendorID.Trumatch };
			case ImGearSpotColorVendorID.SynToyo:
				return new ImGearSpotColorVendorID[] { ImGearSpotColorVendorID.Toyo };
			case ImGearSpotColorVendorID.SynHKS:
				return new ImGearSpotColorVendorID[]
				{
					ImGearSpotColorVendorID.HKSE, ImGearSpotColorVendorID.HKSK, ImGearSpotColorVendorID.HKSN, ImGearSpotColorVendorID.HKSZ,
					ImGearSpotColorVendorID.HKSEProcess, ImGearSpotColorVendorID.HKSKProcess, ImGearSpotColorVendorID.HKSNProcess,
					ImGearSpotColorVendorID.HKSZProcess
				};
			case ImGearSpotColorVendorID.SynDIC:
				return new ImGearSpotColorVendorID[] { ImGearSpotColorVendorID.DIC };
			default:
				return new ImGearSpotColorVendorID[] { vendorID };
			}
		}
	}
}
