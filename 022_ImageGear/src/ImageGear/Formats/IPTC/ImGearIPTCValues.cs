/*
 * Parses and formats IPTC values that pack several fields into one string or byte pair. Each
 * struct's internal Parse (or FromByteArray) checks length, separators or allowed characters, then
 * returns a boxed struct, or null when it rejects the input. ToString (or ToByteArray) writes the
 * fields back in the same layout. Several parsers clip fields to a maximum length or drop extra
 * parts, so a formatted value can be shorter than what was parsed. Digit slots go through
 * Convert.ToInt32, so a non-numeric digit slot throws FormatException instead of returning null.
 */
namespace ImageGear.Formats.IPTC
{
  using System.Runtime.InteropServices;
  using System;

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCUNO
  {
    public string UCD;
    public string IPR;
    public string ODE;
    public string OVI;

    /// <summary>
    /// Needs at least 14 characters, a colon at index 8, and a colon split giving at least four
    /// parts. Every part must be non-empty, including any after the fourth, which are then dropped.
    /// Example "ABCDEFGH:ab:cd:1" gives UCD "ABCDEFGH", IPR "ab", ODE "cd" and OVI "1".
    /// </summary>
    internal static object Parse(string value)
    {
      if (value == null)
      {
        return null;
      }
      
      //MIN 14 characters
      if (value.Length < 14)
      {
        return null;
      }

      if (value[8] != ':')
      {
        return null;
      }

      String[] parts = value.Split(':');
      if (parts.Length < 4)
      {
        return null;
      }

      for (int i = 0; i < parts.Length; i++)
      {
        if (parts[i].Length < 1)
        {
          return null;
        }
      }

      ImGearIPTCUNO ImGearIPTCUNO = new ImGearIPTCUNO();
      ImGearIPTCUNO.UCD = string.Copy(parts[0]);
      ImGearIPTCUNO.IPR = parts[1].Substring(0, Math.Min(32, parts[1].Length));
      // ODE shares a 60-character budget with the already clipped IPR. A 40-character IPR is cut
      // to 32, which leaves ODE at most 28 characters; a 2-character IPR leaves 58.
      ImGearIPTCUNO.ODE = parts[2].Substring(0, Math.Min(60 - ImGearIPTCUNO.IPR.Length, parts[2].Length));
      ImGearIPTCUNO.OVI = parts[3].Substring(0, Math.Min(9, parts[3].Length));

      return ImGearIPTCUNO;

    }

    public override String ToString()
    {
      // Uses the same colon layout that Parse splits, but anything Parse clipped or dropped does
      // not come back.
      return string.Format("{0}:{1}:{2}:{3}", this.UCD, this.IPR, this.ODE, this.OVI); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCObjectTypeReference
  {
    public ImGearIPTCObjectTypeNumber Number;
    public string Name;

    /// <summary>
    /// The colon must sit at index 2. The two characters before it become Number and everything
    /// after it becomes Name, which may be empty, as in "01:". Example "04:Photo" gives Number 4
    /// and Name "Photo".
    /// </summary>
    internal static object Parse(string value)
    {
      if (value == null)
      {
        return null;
      }

      //MIN 3 characters
      if (value.Length < 3)
      {
        return null;
      }

      if (value[2] != ':')
      {
        return null;
      }

      ImGearIPTCObjectTypeReference ImGearIPTCObjectTypeReference = new ImGearIPTCObjectTypeReference
      {
        Number = (ImGearIPTCObjectTypeNumber)Convert.ToInt32(value.Substring(0, 2)),
        Name = value.Substring(3)
      };


      return ImGearIPTCObjectTypeReference;
    }

    public override String ToString()
    {
      // Pads Number to two digits, so 4 prints as "04" and Parse can read it back.
      return string.Format("{0}:{1}", Convert.ToInt32(this.Number).ToString("00"), this.Name); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCObjectAttributeReference
  {
    public ImGearIPTCObjectAttributeNumber Number;
    public string Name;

    /// <summary>
    /// Same scheme with a three-digit number and the colon at index 3, so "012:Text" gives Number
    /// 12 and Name "Text", and ToString pads back to "012".
    /// </summary>
    internal static object Parse(string value)
    {
      if (value == null)
      {
        return null;
      }

      //MIN 4 characters
      if (value.Length < 4)
      {
        return null;
      }


      if (value[3] != ':')
      {
        return null;
      }

      ImGearIPTCObjectAttributeReference ImGearIPTCObjectAttributeReference = new ImGearIPTCObjectAttributeReference
      {
        Number = (ImGearIPTCObjectAttributeNumber)Convert.ToInt32(value.Substring(0, 3)),
        Name = value.Substring(4)
      };


      return ImGearIPTCObjectAttributeReference;
    }

    public override String ToString()
    {
      return string.Format("{0}:{1}", Convert.ToInt32(Number).ToString("000"), Name); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCSubjectReference
  {
    public string IPR;
    public ImGearIPTCSubjectReferenceNumber SubjectReferenceNumber;
    public string SubjectName;
    public string SubjectMatterName;
    public string SubjectDetailName;


    /// <summary>
    /// Needs 12 characters and at least two colon-separated parts, the second of at least 8
    /// characters; only its first 8 are converted to the number. IPR is clipped to 32 characters
    /// and each of the three names to 64, and absent or empty name parts stay "". Example
    /// "ABC:12345678:Name" gives IPR "ABC", number 12345678, SubjectName "Name" and two empty
    /// names.
    /// </summary>
    internal static object Parse(string value)
    {
      if (value == null)
      {
        return null;
      }

      //MIN 12 characters
      if (value.Length < 12)
      {
        return null;
      }

      String[] parts = value.Split(':');
      if (parts == null)
      {
        return null;
      }

      if (parts.Length < 2)
      {
        return null;
      }

      if (parts[1].Length < 8)
      {
        return null;
      }

      ImGearIPTCSubjectReference reference = new ImGearIPTCSubjectReference();
      reference.IPR = parts[0].Substring(0, Math.Min(32, parts[0].Length));
      reference.SubjectReferenceNumber = (ImGearIPTCSubjectReferenceNumber)Convert.ToInt32(parts[1].Substring(0, Math.Min(8, parts[1].Length)));
      reference.SubjectName = "";
      reference.SubjectMatterName = "";
      reference.SubjectDetailName = "";

      if ((parts.Length > 2) && (parts[2] != null))
      {
        if ((parts[2].Length) > 0)
          reference.SubjectName = parts[2].Substring(0, Math.Min(64, parts[2].Length));
      }

      if ((parts.Length > 3) && (parts[3] != null))
      {
        if ((parts[3].Length) > 0)
          reference.SubjectMatterName = parts[3].Substring(0, Math.Min(64, parts[3].Length));
      }

      if ((parts.Length > 4) && (parts[4] != null) && ((parts[4].Length) > 0))
      {

        reference.SubjectDetailName = parts[4].Substring(0, Math.Min(64, parts[4].Length));
      }

      return reference;
    }

    public override String ToString()
    {
      // Always writes five fields with the number padded to 8 digits, so empty names appear as
      // adjacent colons, e.g. "ABC:12345678:Name::".
      return string.Format("{0}:{1}:{2}:{3}:{4}", this.IPR, Convert.ToInt32(this.SubjectReferenceNumber).ToString("00000000"), this.SubjectName, this.SubjectMatterName, this.SubjectDetailName); //NOT TRANSLATABLE
    }

  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCImageType
  {
    public ImGearIPTCImageComponentMode Component;
    public ImGearIPTCImageColourMode Colour;
    /// <summary>
    /// The first character must occur in ImGearIPTCConstants.C and the second in
    /// ImGearIPTCConstants.D. The first is then converted as a digit into Component, and the second
    /// is matched against the letters a to m to pick Colour; characters after the second are
    /// ignored.
    /// </summary>
    internal static object Parse(string value)
    {
      string Component = ImGearIPTCConstants.C;
      string Colour = ImGearIPTCConstants.D;

      if (value == null)
      {
        return null;
      }

      //MIN 2 characters
      if (value.Length < 2)
      {
        return null;
      }

      if (Component.IndexOf(value.Substring(0, 1)) < 0)
      {
        return null;
      }

      if (Colour.IndexOf(value.Substring(1, 1)) < 0)
      {
        return null;
      }

      ImGearIPTCImageType ImGearIPTCImageType = new ImGearIPTCImageType();
      ImGearIPTCImageType.Component = (ImGearIPTCImageComponentMode)Convert.ToInt32(value.Substring(0, 1));
      // Presets TextOnly when there is no object data. A second character that the D set accepts
      // but that falls outside a–m then still yields TextOnly, while any matched letter below
      // overrides it.
      if (ImGearIPTCImageType.Component == ImGearIPTCImageComponentMode.NoObjectData)
      {
        ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.TextOnly;
      }

      switch (value.Substring(1, 1))
      {
        case "a":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.Monochrome;
          break;
        case "b":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.YellowComponent;
          break;
        case "c":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.MagentaComponent;
          break;
        case "d":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.CyanComponent;
          break;
        case "e":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.BlackComponent;
          break;
        case "f":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.RedComponent;
          break;
        case "g":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.GreenComponent;
          break;
        case "h":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.BlueComponent;
          break;
        case "i":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.TextOnly;
          break;
        case "j":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.FullColourCompositeFrameSequential;
          break;
        case "k":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.FullColourCompositeLineSequential;
          break;
        case "l":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.FullColourCompositePixelSequential;
          break;
        case "m":
          ImGearIPTCImageType.Colour = ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving;
          break;
      }

      // Enforces the pairing in the other direction: letter "i" forces Component to NoObjectData
      // whatever digit came first. Example "3l" gives Component 3 with
      // FullColourCompositePixelSequential, while "3i" gives NoObjectData with TextOnly.
      if (ImGearIPTCImageType.Colour == ImGearIPTCImageColourMode.TextOnly)
      {
        ImGearIPTCImageType.Component = ImGearIPTCImageComponentMode.NoObjectData;
      }

      return ImGearIPTCImageType;
    }

    /// <summary>
    /// Writes the component number, then the colour letter, the inverse of Parse. A Colour with no
    /// letter leaves colourCode null, which string.Format writes as empty, so only the digit
    /// appears.
    /// </summary>
    public override String ToString()
    {
      string colourCode = null;

      switch (Colour)
      {
        case ImGearIPTCImageColourMode.Monochrome:
          colourCode = "a"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.YellowComponent:
          colourCode = "b"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.MagentaComponent:
          colourCode = "c"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.CyanComponent:
          colourCode = "d"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.BlackComponent:
          colourCode = "e"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.RedComponent:
          colourCode = "f"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.GreenComponent:
          colourCode = "g"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.BlueComponent:
          colourCode = "h"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.TextOnly:
          colourCode = "i"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.FullColourCompositeFrameSequential:
          colourCode = "j"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.FullColourCompositeLineSequential:
          colourCode = "k"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.FullColourCompositePixelSequential:
          colourCode = "l"; //no need for translation
          break;
        case ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving:
          colourCode = "m"; //no need for translation
          break;
      }

      return string.Format("{0}{1}", Convert.ToInt32(Component).ToString(), colourCode); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCAudioType
  {
    public ImGearIPTCAudioChannelMode ChannelMode;
    public ImGearIPTCAudioContentType ContentType;

    /// <summary>
    /// The channel character must be exactly "1" or "2", and the content character must appear in
    /// ImGearIPTCConstants.E; letters a to i then select ContentType. Example "2c" gives
    /// ChannelMode 2 and MusicTransmittedByItself. A character accepted by E but outside a–i leaves
    /// ContentType at the enum's zero value.
    /// </summary>
    internal static object Parse(string value)
    {
      string ContentType = ImGearIPTCConstants.E; //NOT TRANSLATABLE

      if (value == null)
      {
        return null;
      }

      //MIN 2 characters
      if (value.Length < 2)
      {
        return null;
      }


      string chanelMode = value.Substring(0, 1); //NOT TRANSLATABLE
      if ((chanelMode != "1") && (chanelMode != "2"))
      {
        return null;
      }

      if (ContentType.IndexOf(value.Substring(1, 1)) < 0)
      {
        return null;
      }

      ImGearIPTCAudioType ImGearIPTCAudioType = new ImGearIPTCAudioType();
      ImGearIPTCAudioType.ChannelMode = (ImGearIPTCAudioChannelMode)Convert.ToInt32(chanelMode);
      switch (value.Substring(1, 1))
      {
        case "a": //NOT TRANSLATABLE
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.Actuality;
          break;
        case "b":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.QuestionAndAnswerSession;
          break;
        case "c":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.MusicTransmittedByItself;
          break;
        case "d":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.ResponseToAQuestion;
          break;
        case "e":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.RawSound;
          break;
        case "f":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.Scener;
          break;
        case "g":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.TextOnly;
          break;
        case "h":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.Voicer;
          break;
        case "i":
          ImGearIPTCAudioType.ContentType = ImGearIPTCAudioContentType.Wrap;
          break;
      }

      return ImGearIPTCAudioType;

    }

    /// <summary>
    /// Same inverse layout as the image type: the channel digit, then the content letter, and an
    /// unmatched ContentType gives just the digit.
    /// </summary>
    public override String ToString()
    {
      string contentCode = null;

      switch (ContentType)
      {
        case ImGearIPTCAudioContentType.Actuality:
          contentCode = "a";
          break;
        case ImGearIPTCAudioContentType.QuestionAndAnswerSession:
          contentCode = "b";
          break;
        case ImGearIPTCAudioContentType.MusicTransmittedByItself:
          contentCode = "c";
          break;
        case ImGearIPTCAudioContentType.ResponseToAQuestion:
          contentCode = "d";
          break;
        case ImGearIPTCAudioContentType.RawSound:
          contentCode = "e";
          break;
        case ImGearIPTCAudioContentType.Scener:
          contentCode = "f";
          break;
        case ImGearIPTCAudioContentType.TextOnly:
          contentCode = "g";
          break;
        case ImGearIPTCAudioContentType.Voicer:
          contentCode = "h";
          break;
        case ImGearIPTCAudioContentType.Wrap:
          contentCode = "i";
          break;
      }

      return string.Format("{0}{1}", Convert.ToInt32(ChannelMode).ToString(), contentCode); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCPictureNumber
  {
    public int DeviceIdentifier;
    public string DateIdentifier;
    public int NumericIdentifier;

    /// <summary>
    /// Reads fixed columns from at least 16 characters and ignores anything after column 15.
    /// Columns 0–5 become DeviceIdentifier, 6–13 are kept as text in DateIdentifier, and 14–15
    /// become NumericIdentifier. Example "000042ABCDEFGH07" gives 42, "ABCDEFGH" and 7.
    /// </summary>
    internal static object Parse(string value)
    {
      if (value == null)
      {
        return null;
      }

      //MIN 16 characters
      if (value.Length < 16)
      {
        return null;
      }

      ImGearIPTCPictureNumber ImGearIPTCPictureNumber = new ImGearIPTCPictureNumber
      {
        DeviceIdentifier = Convert.ToInt32(value.Substring(0, 6)),
        DateIdentifier = string.Copy(value.Substring(6, 8)),
        NumericIdentifier = Convert.ToInt32(value.Substring(14, 2))
      };


      return ImGearIPTCPictureNumber;
    }

    public override String ToString()
    {
      // Restores the leading zeros the integer fields lost, so the example prints back as
      // "000042ABCDEFGH07".
      return string.Format("{0}{1}{2}", DeviceIdentifier.ToString("000000"), DateIdentifier, NumericIdentifier.ToString("00")); //NOT TRANSLATABLE
    }
  }
  //====================================================

  [StructLayout(LayoutKind.Sequential)]
  public struct ImGearIPTCColourRepresentation
  {
    public int NumberOfComponents;
    public ImGearIPTCImageBuildUpStructure BuildUpStructure;

    /// <summary>
    /// Reads the first two bytes as one big-endian 16-bit value and accepts it only if it equals
    /// one of the listed colour representation constants. A null array, fewer than two bytes or no
    /// match returns null, and bytes after the second are ignored.
    /// </summary>
    internal static object FromByteArray(Byte[] value)
    {
      int[] validValues = {
        (int)ImGearIPTCColourRepresentationConstant.SingleMonochroneImage,
        (int)ImGearIPTCColourRepresentationConstant.SinglePalettizedImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentContinuousToneImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentContinuousToneImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentBandInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentLineInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentPixelInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentSpecialInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentBandInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentLineInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentPixelInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentSpecialInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentsSpotColourInterleaveImage,
        (int)ImGearIPTCColourRepresentationConstant.ThreeComponentSpecialSpotColourInterleavedImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentsSpotColourInterleaveImage,
        (int)ImGearIPTCColourRepresentationConstant.FourComponentSpecialSpotColourInterleavedImage
      };

      if (value == null)
      {
        return null;
      }

      //min 2 bytes needed
      if (value.Length < 2)
      {
        return null;
      }

      // Example: bytes {0x03, 0x04} give 3 * 0x100 + 4 = 0x0304. The largest possible result,
      // 0xFFFF, still fits a UInt16.
      UInt16 TagValue = Convert.ToUInt16(((Convert.ToInt32(value[0]) * 0x100) + Convert.ToInt32(value[1])));

      //searching TagValue in validValues[n]
      for (int i = 0; i <= validValues.Length - 1; i++)
      {
        if (validValues[i] == TagValue)
        {
          // On a match the bytes are stored separately, the high byte as NumberOfComponents and
          // the low byte as BuildUpStructure, so the example yields 3 and 4.
          ImGearIPTCColourRepresentation ImGearIPTCColourRepresentation = new ImGearIPTCColourRepresentation
          {
            NumberOfComponents = Convert.ToInt32(value[0]),
            BuildUpStructure = (ImGearIPTCImageBuildUpStructure)Convert.ToInt32(value[1])
          };
          return ImGearIPTCColourRepresentation;
        }
      }

      return null;
    }


    /// <summary>
    /// Writes the two fields back in the same order. The unchecked casts keep only the low 8 bits,
    /// so a NumberOfComponents of 260 becomes 4.
    /// </summary>
    public Byte[] ToByteArray()
    {
      return new byte[]
      {
        unchecked((byte)NumberOfComponents),
        unchecked((byte)BuildUpStructure)
      };
    }
  }

  //====================================================
}
