using System;
using System.Collections.Generic;
using System.Drawing;

namespace MotionTracking
{
    public class OnCameraFingerChangedEventArgs : EventArgs
    {
        private List<Point> diodesPositionList;
        /// <summary>
        /// Create new instance of OnCameraFingerChangedEventArgs.
        /// </summary>
        /// <param name="diodesPositionListTemp">list of diodes which were found.</param>
        public OnCameraFingerChangedEventArgs(List<Point> diodesPositionListTemp)
        {
            // The list is kept by reference, not copied, so later changes by the sender or any
            // handler are seen by all. A null list is passed through unchecked.
            this.diodesPositionList = diodesPositionListTemp;
        }

        /// <summary>
        /// Contains list of diodes which were found.
        /// </summary>
        public List<Point> DiodesPositionList
        {
            get { return this.diodesPositionList; }
        }
    }
}
