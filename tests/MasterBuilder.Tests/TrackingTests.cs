using System;
using System.IO;
using System.Windows.Forms;
using Master_Builder;
using Microsoft.DirectX;
using Xunit;

namespace MasterBuilder.Tests
{
    /// <summary>
    /// Finger and head tracking in the running program, on frames that the camera stand-in plays as they come.
    /// </summary>
    public class TrackingTests
    {
        private const int BUTTON_Y = 653, BUTTON_1_X = 377, BUTTON_2_X = 477;

        /// <summary>
        /// The folder starts empty, so the camera sees nothing until a test adds frames. 300 ms
        /// lets 30 frames of holding complete a selection.
        /// </summary>
        private static Game Start()
        {
            Game game = new Game(Frames.Folder());
            game.Form.SelectSpan = TimeSpan.FromMilliseconds(300);
            return game;
        }

        private static string Folder()
        {
            // Game.Start put the folder in CAPTURE_FRAMES.
            return Environment.GetEnvironmentVariable("CAPTURE_FRAMES");
        }

        // Holds the first diode on a button for the selection time, then shows a second diode at one place, then at another.
        private static void HoldWithSecond(int x, int y, int secondX, int secondY, int thenX, int thenY)
        {
            // 30 frames on the button, then 5 frames for each place of the second diode.
            Frames.Add(Folder(), Frames.Repeat(30, Frames.Diode(x, y)), Frames.Repeat(5, Frames.Diode(x, y), Frames.Diode(secondX, secondY)),
                Frames.Repeat(5, Frames.Diode(x, y), Frames.Diode(thenX, thenY)));
        }

        [Fact]
        public void HoldingAddStonePlacesOneWhereTheDiodeIsLost()
        {
            using (Game game = Start())
            {
                // Holding on the button, moving to (512, 300), and losing the diode over 12 blank
                // frames places the stone. The waits below follow the states in order.
                Frames.Add(Folder(), Frames.Repeat(30, Frames.Diode(BUTTON_1_X, BUTTON_Y)), Frames.Repeat(10, Frames.Diode(512, 300)), Frames.Repeat(12));
                Assert.True(Game.Pump(() => game.Form.CursorState == WinForm.SELECTION_IN_PROCESS_MENU_ITEM));
                Assert.True(Game.Pump(() => game.Form.CursorState == WinForm.DRAG_ADD_STONE));
                Assert.True(Game.Pump(() => game.Scene.NewCuboidPlace != null && game.Scene.BoolNewCuboidPlace));
                Assert.True(Game.Pump(() => game.Scene.listCuboids[SceneManager.TYPE_STONE].Count == 1));
            }
        }

        [Fact]
        public void GrabbedObjectFollowsTheDiodeAndTheSecondDiodeLiftsIt()
        {
            using (Game game = Start())
            {
                game.Key(Keys.C);
                Cuboid stone = game.Scene.listCuboids[SceneManager.TYPE_STONE][0];
                Vector3 onStone = game.Form.centerCursorOnCuboid(stone);
                int x = (int)onStone.X, y = (int)onStone.Y;
                // Hold on the stone, move 100 pixels right, then add a second diode at Y 300 and
                // then at Y 200 to lift it.
                Frames.Add(Folder(), Frames.Repeat(30, Frames.Diode(x, y)), Frames.Repeat(5, Frames.Diode(x + 100, y)),
                    Frames.Repeat(5, Frames.Diode(x + 100, y), Frames.Diode(200, 300)), Frames.Repeat(5, Frames.Diode(x + 100, y), Frames.Diode(200, 200)));
                Assert.True(Game.Pump(() => game.Form.CursorState == WinForm.SELECTION_IN_PROCESS_OBJECT));
                Assert.True(Game.Pump(() => game.Scene.Grabbed));
                Assert.True(Game.Pump(() => stone.X > .9f));
                Assert.True(Game.Pump(() => stone.Y > .9f));
                // Losing the diodes releases the stone, which falls back to rest.
                Frames.Add(Folder(), Frames.Repeat(12));
                Assert.True(Game.Pump(() => !game.Scene.Grabbed));
                Assert.True(Game.Pump(() => stone.Y < .01f));
            }
        }

        [Fact]
        public void TwoDiodesStretchAPillar()
        {
            using (Game game = Start())
            {
                game.Key(Keys.P);
                Cuboid pilar = game.Scene.listCuboids[SceneManager.TYPE_PILAR][0];
                // (247, 648) is the handling tab.
                game.Down(247, 648);
                game.Up(247, 648);
                HoldWithSecond(BUTTON_2_X, BUTTON_Y, 200, 500, 200, 400);
                Assert.True(Game.Pump(() => game.Form.CursorState == WinForm.DRAG_STRETCH_PILAR));
                Assert.True(Game.Pump(() => pilar.SizeY > 2.9f));
            }
        }

        [Fact]
        public void TwoDiodesStretchAFloor()
        {
            using (Game game = Start())
            {
                game.Scene.addFloor(-3f, .001f, -2f, 2f, .1f, 2f);
                Cuboid floor = game.Scene.listCuboids[SceneManager.TYPE_FLOOR][0];
                Vector3 onFloor = game.Form.centerCursorOnCuboid(floor);
                game.Down((int)onFloor.X, (int)onFloor.Y);
                game.Up((int)onFloor.X, (int)onFloor.Y);
                // The floor is selected and has settled before the stretch button is held.
                game.Settle();
                game.Down(247, 648);
                game.Up(247, 648);
                HoldWithSecond(BUTTON_2_X, BUTTON_Y, 200, 500, 150, 400);
                Assert.True(Game.Pump(() => game.Form.CursorState == WinForm.DRAG_STRETCH_FLOOR));
                Assert.True(Game.Pump(() => floor.SizeZ > 2.9f));
                Frames.Add(Folder(), Frames.Repeat(12));
                Assert.True(Game.Pump(() => game.Form.CursorState != WinForm.DRAG_STRETCH_FLOOR));
                Assert.Equal(2.5f, floor.SizeX, 1);
                Assert.Equal(3f, floor.SizeZ, 1);
            }
        }

        [Fact]
        public void TwoDiodesSetTheSelectionTimeAndLosingTheFirstClosesThePopup()
        {
            using (Game game = Start())
            {
                game.Down(247, 678);
                game.Up(247, 678);
                HoldWithSecond(BUTTON_1_X, BUTTON_Y, 177, 400, 127, 400);
                // Then 150 pixels more between the diodes at once: one and a half seconds more.
                Frames.Add(Folder(), Frames.Repeat(5, Frames.Diode(BUTTON_1_X, BUTTON_Y), Frames.Diode(127, 400)),
                    Frames.Repeat(5, Frames.Diode(BUTTON_1_X, BUTTON_Y), Frames.Diode(777, 400)), Frames.Repeat(12));
                Assert.True(Game.Pump(() => game.Form.popup.Active));
                // The first change of spacing sets 0.8 seconds. The second adds 1.5, which gives
                // about 2300 ms.
                Assert.True(Game.Pump(() => game.Form.popup.Text == "Selection Time :\n0.8 seconds"));
                Assert.True(Game.Pump(() => !game.Form.popup.Active));
                Assert.InRange(game.Form.SelectSpan.TotalMilliseconds, 2250, 2350);
            }
        }

        [Fact]
        public void GlassesMoveTheViewUntilHeadTrackingIsSwitchedOff()
        {
            StringWriter console = new StringWriter();
            TextWriter standard = Console.Out;
            // The view position is written to the console. The writer is put back in the finally
            // block so later tests print normally.
            Console.SetOut(console);
            try
            {
                using (Game game = Start())
                {
                    // Two diodes 40 apart at one height count as glasses and move the view.
                    Frames.Add(Folder(), Frames.Repeat(20, Frames.Diode(400, 300), Frames.Diode(440, 300)));
                    Assert.True(Game.Pump(() => game.Get<float>("camX") != 0));
                    float camX = game.Get<float>("camX");
                    Assert.NotEqual(-8, game.Get<float>("camZ"));
                    Assert.Contains(camX.ToString(), console.ToString());

                    // The options tab, then button 2, which switches head tracking off.
                    game.Down(247, 678);
                    game.Up(247, 678);
                    game.Down(BUTTON_2_X, BUTTON_Y);
                    game.Up(BUTTON_2_X, BUTTON_Y);
                    Frames.Add(Folder(), Frames.Repeat(20, Frames.Diode(700, 300), Frames.Diode(740, 300)));
                    // The condition is never met, so this just lets 3 seconds of frames play; its
                    // false result is ignored.
                    Game.Pump(() => false, 3);
                    Assert.Equal(camX, game.Get<float>("camX"));
                }
            }
            finally
            {
                Console.SetOut(standard);
            }
        }
    }
}
