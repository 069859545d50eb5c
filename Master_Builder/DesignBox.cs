/*
 * Draws a small panel near the lower-right of the window that shows one of three preview images
 * between a left and a right arrow, and turns clicks on those arrows into a cycling design level.
 * The constructor fixes every screen position once from the window size and takes all textures
 * from a TextureDataBase, so loadAllTextures must already have run. drawDesignBox renders the
 * current state. On a click, checkMouseClick maps the point to a Menu action code, executeClick
 * applies that code to designLevel, and designLevel in turn picks the image that is drawn.
 */
using Microsoft.DirectX.Direct3D;

namespace Master_Builder
{
    public class DesignBox
    {
        private Microsoft.DirectX.Direct3D.Texture texDesignBox = null;
        private Microsoft.DirectX.Direct3D.Texture[] texImageLevel = null;
        private Microsoft.DirectX.Direct3D.Texture texArrowRight = null;
        private Microsoft.DirectX.Direct3D.Texture texArrowLeft = null;

        /// <summary>
        /// POS_BOX_* are fractions of the window size. SIZE_* are pixel sizes, used both as sprite
        /// source rectangles and as hit-test extents.
        /// </summary>
        private float POS_BOX_U = 0.9f;
        private float POS_BOX_V = 0.85f;
        private float SIZE_BOX_U = 200f;
        private float SIZE_BOX_V = 200f;
        private float SIZE_IMAGE_U = 140f;
        private float SIZE_IMAGE_V = 120f;
        private float SIZE_ARROW_U = 20f;
        private float SIZE_ARROW_V = 20f;
        /// <summary>
        /// Top-left screen corners of the box, the preview image and the two arrows, all computed
        /// in the constructor.
        /// </summary>
        private float u;
        private float v;
        private float imageU;
        private float imageV;
        private float aleftU;
        private float aleftV;
        private float arightU;
        private float arightV;
        private const int NB_DESIGN_LEVEL = 3;

        /// <summary>
        /// Index into texImageLevel. executeClick keeps it within 0..2, but the setter does no
        /// check, and drawDesignBox throws IndexOutOfRangeException for any other value.
        /// </summary>
        private int designLevel = 0;
        public int DesignLevel
        {
            get
            {
                return designLevel;
            }

            set
            {
                designLevel = value;
            }
        }

        public DesignBox(TextureDataBase texDB, WinForm wf)
        {
            // Subtracting 100, half of SIZE_BOX_U/V, centres the 200x200 box on the 90%/85% point.
            // For a 1000x800 window: u = 900-100 = 800 and v = 680-100 = 580. Then imageU =
            // 800+100-70 = 830 and imageV = 610. The left arrow sits at (830, 735) and the right
            // arrow at (950, 735), so both are 5 px under the image, each flush with one image
            // edge.
            u = (wf.Width * POS_BOX_U) - 100.0f;
            v = (wf.Height * POS_BOX_V) - 100.0f;
            imageU = u + 100 - (SIZE_IMAGE_U / 2.0f);
            imageV = v + 30.0f;
            aleftU = imageU;
            aleftV = imageV + SIZE_IMAGE_V + 5f;
            arightU = imageU + SIZE_IMAGE_U - SIZE_ARROW_U;
            arightV = imageV + SIZE_IMAGE_V + 5f;
            // These dictionary lookups throw KeyNotFoundException unless loadAllTextures has
            // already filled dicTextures.
            texDesignBox = texDB.dicTextures[TextureDataBase.TEX_DESIGN_BOX];
            texImageLevel = new Microsoft.DirectX.Direct3D.Texture[NB_DESIGN_LEVEL];
            texImageLevel[0] = texDB.dicTextures[TextureDataBase.TEX_IMAGE_LEVEL_0];
            texImageLevel[1] = texDB.dicTextures[TextureDataBase.TEX_IMAGE_LEVEL_1];
            texImageLevel[2] = texDB.dicTextures[TextureDataBase.TEX_IMAGE_LEVEL_2];
            texArrowLeft = texDB.dicTextures[TextureDataBase.TEX_ARROW_LEFT];
            texArrowRight = texDB.dicTextures[TextureDataBase.TEX_ARROW_RIGHT];

        }

        public void drawDesignBox(Microsoft.DirectX.Direct3D.Device device)
        {
            // A new sprite is created and disposed on every call. AlphaBlend lets the
            // colour-keyed, transparent pixels of the textures show what lies behind.
            Microsoft.DirectX.Direct3D.Sprite sprite = new Microsoft.DirectX.Direct3D.Sprite(device);
            sprite.Begin(Microsoft.DirectX.Direct3D.SpriteFlags.AlphaBlend);
            // The box is drawn first so that the image and the arrows land on top of it.
            sprite.Draw(texDesignBox, new System.Drawing.Rectangle(0, 0, (int)SIZE_BOX_U, (int)SIZE_BOX_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(u, v, 0), System.Drawing.Color.White.ToArgb());
            sprite.Draw(texImageLevel[designLevel], new System.Drawing.Rectangle(0, 0, (int)SIZE_IMAGE_U, (int)SIZE_IMAGE_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(imageU, imageV, 0), System.Drawing.Color.White.ToArgb());
            sprite.Draw(texArrowLeft, new System.Drawing.Rectangle(0, 0, (int)SIZE_ARROW_U, (int)SIZE_ARROW_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(aleftU, aleftV, 0), System.Drawing.Color.White.ToArgb());
            sprite.Draw(texArrowRight, new System.Drawing.Rectangle(0, 0, (int)SIZE_ARROW_U, (int)SIZE_ARROW_V), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(arightU, arightV, 0), System.Drawing.Color.White.ToArgb());
            sprite.End();
            sprite.Dispose();
        }

        public int checkMouseClick(int mouseU, int mouseV)
        {
            // The comparisons are strict, so a point exactly on an edge counts as outside, unlike
            // in checkMouseOnDesignBox. A point inside the box but off both arrows still returns
            // NOT_ON_MENU.
            if (mouseU > u && mouseU < u + SIZE_BOX_U && mouseV > v && mouseV < v + SIZE_BOX_V)
            {
                if (mouseU > aleftU && mouseU < aleftU + SIZE_ARROW_U && mouseV > aleftV && mouseV < aleftV + SIZE_ARROW_V)
                    return Menu.DESIGN_BOX_ARROW_LEFT;
                else
                    if (mouseU > arightU && mouseU < arightU + SIZE_ARROW_U && mouseV > arightV && mouseV < arightV + SIZE_ARROW_V)
                        return Menu.DESIGN_BOX_ARROW_RIGHT;
                    else
                        return Menu.NOT_ON_MENU;
            }
            else
                return Menu.NOT_ON_MENU;
        }

        public bool checkMouseOnDesignBox(int mouseU, int mouseV)
        {
            // Edges are inclusive here, and the arrows are not examined, so any point over the box
            // area returns true.
            if (mouseU < u || mouseU > u + SIZE_BOX_U)
                return false;
            if (mouseV < v || mouseV > v + SIZE_BOX_V)
                return false;
            return true;
        }

        public void executeClick(int action, SceneManager sceneManager, WinForm winForm, int mouseU, int mouseV)
        {
            // Only the action code is read. Both arrows wrap around: left from 0 gives 2 and right
            // from 2 gives 0, which covers the three textures in texImageLevel.
            switch (action)
            {
                case Menu.DESIGN_BOX_ARROW_LEFT:
                    {
                        if (designLevel == 0)
                            designLevel = 2;
                        else
                            designLevel--;
                        break;
                    }
                case Menu.DESIGN_BOX_ARROW_RIGHT:
                    {
                        if (designLevel == 2)
                            designLevel = 0;
                        else
                            designLevel++;
                        break;
                    }
                default:
                    {
                        break;
                    }

            }
        }
    }
}
