// Stand-in for Emgu CV 2.x, namespace Emgu.CV.CvEnum: the enum members that MotionTracking uses.
namespace Emgu.CV.CvEnum
{
    public enum CAP_PROP
    {
        CV_CAP_PROP_FRAME_WIDTH = 3,
        CV_CAP_PROP_FRAME_HEIGHT = 4
    }

    public enum FLIP
    {
        HORIZONTAL = 1,
        VERTICAL = 2
    }

    public enum CHAIN_APPROX_METHOD
    {
        CV_LINK_RUNS = 5
    }

    public enum RETR_TYPE
    {
        CV_RETR_TREE = 3
    }
}
