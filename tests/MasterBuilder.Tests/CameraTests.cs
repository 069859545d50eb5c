using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MotionTracking;
using Xunit;

namespace MasterBuilder.Tests
{
    public class CameraTests
    {
        private static Camera Connect(string folder)
        {
            Environment.SetEnvironmentVariable("CAPTURE_FRAMES", folder);
            Camera camera = new Camera(ResolutionWidth._640, ResolutionHeight._480, ResolutionWidth._1024, ResolutionHeight._768);
            camera.Connect();
            return camera;
        }

        private static bool Near(Point p, int x, int y)
        {
            return Math.Abs(p.X - x) <= 3 && Math.Abs(p.Y - y) <= 3;
        }

        [Fact]
        public void OneDiodeIsFollowedOnScreenLostAndFoundAgain()
        {
            string folder = Frames.Folder(Frames.Repeat(10, Frames.Diode(300, 200)), Frames.Repeat(12),
                Frames.Repeat(3, Frames.Diode(600, 500)), Frames.Repeat(12));
            List<string> events = new List<string>();
            Bitmap debugImage = null;
            using (Camera camera = Connect(folder))
            {
                camera.CameraFingerChanged += (s, e) =>
                {
                    lock (events)
                        if (Near(e.DiodesPositionList[0], 300, 200) || Near(e.DiodesPositionList[0], 600, 500))
                            events.Add(e.DiodesPositionList[0].X < 450 ? "A" : "B");
                };
                camera.CameraFingerLost += (s, e) => { lock (events) events.Add("lost" + e.DiodeLostId); };
                camera.CameraFingerFound += (s, e) => { lock (events) events.Add("found" + e.DiodeFoundId); };
                camera.CameraFingerDebugChanged += (s, e) => debugImage = e.Image;
                camera.TrackInfraredDiodes();
                Assert.True(Game.Pump(() => { lock (events) return events.LastIndexOf("lost1") > events.IndexOf("B") && events.Contains("B"); }));
            }
            string sequence = string.Join(" ", events.Distinct());
            Assert.Equal("lost2 A lost1 found1 B", sequence);
            Assert.Equal(new Size(640, 480), debugImage.Size);
        }
    }
}
