using System;
using System.Drawing;

namespace MotionTracking
{
    public class OnCameraFingerLostEventArgs : EventArgs
    {
        private byte diodeLostId;
        /// <summary>
        /// Point is a value type, so this holds a copy of the last known position and is never
        /// updated after construction.
        /// </summary>
        private Point diodeLastPosition;
        /// <summary>
        /// Create new instance of OnCameraFingerLostEventArgs.
        /// </summary>
        /// <param name="diodeLostIdTemp">diode id which was lost.</param>
        /// <param name="diodeLastPositionTemp"> position of diode before it disappeared.</param>
        public OnCameraFingerLostEventArgs(byte diodeLostIdTemp, Point diodeLastPositionTemp)
        {
            // Any byte is accepted as the id; nothing here ties it to a diode reported as found
            // earlier.
            this.diodeLostId = diodeLostIdTemp;
            this.diodeLastPosition = diodeLastPositionTemp;
        }

        /// <summary>
        /// Contains diode id which was lost.
        /// </summary>
        public byte DiodeLostId
        {
            get { return this.diodeLostId; }
        }

        /// <summary>
        /// Contains position of diode before it disappeared.
        /// </summary>
        public Point DiodeLastPosition
        {
            get { return this.diodeLastPosition; }
        }
    }
}
