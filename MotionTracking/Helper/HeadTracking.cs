/*
 * Turns the pixel positions of one infrared LED, as seen by two Wii remote cameras, into a 3D
 * point by stereo triangulation. It also picks a pair of nearby LEDs in one camera's view to serve
 * as a frame. Get3DCoordArray pairs points by index and calls Get3DCoord. Get3DCoord takes depth
 * from the private ProcessDisToWiiMotes, then X and Y from camera A's viewing angles, offset by
 * camera A's position. Every method reads the shared camera settings, so after the default
 * constructor the position, field of vision and resolution properties must be set before any call.
 */
using MotionTracking;
using System;
using System.Drawing;

namespace MotionTracking
{
    public class HeadTracking
    {
        private Point3DF wiiMoteAPosition;
        private Point3DF wiiMoteBPosition;
        private double wiiMoteCameraFieldOfVision;
        private ResolutionWidth wiiMoteResolutionWidth;
        private ResolutionHeight wiiMoteResolutionHeight;
        /// <summary>
        /// Frame thresholds are stored as fractions of the resolution, and the properties below
        /// expose them as percentages, so 0.09375 reads as 9.375.
        /// </summary>
        private double maxWidthBetweenFramesLeds = 0.09375;
        private double maxHeightBetweenFramesLeds = 0.05208;
        private double minWidthBetweenFramesLeds = 0.01;

        public HeadTracking() // default constructor
        {
        }

        public HeadTracking(double wiiMoteCameraFieldOfVisionTemp, ResolutionWidth wiiMoteResolutionWidthTemp, ResolutionHeight wiiMoteResolutionHeightTemp, Point3DF wiiMoteAPositionTemp, Point3DF wiiMoteBPositionTemp)
        {
            this.wiiMoteCameraFieldOfVision = wiiMoteCameraFieldOfVisionTemp;
            this.wiiMoteResolutionHeight = wiiMoteResolutionHeightTemp;
            this.wiiMoteResolutionWidth = wiiMoteResolutionWidthTemp;
            this.wiiMoteAPosition = wiiMoteAPositionTemp;
            this.wiiMoteBPosition = wiiMoteBPositionTemp;
        }

        /// <summary>
        /// When both X pixels are equal the all-zero point is returned, without camera A's offset,
        /// because the depth formula would divide by a zero difference of tangents.
        /// </summary>
        public Point3DF Get3DCoord(Point wiiMoteALedCoord, Point wiiMoteBLedCoord)
        {
            Point3DF returnValue = new Point3DF();

            if (wiiMoteALedCoord.X != wiiMoteBLedCoord.X)
            {
                returnValue.Z = this.ProcessDisToWiiMotes(wiiMoteALedCoord.X, wiiMoteBLedCoord.X);
                // Each pixel maps to an angle: its fraction of the image times the field of
                // vision, minus half the field, so the centre pixel gives 0. With a field of 1.0
                // rad, a pixel a quarter of the way across gives -0.25 rad, and X = tan(-0.25) * Z
                // ≈ -0.255 * Z.
                returnValue.X = (float)Math.Tan(((double)wiiMoteALedCoord.X / (double)this.wiiMoteResolutionWidth * this.wiiMoteCameraFieldOfVision) - this.wiiMoteCameraFieldOfVision / 2) * returnValue.Z;
                // Y uses the same field of vision as X, scaled by the height resolution.
                returnValue.Y = (float)Math.Tan(((double)wiiMoteALedCoord.Y / (double)this.wiiMoteResolutionHeight * this.wiiMoteCameraFieldOfVision) - this.wiiMoteCameraFieldOfVision / 2) * returnValue.Z;
                // These offsets move the point into the coordinates in which the camera positions
                // are given.
                returnValue.Z += this.WiiMoteAPosition.Z;
                returnValue.X += this.WiiMoteAPosition.X;
                returnValue.Y += this.WiiMoteAPosition.Y;
            }
            return returnValue;
        }

        /// <summary>
        /// Get 3d coordinates of the led.
        /// </summary>
        /// <param name="wiiMoteALedCoord">the coords of the led irl on the wiimote A.</param>
        /// <param name="wiiMoteBLedCoord">the coords of the led irl on the wiimote B.</param>
        /// <returns>returns array of 3d coordinates or null if not enough data available.</returns>
        public Point3DF[] Get3DCoordArray(Point[] wiiMoteALedCoord, Point[] wiiMoteBLedCoord)
        {
            Point3DF[] returnValue = null;

            // Points are paired by index, so both arrays must list the same LEDs in the same
            // order. Two empty arrays give an empty result.
            if (wiiMoteALedCoord.Length == wiiMoteBLedCoord.Length)
            {
                returnValue = new Point3DF[wiiMoteALedCoord.Length];

                for (int i = 0; i < wiiMoteALedCoord.Length; i++)
                {

                    returnValue[i] = this.Get3DCoord(wiiMoteALedCoord[i], wiiMoteBLedCoord[i]);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// get 3D Z-Value of the point.
        /// </summary>
        /// <param name="wiiMoteALedAbs"> Abs coord of the led on wiimoteA</param>
        /// <param name="wiiMoteBLedAbs"> Abs coord of the led on wiimoteB</param>
        /// <returns> depth coord/Depth coord/Z-Value from the wiimote to the position</returns>
        private float ProcessDisToWiiMotes(int wiiMoteALedAbs, int wiiMoteBLedAbs)
        {
            double returnValue = 0.0D;
            // Same pixel-to-angle mapping as in Get3DCoord, applied to each camera's horizontal
            // pixel.
            double wiiMoteATheta = (double)wiiMoteALedAbs / (double)this.wiiMoteResolutionWidth * this.wiiMoteCameraFieldOfVision - this.wiiMoteCameraFieldOfVision / 2.0;
            double wiiMoteBTheta = (double)wiiMoteBLedAbs / (double)this.wiiMoteResolutionWidth * this.WiiMoteCameraFieldOfVision - this.wiiMoteCameraFieldOfVision / 2.0;
            // The baseline comes from X alone, so the Y and Z of the camera positions never affect
            // depth.
            double distanceBetweenWiiMotes = this.wiiMoteBPosition.X - this.wiiMoteAPosition.X;
            // Depth is the baseline divided by (tan θA − tan θB). For example, a baseline of 0.2
            // with tangents 0.3 and 0.1 gives 0.2 / 0.2 = 1.0. The sign depends on which camera
            // lies to the right and which sees the larger angle.
            returnValue = distanceBetweenWiiMotes / (Math.Tan(wiiMoteATheta) - Math.Tan(wiiMoteBTheta));
            return (float)returnValue;
        }

        /// <summary>
        /// get 3D Z-Value of the point.
        /// </summary>
        /// <param name="wiiMoteALedCoord">coord of the led on wiimoteA.</param>
        /// <param name="wiiMoteBLedCoord">coord of the led on wiimoteB.</param>
        /// <returns> depth coord/Depth coord/Z-Value from the wiimote to the position.</returns>
        public double ProcessDisToWiiMotes(PointF wiiMoteALedCoord, PointF wiiMoteBLedCoord)
        {
            // Estimates depth from the pixel disparity d = |A.X − B.X| with a fixed quadratic that
            // uses no camera settings. For example, d = 0 gives 856.059 and d = 100 gives about
            // 182.7. The curve falls until d is about 93.6 and rises after that.
            double depth = 0.077296064306181 * Math.Pow(Math.Abs(wiiMoteALedCoord.X - wiiMoteBLedCoord.X), 2) - 14.463300081826 * Math.Abs(wiiMoteALedCoord.X - wiiMoteBLedCoord.X) + 856.059;

            return Math.Abs(depth);
        }

        /// <summary>
        /// Filter the input values by the width-distance to construct a frame inside the leds.
        /// </summary>
        /// <param name="wiiMoteALedsCoord">array of values with all points which should be analysed</param>
        /// <returns> array or points with the extended help frame</returns>
        public Point[][] GetFramesLeds(Point[] wiiMoteALedsCoord)
        {
            // Only the first slot is filled, with (-1, -1) meaning no pair has been found yet. The
            // second slot stays null.
            Point[][] returnValue = new Point[2][];
            returnValue[0] = new Point[2] { new Point(-1, -1), new Point(-1, -1) };
            //sort leds by height, then by width
            int i = 0;
            int[] wiiMoteALedsCoordY = new int[wiiMoteALedsCoord.Length];
            for (; i < wiiMoteALedsCoord.Length; i++)
            {
                wiiMoteALedsCoordY[i] = wiiMoteALedsCoord[i].Y;
            }
            // Sorting with a key array reorders the caller's array in place.
            Array.Sort(wiiMoteALedsCoordY, wiiMoteALedsCoord);

            // The key array is reused for X values, so the LEDs end in ascending X order. In a
            // found pair, the first point therefore never lies to the right of the second.
            for (i = 0; i < wiiMoteALedsCoord.Length; i++)
            {
                wiiMoteALedsCoordY[i] = wiiMoteALedsCoord[i].X;
            }
            Array.Sort(wiiMoteALedsCoordY, wiiMoteALedsCoord);

            bool foundMatchingPair = false;

            // Takes the first pair whose X gap, as a fraction of the width, lies strictly between
            // the two width thresholds and whose Y gap, as a fraction of the height, is below the
            // height threshold. With the defaults, gaps of 5% of the width and 2% of the height
            // pass.
            for (i = 0; i < wiiMoteALedsCoord.Length; i++)
            {
                for (int j = i + 1; j < wiiMoteALedsCoord.Length; j++)
                {
                    if (Math.Abs((double)(wiiMoteALedsCoord[i].X - wiiMoteALedsCoord[j].X) / (double)this.wiiMoteResolutionWidth) > this.minWidthBetweenFramesLeds && Math.Abs((double)(wiiMoteALedsCoord[i].X - wiiMoteALedsCoord[j].X) / (double)this.wiiMoteResolutionWidth) < this.maxWidthBetweenFramesLeds &&
                        Math.Abs((double)(wiiMoteALedsCoord[i].Y - wiiMoteALedsCoord[j].Y) / (double)this.wiiMoteResolutionHeight) < this.maxHeightBetweenFramesLeds)
                    {
                        returnValue[0][0] = wiiMoteALedsCoord[i];
                        returnValue[0][1] = wiiMoteALedsCoord[j];
                        foundMatchingPair = true;
                    }
                    if (foundMatchingPair) break;
                }
                if (foundMatchingPair) break;
            }
            // A second test requires a Y gap under 5% of the height, which is tighter than the
            // default 5.208%. If that test fails, or no pair was found (for example with fewer
            // than two LEDs), the result is an empty outer array rather than null.
            if (!(returnValue[0][0].X != -1 && Math.Abs(returnValue[0][0].Y - returnValue[0][1].Y) / (double)this.wiiMoteResolutionHeight < 0.05))
            {
                returnValue = new Point[0][];
            }
            return returnValue;
        }

        public Point3DF WiiMoteAPosition
        {
            get { return this.wiiMoteAPosition; }
            set { this.wiiMoteAPosition = value; }
        }

        public Point3DF WiiMoteBPosition
        {
            get { return this.wiiMoteBPosition; }
            set { this.wiiMoteBPosition = value; }
        }

        public double WiiMoteCameraFieldOfVision
        {
            get { return this.wiiMoteCameraFieldOfVision; }
            // Values outside 0 to 2π radians are ignored, and the old value stays.
            set { if ((value >= 0) && (value <= Math.PI * 2)) { this.wiiMoteCameraFieldOfVision = value; } }
        }

        public ResolutionWidth WiiMoteResolutionWidth
        {
            get { return this.wiiMoteResolutionWidth; }
            set { this.wiiMoteResolutionWidth = value; }
        }

        public ResolutionHeight WiiMoteResolutionHeight
        {
            get { return this.wiiMoteResolutionHeight; }
            set { this.wiiMoteResolutionHeight = value; }
        }

        public double MaxWidthBetweenFramesLeds
        {
            get { return this.maxWidthBetweenFramesLeds * 100.0; }
            set
            {
                // The setter takes a percentage, so 5 stores 0.05. The first branch covers every
                // value strictly between 0 and 100. The second therefore applies only to 100 or
                // more, stored as 0.99, and the third only to 0 or less, stored as 0.01.
                if (value > 0.0 && value < 100.0) this.maxWidthBetweenFramesLeds = value / 100.0;
                else if (value > 99.0) this.maxWidthBetweenFramesLeds = 0.99;
                else if (value < 1.0) this.maxWidthBetweenFramesLeds = 0.01;
            }
        }

        public double MaxHeightBetweenFramesLeds
        {
            get { return this.maxHeightBetweenFramesLeds * 100.0; }
            set
            {
                // Same percentage rules as MaxWidthBetweenFramesLeds.
                if (value > 0.0 && value < 100.0) this.maxHeightBetweenFramesLeds = value / 100.0;
                else if (value > 99.0) this.maxHeightBetweenFramesLeds = 0.99;
                else if (value < 1.0) this.maxHeightBetweenFramesLeds = 0.01;
            }
        }

        public double MinWidthBetweenFramesLeds
        {
            get { return this.minWidthBetweenFramesLeds * 100.0; }
            set
            {
                // Same rules: 0.5 stores 0.005, while 0 or a negative value stores 0.01.
                if (value > 0.0 && value < 100.0) this.minWidthBetweenFramesLeds = value / 100.0;
                else if (value > 99.0) this.minWidthBetweenFramesLeds = 0.99;
                else if (value < 1.0) this.minWidthBetweenFramesLeds = 0.01;
            }
        }
    }
}
