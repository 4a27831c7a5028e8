using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;

namespace A
{
    /// <summary>
    /// Holds the state needed while a mark is drawn: view, host, page, destination area and
    /// resolution, background, and the color mode.
    /// </summary>
    internal class MB
    {
        private ImGearARTAspectKind mAspectKind;

        private IImGearResolution mDestinationResolution;

        private ImGearRasterPage mPage;

        private IImGearRectangle mDestinationRectangle;

        public Q Context;

        public IImGearScrollableView View;

        public HAB Host;

        private IImGearRGBQuad mDisplayBackground;

        public enum ColorModes
        {
            Normal = 0,

            White = 1
        };

        /// <summary>What the marks are drawn for.</summary>
        public enum DrawMode
        {
            Screen = 0,

            Print = 1,

            Burn = 2
        };

        /// <summary>What the marks are drawn for: the screen unless set otherwise.</summary>
        public MB.DrawMode Target = MB.DrawMode.Screen;

        /// <summary>How the marks draw their contents: through their own offscreen bitmap unless set otherwise.</summary>
        public DrawContentsMode DrawContentsMode = DrawContentsMode.Normal;

        public MB.ColorModes Mode;

        public bool IsActive = false;

        /// <summary>
        /// A value of -1 is the default that the shorter constructor passes on.
        /// </summary>
        private int mPosition = -1;

        /// <summary>
        /// Chains to the full constructor with position -1.
        /// </summary>
        public MB(IImGearScrollableView view, HAB host, Q context) : this(view, host, context, -1)
        {
        }

        public MB(IImGearScrollableView view, HAB host, Q context, int position)
        {
            this.View = view;

            this.Host = host;

            this.Context = context;

            this.mPosition = position;
        }

        public int Position
        {
            get { return this.mPosition; }
            set { this.mPosition = value; }
        }

        public ImGearARTAspectKind AspectKind
        {
            get { return this.mAspectKind; }
            set { this.mAspectKind = value; }
        }

        public IImGearResolution DestinationResolution
        {
            get { return this.mDestinationResolution; }
            set { this.mDestinationResolution = value; }
        }

        public ImGearRasterPage Page
        {
            get { return this.mPage; }
            set { this.mPage = value; }
        }

        public IImGearRectangle DestinationRectangle
        {
            get { return this.mDestinationRectangle; }
            set { this.mDestinationRectangle = value; }
        }

        public IImGearRGBQuad DisplayBackground
        {
            get { return this.mDisplayBackground; }
            set { this.mDisplayBackground = value; }
        }

        /// <summary>The page's popup text icon, drawn by popup text marks.</summary>
        public ImGearRasterPage PopupTextIcon { get; set; }

        /// <summary>Whether the page asked for high-quality drawing.</summary>
        public bool HighQuality { get; set; }

        /// <summary>Resolution of the image the marks are drawn over.</summary>
        public IImGearResolution ImageResolution { get; set; }

        /// <summary>The page display as the marks see it, over Context.</summary>
        public MBPageDisplay PageDisplay
        {
            get { return new MBPageDisplay(this); }
        }

        /// <summary>The control drawn into, when the view is one.</summary>
        public System.Windows.Forms.Control DestinationControl
        {
            get { return this.View as System.Windows.Forms.Control; }
        }

        /// <summary>-1 while no clip region was computed for the drawing.</summary>
        public int ComputedRegion = -1;

        /// <summary>
        /// Every mode except White uses the given channels, so an unlisted enum value also draws in
        /// normal color; White replaces every color with opaque white.
        /// </summary>
        public System.Drawing.Color CreateColor(int A, int B, int C, int D)
        {
            MB.ColorModes mode = this.Mode;

            if (mode == MB.ColorModes.Normal || mode != MB.ColorModes.White)
            {
                // Color.FromArgb throws ArgumentException when any channel is outside 0 to 255.
                return System.Drawing.Color.FromArgb(A, B, C, D);
            }

            return System.Drawing.Color.White;
        }

        public System.Drawing.Color CreateColor(int A, int B, int C)
        {
            // Alpha 255 makes the color fully opaque.
            return this.CreateColor(255, A, B, C);
        }

        /// <summary>
        /// The width and height are swapped when ImGearPageDisplay.IsTransposed returns true for the
        /// orientation; for example A=100, B=50 gives cX=50, cY=100 in that case and cX=100, cY=50
        /// otherwise.
        /// </summary>
        public static ImGearSize GetMarkDimensions(int A, int B, ImGearOrientationModes C)
        {
            ImGearSize emptyImGearSize = new ImGearSize();

            if (ImGearPageDisplay.IsTransposed(C))
            {
                emptyImGearSize.cX = B;

                emptyImGearSize.cY = A;
            }
            else
            {
                emptyImGearSize.cX = A;

                emptyImGearSize.cY = B;
            }

            return emptyImGearSize;
        }
    }
}
namespace A
{
    internal class NB
    {
        public ImageGear.ART.ImGearARTLoadEvents LoadEvents
        {
            get;
            set;
        }
    }
}
namespace ImageGear.ART
{
    public abstract class ImGearARTSelection
    {
        protected ImGearARTSelection()
        {
        }

        public abstract ImGearARTSelectionType SelectionType
        {
            get;
        }

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get;
        }
    }
}
