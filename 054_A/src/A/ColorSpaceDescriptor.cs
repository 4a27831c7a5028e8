/*
 * Parses the parameter object of a PDF color space and records which device family it maps to. The
 * constructor keeps the given dictionary, or the dictionary of a given stream. It then dispatches
 * on the family name to one reader, which fills one of the IccBased, CalGray, CalRgb or Lab
 * holders and sets DeviceSpaceName. ReadTriple turns a three-number array entry into a PTC and
 * backs ReadWhitePoint and ReadBlackPoint. Dispose releases the source and, for a stream source,
 * the dictionary taken from it.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;

    internal class ColorSpaceDescriptor : IDisposable
    {
        public string DeviceSpaceName { get; set; }

        public string Name { get; set; }

        public ImGearPDFBasObj Source { get; set; }

        /// <summary>
        /// Stays null when the source is neither a dictionary nor a stream. Every reader checks for
        /// this; CalGray, CalRgb and Lab still set DeviceSpaceName, while ReadIccBased then sets
        /// nothing.
        /// </summary>
        private ImGearPDFBasDict Dictionary { get; set; }
        public OTC IccBased { get; set; }
        public QTC CalGray { get; set; }
        public RTC CalRgb { get; set; }
        public STC Lab { get; set; }

        public ColorSpaceDescriptor(string family, ImGearPDFBasObj source)
        {
            this.Source = source;
            if (source is ImGearPDFBasDict)
            {
                this.Dictionary = source as ImGearPDFBasDict;
            }
            else if (source is ImGearPDFBasStream)
            {
                this.Dictionary = (source as ImGearPDFBasStream).Dict;
            }
            // A family that matches none of the four branches leaves every holder and
            // DeviceSpaceName null.
            if (family == CVC.B(0x71d1))
            {
                this.ReadCalGray();
            }
            else if (family == CVC.B(0x71e0))
            {
                this.ReadCalRgb();
            }
            else if (family == CVC.B(0x71ed))
            {
                this.ReadLab();
            }
            else if (family == CVC.B(0x716e))
            {
                // Only a stream source supplies profile bytes; a dictionary source passes null, so
                // IccBased.C ends up null.
                this.ReadIccBased((source is ImGearPDFBasStream) ? (source as ImGearPDFBasStream).Value : null);
            }
        }

        /// <summary>
        /// The dictionary is disposed on its own only when it came from a stream; a dictionary
        /// source is disposed once, through Source.
        /// </summary>
        public void Dispose()
        {
            if (this.Source != null)
            {
                if ((this.Source is ImGearPDFBasStream) && (this.Dictionary != null))
                {
                    this.Dictionary.Dispose();
                }
                this.Source.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns null when there is no dictionary, when the key is absent or not an array, or
        /// when the array does not hold exactly three numbers. For example, [0.9505 1.0 1.089]
        /// gives A=0.9505, B=1.0, C=1.089.
        /// </summary>
        private PTC ReadTriple(string key)
        {
            PTC ptc = null;
            if (this.Dictionary != null)
            {
                using (ImGearPDFBasObj obj2 = this.Dictionary.BG(new ImGearPDFAtom(key)))
                {
                    if (obj2 is ImGearPDFBasArray)
                    {
                        double[] dArray = ZPC.D(obj2 as ImGearPDFBasArray);
                        if (dArray.Length == 3)
                        {
                            ptc = new PTC
                            {
                                A = dArray[0],
                                B = dArray[1],
                                C = dArray[2]
                            };
                        }
                    }
                }
            }
            return ptc;
        }

        private PTC ReadWhitePoint()
        {
            return this.ReadTriple(CVC.B(0x72c3));
        }

        private PTC ReadBlackPoint()
        {
            return this.ReadTriple(CVC.B(0x72d8));
        }

        private void ReadIccBased(byte[] profile)
        {
            if (this.Dictionary != null)
            {
                this.IccBased = new OTC();
                using (ImGearPDFBasObj obj2 = this.Dictionary.BG(new ImGearPDFAtom(CVC.B(0xbf9))))
                {
                    // The entry is cast straight to an integer object, so a missing or non-integer
                    // entry makes this line throw.
                    this.IccBased.A = ((ImGearPDFBasInt) obj2).Value;
                }
                this.IccBased.C = profile;
                // A name here gives DeviceSpaceName directly, and an array gives its first element
                // if that is a name. Both branches return, so the integer fallback below runs only
                // when the entry is neither.
                using (ImGearPDFBasObj obj3 = this.Dictionary.BG(new ImGearPDFAtom(CVC.B(0x72ed))))
                {
                    if (obj3 is ImGearPDFBasName)
                    {
                        this.IccBased.B = (obj3 as ImGearPDFBasName).Value.String;
                        this.DeviceSpaceName = this.IccBased.B;
                        return;
                    }
                    else if (obj3 is ImGearPDFBasArray)
                    {
                        using (ImGearPDFBasObj obj4 = (obj3 as ImGearPDFBasArray).Get(0))
                        {
                            if (obj4 is ImGearPDFBasName)
                            {
                                this.IccBased.B = (obj4 as ImGearPDFBasName).Value.String;
                                this.DeviceSpaceName = this.IccBased.B;
                            }
                            // Returns even when the first element is not a name, which leaves
                            // DeviceSpaceName unset.
                            return;
                        }
                    }
                    // Falls back on the integer read above. 1, 3 and 4 select the names that
                    // PdfColorSpace.CreateColorSpace turns into the I, RGB and CMYK spaces; any
                    // other value leaves DeviceSpaceName null.
                    switch (this.IccBased.A)
                    {
                        case 1:
                            this.DeviceSpaceName = CVC.B(0x361);
                            break;

                        case 3:
                            this.DeviceSpaceName = CVC.B(0x376);
                            break;

                        case 4:
                            this.DeviceSpaceName = CVC.B(0x1d);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// DeviceSpaceName is set even without a dictionary, so CalGray always maps to the same
        /// name as an IccBased count of 1.
        /// </summary>
        private void ReadCalGray()
        {
            if (this.Dictionary != null)
            {
                this.CalGray = new QTC();
                this.CalGray.A = this.ReadWhitePoint();
                this.CalGray.B = this.ReadBlackPoint();
            }
            this.DeviceSpaceName = CVC.B(0x361);
        }

        private void ReadCalRgb()
        {
            if (this.Dictionary != null)
            {
                this.CalRgb = new RTC();
                this.CalRgb.A = this.ReadWhitePoint();
                this.CalRgb.B = this.ReadBlackPoint();
                // Unlike ReadTriple, these two entries reach ZPC without a type or length check. A
                // non-array entry is passed to ZPC.D as null.
                using (ImGearPDFBasObj obj2 = this.Dictionary.BG(new ImGearPDFAtom(CVC.B(0x7300))))
                {
                    this.CalRgb.C = ZPC.E(obj2);
                }
                using (ImGearPDFBasObj obj3 = this.Dictionary.BG(new ImGearPDFAtom(CVC.B(0x149a))))
                {
                    this.CalRgb.D = ZPC.D(obj3 as ImGearPDFBasArray);
                }
            }
            this.DeviceSpaceName = CVC.B(0x376);
        }

        private void ReadLab()
        {
            if (this.Dictionary != null)
            {
                this.Lab = new STC();
                this.Lab.A = this.ReadWhitePoint();
                this.Lab.B = this.ReadBlackPoint();
                using (ImGearPDFBasObj obj2 = this.Dictionary.BG(new ImGearPDFAtom(CVC.B(0x68c0))))
                {
                    this.Lab.C = ZPC.D(obj2 as ImGearPDFBasArray);
                }
            }
            // Lab uses its own family name as DeviceSpaceName, which CreateColorSpace maps to
            // CIELab.
            this.DeviceSpaceName = CVC.B(0x71ed);
        }
    }
}
