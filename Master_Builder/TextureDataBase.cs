/*
 * Loads every image the program draws into one Dictionary keyed by integer constants, and provides
 * the loader used for all but one of them. The keys are grouped by hundreds: 0 for sand, 100s for
 * cursors, 200s for the menu frame and tabs, 300s to 500s for buttons, and 600s for the design box
 * and popup parts. The object is constructed first, then loadAllTextures is called once the
 * Direct3D device exists. Consumers such as DesignBox and Popup read dicTextures in their
 * constructors, so they must be built after loading.
 */
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace Master_Builder
{
    public class TextureDataBase
    {
        /// <summary>
        /// Public and mutable. It is empty after construction and filled by loadAllTextures;
        /// looking up a key that has not been added throws KeyNotFoundException.
        /// </summary>
        public Dictionary<int, Microsoft.DirectX.Direct3D.Texture> dicTextures = null;
        public const int TEX_SAND = 0;
        public const int TEX_CURSOR_OPEN_HAND = 100;
        public const int TEX_CURSOR_STRETCH_FLOOR = 101;
        public const int TEX_CURSOR_STRETCH_PILAR = 102;
        public const int TEX_CURSOR_DRAG_CUBOID = 103;
        public const int TEX_CURSOR_NO_SELECTION = 104;
        public const int TEX_CURSOR_SELECTION_IN_PROCESS_OBJECT = 105;
        public const int TEX_CURSOR_CREATE_CUBOID = 106;
        public const int TEX_MENU = 200;
        public const int TEX_BLACK_SELECTION_TAB = 201;
        public const int TEX_RED_SELECTION_TAB = 202;
        public const int TEX_TAB_CONSTRUCTION = 203;
        public const int TEX_TAB_HANDLING = 204;
        public const int TEX_TAB_OPTIONS = 205;
        public const int TEX_SELECTION_BUTTON = 206;
        public const int TEX_BUTTON_ADD_STONE = 300;
        public const int TEX_BUTTON_ADD_PILAR = 301;
        public const int TEX_BUTTON_ADD_FLOOR = 302;
        public const int TEX_BUTTON_ADD_STAIR = 303;
        public const int TEX_BUTTON_DELETE = 400;
        public const int TEX_BUTTON_DELETE_INACTIVE = 401;
        public const int TEX_BUTTON_STRETCH_PILAR = 402;
        public const int TEX_BUTTON_STRETCH_FLOOR = 403;
        public const int TEX_BUTTON_HEAD_TRACKING_ACTIVATED = 500;
        public const int TEX_BUTTON_HEAD_TRACKING_DESACTIVATED = 501;
        public const int TEX_BUTTON_TIMESPAN_SETTING = 502;
        public const int TEX_BUTTON_EXIT = 503;
        public const int TEX_DESIGN_BOX = 600;
        public const int TEX_ARROW_LEFT = 601;
        public const int TEX_ARROW_RIGHT = 602;
        public const int TEX_IMAGE_LEVEL_0 = 603;
        public const int TEX_IMAGE_LEVEL_1 = 604;
        public const int TEX_IMAGE_LEVEL_2 = 605;
        public const int TEX_POPUP = 606;
        public const int TEX_POPUP_YES = 607;
        public const int TEX_POPUP_NO = 608;

        /// <summary>
        /// These are relative paths, resolved against the process's current directory, so the
        /// Textures folder must be found there at run time.
        /// </summary>
        public const string PATH_TEXTURES = "Textures\\";
        public const string PATH_DESIGN_LEVELS = PATH_TEXTURES + "Design_Models\\";

        public TextureDataBase()
        {
            dicTextures = new System.Collections.Generic.Dictionary<int, Microsoft.DirectX.Direct3D.Texture>();
        }

        /// <summary>
        /// Adds all 36 constants, each exactly once. Dictionary.Add throws ArgumentException on a
        /// repeated key, so a second call on the same instance fails at its first entry. Insertion
        /// order does not matter because every lookup goes by key.
        /// </summary>
        public void loadAllTextures(Microsoft.DirectX.Direct3D.Device device)
        {
            // The sand image alone uses the short FromFile overload: it gets no colour key and the
            // loader's defaults for size, mip levels and pool.
            dicTextures.Add(TEX_SAND, Microsoft.DirectX.Direct3D.TextureLoader.FromFile(device, PATH_TEXTURES + "sand.jpg"));
            dicTextures.Add(TEX_CURSOR_OPEN_HAND, loadTextureFromFile(device, PATH_TEXTURES + "grab.bmp"));
            dicTextures.Add(TEX_MENU, loadTextureFromFile(device, PATH_TEXTURES + "parchemin_750x150.bmp"));
            dicTextures.Add(TEX_BUTTON_ADD_STONE, loadTextureFromFile(device, PATH_TEXTURES + "stone_button.png"));
            dicTextures.Add(TEX_BUTTON_ADD_PILAR, loadTextureFromFile(device, PATH_TEXTURES + "icon_pilar.png"));
            dicTextures.Add(TEX_BUTTON_ADD_FLOOR, loadTextureFromFile(device, PATH_TEXTURES + "Floor_Icon.png"));
            dicTextures.Add(TEX_BUTTON_DELETE, loadTextureFromFile(device, PATH_TEXTURES + "Delete_Icon.png"));
            dicTextures.Add(TEX_BUTTON_EXIT, loadTextureFromFile(device, PATH_TEXTURES + "Emergency_Exit.bmp"));
            dicTextures.Add(TEX_TAB_CONSTRUCTION, loadTextureFromFile(device, PATH_TEXTURES + "Construction_Icon.png"));
            dicTextures.Add(TEX_TAB_HANDLING, loadTextureFromFile(device, PATH_TEXTURES + "Bulldozer_Icon.png"));
            dicTextures.Add(TEX_TAB_OPTIONS, loadTextureFromFile(device, PATH_TEXTURES + "Options_Icon.png"));
            dicTextures.Add(TEX_BUTTON_DELETE_INACTIVE, loadTextureFromFile(device, PATH_TEXTURES + "Delete_Icon_bw.png"));
            dicTextures.Add(TEX_BLACK_SELECTION_TAB, loadTextureFromFile(device, PATH_TEXTURES + "Black_Selection.png"));
            dicTextures.Add(TEX_RED_SELECTION_TAB, loadTextureFromFile(device, PATH_TEXTURES + "Red_Selection.png"));
            dicTextures.Add(TEX_DESIGN_BOX, loadTextureFromFile(device, PATH_TEXTURES + "Design_Box.bmp"));
            dicTextures.Add(TEX_CURSOR_STRETCH_FLOOR, loadTextureFromFile(device, PATH_TEXTURES + "cursor_down_left_to_up_right.bmp"));
            dicTextures.Add(TEX_CURSOR_STRETCH_PILAR, loadTextureFromFile(device, PATH_TEXTURES + "cursor_down_to_up.bmp"));
            dicTextures.Add(TEX_CURSOR_NO_SELECTION, loadTextureFromFile(device, PATH_TEXTURES + "cursor_hand_pointing_red.bmp"));
            dicTextures.Add(TEX_CURSOR_SELECTION_IN_PROCESS_OBJECT, loadTextureFromFile(device, PATH_TEXTURES + "cursor_hand_pointing_green.bmp"));
            dicTextures.Add(TEX_CURSOR_DRAG_CUBOID, loadTextureFromFile(device, PATH_TEXTURES + "cursor_hand_grabbing_blue.bmp"));
            dicTextures.Add(TEX_SELECTION_BUTTON, loadTextureFromFile(device, PATH_TEXTURES + "Selection_Button.png"));
            dicTextures.Add(TEX_CURSOR_CREATE_CUBOID, loadTextureFromFile(device, PATH_TEXTURES + "cursor_hand_grabbing_green.bmp"));
            dicTextures.Add(TEX_BUTTON_STRETCH_PILAR, loadTextureFromFile(device, PATH_TEXTURES + "icon_pilar_stretch.png"));
            dicTextures.Add(TEX_BUTTON_STRETCH_FLOOR, loadTextureFromFile(device, PATH_TEXTURES + "Floor_Icon_stretch.png"));
            dicTextures.Add(TEX_BUTTON_ADD_STAIR, loadTextureFromFile(device, PATH_TEXTURES + "Stairs_icon.png"));
            dicTextures.Add(TEX_ARROW_LEFT, loadTextureFromFile(device, PATH_TEXTURES + "arrow_right_to_left.bmp"));
            dicTextures.Add(TEX_ARROW_RIGHT, loadTextureFromFile(device, PATH_TEXTURES + "arrow_left_to_right.bmp"));
            dicTextures.Add(TEX_BUTTON_HEAD_TRACKING_ACTIVATED, loadTextureFromFile(device, PATH_TEXTURES + "glasses_icon.png"));
            dicTextures.Add(TEX_BUTTON_HEAD_TRACKING_DESACTIVATED, loadTextureFromFile(device, PATH_TEXTURES + "glasses_icon_red.png"));
            dicTextures.Add(TEX_BUTTON_TIMESPAN_SETTING, loadTextureFromFile(device, PATH_TEXTURES + "Clock_icon.bmp"));
            dicTextures.Add(TEX_POPUP, loadTextureFromFile(device, PATH_TEXTURES + "popup.bmp"));
            dicTextures.Add(TEX_POPUP_YES, loadTextureFromFile(device, PATH_TEXTURES + "yes_popup_button.bmp"));
            dicTextures.Add(TEX_POPUP_NO, loadTextureFromFile(device, PATH_TEXTURES + "no_popup_button.bmp"));
            // The three design-level previews come from the Design_Models subfolder; DesignBox
            // stores them at indexes 0, 1 and 2 in this key order.
            dicTextures.Add(TEX_IMAGE_LEVEL_0, loadTextureFromFile(device, PATH_DESIGN_LEVELS + "Simple_Architecture.png"));
            dicTextures.Add(TEX_IMAGE_LEVEL_1, loadTextureFromFile(device, PATH_DESIGN_LEVELS + "stone_wall.png"));
            dicTextures.Add(TEX_IMAGE_LEVEL_2, loadTextureFromFile(device, PATH_DESIGN_LEVELS + "pilar_on_stone_wall.png"));
        }

        /// <summary>
        /// Width and height 0 and Format.Unknown take the size and format from the file. One mip
        /// level and Filter.None give a single image with no filtering applied. Pool.Managed lets
        /// Direct3D keep a system-memory copy, so the texture survives a device reset. Pixels that
        /// exactly match opaque magenta (0xFFFF00FF) become transparent black, so sprites drawn
        /// with AlphaBlend show through at those pixels.
        /// </summary>
        public Microsoft.DirectX.Direct3D.Texture loadTextureFromFile(Microsoft.DirectX.Direct3D.Device device, string filename)
        {
            return Microsoft.DirectX.Direct3D.TextureLoader.FromFile(device, filename, 0, 0, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.None, System.Drawing.Color.Magenta.ToArgb());
        }
    }
}
