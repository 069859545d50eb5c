using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace Master_Builder
{
    /// <summary>
    /// Bottom-centre HUD panel with tab buttons on its left and the active tab's buttons to their
    /// right. It turns clicks into integer action codes shared with the design box.
    /// </summary>
    class Menu
    {

        // constantes statiques
        private const float POS_MENU_U = 0.5f;
        private const float POS_MENU_V = 0.85f;
        private const float SIZE_MENU_U = 750;
        private const float SIZE_MENU_V = 150;

        // nombre de tab
        public const int NB_TAB = 3;

        // numero des tab
        public const int TAB_CONSTRUCTION = 0;
        public const int TAB_HANDLING = 1;
        public const int TAB_OPTIONS = 2;

        // nombre de boutons pour le premier tab
        public const int NB_BUTTONS_CONSTRUCTION = 4;

        // boutons possibles pour le premier tab
        public const int BUTTON_ADD_STONE = 100;
        public const int BUTTON_ADD_PILAR = 101;
        public const int BUTTON_ADD_FLOOR = 102;
        public const int BUTTON_ADD_STAIR = 103;

        // nombre de boutons pour le deuxieme tab
        public const int NB_BUTTONS_HANDLING = 4;

        // boutons possibles pour le deuxieme tab
        public const int BUTTON_DELETE = 200;
        public const int BUTTON_DELETE_INACTIVE = 201;
        public const int BUTTON_STRETCH_FLOOR = 202;
        public const int BUTTON_STRETCH_PILAR = 203;

        // nombre de boutons pour le troisieme tab
        public const int NB_BUTTONS_OPTIONS = 4;

        // boutons possibles pour le troisieme tab
        public const int BUTTON_TIMESPAN_SETTING = 300;
        public const int BUTTON_HEAD_TRACKING_ON = 301;
        public const int BUTTON_HEAD_TRACKING_OFF = 302;
        public const int BUTTON_EXIT = 303;

        /// <summary>
        /// These codes describe where a click landed rather than which button was hit.
        /// </summary>
        public const int NOT_ON_MENU = 400;
        public const int ON_MENU = 401;
        public const int ON_DESIGN_BOX = 402;
        public const int DESIGN_BOX_ARROW_LEFT = 403;
        public const int DESIGN_BOX_ARROW_RIGHT = 404;

        // position relative de l'image sur la fenetre
        private float u;
        private float v;

        private float sizeU;
        private float sizeV;

        /// <summary>
        /// Defaults to 0, so the construction tab is active at start. checkMouseClick treats -1 as
        /// no active tab, but drawMenu indexes menuTabs with this value unchecked.
        /// </summary>
        private int activeTab;

        // image du Menu
        private Texture imageMenu = null;

        // tableau de tab
        private MenuTab[] menuTabs = null;

        // tableau de bouton
        private MenuButton[] menuButtons = null;

        public Menu(TextureDataBase texDB, WinForm wf)
        {
            // taille du menu
            sizeU = SIZE_MENU_U;
            sizeV = SIZE_MENU_V;

            // initialisation du menu
            u = wf.Bounds.Width * POS_MENU_U - 375;
            v = wf.Bounds.Height * POS_MENU_V - 75;

            // initialisation du tableau de tab
            menuTabs = new MenuTab[NB_TAB];

            imageMenu = texDB.dicTextures[TextureDataBase.TEX_MENU];


            // les boutons des menus sont initialises ici
            List<int> nameArray = new List<int>();
            nameArray.Add(TAB_CONSTRUCTION);
            nameArray.Add(TAB_HANDLING);
            nameArray.Add(TAB_OPTIONS);

            List<Texture> textureArray = new List<Texture>();
            textureArray.Add(texDB.dicTextures[TextureDataBase.TEX_TAB_CONSTRUCTION]);
            textureArray.Add(texDB.dicTextures[TextureDataBase.TEX_TAB_HANDLING]);
            textureArray.Add(texDB.dicTextures[TextureDataBase.TEX_TAB_OPTIONS]);

            // initialise the the tab button of the menu
            menuButtons = new MenuButton[NB_TAB];
            for (int i = 0; i < NB_TAB; i++)
            {
                // Tab buttons are stacked 30 px apart from v + 30 (v+30, v+60, v+90). Each returns
                // its tab number as its action.
                menuButtons[i] = new MenuButton(nameArray[i], u + 60, v + (i) * 30 + 30, MenuTab.SIZE_U, MenuTab.SIZE_V, textureArray[i]);
            }

            // tableau des bouton de construction
            MenuButton[] constructionButtons = new MenuButton[NB_BUTTONS_CONSTRUCTION];

            // construction a l'interieur du bouton
            constructionButtons[0] = new MenuButton(BUTTON_ADD_STONE, u + 200 + 0 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_ADD_STONE]);
            constructionButtons[1] = new MenuButton(BUTTON_ADD_PILAR, u + 200 + 1 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_ADD_PILAR]);
            constructionButtons[2] = new MenuButton(BUTTON_ADD_FLOOR, u + 200 + 2 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_ADD_FLOOR]);
            constructionButtons[3] = new MenuButton(BUTTON_ADD_STAIR, u + 200 + 3 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_ADD_STAIR]);


            // contenu du premier menu
            addTab(TAB_CONSTRUCTION, TAB_CONSTRUCTION, constructionButtons);


            // tableau de bouton pour la manipulation
            MenuButton[] handlingButtons = new MenuButton[NB_BUTTONS_HANDLING];

            // construction a l'interieur du bouton
            handlingButtons[0] = new MenuButton(BUTTON_DELETE, u + 200 + 0 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_DELETE]);
            handlingButtons[1] = new MenuButton(BUTTON_DELETE_INACTIVE, u + 200 + 0 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_DELETE_INACTIVE]);
            handlingButtons[2] = new MenuButton(BUTTON_STRETCH_FLOOR, u + 200 + 1 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_STRETCH_FLOOR]);
            handlingButtons[3] = new MenuButton(BUTTON_STRETCH_PILAR, u + 200 + 1 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_STRETCH_PILAR]);


            // contenu du deuxieme menu
            addTab(TAB_HANDLING, TAB_HANDLING, handlingButtons);


            // tableau de bouton pour les options
            MenuButton[] optionsButtons = new MenuButton[NB_BUTTONS_OPTIONS];

            // construction a l'interieur du bouton
            optionsButtons[0] = new MenuButton(BUTTON_TIMESPAN_SETTING, u + 200 + 0 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_TIMESPAN_SETTING]);
            optionsButtons[1] = new MenuButton(BUTTON_HEAD_TRACKING_ON, u + 200 + 1 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_HEAD_TRACKING_ACTIVATED]);
            optionsButtons[2] = new MenuButton(BUTTON_HEAD_TRACKING_OFF, u + 200 + 2 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_HEAD_TRACKING_DESACTIVATED]);
            optionsButtons[3] = new MenuButton(BUTTON_EXIT, u + 200 + 3 * MenuTab.SIZE_U, V + (sizeV - MenuButton.SIZE_V) / 2, MenuButton.SIZE_U, MenuButton.SIZE_V, texDB.dicTextures[TextureDataBase.TEX_BUTTON_EXIT]);

            // contenu du troisieme menu
            addTab(TAB_OPTIONS, TAB_OPTIONS, optionsButtons);

            // These are static, so they are shared by every MenuButton, and they are set after all
            // buttons exist.
            MenuButton.blackSelection = texDB.dicTextures[TextureDataBase.TEX_BLACK_SELECTION_TAB];
            MenuButton.redSelection = texDB.dicTextures[TextureDataBase.TEX_RED_SELECTION_TAB];
            MenuButton.buttonSelection = texDB.dicTextures[TextureDataBase.TEX_SELECTION_BUTTON];

            // on cache certains boutons au demarrage
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE_INACTIVE-200].Visible = false;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_FLOOR-200].Visible = false;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_PILAR-200].Visible = false;
            menuTabs[TAB_OPTIONS].MenuButtons[BUTTON_HEAD_TRACKING_OFF-300].Visible = false;
        }

        // ajout d un tab a la liste des tabs
        public void addTab(int index, int name, MenuButton[] arrayButtons)
        {
            // This overwrites any tab already stored at that index. The index must be below
            // NB_TAB.
            menuTabs[index] = new MenuTab(name, arrayButtons, this);
        }

        public int ActiveTab
        {
            get { return activeTab; }
            set { activeTab = value; }
        }

        public MenuTab[] MenuTabs
        {
            get { return menuTabs; }
            set { menuTabs = value; }
        }

        public MenuButton[] MenuButtons
        {
            get { return menuButtons; }
            set { menuButtons = value; }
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

        /// ////////////////////////////////////////////// DRAWING FUNCTIONS
        public void drawMenu(Device device)
        {
            Sprite sprite = new Sprite(device);

            // on with alpha blending
            sprite.Begin(
                SpriteFlags.AlphaBlend    // on tient compte de l alpha du png
            );
            // Setting the centre to half the image size and the position to u + sizeU/2 places the
            // image's top-left corner at (u, v).
            sprite.Draw(imageMenu,
                new Vector3(sizeU / 2, sizeV / 2, 0), // centre de l'image
                new Vector3(
                    u + sizeU / 2,       // x
                    v + sizeV / 2,      // y
                    0),
                System.Drawing.Color.White.ToArgb());

            // on stoppe le menu en mode alpha blending
            sprite.End();
            sprite.Dispose();

            // draw the buttons of the tab
            for (int i = 0; i < menuButtons.Length; i++)
            {
                menuButtons[i].drawMenuButton(device);
                menuButtons[i].drawSelectionRectangle(device, activeTab == i);
            }

            // draw the tab
            menuTabs[activeTab].drawTab(device);
        }

        /// ////////////////////////////////////////////// CONTROL FUNCTIONS


        public int checkMouseClick(int mouseU, int mouseV, SceneManager sceneManager, WinForm winForm)
        {
            int clickReturned = NOT_ON_MENU;

            if (!(mouseU <= u) && !(mouseU >= u + sizeU) && !(mouseV <= v) && !(mouseV >= v + sizeV))
            {
                // on verifi que les boutons d'etat ne sont pas clique

                for (int i = 0; i < menuButtons.Length; i++)
                {
                    if (menuButtons[i].checkMouseClick(mouseU, mouseV))
                    {
                        return menuButtons[i].Action;
                    }
                }

                // on recup le boutton clique dans le tab actif pour le faire reagir
                if (activeTab != -1)
                {
                    for (int i = 0; i < menuTabs[activeTab].MenuButtons.Length; i++)
                    {
                        // si on a clique dessus
                        if (menuTabs[activeTab].MenuButtons[i].checkMouseClick(mouseU, mouseV))
                        {
                            // Hidden buttons are skipped without returning, so a visible button
                            // that shares the slot can still be hit.
                            if (menuTabs[activeTab].MenuButtons[i].Visible)
                            {
                                return menuTabs[activeTab].MenuButtons[i].Action;
                            }
                        }
                    }
                }

                clickReturned = Menu.ON_MENU;
            }

            // on verifie ensuite la design box
            if ((clickReturned == Menu.ON_MENU) || (clickReturned == Menu.NOT_ON_MENU))
            {
                clickReturned = winForm.designBox.checkMouseClick(mouseU, mouseV);

                if (clickReturned != Menu.NOT_ON_MENU)
                    return clickReturned;
            }

            return clickReturned;


        }

        public void executeClick(int action, SceneManager sceneManager, WinForm winForm, int mouseU, int mouseV)
        {
            switch (action)
            {
                case TAB_CONSTRUCTION: activeTab = TAB_CONSTRUCTION; 
                    break;
                case TAB_HANDLING: activeTab = TAB_HANDLING; 
                    break;
                case TAB_OPTIONS: activeTab = TAB_OPTIONS; 
                    break;

                // Each add case hides the handling buttons, switches the cursor mode and replaces
                // the preview cuboid that follows the mouse.
                case BUTTON_ADD_STONE: 
                    // selection du mode edition
                    deselection();
                    winForm.CursorState = WinForm.DRAG_ADD_STONE;

                    // on selection l'element dans le menu
                    menuTabs[TAB_CONSTRUCTION].MenuButtons[BUTTON_ADD_STONE-100].Selected = true;

                    // on met a jour l'apparence du nouveau grab
                    winForm.mouseDragNewCuboid = null;
                    winForm.mouseDragNewCuboid = new Stone(0, 0, 0, 0.5f);
                    break;
                
                case BUTTON_ADD_PILAR:
                    // selection du mode edition
                    deselection();
                    winForm.CursorState = WinForm.DRAG_ADD_PILAR;

                    // on selection l'element dans le menu
                    menuTabs[TAB_CONSTRUCTION].MenuButtons[BUTTON_ADD_PILAR-100].Selected = true;

                    // on met a jour l'apparence du nouveau grab
                    winForm.mouseDragNewCuboid = null;
                    winForm.mouseDragNewCuboid = new Pilar(0, 0, 0, 0.8f, 2f);
                    break;

                case BUTTON_ADD_FLOOR: 
                    // selection du mode edition
                    deselection();
                    winForm.CursorState = WinForm.DRAG_ADD_FLOOR;

                    // on selection l'element dans le menu
                    menuTabs[TAB_CONSTRUCTION].MenuButtons[BUTTON_ADD_FLOOR - 100].Selected = true;

                    // on met a jour l'apparence du nouveau grab
                    winForm.mouseDragNewCuboid = null;
                    winForm.mouseDragNewCuboid = new Floor(0, 0, 0, 2f, 0.1f, 2f);
                    break;

                case BUTTON_ADD_STAIR: 
                    // selection du mode edition
                    deselection();
                    winForm.CursorState = WinForm.DRAG_ADD_STAIR;

                    // on selection l'element dans le menu
                    menuTabs[TAB_CONSTRUCTION].MenuButtons[BUTTON_ADD_STAIR-100].Selected = true;

                    // on met a jour l'apparence du nouveau grab
                    winForm.mouseDragNewCuboid = null;
                    winForm.mouseDragNewCuboid = new Stairs(0, 0, 0, 1f, 0.5f, 0.5f);
                    break;

                case BUTTON_DELETE:
                    // selection du mode handling

                    menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE - 200].Selected = true;
                   
                    // on supprime l'element actif
                    if (sceneManager.ActiveObject.Type != -1)
                    {
                        // on delete l'element
                        sceneManager.deleteCuboid(sceneManager.ActiveObject);
                        winForm.deselectObject();
                        winForm.CursorState = WinForm.DISACTIVATED;

                        winForm.ObjRelease = true;

                        // quand on supprime les elements, on doit prendre bien soin de virer les elements dans les listes de falling objects
                        if (sceneManager.FallingObjects.Count > 0)
                            sceneManager.FallingObjects.Clear();
                        for (int i = 0; i < SceneManager.NB_TYPES; i++)
                        {
                            for (int j = 0; j < sceneManager.listCuboids[i].Count; j++)
                            {
                               sceneManager.FallingObjects.Add(new ObjectID(i,j));
                            }
                        }
                        sceneManager.sortListFallingObjects(sceneManager.FallingObjects);
                    }


                    // Delete acts at once, so the button does not stay selected.
                    menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE-200].Selected = false;
                    break;

                case BUTTON_STRETCH_FLOOR:
                    // selection du mode handling

                    menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_FLOOR - 200].Selected = true;
                    
                    // on selection l'ajustement de la dimension en X
                    winForm.CursorState = WinForm.DRAG_STRETCH_FLOOR;

                    // on retire le dernier point de la souris
                    winForm.formerDeltaX = float.MaxValue;
                    winForm.formerDeltaY = float.MaxValue;

                    // on place le curseur de la souris sur le meme niveau que le point initial de l'objet
                    winForm.StretchLevelX = mouseU;
                    // Screen V grows downward, so it is stored negated to make the level grow
                    // upward.
                    winForm.StretchLevelY = -mouseV;

                    // on reset l'objet glisse
                    winForm.mouseDragNewCuboid = null;
                    break;

                case BUTTON_STRETCH_PILAR:
                    // selection du mode handling

                    menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_PILAR - 200].Selected = true;


                    winForm.CursorState = WinForm.DRAG_STRETCH_PILAR;

                    // on retire le dernier point de la souris
                    winForm.formerDeltaY = float.MaxValue;

                    // on place le curseur de la souris sur le meme niveau que le point initial de l'objet
                    winForm.StretchLevelY = -mouseV;

                    // on reset l'objet glisse
                    winForm.mouseDragNewCuboid = null;
                    break;

                case BUTTON_TIMESPAN_SETTING:
                    // selection du mode de jeu

                    menuTabs[TAB_OPTIONS].MenuButtons[BUTTON_TIMESPAN_SETTING-300].Selected = true;

                    winForm.CursorState = WinForm.SET_PARAMETER;

                    winForm.StretchLevelX = mouseU;

                    // on reset l'objet glisse
                    winForm.mouseDragNewCuboid = null;
  
                    // on nomme la fenetre de time setting
                    winForm.popup.PopupType = Popup.PARAMETER_SETTING;
                    winForm.popup.Active = true;
                    // TimeSpan.Seconds is the 0-59 component, and Milliseconds/100 uses integer
                    // division to give one decimal digit. For example, 1.25 s displays as "1.2
                    // seconds".
                    winForm.popup.Text = "Selection Time :\n" + winForm.selectSpan.Seconds
                        + "." + winForm.selectSpan.Milliseconds / 100 + " seconds";


                    break;



                // Both head-tracking cases toggle based on the current flag, not on which button
                // was pressed. Exactly one of the two buttons stays visible afterwards.
                case BUTTON_HEAD_TRACKING_ON:
                    // activation de head tracking
                    if (winForm.headTrackingActivated)
                        winForm.DesactivateHeadtracking();
                    else
                        winForm.ActivateHeadtracking();
                    MenuTabs[TAB_OPTIONS].MenuButtons[BUTTON_HEAD_TRACKING_ON-300].Visible = false;
                    MenuTabs[TAB_OPTIONS].MenuButtons[BUTTON_HEAD_TRACKING_OFF-300].Visible = true;
                    break;

                case BUTTON_HEAD_TRACKING_OFF:
                    // desactivation de head tracking
                    if (winForm.headTrackingActivated)
                        winForm.DesactivateHeadtracking();
                    else
                        winForm.ActivateHeadtracking();
                    MenuTabs[TAB_OPTIONS].MenuButtons[BUTTON_HEAD_TRACKING_ON-300].Visible = true;
                    MenuTabs[TAB_OPTIONS].MenuButtons[BUTTON_HEAD_TRACKING_OFF-300].Visible = false;
                    break;
                // Nothing exits here. The yes/no popup is armed and the cursor waits for the
                // answer.
                case BUTTON_EXIT:
                    menuTabs[TAB_OPTIONS].MenuButtons[BUTTON_EXIT-300].Selected = true;

                    winForm.popup.PopupType = Popup.YES_NO_POPUP;
                    winForm.popup.Active = true;
                    winForm.popup.Text = "You are about to exit\nthis application. Continue ?";

                    winForm.CursorState = WinForm.ANSWER_POPUP;
                    break;

            }
        }

        /// <summary>
        /// State for no selection: only the inactive delete button is shown in the handling tab.
        /// </summary>
        public void deselection()
        {
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE - 200].Visible = false;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE_INACTIVE - 200].Visible = true;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_FLOOR - 200].Visible = false;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_PILAR - 200].Visible = false;
        }
        /// <summary>
        /// Enables delete and shows only the stretch button that matches the selected type.
        /// </summary>
        public void selection(ObjectID selected)
        {
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE - 200].Visible = true;
            menuTabs[TAB_HANDLING].MenuButtons[BUTTON_DELETE_INACTIVE - 200].Visible = false;

            if (selected.Type == SceneManager.TYPE_FLOOR)
                menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_FLOOR - 200].Visible = true;
            else
                menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_FLOOR - 200].Visible = false;

            if (selected.Type == SceneManager.TYPE_PILAR)
                menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_PILAR - 200].Visible = true;
            else
                menuTabs[TAB_HANDLING].MenuButtons[BUTTON_STRETCH_PILAR - 200].Visible = false;
        }

        /// <summary>
        /// Bounds are inclusive here, while checkMouseClick uses strict bounds.
        /// </summary>
        public bool checkMouseOnMenu(int mouseU, int mouseV)
        {
            if ((mouseU < u) || (mouseU > u + sizeU))
                return false;
            if ((mouseV < v) || (mouseV > v + sizeV))
                return false;
            return true;
        }

        /// <summary>
        /// True when the point is over the menu, the design box or the info box.
        /// </summary>
        public bool checkMouseOnHUD(int mouseU, int mouseV, WinForm winForm)
        {
            // on verrifi si la souris est sur le menu
            if (checkMouseOnMenu(mouseU, mouseV))
                return true;

            // on verrifi si la souris est sur les designBoxes
            if (winForm.designBox.checkMouseOnDesignBox(mouseU, mouseV))
                return true;
            if (winForm.infoBox.checkMouseOnInfoBox(mouseU, mouseV))
                return true;


            return false;
        }

    }
}
