using System;
using System.Drawing;

namespace MotionTracking
{
    public class OnCameraFingerFoundEventArgs : EventArgs
    {
        private byte diodeFoundId;
        /// <summary>
        /// Point is a value type, so this field holds a copy that does not change after the event
        /// is raised.
        /// </summary>
        private Point diodeFoundPosition;
        /// <summary>
        /// Create new instance of OnCameraFingerFoundEventArgs.
        /// </summary>
        /// <param name="diodeFoundIdTemp">diode id which was found.</param>
        /// <param name="diodeFoundPositionTemp">position of diode which was found.</param>
        public OnCameraFingerFoundEventArgs(byte diodeFoundIdTemp, Point diodeFoundPositionTemp)
        {
            // The id is not checked against any range; any byte value from 0 to 255 is accepted.
            this.diodeFoundId = diodeFoundIdTemp;
            this.diodeFoundPosition = diodeFoundPositionTemp;
        }

        /// <summary>
        /// Contains diode id which was found.
        /// </summary>
        public byte DiodeFoundId
        {
            get { return this.diodeFoundId; }
        }

        /// <summary>
        /// Contains position of diode which was found.
        /// </summary>
        public Point DiodeFoundPosition
        {
            get { return this.diodeFoundPosition; }
        }
    }
}
