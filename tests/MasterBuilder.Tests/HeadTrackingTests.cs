using System;
using System.Drawing;
using MotionTracking;
using Xunit;

namespace MasterBuilder.Tests
{
    public class HeadTrackingTests
    {
        private const double FIELD_OF_VISION = 0.7679448708775052;

        private static HeadTracking Head()
        {
            // The cameras are 0.69 apart on X, at -0.345 and 0.345.
            return new HeadTracking(FIELD_OF_VISION, ResolutionWidth._1024, ResolutionHeight._768, new Point3DF(-0.345f, 0f, 0f), new Point3DF(0.345f, 0f, 0f));
        }

        [Fact]
        public void TwoCamerasPlaceADiodeIn3D()
        {
            HeadTracking head = Head();
            Point3DF led = head.Get3DCoord(new Point(612, 384), new Point(412, 384));
            // Each point is 100 pixels from the centre 512, so Z = 0.69 / (2 tan(100/1024 x
            // field)). The point midway between the cameras, at the centre row, gives X and Y of
            // 0.
            Assert.Equal(0.69 / (2 * Math.Tan(100.0 / 1024 * FIELD_OF_VISION)), led.Z, 3);
            Assert.Equal(0, led.X, 3);
            Assert.Equal(0, led.Y, 3);
            // Equal points give Z 0 instead of dividing by zero.
            Assert.Equal(0, head.Get3DCoord(new Point(500, 300), new Point(500, 300)).Z);

            // Points are paired by index. The second pair differs only in Y, so its Z is 0.
            Point3DF[] leds = head.Get3DCoordArray(new[] { new Point(612, 384), new Point(500, 1) }, new[] { new Point(412, 384), new Point(500, 2) });
            Assert.Equal(led.Z, leds[0].Z);
            Assert.Equal(0, leds[1].Z);
            // Arrays of different lengths give null.
            Assert.Null(head.Get3DCoordArray(new[] { new Point(612, 384) }, new Point[0]));
        }

        [Fact]
        public void DistanceFollowsTheGlassesSpacing()
        {
            HeadTracking head = Head();
            // 40 pixels of spacing give 401.2007 whichever point comes first.
            Assert.Equal(401.2007, head.ProcessDisToWiiMotes(new PointF(500, 300), new PointF(540, 300)), 3);
            Assert.Equal(head.ProcessDisToWiiMotes(new PointF(540, 300), new PointF(500, 300)), head.ProcessDisToWiiMotes(new PointF(500, 300), new PointF(540, 300)));
        }

        [Fact]
        public void FramesLedsAreTheCloseLevelPairOrNone()
        {
            HeadTracking head = Head();
            // Of three points, only the pair 40 apart and 2 apart in height qualifies, and it
            // comes back with the left point first.
            Point[][] pair = head.GetFramesLeds(new[] { new Point(100, 700), new Point(540, 302), new Point(500, 300) });
            Assert.Equal(new[] { new Point(500, 300), new Point(540, 302) }, pair[0]);
            // Points 800 apart, or 60 apart in height, make no pair.
            Assert.Empty(head.GetFramesLeds(new[] { new Point(100, 300), new Point(900, 300), new Point(500, 100) }));
            Assert.Empty(head.GetFramesLeds(new[] { new Point(500, 300), new Point(540, 360) }));
        }
    }
}
