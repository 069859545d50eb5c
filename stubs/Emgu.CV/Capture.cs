// Stand-in for Emgu CV 2.x, namespace Emgu.CV: Contour<T>, MemStorage and Capture, with the members that MotionTracking calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// A border: the area that it encloses, its bounding rectangle and the next border at its level.
    /// </summary>
    public class Contour<T>
    {
        private double area;
        private Rectangle boundingRectangle;

        internal Contour(List<Point> border)
        {
            for (int i = 0; i < border.Count; i++)
            {
                Point p = border[i], q = border[(i + 1) % border.Count];
                area += p.X * (double)q.Y - q.X * (double)p.Y;
            }
            area = Math.Abs(area) / 2;
            int left = border.Min(p => p.X), top = border.Min(p => p.Y);
            boundingRectangle = new Rectangle(left, top, border.Max(p => p.X) - left + 1, border.Max(p => p.Y) - top + 1);
        }

        public double Area
        {
            get { return area; }
        }

        public Rectangle BoundingRectangle
        {
            get { return boundingRectangle; }
        }

        public Contour<T> HNext { get; internal set; }
    }

    public class MemStorage : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The camera, a device: it plays the image files (png, bmp, jpg) of the folder that the environment variable
    /// CAPTURE_FRAMES names, in name order, one a frame, a file added to the folder while it plays included; once
    /// they are played, or with no folder, it sees nothing.
    /// </summary>
    public class Capture : IDisposable
    {
        private static readonly string[] IMAGE_EXTENSIONS = { ".png", ".bmp", ".jpg", ".jpeg" };

        private readonly string folder = Environment.GetEnvironmentVariable("CAPTURE_FRAMES");
        private string lastPlayed = "";
        private int width = 640, height = 480;

        public void SetCaptureProperty(CAP_PROP property, double value)
        {
            if (property == CAP_PROP.CV_CAP_PROP_FRAME_WIDTH)
                width = (int)value;
            else
                height = (int)value;
        }

        public Image<Gray, byte> QueryGrayFrame()
        {
            Image<Gray, byte> frame = new Image<Gray, byte>(width, height);
            string next = string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : Directory.GetFiles(folder)
                .Where(f => IMAGE_EXTENSIONS.Contains(Path.GetExtension(f).ToLowerInvariant()) && string.CompareOrdinal(f, lastPlayed) > 0)
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (next == null)
                return frame;
            lastPlayed = next;
            using (Bitmap file = new Bitmap(next))
            using (Bitmap scaled = new Bitmap(file, width, height))
            {
                BitmapData bits = scaled.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                        frame.data[y * width + x] = (byte)(0.114 * row[x * 4] + 0.587 * row[x * 4 + 1] + 0.299 * row[x * 4 + 2]);
                }
                scaled.UnlockBits(bits);
            }
            return frame;
        }

        public void Dispose()
        {
        }
    }
}
