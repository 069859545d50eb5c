// Stand-in for Managed DirectX 1.1, namespace Microsoft.DirectX (Microsoft.DirectX.dll): the members that Master_Builder calls.
// Matrix and Vector3 do the real maths, with Direct3D's conventions (left-handed, row vectors).
using System;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.DirectX
{
    public struct Matrix
    {
        /// <summary>
        /// Unlike Managed DirectX, whose Matrix exposes the public fields M11 to M44, this stub
        /// keeps its entries private and reads them only through the internal indexer.
        /// </summary>
        private float[] m; // 4x4, row after row

        private Matrix(params float[] values)
        {
            m = values;
        }

        internal float this[int row, int column]
        {
            get { return m == null ? 0 : m[row * 4 + column]; }
        }

        public static Matrix Identity
        {
            get { return Scaling(1, 1, 1); }
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            return new Matrix(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        public static Matrix Translation(Vector3 v)
        {
            return Translation(v.X, v.Y, v.Z);
        }

        public static Matrix RotationX(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2), xScale = yScale / aspectRatio;
            float q = zfarPlane / (zfarPlane - znearPlane);
            return new Matrix(xScale, 0, 0, 0, 0, yScale, 0, 0, 0, 0, q, 1, 0, 0, -znearPlane * q, 0);
        }

        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(Vector3.Subtract(cameraTarget, cameraPosition));
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] product = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++)
                        product[r * 4 + c] += left[r, k] * right[k, c];
            return new Matrix(product);
        }

        // Gauss-Jordan elimination with partial pivoting.
        internal Matrix Inverse()
        {
            double[,] a = new double[4, 8];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                    a[r, c] = this[r, c];
                a[r, 4 + r] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                for (int c = 0; c < 8; c++)
                {
                    double swap = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = swap;
                }
                double p = a[col, col];
                for (int c = 0; c < 8; c++)
                    a[col, c] /= p;
                for (int r = 0; r < 4; r++)
                    if (r != col)
                    {
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++)
                            a[r, c] -= f * a[col, c];
                    }
            }
            float[] inverse = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    inverse[r * 4 + c] = (float)a[r, 4 + c];
            return new Matrix(inverse);
        }

        // (v, 1) * this, divided by w.
        internal Vector3 TransformCoordinate(Vector3 v)
        {
            float[] result = new float[4];
            for (int c = 0; c < 4; c++)
                result[c] = v.X * this[0, c] + v.Y * this[1, c] + v.Z * this[2, c] + this[3, c];
            return new Vector3(result[0] / result[3], result[1] / result[3], result[2] / result[3]);
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float valueX, float valueY, float valueZ)
        {
            X = valueX;
            Y = valueY;
            Z = valueZ;
        }

        /// <summary>
        /// Subtract, Cross, Dot and Normalize are internal in this stub, while Managed DirectX
        /// makes them public static methods, so code outside this assembly cannot call them.
        /// </summary>
        internal static Vector3 Subtract(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static Vector3 Normalize(Vector3 v)
        {
            float length = (float)Math.Sqrt(Dot(v, v));
            return new Vector3(v.X / length, v.Y / length, v.Z / length);
        }

        /// <summary>
        /// From object space to the viewport: x and y in pixels, z in the viewport's depth range.
        /// </summary>
        public void Project(Viewport viewport, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 v = (world * view * projection).TransformCoordinate(this);
            X = viewport.X + (1 + v.X) * viewport.Width / 2;
            Y = viewport.Y + (1 - v.Y) * viewport.Height / 2;
            Z = viewport.MinZ + v.Z * (viewport.MaxZ - viewport.MinZ);
        }

        /// <summary>
        /// From the viewport back to object space: the inverse of Project.
        /// </summary>
        public void Unproject(Viewport viewport, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 v = new Vector3((X - viewport.X) / viewport.Width * 2 - 1, 1 - (Y - viewport.Y) / viewport.Height * 2,
                (Z - viewport.MinZ) / (viewport.MaxZ - viewport.MinZ));
            this = (world * view * projection).Inverse().TransformCoordinate(v);
        }
    }

    public struct Vector2
    {
        public float X;
        public float Y;
    }

    /// <summary>
    /// The data of a locked buffer.
    /// </summary>
    public class GraphicsStream
    {
        /// <summary>
        /// Managed DirectX's GraphicsStream derives from System.IO.Stream and can be read and
        /// written. This stub only holds the locked data as an object and offers no stream methods.
        /// </summary>
        internal readonly object data;

        internal GraphicsStream(object data)
        {
            this.data = data;
        }
    }
}
