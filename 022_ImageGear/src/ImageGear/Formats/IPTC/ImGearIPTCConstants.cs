namespace ImageGear.Formats.IPTC
{
  using System;

  /// <summary>
  /// The characters the IPTC value parsers accept, as their switches name them: C the image component
  /// digits (ImGearIPTCImageComponentMode), D the image colour codes, E the audio content codes.
  /// </summary>
  internal static class ImGearIPTCConstants
  {
    internal const string C = "012349";
    internal const string D = "abcdefghijklm";
    internal const string E = "abcdefghi";
  }

  /// <summary>
  /// The colour representation values ImGearIPTCColourRepresentation accepts: the number of components in
  /// the high byte, the ImGearIPTCImageBuildUpStructure in the low byte.
  /// </summary>
  internal enum ImGearIPTCColourRepresentationConstant
  {
    SingleMonochroneImage = 0x0100,
    SinglePalettizedImage = 0x0101,
    ThreeComponentContinuousToneImage = 0x0300,
    FourComponentContinuousToneImage = 0x0400,
    ThreeComponentBandInterleavedImage = 0x0301,
    ThreeComponentLineInterleavedImage = 0x0302,
    ThreeComponentPixelInterleavedImage = 0x0303,
    ThreeComponentSpecialInterleavedImage = 0x0304,
    FourComponentBandInterleavedImage = 0x0401,
    FourComponentLineInterleavedImage = 0x0402,
    FourComponentPixelInterleavedImage = 0x0403,
    FourComponentSpecialInterleavedImage = 0x0404,
    ThreeComponentsSpotColourInterleaveImage = 0x0305,
    ThreeComponentSpecialSpotColourInterleavedImage = 0x0306,
    FourComponentsSpotColourInterleaveImage = 0x0405,
    FourComponentSpecialSpotColourInterleavedImage = 0x0406
  }
}
