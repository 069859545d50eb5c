using System;

namespace MotionTracking
{
    /// <summary>
    /// Carries no data; raising the event is the whole signal.
    /// </summary>
    public class OnCameraFramesLostEventArgs : EventArgs
    {
        /// <summary>
        /// Create new instance of OnCameraFramesLostEventArgs.
        /// </summary>
        public OnCameraFramesLostEventArgs()
        {

        }
    }
}
