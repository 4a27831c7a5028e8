/*
 * Controls the sagittal MPR view by keeping up to three line marks on its own page display, one
 * each for the axial, coronal and oblique views. It also derives the sagittal page count and slice
 * size from the loaded pages. Each line is tracked by its index in the page's mark list, with -1
 * meaning absent. An Add method creates a line only when its counterpart display is set and no
 * line exists, and the matching Remove method deletes it only after that display has become null.
 * A Settings handler recolors existing lines whenever any line brush changes.
 */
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
    /// A controller for sagittal planes in MprView.
    /// </summary>
    public class ImGearMprSagittalController : ImGearMprController
    {
        #region Dependency properties

        /// <summary>
		/// Identifies the ImGearMprSagittalController.AxialDisplay dependency property. 
		/// </summary>
        public static readonly DependencyProperty AxialDisplayProperty =
            DependencyProperty.Register("AxialDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprSagittalController),
                new PropertyMetadata(null));

        /// <summary>
		/// Identifies the ImGearMprSagittalController.CoronalDisplay dependency property. 
		/// </summary>
        public static readonly DependencyProperty CoronalDisplayProperty =
            DependencyProperty.Register("CoronalDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprSagittalController),
                new PropertyMetadata(null));

        /// <summary>
		/// Identifies the ImGearMprSagittalController.ObliqueDisplay dependency property. 
		/// </summary>
        public static readonly DependencyProperty ObliqueDisplayProperty =
            DependencyProperty.Register("ObliqueDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprSagittalController),
                new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Makes WPF look up a default style keyed by this controller type instead of the base
        /// type.
        /// </summary>
        static ImGearMprSagittalController()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMprSagittalController), new FrameworkPropertyMetadata(typeof(ImGearMprSagittalController)));
        }

        #region Fields

        /// <summary>
        /// Each index is -1 while its line is absent. GetMark returns null for a negative index,
        /// and the Add and Remove methods check the sign so they neither add twice nor remove
        /// nothing.
        /// </summary>
        private int _axialLineMarkIndex = -1;
        private int _coronalLineMarkIndex = -1;
        private int _obliqueLineMarkIndex = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ImGearMprSagittalController class. 
        /// </summary>
        public ImGearMprSagittalController()
        {
            // Keeps the colors of lines already added in step with later Settings changes; a line
            // added afterwards takes the brush current when it is created.
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the page display of a corresponding sagittal plane in axial view. 
        /// </summary>
        /// <value>The page display of axial controller.</value>
        public ImGearPresentationPageDisplay AxialDisplay
        {
            // The three display properties have only getters here, and their values arrive through
            // the dependency property system, with null meaning no counterpart view.
            get
            {
                return (ImGearPresentationPageDisplay)GetValue(AxialDisplayProperty);
            }
        }

        /// <summary>
        /// Gets the page display of a corresponding sagittal plane in coronal view. 
        /// </summary>
        /// <value>The page display of coronal controller.</value>
        public ImGearPresentationPageDisplay CoronalDisplay
        {
            get
            {
                return (ImGearPresentationPageDisplay)GetValue(CoronalDisplayProperty);
            }
        }

        /// <summary>
        /// Gets the page display of a corresponding sagittal plane in oblique view. 
        /// </summary>
        /// <value>The page display of oblique controller.</value>
        public ImGearPresentationPageDisplay ObliqueDisplay
        {
            get
            {
                return (ImGearPresentationPageDisplay)GetValue(ObliqueDisplayProperty);
            }
        }

        #endregion
        #region Protected Properties

        /// <summary>
        /// Gets an instance of MPR Controller Type.
        /// </summary>
        /// <value>Type MPR controller type.</value>
        protected override ImGearMprViewType ControllerType
        {
            get
            {
                return ImGearMprViewType.Sagittal;
            }
        }

        #endregion

        #region Internal Methods

        // returns mark by view type
        internal override WFB GetMark(IGMprViewType forViewType)
        {
            int index;
            // Sagittal or any unlisted value falls to the default and yields null, as does a line
            // that was never added or has been removed.
            switch (forViewType)
            {
                case IGMprViewType.Axial:
                    index = _axialLineMarkIndex;
                    break;
                case IGMprViewType.Coronal:
                    index = _coronalLineMarkIndex;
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

        // returns page display by view type
        internal override ImGearPresentationPageDisplay GetPageDisplay(IGMprViewType forViewType)
        {
            switch (forViewType)
            {
                case IGMprViewType.Axial:
                    return AxialDisplay;
                case IGMprViewType.Coronal:
                    return CoronalDisplay;
                case IGMprViewType.Oblique:
                    return ObliqueDisplay;
                default:
                    return null;
            }
        }

        internal void AddCoronalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;
            
            // Adds only when no coronal line exists yet and a coronal display is set, so repeated
            // calls add no duplicates. The coronal plane is drawn here as a vertical line.
            if ((_coronalLineMarkIndex < 0) && (CoronalDisplay != null))
            {
                WFB mark = CreateVerticalLineMark(Settings.CoronalLineBrush);
                mark.ViewType = IGMprViewType.Coronal;
                // The index returned by AddMark is what GetMark, RemoveCoronalLine and the
                // settings handler use afterwards.
                _coronalLineMarkIndex = AddMark(mark);
            }
        }

        internal void RemoveCoronalLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            // Removes only after the coronal display has been cleared; while it is still set, the
            // line stays.
            if ((_coronalLineMarkIndex >= 0) && (CoronalDisplay == null))
            {
                // Without an ART page the index is kept, so the line still counts as present.
                if (((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage != null)
                {
                    ((ImGearARTPage)(((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage)).MarkRemove(_coronalLineMarkIndex);
                    // Resetting the index lets AddCoronalLine add a fresh line later.
                    _coronalLineMarkIndex = -1;
                }
            }

        }

        internal void AddObliqueLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;
 
            // Follows the same rule as the coronal line but uses the oblique brush and
            // CreateObliqueLineMark.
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

        internal void AddAxialLine()
        {
            if (PageDisplay == null || PageDisplay.Page == null)
                return;

            // Follows the same rule as the coronal line, but the axial plane is drawn as a
            // horizontal line.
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

        #endregion

        #region Protected Methods

        /// <summary>
        /// Calculates the ImGearMprController.PageCount property value.
        /// </summary>
        /// <returns>The the ImGearMprController.PageCount property value.</returns>
        protected internal override int CalculatePageCount()
        {
			ImGearMprViewType viewType = PagesViewType;
			// For axial or coronal source pages, the count is the width of the first page; for
			// example, 200 axial pages 512 pixels wide give 512. For any other orientation, each
			// loaded page counts once. The first branch reads Pages[0], so it needs at least one
			// page.
			if ((viewType == ImGearMprViewType.Axial) || (viewType == ImGearMprViewType.Coronal))
				return Pages[0].DIB.Width;
			else
				return Pages.Count;
		}

        /// <summary>
        /// Calculates a initial size for the 3D DICOM Image.
        /// </summary>
        /// <param name="pageCount">The initial page count.</param>
        /// <returns>The initial size.</returns>
        protected internal override IImGearSize CalculateInitialSize(out int pageCount)
        {
			ImGearMprViewType viewType = PagesViewType;
			// Gives the same page count as CalculatePageCount. For axial or coronal sources, the
			// size is first-page height by number of pages, so 200 pages of 512 x 400 give
			// pageCount 512 and a size of 400 x 200. Otherwise the size is the first page's own
			// width and height.
			if ((viewType == ImGearMprViewType.Axial) || (viewType == ImGearMprViewType.Coronal))
			{
				pageCount = Pages[0].DIB.Width;
				return new ImGearSize() { cX = Pages[0].DIB.Height, cY = Pages.Count };
			}
			else
			{
				pageCount = Pages.Count;
				return new ImGearSize() { cX = Pages[0].DIB.Width, cY = Pages[0].DIB.Height };
			}
        }

        #endregion

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to any Settings property, including SagittalLineBrush, by reapplying all
            // three brushes. The inner block runs only when PageDisplay is set, and lines are
            // touched only when an ART page exists.
            if (PageDisplay != null)
                if (((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage != null)
                {
                    // Each existing mark is fetched by its stored index and cast to WFB. Only the
                    // brush's red, green and blue are copied, so alpha is dropped.
                    if (_coronalLineMarkIndex >= 0)
                        ((((ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage).MarkGet(_coronalLineMarkIndex)) as WFB).Color = new ImGearRGBQuad((int)Settings.CoronalLineBrush.Color.R, (int)Settings.CoronalLineBrush.Color.G, (int)Settings.CoronalLineBrush.Color.B);
                    if (_axialLineMarkIndex >= 0)
                        ((((ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage).MarkGet(_axialLineMarkIndex)) as WFB).Color = new ImGearRGBQuad((int)Settings.AxialLineBrush.Color.R, (int)Settings.AxialLineBrush.Color.G, (int)Settings.AxialLineBrush.Color.B);
                    if (_obliqueLineMarkIndex >= 0)
                        ((((ImGearARTPage)((ImGearPageDisplay)PageDisplay.InternalUseOnly()).InternalARTPage).MarkGet(_obliqueLineMarkIndex)) as WFB).Color = new ImGearRGBQuad((int)Settings.ObliqueLineBrush.Color.R, (int)Settings.ObliqueLineBrush.Color.G, (int)Settings.ObliqueLineBrush.Color.B);
                }
        }
    }
}
