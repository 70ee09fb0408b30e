using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Geometry for hit testing the drawing objects, and cropping and zooming of the rendered
    /// connection setup picture.
    /// </summary>
    public static class VFDrawingHelper
    {
        public static double distanceBetween(PointF a, PointF b)
        {
            double dx = a.X - b.X;
            double dy = a.Y - b.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 0 inside the rectangle or on its edge, otherwise the distance to the nearest edge.
        /// </summary>
        public static double distanceFromPointToRectangle(PointF p, RectangleF r)
        {
            r = makeRectangleSizePositive(r);
            double dx = Math.Max(Math.Max(r.Left - p.X, p.X - r.Right), 0);
            double dy = Math.Max(Math.Max(r.Top - p.Y, p.Y - r.Bottom), 0);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double distanceFromPointToSegment(PointF p, PointF a, PointF b)
        {
            return distanceFromPointToStraightLine(p, a, b, true);
        }

        /// <summary>
        /// Distance to the line through a and b; with onlyBetweenEnds the line stops at a and b,
        /// so beyond them the distance to the nearer end is returned.
        /// </summary>
        public static double distanceFromPointToStraightLine(PointF p, PointF a, PointF b, bool onlyBetweenEnds)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared == 0)
                return distanceBetween(p, a);
            // t is the position of the foot of the perpendicular: 0 at a, 1 at b.
            double t = ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared;
            if (onlyBetweenEnds)
                t = Math.Max(0, Math.Min(1, t));
            double fx = a.X + t * dx - p.X;
            double fy = a.Y + t * dy - p.Y;
            return Math.Sqrt(fx * fx + fy * fy);
        }

        /// <summary>
        /// The same area with the location moved to the top-left corner, so width and height are
        /// not negative.
        /// </summary>
        public static RectangleF makeRectangleSizePositive(RectangleF r)
        {
            float x = Math.Min(r.X, r.X + r.Width);
            float y = Math.Min(r.Y, r.Y + r.Height);
            return new RectangleF(x, y, Math.Abs(r.Width), Math.Abs(r.Height));
        }

        public static Rectangle makeRectangleSizePositiveInteger(RectangleF r)
        {
            return Rectangle.Round(makeRectangleSizePositive(r));
        }

        /// <summary>
        /// Cuts off the border that has the colour of the top-left pixel, keeping a margin of the
        /// given width (as far as the image reaches). An image of one colour only is returned
        /// uncropped, as a copy.
        /// </summary>
        public static Bitmap CropImageBorders(Bitmap image, int margin)
        {
            if (image == null)
                return null;
            int width = image.Width, height = image.Height;
            Bitmap argb = new Bitmap(image);
            BitmapData data = argb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[data.Stride / 4 * height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            argb.UnlockBits(data);
            int rowLength = data.Stride / 4;
            int background = pixels[0];
            int left = width, top = height, right = -1, bottom = -1;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (pixels[y * rowLength + x] != background)
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            if (right < 0)
                return argb;
            Rectangle crop = Rectangle.FromLTRB(Math.Max(0, left - margin), Math.Max(0, top - margin),
                Math.Min(width, right + 1 + margin), Math.Min(height, bottom + 1 + margin));
            Bitmap result = argb.Clone(crop, argb.PixelFormat);
            argb.Dispose();
            return result;
        }

        /// <summary>
        /// The part of the image (in unzoomed image pixels) to show at newZoomFactor, so that the
        /// image point under relativeLocation stays there. relativeLocation is in pixels of the
        /// shown picture, which spans the full image size at every zoom; the area shown before
        /// started at lastTopLeftCorner and had lastZoomFactor.
        /// </summary>
        public static RectangleF GetZoomArea(Size imageSize, PointF lastTopLeftCorner, Point relativeLocation, float lastZoomFactor, float newZoomFactor)
        {
            // Image point under the mouse: the old corner plus the mouse offset shrunk by the old zoom.
            float pointX = lastTopLeftCorner.X + relativeLocation.X / lastZoomFactor;
            float pointY = lastTopLeftCorner.Y + relativeLocation.Y / lastZoomFactor;
            return new RectangleF(pointX - relativeLocation.X / newZoomFactor, pointY - relativeLocation.Y / newZoomFactor,
                imageSize.Width / newZoomFactor, imageSize.Height / newZoomFactor);
        }

        /// <summary>
        /// Moves the area back inside the image; an area larger than the image is cut to it.
        /// </summary>
        public static RectangleF GetBoundedArea(RectangleF area, Size imageSize)
        {
            float width = Math.Min(area.Width, imageSize.Width);
            float height = Math.Min(area.Height, imageSize.Height);
            float x = Math.Max(0, Math.Min(area.X, imageSize.Width - width));
            float y = Math.Max(0, Math.Min(area.Y, imageSize.Height - height));
            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// A new image of the same size as the given one, showing the given area of it enlarged.
        /// </summary>
        public static Image Zoom(Image image, RectangleF area)
        {
            Bitmap zoomed = new Bitmap(image.Width, image.Height);
            using (Graphics g = Graphics.FromImage(zoomed))
            {
                g.DrawImage(image, new RectangleF(0, 0, image.Width, image.Height), area, GraphicsUnit.Pixel);
            }
            return zoomed;
        }
    }
}
