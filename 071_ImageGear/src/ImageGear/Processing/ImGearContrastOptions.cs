/*
 * Holds settings for a contrast operation; its single setting is the flag on
 * IgnoreDICOMDisplaySettings, and a new instance starts with that flag false.
 */
namespace ImageGear.Processing {
  using System;
  
  using IG_byte = System.Byte;
  using IG_char = System.Char;
  using IG_double = System.Double;
  using IG_float = System.Single;
  using IG_int = System.Int32;
  using IG_long = System.Int64;
  using IG_short = System.Int16;
  using IG_uint = System.UInt32;
  using IG_ulong = System.UInt64;
  using IG_ushort = System.UInt16;
  using IG_DWORD = System.UInt32;
  using IG_LPCSTR = System.String;
  using IG_BOOL = System.Boolean;

using ImageGear.Core;

  public class ImGearContrastOptions {
    public ImGearContrastOptions() {
    }

    /// <summary>When set, the page's DICOM display settings are not applied before the operation.</summary>
    public bool IgnoreDICOMDisplaySettings { get; set; }
  }
}
