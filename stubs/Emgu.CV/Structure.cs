// Stand-in for Emgu CV 2.x, namespace Emgu.CV.Structure: the two colours that MotionTracking uses.
namespace Emgu.CV.Structure
{
    /// <summary>
    /// A colour: its value on each channel of an image.
    /// </summary>
    public interface IColor
    {
        double[] Channels { get; }
    }

    public struct Gray : IColor
    {
        private double intensity;

        public Gray(double intensity)
        {
            this.intensity = intensity;
        }

        public double[] Channels
        {
            get { return new double[] { intensity }; }
        }
    }

    public struct Bgr : IColor
    {
        private double blue, green, red;

        public Bgr(double blue, double green, double red)
        {
            this.blue = blue;
            this.green = green;
            this.red = red;
        }

        public double[] Channels
        {
            get { return new double[] { blue, green, red }; }
        }
    }
}
