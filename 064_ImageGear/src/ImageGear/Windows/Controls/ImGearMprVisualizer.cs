/*
 * Hosts axial, coronal and sagittal plane controllers taken from the control template, plus a
 * shared oblique display, and keeps one of them active as the plane that drives the others.
 * Initialize gives every controller the same page stack and records its orientation as both the
 * first and the current view type. DisplayUpdate then creates any missing displays, links only the
 * current controller to the other displays and makes it ActiveController. A double click on a
 * controller, or setting ActiveController once loaded, maps the current plane's layout and bounds
 * onto the chosen controller and then repeats DisplayUpdate. OnApplyTemplate has to run before
 * Initialize.
 */
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.DICOM;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IGMprViewType = ImageGear.Dicom.Forms.IGMprViewType;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Visualizer for converting stack of 2D images to 3D multi-planar reconstructions.
    /// </summary>
    public class ImGearMprVisualizer : Control
    {
        #region Static Dependency Properties
        /// <summary>
        /// The Dependency Property definition for the Oblique display of the visualizer.
        /// </summary>
        public static readonly DependencyProperty ObliqueDisplayProperty = DependencyProperty.Register("ObliqueDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprVisualizer), new PropertyMetadata(null));
        /// <summary>
        /// The Dependency Property definition for the active Controller of the visualizer.
        /// </summary>
        public static readonly DependencyProperty ActiveControllerProperty = DependencyProperty.Register("ActiveController", typeof(ImGearMprController), typeof(ImGearMprVisualizer), new PropertyMetadata(OnActiveControllerChanged));
        /// <summary>
        /// The Dependency Property definition for the Axial Controller of the visualizer.
        /// </summary>
        public static readonly DependencyProperty AxialControllerProperty = DependencyProperty.Register("AxialController", typeof(ImGearMprAxialController), typeof(ImGearMprVisualizer), new PropertyMetadata(null));
        /// <summary>
        /// The Dependency Property definition for the Coronal Controller of the visualizer.
        /// </summary>
        public static readonly DependencyProperty CoronalControllerProperty = DependencyProperty.Register("CoronalController", typeof(ImGearMprCoronalController), typeof(ImGearMprVisualizer), new PropertyMetadata(null));
        /// <summary>
        /// The Dependency Property definition for the Sagittal Controller of the visualizer.
        /// </summary>
        public static readonly DependencyProperty SagittalControllerProperty = DependencyProperty.Register("SagittalController", typeof(ImGearMprSagittalController), typeof(ImGearMprVisualizer), new PropertyMetadata(null));

        /// <summary>
        /// The Dependency Property definition for the Settings of the visualizer.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(ImGearMprSettings), typeof(ImGearMprVisualizer), new PropertyMetadata(null));
        #endregion
        #region Member Variables
        /// <summary>
        /// Plane whose controller is currently active and linked to the other displays; the switch
        /// handlers compare against it and change it before DisplayUpdate reads it.
        /// </summary>
        private ImGearMprViewType m_CurrentViewType;
        /// <summary>
        /// Orientation of the stack given to Initialize; it is set only there and decides both the
        /// italic marking and how a plane switch maps axes.
        /// </summary>
        private ImGearMprViewType m_FirstViewType;
        /// <summary>
        /// Time of the most recent left press on any of the three controllers; it is shared by all
        /// of them, so a press on one and then on another within 300 ms also counts as a double
        /// click.
        /// </summary>
        private DateTime m_DoubleClickTimer;
        /// <summary>
        /// False while DisplayUpdate runs and until it first finishes outside design mode;
        /// OnActiveControllerChanged ignores changes while it is false, which keeps DisplayUpdate's
        /// own ActiveController assignment from re-entering the switch handlers.
        /// </summary>
        private bool m_IsLoaded;
        #endregion
        #region Static Constructors
        static ImGearMprVisualizer()
        {
            // Points the default style key at this type so that the theme style for
            // ImGearMprVisualizer supplies the template; without a template OnApplyTemplate finds
            // no controllers and every controller property stays null.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMprVisualizer), new FrameworkPropertyMetadata(typeof(ImGearMprVisualizer)));
        }
        #endregion

        #region Public Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ImGearMprVisualizer()
        {
            // Each instance gets its own settings object here rather than through property
            // metadata, because a reference-type default in metadata would be one object shared by
            // every visualizer.
            this.SetValue(ImGearMprVisualizer.SettingsProperty, new ImGearMprSettings());
            // Starts the click clock at construction, so the first press counts as a double click
            // only if it comes within 300 ms of construction.
            m_DoubleClickTimer = DateTime.UtcNow;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Sets or retrieves the active Controller in the visualizer.
        /// </summary>
        public ImGearMprController ActiveController
        {
            get { return (ImGearMprController)this.GetValue(ImGearMprVisualizer.ActiveControllerProperty); }
            // After loading, assigning a non-null controller runs the matching plane switch
            // through OnActiveControllerChanged; assigning null is ignored there.
            set { this.SetValue(ImGearMprVisualizer.ActiveControllerProperty, value); }
        }
        /// <summary>
        /// Retrieves the Axial Controller in the visualizer.
        /// </summary>
        public ImGearMprAxialController AxialController
        {
            // Read-only to callers; OnApplyTemplate fills it from the template part named
            // AxialController, and it stays null if that part is missing or of another type.
            get { return (ImGearMprAxialController)this.GetValue(ImGearMprVisualizer.AxialControllerProperty); }
        }
        /// <summary>
        /// Retrieves the Coronal Controller in the visualizer.
        /// </summary>
        public ImGearMprCoronalController CoronalController
        {
            // Filled by OnApplyTemplate from the part named CoronalController, null if that part
            // is absent or mistyped.
            get { return (ImGearMprCoronalController)this.GetValue(ImGearMprVisualizer.CoronalControllerProperty); }
        }
        /// <summary>
        /// Retrieves the Sagittal Controller in the visualizer.
        /// </summary>
        public ImGearMprSagittalController SagittalController
        {
            // Filled by OnApplyTemplate from the part named SagittalController, null if that part
            // is absent or mistyped.
            get { return (ImGearMprSagittalController)this.GetValue(ImGearMprVisualizer.SagittalControllerProperty); }
        }

        /// <summary>
        /// Retrieves the Oblique ImGearPresentationDisplay.
        /// </summary>
        public ImGearPresentationPageDisplay ObliqueDisplay
        {
            // Null until the first DisplayUpdate outside design mode creates it; the same display
            // is then handed to whichever controller is current.
            get { return (ImGearPresentationPageDisplay)this.GetValue(ImGearMprVisualizer.ObliqueDisplayProperty); }
        }

        /// <summary>
        /// Retrieves the Settings for the visualizer.
        /// </summary>
        public ImGearMprSettings Settings
        {
            // Set once in the constructor; its line brushes follow any controller's settings
            // changes.
            get { return (ImGearMprSettings)this.GetValue(ImGearMprVisualizer.SettingsProperty); }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Initializes the visualizer.
        /// </summary>
        /// <param name="pageCollection">The ImGearDocumentPageArray containing ImGearRasterPages representing the original image source.</param>
        /// <param name="collectionViewType">The ViewType of the source provided in the ImGearDocumentPageArray.</param>
        public void Initialize(ImGearDocumentPageArray pageCollection, ImGearMprViewType collectionViewType)
        {
            // Checked before any state changes, so a null collection leaves the view types and
            // controllers untouched.
            if (pageCollection == null)
            {
                throw new ArgumentNullException("pageCollection");
            }

            // Both view types start at the source orientation; only the current one moves on later
            // plane switches.
            m_FirstViewType = collectionViewType;
            m_CurrentViewType = collectionViewType;

            if (this.AxialController != null)
            {
                // Italic marks the controller whose plane matches the source stack's orientation,
                // and normal marks the others.
                this.AxialController.SetValue(Control.FontStyleProperty, (m_FirstViewType == ImGearMprViewType.Axial) ? FontStyles.Italic : FontStyles.Normal);

                // A display exists only after an earlier DisplayUpdate, so this cleanup runs on
                // re-initialization: links to the other displays and their items are dropped and
                // the internal page of this display is cleared before new pages arrive.
                if (this.AxialController.PageDisplay != null)
                {
                    this.AxialController.SetValue(ImGearMprAxialController.CoronalDisplayProperty, null);
                    this.AxialController.ClearCoronalItems();
                    this.AxialController.SetValue(ImGearMprAxialController.SagittalDisplayProperty, null);
                    this.AxialController.ClearSagittalItems();
                    this.AxialController.SetValue(ImGearMprAxialController.ObliqueDisplayProperty, null);
                    this.AxialController.ClearObliqueItems();

                    ((ImGearPageDisplay)this.AxialController.PageDisplay.InternalUseOnly()).InternalARTPage = null;
                }

                // Every controller receives the same page array together with the source
                // orientation.
                this.AxialController.SetPages(pageCollection, m_CurrentViewType);
            }
            if (this.CoronalController != null)
            {
                this.CoronalController.SetValue(Control.FontStyleProperty, (m_FirstViewType == ImGearMprViewType.Coronal) ? FontStyles.Italic : FontStyles.Normal);

                if (this.CoronalController.PageDisplay != null)
                {
                    this.CoronalController.SetValue(ImGearMprCoronalController.AxialDisplayProperty, null);
                    this.CoronalController.ClearAxialItems();
                    this.CoronalController.SetValue(ImGearMprCoronalController.SagittalDisplayProperty, null);
                    this.CoronalController.ClearSagittalItems();
                    this.CoronalController.SetValue(ImGearMprCoronalController.ObliqueDisplayProperty, null);
                    this.CoronalController.ClearObliqueItems();

                    ((ImGearPageDisplay)this.CoronalController.PageDisplay.InternalUseOnly()).InternalARTPage = null;
                }

                this.CoronalController.SetPages(pageCollection, m_CurrentViewType);
            }
            if (this.SagittalController != null)
            {
                this.SagittalController.SetValue(Control.FontStyleProperty, (m_FirstViewType == ImGearMprViewType.Sagittal) ? FontStyles.Italic : FontStyles.Normal);

                if (this.SagittalController.PageDisplay != null)
                {
                    this.SagittalController.SetValue(ImGearMprSagittalController.AxialDisplayProperty, null);
                    this.SagittalController.ClearAxialItems();
                    this.SagittalController.SetValue(ImGearMprSagittalController.CoronalDisplayProperty, null);
                    this.SagittalController.ClearCoronalItems();
                    this.SagittalController.SetValue(ImGearMprSagittalController.ObliqueDisplayProperty, null);
                    this.SagittalController.ClearObliqueItems();

                    ((ImGearPageDisplay)this.SagittalController.PageDisplay.InternalUseOnly()).InternalARTPage = null;
                }

                this.SagittalController.SetPages(pageCollection, m_CurrentViewType);
            }

            // Creates the missing displays, links the controller of the source orientation to the
            // others and makes it ActiveController, so the block below works on that controller.
            this.DisplayUpdate();

            if (this.ActiveController != null)
            {
                // Middle of the active controller's page range, then clamped into it. With pages 0
                // to 99: (99 + 1 - 0) / 2 = 50. With the single page 10: (10 + 1 - 10) / 2 = 0,
                // which the clamp raises to 10.
                int setPageNumber = (this.ActiveController.MaximumPageNumber + 1 - this.ActiveController.MinimumPageNumber) / 2;
                setPageNumber = Math.Min(Math.Max(setPageNumber, this.ActiveController.MinimumPageNumber), this.ActiveController.MaximumPageNumber);

                // When the page already equals the target, assigning it would not change it, so
                // ProcessPageUpdate is called directly and the page is still processed.
                if (this.ActiveController.PageNumber != setPageNumber)
                {
                    this.ActiveController.PageNumber = setPageNumber;
                }
                else
                {
                    this.ActiveController.ProcessPageUpdate(setPageNumber);
                }
            }
        }
        #endregion
        #region Public Overrides
        /// <summary>
        /// This is an override of the OnApplyTemplate method of FrameworkElement which is normally called after a Template is loaded and applied to the element. This method will update the internal ImageGear controls to reflect the elements in the Template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are looked up by the registered property names AxialController,
            // CoronalController and SagittalController; the as cast yields null for a missing or
            // mistyped part, which leaves that property null.
            this.SetValue(ImGearMprVisualizer.AxialControllerProperty, this.GetTemplateChild(ImGearMprVisualizer.AxialControllerProperty.Name) as ImGearMprAxialController);
            this.SetValue(ImGearMprVisualizer.CoronalControllerProperty, this.GetTemplateChild(ImGearMprVisualizer.CoronalControllerProperty.Name) as ImGearMprCoronalController);
            this.SetValue(ImGearMprVisualizer.SagittalControllerProperty, this.GetTemplateChild(ImGearMprVisualizer.SagittalControllerProperty.Name) as ImGearMprSagittalController);

            if (this.AxialController != null)
            {
                // Left presses feed the double-click check that switches to this plane, and
                // settings changes are mirrored into the visualizer's Settings.
                this.AxialController.MouseLeftButtonDown += new MouseButtonEventHandler(this.AxialController_MouseLeftButtonDown);
                this.AxialController.Settings.PropertyChanged += new PropertyChangedEventHandler(this.AxialSettings_PropertyChanged);
            }
            if (this.CoronalController != null)
            {
                this.CoronalController.MouseLeftButtonDown += new MouseButtonEventHandler(this.CoronalController_MouseLeftButtonDown);
                this.CoronalController.Settings.PropertyChanged += new PropertyChangedEventHandler(this.CoronalSettings_PropertyChanged);
            }
            if (this.SagittalController != null)
            {
                this.SagittalController.MouseLeftButtonDown += new MouseButtonEventHandler(this.SagittalController_MouseLeftButtonDown);
                this.SagittalController.Settings.PropertyChanged += new PropertyChangedEventHandler(this.SagittalSettings_PropertyChanged);
            }
        }
        #endregion
        #region Private Static Methods
        private static void OnActiveControllerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new controller, as DisplayUpdate assigns for an unknown view type, causes no
            // switch.
            if (d == null || e.NewValue == null)
            {
                return;
            }

            ImGearMprVisualizer instance = d as ImGearMprVisualizer;

            // Before loading finishes, and while DisplayUpdate itself assigns ActiveController,
            // m_IsLoaded is false, so the assignment is not treated as a user switch.
            if (!instance.m_IsLoaded)
            {
                return;
            }

            // Dispatches on the runtime type of the new controller; a controller of none of the
            // three plane types is ignored.
            if (e.NewValue is ImGearMprController)
            {
                if (e.NewValue is ImGearMprAxialController)
                {
                    OnActiveControllerChangedAxial(instance);
                }
                else if (e.NewValue is ImGearMprCoronalController)
                {
                    OnActiveControllerChangedCoronal(instance);
                }
                else if (e.NewValue is ImGearMprSagittalController)
                {
                    OnActiveControllerChangedSagittal(instance);
                }
            }
        }

        /// <summary>
        /// Makes the coronal controller active. If coronal is the source orientation, the
        /// controller gets ClearToFirstPage and is aimed at its middle page; this test comes before
        /// the current-type check, so it runs even when coronal is already current. Otherwise a
        /// switch from axial or sagittal takes the coronal line of that controller's current layout
        /// and turns it into the coronal bounds and page range. A missing layout, or coronal
        /// already current, returns with nothing changed.
        /// </summary>
        private static void OnActiveControllerChangedCoronal(ImGearMprVisualizer instance)
        {
            int setPageNumber = 0;

            if (instance.m_FirstViewType == ImGearMprViewType.Coronal)
            {
                instance.CoronalController.ClearToFirstPage();
                // PageCount / 2; for example 120 pages gives 60, and the clamp below keeps it
                // inside the page range.
                setPageNumber = instance.CoronalController.PageCount / 2;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Coronal)
            {
                return;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Axial)
            {
                ImGearMprLayout layout = instance.AxialController.GetCurrentLayoutByViewType(IGMprViewType.Coronal);

                if (layout == null)
                {
                    return;
                }

                // The coronal slice to show is the row where the line starts on the axial page,
                // offset by the axial Top. Example: Top 20 and StartPoint.Y 15 give page 35.
                setPageNumber = instance.AxialController.Top + layout.StartPoint.Y;

                // The line's horizontal extent, offset by the axial Left, becomes the coronal
                // width.
                instance.CoronalController.Left = instance.AxialController.Left + layout.StartPoint.X;
                instance.CoronalController.Right = instance.AxialController.Left + layout.EndPoint.X;
                // The axial page range becomes the coronal height, with Bottom one past the last
                // page; axial pages 0 to 99 give Top 0 and Bottom 100.
                instance.CoronalController.Top = instance.AxialController.MinimumPageNumber;
                instance.CoronalController.Bottom = instance.AxialController.MaximumPageNumber + 1;

                // Axial rows Top to Bottom - 1 become the coronal page range.
                instance.CoronalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.AxialController.Top);
                instance.CoronalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.AxialController.Bottom - 1);
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Sagittal)
            {
                ImGearMprLayout layout = instance.SagittalController.GetCurrentLayoutByViewType(IGMprViewType.Coronal);

                if (layout == null)
                {
                    return;
                }

                // From sagittal, the coronal slice is the line's start column offset by the
                // sagittal Left; the sagittal page range becomes the coronal width and the line's
                // vertical extent its height.
                setPageNumber = instance.SagittalController.Left + layout.StartPoint.X;

                instance.CoronalController.Left = instance.SagittalController.MinimumPageNumber;
                instance.CoronalController.Right = instance.SagittalController.MaximumPageNumber + 1;
                instance.CoronalController.Top = instance.SagittalController.Top + layout.StartPoint.Y;
                instance.CoronalController.Bottom = instance.SagittalController.Top + layout.EndPoint.Y;

                // Sagittal columns Left to Right - 1 become the coronal page range.
                instance.CoronalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.SagittalController.Left);
                instance.CoronalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.SagittalController.Right - 1);
            }

            // Only this step commits the switch: the current type changes, and DisplayUpdate
            // relinks the displays and sets ActiveController to the coronal controller without
            // re-entering this method.
            if (instance.CoronalController != null)
            {
                instance.m_CurrentViewType = ImGearMprViewType.Coronal;
                instance.DisplayUpdate();

                if (instance.ActiveController != null)
                {
                    // The target is clamped into the new active range. Example: target 35 with
                    // range 40 to 80 gives 40; a target of 0, left when the current type matched
                    // no case, gives the range minimum.
                    int finalSetPageNumber = Math.Min(Math.Max(setPageNumber, instance.ActiveController.MinimumPageNumber), instance.ActiveController.MaximumPageNumber);

                    if (instance.ActiveController.PageNumber != finalSetPageNumber)
                    {
                        instance.ActiveController.PageNumber = finalSetPageNumber;
                    }
                    else
                    {
                        instance.ActiveController.ProcessPageUpdate(finalSetPageNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the axial controller active, following the coronal switch: the source orientation
        /// is reset and aimed at its middle page, an axial current view returns unchanged, and a
        /// coronal or sagittal current view supplies the axial line of its layout to derive the
        /// bounds and page range.
        /// </summary>
        private static void OnActiveControllerChangedAxial(ImGearMprVisualizer instance)
        {
            int setPageNumber = 0;

            if (instance.m_FirstViewType == ImGearMprViewType.Axial)
            {
                instance.AxialController.ClearToFirstPage();
                setPageNumber = instance.AxialController.PageCount / 2;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Axial)
            {
                return;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Coronal)
            {
                ImGearMprLayout layout = instance.CoronalController.GetCurrentLayoutByViewType(IGMprViewType.Axial);

                if (layout == null)
                {
                    return;
                }

                // From coronal, the axial slice is the line's start row offset by the coronal Top;
                // the line's horizontal extent becomes the axial width and the coronal page range
                // its height.
                setPageNumber = instance.CoronalController.Top + layout.StartPoint.Y;

                instance.AxialController.Left = instance.CoronalController.Left + layout.StartPoint.X;
                instance.AxialController.Right = instance.CoronalController.Left + layout.EndPoint.X;
                instance.AxialController.Top = instance.CoronalController.MinimumPageNumber;
                instance.AxialController.Bottom = instance.CoronalController.MaximumPageNumber + 1;

                // Coronal rows Top to Bottom - 1 become the axial page range.
                instance.AxialController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.CoronalController.Top);
                instance.AxialController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.CoronalController.Bottom - 1);
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Sagittal)
            {
                ImGearMprLayout layout = instance.SagittalController.GetCurrentLayoutByViewType(IGMprViewType.Axial);

                if (layout == null)
                {
                    return;
                }

                // How the sagittal axes map depends on the source orientation. With a coronal
                // source the axial slice comes from the sagittal Left plus the line's start Y, and
                // the line's X extent offset by the sagittal Top sets the axial height; otherwise
                // Top and Left swap roles.
                if (instance.m_FirstViewType == ImGearMprViewType.Coronal)
                {
                    setPageNumber = instance.SagittalController.Left + layout.StartPoint.Y;

                    // In both branches the sagittal page range becomes the axial width, with Right
                    // one past the last page.
                    instance.AxialController.Left = instance.SagittalController.MinimumPageNumber;
                    instance.AxialController.Right = instance.SagittalController.MaximumPageNumber + 1;
                    instance.AxialController.Top = instance.SagittalController.Top + layout.StartPoint.X;
                    instance.AxialController.Bottom = instance.SagittalController.Top + layout.EndPoint.X;

                    instance.AxialController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.SagittalController.Left);
                    instance.AxialController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.SagittalController.Right - 1);
                }
                else
                {
                    // Example: sagittal Top 10 and StartPoint.Y 30 give axial page 40, and
                    // sagittal rows Top to Bottom - 1 become the axial page range.
                    setPageNumber = instance.SagittalController.Top + layout.StartPoint.Y;

                    instance.AxialController.Left = instance.SagittalController.MinimumPageNumber;
                    instance.AxialController.Right = instance.SagittalController.MaximumPageNumber + 1;
                    instance.AxialController.Top = instance.SagittalController.Left + layout.StartPoint.X;
                    instance.AxialController.Bottom = instance.SagittalController.Left + layout.EndPoint.X;

                    instance.AxialController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.SagittalController.Top);
                    instance.AxialController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.SagittalController.Bottom - 1);
                }
            }

            // Commits the switch as in the coronal case; DisplayUpdate sets ActiveController to
            // the axial controller.
            if (instance.AxialController != null)
            {
                instance.m_CurrentViewType = ImGearMprViewType.Axial;
                instance.DisplayUpdate();

                if (instance.ActiveController != null)
                {
                    // Clamped into the axial controller's new page range before it is applied.
                    int finalSetPageNumber = Math.Min(Math.Max(setPageNumber, instance.ActiveController.MinimumPageNumber), instance.ActiveController.MaximumPageNumber);

                    if (instance.ActiveController.PageNumber != finalSetPageNumber)
                    {
                        instance.ActiveController.PageNumber = finalSetPageNumber;
                    }
                    else
                    {
                        instance.ActiveController.ProcessPageUpdate(finalSetPageNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the sagittal controller active in the same pattern. From axial or coronal the
        /// slice is the line's start X offset by that controller's Left, and that controller's
        /// columns Left to Right - 1 become the sagittal page range in every branch.
        /// </summary>
        private static void OnActiveControllerChangedSagittal(ImGearMprVisualizer instance)
        {
            int setPageNumber = 0;

            if (instance.m_FirstViewType == ImGearMprViewType.Sagittal)
            {
                instance.SagittalController.ClearToFirstPage();
                setPageNumber = instance.SagittalController.PageCount / 2;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Sagittal)
            {
                return;
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Axial)
            {
                ImGearMprLayout layout = instance.AxialController.GetCurrentLayoutByViewType(IGMprViewType.Sagittal);

                if (layout == null)
                {
                    return;
                }

                setPageNumber = instance.AxialController.Left + layout.StartPoint.X;

                // With a coronal source the axial page range becomes the sagittal width and the
                // line's Y extent its height; otherwise the line's Y extent becomes the width and
                // the page range the height.
                if (instance.m_FirstViewType == ImGearMprViewType.Coronal)
                {
                    instance.SagittalController.Left = instance.AxialController.MinimumPageNumber;
                    instance.SagittalController.Right = instance.AxialController.MaximumPageNumber + 1;
                    instance.SagittalController.Top = instance.AxialController.Top + layout.StartPoint.Y;
                    instance.SagittalController.Bottom = instance.AxialController.Top + layout.EndPoint.Y;

                    instance.SagittalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.AxialController.Left);
                    instance.SagittalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.AxialController.Right - 1);
                }
                else
                {
                    instance.SagittalController.Left = instance.AxialController.Top + layout.StartPoint.Y;
                    instance.SagittalController.Right = instance.AxialController.Top + layout.EndPoint.Y;
                    instance.SagittalController.Top = instance.AxialController.MinimumPageNumber;
                    instance.SagittalController.Bottom = instance.AxialController.MaximumPageNumber + 1;

                    instance.SagittalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.AxialController.Left);
                    instance.SagittalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.AxialController.Right - 1);
                }
            }
            else if (instance.m_CurrentViewType == ImGearMprViewType.Coronal)
            {
                ImGearMprLayout layout = instance.CoronalController.GetCurrentLayoutByViewType(IGMprViewType.Sagittal);

                if (layout == null)
                {
                    return;
                }

                setPageNumber = instance.CoronalController.Left + layout.StartPoint.X;

                // With an axial source the coronal page range becomes the sagittal width and the
                // line's Y extent its height; otherwise the two swap.
                if (instance.m_FirstViewType == ImGearMprViewType.Axial)
                {
                    instance.SagittalController.Left = instance.CoronalController.MinimumPageNumber;
                    instance.SagittalController.Right = instance.CoronalController.MaximumPageNumber + 1;
                    instance.SagittalController.Top = instance.CoronalController.Top + layout.StartPoint.Y;
                    instance.SagittalController.Bottom = instance.CoronalController.Top + layout.EndPoint.Y;

                    instance.SagittalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.CoronalController.Left);
                    instance.SagittalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.CoronalController.Right - 1);
                }
                else
                {
                    instance.SagittalController.Left = instance.CoronalController.Top + layout.StartPoint.Y;
                    instance.SagittalController.Right = instance.CoronalController.Top + layout.EndPoint.Y;
                    instance.SagittalController.Top = instance.CoronalController.MinimumPageNumber;
                    instance.SagittalController.Bottom = instance.CoronalController.MaximumPageNumber + 1;

                    instance.SagittalController.SetValue(ImGearMprController.MinimumPageNumberProperty, instance.CoronalController.Left);
                    instance.SagittalController.SetValue(ImGearMprController.MaximumPageNumberProperty, instance.CoronalController.Right - 1);
                }
            }

            // Commits the switch; DisplayUpdate sets ActiveController to the sagittal controller.
            if (instance.SagittalController != null)
            {
                instance.m_CurrentViewType = ImGearMprViewType.Sagittal;
                instance.DisplayUpdate();

                if (instance.ActiveController != null)
                {
                    // Clamped into the sagittal controller's new page range, for example 130 with
                    // range 0 to 127 gives 127.
                    int finalSetPageNumber = Math.Min(Math.Max(setPageNumber, instance.ActiveController.MinimumPageNumber), instance.ActiveController.MaximumPageNumber);

                    if (instance.ActiveController.PageNumber != finalSetPageNumber)
                    {
                        instance.ActiveController.PageNumber = finalSetPageNumber;
                    }
                    else
                    {
                        instance.ActiveController.ProcessPageUpdate(finalSetPageNumber);
                    }
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Any property change on the axial settings copies all four line brushes into the
        /// visualizer Settings, whichever property changed; sender is not read.
        /// </summary>
        private void AxialSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Settings.AxialLineBrush = this.AxialController.Settings.AxialLineBrush;
            this.Settings.CoronalLineBrush = this.AxialController.Settings.CoronalLineBrush;
            this.Settings.SagittalLineBrush = this.AxialController.Settings.SagittalLineBrush;
            this.Settings.ObliqueLineBrush = this.AxialController.Settings.ObliqueLineBrush;
        }
        /// <summary>
        /// Same mirroring for the coronal controller's settings.
        /// </summary>
        private void CoronalSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Settings.AxialLineBrush = this.CoronalController.Settings.AxialLineBrush;
            this.Settings.CoronalLineBrush = this.CoronalController.Settings.CoronalLineBrush;
            this.Settings.SagittalLineBrush = this.CoronalController.Settings.SagittalLineBrush;
            this.Settings.ObliqueLineBrush = this.CoronalController.Settings.ObliqueLineBrush;
        }
        /// <summary>
        /// Same mirroring for the sagittal controller's settings.
        /// </summary>
        private void SagittalSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Settings.AxialLineBrush = this.SagittalController.Settings.AxialLineBrush;
            this.Settings.CoronalLineBrush = this.SagittalController.Settings.CoronalLineBrush;
            this.Settings.SagittalLineBrush = this.SagittalController.Settings.SagittalLineBrush;
            this.Settings.ObliqueLineBrush = this.SagittalController.Settings.ObliqueLineBrush;
        }
        /// <summary>
        /// Only a press within 300 ms of the previous one switches; the handler calls the switch
        /// method directly, so it does not pass through the m_IsLoaded check in
        /// OnActiveControllerChanged.
        /// </summary>
        private void SagittalController_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.CheckDoubleClick())
            {
                ImGearMprVisualizer.OnActiveControllerChangedSagittal(this);
            }
        }
        private void CoronalController_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.CheckDoubleClick())
            {
                ImGearMprVisualizer.OnActiveControllerChangedCoronal(this);
            }
        }
        private void AxialController_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.CheckDoubleClick())
            {
                ImGearMprVisualizer.OnActiveControllerChangedAxial(this);
            }
        }

        /// <summary>
        /// Returns true when this press comes within 300 ms of the previous one, 300 itself
        /// included. The stamp is updated on every call, so presses at 0, 250 and 500 ms make the
        /// second and third return true, and a fourth at 900 ms returns false.
        /// </summary>
        private bool CheckDoubleClick()
        {
            DateTime lastTime = m_DoubleClickTimer;
            m_DoubleClickTimer = DateTime.UtcNow;

            if ((m_DoubleClickTimer - lastTime).TotalMilliseconds > 300)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Rebuilds the display links for m_CurrentViewType. It lowers m_IsLoaded so that its own
        /// ActiveController assignment does not start a plane switch, creates missing displays,
        /// clears every cross link, links only the current controller to the others and the oblique
        /// display, then raises m_IsLoaded and computes intersection views.
        /// </summary>
        private void DisplayUpdate()
        {
            m_IsLoaded = false;

            // In the designer nothing is built and m_IsLoaded stays false.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            ImGearPresentationPageDisplay display;

            // Displays are created only where none exists, so later calls reuse them; each gets a
            // constant black background with all color channels at 0.
            if (this.AxialController != null && this.AxialController.PageDisplay == null)
            {
                display = new ImGearPresentationPageDisplay();
                display.Background.Mode = ImGearBackgroundModes.Constant;
                display.Background.Color.Red = display.Background.Color.Green = display.Background.Color.Blue = 0;

                this.AxialController.SetValue(ImGearMprController.PageDisplayProperty, display);
            }
            if (this.CoronalController != null && this.CoronalController.PageDisplay == null)
            {
                display = new ImGearPresentationPageDisplay();
                display.Background.Mode = ImGearBackgroundModes.Constant;
                display.Background.Color.Red = display.Background.Color.Green = display.Background.Color.Blue = 0;

                this.CoronalController.SetValue(ImGearMprController.PageDisplayProperty, display);
            }
            if (this.SagittalController != null && this.SagittalController.PageDisplay == null)
            {
                display = new ImGearPresentationPageDisplay();
                display.Background.Mode = ImGearBackgroundModes.Constant;
                display.Background.Color.Red = display.Background.Color.Green = display.Background.Color.Blue = 0;

                this.SagittalController.SetValue(ImGearMprController.PageDisplayProperty, display);
            }
            // The oblique display belongs to the visualizer and is handed to whichever controller
            // is current.
            if (this.ObliqueDisplay == null)
            {
                display = new ImGearPresentationPageDisplay();
                display.Background.Mode = ImGearBackgroundModes.Constant;
                display.Background.Color.Red = display.Background.Color.Green = display.Background.Color.Blue = 0;

                this.SetValue(ImGearMprVisualizer.ObliqueDisplayProperty, display);
            }

            // All cross links and items are removed first so that, after the switch below, only
            // the current controller refers to the other displays.
            if (this.AxialController != null)
            {
                this.AxialController.SetValue(ImGearMprAxialController.CoronalDisplayProperty, null);
                this.AxialController.SetValue(ImGearMprAxialController.SagittalDisplayProperty, null);
                this.AxialController.SetValue(ImGearMprAxialController.ObliqueDisplayProperty, null);

                this.AxialController.ClearCoronalItems();
                this.AxialController.ClearSagittalItems();
                this.AxialController.ClearObliqueItems();
            }
            if (this.CoronalController != null)
            {
                this.CoronalController.SetValue(ImGearMprCoronalController.AxialDisplayProperty, null);
                this.CoronalController.SetValue(ImGearMprCoronalController.SagittalDisplayProperty, null);
                this.CoronalController.SetValue(ImGearMprCoronalController.ObliqueDisplayProperty, null);

                this.CoronalController.ClearAxialItems();
                this.CoronalController.ClearSagittalItems();
                this.CoronalController.ClearObliqueItems();
            }
            if (this.SagittalController != null)
            {
                this.SagittalController.SetValue(ImGearMprSagittalController.AxialDisplayProperty, null);
                this.SagittalController.SetValue(ImGearMprSagittalController.CoronalDisplayProperty, null);
                this.SagittalController.SetValue(ImGearMprSagittalController.ObliqueDisplayProperty, null);

                this.SagittalController.ClearAxialItems();
                this.SagittalController.ClearCoronalItems();
                this.SagittalController.ClearObliqueItems();
            }

            // The current controller receives the other controllers' displays and the oblique
            // display, subscribes its own and their items, and becomes ActiveController; with
            // m_IsLoaded false that assignment does not call back into a switch.
            switch (m_CurrentViewType)
            {
                case ImGearMprViewType.Axial:
                    if (this.CoronalController != null)
                    {
                        this.AxialController.SetValue(ImGearMprAxialController.CoronalDisplayProperty, this.CoronalController.PageDisplay);
                    }
                    if (this.SagittalController != null)
                    {
                        this.AxialController.SetValue(ImGearMprAxialController.SagittalDisplayProperty, this.SagittalController.PageDisplay);
                    }

                    this.AxialController.SetValue(ImGearMprAxialController.ObliqueDisplayProperty, this.ObliqueDisplay);

                    this.AxialController.SubscribeItems();
                    this.AxialController.SubscribeCoronalItems();
                    this.AxialController.SubscribeSagittalItems();
                    this.AxialController.SubscribeObliqueItems();
                    this.ActiveController = this.AxialController;
                    break;
                case ImGearMprViewType.Coronal:
                    if (this.AxialController != null)
                    {
                        this.CoronalController.SetValue(ImGearMprCoronalController.AxialDisplayProperty, this.AxialController.PageDisplay);
                    }
                    if (this.SagittalController != null)
                    {
                        this.CoronalController.SetValue(ImGearMprCoronalController.SagittalDisplayProperty, this.SagittalController.PageDisplay);
                    }

                    this.CoronalController.SetValue(ImGearMprCoronalController.ObliqueDisplayProperty, this.ObliqueDisplay);

                    this.CoronalController.SubscribeItems();
                    this.CoronalController.SubscribeAxialItems();
                    this.CoronalController.SubscribeSagittalItems();
                    this.CoronalController.SubscribeObliqueItems();
                    this.ActiveController = this.CoronalController;
                    break;
                case ImGearMprViewType.Sagittal:
                    if (this.AxialController != null)
                    {
                        this.SagittalController.SetValue(ImGearMprSagittalController.AxialDisplayProperty, this.AxialController.PageDisplay);
                    }
                    if (this.CoronalController != null)
                    {
                        this.SagittalController.SetValue(ImGearMprSagittalController.CoronalDisplayProperty, this.CoronalController.PageDisplay);
                    }

                    this.SagittalController.SetValue(ImGearMprSagittalController.ObliqueDisplayProperty, this.ObliqueDisplay);

                    this.SagittalController.SubscribeItems();
                    this.SagittalController.SubscribeAxialItems();
                    this.SagittalController.SubscribeCoronalItems();
                    this.SagittalController.SubscribeObliqueItems();
                    this.ActiveController = this.SagittalController;
                    break;
                // A view type other than the three planes leaves no active controller, so no
                // intersection views are computed.
                default:
                    this.ActiveController = null;
                    break;
            }

            // Raised before computing intersections so that later ActiveController changes are
            // again treated as plane switches.
            m_IsLoaded = true;

            if (this.ActiveController != null)
            {
                CalculateIntersectionViews(this.ActiveController);
            }
        }

        /// <summary>
        /// Asks the active controller for the intersection view of each of its current axial,
        /// coronal, sagittal and oblique layouts, in that order, passing true each time.
        /// </summary>
        private void CalculateIntersectionViews(ImGearMprController activeController)
        {
            ImGearMprLayout layout = activeController.GetCurrentLayoutByViewType(IGMprViewType.Axial);
            ImGearRasterPage axialPage = activeController.GetIntersectionView(layout, true);

            layout = activeController.GetCurrentLayoutByViewType(IGMprViewType.Coronal);
            ImGearRasterPage coronalPage = activeController.GetIntersectionView(layout, true);

            layout = activeController.GetCurrentLayoutByViewType(IGMprViewType.Sagittal);
            ImGearRasterPage sagittalPage = activeController.GetIntersectionView(layout, true);

            layout = activeController.GetCurrentLayoutByViewType(IGMprViewType.Oblique);
            activeController.GetIntersectionView(layout, true);
        }
        #endregion
    }
}
