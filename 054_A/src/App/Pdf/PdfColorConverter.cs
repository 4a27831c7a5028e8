/*
 * Turns PDF content color specs into formatted color strings by dispatching on the name of each
 * spec's color space. Device gray, RGB and CMYK values are redirected to the default spaces on top
 * of a stack, or converted with the ImageGear color profiles, or converted by fixed arithmetic.
 * Calibrated and Lab values are converted through XYZ using parameters read from the space's
 * dictionary. Indexed, Separation and DeviceN values are first mapped into their base or alternate
 * space and then converted again. A PushColorSpaces call must precede any conversion, and each
 * push must be matched by a PopColorSpaces call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using DigitalSignatures;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Processing;

namespace App.Pdf {
	/// <summary>
	/// Converts PDE color values into color strings.
	/// </summary>
	internal sealed class PdfColorConverter {
		private XmlDocument document;
		/// <summary>
		/// Reads the top of colorSpaceStack, so it throws InvalidOperationException when no
		/// PushColorSpaces call is active; a null result means the content had no usable default.
		/// </summary>
		private ImGearPDEColorSpace DefaultRgb() {
			return this.colorSpaceStack.Peek().Rgb();
		}
		private ImGearPDEColorSpace DefaultCmyk() {
			return this.colorSpaceStack.Peek().Cmyk();
		}
		private ImGearPDEColorSpace DefaultGray() {
			return this.colorSpaceStack.Peek().Gray();
		}
		/// <summary>
		/// Memoizes profile-based conversions for the converter's lifetime, keyed by MakeCacheKey
		/// over the raw fixed components; one dictionary serves CMYK input and the other RGB input.
		/// </summary>
		private Dictionary<string, string> cmykCache = new Dictionary<string, string>();
		private Dictionary<string, string> rgbCache = new Dictionary<string, string>();
		#region state stack
		/// <summary>
		/// Holds one frame of default RGB, CMYK and gray spaces; any member may be null, and
		/// PopColorSpaces disposes the ones that are not null.
		/// </summary>
		internal class ColorSpaceSet {
			private ImGearPDEColorSpace rgb;
			private ImGearPDEColorSpace cmyk;
			private ImGearPDEColorSpace gray;
			internal ImGearPDEColorSpace Rgb() {
				return this.rgb;
			}
			internal void Rgb(ImGearPDEColorSpace s) {
				this.rgb = s;
			}
			internal ImGearPDEColorSpace Cmyk() {
				return this.cmyk;
			}
			internal void Cmyk(ImGearPDEColorSpace s) {
				this.cmyk = s;
			}
			internal ImGearPDEColorSpace Gray() {
				return this.gray;
			}
			internal void Gray(ImGearPDEColorSpace s) {
				this.gray = s;
			}
		}
		/// <summary>
		/// Collects the CalGray, CalRGB and Lab parameters of one color space, filled with defaults
		/// and then overridden by whatever the space's dictionary supplies in the expected shape.
		/// </summary>
		internal class CalibrationParameters {
			private double gamma;
			private double[] gammaValues;
			private double[] blackPoint;
			private double[] whitePoint;
			private double[] matrix;
			private double[] range;
			public void Gamma(double s) {
				this.gamma = s;
			}
			public double Gamma() {
				return this.gamma;
			}
			public void GammaValues(double[] s) {
				this.gammaValues = s;
			}
			public double[] GammaValues() {
				return this.gammaValues;
			}
			public void BlackPoint(double[] s) {
				this.blackPoint = s;
			}
			public double[] BlackPoint() {
				return this.blackPoint;
			}
			public void WhitePoint(double[] s) {
				this.whitePoint = s;
			}
			public double[] WhitePoint() {
				return this.whitePoint;
			}
			public void Matrix(double[] s) {
				this.matrix = s;
			}
			public double[] Matrix() {
				return this.matrix;
			}
			public void Range(double[] s) {
				this.range = s;
			}
			public double[] Range() {
				return this.range;
			}
			/// <summary>
			/// Defaults are gamma 1, per-channel gammas 1, a zero black point, white point (0.9505,
			/// 1.0, 1.089), range -100..100 for both pairs and an identity 3x3 matrix.
			/// </summary>
			public CalibrationParameters(ImGearPDEColorSpace s) {
				this.Gamma(1);
				this.GammaValues(new double[3]);
				this.GammaValues()[0] = this.GammaValues()[1] = this.GammaValues()[2] = 1;
				this.BlackPoint(new double[3]);
				this.WhitePoint(new double[3]);
				this.BlackPoint()[0] = this.BlackPoint()[1] = this.BlackPoint()[2] = 0;
				this.Range(new double[4]);
				this.Range()[0] = this.Range()[2] = -100;
				this.Range()[1] = this.Range()[3] = 100;
				this.WhitePoint()[0] = 0.9505;
				this.WhitePoint()[1] = 1.0;
				this.WhitePoint()[2] = 1.089;
				this.Matrix(new double[9]);
				for (int i = 0; i < 9; i++) this.Matrix()[i] = 0;
				this.Matrix()[0] = this.Matrix()[4] = this.Matrix()[8] = 1;
				// The parameter dictionary is read from the second element of the space's array;
				// if that element is missing or is not a dictionary, every default is kept.
				using (ImGearPDFBasArray arr = s.GetCosObjectArray()) {
					if (arr.Length >= 2) {
						using (ImGearPDFBasObj obj = arr.Get(1)) {
							if (obj.Type == ImGearPDFBasicType.DICTIONARY) {
								ImGearPDFBasDict dict = (ImGearPDFBasDict)obj;
								double[] val = null;
								// ReadNumberArray returns null when a key is absent, is not an
								// array or has the wrong length, so each field is replaced only by
								// a well-formed value.
								val = this.ReadNumberArray(dict, 3, new ImGearPDFAtom(hb.ResourceStrings.eJ()));
								if (val != null) this.WhitePoint(val);
								val = this.ReadNumberArray(dict, 3, new ImGearPDFAtom(hb.ResourceStrings.ej()));
								if (val != null) this.BlackPoint(val);
								ImGearPDFAtom gammaKey = new ImGearPDFAtom(hb.ResourceStrings.eL());
								if (dict.Known(gammaKey)) {
									using (ImGearPDFBasObj v = dict.Get(gammaKey)) {
										// A fixed-point gamma sets the single Gamma used by
										// ConvertCalGray; any other value is tried as a
										// three-element array for the per-channel GammaValues used
										// by ConvertCalRgb.
										if (v.Type == ImGearPDFBasicType.FIXED) {
											ImGearPDFBasFixed val0 = (ImGearPDFBasFixed)v;
											this.Gamma(ImGearPDF.FixedToDouble(val0.Value));
										} else {
											val = this.ReadNumberArray(dict, 3, gammaKey);
											if (val != null) this.GammaValues(val);
										}
									}
								}
								ImGearPDFAtom matrixKey = new ImGearPDFAtom(hb.ResourceStrings.M());
								val = this.ReadNumberArray(dict, 9, matrixKey);
								if (val != null) this.Matrix(val);
								ImGearPDFAtom rangeKey = new ImGearPDFAtom(hb.ResourceStrings.el());
								val = this.ReadNumberArray(dict, 4, rangeKey);
								if (val != null) this.Range(val);
							}
						}
					}
				}
			}
			/// <summary>
			/// Returns a double array of exactly t entries from the array stored under key u, or
			/// null otherwise; each element is read as fixed point when it is a fixed object and as
			/// an integer when it is not.
			/// </summary>
			private double[] ReadNumberArray(ImGearPDFBasDict s, int t, ImGearPDFAtom u) {
				double[] v = null;
				if (s.Known(u)) {
					using (ImGearPDFBasObj w = s.Get(u)) {
						if (w.Type == ImGearPDFBasicType.ARRAY) {
							ImGearPDFBasArray arr = (ImGearPDFBasArray)w;
							if (arr.Length == t) {
								v = new double[t];
								for (int i = 0; i < t; i++) {
									double val = 0;
									using (ImGearPDFBasObj ii = arr.Get((uint)i)) {
										if (ii is ImGearPDFBasFixed) {
											val = ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)ii).Value);
										} else {
											val = ((ImGearPDFBasInt)ii).Value;
										}
									}
									v[i] = val;
								}
							}
						}
					}
				}
				return v;
			}
		}
		#endregion
		/// <summary>
		/// Holds one frame per PushColorSpaces call; the Default* accessors only ever read the top
		/// frame.
		/// </summary>
		private Stack<ColorSpaceSet> colorSpaceStack = new Stack<ColorSpaceSet>();
		/// <summary>
		/// Creates a color converter for the given document.
		/// </summary>
		/// <param name="s">XmlDocument to write</param>
		public PdfColorConverter(XmlDocument s) {
			this.document = s;
		}
		/// <summary>
		/// Checks that a set of default color spaces is on the stack.
		/// </summary>
		public void EnsureStateExists() {
			// Peek throws InvalidOperationException on an empty stack, so calling this confirms
			// that a push is active.
			ColorSpaceSet buf = this.colorSpaceStack.Peek();
		}
		/// <summary>
		/// Returns the content's default space for the given name, or null when its type is
		/// UNKNOWN, its name is empty or equals the eB string; the caller owns a non-null result
		/// and must dispose it.
		/// </summary>
		internal ImGearPDEColorSpace LoadColorSpace(ImGearPDEContent s, string t) {
			ImGearPDEColorSpace x = s.GetDefaultColorSpace(new ImGearPDFAtom(t));
			try {
				if (x.Type == ImGearPDEType.UNKNOWN || x.Name.String == string.Empty || x.Name.String == hb.ResourceStrings.eB()) {
					x.Dispose();
					x = null;
				}
			} catch (Exception) {
				x.Dispose();
				x = null;
			}
			return x;
		}
		/// <summary>
		/// Pushes the default color spaces of the content.
		/// </summary>
		/// <param name="s">Content object at the time the context is called</param>
		public void PushColorSpaces(ImGearPDEContent s) {
			// Each of the three entries may be null, which makes the matching Convert* method skip
			// redirection and convert the values itself.
			ColorSpaceSet tmp = new ColorSpaceSet();
			tmp.Rgb(this.LoadColorSpace(s, hb.ResourceStrings.eb()));
			tmp.Cmyk(this.LoadColorSpace(s, hb.ResourceStrings.eC()));
			tmp.Gray(this.LoadColorSpace(s, hb.ResourceStrings.ec()));
			this.colorSpaceStack.Push(tmp);
		}
		/// <summary>
		/// Pops the default color spaces and releases them.
		/// </summary>
		public void PopColorSpaces() {
			// Disposes only the spaces owned by the frame being removed, so the frame below stays
			// usable after the pop.
			ColorSpaceSet tmp = this.colorSpaceStack.Pop();
			if (tmp.Rgb() != null) {
				tmp.Rgb().Dispose();
			}
			if (tmp.Cmyk() != null) {
				tmp.Cmyk().Dispose();
			}
			if (tmp.Gray() != null) {
				tmp.Gray().Dispose();
			}
		}
		public string ToColorString(ImGearPDEColorSpec s) {
			// Components arrive as fixed-point integers in Value.Color; ConvertColor and its
			// helpers read them with FixedToDouble.
			int[] points = s.Value.Color;
			ImGearPDEColorSpace value = s.Space;
			// For a space named by the eD string whose ColorObj2 holds DeviceNColorValues, the
			// components are read one per ColorComponents from that object and replace
			// Value.Color.
			if (value.Name.String == hb.ResourceStrings.eD() && s.Value.ColorObj2 != null && s.Value.ColorObj2 is DeviceNColorValues) {
				DeviceNColorValues pdfobj = ((DeviceNColorValues)s.Value.ColorObj2);
				int[] cv = new int[s.Space.ColorComponents];
				for (int i = 0; i < s.Space.ColorComponents; i++) {
					cv[i] = pdfobj.GetColorValue(i);
				}
				points = cv;
			}
			return this.ConvertColor(points, value);
		}
		/// <summary>
		/// Dispatches on the exact space name; unmatched names produce the eg string, and the ee
		/// name produces the fixed eG string without reading any components.
		/// </summary>
		private string ConvertColor(int[] s, ImGearPDEColorSpace t) {
			string span;
			string colorSpace = t.Name.String;
			if (colorSpace == hb.ResourceStrings.Bo()) {
				span = this.ConvertGray(s, t);
			} else if (colorSpace == hb.ResourceStrings.BI()) {
				span = this.ConvertRgb(s, t);
			} else if (colorSpace == hb.ResourceStrings.BJ()) {
				span = this.ConvertCmyk(s, t);
			} else if (colorSpace == hb.ResourceStrings.eE()) {
				span = this.ConvertCalGray(s, t);
			} else if (colorSpace == hb.ResourceStrings.eF()) {
				span = this.ConvertCalRgb(s, t);
			} else if (colorSpace == hb.ResourceStrings.ef()) {
				span = this.ConvertLab(s, t);
			} else if (colorSpace == hb.ResourceStrings.eB()) {
				span = this.ConvertIccBased(s, t);
			} else if (colorSpace == hb.ResourceStrings.ee()) {
				span = hb.ResourceStrings.eG();
			} else if (colorSpace == hb.ResourceStrings.Bi()) {
				span = this.ConvertIndexed(s, t);
			} else if (colorSpace == hb.ResourceStrings.ed()) {
				span = this.ConvertSeparation(s, t);
			} else if (colorSpace == hb.ResourceStrings.eD()) {
				span = this.ConvertDeviceN(s, t);
			} else {
				span = hb.ResourceStrings.eg();
			}
			return span;
		}
		private string ConvertGray(int[] s, ImGearPDEColorSpace t) {
			// When a default gray space is present, the values are converted again as if they were
			// in that space, which can lead to calibrated or profile-based output.
			if (this.DefaultGray() != null) {
				return this.ConvertColor(s, this.DefaultGray());
			}
			// A fixed component of 0.5 becomes 127 by truncation, and 1.0 becomes 255.
			int gray = (int)(ImGearPDF.FixedToDouble(s[0]) * 255);
			return string.Format(hb.ResourceStrings.eH(), gray);
		}
		private string ConvertRgb(int[] s, ImGearPDEColorSpace t) {
			int nInputParams = 3;
			if (this.DefaultRgb() != null) {
				return this.ConvertColor(s, this.DefaultRgb());
			}
			int r = (int)(ImGearPDF.FixedToDouble(s[0]) * 255);
			int g = (int)(ImGearPDF.FixedToDouble(s[1]) * 255);
			int b = (int)(ImGearPDF.FixedToDouble(s[2]) * 255);
			// With an RGB profile, the RGB pixel goes through ConvertPixel with that profile and
			// then through ConvertPixel again with no profile, and the first three channels of the
			// result are formatted.
			if (ImGearColorProfileManager.RgbProfile != null) {
				string key = this.MakeCacheKey(s);
				if (this.rgbCache.ContainsKey(key))
					return this.rgbCache[key];
				ImGearPixel rgb = ToPixel(s, nInputParams);
				// The global CMYK profile is cleared during the conversion and restored right
				// after it, so it does not act on this pixel and other callers still see it.
				ImGearColorProfile cmykSaved = ImGearColorProfileManager.CmykProfile;
				ImGearColorProfileManager.CmykProfile = null;
				ImGearPixel cmyk = ConvertPixel(ConvertPixel(rgb, ImGearColorProfileManager.RgbProfile), null);
				ImGearColorProfileManager.CmykProfile = cmykSaved;
				string result = PixelToString(cmyk);
				this.rgbCache[key] = result;
				return result;
			}
			// Wraps each channel into 0..255 instead of clamping, so 256 becomes 0 and -1 becomes
			// 255.
			r = ((r % 256) + 256) % 256;
			g = ((g % 256) + 256) % 256;
			b = ((b % 256) + 256) % 256;
			return string.Format(hb.ResourceStrings.eh(), r, g, b);
		}
		private string ConvertCmyk(int[] s, ImGearPDEColorSpace t) {
			int nInputParams = 4;
			if (this.DefaultCmyk() != null) {
				return this.ConvertColor(s, this.DefaultCmyk());
			}
			// Profile-based results are cached per component tuple, so repeated CMYK values skip
			// building a raster page.
			if (ImGearColorProfileManager.CmykProfile != null) {
				string key = this.MakeCacheKey(s);
				if (this.cmykCache.ContainsKey(key))
					return this.cmykCache[key];
				ImGearPixel rgb = ConvertPixel(ToPixel(s, nInputParams), ImGearColorProfileManager.CmykProfile);
				string result = PixelToString(rgb);
				this.cmykCache[key] = result;
				return result;
			} else {
				double c = ImGearPDF.FixedToDouble(s[0]);
				double m = ImGearPDF.FixedToDouble(s[1]);
				double y = ImGearPDF.FixedToDouble(s[2]);
				double k = ImGearPDF.FixedToDouble(s[3]);
				// Each channel is (1 - ink) times (1 - k); for c=0, m=0.5, y=1, k=0.2 this gives
				// r=204, g=102, b=0.
				int r = (int)(255 * (1.0 - c) * (1.0 - k));
				int g = (int)(255 * (1.0 - m) * (1.0 - k));
				int b = (int)(255 * (1.0 - y) * (1.0 - k));
				return string.Format(hb.ResourceStrings.eh(), r, g, b);
			}
		}
		/// <summary>
		/// Writes each component followed by a line break, so the tuples [1, 23] and [12, 3] give
		/// different keys.
		/// </summary>
		private string MakeCacheKey(int[] s) {
			StringBuilder sb = new StringBuilder(32);
			for (int i = 0; i < s.Length; i++) {
				sb.AppendLine(s[i].ToString());
			}
			return sb.ToString();
		}
		/// <summary>
		/// Builds an 8-bit pixel with t channels, each holding 255 times the fixed value,
		/// truncated.
		/// </summary>
		private static ImGearPixel ToPixel(int[] s, int t) {
			ImGearPixel pix = new ImGearPixel(t, 8);
			for (int i = 0; i < t; i++) {
				pix[i] = (int)(255 * ImGearPDF.FixedToDouble(s[i]));
			}
			return pix;
		}
		private static string PixelToString(ImGearPixel s) {
			return string.Format(hb.ResourceStrings.eh(), s[0], s[1], s[2]);
		}
		/// <summary>
		/// Four channels are taken as CMYK and converted to RGB, and any other count is taken as
		/// RGB and converted to CMYK, using a one-pixel raster page whose ColorProfile is t.
		/// </summary>
		private static ImGearPixel ConvertPixel(ImGearPixel s, ImGearColorProfile t) {
			ImGearColorSpace input, output;
			int[] input_depths = null;
			int[] output_depths = null;
			if (s.ChannelCount == 4) {
				input = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
				input_depths = new int[] { 8, 8, 8, 8 };
				output = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
				output_depths = new int[] { 8, 8, 8 };
			} else {
				input = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
				input_depths = new int[] { 8, 8, 8 };
				output = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
				output_depths = new int[] { 8, 8, 8, 8 };
			}
			int i;
			int bitdepth = 8;
			// The depth expression rounds up to a multiple of 8, so 8 stays 8.
			ImGearPixel pix = new ImGearPixel(s.ChannelCount, (bitdepth + 7) & ~(7));
			for (i = 0; i < s.ChannelCount; ++i) {
				pix[i] = s[i];
			}
			ImGearRasterPage page = new ImGearRasterPage(1, 1, input, input_depths, true);
			page.DIB.UpdatePixelFrom(0, 0, pix);
			page.ColorProfile = t;
			ImGearRasterProcessing.ConvertColorSpace(page, output, false);
			// Output channels are forced to 8 bits each, so the pixel read back keeps the 0..255
			// scale used by PixelToString.
			ImGearRasterProcessing.ChangeChannelDepths(page, output_depths);
			pix = page.DIB.GetPixelCopy(0, 0);
			// Writes the result back into the caller's pixel and returns that same object.
			s.CopyFrom(pix);
			return s;
		}
		private string ConvertDeviceN(int[] s, ImGearPDEColorSpace t) {
			return this.ConvertSeparation(s, t);
		}
		/// <summary>
		/// Element 3 of the space's array is passed as the tint function; its output is treated as
		/// components of the alternate space and converted again through ToColorString.
		/// </summary>
		private string ConvertSeparation(int[] s, ImGearPDEColorSpace t) {
			string value = hb.ResourceStrings.K();
			using (ImGearPDFBasArray arr = t.GetCosObjectArray()) {
				using (ImGearPDFBasObj func_obj = arr.Get(3)) {
					// Input values are converted from fixed point to floats, one per
					// ColorComponents.
					float[] inval = new float[t.ColorComponents];
					for (int j = 0; j < t.ColorComponents; j++)
					{
						inval[j] = (float)ImGearPDF.FixedToDouble(s[j]);
					}
					float[] val = GraphicStateHelper.ApplyFunction(func_obj.NativeHandle, inval);
					using (ImGearPDEColorSpace alternateCS = t.GetAlternateSpace()) {
						using (ImGearPDEColorSpec arg = new ImGearPDEColorSpec()) {
							// Only the non-NaN count of the function's output becomes color
							// components (see ToFixedArray).
							arg.Value.Color = this.ToFixedArray(val);
							arg.Space = alternateCS;
							value = this.ToColorString(arg);
						}
					}
				}
			}
			return value;
		}
		/// <summary>
		/// Returns null for null input or when every value is NaN; otherwise the result length
		/// equals the count of non-NaN values and is filled from the leading entries.
		/// </summary>
		private int[] ToFixedArray(float[] s) {
			int[] d = null;
			if (s != null) {
				int j = 0;
				for (int i = 0; i < s.GetLength(0); i++) {
					if (!float.IsNaN(s[i])) ++j;
				}
				if (j > 0) {
					d = new int[j];
					for (int m = 0; m < j; m++) {
						d[m] = ImGearPDF.DoubleToFixed(s[m]);
					}
				}
			}
			return d;
		}
		private string ConvertIndexed(int[] s, ImGearPDEColorSpace t) {
			string span;
			byte[] colorTable = t.GetCTable();
			int[] vals = new int[t.BaseColorComponents];
			// The entry count is the table length divided by the base component count, so 768
			// bytes with 3 components gives 256 entries; zero entries leave every value at 0.
			int entryCount = (colorTable == null || t.BaseColorComponents <= 0) ? 0 : colorTable.Length / t.BaseColorComponents;
			for (int i = 0; i < t.BaseColorComponents && s.Length > 0 && entryCount > 0; ++i) {
				// s[0] is used as a raw palette index, not as a fixed value, and is clamped into
				// range, so 300 becomes 255 and -4 becomes 0.
				int entry = Math.Min(Math.Max(s[0], 0), entryCount - 1);
				// With 3 base components and index 255, this reads bytes 765, 766 and 767, and
				// each one is scaled from 0..255 to a fixed 0..1.
				vals[i] = ImGearPDF.DoubleToFixed(colorTable[t.BaseColorComponents * entry + i] / 255.0);
			}
			// Bases other than the device spaces are given the base space itself, whose components,
			// parameters or tint transform they read.
			string baseColorSpace = t.BaseName.String;
			if (baseColorSpace == hb.ResourceStrings.Bo()) {
				span = this.ConvertGray(vals, t);
			} else if (baseColorSpace == hb.ResourceStrings.BI()) {
				span = this.ConvertRgb(vals, t);
			} else if (baseColorSpace == hb.ResourceStrings.BJ()) {
				span = this.ConvertCmyk(vals, t);
			} else if (baseColorSpace == hb.ResourceStrings.eE()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertCalGray(vals, baseCS);
			} else if (baseColorSpace == hb.ResourceStrings.eF()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertCalRgb(vals, baseCS);
			} else if (baseColorSpace == hb.ResourceStrings.ef()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertLab(vals, baseCS);
			} else if (baseColorSpace == hb.ResourceStrings.eB()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertIccBased(vals, baseCS);
			} else if (baseColorSpace == hb.ResourceStrings.ed()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertSeparation(vals, baseCS);
			} else if (baseColorSpace == hb.ResourceStrings.eD()) {
				using (ImGearPDEColorSpace baseCS = t.GetAlternateSpace())
					span = this.ConvertDeviceN(vals, baseCS);
			} else {
				span = hb.ResourceStrings.eI();
			}
			return span;
		}
		/// <summary>
		/// Picks a device conversion by the number of components: 1 gray, 3 RGB, 4 CMYK, and any
		/// other count is treated as gray.
		/// </summary>
		private string ConvertIccBased(int[] s, ImGearPDEColorSpace t) {
			string span;
			switch (t.ColorComponents) {
				case 1:
					span = this.ConvertGray(s, t);
					break;
				case 3:
					span = this.ConvertRgb(s, t);
					break;
				case 4:
					span = this.ConvertCmyk(s, t);
					break;
				default:
					span = this.ConvertGray(s, t);
					break;
			}
			return span;
		}
		/// <summary>
		/// Applies a linear XYZ-to-RGB matrix, scales by 255 and rounds, with no transfer curve.
		/// </summary>
		private double[] XyzToRgb(double s, double t, double u) {
			return new double[] { System.Math.Round(255 * (3.063 * s - 1.393 * t - 0.476 * u)), System.Math.Round(255 * (-0.969 * s + 1.876 * t + 0.042 * u)), System.Math.Round(255 * (0.068 * s - 0.229 * t + 1.069 * u)) };
		}
		/// <summary>
		/// Only the white point of the parameters is used; the range and black point are read but
		/// do not affect the result.
		/// </summary>
		private string ConvertLab(int[] s, ImGearPDEColorSpace t) {
			CalibrationParameters tmp = new CalibrationParameters(t);
			double lStar = ImGearPDF.FixedToDouble(s[0]);
			double aStar = ImGearPDF.FixedToDouble(s[1]);
			double bStar = ImGearPDF.FixedToDouble(s[2]);
			// For L*=50 and a*=b*=0, m=l=n is about 0.569, whose cube is about 0.184 and becomes
			// Y; X and Z are that value times the white point's X and Z.
			double m = (lStar + 16.0) / 116.0;
			double l = m;
			double n = m;
			m = m + aStar / 500.0;
			n = n - bStar / 200.0;
			double x = tmp.WhitePoint()[0] * this.LabInverse(m);
			double y = tmp.WhitePoint()[1] * this.LabInverse(l);
			double z = tmp.WhitePoint()[2] * this.LabInverse(n);
			var result = this.XyzToRgb(x, y, z);
			return string.Format(hb.ResourceStrings.ei(), (int)result[0], (int)result[1], (int)result[2]);
		}
		private double LabInverse(double s) {
			// Cubes values at or above 6/29 (0.5 gives 0.125) and uses the linear segment below
			// that point.
			return (s >= (6.0 / 29.0)) ? (s * s * s) : ((s - (16.0 / 116.0)) * 3.0 * ((6.0 / 29.0) * (6.0 / 29.0)));
		}
		/// <summary>
		/// Applies the per-channel gammas and the dictionary matrix, then adapts from the space's
		/// white point in a cone space, and finishes with a linear RGB matrix and GammaCorrect.
		/// </summary>
		private string ConvertCalRgb(int[] s, ImGearPDEColorSpace t) {
			CalibrationParameters tmp = new CalibrationParameters(t);
			double aStar = ImGearPDF.FixedToDouble(s[0]);
			double bStar = ImGearPDF.FixedToDouble(s[1]);
			double lStar = ImGearPDF.FixedToDouble(s[2]);
			aStar = System.Math.Pow(aStar, tmp.GammaValues()[0]);
			bStar = System.Math.Pow(bStar, tmp.GammaValues()[1]);
			lStar = System.Math.Pow(lStar, tmp.GammaValues()[2]);
			// Matrix entries 0, 3 and 6 weight the three inputs for the first result, so the
			// default identity matrix passes the inputs through unchanged.
			double a = tmp.Matrix()[0] * aStar + tmp.Matrix()[3] * bStar + tmp.Matrix()[6] * lStar;
			double b = tmp.Matrix()[1] * aStar + tmp.Matrix()[4] * bStar + tmp.Matrix()[7] * lStar;
			double c = tmp.Matrix()[2] * aStar + tmp.Matrix()[5] * bStar + tmp.Matrix()[8] * lStar;
			double l = 0.40024 * a + 0.7076 * b + -0.08081 * c;
			double m = -0.2263 * a + 1.16532 * b + 0.0457 * c;
			double n = 0.0 * a + 0.0 * b + 0.91822 * c;
			// Each cone response is scaled by the fixed reference white over the space's white
			// point; with the default white point the factors are close to 1.
			l *= 0.95047 / tmp.WhitePoint()[0];
			m *= 1.00000 / tmp.WhitePoint()[1];
			n *= 1.08883 / tmp.WhitePoint()[2];
			a = 1.8599364 * l + -1.1293816 * m + 0.2198974 * n;
			b = 0.3611914 * l + 0.6388125 * m + -0.0000064 * n;
			c = 0.0 * l + 0.0 * m + 1.0890636 * n;
			double d = 3.2406 * a + -1.5372 * b + -0.4986 * c;
			double e = -0.9689 * a + 1.8758 * b + 0.0415 * c;
			double f = 0.0557 * a + -0.204 * b + 1.057 * c;
			double g = this.GammaCorrect(d);
			double h = this.GammaCorrect(e);
			double i = this.GammaCorrect(f);
			double[] rgb = new double[3];
			rgb[0] = g * 255.0;
			rgb[1] = h * 255.0;
			rgb[2] = i * 255.0;
			return string.Format(hb.ResourceStrings.eh(), (int)rgb[0], (int)rgb[1], (int)rgb[2]);
		}
		/// <summary>
		/// Applies a piecewise curve (12.92 times the value at or below 0.0031308, a 1/2.4 power
		/// above it) and clamps to 0..1; 0.5 maps to about 0.735.
		/// </summary>
		private double GammaCorrect(double s) {
			double t = s;
			if (t <= 0.0031308) t *= 12.92; else t = (float)(1.055 * System.Math.Pow(t, (1 / 2.4)) - 0.055);
			if (t > 1.0) t = 1.0;
			if (t < 0) t = 0;
			return t;
		}
		/// <summary>
		/// Raises the gray value to Gamma, scales the white point by it and converts that XYZ to
		/// RGB; with the defaults, 0.5 gives a red value of about 128.
		/// </summary>
		private string ConvertCalGray(int[] s, ImGearPDEColorSpace t) {
			CalibrationParameters tmp = new CalibrationParameters(t);
			double x = ImGearPDF.FixedToDouble(s[0]);
			double y = tmp.Gamma();
			x = System.Math.Pow(x, y);
			double a = tmp.WhitePoint()[0] * x;
			double b = tmp.WhitePoint()[1] * x;
			double c = tmp.WhitePoint()[2] * x;
			var result = this.XyzToRgb(a, b, c);
			return string.Format(hb.ResourceStrings.eh(), (int)result[0], (int)result[1], (int)result[2]);
		}
	}
}
