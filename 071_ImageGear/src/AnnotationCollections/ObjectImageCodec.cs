/*
 * Reads and writes pages of annotation data in a tagged binary layout. Each page begins with a
 * MagicHeader whose Reserved field holds the page's full byte length and whose Extra field holds a
 * page count. ReadPages and ReadPageIndex step from header to header by that length, and
 * SaveWithHeader writes a placeholder header that it patches once the body length is known. Inside
 * a page, ReadPageRange parses typed entries and collects FileHeader objects and their tagged
 * records, then InsertObject turns each header into a concrete mark in the document; WriteObjects
 * emits the same entry layout, one group header plus its tagged entries per mark.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using App.ByteConversion;
using Annotations;
using AnnotationMarks;
using AnnotationModels;
using HistoryActions;
using Palettes;
using Resources;

namespace AnnotationCollections
{
	internal class ObjectImageCodec
	{
		#region 常量。
		public const int VersionMinor = 2;

		public const int VersionMajor = 2;

		public const int HeaderSize = 186;

		public const int NoOffset = 0;

		public const int DefaultIndex = 0;

		public const int MaxObjects = 30000;

		public const int MaxObjectsLimit = 30000;

		public const int ByteBlockSize = 8;
		#endregion

		#region 条目标记。
		public const string AnnotationDataTag = "OiAnoDat";
		public const string FileNameTag = "OiFilNam";
		public const string DibHeaderTag = "OiDIB\0\0\0";
		public const string DibDataTag = "OiDib\0\0\0";
		public const string GroupTag = "OiGroup\0";
		public const string GroupIndexTag = "OiIndex\0";
		public const string AnnotationTextTag = "OiAnText";
		public const string OrientationTag = "IGOrient";
		public const string AngleTag = "IGAngle";
		public const string IndexTag = "IGIndex";
		#endregion

		#region 读取。

		/// <summary>
		/// Wraps the raw stream and reads the page at the zero-based index pageNumber into
		/// document.
		/// </summary>
		public void LoadPages(PageCollection document, System.IO.Stream input, int pageNumber)
		{
			BinaryStream stream = BinaryStream.OpenStream(input);
			this.ReadPages(document, stream, pageNumber);
		}

		internal void ReadPages(PageCollection document, BinaryStream stream, int pageNumber)
		{
			//页面计数。
			int page = 0;

			//读取是否成功。
			bool success = true;

			//页面描述对象。
			MagicHeader header = null;

			try
			{
				header = MagicHeader.ReadHeader(stream);

				// When pageNumber is 0 or below, no headers are skipped and the first page's
				// header is used.
				if (false == MagicHeader.IsValid(header) || pageNumber <= 0)
				{
					;
				}
				else
				{
					//要读的页面编号比实际存在的还要大，则失败。
					if (pageNumber >= header.Extra)
					{
						// Extra holds the page count, so valid indexes run from 0 to Extra - 1.
						// For example, pageNumber 3 with Extra 3 fails here and nothing is read.
						success = false;
						throw new System.Exception();
					}

					// Reserved counts the whole page, header included, since SaveWithHeader sets
					// it to end - start, and this code takes a read header to occupy 132 bytes.
					// Each pass therefore seeks Reserved - 132 onward to the next header. For
					// example, pageNumber 2 skips two pages and stops on the third header.
					for (page = 0; page < pageNumber; page++)
					{
						//移动到下一个页描述的开始处。
						stream.Seek((long)(header.Reserved - 132), Compression.a);

						header = MagicHeader.ReadHeader(stream);

						if (false == MagicHeader.IsValid(header))
						{
							throw new System.Exception();
						}
					}
				}
			}
			catch (System.Exception)
			{
				// Any exception, including the two thrown on purpose above, leaves success false,
				// so ReadPageRange is not called and the document is untouched.
				success = false;	//失败了。
			}

			//只有成功时才继续执行，读取实际的页面数据。
			if (success && null != header)
			{
				// The page body excludes the header, so its length is Reserved - 132.
				// ReadPageRange stops once it has read that many bytes past its starting position.
				int length = header.Reserved - 132;
				this.ReadPageRange(document, stream, length, header, null);
			}
		}

		/// <summary>
		/// 读取一个页面中包含的所有注解条目信息，并将它们添加到指定页面中。
		/// </summary>
		internal void ReadPageRange(PageCollection document, BinaryStream stream, int length, MagicHeader pageHeader, ImGearRasterPage rasterPage)
		{
			LevelInfo level = default(LevelInfo);
			LabelInfo label = default(LabelInfo);
			IntPair version;
			RecordBase record = null;
			FileHeader header = null;
			NameRecord nameRecord = null;
			ShortHeaderRecord shortRecord = null;
			PointArrayRecord pointRecord = null;
			ImGearPoint[] points = null;
			ExtraHeaderRecord extraRecord = null;
			bool reading = true;
			bool skipObjects = false;
			bool headerFound = false;
			int groupIndex = -1;
			int index = 0;
			int pointCount = 0;
			int bottom = 0;
			int right = 0;
			int left = 30000;
			int top = 30000;

			long start = stream.Position();

			skipObjects = ImageCodec.A(ColorFormat.Level10Alt).AutoLoadEnabled();

			// The version pair decides the layout. With Second == 0, each data entry carries an
			// extra Int32 after its length, mark data uses ShortHeaderRecord, and group headers
			// are not appended; WriteObjects always writes Second = 1.
			version = IntPair.Read(stream);

			// Setting reading to false at the top of a pass still lets that pass read and handle
			// one more entry; the loop ends at the next check.
			while (stream.Position() < start + length & reading)
			{
				if (header != null && header.Kind > 13 & skipObjects)
				{
					reading = false;
				}

				//条目类型和长度。
				level.Value = (Priority)stream.ReadInt32();
				// Each entry starts with an Int32 type and an Int32 count. A type other than Low,
				// High or Medium consumes only these eight bytes, and the loop moves on.
				level.Count = stream.ReadInt32();

				switch (level.Value)
				{
					case Priority.Low:
					case Priority.High:
						byte[] tagBytes = stream.ReadBytes(8);
						label.Label = ByteStringCodec.A(8, tagBytes, 0);
						if (label.Label == ResourceStrings.Ra())
						{
							label.Label = ResourceStrings.RB();
						}

						// Sequence is the payload length in bytes. The common seek after the
						// branches uses it to land on the next entry, whatever the record reader
						// consumed.
						label.Sequence = (uint)stream.ReadInt32();

						if (version.Second == 0)
						{
							stream.ReadInt32();
						}

						long recordStart = stream.Position();

						// Payloads with this tag are typed by the kind of the most recent group
						// header. If no header has been read yet, the condition fails and the tag
						// goes to the branches below.
						if (label.Label == ResourceStrings.Rb() && null != header)
						{
							switch ((ConversionCode)header.Kind)
							{
								case ConversionCode.a:
								case ConversionCode.B:
									extraRecord = ExtraHeaderRecord.Read(stream, label.Sequence);
									record = extraRecord;
									if (skipObjects)
									{
										for (index = 0; index < 8; index++)
										{
											extraRecord.Values[index] = 0;
										}
									}
									break;

								case ConversionCode.b:
								case ConversionCode.C:
								case ConversionCode.f:
								case ConversionCode.G:
								case ConversionCode.g:
								case ConversionCode.O:
									// Point records are stored relative to the header's top-left
									// corner. They are shifted to absolute coordinates, the box is
									// rebuilt from them, and then they are shifted back relative
									// to the new corner. For example, header Left 10, Top 20 and
									// points (-3,0),(5,8) become (7,20),(15,28); the box becomes
									// Left 7, Top 20, Right 15, Bottom 28, and the points end as
									// (0,0),(8,8).
									pointRecord = PointArrayRecord.Read(stream, label.Sequence);
									record = pointRecord;

									//将点转换为绝对坐标并重新计算外接矩形。
									bottom = 0;
									right = 0;
									left = 30000;
									top = 30000;
									points = pointRecord.Points;
									// Only the first PointCount points are used, capped at the
									// array length. With zero points the header ends as Left = Top
									// = 30000 and Right = Bottom = 0, and because right and bottom
									// start at 0 they never end below 0.
									pointCount = pointRecord.PointCount < points.Length ? pointRecord.PointCount : points.Length;
									for (index = 0; index < pointCount; index++)
									{
										points[index].Y += header.Top;
										points[index].X += header.Left;
										if (points[index].Y > bottom)
										{
											bottom = points[index].Y;
										}
										if (points[index].Y < top)
										{
											top = points[index].Y;
										}
										if (points[index].X > right)
										{
											right = points[index].X;
										}
										if (points[index].X < left)
										{
											left = points[index].X;
										}
									}
									header.Left = left;
									header.Top = top;
									header.Right = right;
									header.Bottom = bottom;

									//再把点转换为相对于新矩形的坐标。
									for (index = 0; index < pointCount; index++)
									{
										points[index].Y -= header.Top;
										points[index].X -= header.Left;
									}
									// groupIndex is set together with header when a Medium entry
									// is appended, so this slot receives the same header with its
									// rebuilt box.
									if (groupIndex >= 0)
									{
										this.ReplaceRecord(groupIndex, header);
									}
									break;

								case ConversionCode.o:
									pointRecord = PointArrayRecord.Read(stream, label.Sequence);
									record = pointRecord;
									break;

								case ConversionCode.i:
									record = PointSetRecord.Read(stream, label.Sequence);
									break;

								case ConversionCode.K:
									record = MaskedBlockRecord.Read(stream, label.Sequence);
									// The header takes the raster page passed by the caller;
									// ReadPages passes null.
									header.RasterPage = rasterPage;
									break;

								case ConversionCode.k:
									record = TwoPointRecord.Read(stream, label.Sequence);
									break;

								case ConversionCode.L:
									record = ThreePointRecord.Read(stream, label.Sequence);
									break;

								default:
									break;
							}
						}
						else if (label.Label == ResourceStrings.RC())
						{
							if (version.Second == 0)
							{
								shortRecord = ShortHeaderRecord.Read(stream, label.Sequence);
								record = shortRecord;

								//检查版本号，看看有没有这项资料。
								if (null == pageHeader || (pageHeader.Flags >> 16 & 255) < 2 || (pageHeader.Flags >> 8 & 255) < 1 || (pageHeader.Flags & 255) < 12)
								{
									// The second value is kept only when pageHeader exists and its
									// Flags bytes (bits 16-23, 8-15, 0-7) are at least 2, 1 and
									// 12, with each byte checked on its own. Flags 0x02010C keeps
									// the value; a null pageHeader zeroes it.
									shortRecord.SecondShort = 0;
								}
							}
							else
							{
								nameRecord = NameRecord.Read(stream, label.Sequence);
								record = nameRecord;

								//检查版本号，看看有没有这项资料。
								if (null == pageHeader || (pageHeader.Flags >> 16 & 255) < 2 || (pageHeader.Flags >> 8 & 255) < 1 || (pageHeader.Flags & 255) < 12)
								{
									// Same Flags test as in the short-record branch.
									nameRecord.SecondValue = 0;
								}
							}
						}
						else if (label.Label == ResourceStrings.RB())
						{
							record = PageRecord.Read(stream, label.Sequence);
						}
						else if (label.Label == ResourceStrings.Rc())
						{
							//方向。
							int angle = IntegerRecord.Read(stream, label.Sequence).dlw;

							// The stored value counts 90-degree turns from TOP_LEFT. For example,
							// 3 applies three rotations, and any value outside 0 to 3 leaves
							// TOP_LEFT.
							ImGearOrientation orientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
							if (angle >= 0 && angle < 4)
							{
								while (angle-- > 0)
								{
									orientation.Rotate(ImGearRotationValues.VALUE_90);
								}
							}

							document.SetOrientation(new ImGearOrientation(orientation.Value));

							// This branch skips the rest of the entry itself (Sequence - 4 bytes)
							// and leaves the switch early. The orientation is applied to the
							// document, but it is never stored as a record and the common seek
							// below is bypassed.
							if (label.Sequence > 4u)
							{
								stream.Seek((long)(label.Sequence - 4u), Compression.a);
							}
							break;
						}
						else if (label.Label == ResourceStrings.RA())
						{
							record = DecimalStringRecord.Read(stream, label.Sequence);
						}
						else if (label.Label == ResourceStrings.qz())
						{
							record = StringRecord.Read(stream, label.Sequence);
						}
						else
						{
							record = BytesRecord.Read(stream, label.Sequence);
						}

						// High-priority entries read while a group is open are attached to that
						// group's header. Otherwise the record goes to the codec's own record
						// list, and one tag is stored a second time under another label.
						if (level.Value == Priority.High && groupIndex >= 0)
						{
							this.UpdateRecord(groupIndex, label.Label, record, label.Sequence);
						}
						else
						{
							this.AddRecord(label.Label, record, label.Sequence);

							if (label.Label == ResourceStrings.RA())
							{
								this.AddRecord(ResourceStrings.RD(), record, label.Sequence);
							}
						}
						record = null;

						//移到下一个条目的开始处。
						stream.Seek(recordStart + label.Sequence, Compression.A);

						break;

					case Priority.Medium:
						//级别描述条目。
						header = FileHeader.ReadHeader(stream);

						// A Medium entry is a group header. It becomes the target of later point
						// fixes and High entries only when the version lets it be appended.
						if (version.Second != 0)
						{
							groupIndex = this.AppendRecord(document, header);
						}

						headerFound = true;

						break;
				}
			}

			// A page with no group header yields no marks, so nothing is inserted.
			if (!headerFound)
			{
				this.Finish();
				this.Close();
				return;
			}

			foreach (FileHeader entry in this.headers)
			{
				this.InsertObject(document, entry);
			}
		}

		//把页数写回到流中文件头的位置。
		internal static void WritePageCount(System.IO.Stream input, int pageCount)
		{
			// Patches the count in place: the header at the current position is read, its Extra is
			// set, and the header is rewritten at the same offset. Any failure is swallowed, and
			// the stream position is restored either way.
			long position = input.Position;
			BinaryStream stream = BinaryStream.OpenStream(input);

			MagicHeader header = null;
			try
			{
				header = MagicHeader.ReadHeader(stream);

				if (MagicHeader.IsValid(header))
				{
					header.Extra = pageCount;

					stream.Position(position);	//回到记载头的开始处。
					MagicHeader.WriteHeader(header, stream);
				}
			}
			catch (System.Exception)
			{
			}

			input.Position = position;		//回到以前的位置。
		}

		//返回每个页面的偏移和长度，并最终回到流的当前开始位置。
		internal static PageIndex ReadPageIndex(System.IO.Stream input)
		{
			PageIndex result = null;
			long position = input.Position;
			BinaryStream stream = BinaryStream.OpenStream(input);

			int page = 0;

			MagicHeader header = null;
			try
			{
				header = MagicHeader.ReadHeader(stream);

				if (MagicHeader.IsValid(header))
				{
					// Each page needs at least one 132-byte header, so the count is capped by the
					// remaining length; 1000 bytes left allows at most 7 pages. A count of 0 fails
					// on the first slot write, so the method returns null.
					int count = header.Extra;

					//每个页面至少包含一个页描述，页数不能超过流中剩余的长度所能容纳的个数。
					if (count < 0 || (long)count > (input.Length - position) / 132L)
					{
						throw new System.Exception();
					}

					result = new PageIndex(count);

					// Offsets are page starts, found as the position after the header minus 132.
					result.Offsets[0] = (int)(stream.Position() - 132L);
					result.Sizes[0] = header.Reserved;

					page = 1;
					for (; page < count; page++)
					{
						stream.Seek((long)(header.Reserved - 132), Compression.a);	//移到下一页的开始处。
						header = MagicHeader.ReadHeader(stream);

						if (false == MagicHeader.IsValid(header))
						{
							throw new System.Exception();
						}

						result.Offsets[page] = (int)(stream.Position() - 132L);
						result.Sizes[page] = header.Reserved;
					}
				}
			}
			catch (System.Exception)
			{
				// Any failure, including a bad header partway through, discards the whole partial
				// index.
				result = null;	//失败。
			}

			input.Position = position;		//回到以前的位置。

			return result;
		}
		#endregion

		#region 写入。

		public void Save(PageCollection document, System.IO.Stream output, int pageNumber, ImGearSavingModes mode, bool legacyFormat)
		{
			using (BinaryStream stream = BinaryStream.OpenStream(output))
			{
				this.SaveWithHeader(document, stream, pageNumber, mode, legacyFormat);
			}
		}

		internal void SaveWithHeader(PageCollection document, BinaryStream stream, int pageNumber, ImGearSavingModes mode, bool legacyFormat)
		{
			//记录当前页描述的开始偏移。
			long start = stream.Position();

			long end = start;
			// The header is first written as a placeholder with Reserved 0 and patched once the
			// body is known, so the stream must allow seeking back.
			MagicHeader header = new MagicHeader();
			header.Reserved = 0;
			MagicHeader.WriteHeader(header, stream);	//先写入临时的页描述。

			this.WriteObjects(document, stream, header, legacyFormat);

			end = stream.Position();
            // Reserved becomes the page's full length, header included, which ReadPages and
            // ReadPageIndex step by. Extra = 1 marks a single page, and WritePageCount can
            // overwrite it later.
            header.Reserved = (int)(end - start);
            header.Extra = 1;

            stream.Seek(start, Compression.A);			//移到当初页面描述的地方重写它。
            MagicHeader.WriteHeader(header, stream);
            stream.Seek(end, Compression.A);
		}

		internal void WriteObjects(PageCollection document, BinaryStream stream, MagicHeader pageHeader, bool legacyFormat)
		{
			IntPair version;
			int index;
			LevelInfo level;
			FileHeader header;
			int levelIndex = 0;
			int orientation;

			version = this.CreateVersion();

			stream.WriteInt32(version.First);
			stream.WriteInt32(version.Second);

			ImageCodec.A(ColorFormat.FormatHandlers).AutoLoadEnabled();

			orientation = (int)ImGearOrientation.ToRotationValue(document.Orientation().Value);

			// The orientation entry is written only for a nonzero rotation. When it is absent,
			// ReadPageRange does not call SetOrientation, so the document keeps its current
			// orientation.
			if (orientation != 0)
			{
				IntegerRecord orientationRecord = new IntegerRecord(orientation);
				FileHeader.WriteEntry(ResourceStrings.Rc(), orientationRecord, stream);
			}

			foreach (AnnotationGroup group in document.Groups())
			{
				foreach (SelectionItem entry in group.items)
				{
					if (Mark.IsSimpleKind(entry.item))
					{
						header = this.CreateHeader(entry.item);

						// Only simple kinds reach this point. With legacyFormat, kinds above 13
						// are dropped; without it, every simple kind is kept.
						if (header.Kind <= 13 || header.Kind > 13 && !legacyFormat)
						{
							// Each mark becomes a Medium entry followed by the header and its
							// tagged entries, which matches what ReadPageRange reads as one group.
							level = this.CreateLevelInfo(levelIndex, header);
							stream.WriteInt32((int)level.Value);
							stream.WriteInt32(level.Count);

							if (legacyFormat)
							{
								header.ValueD = 0;
							}

							header.ValueE = 0;
							header.Mask = 0;

							// Before writing, value 0 takes a fixed constant, values 1 to 8 and 10
							// are zeroed, and value 9 is left as the mark filled it.
							header.Values[0] = 1046591;
							for (index = 1; index < 9; index++)
							{
								header.Values[index] = 0;
							}
							header.Values[10] = 0;

							FileHeader.WriteHeader(stream, header);

							DecimalStringRecord indexRecord = new DecimalStringRecord(entry.index);
							header.AddEntry(ResourceStrings.RA(), indexRecord);

							StringRecord nameRecord = new StringRecord(group.a());
							header.AddEntry(ResourceStrings.qz(), nameRecord);

							header.WriteEntries(stream);
						}
					}
				}
			}
		}

		#endregion

		#region 内部使用。

		public void Finish()
		{
		}

		public void Close()
		{
		}

		/// <summary>
		/// Second = 1 is what makes ReadPageRange append group headers and read NameRecord entries.
		/// </summary>
		private IntPair CreateVersion()
		{
			IntPair version = new IntPair();
			version.Second = 1;
			version.First = 0;
			return version;
		}

		private LevelInfo CreateLevelInfo(int index, FileHeader header)
		{
			LevelInfo level = default(LevelInfo);
			level.Value = Priority.Medium;
			level.Count = 164;
			return level;
		}

		/// <summary>
		/// Kind and bounds come from the mark. FillData then lets the mark write its own data into
		/// the header, which ObjectProxy uses to record its own kind.
		/// </summary>
		private FileHeader CreateHeader(Mark mark)
		{
			FileHeader result = new FileHeader();

			result.Kind = (int)mark.GetKind();
			result.Left = mark.GetBounds().Left;
			result.Top = mark.GetBounds().Top;
			result.Right = mark.GetBounds().Right;
			result.Bottom = mark.GetBounds().Bottom;

			mark.FillData(result);

			return result;
		}

		public void AddRecord(string label, RecordBase record, uint sequence)
		{
			NamedRecord entry = new NamedRecord(label, record);
			this.records.AddOrReplace(entry);
		}

		public void UpdateRecord(int index, string label, RecordBase record, uint sequence)
		{
			((FileHeader)this.headers[index]).AddEntry(label, record);
		}

		public void ReplaceRecord(int index, FileHeader header)
		{
			this.headers[index] = header;
		}

		public int AppendRecord(PageCollection document, FileHeader header)
		{
			return this.headers.Add(header);
		}

		/// <summary>
		/// Maps the header kind to a mark class. Kind N and any unlisted kind produce no mark, so
		/// nothing is inserted; the method always returns 0.
		/// </summary>
		public int InsertObject(PageCollection document, FileHeader header)
		{
			Mark mark = null;

			switch ((ConversionCode)header.Kind)
			{
				case ConversionCode.a:
					mark = new AnnotationMarks.e(header);
					break;
				case ConversionCode.B:
					mark = new AnnotationMarks.F(header);
					break;
				case ConversionCode.b:
					mark = new LineMark(header);
					break;
				case ConversionCode.C:
					mark = new PolygonAnnotation(header);
					break;
				case ConversionCode.c:
					mark = new AnnotationMarks.D(header);
					break;
				case ConversionCode.D:
					mark = new RectangleAnnotation(header);
					break;
				case ConversionCode.d:
					mark = new UndoableStampAnnotation(header);
					break;
				case ConversionCode.E:
					mark = new UndoableTextAnnotation(header);
					break;
				case ConversionCode.e:
					mark = new UndoableFreeformAnnotation(header);
					break;
				case ConversionCode.F:
					mark = new UndoableElement(header);
					break;
				case ConversionCode.f:
					mark = new FilledPolygonAnnotation(header);
					break;
				case ConversionCode.G:
					mark = new AnnotationMarks.c(header);
					break;
				case ConversionCode.g:
					mark = new PolygonData(header);
					break;
				case ConversionCode.H:
					mark = new AudioMark(header);
					break;
				case ConversionCode.h:
					mark = new DelegatingAnnotation(header);
					break;
				case ConversionCode.I:
					mark = new RectangleShapeAnnotation(header);
					break;
				case ConversionCode.i:
					mark = new ObjectProxy(header);
					break;
				case ConversionCode.J:
					mark = new HotSpotMark(header);
					break;
				case ConversionCode.j:
					mark = new ShapeProxy(header);
					break;
				case ConversionCode.K:
					mark = new EncryptedAnnotation(header);
					break;
				case ConversionCode.k:
					mark = new RulerAnnotation(header);
					break;
				case ConversionCode.L:
					mark = new ProtractorAnnotation(header);
					break;
				case ConversionCode.l:
					mark = new ButtonMark(header);
					break;
				case ConversionCode.M:
					mark = new TextAnnotation(header);
					break;
				case ConversionCode.m:
					mark = new HighlighterAnnotation(header);
					break;
				case ConversionCode.n:
					mark = new PointAnnotation(header);
					break;
				case ConversionCode.O:
					mark = new CurveMark(header);
					break;
				case ConversionCode.o:
					mark = new AnnotationModels.X(header);
					break;
				case ConversionCode.N:
					break;
			}

			if (mark != null)
			{
				SelectionItem item = new SelectionItem(mark, Visibility.A, header.GetNumericEntry());
				document.InsertNamed(item, header.GetStringEntry());
			}

			return 0;
		}

		//检查流中接下来的内容是否是该文件类型所定义的格式。
		public static bool IsValidStream(System.IO.Stream input)
		{
			// Only peeks at the stream: the position is restored, and any exception yields false.
			bool result = false;
			long position = input.Position;
			try
			{
				if (MagicHeader.IsValid(MagicHeader.ReadHeader(BinaryStream.OpenStream(input))))
				{
					result = true;
				}
			}
			catch
			{
				result = false;
			}
			input.Position = position;
			return result;
		}

		#endregion

		#region 缓冲区。
		/// <summary>
		/// Collects every FileHeader appended by ReadPageRange on this instance. ReadPageRange
		/// inserts all of them, and no method here removes any.
		/// </summary>
		private System.Collections.ArrayList headers = new System.Collections.ArrayList();

		private RecordList records = new RecordList();
		#endregion

		/// <summary>
		/// 每个页面在文件中的偏移和长度。
		/// </summary>
		internal class PageIndex
		{
			//对应每个页面在文件中的开始地址。
			public int[] Offsets;

			//每个页面描述的长度。
			public int[] Sizes;

			//页面个数。
			public int Count;

			private PageIndex()
			{
			}
			public PageIndex(int count)
			{
				this.Count = count;
				this.Offsets = new int[this.Count];
				this.Sizes = new int[this.Count];
			}
		}
	}
}
