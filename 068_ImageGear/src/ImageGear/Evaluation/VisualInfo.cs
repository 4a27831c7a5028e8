/*
 * Computes the size, position and flip-or-rotation transform for placing a watermark shape inside
 * a target area. The shape is a third as wide as the target along its reading direction, keeps its
 * design aspect ratio and is centred. The offsets make up for flips and rotations, which WPF
 * applies about the origin. The transform has no translation, so callers combine it with Position.
 */
using ImageGear.Core;
using System.Windows.Media;
using System.Windows;

namespace ImageGear.Evaluation
{
    internal class VisualInfo
    {
        double m_dScaleRatio;
        Size m_eRealSize;
        ImGearPoint m_eImagePosition;
        Transform m_oFullTransform;

        public VisualInfo(int p_dDesignWidth, int p_dDesignHeight, int p_dX, int p_dY, int p_dWidth, int p_dHeight, ImGearOrientationModes p_eOrientation)
        {
            // Initialize vacant space equals to 1/3 of image
            double dVacantSpaceWidth = 0;
            if (p_eOrientation == ImGearOrientationModes.LEFT_TOP ||
                p_eOrientation == ImGearOrientationModes.RIGHT_TOP ||
                p_eOrientation == ImGearOrientationModes.RIGHT_BOTTOM ||
                p_eOrientation == ImGearOrientationModes.LEFT_BOTTOM)
            {
                // For rotated orientations the watermark lies along the target's height. This is
                // integer division before conversion to double, so 100 / 3 gives 33.
                dVacantSpaceWidth = p_dHeight / 3;
            }
            else
            {
                dVacantSpaceWidth = p_dWidth / 3;
            }

            // Calculate scale ratio of WPF shape based on vacant space width and design width of shape
            m_dScaleRatio = dVacantSpaceWidth / p_dDesignWidth;
            // Scale height accordingly to aspect ratio before rotation
            double dActualWidth = dVacantSpaceWidth;
            double dActualHeight = m_dScaleRatio * p_dDesignHeight;
            // Both sides are clamped to at least 1, so very small targets still get a non-zero
            // size.
            if (dActualHeight < 1) dActualHeight = 1;
            if (dActualWidth < 1) dActualWidth = 1;
            m_eRealSize = new Size(dActualWidth, dActualHeight);

            // Create transformation matrix:
            // 1) flip vertically if needed
            // 2) rotate as needed
            // 3) translate for proper image position 
            double dOffsetX = 0;
            double dOffsetY = 0;
            ScaleTransform scaleTransform = new ScaleTransform();
            RotateTransform rotateTransform = new RotateTransform();
            switch (p_eOrientation)
            {
                case ImGearOrientationModes.TOP_LEFT:
                    // A 600 by 400 target with a 200 by 66.67 shape gives offsets of (200,
                    // 166.67), which become (200, 166) after truncation below.
                    dOffsetX = (p_dWidth - m_eRealSize.Width) / 2;
                    dOffsetY = (p_dHeight - m_eRealSize.Height) / 2;
                break;
                case ImGearOrientationModes.TOP_RIGHT:
                    // Mirroring in x moves the shape into negative x, so adding its width shifts
                    // it back inside the target.
                    scaleTransform.ScaleX = -scaleTransform.ScaleX;
                    dOffsetX = (p_dWidth - m_eRealSize.Width) / 2 + m_eRealSize.Width;
                    dOffsetY = (p_dHeight - m_eRealSize.Height) / 2;
                break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    rotateTransform.Angle = 180;
                    dOffsetX = (p_dWidth - m_eRealSize.Width) / 2 + m_eRealSize.Width;
                    dOffsetY = (p_dHeight - m_eRealSize.Height) / 2 + m_eRealSize.Height;
                break;
                case ImGearOrientationModes.BOTTOM_LEFT:
                    scaleTransform.ScaleY = -scaleTransform.ScaleY;
                    dOffsetX = (p_dWidth - m_eRealSize.Width) / 2;
                    dOffsetY = (p_dHeight - m_eRealSize.Height) / 2 + m_eRealSize.Height;
                break;
                case ImGearOrientationModes.LEFT_TOP:
                    scaleTransform.ScaleX = -scaleTransform.ScaleX;
                    rotateTransform.Angle = -90;
                    // In the rotated cases RealSize's width and height trade places when centring.
                    // Rotating by 90 puts the shape left of the origin, so its height is added to
                    // X; rotating by -90 puts it above, so its width is added to Y.
                    dOffsetX = (p_dWidth - m_eRealSize.Height) / 2;
                    dOffsetY = (p_dHeight - m_eRealSize.Width) / 2;
                break;
                case ImGearOrientationModes.RIGHT_TOP:
                    rotateTransform.Angle = 90;
                    dOffsetX = (p_dWidth - m_eRealSize.Height) / 2 + m_eRealSize.Height;
                    dOffsetY = (p_dHeight - m_eRealSize.Width) / 2;
                break;
                case ImGearOrientationModes.RIGHT_BOTTOM:
                    scaleTransform.ScaleX = -scaleTransform.ScaleX;
                    rotateTransform.Angle = 90;
                    dOffsetX = (p_dWidth - m_eRealSize.Height) / 2 + m_eRealSize.Height;
                    dOffsetY = (p_dHeight - m_eRealSize.Width) / 2 + m_eRealSize.Width;
                break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                    rotateTransform.Angle = -90;
                    dOffsetX = (p_dWidth - m_eRealSize.Height) / 2;
                    dOffsetY = (p_dHeight - m_eRealSize.Width) / 2 + m_eRealSize.Width;
                break;
            }
            // Offsets are truncated to int and added to the area's origin. An orientation not
            // listed above gets zero offsets and an identity transform.
            m_eImagePosition = new ImGearPoint(p_dX + (int)dOffsetX, p_dY + (int)dOffsetY);

            TransformGroup m_oTransformation = new TransformGroup();
            // The scale is applied before the rotation, which is the order the offsets above
            // assume.
            m_oTransformation.Children.Add(scaleTransform);
            m_oTransformation.Children.Add(rotateTransform);
            m_oFullTransform = m_oTransformation;
        }

        public double ScaleRatio
        {
            get { return m_dScaleRatio; }
        }

        public Size RealSize
        {
            get { return m_eRealSize; }
        }

        public ImGearPoint Position
        {
            get { return m_eImagePosition; }
        }

        public Transform Transform
        {
            get { return m_oFullTransform; }
        }
    }
}
