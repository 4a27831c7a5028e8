using System;
using System.Drawing;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

namespace ImageGear.Formats.Vector.Internal
{
	#region CGMFormatParameters
	internal class CGMFormatParameters : FormatParameters
	{
        public int PageSize;

        public CGMFormatParameters()
            : base()
        {
        }
	}
	#endregion CGMFormatParameters

    #region ImGearCGMFormat
    internal class ImGearCGMFormat : VectorFormat
	{
        #region ImGearCGMFormat object construction
        internal ImGearCGMFormat()
        {
			InitializeFormat();
			InitializeParameters();
		}

		private void InitializeFormat()
		{
			this.Format = ImageGear.Formats.ImGearFormats.CGM;
            Extensions = "CGM";
            Descriptions = "CGM";
            Masks = ImageGearResources.GetString(38693);
            MimeType = ImageGearResources.GetString(38704);
        }

        private void InitializeParameters()
        {
            // Registered once per format instance; CreateParameters reads it back by the same
            // resource name.
            _Parameters.Add(new ImGearControlParameter(ImageGearResources.GetString(32226), 512));
		}
        #endregion(ImGearCGMFormat object construction)

        #region ImGearCGMFormat overridden public methods
        public override FormatParameters CreateParameters()
        {
            CGMFormatParameters parametersToPass = new CGMFormatParameters();
            // The page size comes from the control parameter registered with a default of 512 in
            // InitializeParameters.
            parametersToPass.PageSize = (int)_Parameters.GetByName(ImageGearResources.GetString(32226)).Value;
            return parametersToPass;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override int GetPageCount(FormatStream stream, FormatParameters parameters)
        {
            // Counting pages needs no native vector buffer, so a zero handle and zero size are
            // passed.
            CGMReader parsingData = new CGMReader(IntPtr.Zero, 0);
            parsingData.Initialize();
            return parsingData.GetPageCount(stream);
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override bool Detect(FormatStream stream)
        {
            return CGMReader.Detect(stream);
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearPage LoadPage(FormatStream stream, int pageNumber, PageLoadOptions options, FormatParameters parameters)
		{
            return ReadPage(stream, pageNumber, options, parameters);
        }

        public override ImGearRasterPage LoadRasterPage(FormatStream stream, int pageNumber, PageLoadOptions options, FormatParameters parameters)
        {
            // Raster loading is not offered by this format and always throws.
            ImGearException.ThrowError(ImGearErrorCodes.customError);
            return null;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearDocument LoadDocument(FormatStream stream, int firstPage, int pageEnd, PageLoadOptions options, FormatParameters parameters)
        {
            return ReadDocument(stream, firstPage, pageEnd, options, parameters);
        }

        public override bool CanSave(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options)
        { 
            return true;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override void SavePage(ImGearPage page, FormatStream stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, FormatParameters parameters)
        {
            WritePage(page, stream, pageNumber, compression, savingMode, options, parameters);
        }

        public override void SaveDocument(ImGearDocument document, FormatStream stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, FormatParameters parameters)
        {
            // Saving a whole document always throws; only single pages can be written.
            ImGearException.ThrowError(ImGearErrorCodes.customError);
        }

        #endregion(ImGearCGMFormat overridden public methods)

        #region ImGearCGMFormat private methods
        private ImGearPage ReadPage(FormatStream stream, int pageNumber, PageLoadOptions options, FormatParameters parameters)
        {
            int i;
            ImGearVectPage page = null; 
            IntPtr vectorData = IntPtr.Zero;
            
            ImGearRegister.CreateVectorData(ref vectorData);
            // If the native buffer could not be created, no page is built and null is returned
            // without an error.
            if (vectorData != IntPtr.Zero)
            {
                // The cast throws if the caller passes parameters not made by CreateParameters.
                CGMFormatParameters cgmParameters = (CGMFormatParameters)parameters;
                CGMReader parsingData = new CGMReader(vectorData, cgmParameters.PageSize);
                int[] aBitPerSample;

                try
                {
                    parsingData.Initialize();
                    parsingData.Parse(stream, pageNumber, cgmParameters);
                }
                catch (Exception e)
                {
                    // The native vector buffer is released here because no page has taken
                    // ownership of it yet; once the page is built it owns the handle.
                    ImGearRegister.FreeVectorData(vectorData);
                    // Toolkit exceptions pass through as they are; any other failure is reported
                    // as an invalid option with a fixed message.
                    if(e is ImGearException)
                        throw e;
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.invalidOption, ImageGearResources.GetString(32260));
                }

                // RGB pages get three 8-bit samples; every other colour space, including indexed,
                // gets a single 8-bit sample.
                if (parsingData.ColorSpace == ImGearColorSpaceIDs.RGB)
                    aBitPerSample = new int[3];
                else
                    aBitPerSample = new int[1];

                for (i = 0; i < aBitPerSample.Length; i++)
                    aBitPerSample[i] = 8;

                page = new ImGearVectPage(parsingData.Width, parsingData.Height, 
                    new ImGearColorSpace(parsingData.ColorSpace), aBitPerSample);

                // The page takes over the native handle here, so ReadPage must not free it on the
                // success path.
                page._VectorData.Handle = vectorData;
                // Only indexed pages carry a palette, copied from the reader's 256-entry table
                // into a fresh 256-entry array.
                if (parsingData.ColorSpace == ImGearColorSpaceIDs.I)
                {
                    page.DIB.Palette = new ImGearRGBQuad[256];

                    Array.Copy(
                        parsingData.Palette,
                        page.DIB.Palette, parsingData.Palette.Length);
                }
            }

            return page;
        }

        private ImGearDocument ReadDocument(FormatStream stream, int firstPage, int pageEnd, PageLoadOptions options, FormatParameters parameters)
		{
			ImGearDocument document = new ImGearDocument();
			// A negative end page means read to the last page, counted from the stream.
			if (pageEnd < 0)
				pageEnd = base.GetPageCount(stream);

			// Every page read starts from the position the stream had on entry, so each ReadPage
			// sees the whole input and picks its page by number.
			long nextPosition = stream.Position;
			// pageEnd is exclusive: firstPage 0 and pageEnd 3 read pages 0, 1 and 2.
			for (int i = firstPage; i < pageEnd; i++)
			{
				try
				{
					stream.Seek(nextPosition, StreamSeekOrigin.Begin);
					ImGearPage page = ReadPage(stream, i, options, parameters);
					if (page != null)
						document.Pages.Add(page);
				}
				catch (Exception)
				{
					// The first page that fails ends the loop; pages already read are kept and
					// returned rather than the error.
					break;
				}
			}
			return document;
        }

        private void WritePage(ImGearPage page, FormatStream stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, FormatParameters parameters)
		{
            ImGearLicense.ValidateLicense(true);

            // A vector page whose handle is zero is skipped and nothing is written, without an
            // error.
            if (page is ImGearVectPage)
			{
                IntPtr vectorData = ((ImGearVectPage)page).VectorData.Handle;
                if (vectorData != IntPtr.Zero)
				{
                    CGMFormatParameters saveParameters = (CGMFormatParameters)parameters;

                    // The page DIB width is passed as the writer's size.
                    CGMWriter cgmData = new CGMWriter(vectorData, page.DIB.Width);
                    cgmData.Initialize();
                    cgmData.Save(stream, pageNumber, saveParameters);
				}
			}
			else
			{
                ImGearException.ThrowError(ImGearErrorCodes.notSupportedFormat, ImageGearResources.GetString(38723));
			}
		}
        #endregion(ImGearCGMFormat private methods)
    }
    #endregion ImGearCGMFormat

	#region CGMData
    internal class CGMData
    {
        internal IntPtr ptrPage;
        public ImGearVectorColor ColorForUndefinedMapping;

        public int Width;                       //Page width
        public int Height;                      //Page height
        public ImGearColorSpaceIDs ColorSpace;  //Color space

        internal CGMData.AttributeState CurrentState;
        internal CGMData.AttributeState SavedState;

        internal int Version;
        internal bool UseDefaultColor;
        internal bool ClipIndicator;
        internal bool IsPictureOpen;

        internal int VdcType;
        internal int IntegerPrecision;
        internal int RealPrecision;
        internal int IndexPrecision;
        internal int ColorPrecision;
        internal int ColorSelectionMode;
        internal int ColorIndexPrecision;
        internal int ColorModel;
        internal int MaximumColorIndex;
        internal int LineWidthMode;
        internal int MarkerSizeMode;
        internal int EdgeWidthMode;

        internal bool IsTextOpen;
        internal bool IsFigureOpen;
        internal bool IsSegmentOpen;

        internal int FontIndex;
        internal int CharacterSetIndex;
        internal int AlternateCharacterSetIndex;
        internal int TextPrecision;

        internal ImGearVectorColorEx CurrentColor;
        internal int TextSegmentCount;
        internal CGMData.TextSegment[] TextSegments;
        internal string[] FontNames;
        internal int FontNameCount;
        internal int FontEntryCount;
        internal CGMData.FontEntry[] FontEntries;
        internal int CharacterSetCount;
        private static string PrintableCharacters;
        internal CGMData.RenderContext Context;

        internal const int BufferSize = 12;
        internal const int HeaderSize = 12;
        internal const ushort SolidPattern = 0xFFFF;
        internal const ushort DashPattern = 0xF0F0;
        internal const ushort DotPattern = 0xCCCC;
        internal const ushort DashDotPattern = 0xFF88;
        internal const ushort DashDotDotPattern = 0xFF24;

        internal byte[] Buffer = new byte[12];
        public ImGearRGBQuad[] Palette = new ImGearRGBQuad[256];
        internal CGMData.BundleTables Bundles = new CGMData.BundleTables();
        internal IntPtr NativeBuffer = IntPtr.Zero;
        internal ushort[] DashPatterns = new ushort[18];
        internal IntPtr NativeHandle = IntPtr.Zero;

        /// <summary>
        /// size sets both width and height, so the page starts square until parsing changes it.
        /// </summary>
        public CGMData(IntPtr ptrPage, int size)
        {
            this.ptrPage = ptrPage;
            this.Width = size;
            this.Height = size;
            this.ColorSpace = ImGearColorSpaceIDs.I;

            // Builds the 96 characters from 32 up to 127.
            char[] charData;
            int symbol = 32; // 32 = ' ' (space)

            charData = new char[96];
            for (int i = 0; i < 96; i++)
                charData[i] = (char) (symbol + i);

            PrintableCharacters = new string(charData);
        }

        internal static byte[] DefaultPalette = new byte[]
        {
            255, 255, 255, 0, 0, 0, 0, 0, 255, 0, 255, 0,
            0, 255, 255, 0, 255, 0, 255, 0, 255, 255, 255, 0,
            255, 255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255,
            255, 0, 0, 255, 0, 255, 255, 255, 0, 255, 255, 255,
            255, 0, 102, 204, 0, 102, 153, 51, 102, 102, 0, 102,
            51, 0, 102, 0, 0, 102, 255, 255, 51, 204, 255, 102,
            153, 255, 51, 102, 255, 51, 51, 255, 51, 255, 204, 102,
            204, 204, 51, 153, 204, 51, 102, 204, 51, 51, 204, 51,
            0, 204, 51, 255, 153, 51, 204, 153, 51, 153, 153, 102,
            102, 153, 51, 51, 153, 51, 0, 153, 102, 255, 102, 51,
            204, 102, 51, 153, 102, 51, 102, 102, 51, 51, 102, 51,
            0, 102, 51, 255, 51, 51, 204, 51, 51, 153, 51, 51,
            102, 51, 51, 51, 51, 51, 0, 51, 51, 255, 0, 51,
            204, 0, 51, 153, 0, 102, 102, 0, 51, 51, 0, 51,
            0, 0, 51, 204, 255, 51, 153, 255, 0, 102, 255, 0,
            255, 204, 51, 204, 204, 0, 153, 204, 0, 102, 204, 0,
            51, 204, 0, 0, 204, 0, 255, 153, 0, 204, 153, 0,
            153, 153, 51, 102, 153, 0, 51, 153, 0, 0, 153, 51,
            255, 102, 0, 204, 102, 0, 153, 102, 0, 102, 102, 0,
            51, 102, 0, 0, 102, 0, 255, 51, 0, 204, 51, 0,
            153, 51, 0, 102, 51, 0, 51, 51, 0, 0, 51, 0,
            204, 0, 0, 153, 0, 51, 102, 0, 0, 51, 0, 0,
            0, 153, 153, 153, 0, 153, 0, 0, 153, 153, 153, 0,
            0, 153, 0, 153, 0, 0, 90, 255, 222, 160, 160, 160,
            136, 136, 136, 121, 121, 121, 105, 105, 105, 52, 52, 52,
            77, 77, 77, 40, 40, 40, 34, 34, 34, 28, 28, 28,
            21, 21, 21, 14, 14, 14, 89, 53, 15, 255, 255, 204,
            204, 255, 255, 204, 255, 204, 255, 204, 204, 233, 233, 233,
            227, 227, 227, 221, 221, 221, 214, 214, 214, 170, 170, 170,
            178, 178, 178, 189, 189, 189, 198, 198, 198, 0, 131, 127,
            0, 175, 175, 41, 255, 108, 51, 19, 0, 16, 41, 57,
            24, 24, 41, 82, 86, 111, 204, 0, 255, 153, 255, 255,
            102, 255, 255, 51, 255, 255, 255, 204, 255, 204, 204, 255,
            153, 204, 255, 102, 204, 255, 51, 204, 255, 0, 204, 255,
            255, 153, 255, 204, 153, 255, 153, 153, 255, 102, 153, 255,
            51, 153, 255, 0, 153, 255, 255, 102, 255, 204, 102, 255,
            153, 102, 255, 102, 102, 255, 51, 102, 255, 0, 102, 255,
            255, 51, 255, 204, 51, 255, 153, 51, 255, 102, 51, 255,
            51, 51, 255, 0, 51, 255, 153, 0, 255, 102, 0, 255,
            51, 0, 255, 255, 0, 204, 204, 255, 0, 153, 255, 204,
            102, 255, 204, 51, 255, 204, 0, 255, 204, 255, 204, 0,
            204, 204, 204, 153, 204, 204, 102, 204, 204, 51, 204, 204,
            0, 204, 204, 255, 153, 204, 204, 153, 204, 153, 153, 204,
            102, 153, 204, 51, 153, 204, 0, 153, 204, 255, 102, 204,
            204, 102, 204, 153, 102, 204, 102, 102, 204, 51, 102, 204,
            0, 102, 204, 255, 51, 204, 204, 51, 204, 153, 51, 204,
            102, 51, 204, 51, 51, 204, 0, 51, 204, 204, 0, 204,
            153, 0, 204, 102, 0, 204, 51, 0, 204, 0, 0, 204,
            255, 255, 153, 204, 255, 153, 153, 255, 153, 102, 255, 153,
            51, 255, 153, 0, 255, 153, 255, 204, 153, 204, 204, 153,
            153, 204, 153, 102, 204, 153, 51, 204, 153, 0, 204, 153,
            255, 153, 153, 204, 153, 153, 153, 153, 153, 102, 153, 153,
            51, 153, 153, 255, 102, 153, 204, 102, 153, 153, 102, 153,
            102, 102, 153, 51, 102, 153, 0, 102, 153, 255, 51, 153,
            204, 51, 153, 102, 51, 153, 51, 51, 153, 0, 51, 153,
            255, 0, 153, 204, 0, 153, 102, 0, 153, 51, 0, 153,
            0, 255, 51, 51, 255, 0, 255, 102, 102, 102, 204, 102,
            102, 255, 102, 51, 255, 102, 255, 255, 102, 204, 204, 102,
            153, 255, 102, 51, 204, 102, 0, 255, 102, 255, 153, 102,
            204, 153, 102, 153, 204, 102, 102, 153, 102, 51, 153, 102,
            0, 204, 102, 204, 102, 102, 153, 102, 102, 102, 102, 102,
            51, 102, 102, 0, 102, 102, 0, 4, 15, 197, 145, 90,
            127, 127, 127, 0, 255, 255, 128, 128, 0, 0, 0, 255,
            255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255, 255
        };

        #region Members initialization for default pernament values                    
        public virtual void Initialize()
		{
			IntPtr parsedData = IntPtr.Zero;
			ImGearRegister.GetPageData(this.ptrPage, ref parsedData);
			ImGearRegister.GetDefaultColor(parsedData, ref this.ColorForUndefinedMapping);

			int j;
			this.CurrentColor.m_color.m_b = 0;
			this.CurrentColor.m_color.m_r = this.CurrentColor.m_color.m_g = 0;
			this.CurrentColor.m_color.m_a = 255;
			// A flags value of -1 marks the current colour as not yet set by the file.
			this.CurrentColor.m_flags = -1;

			j = 0;
			// DefaultPalette is read three bytes per entry in blue, green, red order; 256 entries
			// use 768 bytes.
			for (int i = 0;i < 256;i++)                       
			{
				this.Palette[i].Blue = DefaultPalette[j++];
				this.Palette[i].Green = DefaultPalette[j++];
				this.Palette[i].Red = DefaultPalette[j++];
				this.Palette[i].Reserved = (byte)0;
			}			
		}
		#endregion(Members initialization for default pernament values)
		
		#region Font measurement

		internal float GetAverageCharWidth(string fontName, int weight)
		{
            System.Drawing.Font font;
            try
            {
			    // Fonts are measured at 48 pixels; weights above 400 count as bold.
			    font = new System.Drawing.Font(fontName, 48f,
                    (weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
            }
            catch
            {
                font = new System.Drawing.Font(ImageGearResources.GetString(20435), 48f,
                    (weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
            }

			// A null window handle gives a screen graphics context, disposed after measuring.
			using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				System.Drawing.SizeF avgGlyphSize = graph.MeasureString(ImageGearResources.GetString(38802), font);

				// The width is divided by height and then by 40; for a 400 by 50 measurement this
				// gives 400 / 50 / 40 = 0.2.
				return avgGlyphSize.Width / avgGlyphSize.Height / 40f;
			}
		}
		#endregion(Font measurement)

		#region Color size

		internal int GetColorSize()
		{
			// In indexed mode the size is the index precision in bytes: a precision of 16 gives 16
			// >> 3 = 2.
			if (this.ColorSelectionMode == 0) 
			{
				return this.ColorIndexPrecision >> 3;
			} 
			else 
			{
				// Direct colour: models 0 and 2 give 4, models 1 and 3 give 8, and any other model
				// gives 0.
				switch (this.ColorModel) 
				{
					case 0: 
					case 2: 
						return 4; 
					case 1: 
					case 3: 
						return 8; 
					default: 
						return 0; 
				}
			}
        }
        #endregion Color size

        #region Text segments
		internal void PushTextSegment(int type, float length, ushort characterSet)
		{            
            // The array grows by 16 each time the count reaches a multiple of 16, including when
            // it is zero and the array is still null.
            if ((this.TextSegmentCount & 0xF) == 0)
			{
                CGMData.TextSegment[] newElements = new CGMData.TextSegment[this.TextSegmentCount + 16];
                if (this.TextSegments != null)
                    Array.Copy(this.TextSegments, 0, newElements, 0, this.TextSegmentCount);
                this.TextSegments = newElements;
			}

			this.TextSegments[this.TextSegmentCount].Type = type;
			this.TextSegments[this.TextSegmentCount].Length = length;
			this.TextSegments[this.TextSegmentCount].CharacterSet = characterSet;
			this.TextSegmentCount++;
		}
        #endregion Text segments

        #region Floating point numbers verification	
		internal bool IsZero(float Value)
		{
			// Squaring avoids a sign test: values with magnitude below 1e-6 count as zero.
			return (Value * Value) < 1.0E-12;
		}

		internal bool AreEqual(float aValueA, float aValueB)
		{
			// Two values count as equal when they differ by less than 1e-6.
			return ((aValueA-aValueB) * (aValueA-aValueB)) < 1.0E-12;
		}
		#endregion(Floating point numbers verification)
		
		#region Strings manipulation
		/// <summary>
		/// The length stops at the first zero byte, or at the array end when there is none.
		/// </summary>
		internal int GetStringLength(byte[] array)
		{
			int index = 0;
			while (index < array.Length && array[index] != 0)
					index++;
			return index;
        }

        internal static double GetAngle(double aValueA, double aValueB)
		{
			// Atan2 gives a value in (-pi, pi]; adding 2 pi to negatives maps the result into [0,
			// 2 pi).
			double value = System.Math.Atan2(aValueA, aValueB);
			if (value < 0)
				value += 2 * System.Math.PI;
			return value;
        }

        /// <summary>
        /// Each byte becomes one char by value, up to the first zero byte.
        /// </summary>
        internal static char[] ToCharArray(byte[] array)
        {
            int length = 0;
            while (length < array.Length && array[length] != 0)
                length++;

            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
                chars[i] = (char)array[i];
            return chars;
        }
		#endregion(Strings manipulation)

        internal class BundleTables
        {
          public CGMData.LineBundle[] LineBundles;
          public int LineBundleCount;

          public CGMData.MarkerBundle[] MarkerBundles;
          public int MarkerBundleCount;

          public CGMData.TextBundle[] TextBundles;
          public int TextBundleCount;

          public CGMData.EdgeBundle[] EdgeBundles;
          public int EdgeBundleCount;

          public CGMData.FillBundle[] FillBundles;
          public int FillBundleCount;

          public BundleTables()
          {
          }
        }

        internal enum ElementCode : int
        {
            NoOp = 0,
            BeginMetafile = 32,
            MetafileVersion = 4128,
            MetafileElementList = 4448,
            MetafileDescription = 4160,
            FontList = 4512,
            VdcType = 4192,
            IntegerPrecision = 4224,
            RealPrecision = 4256,
            IndexPrecision = 4288,
            ColorPrecision = 4320,
            ColorIndexPrecision = 4352,
            MaximumColorIndex = 4384,
            MetafileDefaultsReplacement = 4480,
            ColorModel = 4704,
            VdcIntegerPrecision = 12320,
            VdcRealPrecision = 12352,
            TransparentCellColor = 12928,
            BeginPicture = 96,
            ScalingMode = 8224,
            BeginFigure = 256,
            EndFigure = 288,
            ColorSelectionMode = 8256,
            BackgroundColor = 8416,
            InteriorStyleSpecificationMode = 8704,
            LineAndEdgeTypeDefinition = 8736,
            EdgeWidthSpecificationMode = 8352,
            LineWidthSpecificationMode = 8288,
            MarkerSizeSpecificationMode = 8320,
            LineRepresentation = 8544,
            MarkerRepresentation = 8576,
            TextRepresentation = 8608,
            FillRepresentation = 8640,
            EdgeRepresentation = 8672,
            VdcExtent = 8384,
            BeginPictureBody = 128,
            ClipRectangle = 12448,
            NewRegion = 12608,
            TextBundleIndex = 20768,
            TextColor = 20928,
            CharacterHeight = 20960,
            TextFontIndex = 20800,
            CharacterExpansionFactor = 20864,
            CharacterSpacing = 20896,
            CharacterOrientation = 20992,
            TextPath = 21024,
            TextAlignment = 21056,
            RestrictedTextType = 21824,
            Text = 16512,
            RestrictedText = 16544,
            AppendText = 16576,
            FillBundleIndex = 21152,
            InteriorStyle = 21184,
            FillColor = 21216,
            HatchIndex = 21248,
            EdgeBundleIndex = 21312,
            EdgeType = 21344,
            EdgeWidth = 21376,
            EdgeColor = 21408,
            EdgeVisibility = 21440,
            PatternTable = 21504,
            MarkerBundleIndex = 20640,
            MarkerType = 20672,
            MarkerSize = 20704,
            MarkerColor = 20736,
            Polymarker = 16480,
            Polygon = 16608,
            PolygonSet = 16640,
            GeneralizedDrawingPrimitive = 16704,
            Rectangle = 16736,
            Circle = 16768,
            CircularArc3Point = 16800,
            CircularArc3PointClose = 16832,
            CircularArcCenter = 16864,
            CircularArcCenterClose = 16896,
            Ellipse = 16928,
            EllipticalArc = 16960,
            EllipticalArcClose = 16992,
            CircularArcCenterReversed = 17024,
            ConnectingEdge = 17056,
            LineBundleIndex = 20512,
            LineType = 20544,
            LineWidth = 20576,
            LineColor = 20608,
            Polyline = 16416,
            DisjointPolyline = 16448,
            ColorTable = 21568,
            AspectSourceFlags = 21600,
            CellArray = 16672,
            BitonalTile = 17280,
            Tile = 17312,
            BeginTileArray = 608,
            EndTileArray = 640,
            BeginSegment = 192,
            SegmentDisplayPriority = 32960,
            SegmentPickPriority = 32992,
            CopySegment = 32800,
            EndSegment = 224,
            NonUniformBSpline = 17152,
            NonUniformRationalBSpline = 17184,
            Polybezier = 17216,
            EndPicture = 160,
            EndMetafile = 64,
        }

        internal struct RenderContext
        {
            public IntPtr Handle;
            public ushort Flags;
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public float ScaleX;
            public float ScaleY;
            public int OffsetX;
            public int OffsetY;
            public int Mode;
            public int Count;
            public int State;
        }

        internal struct FontEntry
        {
            public string Name;
            public string Path;
            public int Size;
        }

		internal struct LineBundle
		{
            public float Width;
            public int Type;
            public CGMData.ColorValue Color;
		}

		internal struct MarkerBundle
		{
            public float Size;
            public int Type;
            public CGMData.ColorValue Color;
		}

		internal struct TextBundle
		{
            public short FontIndex;
            public CGMData.ColorValue Color;
            public int Precision;
            public int CharacterSetIndex;
		}

		internal struct EdgeBundle
		{
            public float Width;
            public int Type;
            public CGMData.ColorValue Color;
		}

        internal struct FillBundle
        {
            public int InteriorStyle;
            public short HatchIndex;
            public float PatternWidth;
            public float PatternHeight;
            public CGMData.ColorValue Color;
		}

        internal struct TextSegment
        {
            public int Type;
            public float Length;
            public ushort CharacterSet;
        }

        internal struct ColorValue
        {
            public ImGearVectorColor Color;
            public int Index;
        }

        internal struct AttributeState
        {
            public CGMData.AttributeState.ClipRectangle Clip;
            public CGMData.AttributeState.LineAttributes Line;
            public CGMData.AttributeState.FillAttributes Fill;
            public CGMData.AttributeState.TextAttributes Text;
            public CGMData.AttributeState.MarkerAttributes Marker;

            public struct ClipRectangle
            {
                public float Left;
                public float Top;
                public float Right;
                public float Bottom;
            }

            public struct LineAttributes
            {
                public int Type;
                public float Width;
                public int WidthMode;
                public CGMData.ColorValue Color;
            }

            public struct FillAttributes
            {
                public int InteriorStyle;
                public int HatchIndex;
                public CGMData.ColorValue Color;
                public int PatternIndex;
                public ushort EdgeType;
                public ushort EdgeVisibility;
                public float EdgeWidth;
                public int EdgeWidthMode;
                public CGMData.ColorValue EdgeColor;
            }

            public struct TextAttributes
            {
                public float CharacterHeight;
                public int FontIndex;
                public CGMData.ColorValue Color;
                public float ExpansionFactor;
                public int Precision;
                public float OrientationUpX;
                public float OrientationUpY;
                public float OrientationBaseX;
                public float OrientationBaseY;
                public ushort HorizontalAlignment;
                public ushort VerticalAlignment;
                public float ContinuousHorizontalAlignment;
                public float ContinuousVerticalAlignment;
                public short Path;
                public float CharacterSpacing;
                public ushort CharacterSetIndex;
            }

            public struct MarkerAttributes
            {
                public int Type;
                public int SizeMode;
                public float Size;
                public CGMData.ColorValue Color;
            }
        }

        /// <summary>
        /// Low and High overlay Value, so their meaning depends on the machine byte order.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct WordBytes
        {
            [FieldOffset(0)]
            public byte Low;

            [FieldOffset(1)]
            public byte High;

            [FieldOffset(0)]
            public ushort Value;
        }

        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct DWordBytes
        {
            [FieldOffset(0)]
            public byte Byte0;

            [FieldOffset(1)]
            public byte Byte1;

            [FieldOffset(2)]
            public byte Byte2;

            [FieldOffset(3)]
            public byte Byte3;

            [FieldOffset(0)]
            public uint Value;
		}

        /// <summary>
        /// Bits and Value share storage, giving the raw IEEE 754 bits of the float with no
        /// conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct FloatBits
        {
            [FieldOffset(0)]
            public uint Bits;

            [FieldOffset(0)]
            public float Value;
        }

        /// <summary>
        /// Low and High are the two 32-bit halves of the double; which half is which depends on
        /// byte order.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct DoubleBits
        {
            [FieldOffset(0)]
            public uint Low;

            [FieldOffset(4)]
            public uint High;

            [FieldOffset(0)]
            public double Value;
		}

        internal enum DataType : int
        {
            BitStream = 0,
            ColorDirect = 1,
            ColorIndex = 2,
            ColorList = 3,
            Color = 4,
            DataRecord = 5,
            Enumerated = 6,
            Integer = 7,
            Index = 8,
            Name = 9,
            Point = 10,
            Real = 11,
            String = 12,
            StringFixed = 13,
            SizeSpecification = 14,
            VdcValue = 15,
            Vdc = 16,
            UnsignedInteger8 = 17,
            UnsignedInteger32 = 18,
        }

        internal enum ElementClass : int
        {
            Delimiter = 0,
            MetafileDescriptor = 1,
            PictureDescriptor = 2,
            Control = 3,
            GraphicalPrimitive = 4,
            Attribute = 5,
            Escape = 6,
            External = 7,
            SegmentControl = 8,
            ApplicationStructureDescriptor = 9,
        }
	}
    #endregion CGMData
}
