/*
 * Drives the axial view of an MPR set. It holds links to the sagittal, coronal and oblique
 * displays and places a reference line mark for each linked view on its own annotation page. The
 * ids of those marks live in three fields that start at -1. The Show methods create a line only
 * when its id is negative and its display is set, and the Hide methods remove it only once that
 * display is null, then reset the id. Settings changes recolor the existing lines, and the page
 * count and size overrides derive the axial volume from the source pages.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using A;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.DICOM;
using ImageGear.ART;
using IGMprViewType = ImageGear.Dicom.Forms.IGMprViewType;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents the controller used for the axial MPR view.
    /// </summary>
    public class ImGearMprAxialController : ImGearMprController
    {
        /// <summary>
        /// Identifies the <see cref="SagittalDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SagittalDisplayProperty;

        /// <summary>
        /// Identifies the <see cref="CoronalDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CoronalDisplayProperty;

        /// <summary>
        /// Identifies the <see cref="ObliqueDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ObliqueDisplayProperty;      

        static ImGearMprAxialController()
        {
            // All three properties hold an ImGearPresentationPageDisplay and default to null, so
            // no view is linked until a value is set.
            SagittalDisplayProperty = DependencyProperty.Register(DKE.B(1), typeof(ImGearPresentationPageDisplay), typeof(ImGearMprAxialController), new PropertyMetadata(null));
            CoronalDisplayProperty = DependencyProperty.Register(DKE.B(32), typeof(ImGearPresentationPageDisplay), typeof(ImGearMprAxialController), new PropertyMetadata(null));
            ObliqueDisplayProperty = DependencyProperty.Register(DKE.B(61), typeof(ImGearPresentationPageDisplay), typeof(ImGearMprAxialController), new PropertyMetadata(null));

            // Overriding the default style key makes WPF look up a style keyed by this type rather
            // than by the base class.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMprAxialController), new FrameworkPropertyMetadata(typeof(ImGearMprAxialController)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ImGearMprAxialController"/>.
        /// </summary>
        public ImGearMprAxialController()
        {
            // Because of this subscription, any later Settings change recolors the lines already
            // placed on the page.
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        /// <summary>
        /// Gets the display used for the sagittal view.
        /// </summary>
        public ImGearPresentationPageDisplay SagittalDisplay
        {
            // Only a getter is public, so the value has to be set through the dependency property
            // itself.
            get { return (ImGearPresentationPageDisplay)GetValue(SagittalDisplayProperty); }
        }

        /// <summary>
        /// Gets the display used for the coronal view.
        /// </summary>
        public ImGearPresentationPageDisplay CoronalDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(CoronalDisplayProperty); }
        }

        /// <summary>
        /// Gets the display used for the oblique view.
        /// </summary>
        public ImGearPresentationPageDisplay ObliqueDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(ObliqueDisplayProperty); }
        }

        /// <summary>
        /// Gets the type of this controller.
        /// </summary>
        protected override ImGearMprViewType ControllerType
        {
            get
            {
                return ImGearMprViewType.Axial;
            }
        }

        /// <summary>
        /// Returns the reference line for the given view. It returns null when the type is not one
        /// of the three, or when that line has not been added, since both cases leave the index
        /// negative.
        /// </summary>
        internal override WFB GetMark(IGMprViewType viewType)
        {
            int index;
            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    index = coronalLineId;
                    break;

                case IGMprViewType.Sagittal:
                    index = sagittalLineId;
                    break;

                case IGMprViewType.Oblique:
                    index = obliqueLineId;
                    break;

                default:
                    index = -1;
                    break;
            }

            if (index < 0)
            {
                return null;
            }

            return GetMarkByIndex(index);
        }

        /// <summary>
        /// Returns the linked display for the view type, or null for any other type or when none is
        /// set.
        /// </summary>
        internal override ImGearPresentationPageDisplay GetPageDisplay(IGMprViewType viewType)
        {
            switch (viewType)
            {
                case IGMprViewType.Coronal:
                    return CoronalDisplay;

                case IGMprViewType.Sagittal:
                    return SagittalDisplay;


                case IGMprViewType.Oblique:
                    return ObliqueDisplay;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Does nothing without a displayed page. A line is added only if none exists yet and the
        /// coronal display is linked, so repeated calls never add a second coronal line.
        /// </summary>
        internal void ShowCoronalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (coronalLineId < 0)
            {
                if (CoronalDisplay != null)
                {
                    // The coronal reference is a horizontal line colored from the coronal settings
                    // brush.
                    WFB line = CreateHorizontalLineMark(Settings.CoronalLineBrush);
                    line.ViewType = IGMprViewType.Coronal;
                    // GetMark, the Hide method and the color handler all use the id returned by
                    // AddMark to find this mark later.
                    coronalLineId = AddMark(line);
                }
            }
        }

        /// <summary>
        /// Removal happens only after CoronalDisplay has been cleared; while it is still set, the
        /// line stays.
        /// </summary>
        internal void HideCoronalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (coronalLineId >= 0)
            {
                if (CoronalDisplay == null)
                {
                    // The ART page is reached through the page display's internal object. If it is
                    // null, the id is kept, so a later call can still remove the line.
                    var artPage = (ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage;

                    if (artPage != null)
                    {
                        artPage.MarkRemove(coronalLineId);
                        // Resetting to -1 lets ShowCoronalLine create a fresh line later.
                        coronalLineId = -1;
                    }
                }
            }
        }

        internal void ShowSagittalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (sagittalLineId < 0)
            {
                if (SagittalDisplay != null)
                {
                    // The sagittal reference is a vertical line colored from the sagittal brush.
                    WFB line = CreateVerticalLineMark(Settings.SagittalLineBrush);
                    line.ViewType = IGMprViewType.Sagittal;
                    sagittalLineId = AddMark(line);
                }
            }
        }

        /// <summary>
        /// Follows the same rule as HideCoronalLine: the line is removed only when SagittalDisplay
        /// is null and the ART page is available.
        /// </summary>
        internal void HideSagittalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (sagittalLineId >= 0)
            {
                if (SagittalDisplay == null)
                {
                    var artPage = (ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage;

                    if (artPage != null)
                    {
                        artPage.MarkRemove(sagittalLineId);
                        sagittalLineId = -1;
                    }
                }
            }
        }

        internal void ShowObliqueLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (obliqueLineId < 0)
            {
                if (ObliqueDisplay != null)
                {
                    // The oblique line is built by the base class helper from the oblique brush,
                    // then tagged with its view type.
                    WFB line = CreateObliqueLineMark(Settings.ObliqueLineBrush);
                    line.ViewType = IGMprViewType.Oblique;
                    obliqueLineId = AddMark(line);
                }
            }
        }

        /// <summary>
        /// Removes the oblique line under the same conditions as the other Hide methods, and resets
        /// its id on success.
        /// </summary>
        internal void HideObliqueLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
            {
                return;
            }

            if (obliqueLineId >= 0)
            {
                if (ObliqueDisplay == null)
                {
                    var artPage = (ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage;

                    if (artPage != null)
                    {
                        artPage.MarkRemove(obliqueLineId);
                        obliqueLineId = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the number of pages in <see cref="ImGearMprController.ViewPageDisplay"/> corresponding to the original pages.
        /// </summary>
        /// <returns>The count of pages in the view presentation page display.</returns>
        protected internal override int CalculatePageCount()
        {
            // When the source pages are sagittal or coronal slices, each row of a source image
            // becomes one axial slice, so the count is the height of the first page. For example,
            // 100 coronal pages of 512 by 300 give 300 axial pages. Pages must not be empty.
            switch (PagesViewType)
            {
                case ImGearMprViewType.Sagittal:
                case ImGearMprViewType.Coronal:
                    return Pages[0].DIB.Height;

                default:
                    return Pages.Count;
            }
        }

        /// <summary>
        /// Calculates the size of the view presentation page display.
        /// </summary>
        /// <param name="pageCount">The number of pages in the view presentation page display.</param>
        /// <returns>The initial size of the view presentation page display.</returns>
        protected internal override IImGearSize CalculateInitialSize(out int pageCount)
        {
            switch (PagesViewType)
            {
                case ImGearMprViewType.Sagittal:
                case ImGearMprViewType.Coronal:
                    // For the same 100 coronal pages of 512 by 300, this gives 300 pages of 512 by
                    // 100. The width is kept, and the height becomes the number of source pages.
                    pageCount = Pages[0].DIB.Height;
                    return new ImGearSize
                    {
                        cX = Pages[0].DIB.Width,
                        cY = Pages.Count
                    };

                // Axial source pages map one to one, keeping the first page's width and height.
                default:
                    pageCount = Pages.Count;
                    return new ImGearSize
                    {
                        cX = Pages[0].DIB.Width,
                        cY = Pages[0].DIB.Height
                    };
            }
        }

        /// <summary>
        /// Any change, whatever property it names, reapplies all three brush colors to the lines
        /// that exist. The color is rebuilt from R, G and B only, so the brush alpha is dropped.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PageDisplay != null)
            {
                var artPage = (ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage;

                if (artPage != null)
                {
                    if(coronalLineId >= 0)
                    {
                        (artPage.MarkGet(coronalLineId) as WFB).Color = new ImGearRGBQuad(Settings.CoronalLineBrush.Color.R, Settings.CoronalLineBrush.Color.G, Settings.CoronalLineBrush.Color.B);
                    }

                    if (sagittalLineId >= 0)
                    {
                        (artPage.MarkGet(sagittalLineId) as WFB).Color = new ImGearRGBQuad(Settings.SagittalLineBrush.Color.R, Settings.SagittalLineBrush.Color.G, Settings.SagittalLineBrush.Color.B);
                    }

                    if (obliqueLineId >= 0)
                    {
                        (artPage.MarkGet(obliqueLineId) as WFB).Color = new ImGearRGBQuad(Settings.ObliqueLineBrush.Color.R, Settings.ObliqueLineBrush.Color.G, Settings.ObliqueLineBrush.Color.B);
                    }
                }
            }
        }

        /// <summary>
        /// Id of the coronal line mark on this view's ART page, or -1 when none is placed.
        /// </summary>
        private int coronalLineId = -1;

        /// <summary>
        /// Id of the sagittal line mark, or -1 when none is placed.
        /// </summary>
        private int sagittalLineId = -1;

        /// <summary>
        /// Id of the oblique line mark, or -1 when none is placed.
        /// </summary>
        private int obliqueLineId = -1;
    }
}
