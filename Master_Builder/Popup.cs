/*
 * Shows a dialog centred in the window in one of two layouts: a text-only message, or a question
 * with yes and no buttons. The constructor computes all positions from the window size, looks up
 * three textures in an already loaded TextureDataBase and creates two Arial fonts on the given
 * device. drawPopup renders the layout chosen by popupType, using the current text. checkClick
 * hit-tests the two buttons: yes exits the program through the form, and no closes the popup and
 * clears the cursor and exit-button selection.
 */
using Microsoft.DirectX.Direct3D;

namespace Master_Builder
{
    public class Popup
    {
        private Microsoft.DirectX.Direct3D.Texture texPopup = null;
        private Microsoft.DirectX.Direct3D.Texture texYes = null;
        private Microsoft.DirectX.Direct3D.Texture texNo = null;
        private Microsoft.DirectX.Direct3D.Font font = null;
        private Microsoft.DirectX.Direct3D.Font littleFont = null;
        /// <summary>
        /// Half the window in each direction, so the centre of the box sits at the centre of the
        /// window.
        /// </summary>
        private float POS_BOX_U = 1.0f / 2.0f;
        private float POS_BOX_V = 1.0f / 2.0f;
        private float SIZE_BOX_U = 200.0f;
        private float SIZE_BOX_V = 100.0f;
        private float SIZE_TEXT_U = 160.0f;
        private float SIZE_TEXT_V = 40.0f;
        private float SIZE_YES_U = 30.0f;
        private float SIZE_YES_V = 20.0f;

        private float u;
        private float v;
        private float textU;
        private float textV;
        private float yesU;
        private float yesV;
        private float noU;
        private float noV;

        private bool active = false;
        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
            }
        }

        private string text = "";
        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
            }
        }

        /// <summary>
        /// The two values popupType can take to choose a layout in drawPopup.
        /// </summary>
        public const int YES_NO_POPUP = 0;
        public const int PARAMETER_SETTING = 1;

        private int popupType;
        public int PopupType
        {
            get
            {
                return popupType;
            }

            set
            {
                popupType = value;
            }
        }

        public Popup(TextureDataBase texDB, WinForm wf, Microsoft.DirectX.Direct3D.Device device)
        {
            // For a 1000x800 window: u = 500-100 = 400 and v = 400-50 = 350 (50 is half of
            // SIZE_BOX_V), so the box spans 400..600 by 350..450. Yes sits at (400+40,
            // 350+100-20-20) = (440, 410) and no at (400+200-30-40, 410) = (530, 410). SIZE_TEXT_V
            // acts as a 40 px side margin, and the buttons end 20 px above the bottom edge.
            u = (wf.Width * POS_BOX_U) - (SIZE_BOX_U / 2.0f);
            v = (wf.Height * POS_BOX_V) - 50.0f;
            textU = u + (SIZE_BOX_U - SIZE_TEXT_U) / 2.0f;
            textV = v + SIZE_YES_U;
            yesU = u + SIZE_TEXT_V;
            yesV = v + SIZE_BOX_V - SIZE_YES_V - SIZE_YES_V;
            noU = u + SIZE_BOX_U - SIZE_YES_U - SIZE_TEXT_V;
            noV = v + SIZE_BOX_V - SIZE_YES_V - SIZE_YES_V;

            texPopup = texDB.dicTextures[TextureDataBase.TEX_POPUP];
            texYes = texDB.dicTextures[TextureDataBase.TEX_POPUP_YES];
            texNo = texDB.dicTextures[TextureDataBase.TEX_POPUP_NO];

            // The 20 px font is used for the parameter message. The 14 px font below is used for
            // the yes/no question, which shares the box with the buttons.
            font = new Microsoft.DirectX.Direct3D.Font(device,
               20,                   // height
               0,                     // width
               Microsoft.DirectX.Direct3D.FontWeight.Bold,   // weight
               0,                     // MipLevels, 0 = autogen mipmaps
               false,             // italic
               Microsoft.DirectX.Direct3D.CharacterSet.Default,   // charset
               Microsoft.DirectX.Direct3D.Precision.Default, // outputPrecision
               Microsoft.DirectX.Direct3D.FontQuality.AntiAliased, // quality
               Microsoft.DirectX.Direct3D.PitchAndFamily.Default,     // pitch and family
               "Arial");                // font name

            littleFont = new Microsoft.DirectX.Direct3D.Font(device,
               14,                   // height
               0,                     // width
               Microsoft.DirectX.Direct3D.FontWeight.Bold,   // weight
               0,                     // MipLevels, 0 = autogen mipmaps
               false,             // italic
               Microsoft.DirectX.Direct3D.CharacterSet.Default,   // charset
               Microsoft.DirectX.Direct3D.Precision.Default, // outputPrecision
               Microsoft.DirectX.Direct3D.FontQuality.AntiAliased, // quality
               Microsoft.DirectX.Direct3D.PitchAndFamily.Default,     // pitch and family
               "Arial");                // font name
        }

        public void drawPopup(Microsoft.DirectX.Direct3D.Device device)
        {
            // A new sprite is created and disposed on each call. Text is drawn through the same
            // sprite, so it is layered in call order on top of the box texture.
            Microsoft.DirectX.Direct3D.Sprite sprite = new Microsoft.DirectX.Direct3D.Sprite(device);
            sprite.Begin(Microsoft.DirectX.Direct3D.SpriteFlags.AlphaBlend);

            // In PARAMETER_SETTING the 160x40 text rectangle is centred vertically, with top =
            // v+50-20, e.g. 380 when v = 350. A popupType that matches neither constant draws
            // nothing between Begin and End.
            if (popupType == PARAMETER_SETTING)
            {
                sprite.Draw(texPopup, new System.Drawing.Rectangle(0, 0, (int)SIZE_BOX_U, (int)SIZE_BOX_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(u, v, 0), System.Drawing.Color.White.ToArgb());
                font.DrawText(sprite, text, new System.Drawing.Rectangle((int)(u + (SIZE_BOX_U - SIZE_TEXT_U) / 2.0f), (int)(v + (SIZE_BOX_V / 2.0f) - SIZE_TEXT_V / 2.0f), (int)SIZE_TEXT_U, (int)SIZE_TEXT_V), Microsoft.DirectX.Direct3D.DrawTextFormat.Center, System.Drawing.Color.Black);
            }
            else
                if (popupType == YES_NO_POPUP)
                {
                    sprite.Draw(texPopup, new System.Drawing.Rectangle(0, 0, (int)SIZE_BOX_U, (int)SIZE_BOX_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(u, v, 0), System.Drawing.Color.White.ToArgb());
                    // The question text is raised to a third of the box height: top = v+33.3-20,
                    // truncated to 363 when v = 350. This leaves the lower part of the box for the
                    // buttons.
                    littleFont.DrawText(sprite, text, new System.Drawing.Rectangle((int)(u + (SIZE_BOX_U - SIZE_TEXT_U) / 2.0f), (int)(v + (SIZE_BOX_V / 3.0f) - SIZE_TEXT_V / 2.0f), (int)SIZE_TEXT_U, (int)SIZE_TEXT_V), Microsoft.DirectX.Direct3D.DrawTextFormat.Center, System.Drawing.Color.Black);
                    sprite.Draw(texYes, new System.Drawing.Rectangle(0, 0, (int)SIZE_YES_U, (int)SIZE_YES_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(yesU, yesV, 0), System.Drawing.Color.White.ToArgb());
                    sprite.Draw(texNo, new System.Drawing.Rectangle(0, 0, (int)SIZE_YES_U, (int)SIZE_YES_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(noU, noV, 0), System.Drawing.Color.White.ToArgb());
                }
            sprite.End();
            sprite.Dispose();
        }

        public void checkClick(int mouseU, int mouseV, WinForm wf)
        {
            // Only the two button rectangles are tested, with strict bounds. Neither active nor
            // popupType is read, and a click anywhere else does nothing.
            if (mouseU > yesU && mouseU < yesU + SIZE_YES_U && mouseV > yesV && mouseV < yesV + SIZE_YES_V)
                wf.exitProgram();
            else
                if (mouseU > noU && mouseU < noU + SIZE_YES_U && mouseV > noV && mouseV < noV + SIZE_YES_V)
                {
                    // The popup is closed through the form's popup field. Reaching the private
                    // active field compiles because that field is typed as Popup.
                    wf.popup.active = false;
                    wf.CursorState = WinForm.NO_SELECTION;
                    // Menu.BUTTON_EXIT - 300 is used as the exit button's index in the options
                    // tab's MenuButtons, so the result must fall within that list.
                    wf.pMenu.MenuTabs[Menu.TAB_OPTIONS].MenuButtons[Menu.BUTTON_EXIT - 300].Selected = false;
                }
        }
    }
}
