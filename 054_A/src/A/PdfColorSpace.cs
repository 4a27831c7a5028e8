/*
 * Wraps a PDF color space object, either a name or an array starting with a name. It resolves the
 * object to an ImageGear color space and turns component values into bytes. The constructor reads
 * the family name; two families keep the array's third element as an alternate, and four families
 * build a ColorSpaceDescriptor from the second element. GetColorSpace tries the alternate first,
 * then the descriptor's DeviceSpaceName, then the object's own name. Dispose releases the
 * alternate, the descriptor and the source, so the instance owns the object passed in.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using System;

    internal sealed class PdfColorSpace : IDisposable
    {
        private string name;
        private ImGearPDFBasObj source;
        private ImGearPDFBasObj alternate;
        private ColorSpaceDescriptor descriptor;

        public PdfColorSpace(ImGearPDFBasObj obj)
        {
            this.source = obj;
            this.name = GetName(obj);
            string str = this.name;
            // ReadAlternate acts only on arrays, so a bare name in these families leaves alternate
            // null.
            if ((str == CVC.B(0x71c2)) || (str == CVC.B(0x71f4)))
            {
                this.ReadAlternate(this.name);
            }
            else if ((str == CVC.B(0x716e)) || (str == CVC.B(0x71d1)) || (str == CVC.B(0x71e0)) || (str == CVC.B(0x71ed)))
            {
                this.ReadDescriptor(this.name);
            }
        }

        /// <summary>
        /// Returns "" for an object that is neither a name nor an array whose first element is a
        /// name. That first element is disposed after reading.
        /// </summary>
        public static string GetName(ImGearPDFBasObj obj)
        {
            string str = "";
            if (obj is ImGearPDFBasName)
            {
                str = (obj as ImGearPDFBasName).Value.String;
            }
            else if (obj is ImGearPDFBasArray)
            {
                using (ImGearPDFBasObj obj2 = (obj as ImGearPDFBasArray).Get(0))
                {
                    if (obj2 is ImGearPDFBasName)
                    {
                        str = (obj2 as ImGearPDFBasName).Value.String;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Returns bytes only when array[0] is the family name that ColorSpaceDescriptor routes to
        /// ReadIccBased and array[1] is a stream; otherwise returns null.
        /// </summary>
        private static byte[] ReadIccProfileFromArray(ImGearPDFBasArray array)
        {
            byte[] buffer = null;
            using (ImGearPDFBasObj obj2 = array.Get(0))
            {
                if (obj2 is ImGearPDFBasName)
                {
                    if ((obj2 as ImGearPDFBasName).Value.String == CVC.B(0x716e))
                    {
                        using (ImGearPDFBasObj obj3 = array.Get(1))
                        {
                            if (obj3 is ImGearPDFBasStream)
                            {
                                buffer = (obj3 as ImGearPDFBasStream).Value;
                            }
                            return buffer;
                        }
                    }
                    return buffer;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Returns null unless the descriptor was built for that family from a stream source.
        /// </summary>
        public byte[] GetIccProfile()
        {
            if ((this.descriptor != null) && (this.descriptor.IccBased != null))
            {
                return this.descriptor.IccBased.C;
            }
            return null;
        }

        /// <summary>
        /// For a dictionary, three keys are tried in order, moving on while the value is a null
        /// object. The value found is searched only if it is an array.
        /// </summary>
        public static byte[] GetIccProfile(ImGearPDFBasObj obj)
        {
            byte[] buffer = null;
            if (obj != null)
            {
                if (obj is ImGearPDFBasArray)
                {
                    buffer = ReadIccProfileFromArray(obj as ImGearPDFBasArray);
                }
                else if (obj is ImGearPDFBasDict)
                {
                    ImGearPDFBasObj obj2 = (obj as ImGearPDFBasDict).BG(new ImGearPDFAtom(CVC.B(0x717f)));
                    if (obj2 is ImGearPDFBasNull)
                    {
                        obj2 = (obj as ImGearPDFBasDict).BG(new ImGearPDFAtom(CVC.B(0x7194)));
                    }
                    if (obj2 is ImGearPDFBasNull)
                    {
                        obj2 = (obj as ImGearPDFBasDict).BG(new ImGearPDFAtom(CVC.B(0x71ab)));
                    }
                    if ((obj2 is ImGearPDFBasArray) && (obj2 is ImGearPDFBasArray))
                    {
                        buffer = ReadIccProfileFromArray(obj2 as ImGearPDFBasArray);
                    }
                    if (obj2 != null)
                    {
                        obj2.Dispose();
                    }
                }
            }
            return buffer;
        }

        public void Dispose()
        {
            if (this.alternate != null)
            {
                this.alternate.Dispose();
            }
            if (this.descriptor != null)
            {
                this.descriptor.Dispose();
            }
            if (this.source != null)
            {
                this.source.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an array of at least two elements yields a descriptor. Otherwise descriptor stays
        /// null and GetColorSpace falls back to the name.
        /// </summary>
        private void ReadDescriptor(string family)
        {
            if (this.source is ImGearPDFBasArray)
            {
                if ((this.source as ImGearPDFBasArray).Length >= 2)
                {
                    using (ImGearPDFBasObj obj2 = (this.source as ImGearPDFBasArray).Get(1))
                    {
                        this.descriptor = new ColorSpaceDescriptor(family, obj2);
                    }
                }
            }
        }

        /// <summary>
        /// The element is kept open until Dispose, which releases it.
        /// </summary>
        private void ReadAlternate(string family)
        {
            if (this.source is ImGearPDFBasArray)
            {
                ImGearPDFBasArray array = this.source as ImGearPDFBasArray;
                this.alternate = array.Get(2);
            }
        }

        /// <summary>
        /// Clamps to [0, 1], scales to 255 and rounds half up. So 0.5 gives 128, 1.2 gives 255 and
        /// -0.3 gives 0.
        /// </summary>
        private byte ToByte(double value)
        {
            if (value > 1.0)
            {
                value = 1.0;
            }
            else if (value < 0.0)
            {
                value = 0.0;
            }
            return (byte) ((value * 255.0) + 0.5);
        }

        /// <summary>
        /// Without an alternate, the output is laid out row after row and sized from the first row.
        /// Every row is therefore taken to have the first row's length.
        /// </summary>
        public byte[] ConvertToBytes(float[][] values)
        {
            byte[] buffer2;
            int num3 = 0;
            if (this.alternate == null)
            {
                buffer2 = new byte[values.Length * values[0].Length];
                for (int i = 0; i < values.Length; i++)
                {
                    for (int j = 0; j < values[i].Length; j++)
                    {
                        buffer2[num3++] = this.ToByte((double) values[i][j]);
                    }
                }
            }
            else
            {
                // The output component count is the number of leading entries TOC.FG returns for
                // the first row before the first NaN. If that is 3, two rows give 6 bytes. Each
                // row is then run through TOC.FG, and that many entries are kept.
                using (ImGearPDFBasObj obj2 = (this.source as ImGearPDFBasArray).Get(3))
                {
                    float[] decode = TOC.FG(obj2.S, values[0]);
                    int length = 0;
                    while (!float.IsNaN(decode[length]))
                    {
                        length++;
                    }
                    buffer2 = new byte[values.Length * length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        decode = TOC.FG(obj2.S, values[i]);
                        for (int j = 0; j < length; j++)
                        {
                            buffer2[num3++] = this.ToByte((double) decode[j]);
                        }
                    }
                }
            }
            return buffer2;
        }

        /// <summary>
        /// Four names map to I, RGB, CMYK and CIELab, the same names ColorSpaceDescriptor assigns;
        /// any other name, including "", gives None.
        /// </summary>
        private ImGearColorSpace CreateColorSpace(string deviceName)
        {
            ImGearColorSpace space;
            if (deviceName == CVC.B(0x361))
            {
                space = new ImGearColorSpace(ImGearColorSpaceIDs.I);
            }
            else if (deviceName == CVC.B(0x376))
            {
                space = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
            }
            else if (deviceName == CVC.B(0x1d))
            {
                space = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
            }
            else if (deviceName == CVC.B(0x71ed))
            {
                space = new ImGearColorSpace(ImGearColorSpaceIDs.CIELab);
            }
            else
            {
                space = new ImGearColorSpace(ImGearColorSpaceIDs.None);
            }
            return space;
        }

        private ImGearColorSpace CreateColorSpace(ImGearPDFBasObj obj)
        {
            string str = GetName(obj);
            return this.CreateColorSpace(str);
        }

        /// <summary>
        /// An alternate array of the ICC-routed family is resolved through a temporary descriptor
        /// built from its second element. A shorter array gives None, and any other alternate is
        /// resolved by name.
        /// </summary>
        public ImGearColorSpace GetColorSpace()
        {
            if (this.alternate != null)
            {
                string str = GetName(this.alternate);
                if ((str == CVC.B(0x716e)) && (this.alternate is ImGearPDFBasArray))
                {
                    if ((this.alternate as ImGearPDFBasArray).Length >= 2)
                    {
                        using (ImGearPDFBasObj obj2 = (this.alternate as ImGearPDFBasArray).Get(1))
                        {
                            using (ColorSpaceDescriptor ttc = new ColorSpaceDescriptor(str, obj2))
                            {
                                return this.CreateColorSpace(ttc.DeviceSpaceName);
                            }
                        }
                    }
                    return new ImGearColorSpace(ImGearColorSpaceIDs.None);
                }
                return this.CreateColorSpace(this.alternate);
            }
            if (this.descriptor != null)
            {
                return this.CreateColorSpace(this.descriptor.DeviceSpaceName);
            }
            return this.CreateColorSpace(this.source);
        }
    }
}
