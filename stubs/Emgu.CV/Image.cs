// Stand-in for Emgu CV 2.x, namespace Emgu.CV: Image<TColor, TDepth> with the operations that MotionTracking calls,
// each doing its work on the pixels (8 bits a channel).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Image<TColor, TDepth> : IDisposable where TColor : struct, IColor
    {
        private static readonly int[] DX = { 1, 1, 0, -1, -1, -1, 0, 1 };
        private static readonly int[] DY = { 0, 1, 1, 1, 0, -1, -1, -1 };

        internal readonly int width, height, channels;
        internal readonly byte[] data;

        public Image(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.channels = default(TColor).Channels.Length;
            this.data = new byte[width * height * channels];
        }

        // The pixels are a managed array: nothing to release.
        public void Dispose()
        {
        }

        private Image<TColor, TDepth> Copy()
        {
            Image<TColor, TDepth> copy = new Image<TColor, TDepth>(width, height);
            Array.Copy(data, copy.data, data.Length);
            return copy;
        }

        /// <summary>
        /// Flips the image in place: HORIZONTAL mirrors left and right, VERTICAL top and bottom.
        /// </summary>
        public void _Flip(FLIP flipType)
        {
            byte[] source = (byte[])data.Clone();
            int stride = width * channels;
            for (int y = 0; y < height; y++)
            {
                if (flipType == FLIP.VERTICAL)
                    Array.Copy(source, (height - 1 - y) * stride, data, y * stride, stride);
                else
                    for (int x = 0; x < width; x++)
                        for (int c = 0; c < channels; c++)
                            data[y * stride + x * channels + c] = source[y * stride + (width - 1 - x) * channels + c];
            }
        }

        public Image<TColor, TDepth> Flip(FLIP flipType)
        {
            Image<TColor, TDepth> flipped = Copy();
            flipped._Flip(flipType);
            return flipped;
        }

        public Image<TColor, TDepth> ThresholdBinary(TColor threshold, TColor maxValue)
        {
            double[] t = threshold.Channels, max = maxValue.Channels;
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(width, height);
            for (int i = 0; i < data.Length; i++)
                result.data[i] = data[i] > t[i % channels] ? (byte)max[i % channels] : (byte)0;
            return result;
        }

        public Image<TColor, TDepth> Erode(int iterations)
        {
            return Morphology(iterations, true);
        }

        public Image<TColor, TDepth> Dilate(int iterations)
        {
            return Morphology(iterations, false);
        }

        // 3x3 square minimum (erode) or maximum (dilate), done as a row pass then a column pass.
        private Image<TColor, TDepth> Morphology(int iterations, bool erode)
        {
            Image<TColor, TDepth> result = Copy();
            byte[] source = new byte[data.Length];
            for (int pass = 0; pass < 2 * iterations; pass++)
            {
                Array.Copy(result.data, source, source.Length);
                MorphologyPass(source, result.data, pass % 2 == 0 ? width : height, pass % 2 == 0 ? height : width,
                    pass % 2 == 0 ? channels : width * channels, pass % 2 == 0 ? width * channels : channels, channels, erode);
            }
            return result;
        }

        // Along each line of `length` samples `step` apart (lines `lineStep` apart), the minimum or maximum of each sample and its two neighbours.
        private static void MorphologyPass(byte[] source, byte[] target, int length, int lines, int step, int lineStep, int channels, bool erode)
        {
            for (int line = 0; line < lines; line++)
                for (int c = 0; c < channels; c++)
                    for (int k = 0, i = line * lineStep + c; k < length; k++, i += step)
                    {
                        int v = source[i];
                        if (k > 0 && (source[i - step] < v) == erode) v = source[i - step];
                        if (k < length - 1 && (source[i + step] < v) == erode) v = source[i + step];
                        target[i] = (byte)v;
                    }
        }

        /// <summary>
        /// Canny edges: Sobel gradients, thinning to the ridge of their magnitude, then the pixels above
        /// thresh and those above threshLinking that are linked to them.
        /// </summary>
        public Image<Gray, TDepth> Canny(TColor thresh, TColor threshLinking)
        {
            double high = thresh.Channels[0], low = threshLinking.Channels[0];
            if (low > high) { double swap = low; low = high; high = swap; }
            int[] gx = new int[width * height], gy = new int[width * height], magnitude = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int above = Math.Max(y - 1, 0) * width, row = y * width, below = Math.Min(y + 1, height - 1) * width;
                for (int x = 0; x < width; x++)
                {
                    int left = Math.Max(x - 1, 0), right = Math.Min(x + 1, width - 1), i = row + x;
                    int topLeft = data[(above + left) * channels], top = data[(above + x) * channels], topRight = data[(above + right) * channels];
                    int bottomLeft = data[(below + left) * channels], bottom = data[(below + x) * channels], bottomRight = data[(below + right) * channels];
                    gx[i] = topRight + 2 * data[(row + right) * channels] + bottomRight - topLeft - 2 * data[(row + left) * channels] - bottomLeft;
                    gy[i] = bottomLeft + 2 * bottom + bottomRight - topLeft - 2 * top - topRight;
                    magnitude[i] = Math.Abs(gx[i]) + Math.Abs(gy[i]);
                }
            }

            Image<Gray, TDepth> edges = new Image<Gray, TDepth>(width, height);
            byte[] state = new byte[width * height]; // 1: may link, 2: edge
            Stack<int> strong = new Stack<int>();
            for (int y = 1; y < height - 1; y++)
                for (int x = 1; x < width - 1; x++)
                {
                    int i = y * width + x, m = magnitude[i];
                    if (m <= low)
                        continue;
                    int ax = Math.Abs(gx[i]), ay = Math.Abs(gy[i]), before, after;
                    if (ay * 2.4142 < ax * 1.0) { before = i - 1; after = i + 1; }
                    else if (ay > ax * 2.4142) { before = i - width; after = i + width; }
                    else if ((gx[i] ^ gy[i]) >= 0) { before = i - width - 1; after = i + width + 1; }
                    else { before = i - width + 1; after = i + width - 1; }
                    if (m > magnitude[before] && m >= magnitude[after])
                    {
                        state[i] = 1;
                        if (m > high) { state[i] = 2; strong.Push(i); }
                    }
                }
            while (strong.Count > 0)
            {
                int i = strong.Pop();
                edges.data[i] = 255;
                for (int d = 0; d < 8; d++)
                {
                    int n = i + DY[d] * width + DX[d];
                    if (state[n] == 1) { state[n] = 2; strong.Push(n); }
                }
            }
            return edges;
        }

        public Contour<Point> FindContours()
        {
            return FindContours(CHAIN_APPROX_METHOD.CV_LINK_RUNS, RETR_TYPE.CV_RETR_TREE);
        }

        /// <summary>
        /// The outer borders of the connected shapes of non-zero pixels, in raster order, linked by HNext; null if none.
        /// </summary>
        public Contour<Point> FindContours(CHAIN_APPROX_METHOD method, RETR_TYPE type)
        {
            // The method and type arguments are ignored in this stub, so holes never come back as
            // nested contours. Emgu CV returns them as nested contours with CV_RETR_TREE.
            bool[] seen = new bool[width * height];
            Contour<Point> first = null, last = null;
            for (int start = 0; start < seen.Length; start++)
            {
                if (seen[start] || data[start * channels] == 0)
                    continue;
                Stack<int> fill = new Stack<int>();
                fill.Push(start);
                seen[start] = true;
                while (fill.Count > 0)
                {
                    int i = fill.Pop();
                    for (int d = 0; d < 8; d++)
                    {
                        int nx = i % width + DX[d], ny = i / width + DY[d], n = ny * width + nx;
                        if (nx >= 0 && ny >= 0 && nx < width && ny < height && !seen[n] && data[n * channels] != 0)
                        {
                            seen[n] = true;
                            fill.Push(n);
                        }
                    }
                }
                Contour<Point> contour = new Contour<Point>(TraceBorder(start % width, start / width));
                if (first == null) first = contour; else last.HNext = contour;
                last = contour;
            }
            return first;
        }

        // Moore-neighbour tracing, clockwise, from the shape's first pixel in raster order, until it comes back to
        // that pixel about to take its first step again.
        private List<Point> TraceBorder(int startX, int startY)
        {
            List<Point> border = new List<Point> { new Point(startX, startY) };
            int x = startX, y = startY, back = 4, firstStep = -1;
            while (true)
            {
                int step = -1;
                for (int k = 1; k <= 8 && step == -1; k++)
                {
                    int d = (back + k) % 8, nx = x + DX[d], ny = y + DY[d];
                    if (nx >= 0 && ny >= 0 && nx < width && ny < height && data[(ny * width + nx) * channels] != 0)
                        step = d;
                }
                if (step == -1 || (x == startX && y == startY && step == firstStep))
                    return border;
                if (firstStep == -1)
                    firstStep = step;
                x += DX[step];
                y += DY[step];
                back = (step + 4) % 8;
                if (x != startX || y != startY)
                    border.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Draws the outline of a rectangle, thickness pixels wide.
        /// </summary>
        public void Draw(Rectangle rect, TColor color, int thickness)
        {
            double[] value = color.Channels;
            // A thickness below 1 still draws a one-pixel outline in this stub, because -1 / 2 is
            // 0. Emgu CV fills the rectangle for such a thickness.
            int half = thickness / 2;
            for (int y = rect.Top - half; y <= rect.Bottom + half; y++)
                for (int x = rect.Left - half; x <= rect.Right + half; x++)
                {
                    bool onOutline = Math.Abs(x - rect.Left) <= half || Math.Abs(x - rect.Right) <= half
                        || Math.Abs(y - rect.Top) <= half || Math.Abs(y - rect.Bottom) <= half;
                    if (onOutline && x >= 0 && y >= 0 && x < width && y < height)
                        for (int c = 0; c < channels; c++)
                            data[(y * width + x) * channels + c] = (byte)value[c];
                }
        }

        public Bitmap ToBitmap()
        {
            // This stub always makes a 24-bit bitmap and copies a grey value into all three
            // channels. Emgu CV gives a grey image an 8-bit indexed bitmap.
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[bits.Stride];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                    for (int c = 0; c < 3; c++)
                        row[x * 3 + c] = data[(y * width + x) * channels + (channels == 3 ? c : 0)];
                Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, row.Length);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }
}
