/*
 * Holds an integer point in three dimensions as three public, mutable fields.
 */
namespace MotionTracking
{
    public struct Point3D
    {
        public int X;
        public int Y;
        public int Z;

        public Point3D(int x, int y, int z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
