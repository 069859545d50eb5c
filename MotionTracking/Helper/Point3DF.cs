/*
 * Holds a single-precision point in three dimensions, the type that HeadTracking's triangulation
 * returns.
 */
namespace MotionTracking
{
    public struct Point3DF
    {
        public float X;
        public float Y;
        public float Z;

        public Point3DF(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
