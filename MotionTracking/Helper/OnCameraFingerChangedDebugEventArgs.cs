/*
 * Carries a camera frame, rotated 180 degrees and turned into a Bitmap, together with the list of
 * diode positions found, for a debug event.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MotionTracking
{
    public class OnCameraFingerChangedDebugEventArgs : EventArgs
    {
        private Bitmap image;
        private List<Point> diodesPositionList;

        public OnCameraFingerChangedDebugEventArgs(Image<Bgr, byte> imageTemp, List<Point> diodesPositionListTemp)
        {
            // Flipping vertically and then horizontally rotates the image by 180 degrees. Both
            // intermediate images are disposed when the using blocks end, while the Bitmap is
            // kept.
            using (Image<Bgr, byte> flipped = imageTemp.Flip(FLIP.VERTICAL))
            using (Image<Bgr, byte> flippedTwice = flipped.Flip(FLIP.HORIZONTAL))
                this.image = flippedTwice.ToBitmap();
            this.diodesPositionList = diodesPositionListTemp;
        }

        public Bitmap Image
        {
            get { return this.image; }
        }

        public List<Point> DiodesPositionList
        {
            get { return this.diodesPositionList; }
        }
    }
}
