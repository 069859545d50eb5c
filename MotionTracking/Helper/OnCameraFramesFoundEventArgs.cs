using System;

namespace MotionTracking
{
    /// <summary>
    /// Carries no data; the event itself signals that frames were found.
    /// </summary>
    public class OnCameraFramesFoundEventArgs : EventArgs
    {
        /// <summary>
        /// Create new instance of OnCameraFramesFoundEventArgs.
        /// </summary>
        public OnCameraFramesFoundEventArgs()
        {

        }
    }
}
