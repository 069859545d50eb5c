using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace MasterBuilder.Tests
{
    /// <summary>
    /// Camera frames drawn for the camera stand-in: white diodes on black, 640x480, in a folder of their own.
    /// </summary>
    public static class Frames
    {
        /// <summary>
        /// The top-left corner, in the frame, of a 10-pixel diode that the camera puts at (x, y) on a 1024x768 screen.
        /// </summary>
        public static Point Diode(int x, int y)
        {
            // 1.6 is both 1024/640 and 768/480, and y is flipped. For example, (300, 200) gives
            // round(187.5) - 5 = 183 and 355 - 20 = 335.
            return new Point((int)Math.Round(x / 1.6) - 5, (int)Math.Round((768 - y) / 1.6) - 20);
        }

        public static string Folder(params Tuple<int, Point[]>[] frames)
        {
            // Each call gets a new, empty folder, so the frame numbering always starts at 0.
            string folder = Path.Combine(Path.GetTempPath(), "frames-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Add(folder, frames);
            return folder;
        }

        /// <summary>
        /// Adds each frame after those of the folder, with a diode at each of its corners, repeated count times.
        /// </summary>
        public static void Add(string folder, params Tuple<int, Point[]>[] frames)
        {
            Add(folder, 10, frames);
        }

        /// <summary>
        /// The same with spots of size pixels.
        /// </summary>
        public static void Add(string folder, int size, params Tuple<int, Point[]>[] frames)
        {
            // The folder holds only frames, so its file count is the next frame's number.
            int n = Directory.GetFiles(folder).Length;
            foreach (Tuple<int, Point[]> frame in frames)
                using (Bitmap image = new Bitmap(640, 480))
                {
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        g.Clear(Color.Black);
                        foreach (Point diode in frame.Item2)
                            g.FillRectangle(Brushes.White, diode.X, diode.Y, size, size);
                    }
                    for (int i = 0; i < frame.Item1; i++, n++)
                    {
                        // Five-digit zero-padded names keep name order the same as frame order up
                        // to 99999 frames.
                        string file = Path.Combine(folder, string.Format("{0:D5}", n));
                        // Each frame is saved without the extension and then renamed, so a file
                        // ending in .png only appears once it is fully written.
                        image.Save(file, ImageFormat.Png);
                        File.Move(file, file + ".png");
                    }
                }
        }

        /// <summary>
        /// Count frames with the given diodes. With no diodes, they are blank frames.
        /// </summary>
        public static Tuple<int, Point[]> Repeat(int count, params Point[] diodes)
        {
            return Tuple.Create(count, diodes);
        }
    }
}
