using System;
using System.ComponentModel;
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.DICOM;
using A;
using IGMprViewType = ImageGear.Dicom.Forms.IGMprViewType;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// A controller for coronal planes in MprView.
    /// </summary>
    public class ImGearMprCoronalController : ImGearMprController
    {
        /// <summary>
        /// Identifies the ImGearMprCoronalController.AxialDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty AxialDisplayProperty =
            DependencyProperty.Register("AxialDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprCoronalController),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ImGearMprCoronalController.SagittalDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty SagittalDisplayProperty =
            DependencyProperty.Register("SagittalDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprCoronalController),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ImGearMprCoronalController.ObliqueDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty ObliqueDisplayProperty =
            DependencyProperty.Register("ObliqueDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprCoronalController),
                new PropertyMetadata(null));

        static ImGearMprCoronalController()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMprCoronalController), new FrameworkPropertyMetadata(typeof(ImGearMprCoronalController)));
        }

        /// <summary>
        /// Mark index of each line on the ART page, or -1 while the line is not there.
        /// </summary>
        private int _axialLineMarkIndex = -1;
        private int _sagittalLineMarkIndex = -1;
        private int _obliqueLineMarkIndex = -1;

        /// <summary>
        /// Initializes a new instance of the ImGearMprCoronalController class.
        /// </summary>
        public ImGearMprCoronalController()
        {
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        /// <summary>
        /// Gets the page display of a corresponding coronal plane in axial view.
        /// </summary>
        public ImGearPresentationPageDisplay AxialDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(AxialDisplayProperty); }
        }

        /// <summary>
        /// Gets the page display of a corresponding coronal plane in sagittal view.
        /// </summary>
        public ImGearPresentationPageDisplay SagittalDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(SagittalDisplayProperty); }
        }

        /// <summary>
        /// Gets the page display of a corresponding coronal plane in oblique view.
        /// </summary>
        public ImGearPresentationPageDisplay ObliqueDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(ObliqueDisplayProperty); }
        }

        protected override ImGearMprViewType ControllerType
        {
            get { return ImGearMprViewType.Coronal; }
        }

        internal override WFB GetMark(IGMprViewType forViewType)
        {
            int index;
            switch (forViewType)
            {
                case IGMprViewType.Axial:
                    index = _axialLineMarkIndex;
                    break;
                case IGMprViewType.Sagittal:
                    index = _sagittalLineMarkIndex;
                    break;
                case IGMprViewType.Oblique:
                    index = _obliqueLineMarkIndex;
                    break;
                default:
                    index = -1;
                    break;
            }
            if (index < 0)
                return null;
            return GetMarkByIndex(index);
        }

        internal override ImGearPresentationPageDisplay GetPageDisplay(IGMprViewType forViewType)
        {
            switch (forViewType)
            {
                case IGMprViewType.Axial:
                    return AxialDisplay;
                case IGMprViewType.Sagittal:
                    return SagittalDisplay;
                case IGMprViewType.Oblique:
                    return ObliqueDisplay;
                default:
                    return null;
            }
        }

        internal void AddAxialLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            // The axial line runs horizontally across the coronal slice.
            if ((_axialLineMarkIndex < 0) && (AxialDisplay != null))
            {
                WFB mark = CreateHorizontalLineMark(Settings.AxialLineBrush);
                mark.ViewType = IGMprViewType.Axial;
                _axialLineMarkIndex = AddMark(mark);
            }
        }

        internal void RemoveAxialLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            if ((_axialLineMarkIndex >= 0) && (AxialDisplay == null))
            {
                if (((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage != null)
                {
                    ((ImGearARTPage)(((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage)).MarkRemove(_axialLineMarkIndex);
                    _axialLineMarkIndex = -1;
                }
            }
        }

        internal void AddSagittalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            // The sagittal line runs vertically down the coronal slice.
            if ((_sagittalLineMarkIndex < 0) && (SagittalDisplay != null))
            {
                WFB mark = CreateVerticalLineMark(Settings.SagittalLineBrush);
                mark.ViewType = IGMprViewType.Sagittal;
                _sagittalLineMarkIndex = AddMark(mark);
            }
        }

        internal void RemoveSagittalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            if ((_sagittalLineMarkIndex >= 0) && (SagittalDisplay == null))
            {
                if (((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage != null)
                {
                    ((ImGearARTPage)(((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage)).MarkRemove(_sagittalLineMarkIndex);
                    _sagittalLineMarkIndex = -1;
                }
            }
        }

        internal void AddObliqueLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            if ((_obliqueLineMarkIndex < 0) && (ObliqueDisplay != null))
            {
                WFB mark = CreateObliqueLineMark(Settings.ObliqueLineBrush);
                mark.ViewType = IGMprViewType.Oblique;
                _obliqueLineMarkIndex = AddMark(mark);
            }
        }

        internal void RemoveObliqueLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            if ((_obliqueLineMarkIndex >= 0) && (ObliqueDisplay == null))
            {
                if (((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage != null)
                {
                    ((ImGearARTPage)(((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage)).MarkRemove(_obliqueLineMarkIndex);
                    _obliqueLineMarkIndex = -1;
                }
            }
        }

        /// <summary>
        /// Axial pages give one coronal slice per image row, and sagittal pages one per column.
        /// Coronal pages are used as they are.
        /// </summary>
        protected internal override int CalculatePageCount()
        {
            switch (PagesViewType)
            {
                case ImGearMprViewType.Axial:
                    return Pages[0].DIB.Height;
                case ImGearMprViewType.Sagittal:
                    return Pages[0].DIB.Width;
                default:
                    return Pages.Count;
            }
        }

        /// <summary>
        /// The slice is as wide as the page side not used for the slice count and as tall as the
        /// number of pages.
        /// </summary>
        protected internal override IImGearSize CalculateInitialSize(out int pageCount)
        {
            switch (PagesViewType)
            {
                case ImGearMprViewType.Axial:
                    pageCount = Pages[0].DIB.Height;
                    return new ImGearSize() { Width = Pages[0].DIB.Width, Height = Pages.Count };
                case ImGearMprViewType.Sagittal:
                    pageCount = Pages[0].DIB.Width;
                    return new ImGearSize() { Width = Pages[0].DIB.Height, Height = Pages.Count };
                default:
                    pageCount = Pages.Count;
                    return new ImGearSize() { Width = Pages[0].DIB.Width, Height = Pages[0].DIB.Height };
            }
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lines already on the page take the new colours; lines not there yet are skipped.
            if (PageDisplay != null)
            {
                ImGearARTPage artPage = ((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage as ImGearARTPage;
                if (artPage != null)
                {
                    if (_axialLineMarkIndex >= 0)
                        (artPage.MarkGet(_axialLineMarkIndex) as WFB).Color = new ImGearRGBQuad((int)Settings.AxialLineBrush.Color.R, (int)Settings.AxialLineBrush.Color.G, (int)Settings.AxialLineBrush.Color.B);
                    if (_sagittalLineMarkIndex >= 0)
                        (artPage.MarkGet(_sagittalLineMarkIndex) as WFB).Color = new ImGearRGBQuad((int)Settings.SagittalLineBrush.Color.R, (int)Settings.SagittalLineBrush.Color.G, (int)Settings.SagittalLineBrush.Color.B);
                    if (_obliqueLineMarkIndex >= 0)
                        (artPage.MarkGet(_obliqueLineMarkIndex) as WFB).Color = new ImGearRGBQuad((int)Settings.ObliqueLineBrush.Color.R, (int)Settings.ObliqueLineBrush.Color.G, (int)Settings.ObliqueLineBrush.Color.B);
                }
            }
        }
    }
}
