/*
 * Converts an ImGearPageDisplay to and from one line of text made of key:value entries separated
 * by semicolons. ConvertFrom starts from a new ImGearPageDisplay and applies each recognised
 * entry. It then rescans the whole text three times through ParseRectangle for the clip, device
 * and image rectangles. ConvertTo compares against a default ImGearPageDisplay and writes only the
 * settings that differ, plus rectangles that are not all zero, so a default object turns into an
 * empty string.
 */
using A;
using ImageGear.Core;
using System;
using System.ComponentModel;
using System.Globalization;

namespace ImageGear.Display
{
	public class ImGearPageDisplayConverter : TypeConverter
	{
		private struct DisplayKeys
		{
			public const string AntiAliasMethod = "ANTIALIAS-METHOD";

			public const string AntiAliasThreshold = "ANTIALIAS-THRESHOLD";

			public const string BackgroundMode = "BACKGROUND-MODE";

			public const string BackgroundColor = "BACKGROUND-COLOR";

			public const string Orientation = "ORIENTATION";
		}

		private struct LayoutKeys
		{
			public const string AlignH = "ALIGNH";

			public const string AlignV = "ALIGNV";

			public const string AspectFixed = "ASPECT-FIXED";

			public const string AspectValue = "ASPECT-VALUE";

			public const string FitMode = "FITMODE";

			public const string ClipRect = "CLIPRECT";

			public const string DeviceRect = "DEVICERECT";

			public const string ImageRect = "IMAGERECT";
		}

		private struct RectangleKeys
		{
			public const string Left = "LEFT";

			public const string Top = "TOP";

			public const string Width = "WIDTH";

			public const string Height = "HEIGHT";
		}

		public ImGearPageDisplayConverter()
		{
		}

		/// <summary>
		/// Only string sources are handled here; other types defer to the base TypeConverter.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Each entry is split on ':' and only the first two parts count, so a value that
				// itself contains ':' is cut at that colon. Entries without a colon are skipped.
				string[] entries = ((string)value).Split(';');
				ImGearPageDisplay pageDisplay = new ImGearPageDisplay();
				for (int i = 0; i < entries.Length; i++)
				{
					string[] pair = entries[i].Split(':');
					if (pair.Length >= 2)
					{
						string key = pair[0].Trim();
						string setting = pair[1].Trim();
						// The key's hash selects a case, and an exact, case-sensitive string
						// compare confirms it, so a hash collision cannot assign the wrong
						// setting. Unknown keys fall through and are ignored, and a repeated key
						// overwrites the earlier value.
						switch (global::A.StringHash.Fnv1a(key))
						{
						case 198753739u:
							if (key == TFB.B(10221))
							{
								// Enum settings go through the enum's own TypeDescriptor
								// converter, so a name that is not a member of the enum throws
								// rather than being skipped.
								pageDisplay.AntiAliasing.Method = (ImGearAliasModes)TypeDescriptor.GetConverter(typeof(ImGearAliasModes)).ConvertFrom(setting);
							}
							break;
						case 3590285889u:
							if (key == TFB.B(10254))
							{
								// Non-numeric text makes Convert throw, which ends the whole
								// conversion.
								pageDisplay.AntiAliasing.Threshold = Convert.ToInt32(setting);
							}
							break;
						case 1105673891u:
							if (key == TFB.B(10293))
							{
								pageDisplay.Background.Mode = (ImGearBackgroundModes)TypeDescriptor.GetConverter(typeof(ImGearBackgroundModes)).ConvertFrom(setting);
							}
							break;
						case 1635210631u:
							if (key == TFB.B(10324))
							{
								// ParseColor writes straight into the existing Background.Color
								// object rather than replacing it.
								this.ParseColor(pageDisplay.Background.Color, setting);
							}
							break;
						case 3567033473u:
							if (key == TFB.B(10357))
							{
								pageDisplay.Orientation.Value = (ImGearOrientationModes)TypeDescriptor.GetConverter(typeof(ImGearOrientationModes)).ConvertFrom(setting);
							}
							break;
						case 1900198978u:
							if (key == TFB.B(10380))
							{
								pageDisplay.Layout.Alignment.Horizontal = (ImGearAlignmentHModes)TypeDescriptor.GetConverter(typeof(ImGearAlignmentHModes)).ConvertFrom(setting);
							}
							break;
						case 1665312312u:
							if (key == TFB.B(10393))
							{
								pageDisplay.Layout.Alignment.Vertical = (ImGearAlignmentVModes)TypeDescriptor.GetConverter(typeof(ImGearAlignmentVModes)).ConvertFrom(setting);
							}
							break;
						case 1140142958u:
							if (key == TFB.B(10406))
							{
								pageDisplay.Layout.AspectRatio.Fixed = Convert.ToBoolean(setting);
							}
							break;
						case 1954745997u:
							if (key == TFB.B(10431))
							{
								pageDisplay.Layout.AspectRatio.Value = Convert.ToDouble(setting);
							}
							break;
						case 2753694511u:
							if (key == TFB.B(10456))
							{
								pageDisplay.Layout.FitMode = (ImGearFitModes)TypeDescriptor.GetConverter(typeof(ImGearFitModes)).ConvertFrom(setting);
							}
							break;
						}
					}
				}
				// Rectangles are read from the full original text and always applied: a rectangle
				// absent from the text is copied in as 0,0,0,0.
				pageDisplay.Layout.ClipRect.CopyFrom(this.ParseRectangle(TFB.B(10471), (string)value));
				pageDisplay.Layout.DeviceRect.CopyFrom(this.ParseRectangle(TFB.B(10488), (string)value));
				pageDisplay.Layout.ImageRect.CopyFrom(this.ParseRectangle(TFB.B(10509), (string)value));
				return pageDisplay;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// The direct cast throws InvalidCastException when value is not an
				// ImGearPageDisplay.
				ImGearPageDisplay display = (ImGearPageDisplay)value;
				ImGearPageDisplay defaults = new ImGearPageDisplay();
				string text = "";
				if (display.AntiAliasing.Method != defaults.AntiAliasing.Method)
				{
					text = text + TFB.B(10528) + display.AntiAliasing.Method + TFB.B(10565);
				}
				if (display.AntiAliasing.Threshold != defaults.AntiAliasing.Threshold)
				{
					text = text + TFB.B(10570) + display.AntiAliasing.Threshold + TFB.B(10565);
				}
				if (display.Background.Mode != defaults.Background.Mode)
				{
					text = text + TFB.B(10613) + display.Background.Mode + TFB.B(10565);
				}
				if (!this.ColorsEqual(display.Background.Color, defaults.Background.Color))
				{
					text = text + TFB.B(10648) + FormatColor(display.Background.Color) + TFB.B(10565);
				}
				if (display.Orientation.Value != defaults.Orientation.Value)
				{
					text = text + TFB.B(10685) + display.Orientation.Value + TFB.B(10565);
				}
				if (display.Layout.Alignment.Horizontal != defaults.Layout.Alignment.Horizontal)
				{
					text = text + TFB.B(10712) + display.Layout.Alignment.Horizontal + TFB.B(10565);
				}
				if (display.Layout.Alignment.Vertical != defaults.Layout.Alignment.Vertical)
				{
					text = text + TFB.B(10729) + display.Layout.Alignment.Vertical + TFB.B(10565);
				}
				if (display.Layout.AspectRatio.Fixed != defaults.Layout.AspectRatio.Fixed)
				{
					text = text + TFB.B(10746) + display.Layout.AspectRatio.Fixed.ToString() + TFB.B(10565);
				}
				if (display.Layout.AspectRatio.Value != defaults.Layout.AspectRatio.Value)
				{
					text = text + TFB.B(10775) + display.Layout.AspectRatio.Value + TFB.B(10565);
				}
				if (display.Layout.FitMode != defaults.Layout.FitMode)
				{
					text = text + TFB.B(10804) + display.Layout.FitMode + TFB.B(10565);
				}
				if (!this.IsEmpty(display.Layout.ClipRect))
				{
					text = text + FormatRectangle(TFB.B(10471), display.Layout.ClipRect) + TFB.B(10565);
				}
				if (!this.IsEmpty(display.Layout.DeviceRect))
				{
					text = text + FormatRectangle(TFB.B(10488), display.Layout.DeviceRect) + TFB.B(10565);
				}
				if (!this.IsEmpty(display.Layout.ImageRect))
				{
					text = text + FormatRectangle(TFB.B(10509), display.Layout.ImageRect) + TFB.B(10565);
				}
				// Every entry is followed by the same separator. The last one is removed by
				// dropping two characters, leaving no trailing separator.
				if (text.EndsWith(TFB.B(10565)))
				{
					text = text.Remove(text.Length - 2, 2);
				}
				return text;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Emits four prefixed entries (left, top, width, height) joined by the separator, with
		/// none at the end; the caller appends the trailing one.
		/// </summary>
		private static string FormatRectangle(string prefix, IImGearRectangle rectangle)
		{
			return prefix + TFB.B(10823) + rectangle.Left + TFB.B(10565) + prefix + TFB.B(10838) + rectangle.Top + TFB.B(10565) + prefix + TFB.B(10851) + rectangle.Width + TFB.B(10565) + prefix + TFB.B(10868) + rectangle.Height;
		}

		/// <summary>
		/// Scans every entry for a key whose hyphen-split name equals prefix and whose second part
		/// names a side. Parts beyond the second are ignored, missing sides stay 0, and a later
		/// duplicate overwrites an earlier one.
		/// </summary>
		private ImGearRectangle ParseRectangle(string prefix, string text)
		{
			string[] entries = text.Split(';');
			int left = 0;
			int top = 0;
			int width = 0;
			int height = 0;
			for (int i = 0; i < entries.Length; i++)
			{
				string[] pair = entries[i].Split(':');
				if (pair.Length >= 2)
				{
					string key = pair[0].Trim();
					string setting = pair[1].Trim();
					string[] keyParts = key.Split('-');
					if (keyParts.Length >= 2)
					{
						string name = keyParts[0];
						string part = keyParts[1];
						if (!(name != prefix))
						{
							if (!(part == TFB.B(10887)))
							{
								if (!(part == TFB.B(10896)))
								{
									if (!(part == TFB.B(10903)))
									{
										if (part == TFB.B(10914))
										{
											height = Convert.ToInt32(setting);
										}
									}
									else
									{
										width = Convert.ToInt32(setting);
									}
								}
								else
								{
									top = Convert.ToInt32(setting);
								}
							}
							else
							{
								left = Convert.ToInt32(setting);
							}
						}
					}
				}
			}
			return new ImGearRectangle(left, top, width, height);
		}

		private static string FormatColor(IImGearRGBQuad color)
		{
			return string.Format(TFB.B(10927), color.Red, color.Green, color.Blue);
		}

		/// <summary>
		/// Reads a '#' followed by six hex digits as red, green and blue, so #FF8000 gives 255,
		/// 128, 0. Text without a leading '#' leaves the color unchanged, and empty or shorter text
		/// throws.
		/// </summary>
		private void ParseColor(IImGearRGBQuad color, string text)
		{
			if (text[0] == '#')
			{
				string s = text.Substring(1, 2);
				color.Red = (byte)int.Parse(s, NumberStyles.HexNumber);
				s = text.Substring(3, 2);
				color.Green = (byte)int.Parse(s, NumberStyles.HexNumber);
				s = text.Substring(5, 2);
				color.Blue = (byte)int.Parse(s, NumberStyles.HexNumber);
			}
		}

		/// <summary>
		/// Only red, green and blue are compared; any other channel of the quad is not considered.
		/// </summary>
		private bool ColorsEqual(IImGearRGBQuad first, IImGearRGBQuad second)
		{
			if (first.Red == second.Red && first.Green == second.Green && first.Blue == second.Blue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A rectangle counts as empty only when all four values are zero; a zero-size rectangle at
		/// a nonzero position is still written.
		/// </summary>
		private bool IsEmpty(IImGearRectangle rectangle)
		{
			if (rectangle.Left == 0 && rectangle.Top == 0 && rectangle.Width == 0 && rectangle.Height == 0)
			{
				return true;
			}
			return false;
		}
	}
}
