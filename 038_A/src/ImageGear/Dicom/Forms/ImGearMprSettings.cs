using System;
using ImageGear.Core;

namespace ImageGear.Dicom.Forms
{
    /// <summary>
    /// Colours of the reference lines an MPR view draws for the other planes. Each change raises
    /// SettingsChanged naming the line that changed.
    /// </summary>
    public class ImGearMprSettings
    {
        internal delegate void SettingsChangedHandler(object sender, SettingsChangedArgs e);

        /// <summary>
        /// Names the line (view type) whose colour changed.
        /// </summary>
        internal class SettingsChangedArgs : A.XFB
        {
            internal SettingsChangedArgs(IGMprViewType line)
                : base(line)
            {
            }
        }

        internal event SettingsChangedHandler SettingsChanged;

        private ImGearRGBQuad axialLineColor = new ImGearRGBQuad(0, 255, 0);
        private ImGearRGBQuad coronalLineColor = new ImGearRGBQuad(255, 0, 0);
        private ImGearRGBQuad sagittalLineColor = new ImGearRGBQuad(0, 255, 255);
        private ImGearRGBQuad obliqueLineColor = new ImGearRGBQuad(255, 255, 0);

        /// <summary>
        /// The default is green, the colour of the axial label.
        /// </summary>
        public ImGearRGBQuad AxialLineColor
        {
            get { return axialLineColor; }
            set
            {
                axialLineColor = value;
                OnSettingsChanged(IGMprViewType.Axial);
            }
        }

        /// <summary>
        /// The default is red.
        /// </summary>
        public ImGearRGBQuad CoronalLineColor
        {
            get { return coronalLineColor; }
            set
            {
                coronalLineColor = value;
                OnSettingsChanged(IGMprViewType.Coronal);
            }
        }

        /// <summary>
        /// The default is cyan.
        /// </summary>
        public ImGearRGBQuad SagittalLineColor
        {
            get { return sagittalLineColor; }
            set
            {
                sagittalLineColor = value;
                OnSettingsChanged(IGMprViewType.Sagittal);
            }
        }

        /// <summary>
        /// The default is yellow.
        /// </summary>
        public ImGearRGBQuad ObliqueLineColor
        {
            get { return obliqueLineColor; }
            set
            {
                obliqueLineColor = value;
                OnSettingsChanged(IGMprViewType.Oblique);
            }
        }

        private void OnSettingsChanged(IGMprViewType line)
        {
            if (SettingsChanged != null)
                SettingsChanged(this, new SettingsChangedArgs(line));
        }
    }
}
