using System;
using System.Collections.Generic;
using System.Drawing;

namespace MotionTracking
{
    public class OnCameraFramesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// PointF keeps fractional coordinates, unlike the integer Point used for single diodes.
        /// </summary>
        private List<PointF> framesDiodesPositionList;

        /// <summary>
        /// Create new instance of OnCameraFramesChangedEventArgs.
        /// </summary>
        /// <param name="framesDiodesPositionListTemp">list with positions of leds frame.</param>
        public OnCameraFramesChangedEventArgs(List<PointF> framesDiodesPositionListTemp)
        {
            // Stored by reference without copying or a null check, so handlers share the sender's
            // list.
            this.framesDiodesPositionList = framesDiodesPositionListTemp;
        }

        /// <summary>
        /// Contains positions of Leds Frames.
        /// </summary>
        public List<PointF> FramesDiodesPositionList
        {
            get { return this.framesDiodesPositionList; }
        }
    }
}
