// Stand-in for Managed DirectX 1.1, namespace Microsoft.DirectX.Direct3D (Microsoft.DirectX.Direct3D.dll and
// Microsoft.DirectX.Direct3DX.dll): a renderer, reduced to the members that Master_Builder calls.
// The device binds to its window's handle and keeps the states that it is given. Present shows the frame in the
// window: the clear colour, the sprites' textures, the texts, and the coloured primitives as flat polygons through
// World x View x Projection and the viewport. Meshes and textured primitives are not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1 }
    [Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20 }
    public enum SwapEffect { Discard = 1 }
    public enum DepthFormat { D16 = 80 }
    public enum RenderStates { NormalizeNormals = 143 }
    public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }
    public enum LightType { Directional = 3 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum PrimitiveType { TriangleList = 4, TriangleStrip = 5 }
    [Flags] public enum Usage { None = 0, WriteOnly = 8, Dynamic = 0x200 }
    public enum Pool { Default = 0, Managed = 1 }
    [Flags] public enum LockFlags { None = 0 }
    [Flags] public enum VertexFormats { Position = 2, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }
    [Flags] public enum MeshFlags { Managed = 0x220 }
    [Flags] public enum SpriteFlags { AlphaBlend = 0x10 }
    public enum Format { Unknown = 0 }
    [Flags] public enum Filter { None = 1 }
    public enum FontWeight { Regular = 400, Bold = 700 }
    public enum CharacterSet { Default = 1 }
    public enum Precision { Default = 0 }
    public enum FontQuality { AntiAliased = 4 }
    [Flags] public enum PitchAndFamily { Default = 0, DefaultPitch = 0 }
    [Flags] public enum DrawTextFormat { Center = 1 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinZ;
        public float MaxZ;
    }

    public struct Material
    {
        public Color Diffuse;
        public Color Ambient;
        public Color Specular;
        public float SpecularSharpness;
    }

    public struct ExtendedMaterial
    {
        public Material Material3D;
        public string TextureFilename;
    }

    public class Light
    {
        public LightType Type;
        public Color Diffuse;
        public Vector3 Direction;
        public bool Enabled;
    }

    public class LightsCollection
    {
        private Dictionary<int, Light> lights = new Dictionary<int, Light>();

        public Light this[int index]
        {
            get
            {
                if (!lights.ContainsKey(index))
                    lights[index] = new Light();
                return lights[index];
            }
        }
    }

    public class RenderStateManager
    {
        public Blend SourceBlend;
        public Blend DestinationBlend;
        public bool AlphaBlendEnable;
        public bool Lighting;
    }

    public class Transforms
    {
        public Matrix World = Matrix.Identity;
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
    }

    public sealed class CustomVertex
    {
        public struct PositionNormalTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
            public Vector3 Position;
            public Vector3 Normal;
            public float Tu;
            public float Tv;
        }

        public struct PositionNormalColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Diffuse;
            public Vector3 Position;
            public Vector3 Normal;
            public int Color;
        }

        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public Vector3 Position;
            public int Color;
        }
    }

    public class Device
    {
        private readonly Control window;
        private readonly IntPtr handle;
        private Bitmap frame;
        internal Graphics graphics;
        private Dictionary<RenderStates, bool> renderStates = new Dictionary<RenderStates, bool>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private VertexBuffer streamSource;

        public RenderStateManager RenderState = new RenderStateManager();
        public Transforms Transform = new Transforms();
        public LightsCollection Lights = new LightsCollection();
        public Material Material;
        public VertexFormats VertexFormat;
        public IndexBuffer Indices;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters[] presentationParameters)
        {
            window = renderWindow;
            handle = renderWindow.Handle;
        }

        public Viewport Viewport
        {
            // This is rebuilt from the window's client size on each read. Direct3D returns the
            // viewport that is set on the device.
            get { return new Viewport { Width = window.ClientSize.Width, Height = window.ClientSize.Height, MaxZ = 1 }; }
        }

        public void SetRenderState(RenderStates state, bool value)
        {
            renderStates[state] = value;
        }

        public void SetTexture(int stage, Texture texture)
        {
            textures[stage] = texture;
        }

        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
        {
            streamSource = streamData;
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            // The flags are ignored: there is no depth buffer, and the colour target is always
            // cleared.
            Size size = new Size(Math.Max(1, window.ClientSize.Width), Math.Max(1, window.ClientSize.Height));
            if (frame == null || frame.Size != size)
            {
                frame = new Bitmap(size.Width, size.Height);
                graphics = Graphics.FromImage(frame);
            }
            graphics.Clear(color);
        }

        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }

        // Textured primitives are not drawn.
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount)
        {
        }

        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
        {
            Vector3[] positions;
            int[] colors;
            if (vertexStreamZeroData is CustomVertex.PositionColored[])
            {
                CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])vertexStreamZeroData;
                positions = vertices.Select(v => v.Position).ToArray();
                colors = vertices.Select(v => v.Color).ToArray();
            }
            else if (vertexStreamZeroData is CustomVertex.PositionNormalColored[])
            {
                CustomVertex.PositionNormalColored[] vertices = (CustomVertex.PositionNormalColored[])vertexStreamZeroData;
                positions = vertices.Select(v => v.Position).ToArray();
                colors = vertices.Select(v => v.Color).ToArray();
            }
            else
                return;

            PointF[] screen = new PointF[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                Vector3 p = positions[i];
                p.Project(Viewport, Transform.Projection, Transform.View, Transform.World);
                screen[i] = new PointF(p.X, p.Y);
            }
            // Each triangle is filled flat with its first vertex's colour and painted in call
            // order, with no depth test. Direct3D interpolates the vertex colours across the
            // triangle and can depth-test.
            for (int t = 0; t < primitiveCount; t++)
            {
                int first = primitiveType == PrimitiveType.TriangleStrip ? t : 3 * t;
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(colors[first])))
                    graphics.FillPolygon(brush, new PointF[] { screen[first], screen[first + 1], screen[first + 2] });
            }
        }

        public void Present()
        {
            if (window.Visible && frame != null)
                using (Graphics target = Graphics.FromHwnd(handle))
                    target.DrawImageUnscaled(frame, 0, 0);
        }
    }

    public class Texture
    {
        internal readonly Bitmap image;

        internal Texture(Bitmap image)
        {
            this.image = image;
        }
    }

    public sealed class TextureLoader
    {
        // The code writes its paths with backslashes: they are folder separators.
        internal static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public static Texture FromFile(Device device, string srcFile)
        {
            using (FileStream file = File.OpenRead(LocalPath(srcFile)))
            using (Image image = Image.FromStream(file))
                return new Texture(new Bitmap(image));
        }

        public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage,
            Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            // Size, mip levels, usage, format, pool and filters are ignored in this stub.
            // Direct3DX can scale the image to the size asked for.
            Texture texture = FromFile(device, srcFile);
            texture.image.MakeTransparent(Color.FromArgb(colorKey));
            return texture;
        }
    }

    public class Sprite
    {
        private readonly Device device;

        public Sprite(Device device)
        {
            this.device = device;
        }

        public void Begin(SpriteFlags flags)
        {
        }

        public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, int color)
        {
            // The color argument is ignored in this stub, whereas Direct3DX tints the texture by
            // it.
            device.graphics.DrawImage(srcTexture.image, new RectangleF(position.X - center.X, position.Y - center.Y,
                srcRectangle.Width, srcRectangle.Height), srcRectangle, GraphicsUnit.Pixel);
        }

        public void Draw(Texture srcTexture, Vector3 center, Vector3 position, int color)
        {
            Draw(srcTexture, new Rectangle(Point.Empty, srcTexture.image.Size), center, position, color);
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Font
    {
        private readonly Device device;
        private readonly System.Drawing.Font font;

        public Font(Device device, int height, int width, FontWeight weight, int miplevels, bool italic, CharacterSet charset,
            Precision outputPrecision, FontQuality quality, PitchAndFamily pitchFamily, string faceName)
        {
            this.device = device;
            font = new System.Drawing.Font(faceName, height, weight >= FontWeight.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            using (StringFormat layout = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
            using (SolidBrush brush = new SolidBrush(color))
            {
                if ((format & DrawTextFormat.Center) != 0)
                    layout.Alignment = StringAlignment.Center;
                device.graphics.DrawString(text, font, brush, rect, layout);
            }
            // This returns the rectangle's height, unlike Direct3DX, which returns the height of
            // the text drawn.
            return rect.Height;
        }
    }

    public class VertexBuffer
    {
        private object data;

        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
        {
        }

        internal VertexBuffer(object data)
        {
            this.data = data;
        }

        public void SetData(object data, int lockAtOffset, LockFlags flags)
        {
            this.data = data;
        }

        public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
        {
            return new GraphicsStream(data);
        }

        public void Unlock()
        {
        }
    }

    public class IndexBuffer
    {
        private object data;

        public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
        {
        }

        public void SetData(object data, int lockAtOffset, LockFlags flags)
        {
            this.data = data;
        }
    }

    public class MeshOptions
    {
        public MeshFlags Value;
    }

    /// <summary>
    /// A mesh read from a text .x file: its vertices' positions, in one subset with a plain material and no texture.
    /// </summary>
    public class Mesh
    {
        private readonly Vector3[] positions;

        public readonly MeshOptions Options;
        public readonly VertexFormats VertexFormat;

        private Mesh(Vector3[] positions, MeshFlags options, VertexFormats vertexFormat)
        {
            this.positions = positions;
            Options = new MeshOptions { Value = options };
            VertexFormat = vertexFormat;
        }

        public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
        {
            string text = File.ReadAllText(TextureLoader.LocalPath(filename));
            float[] numbers = Regex.Matches(text.Substring(text.IndexOf("Mesh", StringComparison.Ordinal)), @"-?\d+(\.\d+)?")
                .Cast<Match>().Select(n => float.Parse(n.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Vector3[] positions = new Vector3[(int)numbers[0]];
            for (int i = 0; i < positions.Length; i++)
                positions[i] = new Vector3(numbers[1 + 3 * i], numbers[2 + 3 * i], numbers[3 + 3 * i]);
            materials = new ExtendedMaterial[] { new ExtendedMaterial { Material3D = new Material { Diffuse = Color.White } } };
            return new Mesh(positions, options, VertexFormats.Position);
        }

        public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
        {
            return new Mesh(positions, options, vertexFormat);
        }

        /// <summary>
        /// This leaves the mesh unchanged, unlike Direct3DX, which computes a normal for each
        /// vertex.
        /// </summary>
        public void ComputeNormals()
        {
        }

        public VertexBuffer VertexBuffer
        {
            get { return new VertexBuffer(positions); }
        }

        public int NumberVertices
        {
            get { return positions.Length; }
        }

        // Meshes are not drawn.
        public void DrawSubset(int attributeID)
        {
        }

        // The vertices are a managed array: nothing to release.
        public void Dispose()
        {
        }
    }

    public sealed class Geometry
    {
        /// <summary>
        /// The sphere around the vertices: centred on their mean, its radius reaching the farthest.
        /// </summary>
        public static float ComputeBoundingSphere(GraphicsStream pointsFvf, int numVertices, VertexFormats vertexFormat, out Vector3 center)
        {
            Vector3[] points = (Vector3[])pointsFvf.data;
            center = new Vector3(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
            Vector3 c = center;
            return (float)Math.Sqrt(points.Max(p => Vector3.Dot(Vector3.Subtract(p, c), Vector3.Subtract(p, c))));
        }
    }
}
