/*
 * A WinForms user control that shows one DICOM page collection as four panes (axial, coronal,
 * sagittal, oblique) in a 2x2 grid above a track bar. Initialize hands the collection to three
 * per-axis controllers, each bound to its own page view, and records the acquisition orientation.
 * The Load handler then links the active controller to the other panes, passes it to RenderView
 * and sets the track bar range from that controller's Z1..Z2. Double-clicking a pane copies bounds
 * from the active controller into the clicked one with its axes swapped, makes it active, reruns
 * Load and moves the track bar. Track bar moves set the page on the active controller, mouse
 * events go to each pane's controller, and line colors in Settings are copied into all three
 * controllers.
 */
namespace ImageGear.Dicom.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using ImageGear.Core;
    using ImageGear.Formats.DICOM;
    using ImageGear.Windows.Forms;

    /// <summary>
    /// Internal selector passed to GetDisplayArea and carried in SettingsChangedArgs.Line;
    /// RenderView walks its four members in declaration order.
    /// </summary>
    internal enum IGMprViewType
    {
        Axial,
        Coronal,
        Sagittal,
        Oblique
    }
    /// <summary>
    /// Bit flags: Both is 3, the OR of Horizontal (1) and Vertical (2), so a mask test against Both
    /// matches either direction.
    /// </summary>
    [Flags]
    internal enum IGMprLineResizeMode
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = Vertical | Horizontal
    }

    /// <summary>
    /// Initialize must be called before the control's Load event fires, or Load throws outside
    /// design mode.
    /// </summary>
    public class ImGearMprVisualizer : UserControl
    {
        /// <summary>
        /// Orientation of the controller that currently drives the track bar and receives the
        /// others' views; each double-click handler that does not return early changes it.
        /// </summary>
        private ImGearMprViewType currentViewType;
        /// <summary>
        /// Orientation the collection was acquired in; set only in Initialize and used to pick the
        /// axis mapping when switching panes.
        /// </summary>
        private ImGearMprViewType currentMprType;
        private ImageGear.Windows.Forms.ImGearPageView axialView;
        private ImageGear.Windows.Forms.ImGearPageView coronalView;
        private ImageGear.Windows.Forms.ImGearPageView sagittalView;
        private ImageGear.Windows.Forms.ImGearPageView obliqueView;
        private TrackBar trackBar;
        private ToolTip toolTip;
        private Label lblAxialNotes;
        private Label lblCoronalNotes;
        private Label lblSagittalNotes;
        private Label lblObliqueNotes;
        /// <summary>
        /// Both fonts are created once per control, shared by the labels, and released in Dispose
        /// because no container owns them.
        /// </summary>
        private Font bold8Font = new Font(string.Empty, 8);
        private Font italic8Font = new Font(string.Empty, 8, FontStyle.Italic);
        /// <summary>
        /// Set at the end of Initialize; Load refuses to run without it.
        /// </summary>
        private bool isInitialized;
        private IContainer components;
        private ImGearMprAxialController axialController;
        private ImGearMprCoronalController coronalController;
        private ImGearMprSagittalController sagittalController;

        public ImGearMprVisualizer()
        {
            // Must run first: the controllers below are built from the page view fields that
            // InitializeComponent creates.
            this.InitializeComponent();
            this.axialController = new ImGearMprAxialController(this.axialView);
            this.coronalController = new ImGearMprCoronalController(this.coronalView);
            this.sagittalController = new ImGearMprSagittalController(this.sagittalView);
            this.Settings = new ImGearMprSettings();
            // Every color change on the control-level Settings is copied into the three
            // controllers by axialSettings_SettingsChanged.
            this.Settings.SettingsChanged += new ImGearMprSettings.SettingsChangedHandler(this.axialSettings_SettingsChanged);
            this.toolTip.SetToolTip(this.trackBar, "Page 0 is the top, last page is the bottom");
        }

        public ImGearMprAxialController AxialController
        {
            get { return this.axialController; }
            private set { this.axialController = value; }
        }

        public ImGearMprCoronalController CoronalController
        {
            get { return this.coronalController; }
            private set { this.coronalController = value; }
        }

        public ImGearMprSagittalController SagittalController
        {
            get { return this.sagittalController; }
            private set { this.sagittalController = value; }
        }

        public ImageGear.Windows.Forms.ImGearPageView ObliqueView
        {
            get { return this.obliqueView; }
        }

        public ImGearMprSettings Settings { get; private set; }

        /// <summary>
        /// Gives all three controllers the same pages and the same acquisition orientation, and
        /// resets the active view to that orientation. The label of the acquired orientation gets
        /// the italic font and the other two get bold8Font. For Oblique, or any value without a
        /// case, the label fonts are left unchanged. The null check runs before any state changes,
        /// so a null argument leaves the control uninitialized.
        /// </summary>
        public void Initialize(ImGearDocumentPageArray pageCollection, ImGearMprViewType collectionViewType)
        {
            if (pageCollection == null)
                throw new ArgumentNullException("pageCollection");
            this.currentMprType = collectionViewType;
            this.currentViewType = collectionViewType;
            this.axialController.SetPages(pageCollection, this.currentViewType);
            this.coronalController.SetPages(pageCollection, this.currentViewType);
            this.sagittalController.SetPages(pageCollection, this.currentViewType);
            switch (this.currentMprType)
            {
                case ImGearMprViewType.Axial:
                    this.lblAxialNotes.Font = this.italic8Font;
                    this.lblCoronalNotes.Font = this.bold8Font;
                    this.lblSagittalNotes.Font = this.bold8Font;
                    break;
                case ImGearMprViewType.Coronal:
                    this.lblAxialNotes.Font = this.bold8Font;
                    this.lblCoronalNotes.Font = this.italic8Font;
                    this.lblSagittalNotes.Font = this.bold8Font;
                    break;
                case ImGearMprViewType.Sagittal:
                    this.lblAxialNotes.Font = this.bold8Font;
                    this.lblCoronalNotes.Font = this.bold8Font;
                    this.lblSagittalNotes.Font = this.italic8Font;
                    break;
            }
            this.isInitialized = true;
        }

        /// <summary>
        /// Paints a view's background black by zeroing its RGB channels; a view whose Display is
        /// still null is skipped instead of throwing.
        /// </summary>
        private static void CreateBlackBackground(ImGearPageView view)
        {
            if (view.Display != null)
            {
                view.Display.Background.Color.Red = 0;
                view.Display.Background.Color.Green = 0;
                view.Display.Background.Color.Blue = 0;
            }
        }

        /// <summary>
        /// Color.FromArgb with three channels yields a fully opaque color, so alpha is always 255.
        /// </summary>
        private static Color RGBQuadToColor(ImGearRGBQuad quad)
        {
            return Color.FromArgb(quad.Red, quad.Green, quad.Blue);
        }

        /// <summary>
        /// Runs both as the Load event and directly from the double-click handlers with e null; the
        /// null argument selects the track bar start value below.
        /// </summary>
        private void ImGearMprVisualizer_Load(object sender, EventArgs e)
        {
            // In the designer there are no pages, so the handler stops before the initialization
            // check.
            if (this.Site != null)
            {
                if (this.Site.DesignMode)
                    return;
            }
            if (!this.isInitialized)
                throw new InvalidOperationException("Initialize() method must be called before showing window");
            this.lblAxialNotes.ForeColor = RGBQuadToColor(this.Settings.AxialLineColor);
            this.lblCoronalNotes.ForeColor = RGBQuadToColor(this.Settings.CoronalLineColor);
            this.lblSagittalNotes.ForeColor = RGBQuadToColor(this.Settings.SagittalLineColor);
            this.lblObliqueNotes.ForeColor = RGBQuadToColor(this.Settings.ObliqueLineColor);
            // All nine link lists are emptied on every call, so only the currently active
            // controller ends up linked to the other panes after a switch.
            this.axialController.CoronalViews.Clear();
            this.axialController.SagittalViews.Clear();
            this.axialController.ObliqueViews.Clear();
            this.coronalController.AxialViews.Clear();
            this.coronalController.SagittalViews.Clear();
            this.coronalController.ObliqueViews.Clear();
            this.sagittalController.AxialViews.Clear();
            this.sagittalController.CoronalViews.Clear();
            this.sagittalController.ObliqueViews.Clear();
            ImGearMprController pageController;
            // The active controller receives the three other panes as linked views; Oblique has no
            // case, so pageController stays null.
            switch (this.currentViewType)
            {
                case ImGearMprViewType.Axial:
                    this.axialController.CoronalViews.Add(this.coronalView);
                    this.axialController.SagittalViews.Add(this.sagittalView);
                    this.axialController.ObliqueViews.Add(this.obliqueView);
                    pageController = this.axialController;
                    break;
                case ImGearMprViewType.Coronal:
                    this.coronalController.AxialViews.Add(this.axialView);
                    this.coronalController.SagittalViews.Add(this.sagittalView);
                    this.coronalController.ObliqueViews.Add(this.obliqueView);
                    pageController = this.coronalController;
                    break;
                case ImGearMprViewType.Sagittal:
                    this.sagittalController.AxialViews.Add(this.axialView);
                    this.sagittalController.CoronalViews.Add(this.coronalView);
                    this.sagittalController.ObliqueViews.Add(this.obliqueView);
                    pageController = this.sagittalController;
                    break;
                default:
                    pageController = null;
                    break;
            }
            // With no active controller (Oblique), rendering and the track bar range are skipped,
            // but the backgrounds are still painted.
            if (pageController != null)
            {
                this.RenderView(pageController);
                // The track bar range is Z1 to Z2 - 1, so Z2 is exclusive: Z1 = 0 and Z2 = 120
                // give 0..119.
                this.trackBar.Minimum = pageController.Z1;
                this.trackBar.Maximum = pageController.Z2 - 1;
                // For the real Load event the slider starts at (Maximum - Minimum) / 2, e.g. 119 /
                // 2 = 59 for 0..119. Called with null it starts at Minimum, and the double-click
                // handler then sets the target page.
                this.trackBar.Value = (e != null) ? (this.trackBar.Maximum - this.trackBar.Minimum) / 2 : this.trackBar.Minimum;
            }
            // Reapplied on every call, because a view's Display may have been null the previous
            // time.
            ImGearMprVisualizer.CreateBlackBackground(this.axialView);
            ImGearMprVisualizer.CreateBlackBackground(this.coronalView);
            ImGearMprVisualizer.CreateBlackBackground(this.sagittalView);
            ImGearMprVisualizer.CreateBlackBackground(this.obliqueView);
        }

        /// <summary>
        /// For each of the four view types, asks the controller for that pane's display area and
        /// then for a rendered page of that area.
        /// </summary>
        private void RenderView(ImGearMprController pageController)
        {
            foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
            {
                ImGearRectangle displayArea = pageController.GetDisplayArea(viewType);
                ImGearRasterPage renderedPage = pageController.GetRenderedPage(displayArea, true);
            }
        }

        /// <summary>
        /// Lays out a 2x2 grid with a 2-pixel gap, with a 13-pixel label above each pane. The
        /// height leaves room for the track bar and the two label rows (26). At the default 302x370
        /// with a 42-pixel track bar: width = 300 / 2 = 150 and height = (370 - 2 - 42 - 26) / 2 =
        /// 150.
        /// </summary>
        private void ImGearMprVisualizer_Resize(object sender, EventArgs e)
        {
            int width = (this.Size.Width - 2) / 2;
            int heigth = (this.Size.Height - 2 - this.trackBar.Height - 26) / 2;

            // axial
            this.lblAxialNotes.Width = width;
            this.axialView.Width = width;
            this.axialView.Height = heigth;
            // The axial label keeps its designer location (0, 0); only its width follows the
            // resize.
            this.axialView.Location = new Point(0, 0 + 13);

            // coronal
            this.lblCoronalNotes.Width = width;
            this.lblCoronalNotes.Location = new Point(width + 2, 0);
            this.coronalView.Width = width;
            this.coronalView.Height = heigth;
            this.coronalView.Location = new Point(width + 2, 0 + 13);

            // sagittal
            this.lblSagittalNotes.Width = width;
            // The bottom row starts one pane height plus the 2-pixel gap below the top row. With
            // height 150 its labels sit at y = 165 and its views at y = 178.
            this.lblSagittalNotes.Location = new Point(0, heigth + 2 + 13);
            this.sagittalView.Width = width;
            this.sagittalView.Height = heigth;
            this.sagittalView.Location = new Point(0, heigth + 2 + 26);

            // oblique
            this.lblObliqueNotes.Width = width;
            this.lblObliqueNotes.Location = new Point(width + 2, heigth + 2 + 13);
            this.obliqueView.Width = width;
            this.obliqueView.Height = heigth;
            this.obliqueView.Location = new Point(width + 2, heigth + 2 + 26);
        }

        /// <summary>
        /// If the collection was acquired axially, this recenters the oblique line and goes to the
        /// middle page, whatever view is active. Otherwise the axial controller's bounds are
        /// derived from the active coronal or sagittal controller. When the axial view is already
        /// active, or the oblique view is, the handler returns without changing anything.
        /// </summary>
        private void axialView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int newPageValue = 0;
            if (this.currentMprType == ImGearMprViewType.Axial)
            {
                this.axialController.ConfigureObliqueLine();
                newPageValue = this.axialController.PageCount / 2;
            }
            else if (this.currentViewType == ImGearMprViewType.Coronal)
            {
                ImGearRectangle coronalAxialPage = this.coronalController.GetDisplayArea(IGMprViewType.Axial);
                // The slice index is the coronal Top plus the axial area's start Y; e.g. Top 40
                // and start Y 25 give page 65.
                newPageValue = this.coronalController.Top + coronalAxialPage.StartPoint.Y;
                this.axialController.Left = this.coronalController.Left + coronalAxialPage.StartPoint.X;
                this.axialController.Right = this.coronalController.Left + coronalAxialPage.EndPoint.X;
                this.axialController.Top = this.coronalController.Z1;
                this.axialController.Bottom = this.coronalController.Z2;
                // The coronal Top..Bottom range becomes the axial Z range, and the coronal Z range
                // becomes the axial Top..Bottom.
                this.axialController.Z1 = this.coronalController.Top;
                this.axialController.Z2 = this.coronalController.Bottom;
            }
            else if (this.currentViewType == ImGearMprViewType.Sagittal)
            {
                ImGearRectangle sagittalAxialPage = this.sagittalController.GetDisplayArea(IGMprViewType.Axial);
                // Which sagittal bound supplies the page and the axial Top/Bottom depends on the
                // acquisition orientation: Left with X for coronal data, Top with Y otherwise.
                if (this.currentMprType == ImGearMprViewType.Coronal)
                {
                    newPageValue = this.sagittalController.Left + sagittalAxialPage.StartPoint.X;
                    this.axialController.Left = this.sagittalController.Z1;
                    this.axialController.Right = this.sagittalController.Z2;
                    this.axialController.Top = this.sagittalController.Top + sagittalAxialPage.StartPoint.Y;
                    this.axialController.Bottom = this.sagittalController.Top + sagittalAxialPage.EndPoint.Y;
                    this.axialController.Z1 = this.sagittalController.Left;
                    this.axialController.Z2 = this.sagittalController.Right;
                }
                else
                {
                    newPageValue = this.sagittalController.Top + sagittalAxialPage.StartPoint.Y;
                    this.axialController.Left = this.sagittalController.Z1;
                    this.axialController.Right = this.sagittalController.Z2;
                    this.axialController.Top = this.sagittalController.Left + sagittalAxialPage.StartPoint.X;
                    this.axialController.Bottom = this.sagittalController.Left + sagittalAxialPage.EndPoint.X;
                    this.axialController.Z1 = this.sagittalController.Top;
                    this.axialController.Z2 = this.sagittalController.Bottom;
                }
            }
            else
            {
                // Reached when the axial view is already active, or the oblique view is, and the
                // data was not acquired axially.
                return;
            }

            this.currentViewType = ImGearMprViewType.Axial;
            // Load must run before the track bar is set, because it rebuilds Minimum and Maximum
            // from the new controller's Z1..Z2; the null argument makes it start at Minimum.
            this.ImGearMprVisualizer_Load(sender, null);
            // TrackBar throws ArgumentOutOfRangeException if newPageValue falls outside the range
            // Load has just set.
            this.trackBar.Value = newPageValue;
            this.Invalidate();
        }

        /// <summary>
        /// Same pattern as the axial handler with the coronal controller as the target: for coronal
        /// data it recenters the oblique line, and otherwise it maps bounds from the active axial
        /// or sagittal controller.
        /// </summary>
        private void coronalView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int newPageValue = 0;
            if (this.currentMprType == ImGearMprViewType.Coronal)
            {
                this.coronalController.ConfigureObliqueLine();
                newPageValue = this.coronalController.PageCount / 2;
            }
            else if (this.currentViewType == ImGearMprViewType.Axial)
            {
                ImGearRectangle axialCoronalPage = this.axialController.GetDisplayArea(IGMprViewType.Coronal);
                // The page is the axial Top plus the coronal area's start Y; the axial Z range
                // becomes the coronal Top..Bottom.
                newPageValue = this.axialController.Top + axialCoronalPage.StartPoint.Y;
                this.coronalController.Left = this.axialController.Left + axialCoronalPage.StartPoint.X;
                this.coronalController.Right = this.axialController.Left + axialCoronalPage.EndPoint.X;
                this.coronalController.Top = this.axialController.Z1;
                this.coronalController.Bottom = this.axialController.Z2;
                this.coronalController.Z1 = this.axialController.Top;
                this.coronalController.Z2 = this.axialController.Bottom;
            }
            else if (this.currentViewType == ImGearMprViewType.Sagittal)
            {
                ImGearRectangle sagittalCoronalPage = this.sagittalController.GetDisplayArea(IGMprViewType.Coronal);
                // From sagittal, the page comes from the sagittal Left plus start X, and the
                // sagittal Left..Right becomes the coronal Z range.
                newPageValue = this.sagittalController.Left + sagittalCoronalPage.StartPoint.X;
                this.coronalController.Left = this.sagittalController.Z1;
                this.coronalController.Right = this.sagittalController.Z2;
                this.coronalController.Top = this.sagittalController.Top + sagittalCoronalPage.StartPoint.Y;
                this.coronalController.Bottom = this.sagittalController.Top + sagittalCoronalPage.EndPoint.Y;
                this.coronalController.Z1 = this.sagittalController.Left;
                this.coronalController.Z2 = this.sagittalController.Right;
            }
            else
            {
                return;
            }

            this.currentViewType = ImGearMprViewType.Coronal;
            this.ImGearMprVisualizer_Load(sender, null);
            // Clamped into the new range: with 0..119, a target of 130 becomes 119 and -5 becomes
            // 0.
            this.trackBar.Value = Math.Min(Math.Max(newPageValue, this.trackBar.Minimum), this.trackBar.Maximum);
            this.Invalidate();
        }

        /// <summary>
        /// Same pattern with the sagittal controller as the target. From the axial or coronal
        /// controller, the source's Left plus the area's start X gives the page, and its
        /// Left..Right becomes the sagittal Z range.
        /// </summary>
        private void sagittalView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int newPageValue = 0;
            if (this.currentMprType == ImGearMprViewType.Sagittal)
            {
                this.sagittalController.ConfigureObliqueLine();
                newPageValue = this.sagittalController.PageCount / 2;
            }
            else if (this.currentViewType == ImGearMprViewType.Axial)
            {
                ImGearRectangle axialSagittalPage = this.axialController.GetDisplayArea(IGMprViewType.Sagittal);
                newPageValue = this.axialController.Left + axialSagittalPage.StartPoint.X;
                // For coronal data the source's Z range becomes the sagittal Left..Right.
                // Otherwise the source's Top plus the area's Y span supplies Left..Right, and its
                // Z range becomes Top..Bottom.
                if (this.currentMprType == ImGearMprViewType.Coronal)
                {
                    this.sagittalController.Left = this.axialController.Z1;
                    this.sagittalController.Right = this.axialController.Z2;
                    this.sagittalController.Top = this.axialController.Top + axialSagittalPage.StartPoint.Y;
                    this.sagittalController.Bottom = this.axialController.Top + axialSagittalPage.EndPoint.Y;
                    this.sagittalController.Z1 = this.axialController.Left;
                    this.sagittalController.Z2 = this.axialController.Right;
                }
                else
                {
                    this.sagittalController.Left = this.axialController.Top + axialSagittalPage.StartPoint.Y;
                    this.sagittalController.Right = this.axialController.Top + axialSagittalPage.EndPoint.Y;
                    this.sagittalController.Top = this.axialController.Z1;
                    this.sagittalController.Bottom = this.axialController.Z2;
                    this.sagittalController.Z1 = this.axialController.Left;
                    this.sagittalController.Z2 = this.axialController.Right;
                }
            }
            else if (this.currentViewType == ImGearMprViewType.Coronal)
            {
                ImGearRectangle coronalSagittalPage = this.coronalController.GetDisplayArea(IGMprViewType.Sagittal);
                newPageValue = this.coronalController.Left + coronalSagittalPage.StartPoint.X;
                // Same split as from the axial view, keyed on axial rather than coronal
                // acquisition.
                if (this.currentMprType == ImGearMprViewType.Axial)
                {
                    this.sagittalController.Left = this.coronalController.Z1;
                    this.sagittalController.Right = this.coronalController.Z2;
                    this.sagittalController.Top = this.coronalController.Top + coronalSagittalPage.StartPoint.Y;
                    this.sagittalController.Bottom = this.coronalController.Top + coronalSagittalPage.EndPoint.Y;
                    this.sagittalController.Z1 = this.coronalController.Left;
                    this.sagittalController.Z2 = this.coronalController.Right;
                }
                else
                {
                    this.sagittalController.Left = this.coronalController.Top + coronalSagittalPage.StartPoint.Y;
                    this.sagittalController.Right = this.coronalController.Top + coronalSagittalPage.EndPoint.Y;
                    this.sagittalController.Top = this.coronalController.Z1;
                    this.sagittalController.Bottom = this.coronalController.Z2;
                    this.sagittalController.Z1 = this.coronalController.Left;
                    this.sagittalController.Z2 = this.coronalController.Right;
                }
            }
            else
            {
                return;
            }

            this.currentViewType = ImGearMprViewType.Sagittal;
            this.ImGearMprVisualizer_Load(sender, null);
            // Not clamped here, so a value outside the new range makes TrackBar throw.
            this.trackBar.Value = newPageValue;
            this.Invalidate();
        }

        /// <summary>
        /// Sends the slider value to the active controller as its page number; Oblique falls to the
        /// default and drives the axial controller.
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            switch (this.currentViewType)
            {
                case ImGearMprViewType.Coronal:
                    {
                        this.coronalController.PageNumber = this.trackBar.Value;
                        return;
                    }
                case ImGearMprViewType.Sagittal:
                    {
                        this.sagittalController.PageNumber = this.trackBar.Value;
                        return;
                    }
                default:
                    {
                        this.axialController.PageNumber = this.trackBar.Value;
                        return;
                    }
            }
        }

        /// <summary>
        /// Each pane forwards its mouse events to its own controller; the oblique pane has no mouse
        /// handlers wired.
        /// </summary>
        private void axialView_MouseDown(object sender, MouseEventArgs e)
        {
            this.axialController.MouseDown(sender, e);
        }

        private void axialView_MouseUp(object sender, MouseEventArgs e)
        {
            this.axialController.MouseUp(sender, e);
        }

        private void axialView_MouseMove(object sender, MouseEventArgs e)
        {
            this.axialController.MouseMove(sender, e);
        }

        private void coronalView_MouseDown(object sender, MouseEventArgs e)
        {
            this.coronalController.MouseDown(sender, e);
        }

        private void coronalView_MouseUp(object sender, MouseEventArgs e)
        {
            this.coronalController.MouseUp(sender, e);
        }

        private void coronalView_MouseMove(object sender, MouseEventArgs e)
        {
            this.coronalController.MouseMove(sender, e);
        }

        private void sagittalView_MouseDown(object sender, MouseEventArgs e)
        {
            this.sagittalController.MouseDown(sender, e);
        }

        private void sagittalView_MouseUp(object sender, MouseEventArgs e)
        {
            this.sagittalController.MouseUp(sender, e);
        }

        private void sagittalView_MouseMove(object sender, MouseEventArgs e)
        {
            this.sagittalController.MouseMove(sender, e);
        }

        /// <summary>
        /// Copies the one changed line color from the control's Settings into every controller's
        /// Settings, so all three panes draw that line the same way. Oblique, or any unlisted value
        /// of Line, takes the default branch.
        /// </summary>
        private void axialSettings_SettingsChanged(object sender, ImGearMprSettings.SettingsChangedArgs e)
        {
            switch (e.Line)
            {
                case IGMprViewType.Axial:
                    this.axialController.Settings.AxialLineColor = this.Settings.AxialLineColor;
                    this.coronalController.Settings.AxialLineColor = this.Settings.AxialLineColor;
                    this.sagittalController.Settings.AxialLineColor = this.Settings.AxialLineColor;
                    break;
                case IGMprViewType.Coronal:
                    this.axialController.Settings.CoronalLineColor = this.Settings.CoronalLineColor;
                    this.coronalController.Settings.CoronalLineColor = this.Settings.CoronalLineColor;
                    this.sagittalController.Settings.CoronalLineColor = this.Settings.CoronalLineColor;
                    break;
                case IGMprViewType.Sagittal:
                    this.axialController.Settings.SagittalLineColor = this.Settings.SagittalLineColor;
                    this.coronalController.Settings.SagittalLineColor = this.Settings.SagittalLineColor;
                    this.sagittalController.Settings.SagittalLineColor = this.Settings.SagittalLineColor;
                    break;
                default:
                    this.axialController.Settings.ObliqueLineColor = this.Settings.ObliqueLineColor;
                    this.coronalController.Settings.ObliqueLineColor = this.Settings.ObliqueLineColor;
                    this.sagittalController.Settings.ObliqueLineColor = this.Settings.ObliqueLineColor;
                    break;
            }
        }

        #region Dispose
        /// <summary>
        /// Besides the designer container, this releases the two fonts created in the field
        /// initializers, since no container owns them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                this.bold8Font.Dispose();
                this.italic8Font.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.axialView = new ImageGear.Windows.Forms.ImGearPageView();
            this.coronalView = new ImageGear.Windows.Forms.ImGearPageView();
            this.sagittalView = new ImageGear.Windows.Forms.ImGearPageView();
            this.obliqueView = new ImageGear.Windows.Forms.ImGearPageView();
            this.trackBar = new TrackBar();
            this.toolTip = new ToolTip(this.components);
            this.lblAxialNotes = new Label();
            this.lblCoronalNotes = new Label();
            this.lblSagittalNotes = new Label();
            this.lblObliqueNotes = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // imGearAxialView
            // 
            this.axialView.BindArrowKeyScrolling = false;
            this.axialView.BorderStyle = BorderStyle.FixedSingle;
            this.axialView.Display = null;
            this.axialView.HorizontalArrowIncerment = 1;
            this.axialView.Location = new System.Drawing.Point(0, 13 + 0);
            this.axialView.Name = "imGearAxialView";
            this.axialView.NotifyPageDown = null;
            this.axialView.NotifyPageUp = null;
            this.axialView.Page = null;
            this.axialView.Size = new System.Drawing.Size(150, 150);
            this.axialView.TabIndex = 0;
            this.axialView.VerticalArrowIncerment = 1;
            this.axialView.MouseDoubleClick += new MouseEventHandler(this.axialView_MouseDoubleClick);
            this.axialView.MouseDown += new MouseEventHandler(this.axialView_MouseDown);
            this.axialView.MouseMove += new MouseEventHandler(this.axialView_MouseMove);
            this.axialView.MouseUp += new MouseEventHandler(this.axialView_MouseUp);
            // 
            // imGearCoronalView
            // 
            this.coronalView.BindArrowKeyScrolling = false;
            this.coronalView.BorderStyle = BorderStyle.FixedSingle;
            this.coronalView.Display = null;
            this.coronalView.HorizontalArrowIncerment = 1;
            this.coronalView.Location = new System.Drawing.Point(152, 13 + 0);
            this.coronalView.Name = "imGearCoronalView";
            this.coronalView.NotifyPageDown = null;
            this.coronalView.NotifyPageUp = null;
            this.coronalView.Page = null;
            this.coronalView.Size = new System.Drawing.Size(150, 150);
            this.coronalView.TabIndex = 1;
            this.coronalView.VerticalArrowIncerment = 1;
            this.coronalView.MouseDoubleClick += new MouseEventHandler(this.coronalView_MouseDoubleClick);
            this.coronalView.MouseDown += new MouseEventHandler(this.coronalView_MouseDown);
            this.coronalView.MouseMove += new MouseEventHandler(this.coronalView_MouseMove);
            this.coronalView.MouseUp += new MouseEventHandler(this.coronalView_MouseUp);
            // 
            // imGearSagittalView
            // 
            this.sagittalView.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom);
            this.sagittalView.BindArrowKeyScrolling = false;
            this.sagittalView.BorderStyle = BorderStyle.FixedSingle;
            this.sagittalView.Display = null;
            this.sagittalView.HorizontalArrowIncerment = 1;
            this.sagittalView.Location = new System.Drawing.Point(0, 176);
            this.sagittalView.Name = "ignearSagittalView";
            this.sagittalView.NotifyPageDown = null;
            this.sagittalView.NotifyPageUp = null;
            this.sagittalView.Page = null;
            this.sagittalView.Size = new System.Drawing.Size(150, 150);
            this.sagittalView.TabIndex = 2;
            this.sagittalView.VerticalArrowIncerment = 1;
            this.sagittalView.MouseDoubleClick += new MouseEventHandler(this.sagittalView_MouseDoubleClick);
            this.sagittalView.MouseDown += new MouseEventHandler(this.sagittalView_MouseDown);
            this.sagittalView.MouseMove += new MouseEventHandler(this.sagittalView_MouseMove);
            this.sagittalView.MouseUp += new MouseEventHandler(this.sagittalView_MouseUp);
            // 
            // imGearOhliqueView
            // 
            this.obliqueView.Anchor = (AnchorStyles)(AnchorStyles.Right | AnchorStyles.Bottom);
            this.obliqueView.BindArrowKeyScrolling = false;
            this.obliqueView.BorderStyle = BorderStyle.FixedSingle;
            this.obliqueView.Display = null;
            this.obliqueView.HorizontalArrowIncerment = 1;
            this.obliqueView.Location = new System.Drawing.Point(152, 176);
            this.obliqueView.Name = "imGearOhliqueView";
            this.obliqueView.NotifyPageDown = null;
            this.obliqueView.NotifyPageUp = null;
            this.obliqueView.Page = null;
            this.obliqueView.Size = new System.Drawing.Size(150, 150);
            this.obliqueView.TabIndex = 3;
            this.obliqueView.VerticalArrowIncerment = 1;
            // 
            // trackBar
            // 
            this.trackBar.Anchor = (AnchorStyles)(AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left);
            this.trackBar.Location = new System.Drawing.Point(0, 328);
            this.trackBar.Name = "trackBar";
            this.trackBar.Size = new System.Drawing.Size(302, 42);
            this.trackBar.TabIndex = 4;
            this.trackBar.TickStyle = TickStyle.TopLeft;
            this.trackBar.ValueChanged += new EventHandler(this.trackBar_ValueChanged);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.ReshowDelay = 100;
            // 
            // lblAxialNotes
            // 
            this.lblAxialNotes.BackColor = Color.Black;
            this.lblAxialNotes.ForeColor = Color.Lime;
            this.lblAxialNotes.Location = new System.Drawing.Point(0, 0);
            this.lblAxialNotes.Name = "lblAxialNotes";
            this.lblAxialNotes.Size = new System.Drawing.Size(150, 13);
            this.lblAxialNotes.TabIndex = 5;
            this.lblAxialNotes.Text = "Axial";
            this.lblAxialNotes.Font = this.bold8Font;
            // 
            // lblCoronalNotes
            // 
            this.lblCoronalNotes.BackColor = Color.Black;
            this.lblCoronalNotes.ForeColor = Color.Red;
            this.lblCoronalNotes.Location = new System.Drawing.Point(152, 0);
            this.lblCoronalNotes.Name = "lblCoronalNotes";
            this.lblCoronalNotes.Size = new System.Drawing.Size(150, 13);
            this.lblCoronalNotes.TabIndex = 6;
            this.lblCoronalNotes.Text = "Coronal";
            this.lblCoronalNotes.Font = this.bold8Font;
            // 
            // lblSagittalNotes
            // 
            this.lblSagittalNotes.BackColor = Color.Black;
            this.lblSagittalNotes.ForeColor = Color.Cyan;
            this.lblSagittalNotes.Location = new System.Drawing.Point(0, 165);
            this.lblSagittalNotes.Name = "lblSagittalNotes";
            this.lblSagittalNotes.Size = new System.Drawing.Size(150, 13);
            this.lblSagittalNotes.TabIndex = 7;
            this.lblSagittalNotes.Text = "Sagittal";
            this.lblSagittalNotes.Font = this.bold8Font;
            // 
            // lblOliqueNotes
            // 
            this.lblObliqueNotes.BackColor = Color.Black;
            this.lblObliqueNotes.ForeColor = Color.Yellow;
            this.lblObliqueNotes.Location = new System.Drawing.Point(152, 165);
            this.lblObliqueNotes.Name = "lblOliqueNotes";
            this.lblObliqueNotes.Size = new System.Drawing.Size(150, 13);
            this.lblObliqueNotes.TabIndex = 8;
            this.lblObliqueNotes.Text = "Oblique";
            this.lblObliqueNotes.Font = this.bold8Font;
            // 
            // IGMprVisualizer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lblObliqueNotes);
            this.Controls.Add(this.lblSagittalNotes);
            this.Controls.Add(this.lblCoronalNotes);
            this.Controls.Add(this.lblAxialNotes);
            this.Controls.Add(this.trackBar);
            this.Controls.Add(this.obliqueView);
            this.Controls.Add(this.sagittalView);
            this.Controls.Add(this.coronalView);
            this.Controls.Add(this.axialView);
            this.MinimumSize = new System.Drawing.Size(302, 370);
            this.Name = "IGMprVisualizer";
            this.Size = new System.Drawing.Size(302, 370);
            this.Load += new EventHandler(this.ImGearMprVisualizer_Load);
            this.Resize += new EventHandler(this.ImGearMprVisualizer_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
