/*
 * Renders one item of a DICOM waveform sequence as a vector page. KP calls RenderWaveform on the
 * page given earlier to NPB, then moves that page's metadata tree onto the new page. NPB must run
 * before KP, because sourcePage is read there. RenderWaveform reads the channel count, sample
 * count, sampling frequency, channel definitions and interleaved 16-bit samples from the chosen
 * item. It draws each channel as a scaled polyline in its own horizontal band, with bound labels
 * and an optional zero line, then adds a time axis with ticks. PP turns the five control
 * parameters registered at construction into a DicomWaveformParameters object, and the JP overload
 * checks input through DicomCodec.
 */
using MY = App.Core.PageMode;
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.DICOM;
    using ImageGear.Vector;
    using System;

    internal class DicomWaveformFormat : HY
    {
        /// <summary>
        /// Page whose metadata holds the DICOM data set; it is set by NPB and read by KP and
        /// RenderWaveform, so calling KP before NPB ends in a NullReferenceException that the catch
        /// in KP does not handle.
        /// </summary>
        private ImGearPage sourcePage;
        /// <summary>
        /// Result of the most recent KP call, overwritten on each call.
        /// </summary>
        private ImGearPage renderedPage;
        protected const int VN = 0x80;
        protected const int WN = 4;

        internal DicomWaveformFormat()
        {
            // Registers the named control parameters that PP later reads back by the same names.
            this.InitializeParameters();
        }

        public void NPB(ImGearPage page)
        {
            this.sourcePage = page;
        }

        private void InitializeParameters()
        {
            // The default value types fix the casts in PP: first and fourth are int, second and
            // fifth string, third bool; changing a default's type here makes PP throw
            // InvalidCastException.
            this.G.B(new ImGearControlParameter(QHC.B(236293), 0x200));
            this.G.B(new ImGearControlParameter(QHC.B(236304), ""));
            this.G.B(new ImGearControlParameter(QHC.B(236321), false));
            this.G.B(new ImGearControlParameter(QHC.B(236342), 0));
            this.G.B(new ImGearControlParameter(QHC.B(236361), ""));
        }

        public override BY PP()
        {
            // Each value is unboxed with the type registered in InitializeParameters; field order
            // differs from registration order, so UC takes the second registered parameter and SC
            // the third.
            return new DicomWaveformParameters { 
                RC = (int) this.G.GetByName(QHC.B(236293)).Value, 
                SC = (bool) this.G.GetByName(QHC.B(236321)).Value, 
                UC = (string) this.G.GetByName(QHC.B(236304)).Value, 
                TC = (int) this.G.GetByName(QHC.B(236342)).Value, 
                VC = (string) this.G.GetByName(QHC.B(236361)).Value
             };
        }

        /// <summary>
        /// Reports one page whatever the stream holds; the waveform item shown is picked by the
        /// pageNumber passed to KP.
        /// </summary>
        public override int WO(VDB stream, BY options)
        {
            return 1;
        }

        public override ImGearPage KP(VDB stream, int pageNumber, MY monitor, BY options)
        {
            try
            {
                // Rendering reads the source page's metadata tree, so it has to happen before that
                // tree is detached and moved below.
                this.renderedPage = this.RenderWaveform(stream, pageNumber, monitor, options);
                ImGearMetadataTree child = (ImGearMetadataTree) this.sourcePage.Metadata.Child;
                // The same tree object is detached from its current parent and hung under the
                // rendered page's metadata, so the returned page carries the data set that was
                // read.
                child.ClearParent();
                this.renderedPage.Metadata.Child = child;
                return this.renderedPage;
            }
            catch (ImGearException exception)
            {
                throw exception;
            }
        }

        public override ImGearRasterPage LP(VDB stream, int pageNumber, MY monitor, BY options)
        {
            return null;
        }

        public override ImGearDocument MP(VDB stream, int firstPage, int pageCount, MY monitor, BY options)
        {
            return null;
        }

        public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions)
        {
            return false;
        }

        public override void NP(ImGearPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
        {
        }

        public override void OP(ImGearDocument document, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
        {
        }

        public static ImGearMetadataNode OPB(ImGearMetadataNodeList nodes, Enum[] path)
        {
            // Follows a path of tag IDs from the given node list, such as DataSet then
            // WaveformSequence; callers cast the result straight to a tree or leaf, so each
            // looked-up tag has to be present.
            return nodes.LookUp(path);
        }

        private ImGearVectorEntityEasyline AddLine(ImGearVectPage page, ImGearVectorEntityCont container, double x1, double y1, double x2, double y2, ImGearVectorColorEx color)
        {
            // Builds a zero-thickness segment with default line and fill type from (x1, y1) to
            // (x2, y2), adds it to the container and returns it, so callers such as the zero-line
            // code can still scale and move it.
            ImGearVectorEntityEasyline line = (ImGearVectorEntityEasyline) page.VectorData.CreateEntity(ImGearVectEntities.EASYLINE);
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            point.m_x = (float) x1;
            point.m_y = (float) y1;
            line.SetStartPoint(point);
            point.m_x = (float) x2;
            point.m_y = (float) y2;
            line.SetEndPoint(point);
            line.SetDrawColor(color);
            line.SetLineThickness(0f);
            line.SetLinetypeIndex(0);
            line.SetFilltypeIndex(0);
            container.AddEntity(line);
            return line;
        }

        private void AddText(ImGearVectPage page, ImGearVectorEntityCont container, float x, float y, string value, ImGearVectorColorEx color, int fontWidth, int fontHeight)
        {
            // Creates a text entity, styles its first text object and moves it by (x, y); font
            // sizes pass straight through, 20 by 40 for the patient header and 10 by 20 for labels
            // and seconds.
            ImGearVectorEntityText text = (ImGearVectorEntityText) page.VectorData.CreateEntity(ImGearVectEntities.TEXT);
            ImGearVectorTextObject textObject = text.GetTextObject(0);
            textObject.SetTextColor(color);
            textObject.Text = value;
            textObject.FontWidth = fontWidth;
            textObject.FontHeight = fontHeight;
            text.Move(x, y, 0f, true);
            container.AddEntity(text);
        }

        private ChannelRange[] CreateChannelRanges()
        {
            // Returns a new table on every call, pairing a source code with a label and a display
            // range; most entries use -1 to 2, later ones 0 to 200 and one 0 to 40, and
            // RenderWaveform divides these bounds by the channel sensitivity to get raw sample
            // units.
            return new ChannelRange[] { 
                new ChannelRange(QHC.B(236378), QHC.B(236399), -1d, 2d), new ChannelRange(QHC.B(236412), QHC.B(236433), -1d, 2d), new ChannelRange(QHC.B(236482), QHC.B(236503), -1d, 2d), new ChannelRange(QHC.B(236574), QHC.B(236595), -1d, 2d), new ChannelRange(QHC.B(236666), QHC.B(236687), -1d, 2d), new ChannelRange(QHC.B(236758), QHC.B(236779), -1d, 2d), new ChannelRange(QHC.B(236850), QHC.B(236871), -1d, 2d), new ChannelRange(QHC.B(236892), QHC.B(236913), -1d, 2d), new ChannelRange(QHC.B(236986), QHC.B(237007), -1d, 2d), new ChannelRange(QHC.B(237024), QHC.B(237045), -1d, 2d), new ChannelRange(QHC.B(237062), QHC.B(237083), -1d, 2d), new ChannelRange(QHC.B(237100), QHC.B(237121), -1d, 2d), new ChannelRange(QHC.B(237140), QHC.B(237161), -1d, 2d), new ChannelRange(QHC.B(237174), QHC.B(237195), -1d, 2d), new ChannelRange(QHC.B(237212), QHC.B(237233), -1d, 2d), 
                new ChannelRange(QHC.B(237258), QHC.B(237279), -1d, 2d), new ChannelRange(QHC.B(237300), QHC.B(237321), -1d, 2d), new ChannelRange(QHC.B(237338), QHC.B(237359), -1d, 2d), new ChannelRange(QHC.B(237384), QHC.B(237405), -1d, 2d), new ChannelRange(QHC.B(237450), QHC.B(237471), -1d, 2d), new ChannelRange(QHC.B(237540), QHC.B(237561), -1d, 2d), new ChannelRange(QHC.B(237574), QHC.B(237595), -1d, 2d), new ChannelRange(QHC.B(237616), QHC.B(237637), -1d, 2d), new ChannelRange(QHC.B(237650), QHC.B(237671), -1d, 2d), new ChannelRange(QHC.B(237692), QHC.B(237713), -1d, 2d), new ChannelRange(QHC.B(237726), QHC.B(237747), -1d, 2d), new ChannelRange(QHC.B(237768), QHC.B(237787), -1d, 2d), new ChannelRange(QHC.B(237824), QHC.B(237845), -1d, 2d), new ChannelRange(QHC.B(237874), QHC.B(237895), -1d, 2d), new ChannelRange(QHC.B(237940), QHC.B(237961), -1d, 2d), 
                new ChannelRange(QHC.B(237998), QHC.B(238017), -1d, 2d), new ChannelRange(QHC.B(238032), QHC.B(238053), -1d, 2d), new ChannelRange(QHC.B(238076), QHC.B(238097), -1d, 2d), new ChannelRange(QHC.B(238114), QHC.B(238135), -1d, 2d), new ChannelRange(QHC.B(238184), QHC.B(238205), -1d, 2d), new ChannelRange(QHC.B(238278), QHC.B(238299), -1d, 2d), new ChannelRange(QHC.B(238326), QHC.B(238347), -1d, 2d), new ChannelRange(QHC.B(238382), QHC.B(238403), -1d, 2d), new ChannelRange(QHC.B(238430), QHC.B(238451), -1d, 2d), new ChannelRange(QHC.B(238486), QHC.B(238507), -1d, 2d), new ChannelRange(QHC.B(238520), QHC.B(238541), -1d, 2d), new ChannelRange(QHC.B(238562), QHC.B(238583), -1d, 2d), new ChannelRange(QHC.B(238612), QHC.B(238633), -1d, 2d), new ChannelRange(QHC.B(238670), QHC.B(238689), -1d, 2d), new ChannelRange(QHC.B(238704), QHC.B(238725), -1d, 2d), 
                new ChannelRange(QHC.B(238748), QHC.B(238767), -1d, 2d), new ChannelRange(QHC.B(238782), QHC.B(238803), -1d, 2d), new ChannelRange(QHC.B(238826), QHC.B(238847), -1d, 2d), new ChannelRange(QHC.B(238864), QHC.B(238885), -1d, 2d), new ChannelRange(QHC.B(238910), QHC.B(238929), -1d, 2d), new ChannelRange(QHC.B(238944), QHC.B(238965), -1d, 2d), new ChannelRange(QHC.B(238988), QHC.B(239009), -1d, 2d), new ChannelRange(QHC.B(239026), QHC.B(239047), -1d, 2d), new ChannelRange(QHC.B(239072), QHC.B(239091), -1d, 2d), new ChannelRange(QHC.B(239106), QHC.B(239127), -1d, 2d), new ChannelRange(QHC.B(239150), QHC.B(239171), -1d, 2d), new ChannelRange(QHC.B(239188), QHC.B(239209), -1d, 2d), new ChannelRange(QHC.B(239234), QHC.B(239253), -1d, 2d), new ChannelRange(QHC.B(239268), QHC.B(239289), -1d, 2d), new ChannelRange(QHC.B(239312), QHC.B(239333), -1d, 2d), 
                new ChannelRange(QHC.B(239350), QHC.B(239371), -1d, 2d), new ChannelRange(QHC.B(239396), QHC.B(239415), -1d, 2d), new ChannelRange(QHC.B(239430), QHC.B(239451), -1d, 2d), new ChannelRange(QHC.B(239474), QHC.B(239495), -1d, 2d), new ChannelRange(QHC.B(239512), QHC.B(239533), -1d, 2d), new ChannelRange(QHC.B(239558), QHC.B(239577), -1d, 2d), new ChannelRange(QHC.B(239592), QHC.B(239613), -1d, 2d), new ChannelRange(QHC.B(239636), QHC.B(239657), -1d, 2d), new ChannelRange(QHC.B(239674), QHC.B(239695), -1d, 2d), new ChannelRange(QHC.B(239720), QHC.B(239741), -1d, 2d), new ChannelRange(QHC.B(239756), QHC.B(239777), -1d, 2d), new ChannelRange(QHC.B(239800), QHC.B(239821), -1d, 2d), new ChannelRange(QHC.B(239838), QHC.B(239859), -1d, 2d), new ChannelRange(QHC.B(239884), QHC.B(239905), -1d, 2d), new ChannelRange(QHC.B(239920), QHC.B(239941), -1d, 2d), 
                new ChannelRange(QHC.B(239964), QHC.B(239985), -1d, 2d), new ChannelRange(QHC.B(240002), QHC.B(240023), -1d, 2d), new ChannelRange(QHC.B(240048), QHC.B(240069), -1d, 2d), new ChannelRange(QHC.B(240082), QHC.B(240103), -1d, 2d), new ChannelRange(QHC.B(240124), QHC.B(240145), -1d, 2d), new ChannelRange(QHC.B(240158), QHC.B(240179), -1d, 2d), new ChannelRange(QHC.B(240200), QHC.B(240221), -1d, 2d), new ChannelRange(QHC.B(240234), QHC.B(240255), -1d, 2d), new ChannelRange(QHC.B(240276), QHC.B(240289), 0d, 200d), new ChannelRange(QHC.B(240338), QHC.B(240351), 0d, 200d), new ChannelRange(QHC.B(240430), QHC.B(240443), 0d, 200d), new ChannelRange(QHC.B(240496), QHC.B(240509), 0d, 200d), new ChannelRange(QHC.B(240574), QHC.B(240587), 0d, 200d), new ChannelRange(QHC.B(240660), QHC.B(240673), 0d, 200d), new ChannelRange(QHC.B(240738), QHC.B(240751), 0d, 200d), 
                new ChannelRange(QHC.B(240812), QHC.B(240825), 0d, 200d), new ChannelRange(QHC.B(240884), QHC.B(240897), 0d, 200d), new ChannelRange(QHC.B(240962), QHC.B(240975), 0d, 200d), new ChannelRange(QHC.B(241054), QHC.B(241067), 0d, 200d), new ChannelRange(QHC.B(241154), QHC.B(241167), 0d, 200d), new ChannelRange(QHC.B(241236), QHC.B(241249), 0d, 200d), new ChannelRange(QHC.B(241330), QHC.B(241343), 0d, 40d), new ChannelRange(QHC.B(241430), QHC.B(241443), 0d, 200d), new ChannelRange(QHC.B(241528), QHC.B(241541), 0d, 200d), new ChannelRange(QHC.B(241602), QHC.B(241615), 0d, 200d), new ChannelRange(QHC.B(241682), QHC.B(241695), 0d, 200d), new ChannelRange(QHC.B(241758), QHC.B(241771), 0d, 200d)
             };
        }

        /// <summary>
        /// Compares each Code with the trimmed input using ordinal equality; the loop does not stop
        /// at a hit, so with duplicate codes the last one wins, with no hit Found stays false and
        /// both bounds 0, and a null code throws when trimmed.
        /// </summary>
        private ChannelRangeMatch FindChannelRange(ChannelRange[] ranges, string code)
        {
            ChannelRangeMatch match = new ChannelRangeMatch();
            match.Found = false;
            for (int i = 0; i < ranges.Length; i++)
            {
                if (ranges[i].Code.Equals(code.Trim()))
                {
                    match.Found = true;
                    match.Minimum = ranges[i].Minimum;
                    match.Maximum = ranges[i].Maximum;
                }
            }
            return match;
        }

        private ImGearPage RenderWaveform(VDB stream, int pageNumber, MY monitor, BY options)
        {
            LPD.TO(LPD.A);
            ImGearMetadataTree root = (ImGearMetadataTree) this.sourcePage.Metadata.Child;
            ImGearMetadataNode waveformSequence = OPB(root.Children, new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.WaveformSequence });
            // Throws an invalid-page error unless pageNumber is below the number of sequence
            // items; two items allow page numbers 0 and 1 only.
            if (((ImGearMetadataTree) waveformSequence).Children.Count <= pageNumber)
            {
                ImGearException.ThrowError(ImGearErrorCodes.iguInvalidPage, QHC.B(241856), ((ImGearMetadataTree) waveformSequence).Children.Count, pageNumber);
            }
            ImGearMetadataTree waveform = (ImGearMetadataTree) ((ImGearMetadataTree) waveformSequence).Children[pageNumber];
            ImGearMetadataLeaf waveformData = (ImGearMetadataLeaf) OPB(waveform.Children, new Enum[] { ImGearDICOMTagsIDs.WaveformData });
            ImGearMetadataNode channelDefinitions = OPB(waveform.Children, new Enum[] { ImGearDICOMTagsIDs.ChannelDefinitionSequence });
            // Each Data value is unboxed to one exact type, so a tag held as another numeric type
            // throws InvalidCastException instead of converting.
            ushort channelCount = (ushort) ((ImGearMetadataLeaf) OPB(waveform.Children, new Enum[] { ImGearDICOMTagsIDs.NumberOfWaveformChannels })).Data;
            uint sampleCount = (uint) ((ImGearMetadataLeaf) OPB(waveform.Children, new Enum[] { ImGearDICOMTagsIDs.NumberOfWaveformSamples })).Data;
            double samplingFrequency = (double) ((ImGearMetadataLeaf) OPB(waveform.Children, new Enum[] { ImGearDICOMTagsIDs.SamplingFrequency })).Data;
            string patientId = (string) ((ImGearMetadataLeaf) OPB(root.Children, new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.PatientID })).Data;
            string patientName = (string) ((ImGearMetadataLeaf) OPB(root.Children, new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.PatientName })).Data;
            // Samples are interleaved by channel: sample s of channel c sits at index c +
            // channelCount * s, so with 3 channels sample 2 of channel 1 is index 7.
            ushort[] samples = (ushort[]) waveformData.Data;
            // Rejects the item when there are fewer channel definitions than channels or too few
            // samples; the long cast keeps channelCount * sampleCount from wrapping in 32-bit
            // unsigned arithmetic, as 12 channels of 400,000,000 samples would.
            if ((((ImGearMetadataTree) channelDefinitions).Children.Count < channelCount) || (((long) channelCount * sampleCount) > samples.Length))
            {
                ImGearException.ThrowError(ImGearErrorCodes.iguFormatIsNotLoadable);
            }
            ImGearVectorMinMax minMax = new ImGearVectorMinMax();
            // Layout in page units: traces start 50 units from the left edge, each trace is
            // squeezed into 100 units of height, and band positions are 150 apart.
            int leftMargin = 50;
            int channelHeight = 100;
            int channelSpacing = 150;
            ImGearVectPage page = null;
            // Three 8-bit components for the RGB color space of the page.
            int[] bitDepths = new int[] { 8, 8, 8 };
            for (int i = 0; i < bitDepths.Length; i++)
            {
                bitDepths[i] = 8;
            }
            // Page size grows with the data: one unit per sample plus 100 wide, and one 150-unit
            // band per channel plus one extra band and 140 tall; 5000 samples on 12 channels give
            // 5100 by 2090.
            page = new ImGearVectPage((int) (sampleCount + 100), ((channelCount + 1) * channelSpacing) + 140, new ImGearColorSpace(ImGearColorSpaceIDs.igCSIRGB), bitDepths);
            page.VectorData.Init();
            ImGearVectorView view = page.VectorData.CreateView();
            // The view just created is the only one, so index 0 makes it active; its content is a
            // block whose entity container receives every line, text and polyline added below.
            page.VectorData.ActiveViewIndex = 0;
            view.Content = page.VectorData.CreateEntity(ImGearVectEntities.BLOCK);
            // Opaque white background.
            ImGearVectorColor background = new ImGearVectorColor {
                m_a = 0xff,
                m_r = 0xff,
                m_b = 0xff,
                m_g = 0xff
            };
            view.SetBkGnd(background);
            ImGearVectorEntityCont entityCont = ((ImGearVectorEntityBlock) view.Content).GetEntityCont();
            // Opaque black, used for every trace, label and tick.
            ImGearVectorColorEx drawColor = new ImGearVectorColorEx();
            byte black = 0;
            drawColor.m_color.m_g = drawColor.m_color.m_b = drawColor.m_color.m_r = black;
            drawColor.m_color.m_a = 0xff;
            drawColor.m_flags = -1;
            page.VectorData.GetLinetypeIndex(0, 0f);
            page.VectorData.GetFilltypeIndex((ImGearVectFillPattern)5); // no fill: the one value below HATCH_MASK the enum leaves out
            // Visible extent: x spans the page width and y runs from 40 down past the last band;
            // 12 channels give ymin = -13 * 150 + 100 = -1850, which still holds the axis labels
            // near -1840.
            minMax.m_xmin = 0f;
            minMax.m_xmax = sampleCount + 100;
            minMax.m_ymin = (-(channelCount + 1) * channelSpacing) + 100;
            minMax.m_ymax = 40f;
            minMax.m_zmin = minMax.m_zmax = 0f;
            view.SetMinMax(minMax);
            float width = minMax.m_xmax - minMax.m_xmin;
            float height = minMax.m_ymax - minMax.m_ymin;
            float depth = minMax.m_zmax - minMax.m_zmin;
            float centerX = (minMax.m_xmax + minMax.m_xmin) / 2f;
            float centerY = (minMax.m_ymax + minMax.m_ymin) / 2f;
            float centerZ = (minMax.m_zmax + minMax.m_zmin) / 2f;
            // Focus is fifty times the largest extent and the camera sits two focal lengths in
            // front of the center; width 5100 beats height 1890, giving focus 255000 and camera z
            // 510000.
            float extent = width;
            if (height > extent)
            {
                extent = height;
            }
            if (depth > extent)
            {
                extent = depth;
            }
            view.Focus = extent * 50f;
            view.Move(centerX, centerY, centerZ + (2f * view.Focus));
            // Header at the origin joining patient name and ID around a fixed separator string.
            this.AddText(page, entityCont, 0f, 0f, patientName + QHC.B(241939) + patientId, drawColor, 20, 40);
            // Built once per render and searched once per channel by that channel's source code.
            ChannelRange[] ranges = this.CreateChannelRanges();
            for (int channel = 0; channel < channelCount; channel++)
            {
                ImGearVectorEntityPolyline polyline = (ImGearVectorEntityPolyline) page.VectorData.CreateEntity(ImGearVectEntities.POLYLINE);
                ImGearVectorVertexCont vertexCont = polyline.GetVertexCont();
                // Source and units codes come from the first item of the channel definition's
                // source and sensitivity-units sequences, and the sensitivity below is unboxed as
                // a double.
                string sourceCode = (string) ((ImGearMetadataLeaf) OPB(((ImGearMetadataTree) ((ImGearMetadataTree) channelDefinitions).Children[channel]).Children, new Enum[] { ImGearDICOMTagsIDs.ChannelSourceSequence, ImGearDICOMTagsIDs.Item, ImGearDICOMTagsIDs.CodeValue })).Data;
                string unitsCode = (string) ((ImGearMetadataLeaf) OPB(((ImGearMetadataTree) ((ImGearMetadataTree) channelDefinitions).Children[channel]).Children, new Enum[] { ImGearDICOMTagsIDs.ChannelSensitivityUnitsSequence, ImGearDICOMTagsIDs.Item, ImGearDICOMTagsIDs.CodeValue })).Data;
                ChannelRangeMatch range = this.FindChannelRange(ranges, sourceCode);
                double sensitivity = (double) ((ImGearMetadataLeaf) OPB(((ImGearMetadataTree) ((ImGearMetadataTree) channelDefinitions).Children[channel]).Children, new Enum[] { ImGearDICOMTagsIDs.ChannelSensitivity })).Data;
                // Start values for tracking the observed extremes of this channel's samples.
                double minimum = 10000.0;
                double maximum = -10000.0;
                float unitScale = 1f;
                // One particular units code multiplies the drawing bounds by 1000; every other
                // code leaves them unchanged.
                if (unitsCode.Equals(QHC.B(241948)))
                {
                    unitScale = 1000f;
                }
                for (long sample = 0L; sample < sampleCount; sample += 1L)
                {
                    ImGearVectorVertex vertex = new ImGearVectorVertex();
                    // x advances one unit per sample from the left margin.
                    vertex.m_point.m_x = leftMargin + sample;
                    // The unsigned 16-bit value is reinterpreted as signed before becoming y, so
                    // 65535 is drawn as -1.
                    vertex.m_point.m_y = (short) samples[channel + (channelCount * sample)];
                    vertex.m_point.m_z = 0f;
                    vertexCont.SetVertex(vertexCont.CreateVertex(), vertex);
                    if (vertex.m_point.m_y > maximum)
                    {
                        maximum = vertex.m_point.m_y;
                    }
                    if (vertex.m_point.m_y < minimum)
                    {
                        minimum = vertex.m_point.m_y;
                    }
                }
                // A table hit replaces the observed extremes with the table bounds in raw sample
                // units, so -1 to 2 with sensitivity 0.005 gives -200 to 400; without a hit the
                // observed extremes go into this local copy of the match so the labels show them.
                if (range.Found)
                {
                    minimum = range.Minimum / sensitivity;
                    maximum = range.Maximum / sensitivity;
                }
                else
                {
                    range.Minimum = minimum;
                    range.Maximum = maximum;
                }
                // Only the drawing bounds are scaled here; the labels below still print
                // range.Minimum and range.Maximum without the factor.
                minimum = minimum * unitScale;
                maximum = maximum * unitScale;
                ((ImGearVectorEntity) polyline).SetDrawColor(drawColor);
                ((ImGearVectorEntity) polyline).SetLineThickness(0f);
                ((ImGearVectorEntity) polyline).SetLinetypeIndex(0);
                ImGearVectorPoint3D scale = new ImGearVectorPoint3D();
                ImGearVectorPoint3D offset = new ImGearVectorPoint3D();
                scale.m_x = 1f;
                // The vertical scale fits the bound span into the 100-unit band height; -200 to
                // 400 gives 100 / 600, about 0.167.
                scale.m_y = (float) (((double) channelHeight) / (maximum - minimum));
                scale.m_z = 1f;
                polyline.Scale(scale.m_x, scale.m_y, scale.m_z, true);
                offset.m_x = 0f;
                offset.m_z = 0f;
                // The offset is in unscaled sample units: -minimum lifts the lower bound to zero,
                // and dividing the band position by the scale turns it back into (channel + 1) *
                // 150 once multiplied; channel 0 with minimum -200 and scale 1/6 gives 200 - 900 =
                // -700.
                offset.m_y = (float) (-minimum - (((channel + 1) / scale.m_y) * channelSpacing));
                polyline.Move(offset.m_x, offset.m_y, offset.m_z, true);
                // The lower and upper labels sit 10 and 80 units above the band position -(channel
                // + 1) * 150.
                this.AddText(page, entityCont, 0f, -(channel + 1) * channelSpacing + 10, range.Minimum.ToString(), drawColor, 10, 20);
                this.AddText(page, entityCont, 0f, -(channel + 1) * channelSpacing + 80, range.Maximum.ToString(), drawColor, 10, 20);
                entityCont.AddEntity(polyline);
                bool drawBaseline = false;
                // A zero line is drawn when the bounds straddle zero, or when they are all
                // positive and the span exceeds three times the lower bound; 10 to 50 qualifies
                // (40 / 10 = 4), but 20 to 50 does not (30 / 20 = 1.5).
                if ((minimum > 0.0) && (((maximum - minimum) != 0.0) && ((((maximum - minimum) * 1.0) / minimum) > 3.0)))
                {
                    drawBaseline = true;
                }
                if ((maximum < 0.0) && (((maximum - minimum) != 0.0) && ((((maximum - minimum) * 1.0) / maximum) > 3.0)))
                {
                    drawBaseline = true;
                }
                if ((minimum <= 0.0) && (maximum >= 0.0))
                {
                    drawBaseline = true;
                }
                if (drawBaseline)
                {
                    // The zero line is built in sample units and given the trace's scale and
                    // offset, so it lands at the trace's zero level.
                    ImGearVectorEntityEasyline baseline = this.AddLine(page, entityCont, (double) leftMargin, 0.0, leftMargin + sampleCount, 0.0, drawColor);
                    baseline.Scale(scale.m_x, scale.m_y, scale.m_z, true);
                    baseline.Move(offset.m_x, offset.m_y, offset.m_z, true);
                }
            }
            // Time axis 25 units below the last band position, over the same x range as the
            // traces.
            ImGearVectorEntityEasyline axis = this.AddLine(page, entityCont, (double) leftMargin, (double) ((-channelCount * channelSpacing) - 25), leftMargin + sampleCount, (double) ((-channelCount * channelSpacing) - 25), drawColor);
            // The frequency is truncated to whole samples per second, so 250.5 becomes 250; at 500
            // Hz the labeled ticks 0, 1 and 2 fall on samples 0, 500 and 1000, with minor ticks
            // every 100 samples.
            int samplesPerSecond = (int) samplingFrequency;
            int minorTickInterval = samplesPerSecond / 5;
            // Below 1 Hz samplesPerSecond is 0 and the loop draws nothing; below 5 Hz the minor
            // interval is 0 and the guard skips minor ticks, which keeps the modulo from dividing
            // by zero.
            for (int tick = 0; (samplesPerSecond > 0) && (tick < sampleCount); tick++)
            {
                if ((tick % samplesPerSecond) == 0)
                {
                    // A major tick runs 10 units either side of the axis and is labeled just below
                    // with the whole second it marks.
                    this.AddLine(page, entityCont, (double) (leftMargin + tick), (double) ((-channelCount * channelSpacing) - 35), (double) (leftMargin + tick), (double) ((-channelCount * channelSpacing) - 15), drawColor);
                    this.AddText(page, entityCont, (float) ((leftMargin + 1) + tick), (float) ((-channelCount * channelSpacing) - 40), (tick / samplesPerSecond).ToString(), drawColor, 10, 20);
                }
                else if ((minorTickInterval > 0) && ((tick % minorTickInterval) == 0))
                {
                    this.AddLine(page, entityCont, (double) (leftMargin + tick), (double) ((-channelCount * channelSpacing) - 30), (double) (leftMargin + tick), (double) ((-channelCount * channelSpacing) - 20), drawColor);
                }
            }
            return page;
        }

        public override bool JP(VDB stream)
        {
            // Always throws a not-loadable error, so the return below is never reached.
            ImGearException.ThrowError(ImGearErrorCodes.iguFormatIsNotLoadable);
            return false;
        }

        public override bool JP(VDB stream, ref CY info, BY options, ImGearLoadOptions loadOptions)
        {
            bool result = false;
            // When stream.KB(0x84L) is false the result stays false without touching the stream.
            if (stream.KB(0x84L))
            {
                // BC is read before the call and written back after it, so whatever SOB does to BC
                // is undone for the caller; options passes through an as cast and reaches SOB as
                // null unless it is a DicomFormat.DicomParameters.
                ABB position = stream.BC;
                DicomCodec.QFC header = new DicomCodec.QFC();
                result = DicomCodec.SOB(stream, header, options as DicomFormat.DicomParameters);
                stream.BC = position;
            }
            return result;
        }

        /// <summary>
        /// FindChannelRange matches on Code only; Minimum and Maximum are display bounds before
        /// division by the channel sensitivity.
        /// </summary>
        private struct ChannelRange
        {
            public string Code;
            public string Label;
            public double Minimum;
            public double Maximum;
            public ChannelRange(string code, string label, double minimum, double maximum)
            {
                this.Code = code;
                this.Label = label;
                this.Minimum = minimum;
                this.Maximum = maximum;
            }
        }

        /// <summary>
        /// Lookup result: when no code matched, Found is false and both bounds are 0 until
        /// RenderWaveform fills them with the observed extremes.
        /// </summary>
        private struct ChannelRangeMatch
        {
            public double Minimum;
            public double Maximum;
            public bool Found;
        }
    }
}
