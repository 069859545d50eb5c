using System.Windows.Forms;
using Master_Builder;
using Microsoft.DirectX;
using Xunit;

namespace MasterBuilder.Tests
{
    /// <summary>
    /// The jobs of the running program, driven by its key and mouse handlers.
    /// </summary>
    public class GameTests
    {
        // Centres of the menu's tab buttons and of the active tab's first buttons, on a 1024x768 screen.
        private const int TAB_X = 247, TAB_CONSTRUCTION_Y = 618, TAB_HANDLING_Y = 648, TAB_OPTIONS_Y = 678;
        /// <summary>
        /// Buttons are 100 pixels apart, starting at 377.
        /// </summary>
        private const int BUTTON_Y = 653, BUTTON_1_X = 377, BUTTON_2_X = 477, BUTTON_3_X = 577, BUTTON_4_X = 677;

        /// <summary>
        /// Down and Up at the same point make a click.
        /// </summary>
        private static void Click(Game game, int x, int y)
        {
            game.Down(x, y);
            game.Up(x, y);
        }

        private static bool CameraConnected(Game game)
        {
            // Reads the camera's private connected flag; exiting through Escape or the exit popup
            // clears it.
            return (bool)typeof(MotionTracking.Camera).GetField("connected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(game.Get<MotionTracking.Camera>("motionTracking"));
        }

        [Fact]
        public void KeysAddMoveAndSelectObjectsAndEscapeQuits()
        {
            using (Game game = new Game())
            {
                game.Key(Keys.C);
                Cuboid stone = game.Scene.listCuboids[SceneManager.TYPE_STONE][0];
                Assert.Equal(0, game.Scene.ActiveObject.Type);
                // The stone at the origin leaves no room for a pillar, so P adds nothing and the
                // stone stays active.
                game.Key(Keys.P);
                Assert.Empty(game.Scene.listCuboids[SceneManager.TYPE_PILAR]);
                Assert.Equal(0, game.Scene.ActiveObject.Type);

                // Six presses of 0.2 take the stone to X 1.2, after which P has room.
                for (int i = 0; i < 6; i++)
                    game.Key(Keys.D);
                Assert.Equal(1.2f, stone.X, 3);
                game.Key(Keys.P);
                Assert.Single(game.Scene.listCuboids[SceneManager.TYPE_PILAR]);
                Assert.Equal(1, game.Scene.ActiveObject.Type);

                // Tab makes the stone the active object again, in place of the new pillar.
                game.Key(Keys.Tab);
                Assert.Equal(0, game.Scene.ActiveObject.Type);
                // Ten steps of 0.2 would pass the pillar, but the stone stops 0.001 clear of it,
                // at 0.801.
                for (int i = 0; i < 10; i++)
                    game.Key(Keys.Q);
                Assert.Equal(0.801f, stone.X, 3);
                // E and Z move the stone 0.2 each, one on Y and one on Z.
                game.Key(Keys.E);
                game.Key(Keys.Z);
                Assert.Equal(0.2f, stone.Y, 3);
                Assert.Equal(0.2f, stone.Z, 3);

                game.Key(Keys.Escape);
                Assert.False(CameraConnected(game));
            }
        }

        [Fact]
        public void MouseSwitchesTabsGrabsDragsAndDrops()
        {
            using (Game game = new Game())
            {
                Click(game, TAB_X, TAB_HANDLING_Y);
                Assert.Equal(Master_Builder.Menu.TAB_HANDLING, game.Menu.ActiveTab);

                game.Key(Keys.C);
                game.Key(Keys.E);
                Cuboid stone = game.Scene.listCuboids[SceneManager.TYPE_STONE][0];
                // With nothing selected, Down itself has to pick the stone under the cursor.
                game.Form.deselectObject();
                Vector3 onStone = game.Form.centerCursorOnCuboid(stone);
                game.Down((int)onStone.X, (int)onStone.Y);
                Assert.True(game.Scene.Grabbed);
                Assert.Equal(0, game.Scene.ActiveObject.Type);
                Assert.Equal(WinForm.DRAG_CUBOID, game.Form.CursorState);

                // The first Move is at the grab point, so the drag starts from there. 100 pixels
                // to the right then take the stone from X 0 to X 1.
                game.Move((int)onStone.X, (int)onStone.Y);
                game.Move((int)onStone.X + 100, (int)onStone.Y);
                Assert.Equal(1f, stone.X, 3);
                game.Up((int)onStone.X + 100, (int)onStone.Y);
                Assert.False(game.Scene.Grabbed);
                // E raised the stone, so after the drop it falls and rests 0.001 above the ground.
                game.Settle();
                Assert.Equal(0.001f, stone.Y, 3);
                Assert.Equal(WinForm.NO_SELECTION, game.Form.CursorState);
            }
        }

        [Fact]
        public void AddStoneDraggedIntoTheRoomIsPlacedWhereItFits()
        {
            using (Game game = new Game())
            {
                // Pressing the first construction button starts an add-stone drag.
                game.Down(BUTTON_1_X, BUTTON_Y);
                Assert.Equal(WinForm.DRAG_ADD_STONE, game.Form.CursorState);
                game.Move(512, 300);
                Assert.NotNull(game.Scene.NewCuboidPlace);
                Assert.True(game.Scene.BoolNewCuboidPlace);
                game.Up(512, 300);
                Assert.Single(game.Scene.listCuboids[SceneManager.TYPE_STONE]);
                Assert.Null(game.Scene.NewCuboidPlace);
                Assert.Equal(0, game.Scene.ActiveObject.Type);

                // A second stone at the same place does not fit, so the drop adds nothing.
                game.Down(BUTTON_1_X, BUTTON_Y);
                game.Move(512, 300);
                Assert.False(game.Scene.BoolNewCuboidPlace);
                game.Up(512, 300);
                Assert.Single(game.Scene.listCuboids[SceneManager.TYPE_STONE]);
                // The second button's pillar does not fit at (112, 300) either.
                game.Down(BUTTON_2_X, BUTTON_Y);
                game.Move(512, 300);
                game.Move(112, 300);
                Assert.False(game.Scene.BoolNewCuboidPlace);
                game.Up(112, 300);
                Assert.Empty(game.Scene.listCuboids[SceneManager.TYPE_PILAR]);
                // D still moves the first stone, which stays active after the failed drops.
                game.Key(Keys.D);
                Assert.Equal(0, game.Scene.ActiveObject.Type);

                // Dragging back onto the button and releasing there adds nothing and clears the
                // cursor state.
                game.Down(BUTTON_3_X, BUTTON_Y);
                game.Move(300, 400);
                game.Move(BUTTON_3_X, BUTTON_Y);
                game.Up(BUTTON_3_X, BUTTON_Y);
                Assert.Empty(game.Scene.listCuboids[SceneManager.TYPE_FLOOR]);
                Assert.Equal(WinForm.NO_SELECTION, game.Form.CursorState);
            }
        }

        [Fact]
        public void HandlingTabDeletesTheSelectionAndShowsOnlyItsStretch()
        {
            using (Game game = new Game())
            {
                MenuButton[] buttons = game.Menu.MenuTabs[Master_Builder.Menu.TAB_HANDLING].MenuButtons;
                Click(game, TAB_X, TAB_HANDLING_Y);
                // With nothing selected, button 0 is hidden and button 1 shows.
                Assert.False(buttons[0].Visible);
                Assert.True(buttons[1].Visible);

                // With a pillar active, button 3 shows and button 2 does not. With the floor
                // active, below, it is the reverse.
                game.Key(Keys.P);
                Assert.True(buttons[0].Visible);
                Assert.False(buttons[2].Visible);
                Assert.True(buttons[3].Visible);

                // The floor starts at Y 3 and settles to 0.001 before its buttons are checked.
                game.Scene.addFloor(-3f, 3f, -2f, 2f, .1f, 2f);
                Cuboid floor = game.Scene.listCuboids[SceneManager.TYPE_FLOOR][0];
                Vector3 onFloor = game.Form.centerCursorOnCuboid(floor);
                Click(game, (int)onFloor.X, (int)onFloor.Y);
                game.Settle();
                Assert.Equal(0.001f, floor.Y, 3);
                Assert.True(buttons[2].Visible);
                Assert.False(buttons[3].Visible);

                // The stone is added above the floor. Once the floor is deleted, nothing is
                // active, button 0 hides again, and the stone falls to the ground.
                game.Scene.addStone(-2.5f, 2f, -1.5f, .5f);
                Click(game, BUTTON_1_X, BUTTON_Y);
                Assert.Empty(game.Scene.listCuboids[SceneManager.TYPE_FLOOR]);
                Assert.Equal(-1, game.Scene.ActiveObject.Type);
                Assert.False(buttons[0].Visible);
                game.Settle();
                Assert.Equal(0.001f, game.Scene.listCuboids[SceneManager.TYPE_STONE][0].Y, 3);
            }
        }

        [Fact]
        public void OptionsTabSetsTheTimeSwitchesHeadTrackingAndAsksBeforeExit()
        {
            using (Game game = new Game())
            {
                MenuButton[] buttons = game.Menu.MenuTabs[Master_Builder.Menu.TAB_OPTIONS].MenuButtons;
                Click(game, TAB_X, TAB_OPTIONS_Y);
                // The popup shows only while the button is held and closes on release.
                game.Down(BUTTON_1_X, BUTTON_Y);
                Assert.True(game.Form.popup.Active);
                Assert.Equal("Selection Time :\n1.0 seconds", game.Form.popup.Text);
                game.Up(BUTTON_1_X, BUTTON_Y);
                Assert.False(game.Form.popup.Active);

                // Button 2 switches head tracking off in both the form and the camera and hides
                // button 1. Button 3 switches it back on.
                Click(game, BUTTON_2_X, BUTTON_Y);
                Assert.False(game.Form.headTrackingActivated);
                Assert.False(game.Get<MotionTracking.Camera>("motionTracking").HeadTrackingState);
                Assert.False(buttons[1].Visible);
                Click(game, BUTTON_3_X, BUTTON_Y);
                Assert.True(game.Form.headTrackingActivated);
                Assert.True(buttons[1].Visible);

                Click(game, BUTTON_4_X, BUTTON_Y);
                Assert.True(game.Form.popup.Active);
                Assert.Equal("You are about to exit\nthis application. Continue ?", game.Form.popup.Text);
                // A click at (557, 404) closes the exit popup and keeps the camera connected. One
                // at (467, 404), below, disconnects it.
                Click(game, 557, 404);
                Assert.False(game.Form.popup.Active);
                Assert.Equal(WinForm.NO_SELECTION, game.Form.CursorState);

                Click(game, BUTTON_4_X, BUTTON_Y);
                Click(game, 467, 404);
                Assert.False(CameraConnected(game));
            }
        }

        [Fact]
        public void DesignBoxArrowsCycleTheModels()
        {
            using (Game game = new Game())
            {
                // Right from 2 goes to 0, so the levels run 0 to 2 in a ring.
                Click(game, 861, 717);
                Assert.Equal(2, game.Form.designBox.DesignLevel);
                Click(game, 981, 717);
                Assert.Equal(0, game.Form.designBox.DesignLevel);
                Click(game, 981, 717);
                Assert.Equal(1, game.Form.designBox.DesignLevel);
            }
        }
    }
}
