using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MotionTracking;
using Xunit;

namespace MasterBuilder.Tests
{
    /// <summary>
    /// Frames are 640x480 and the screen is 1024x768 (the 800x600 test aside), so Near allows a few
    /// pixels for the rounding in Frames.Diode.
    /// </summary>
    public class CameraTests
    {
        private static Camera Connect(string folder)
        {
            // CAPTURE_FRAMES names the folder of frames to play, and it is set before Connect. The
            // mirrored-axes test sets it later than here, after the constructor, but still before
            // Connect.
            Environment.SetEnvironmentVariable("CAPTURE_FRAMES", folder);
            Camera camera = new Camera(ResolutionWidth._640, ResolutionHeight._480, ResolutionWidth._1024, ResolutionHeight._768);
            camera.Connect();
            return camera;
        }

        private static bool Near(Point p, int x, int y)
        {
            // A 3-pixel margin on each axis: Frames.Diode rounds after dividing by 1.6, so one
            // frame pixel is 1.6 screen pixels.
            return Math.Abs(p.X - x) <= 3 && Math.Abs(p.Y - y) <= 3;
        }

        [Fact]
        public void OneDiodeIsFollowedOnScreenLostAndFoundAgain()
        {
            // 10 frames with a diode at (300, 200), 12 blank, 3 with a diode at (600, 500), then
            // 12 blank.
            string folder = Frames.Folder(Frames.Repeat(10, Frames.Diode(300, 200)), Frames.Repeat(12),
                Frames.Repeat(3, Frames.Diode(600, 500)), Frames.Repeat(12));
            List<string> events = new List<string>();
            Bitmap debugImage = null;
            using (Camera camera = Connect(folder))
            {
                camera.CameraFingerChanged += (s, e) =>
                {
                    // Only positions near the two drawn places are recorded. 450 lies midway
                    // between 300 and 600, so A is the first place and B the second.
                    lock (events)
                        if (Near(e.DiodesPositionList[0], 300, 200) || Near(e.DiodesPositionList[0], 600, 500))
                            events.Add(e.DiodesPositionList[0].X < 450 ? "A" : "B");
                };
                camera.CameraFingerLost += (s, e) => { lock (events) events.Add("lost" + e.DiodeLostId); };
                camera.CameraFingerFound += (s, e) => { lock (events) events.Add("found" + e.DiodeFoundId); };
                // The debug image has the frame's size, 640x480, not the screen's.
                camera.CameraFingerDebugChanged += (s, e) => debugImage = e.Image;
                camera.TrackInfraredDiodes();
                // IndexOf gives -1 when B is absent, so the Contains check is needed. Without it,
                // any lost1 would satisfy the comparison.
                Assert.True(Game.Pump(() => { lock (events) return events.LastIndexOf("lost1") > events.IndexOf("B") && events.Contains("B"); }));
            }
            // Distinct keeps each event's first occurrence in order, so the repeated changed
            // events count once each.
            string sequence = string.Join(" ", events.Distinct());
            // Only one diode is ever shown, so diode 2 is reported lost first. Diode 1 is lost in
            // the blank frames and found again at B.
            Assert.Equal("lost2 A lost1 found1 B", sequence);
            Assert.Equal(new Size(640, 480), debugImage.Size);
        }
    
        [Fact]
        public void GlassesAreToldFromTwoFingersByTheirSpacing()
        {
            // First a pair 40 screen pixels apart at one height, then a pair 500 apart.
            string folder = Frames.Folder(Frames.Repeat(12, Frames.Diode(300, 200), Frames.Diode(340, 200)),
                Frames.Repeat(12, Frames.Diode(200, 200), Frames.Diode(700, 200)));
            List<string> events = new List<string>();
            using (Camera camera = Connect(folder))
            {
                camera.CameraFramesChanged += (s, e) => { lock (events) events.Add("glasses" + e.FramesDiodesPositionList.Count); };
                camera.CameraFramesLost += (s, e) => { lock (events) events.Add("glasses lost"); };
                camera.CameraFingerChanged += (s, e) =>
                {
                    // The close pair is expected in the order 340 then 300.
                    lock (events)
                        if (Near(e.DiodesPositionList[0], 200, 200) && Near(e.DiodesPositionList[1], 700, 200))
                            events.Add("fingers");
                        else if (Near(e.DiodesPositionList[0], 340, 200) && Near(e.DiodesPositionList[1], 300, 200))
                            events.Add("close fingers");
                };
                camera.TrackInfraredDiodes();
                Assert.True(Game.Pump(() => { lock (events) return events.Contains("fingers"); }));

                // With the minimum width lowered to 3, the 40-pixel pair is no longer taken as
                // glasses but as two fingers.
                camera.MinWidthBetweenDiodes = 3;
                // These frames are added while the camera is playing. Frames.Add numbers them
                // after the files already in the folder.
                Frames.Add(folder, Frames.Repeat(12, Frames.Diode(300, 200), Frames.Diode(340, 200)));
                Assert.True(Game.Pump(() => { lock (events) return events.Contains("close fingers"); }));
            }
            Assert.Equal("glasses2 glasses lost fingers close fingers", string.Join(" ", events.Distinct()));
        }

        [Fact]
        public void MirroredAxesScreenSizeAndFramesBeforeLossTakeEffect()
        {
            string folder = Frames.Folder(Frames.Repeat(6, Frames.Diode(300, 200)), Frames.Repeat(6));
            List<string> events = new List<string>();
            // The screen here is 800x600, so the diode drawn for (300, 200) is expected near (566,
            // 407) once both axes are mirrored.
            using (Camera camera = new Camera(ResolutionWidth._640, ResolutionHeight._480, ResolutionWidth._800, ResolutionHeight._600))
            {
                Environment.SetEnvironmentVariable("CAPTURE_FRAMES", folder);
                camera.InverseXAxisState = true;
                camera.InverseYAxisState = true;
                // This is the number of blank frames after which a diode counts as lost.
                camera.NbFramesLostDiode = 3;
                camera.Connect();
                camera.CameraFingerChanged += (s, e) => { lock (events) events.Add(Near(e.DiodesPositionList[0], 566, 407) ? "seen" : "other"); };
                // The debug event comes once per frame, so it is used to count frames.
                camera.CameraFingerDebugChanged += (s, e) => { lock (events) events.Add("frame"); };
                camera.CameraFingerLost += (s, e) => { lock (events) events.Add("lost" + e.DiodeLostId); };
                camera.TrackInfraredDiodes();
                Assert.True(Game.Pump(() => { lock (events) return events.Contains("seen") && events.LastIndexOf("lost1") > events.IndexOf("seen"); }));
            }
            // 2 frames before the glasses count as lost, 4 followed, then lost on the 3rd blank frame.
            Assert.Equal(8, events.GetRange(0, events.IndexOf("lost1")).Count(e => e == "frame"));
        }

        [Fact]
        public void ScatteredPixelsAreFilteredOut()
        {
            // Bright pixels two apart, then a diode.
            Point noise = Frames.Diode(300, 200);
            // A 4x4 grid of single pixels two apart, 16 points in all. The size of 1 passed to
            // Frames.Add below keeps each one a single pixel.
            Point[] pixels = Enumerable.Range(0, 16).Select(i => new Point(noise.X + i % 4 * 2, noise.Y + i / 4 * 2)).ToArray();
            string folder = Frames.Folder();
            Frames.Add(folder, 1, Frames.Repeat(12, pixels));
            Frames.Add(folder, Frames.Repeat(12, Frames.Diode(600, 500)));
            List<string> events = new List<string>();
            using (Camera camera = Connect(folder))
            {
                camera.CameraFingerLost += (s, e) => { lock (events) events.Add("lost" + e.DiodeLostId); };
                camera.CameraFingerFound += (s, e) => { lock (events) events.Add("found" + e.DiodeFoundId); };
                camera.CameraFingerChanged += (s, e) => { lock (events) events.Add("changed"); };
                camera.TrackInfraredDiodes();
                // Waits for a changed event after found1, so the real diode has also been followed
                // and not just found.
                Assert.True(Game.Pump(() => { lock (events) return events.Contains("found1") && events.LastIndexOf("changed") > events.IndexOf("found1"); }));
            }
            // Changed events repeat every frame, so they are left out. The scattered pixels never
            // yield a found event.
            Assert.Equal("lost1 lost2 found1", string.Join(" ", events.Where(e => e != "changed").Distinct()));
        }

        [Fact]
        public void SpacingSettingsAreClamped()
        {
            using (Camera camera = new Camera())
            {
                camera.MinWidthBetweenDiodes = 0;
                // The spacing settings keep to 1..99: 0 becomes 1, 150 becomes 99, and 40 is kept.
                Assert.Equal(1, camera.MinWidthBetweenDiodes, 6);
                camera.MinHeightBetweenDiodes = 150;
                Assert.Equal(99, camera.MinHeightBetweenDiodes, 6);
                camera.MinHeightBetweenDiodes = 40;
                Assert.Equal(40, camera.MinHeightBetweenDiodes, 6);
            }
            HeadTracking head = new HeadTracking();
            head.MaxWidthBetweenFramesLeds = 150;
            Assert.Equal(99, head.MaxWidthBetweenFramesLeds, 6);
            head.MaxHeightBetweenFramesLeds = -5;
            Assert.Equal(1, head.MaxHeightBetweenFramesLeds, 6);
            head.MinWidthBetweenFramesLeds = 20;
            Assert.Equal(20, head.MinWidthBetweenFramesLeds, 6);
            head.WiiMoteCameraFieldOfVision = 1;
            // 7 is not taken at all, clamped or otherwise, and the earlier 1 stays.
            head.WiiMoteCameraFieldOfVision = 7;
            Assert.Equal(1, head.WiiMoteCameraFieldOfVision);
        }
    }
}
