using System.Collections.Generic;
using Master_Builder;
using Microsoft.DirectX;
using Xunit;

namespace MasterBuilder.Tests
{
    /// <summary>
    /// The rules under the building jobs: collisions, moves, falls, deletion, picking and the menu's hit tests.
    /// </summary>
    public class SceneTests
    {
        [Fact]
        public void CollisionsAreOverlapsLeavingTheRoomAndTheMaximumPerKind()
        {
            SceneManager scene = new SceneManager();
            Assert.True(scene.addStone(0, 0, 0, .5f));
            // The stone spans 0 to 0.5, so a cuboid from 0.4 overlaps it. The room is reported as
            // type -1.
            List<ObjectID> overlap = scene.checkCollisionsCuboid(new Cuboid(.4f, .4f, .4f, 1, 1, 1));
            Assert.Equal(0, Assert.Single(overlap).Type);
            // 3.8 + 0.5 passes the wall at X 4, and Y -0.1 is below the ground.
            Assert.Equal(-1, Assert.Single(scene.checkCollisionsCuboid(new Cuboid(3.8f, 0, 0, .5f, .5f, .5f))).Type);
            Assert.Equal(-1, Assert.Single(scene.checkCollisionsCuboid(new Cuboid(2, -.1f, 0, .5f, .5f, .5f))).Type);
            // Starting at 0.6 clears the stone's far side at 0.5.
            Assert.Empty(scene.checkCollisionsCuboid(new Cuboid(.6f, 0, 0, .5f, .5f, .5f)));
            // A pillar at 0.2 would overlap the stone, so it is refused.
            Assert.False(scene.addPilar(.2f, 0, .2f, .8f, 2));

            // 29 more stones on a grid make 30. The 31st is refused even in free space, while a
            // floor, being another kind, is still accepted.
            for (int i = 1; i < 30; i++)
                Assert.True(scene.addStone(-4 + (i % 10) * .6f, 0, -3 + (i / 10) * .6f + 1, .5f));
            Assert.False(scene.addStone(0, 5, 0, .5f));
            Assert.True(scene.addFloor(0, 5, 0, 2, .1f, 2));
        }

        [Fact]
        public void MovesStopFlushAgainstWallsAndCuboids()
        {
            SceneManager scene = new SceneManager();
            scene.addStone(3.3f, 0, 0, .5f);
            scene.addStone(0, 0, 0, .5f);
            scene.addStone(1, 0, 0, .5f);
            Cuboid nearWall = scene.listCuboids[0][0], moving = scene.listCuboids[0][1];

            // The first 0.2 brings the far side to the wall and is allowed. The second would cross
            // it, so the stone stops 0.001 short: 3.499 + 0.5.
            Assert.True(nearWall.moveCuboid(scene, 0, .2f));
            Assert.False(nearWall.moveCuboid(scene, 0, .2f));
            Assert.Equal(3.499f, nearWall.X, 3);
            // The move is cut short 0.001 inside the walls: X at -3.999 and Z at -2.999.
            Assert.False(moving.moveCuboid(scene, 1, 5));
            Assert.Equal(-3.999f, moving.X, 3);
            Assert.False(moving.moveCuboid(scene, 5, 5));
            Assert.Equal(-2.999f, moving.Z, 3);

            moving.X = 0;
            moving.Z = 0;
            // The stone at X 1 stops this one at 0.499, leaving 0.001 between them.
            Assert.False(moving.moveCuboid(scene, 0, .8f));
            Assert.Equal(.499f, moving.X, 3);
        }

        [Fact]
        public void AStackFallsInOrderAndRests()
        {
            SceneManager scene = new SceneManager();
            scene.addStone(0, 3, 0, .5f);
            scene.addStone(0, 1, 0, .5f);
            scene.addStone(0, 2, 0, .5f);
            // ObjectID(type, index). Sorting puts the lowest first: Y 1, then Y 2, then Y 3.
            List<ObjectID> falling = new List<ObjectID> { new ObjectID(0, 0), new ObjectID(0, 1), new ObjectID(0, 2) };
            scene.sortListFallingObjects(falling);
            Assert.Equal(new[] { 1, 2, 0 }, falling.ConvertAll(o => o.Index));

            int ticks = 0;
            // Capped at 1000 ticks in case the stack never rests.
            while (!scene.fallCuboid(falling) && ticks < 1000)
                ticks++;
            // Each stone rests 0.001 above what is under it: 0.001, then 0.001 + 0.5 + 0.001 =
            // 0.502, then 1.003.
            Assert.Equal(.001f, scene.listCuboids[0][1].Y, 3);
            Assert.Equal(.502f, scene.listCuboids[0][2].Y, 3);
            Assert.Equal(1.003f, scene.listCuboids[0][0].Y, 3);
        }

        [Fact]
        public void DeleteRefusesAnUnknownTypeOrIndex()
        {
            SceneManager scene = new SceneManager();
            scene.addStone(0, 0, 0, .5f);
            // A type of -1 or 4, or an index past the last stone, is refused.
            Assert.False(scene.deleteCuboid(new ObjectID(-1, 0)));
            Assert.False(scene.deleteCuboid(new ObjectID(4, 0)));
            Assert.False(scene.deleteCuboid(new ObjectID(0, 1)));
            Assert.True(scene.deleteCuboid(new ObjectID(0, 0)));
            Assert.Empty(scene.listCuboids[0]);
        }

        [Fact]
        public void PickingReturnsTheNearestCuboidUnderThePointer()
        {
            SceneManager scene = new SceneManager();
            scene.addStone(0, 0, 2, .5f);
            scene.addPilar(0, 0, 0, .8f, 2);
            // From Z -10 the pillar at the origin is met first, and from Z 10 the stone at Z 2.
            // Starting at Z 1 is already past the pillar.
            ObjectID hit = scene.FirstInterceptedObject(new Vector3(.25f, .25f, -10), new Vector3(.25f, .25f, 10));
            Assert.Equal(1, hit.Type);
            hit = scene.FirstInterceptedObject(new Vector3(.25f, .25f, 10), new Vector3(.25f, .25f, -10));
            Assert.Equal(0, hit.Type);
            hit = scene.FirstInterceptedObject(new Vector3(.25f, .25f, 1), new Vector3(.25f, .25f, 10));
            Assert.Equal(0, hit.Type);
            Assert.Equal(-1, scene.FirstInterceptedObject(new Vector3(3, 3, -10), new Vector3(3, 3, 10)).Type);
        }

        [Fact]
        public void MenuHitTestsFindTabsVisibleButtonsArrowsAndBoxes()
        {
            using (Game game = new Game())
            {
                Master_Builder.Menu menu = game.Menu;
                Assert.Equal(Master_Builder.Menu.NOT_ON_MENU, menu.checkMouseClick(500, 300, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.TAB_OPTIONS, menu.checkMouseClick(247, 678, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.BUTTON_ADD_STAIR, menu.checkMouseClick(677, 653, game.Scene, game.Form));
                menu.ActiveTab = Master_Builder.Menu.TAB_HANDLING;
                // The handling tab is set directly, so the same point maps to that tab's button.
                Assert.Equal(Master_Builder.Menu.BUTTON_DELETE_INACTIVE, menu.checkMouseClick(377, 653, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.NOT_ON_MENU, menu.checkMouseClick(477, 653, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.DESIGN_BOX_ARROW_LEFT, menu.checkMouseClick(861, 717, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.DESIGN_BOX_ARROW_RIGHT, menu.checkMouseClick(981, 717, game.Scene, game.Form));
                Assert.Equal(Master_Builder.Menu.NOT_ON_MENU, menu.checkMouseClick(950, 600, game.Scene, game.Form));
                Assert.True(menu.checkMouseOnHUD(50, 700, game.Form));
                Assert.False(menu.checkMouseOnHUD(500, 300, game.Form));
            }
        }
    }
}
