using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Master_Builder;
using MotionTracking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MasterBuilder.Tests
{
    /// <summary>
    /// The game as Program starts it, short of Application.Run, with the camera playing the frames of a folder.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public readonly WinForm Form;

        /// <summary>
        /// CAPTURE_FRAMES and the current directory belong to the whole process, which is why the
        /// assembly turns off parallel tests.
        /// </summary>
        public Game(string framesFolder = null)
        {
            // A null folder removes the variable.
            Environment.SetEnvironmentVariable("CAPTURE_FRAMES", framesFolder);
            // Files opened by relative path are then looked for next to the test assembly.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // These steps follow the order Program uses.
            Form = new WinForm();
            Form.LoadHeightData();
            Form.InitializeDevice();
            Form.InitializeCamera();
            Form.initializeFingersTracking();
            Form.InitializeHeadTracking();
            Form.BeginTracking();
            Form.LoadTexturesAndMaterials();
            Form.loadMenuAndBoxes();
            Form.LoadMeshes();
            Form.VertexDeclaration();
            Form.IndicesDeclaration();
        }

        public SceneManager Scene { get { return Get<SceneManager>("sceneManager"); } }
        internal Master_Builder.Menu Menu { get { return Form.pMenu; } }

        public T Get<T>(string field)
        {
            // An unknown field name makes GetField return null and this line throw. A field of
            // another type fails the cast.
            return (T)typeof(WinForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        private void Raise(string method, EventArgs e)
        {
            // This calls the protected handler directly and synchronously; no window message is
            // involved.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { e });
        }

        public void Key(Keys key)
        {
            Raise("OnKeyDown", new KeyEventArgs(key));
        }

        public void Down(int x, int y) { Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Move(int x, int y) { Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
        public void Up(int x, int y) { Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }

        /// <summary>
        /// Runs the form's timer until the falling objects rest.
        /// </summary>
        public void Settle()
        {
            // Capped at 1000 ticks so a stack that never rests cannot hang the test. The handler
            // gets a null sender.
            for (int i = 0; i < 1000 && Form.ObjRelease; i++)
                typeof(WinForm).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Handles the form's queued messages (the camera's events among them) until the condition holds.
        /// </summary>
        public static bool Pump(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Application.DoEvents();
                // Without the pause, the loop would spin between checks.
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        public void Dispose()
        {
            Get<MotionTracking.Camera>("motionTracking").Dispose();
            Form.Dispose();
        }
    }
}
