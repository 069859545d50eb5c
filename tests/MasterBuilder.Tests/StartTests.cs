using Master_Builder;
using Xunit;

namespace MasterBuilder.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBuildsTheFormWithItsDeviceMenuBoxesAndPopupOnTheArt()
        {
            using (Game game = new Game())
            {
                Assert.NotNull(game.Get<Microsoft.DirectX.Direct3D.Device>("device"));
                // 36 textures are loaded at start.
                Assert.Equal(36, game.Get<TextureDataBase>("texDB").dicTextures.Count);
                Assert.Equal(3, game.Menu.MenuTabs.Length);
                Assert.NotNull(game.Form.designBox);
                Assert.NotNull(game.Form.infoBox);
                Assert.False(game.Form.popup.Active);
                Assert.Equal(-1, game.Scene.ActiveObject.Type);
                // Draws one frame with everything built above.
                game.Form.updateScreen();
            }
        }
    }
}
