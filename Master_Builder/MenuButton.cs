using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace Master_Builder
{
    class MenuButton
    {
        public const float SIZE_U = 80;
        public const float SIZE_V = 80;

        /// <summary>
        /// These textures are shared by every button and are never assigned in this class. They
        /// must be loaded before the selection draw methods run.
        /// </summary>
        public static Texture blackSelection;
        public static Texture redSelection;
        public static Texture buttonSelection;

        // position relative de l'image sur le menu
        private float u;
        private float v;

        private float sizeU;
        private float sizeV;

        // image de l'objet
        private Texture image = null;
        private bool visible = true;
        private bool selected = false;

        private int action = -1;
        public int Action
        {
            get { return action; }
            set { action = value; }
        }


        
        
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }


        /// <summary>
        /// The first argument becomes the button's action code.
        /// </summary>
        public MenuButton(int name, float x, float y, float sizeX, float sizeY, Texture tex)
        {
            u = x;
            v = y;
            sizeU = sizeX;
            sizeV = sizeY;
            image = tex;
            action = name;
        }

        public float U
        {
            get { return u; }
            set { u = value; }
        }
        public float V
        {
            get { return v; }
            set { v = value; }
        }
        public float SizeU
        {
            get { return sizeU; }
            set { sizeU = value; }
        }
        public float SizeV
        {
            get { return sizeV; }
            set { sizeV = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public void drawMenuButton(Device device) 
        {
            // A new sprite is created for each call. It goes through Begin, Draw and End in that
            // order and is disposed at the end.
            Sprite sprite = new Sprite(device);

            // on with alpha blending
            sprite.Begin(
                SpriteFlags.AlphaBlend    // on tient compte de l alpha du png
            );
            // The sizes are cut to int and select the top-left window of the texture. The image is
            // drawn at its own pixel size at (u, v), with no scaling.
            sprite.Draw(image,
                new Rectangle(0, 0, (int)sizeU, (int)sizeV), // fenetre de l'image utilise
                new Vector3(0, 0, 0), // centre de la rotation relatif a la fenetre
                new Vector3(
                    u,       // x
                    v,      // y
                    0),
                System.Drawing.Color.White.ToArgb());

            // on stoppe le menu en mode alpha blending
            sprite.End();
            sprite.Dispose();
        }

        public void drawSelectionRectangle(Device device, bool select) 
        {
            Sprite sprite = new Sprite(device);

            // on with alpha blending
            sprite.Begin(
                SpriteFlags.AlphaBlend    // on tient compte de l alpha du png
            );
            if (select)
                sprite.Draw(redSelection,
                    new Rectangle(0, 0, (int)sizeU, (int)sizeV), // fenetre de l'image utilise
                    new Vector3(0, 0, 0), // centre de la rotation relatif a la fenetre
                    new Vector3(
                        u,       // x
                        v,      // y
                        0),
                    System.Drawing.Color.White.ToArgb());
            else
                sprite.Draw(blackSelection,
                    new Rectangle(0, 0, (int)sizeU, (int)sizeV), // fenetre de l'image utilise
                    new Vector3(0, 0, 0), // centre de la rotation relatif a la fenetre
                    new Vector3(
                        u,       // x
                        v,      // y
                        0),
                    System.Drawing.Color.White.ToArgb());

            // on stoppe le menu en mode alpha blending
            sprite.End();
            sprite.Dispose();
        }

        /// <summary>
        /// Draws the frame only when select is true; otherwise the sprite opens and closes with
        /// nothing drawn.
        /// </summary>
        public void drawSelectionSquare(Device device, bool select)
        {
            Sprite sprite = new Sprite(device);

            // on with alpha blending
            sprite.Begin(
                SpriteFlags.AlphaBlend    // on tient compte de l alpha du png
            );
            // The window is 5 pixels larger than the button and starts 2 pixels up and left, so
            // the frame surrounds the image. With u = 100 and sizeU = 80, an 85-pixel window is
            // drawn at x = 98.
            if (select)
                sprite.Draw(buttonSelection,
                    new Rectangle(0, 0, (int)sizeU + 5, (int)sizeV + 5), // fenetre de l'image utilise
                    new Vector3(0, 0, 0), // centre de la rotation relatif a la fenetre
                    new Vector3(
                        u - 2,       // x
                        v - 2,      // y
                        0),
                    System.Drawing.Color.White.ToArgb());

            // on stoppe le menu en mode alpha blending
            sprite.End();
            sprite.Dispose();
        }
       

        /// <summary>
        /// Only points strictly inside the button count as a hit; its edges do not. With u = 10 and
        /// sizeU = 80, mouseU from 11 to 89 can return true, while 10 and 90 never do.
        /// </summary>
        public bool checkMouseClick(int mouseU, int mouseV)
        {
            if (!(mouseU <= u) && !(mouseU >= u + sizeU) && !(mouseV <= v) && !(mouseV >= v + sizeV))
            {
                    return true;
            }
            return false;
        }
    }
}
