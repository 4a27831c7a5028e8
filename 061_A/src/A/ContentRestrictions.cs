using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
    /// <summary>
    /// Marks what the WPF display shows while it runs unlicensed (ImGearLicense.H calls it then): the content is
    /// crossed from corner to corner, as the GDI display marks what it draws.
    /// </summary>
    internal static class ContentRestrictions
    {
        internal static object Mark(object content, IImGearRectangle rect)
        {
            BitmapRasterizer rasterizer = content as BitmapRasterizer;
            if (rasterizer != null)
            {
                RenderTargetBitmap target = rasterizer.Bitmap as RenderTargetBitmap;
                if (target != null)
                    target.Render(Cross(null, target.PixelWidth, target.PixelHeight));
                return content;
            }
            BitmapSource bitmap = content as BitmapSource;
            if (bitmap != null)
                return Render(bitmap, bitmap.PixelWidth, bitmap.PixelHeight);
            UIElement element = content as UIElement;
            if (element != null && element.RenderSize.Width >= 1 && element.RenderSize.Height >= 1)
            {
                int width = (int)element.RenderSize.Width;
                int height = (int)element.RenderSize.Height;
                RenderTargetBitmap elementBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                elementBitmap.Render(element);
                Image image = new Image();
                image.Source = Render(elementBitmap, width, height);
                image.Width = width;
                image.Height = height;
                return image;
            }
            return content;
        }

        private static BitmapSource Render(BitmapSource source, int width, int height)
        {
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            target.Render(Cross(source, width, height));
            return target;
        }

        private static DrawingVisual Cross(BitmapSource source, int width, int height)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                if (source != null)
                    context.DrawImage(source, new Rect(0, 0, width, height));
                Pen pen = new Pen(Brushes.Black, 1);
                context.DrawLine(pen, new Point(0, 0), new Point(width, height));
                context.DrawLine(pen, new Point(0, height), new Point(width, 0));
            }
            return visual;
        }
    }
}
