/*
 * Works out the alignment and fit mode to use once an image is shown in one of eight orientations.
 * `Apply` takes the requested horizontal and vertical alignment and maps them through small
 * private helpers. Mirrored orientations flip an axis. Rotated orientations swap the axes, and for
 * these width and height fitting also trade places. The results are stored and exposed through
 * read-only properties, so callers call `Apply` and then read `HorizontalAlignment`,
 * `VerticalAlignment` and `FitMode`.
 */
using System;
using ImageGear.Display;
using ImageGear.Core;

namespace A
{
    internal class OrientedAlignment
    {
        /// <summary>
        /// Backing fields are changed only through the private setters, so outside code sees the
        /// constructor's values until `Apply` runs.
        /// </summary>
        private ImGearAlignmentHModes horizontalAlignment;
        private ImGearAlignmentVModes verticalAlignment;
        private ImGearFitModes fitMode;
        /// <summary>
        /// Starts at left/top and the zero value of the fit enum. These are what callers read if
        /// `Apply` is never called, or if it only ever gets an orientation outside the eight
        /// handled cases.
        /// </summary>
        public OrientedAlignment()
        {
            this.HorizontalAlignment = ImGearAlignmentHModes.LEFT;
            this.VerticalAlignment = ImGearAlignmentVModes.TOP;
            this.FitMode = default(ImGearFitModes);
        }
        public ImGearAlignmentHModes HorizontalAlignment
        {
            get
            {
                return this.horizontalAlignment;
            }
            private set
            {
                this.horizontalAlignment = value;
            }
        }

        public ImGearAlignmentVModes VerticalAlignment
        {
            get
            {
                return this.verticalAlignment;
            }
            private set
            {
                this.verticalAlignment = value;
            }
        }

        public ImGearFitModes FitMode
        {
            get
            {
                return this.fitMode;
            }
            private set
            {
                this.fitMode = value;
            }
        }
        /// <summary>
        /// Replaces the stored alignment according to the orientation, then derives the stored fit
        /// mode. Each call overwrites the earlier result except in the default branch, where the
        /// alignment from the previous call stays.
        /// </summary>
        public void Apply(ImGearOrientationModes imGearOrientation, ImGearFitModes fitMode, ImGearAlignmentHModes horizontalAlignment, ImGearAlignmentVModes verticalAlignment)
        {
            // The first four cases keep each axis and only mirror it. The last four cases build
            // the new horizontal value from the vertical input and the new vertical value from the
            // horizontal input.
            switch (imGearOrientation)
            {
                case ImGearOrientationModes.TOP_LEFT:
                    {
                        this.HorizontalAlignment = horizontalAlignment;
                        this.VerticalAlignment = verticalAlignment;
                    }
                    break;
                case ImGearOrientationModes.TOP_RIGHT:
                    {
                        this.HorizontalAlignment = this.MirrorHorizontal(horizontalAlignment);
                        this.VerticalAlignment = verticalAlignment;
                    }
                    break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    {
                        this.HorizontalAlignment = this.MirrorHorizontal(horizontalAlignment);
                        this.VerticalAlignment = this.MirrorVertical(verticalAlignment);
                    }
                    break;
                case ImGearOrientationModes.BOTTOM_LEFT:
                    {
                        this.HorizontalAlignment = horizontalAlignment;
                        this.VerticalAlignment = this.MirrorVertical(verticalAlignment);
                    }
                    break;
                // Example: `LEFT_TOP` with `LEFT` and `TOP` gives horizontal
                // `VerticalToHorizontal(TOP)` = `LEFT` and vertical `HorizontalToVertical(LEFT)` =
                // `TOP`.
                case ImGearOrientationModes.LEFT_TOP:
                    {
                        this.HorizontalAlignment = this.VerticalToHorizontal(verticalAlignment);
                        this.VerticalAlignment = this.HorizontalToVertical(horizontalAlignment);
                    }
                    break;
                // Example: `RIGHT_TOP` with `LEFT` and `TOP` gives horizontal
                // `VerticalToHorizontalReversed(TOP)` = `RIGHT` and vertical
                // `HorizontalToVertical(LEFT)` = `TOP`.
                case ImGearOrientationModes.RIGHT_TOP:
                    {
                        this.HorizontalAlignment = this.VerticalToHorizontalReversed(verticalAlignment);
                        this.VerticalAlignment = this.HorizontalToVertical(horizontalAlignment);
                    }
                    break;
                case ImGearOrientationModes.RIGHT_BOTTOM:
                    {
                        this.HorizontalAlignment = this.VerticalToHorizontalReversed(verticalAlignment);
                        this.VerticalAlignment = this.HorizontalToVerticalReversed(horizontalAlignment);
                    }
                    break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                    {
                        this.HorizontalAlignment = this.VerticalToHorizontal(verticalAlignment);
                        this.VerticalAlignment = this.HorizontalToVerticalReversed(horizontalAlignment);
                    }
                    break;
                // An unlisted orientation leaves both alignment properties as they were before the
                // call.
                default:
                    break;
            }
            // Width and height fitting trade places only for the four axis-swapping orientations.
            // Every other fit mode, and every other orientation, passes the requested fit mode
            // through unchanged.
            if (fitMode == ImGearFitModes.FIT_TO_WIDTH || fitMode == ImGearFitModes.FIT_TO_HEIGHT)
            {
                if (imGearOrientation == ImGearOrientationModes.LEFT_TOP ||
                    imGearOrientation == ImGearOrientationModes.RIGHT_TOP ||
                    imGearOrientation == ImGearOrientationModes.RIGHT_BOTTOM ||
                    imGearOrientation == ImGearOrientationModes.LEFT_BOTTOM)
                {
                    if (fitMode == ImGearFitModes.FIT_TO_WIDTH)
                    {
                        this.FitMode = ImGearFitModes.FIT_TO_HEIGHT;
                    }
                    else if (fitMode == ImGearFitModes.FIT_TO_HEIGHT)
                    {
                        this.FitMode = ImGearFitModes.FIT_TO_WIDTH;
                    }
                    // Returning here skips the plain assignment below, which would otherwise undo
                    // the swap just made.
                    return;
                }
            }
            this.FitMode = fitMode;
        }
        /// <summary>
        /// Swaps `LEFT` and `RIGHT`; `CENTER` or any other value comes back unchanged.
        /// </summary>
        private ImGearAlignmentHModes MirrorHorizontal(ImGearAlignmentHModes alignment)
        {
            switch (alignment)
            {
                case ImGearAlignmentHModes.LEFT:
                    return ImGearAlignmentHModes.RIGHT;
                case ImGearAlignmentHModes.RIGHT:
                    return ImGearAlignmentHModes.LEFT;
                default:
                    return alignment;
            }
        }
        /// <summary>
        /// Swaps `TOP` and `BOTTOM` and keeps every other value as given.
        /// </summary>
        private ImGearAlignmentVModes MirrorVertical(ImGearAlignmentVModes alignment)
        {
            return (alignment == ImGearAlignmentVModes.TOP) ? ImGearAlignmentVModes.BOTTOM : ((alignment == ImGearAlignmentVModes.BOTTOM) ? ImGearAlignmentVModes.TOP : alignment);
        }
        /// <summary>
        /// Unlike the mirror helpers, any input other than `LEFT` or `RIGHT` becomes `CENTER`
        /// rather than being passed through.
        /// </summary>
        private ImGearAlignmentVModes HorizontalToVertical(ImGearAlignmentHModes alignment)
        {
            switch (alignment)
            {
                case ImGearAlignmentHModes.LEFT:
                    {
                        return ImGearAlignmentVModes.TOP;
                    }
                case ImGearAlignmentHModes.RIGHT:
                    {
                        return ImGearAlignmentVModes.BOTTOM;
                    }
                default:
                    {
                        return ImGearAlignmentVModes.CENTER;
                    }
            }
        }
        /// <summary>
        /// `TOP` maps to `LEFT`, `BOTTOM` to `RIGHT`, and anything else to `CENTER`.
        /// </summary>
        private ImGearAlignmentHModes VerticalToHorizontal(ImGearAlignmentVModes alignment)
        {
            return (alignment == ImGearAlignmentVModes.TOP) ? ImGearAlignmentHModes.LEFT : ((alignment == ImGearAlignmentVModes.BOTTOM) ? ImGearAlignmentHModes.RIGHT : ImGearAlignmentHModes.CENTER);
        }
        /// <summary>
        /// Reverses the direction of `HorizontalToVertical`: `LEFT` maps to `BOTTOM`, `RIGHT` to
        /// `TOP`, and anything else to `CENTER`.
        /// </summary>
        private ImGearAlignmentVModes HorizontalToVerticalReversed(ImGearAlignmentHModes alignment)
        {
            return (alignment == ImGearAlignmentHModes.LEFT) ? ImGearAlignmentVModes.BOTTOM : ((alignment == ImGearAlignmentHModes.RIGHT) ? ImGearAlignmentVModes.TOP : ImGearAlignmentVModes.CENTER);
        }
        /// <summary>
        /// Reverses the direction of `VerticalToHorizontal`: `TOP` maps to `RIGHT`, `BOTTOM` to
        /// `LEFT`, and anything else to `CENTER`.
        /// </summary>
        private ImGearAlignmentHModes VerticalToHorizontalReversed(ImGearAlignmentVModes alignment)
        {
            return (alignment == ImGearAlignmentVModes.TOP) ? ImGearAlignmentHModes.RIGHT : ((alignment == ImGearAlignmentVModes.BOTTOM) ? ImGearAlignmentHModes.LEFT : ImGearAlignmentHModes.CENTER);
        }
    }
    /// <summary>
    /// Takes a string argument when applied, but the constructor stores nothing, so the text cannot
    /// be read back from an attribute instance.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
