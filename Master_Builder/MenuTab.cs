using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace Master_Builder
{
    class MenuTab
    {
        // constantes statiques
        public const float SIZE_U = 100;
        public const float SIZE_V = 20;
      
        // tableau de bouton
        private MenuButton[] menuButtons;

        // nom du tab
        private int name;

        public MenuButton[] MenuButtons
        {
            get { return menuButtons; }
            set { menuButtons = value; }
        }

        
        public MenuTab(int n, MenuButton[] arrayButtons, Menu m)
        {
            name = n;

            // This is a shallow copy. Swapping entries in the caller's array later does not affect
            // the tab, but changes made to the buttons themselves do show here.
            menuButtons = (MenuButton[]) arrayButtons.Clone();

            arrayButtons = null;
        }

        public void drawTab(Device device)
        {
            // The image is drawn before its frame so the frame stays on top. Hidden buttons are
            // skipped.
            for(int i = 0; i < menuButtons.Length; i++) 
            {
                if (menuButtons[i].Visible)
                {
                    menuButtons[i].drawMenuButton(device);
                    menuButtons[i].drawSelectionSquare(device, menuButtons[i].Selected);
                }
            }
        }

    }    
}
