using System.Collections.Generic;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.ART
{
    /// <summary>
    /// Draws and hit-tests the custom marks of one user type. A controller is registered under the
    /// user type; a custom mark whose type has no controller is not drawn and is never hit.
    /// </summary>
    public abstract class ImGearARTCustomDrawingController
    {
        private static readonly Dictionary<string, ImGearARTCustomDrawingController> controllers =
            new Dictionary<string, ImGearARTCustomDrawingController>();

        /// <summary>
        /// Registers the controller for the user type; a later registration replaces an earlier one.
        /// </summary>
        public static void RegisterCustomController(string userType, ImGearARTCustomDrawingController controller)
        {
            controllers[userType] = controller;
        }

        /// <summary>
        /// The controller registered for the user type, or null.
        /// </summary>
        public static ImGearARTCustomDrawingController GetCustomController(string userType)
        {
            ImGearARTCustomDrawingController controller;
            if (userType != null && controllers.TryGetValue(userType, out controller))
                return controller;
            return null;
        }

        public abstract void Draw(ImGearARTCustomMark mark, ImGearARTDrawingState state);

        public abstract ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, ImGearARTDrawingState state, ImGearPoint devicePoint);

        internal void Draw(ImGearARTCustomMark mark, A.MB device, Graphics graphics, bool isSelected)
        {
            Draw(mark, new ImGearARTDrawingState(device, graphics));
        }

        internal ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, A.MB device, ImGearPoint devicePoint, bool forSelectionLocate)
        {
            return HitTest(mark, new ImGearARTDrawingState(device, device.Host.Z()), devicePoint);
        }
    }

    /// <summary>
    /// What a custom drawing controller draws with: the device's Graphics and the conversion of
    /// mark (page) coordinates to device coordinates.
    /// </summary>
    public class ImGearARTDrawingState
    {
        private readonly A.MB device;

        private readonly Graphics graphics;

        internal ImGearARTDrawingState(A.MB device, Graphics graphics)
        {
            this.device = device;
            this.graphics = graphics;
        }

        public Graphics Graphics
        {
            get { return graphics; }
        }

        public ImGearPoint ConvertMarkToDevicePoint(ImGearPoint point)
        {
            Point devicePoint = device.Context.T(point);
            return new ImGearPoint(devicePoint.X, devicePoint.Y);
        }
    }
}
