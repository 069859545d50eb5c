/*
 * Runs a full-screen Direct3D editor in which stones, pillars, floors and stairs are placed, moved
 * and stretched over a ground grid. Input comes from the mouse and keyboard, or from infrared
 * diodes seen by a tracking camera. Camera events are posted to the UI thread: finger diodes drive
 * newMouse and secondFinger, head diodes drive the eye position, and the handlers redraw through
 * updateScreen. The integer cursorState is the shared state machine, and checkIfDrag separates the
 * idle and selection states from the drag, stretch and parameter modes that processDrag and
 * releaseObject act on. InitializeDevice must run before the buffer, texture, mesh and menu
 * loaders, and after each release timer1 animates falling objects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using MotionTracking;

namespace Master_Builder
{
    /// <summary>
    /// The form holds the device, the scene manager and the HUD objects. Menu, DesignBox, InfoBox
    /// and Popup are each constructed with a reference to it.
    /// </summary>
    public class WinForm : Form
    {
        public const bool FINGER_TRACKING = true;
        public const bool HEAD_TRACKING = true;
        /// <summary>
        /// Head-tracking scales. For X with a 1024-pixel ScreenWidth, diodes centred at x 200 give
        /// camX = (512 - 200) / 100 = 3.12. For Y, a midpoint at y 384 gives camY = 384 / 200 + 1 =
        /// 2.92.
        /// </summary>
        public const float HEAD_TRACKING_RATIO_X = 1.0F / 100.0F;
        public const float HEAD_TRACKING_RATIO_Y = 1.0F / 200.0F;
        public const float HEAD_TRACKING_RATIO_Z = 3.0F / 100.0F;
        /// <summary>
        /// When true, the constructor removes the border, sizes the form to the primary screen and
        /// keeps it on top.
        /// </summary>
        public const bool FULLSCREEN = true;
        /// <summary>
        /// The negative values are the idle, selection-in-progress, inactive and lost states;
        /// checkIfDrag counts none of them as a drag.
        /// </summary>
        public const int NO_SELECTION = -100;
        public const int SELECTION_IN_PROCESS_OBJECT = -101;
        public const int SELECTION_IN_PROCESS_MENU_ITEM = -102;
        public const int DISACTIVATED = -103;
        public const int DIODE_LOST = -104;
        /// <summary>
        /// Values 0 to 3 are the add-a-piece drags. processDrag and drawCursor treat all four
        /// alike, and releaseObject picks the piece type from them.
        /// </summary>
        public const int DRAG_ADD_STONE = 0; //ATTENTION aux commandes si changement
        public const int DRAG_ADD_PILAR = 1;
        public const int DRAG_ADD_FLOOR = 2;
        public const int DRAG_ADD_STAIR = 3;
        /// <summary>
        /// These three modes act only while two fingers are seen, in the last branch of
        /// processDrag.
        /// </summary>
        public const int DRAG_STRETCH_FLOOR = 100;
        public const int DRAG_STRETCH_PILAR = 101;
        public const int SET_PARAMETER = 102;
        /// <summary>
        /// In this state, presses go to popup.checkClick instead of the menu and scene.
        /// </summary>
        public const int ANSWER_POPUP = 103;
        /// <summary>
        /// A grabbed object is being moved. releaseObject turns this into DISACTIVATED until the
        /// fall settles.
        /// </summary>
        public const int DRAG_CUBOID = 200;
        /// <summary>
        /// Turns a change in finger spread, in pixels, into a size or time change: a spread that
        /// grows by 50 pixels adds 0.5.
        /// </summary>
        public const float STRETCH_FACTOR = .01f;
        /// <summary>
        /// Pointer pixels to scene units per update. Vertical pointer motion maps to depth at three
        /// times the horizontal rate: 20 pixels upwards moves the object 0.6 along +Z, while 20
        /// pixels to the right moves it 0.2 along +X.
        /// </summary>
        public const float MOVE_X_SENSITIVITY = 1.0F / 100.0F;
        public const float MOVE_Y_SENSITIVITY = 1.0F / 100.0F;
        public const float MOVE_Z_SENSITIVITY = 3.0F / 100.0F;
        public const float SET_PARAMETER_FACTOR = 1.0F/200.0F;
        /// <summary>
        /// Dwell time a finger has to stay on the same menu item or object before the click fires.
        /// </summary>
        public TimeSpan SelectSpan
        {
            get { return selectSpan; }
            set { selectSpan = value; }
        }
        private const float minMovement = .1f;
        /// <summary>
        /// -1 means no head sample yet, so the first sample is taken as the mean directly.
        /// </summary>
        private float meanCamZ = -1;
        private float previousMeanCamZ = -1;
        /// <summary>
        /// Default dwell time of one second.
        /// </summary>
        public const int SELECT_SPAN_SEC = 1;
        public const int SELECT_SPAN_MILLISEC = 0;
        /// <summary>
        /// Changed in SET_PARAMETER mode, and only while the result stays strictly between minSpan
        /// and maxSpan (zero and four seconds).
        /// </summary>
        public TimeSpan selectSpan;
        private TimeSpan minSpan = new TimeSpan(0, 0, 0, 0, 0);
        private TimeSpan maxSpan = new TimeSpan(0, 0, 0, 4, 0);
        public bool ObjRelease
        {
            get { return objRelease; }
            set { objRelease = value; }
        }
        /// <summary>
        /// While true, finger updates unsubscribe the head-frame events and losing diode 1
        /// subscribes them again, so the view holds still while a finger is being tracked.
        /// </summary>
        public bool headTrackingActivated = true;
        public int CursorState
        {
            get { return cursorState; }
            set { cursorState = value; }
        }

        public float StretchLevelX
        {
            get { return stretchLevelX; }
            set { stretchLevelX = value; }
        }
        public float StretchLevelY
        {
            get { return stretchLevelY; }
            set { stretchLevelY = value; }
        }

        internal Menu pMenu
        {
            get { return menu; }
            set { menu = value; }
        }

        /// <summary>
        /// Stays null until InitializeHeadTracking; until then, head frames leave the eye where it
        /// is.
        /// </summary>
        private MotionTracking.HeadTracking headTracking;
        /// <summary>
        /// Two arrays of six zeroed points, allocated in InitializeDevice.
        /// </summary>
        private PointF[][] previousFramesPoint;
        /// <summary>
        /// Ground vertices, one per grid corner, filled by VertexDeclaration and drawn each frame
        /// from vb.
        /// </summary>
        private CustomVertex.PositionNormalTextured[] vertices = null;
        private CustomVertex.PositionNormalColored[] vertices2 = new CustomVertex.PositionNormalColored[6];
        private Device device;

        /// <summary>
        /// Eye position. Head tracking rewrites camX, camY and camZ, and positionCamera reads them
        /// every frame; the look-at target stays at the origin.
        /// </summary>
        private float camX = 0;
        private float camY = 2;
        private float camZ = -8;
        private float cibleX = 0;
        private float cibleY = 0;
        private float cibleZ = 0;
        private int[,] heightData;
        /// <summary>
        /// Ground extent in scene units. Grid corners are 2 units apart, giving (8/2 + 1) x (8/2 +
        /// 1) = 25 vertices, and the offsets place x from -4 to 4 and z from -3 to 5.
        /// </summary>
        private int WIDTH = 8;
        private int DEPTH = 8;
        private float OFFSET_X = 4; //WIDTH/4 *2
        private float OFFSET_Z = 3; //DEPTH/4 *2
        VertexBuffer vb = null;
        IndexBuffer ib = null;
        int[] indices = null;

        Material material;

        TextureDataBase texDB = null;
        SceneManager sceneManager = null;

        Menu menu = null;
        public DesignBox designBox = null;
        public InfoBox infoBox = null;
        public Popup popup = null;

        MotionTracking.Camera motionTracking;
        DateTime startTime;
        DateTime currentTime;

        private bool objRelease = false;

        /// <summary>
        /// What the pointer was over at the previous finger update, as a menu code and a scene
        /// object. Comparing these with the newTarget pair detects a change of target, which
        /// restarts the dwell timer.
        /// </summary>
        private int targetCursor;
        private int newTargetCursor;
        private ObjectID targetCursorObject;
        private ObjectID newTargetCursorObject;

        /// <summary>
        /// Last pointer or finger-spread values, used to turn absolute positions into per-update
        /// deltas. float.MaxValue means no previous sample, so the first update after a reset only
        /// records a base and moves nothing.
        /// </summary>
        public float formerDeltaX = 0;
        public float formerDeltaY = 0;
        public float formerDeltaZ = 0;

        private int cursorState = NO_SELECTION;

        /// <summary>
        /// Template whose sizes shape the placement ghost during an add drag. processDrag reads it,
        /// so it has to be set before such a drag starts.
        /// </summary>
        public Cuboid mouseDragNewCuboid = null;

        public float stretchLevelX = 0;
        public float stretchLevelY = 0;

        /// <summary>
        /// Primary pointer in client coordinates, taken from the mouse or from the first finger
        /// diode. secondFinger holds the second diode, and (0, 0) there is read as no second
        /// finger.
        /// </summary>
        private Microsoft.DirectX.Vector2 newMouse = new Microsoft.DirectX.Vector2();
        private Microsoft.DirectX.Vector2 secondFinger = new Microsoft.DirectX.Vector2();

        /// <summary>
        /// Ticks every 10 ms and drives the falling animation after a release.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;

        private System.ComponentModel.IContainer components = null;

        #region WINFORM INITIALISATION

        /// <summary>
        /// Builds the form in the idle state; the device, scene and menus are created later by the
        /// Initialize and Load methods.
        /// </summary>
        public WinForm()
        {
            // Targets start as not on the menu and object type -1, which match nothing.
            targetCursor = Master_Builder.Menu.NOT_ON_MENU;
            targetCursorObject = new ObjectID(-1, 0);
            newTargetCursor = Master_Builder.Menu.NOT_ON_MENU;
            newTargetCursorObject = new ObjectID(-1, 0);
            selectSpan = new TimeSpan(0, 0, 0, SELECT_SPAN_SEC, SELECT_SPAN_MILLISEC);
            cursorState = NO_SELECTION;
            // Sentinels, so the first drag update uses its own position as the base.
            formerDeltaX = float.MaxValue;
            formerDeltaY = float.MaxValue;
            formerDeltaZ = float.MaxValue;

            InitializeComponent();
            // Opaque together with AllPaintingInWmPaint stops Windows from erasing the background,
            // so it does not paint over the Direct3D frame between presents.
            this.SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
            // The system cursor stays hidden and drawCursor draws a sprite in its place.
            Cursor.Hide();
            texDB = new TextureDataBase();

            if (FULLSCREEN)
            {
                FormBorderStyle = FormBorderStyle.None;
                this.Bounds = Screen.PrimaryScreen.Bounds;
                TopMost = true;
            }

            // The tick does nothing until objRelease is set, so starting the timer here touches no
            // scene state before initialisation.
            timer1.Start();
        }

        #region Event Handlers for Traking - Based on Delegate
        /// <summary>
        /// Called when the camera take a picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFingersPositionUpdated(object sender, OnCameraFingerChangedEventArgs e)
        {
            // Camera events can come from another thread. BeginInvoke posts the work to the thread
            // that owns the form and returns at once, so this handler's work runs on the thread
            // that owns the form and the device.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnFingersPositionUpdatedDelegate(OnFingersPositionUpdatedDelegateFunction), new object[] { sender, e });
            }
            else
            {
                OnFingersPositionUpdatedDelegateFunction(sender, e);
            }
        }

        private void OnFingersDiodeLost(object sender, OnCameraFingerLostEventArgs e)
        {
            // Same marshalling for the loss of a finger diode.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnFingersDiodeLostDelegate(OnFingersDiodeLostDelegateFunction), new object[] { sender, e });
            }
            else
            {
                OnFingersDiodeLostDelegateFunction(sender, e);
            }
        }


        private void OnFramesPositionUpdated(object sender, OnCameraFramesChangedEventArgs e)
        {
            // Frame updates are forwarded without the sender, matching the one-argument delegate
            // below.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnFramesPositionUpdatedDelegate(OnFramesPositionUpdatedDelegateFunction), new object[] { e });
            }
            else
            {
                OnFramesPositionUpdatedDelegateFunction(e);
            }
        }

        private void OnFramesDiodeLost(object sender, OnCameraFramesLostEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnFramesDiodeLostDelegate(OnFramesDiodeLostDelegateFunction), new object[] { e });
            }
            else
            {
                OnFramesDiodeLostDelegateFunction(e);
            }
        }
        /// <summary>
        /// Delegate types whose signatures match the forwarded calls; BeginInvoke needs a concrete
        /// delegate instance.
        /// </summary>
        private delegate void OnFingersDiodeLostDelegate(object sender, OnCameraFingerLostEventArgs e);
        private delegate void OnFingersPositionUpdatedDelegate(object sender, OnCameraFingerChangedEventArgs e);
        private delegate void OnFramesDiodeLostDelegate(OnCameraFramesLostEventArgs e);
        private delegate void OnFramesPositionUpdatedDelegate(OnCameraFramesChangedEventArgs e);
        #endregion

        //MAJ CamZ
        private void OnFramesPositionUpdatedDelegateFunction(OnCameraFramesChangedEventArgs e)
        {
            // Sets the eye from the two head-frame diodes; the diode midpoint gives camX and camY.
            // Distance gives camZ, smoothed by a running mean that halves the old value at each
            // sample: a mean of -6 and a new value of -8 give -7. If the mean moved more than 10%
            // from the last mean, it is used; otherwise the last mean is kept. For example, a last
            // mean of -7 and a new mean of -7.5 give |-0.5 / -7| = 0.07, so camZ stays -7.
            if (headTracking != null)
            {
                camZ = -(float)headTracking.ProcessDisToWiiMotes(e.FramesDiodesPositionList[0], e.FramesDiodesPositionList[1]);
                camZ *= HEAD_TRACKING_RATIO_Z;
                System.Console.WriteLine(camZ);
                if (meanCamZ == -1)
                {
                    meanCamZ = camZ;
                }
                else
                {
                    meanCamZ = meanCamZ / 2;
                    meanCamZ += camZ / 2;
                }
                if (Math.Abs((meanCamZ - previousMeanCamZ) / previousMeanCamZ) > .1)
                    camZ = meanCamZ;
                else
                    camZ = previousMeanCamZ;
                previousMeanCamZ = meanCamZ;
                camY = 1;
                // Midpoint of the two diodes in screen pixels. Its horizontal offset from screen
                // centre moves the eye sideways, and its vertical position raises the eye.
                PointF pointMiddleOfTheTwoDiodes = new PointF((e.FramesDiodesPositionList[0].X + e.FramesDiodesPositionList[1].X) / 2, (e.FramesDiodesPositionList[0].Y + e.FramesDiodesPositionList[1].Y) / 2);

                camX = ((int)motionTracking.ScreenWidth / 2 - pointMiddleOfTheTwoDiodes.X) * HEAD_TRACKING_RATIO_X;
                Console.Out.WriteLine((int)motionTracking.ScreenWidth - pointMiddleOfTheTwoDiodes.X);
                Console.Out.WriteLine(camX);
                camY = pointMiddleOfTheTwoDiodes.Y * HEAD_TRACKING_RATIO_Y + 1;
            }
            // The redraw runs even when head tracking has not been set up.
            updateScreen();
        }

        /// <summary>
        /// Losing the head diodes changes nothing, so the eye keeps its last position.
        /// </summary>
        private void OnFramesDiodeLostDelegateFunction(OnCameraFramesLostEventArgs e)
        {

        }


        /// <summary>
        /// Updates the eye from 3D diode coordinates. Only the Z of the first point is used: it is
        /// taken relative to a reference depth of 2, scaled, then shifted by -8, the starting camZ.
        /// A head at depth 2 therefore gives camZ = -8.
        /// </summary>
        private void UpdateHeadPosition(Point[][] framesLedPosition)
        {
            Point3DF center3DPosition = new Point3DF(0f, 0f, 2f);
            Point3DF[] computedResult = headTracking.Get3DCoordArray(framesLedPosition[0], framesLedPosition[1]);
            computedResult[0].X = computedResult[0].X - center3DPosition.X;
            computedResult[0].Y = computedResult[0].Y - center3DPosition.Y;
            computedResult[0].Z = computedResult[0].Z - center3DPosition.Z;
            computedResult[0].Z *= HEAD_TRACKING_RATIO_Z;
            camZ = computedResult[0].Z - 8;

            updateScreen();
        }

        /// <summary>
        /// Requires motionTracking from InitializeCamera. It subscribes the head-frame events and
        /// builds the HeadTracking helper that OnFramesPositionUpdatedDelegateFunction needs before
        /// it moves the eye.
        /// </summary>
        public void InitializeHeadTracking()
        {
            motionTracking.HeadTrackingState = headTrackingActivated;
            motionTracking.CameraFramesChanged += new MotionTracking.Camera.CameraFramesChangedHandler(OnFramesPositionUpdated);
            motionTracking.CameraFramesLost += new MotionTracking.Camera.CameraFramesLostHandler(OnFramesDiodeLost);
            //for 640 x 480, it's ResolutionWidth.W640, ResolutionHeight.H480
            headTracking = new MotionTracking.HeadTracking(0.7679448708775052, ResolutionWidth._1024, ResolutionHeight._768, new Point3DF(-0.345f, 0f, 0f), new Point3DF(0.345f, 0f, 0f));
        }

        /// <summary>
        /// Creates the device on adapter 0 with software vertex processing and a 16-bit depth
        /// buffer, so drawing is depth tested. NormalizeNormals keeps lighting consistent for
        /// meshes drawn with scaling, and the blend settings give standard alpha transparency. It
        /// also creates the scene manager, so it has to run before the loaders below.
        /// </summary>
        public void InitializeDevice()
        {
            PresentParameters presentParams = new PresentParameters();
            // Presents into this form, which already covers the screen when FULLSCREEN is set.
            presentParams.Windowed = true;
            presentParams.SwapEffect = SwapEffect.Discard;
            presentParams.EnableAutoDepthStencil = true;
            presentParams.AutoDepthStencilFormat = DepthFormat.D16;            
            device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing,
                new PresentParameters[] { presentParams, });

            device.SetRenderState(RenderStates.NormalizeNormals, true);
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;
            sceneManager = new SceneManager();

            previousFramesPoint = new PointF[2][];

            for (int c = 0; c < 2; c++)
            {
                // resularisation des positions prcdentes
                previousFramesPoint[c] = new PointF[6];
                for (int i = 0; i < 6; i++)
                    previousFramesPoint[c][i] = new PointF(0, 0);
            }

        }

        /// <summary>
        /// Flat height map with every entry set to 0.
        /// </summary>
        public void LoadHeightData()
        {
            heightData = new int[WIDTH, DEPTH];
            for (int i = 0; i < WIDTH; i++)
                for (int j = 0; j < DEPTH; j++)
                    heightData[i, j] = 0;
        }

        /// <summary>
        /// Writes six indices per grid cell, forming two triangles. Cell (i, j) starts at (i + j *
        /// 5) * 6, using the 5-vertex row stride; cell (0, 0) gets 6, 1, 0 and 6, 0, 5. The array
        /// has slots for 25 cells but only 16 are filled; the untouched slots stay 0 and form
        /// zero-area triangles.
        /// </summary>
        public void IndicesDeclaration()
        {

            ib = new IndexBuffer(typeof(int), ((WIDTH / 2) + 1) * ((DEPTH / 2) + 1) * 6, device, Usage.WriteOnly, Pool.Default);
            indices = new int[((WIDTH / 2) + 1) * ((DEPTH / 2) + 1) * 6];

            for (int i = 0; i < WIDTH / 2; i++)
                for (int j = 0; j < DEPTH / 2; j++)
                {
                    indices[(i + j * (WIDTH / 2 + 1)) * 6] = i + 1 + (j + 1) * (WIDTH / 2 + 1);
                    indices[(i + j * (WIDTH / 2 + 1)) * 6 + 1] = i + 1 + j * (WIDTH / 2 + 1);
                    indices[(i + j * (WIDTH / 2 + 1)) * 6 + 2] = i + j * (WIDTH / 2 + 1);
                    indices[(i + j * (WIDTH / 2 + 1)) * 6 + 3] = i + 1 + (j + 1) * (WIDTH / 2 + 1);
                    indices[(i + j * (WIDTH / 2 + 1)) * 6 + 4] = i + j * (WIDTH / 2 + 1);
                    indices[(i + j * (WIDTH / 2 + 1)) * 6 + 5] = i + (j + 1) * (WIDTH / 2 + 1);
                }
            ib.SetData(indices, 0, LockFlags.None);
        }

        /// <summary>
        /// Lays corners 2 units apart on y = 0 with normals pointing up. It then assigns texture
        /// coordinates that alternate: even columns get u 0 and odd columns u 1, even rows get v 1
        /// and odd rows v 0. Each cell shows the whole texture once, mirrored against its
        /// neighbours.
        /// </summary>
        public void VertexDeclaration()
        {
            vb = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), ((WIDTH / 2) + 1) * ((DEPTH / 2) + 1), device, Usage.Dynamic | Usage.WriteOnly, CustomVertex.PositionNormalColored.Format, Pool.Default);
            vertices = new CustomVertex.PositionNormalTextured[((WIDTH / 2) + 1) * ((DEPTH / 2) + 1)];

            for (int i = 0; i < WIDTH / 2 + 1; i++)
                for (int j = 0; j < DEPTH / 2 + 1; j++)
                {
                    vertices[i + j * (WIDTH / 2 + 1)].Position = new Vector3(i * 2 - OFFSET_X, 0, j * 2 - OFFSET_Z);
                    vertices[i + j * (WIDTH / 2 + 1)].Normal = new Vector3(0, 1, 0);
                }

            // The stepped loop reaches rows and columns 0 to 3 only. The loops after it set the
            // last row and the even rows of the last column; the odd rows there keep the default
            // 0, 0, which matches the pattern.
            for (int i = 0; i < WIDTH / 2; i += 2)
                for (int j = 0; j < DEPTH / 2; j += 2)
                {
                    vertices[i + 1 + (j + 1) * (WIDTH / 2 + 1)].Tu = 1;
                    vertices[i + 1 + (j + 1) * (WIDTH / 2 + 1)].Tv = 0;
                    vertices[i + 1 + j * (WIDTH / 2 + 1)].Tu = 1;
                    vertices[i + 1 + j * (WIDTH / 2 + 1)].Tv = 1;
                    vertices[i + j * (WIDTH / 2 + 1)].Tu = 0;
                    vertices[i + j * (WIDTH / 2 + 1)].Tv = 1;
                    vertices[i + (j + 1) * (WIDTH / 2 + 1)].Tu = 0;
                    vertices[i + (j + 1) * (WIDTH / 2 + 1)].Tv = 0;
                }
            for (int i = 0; i < WIDTH / 2; i += 2)
            {
                vertices[i + 1 + (DEPTH / 2) * (WIDTH / 2 + 1)].Tu = 1;
                vertices[i + 1 + (DEPTH / 2) * (WIDTH / 2 + 1)].Tv = 1;
                vertices[i + (DEPTH / 2) * (WIDTH / 2 + 1)].Tu = 0;
                vertices[i + (DEPTH / 2) * (WIDTH / 2 + 1)].Tv = 1;
            }
            for (int j = 0; j < DEPTH / 2; j += 2)
            {
                vertices[(WIDTH / 2) + j * (WIDTH / 2 + 1)].Tu = 0;
                vertices[(WIDTH / 2) + j * (WIDTH / 2 + 1)].Tv = 1;
            }
            vertices[(WIDTH / 2) + (DEPTH / 2) * (WIDTH / 2 + 1)].Tu = 0;
            vertices[(WIDTH / 2) + (DEPTH / 2) * (WIDTH / 2 + 1)].Tv = 1;

            vb.SetData(vertices, 0, LockFlags.None);
        }

        /// <summary>
        /// Sets a white diffuse, light-grey specular material with sharpness 15 as the device's
        /// current material. It then loads every texture through the device, so it has to follow
        /// InitializeDevice.
        /// </summary>
        public void LoadTexturesAndMaterials()
        {
            material = new Material();
            material.Diffuse = Color.White;
            material.Specular = Color.LightGray;
            material.SpecularSharpness = 15.0F;
            device.Material = material;

            texDB.loadAllTextures(device);
        }
        #endregion

        //mise en place cam ra
        public void positionCamera()
        {
            // Rebuilt every frame so head-tracking moves show at once. The field of view is 45
            // degrees and the aspect ratio comes from the form size. Geometry nearer than 0.2 or
            // beyond 15 units is clipped. The three directional lights are re-set here too.
            device.Transform.Projection = Matrix.PerspectiveFovLH(
                    (float)Math.PI / 4, (float)this.Width / this.Height,
                    0.2f, 15.0f);

            device.Transform.View = Matrix.LookAtLH(
            new Vector3(camX, camY, camZ),
            new Vector3(cibleX, cibleY, cibleZ),
            new Vector3(0.0f, 1.0f, 0.0f));

            // mise en place lumieres            
            device.RenderState.Lighting = true;
            // SUNLIGHT                        
            device.Lights[0].Type = LightType.Directional;
            device.Lights[0].Diffuse = Color.White;
            device.Lights[0].Direction = new Vector3(0.5f, -1f, 1f);
            device.Lights[0].Enabled = true;           

            // FRONTLIGHT                        
            device.Lights[1].Type = LightType.Directional;
            device.Lights[1].Diffuse = Color.White;
            device.Lights[1].Direction = new Vector3(0.0F, 0.0f, 1f);
            device.Lights[1].Enabled = true;
          
            device.Lights[2].Type = LightType.Directional;
            device.Lights[2].Diffuse = Color.White;
            device.Lights[2].Direction = new Vector3(-1.0F, 0.50f, 0.30f);
            device.Lights[2].Enabled = true;
        }

        //fonction appel e
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints by redrawing the whole Direct3D frame.
            updateScreen();
        }

        //**********************DRAWSCENE: AJOUT ON PEUT REDESSINER PARTOUT
        public void updateScreen()
        {
            // Draw order is: clear colour and depth, then ground, scene pieces, menu, design box,
            // info box, popup and cursor, so the HUD and cursor land over the scene. The device,
            // buffers, sceneManager and every HUD object must exist before the first call.
            positionCamera();
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.LightBlue, 1.0f, 0);

            device.BeginScene();
            //lebase

            device.SetTexture(0, texDB.dicTextures[TextureDataBase.TEX_SAND]);
            device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
            device.SetStreamSource(0, vb, 0);
            device.Indices = ib;
            // The ground is drawn from vb and ib with the sand texture.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                 0, indices.Length, 0, indices.Length / 3);

            sceneManager.drawScene(device);

            menu.drawMenu(device);
            designBox.drawDesignBox(device);
            infoBox.drawInfoBox(device, headTrackingActivated);
            if (popup.Active)
                popup.drawPopup(device);
            drawCursor();

            device.EndScene();
            device.Present();
        }

        /// <summary>
        /// Fills each piece type's static mesh, materials, textures, centre and radius by ref, so
        /// all pieces of a type share one loaded mesh.
        /// </summary>
        public void LoadMeshes()
        {
            sceneManager.LoadMesh(device, Stone.fileName, ref Stone.mesh, ref Stone.materials, ref Stone.textures, ref Stone.center, ref Stone.radius);
            sceneManager.LoadMesh(device, Pilar.fileName, ref Pilar.mesh, ref Pilar.materials, ref Pilar.textures, ref Pilar.center, ref Pilar.radius);
            sceneManager.LoadMesh(device, Floor.fileName, ref Floor.mesh, ref Floor.materials, ref Floor.textures, ref Floor.center, ref Floor.radius);
            sceneManager.LoadMesh(device, Stairs.fileName, ref Stairs.mesh, ref Stairs.materials, ref Stairs.textures, ref Stairs.center, ref Stairs.radius);
        }

        /// <summary>
        /// Z, S, Q, D, E and X move the selected object. C and P add a stone or a pillar at the
        /// origin and, only if the add succeeds, select it as the last item in its list. Tab cycles
        /// the selection and Escape quits.
        /// </summary>
        private void WinForm_KeyDown(object sender, KeyEventArgs e)
        {
            //traitements en fonction de la touche enfonc e
            if (e.KeyCode == Keys.Z || e.KeyCode == Keys.S || e.KeyCode == Keys.Q
                      || e.KeyCode == Keys.D || e.KeyCode == Keys.E || e.KeyCode == Keys.X)
            {
                sceneManager.moveSelectedObject(e.KeyCode);
            }
            else if (e.KeyCode == Keys.C)
            {
                if (sceneManager.addStone(0, 0, 0, .5f))
                    selectObject(new ObjectID(SceneManager.TYPE_STONE, sceneManager.listCuboids[SceneManager.TYPE_STONE].Count - 1));
            }
            else if (e.KeyCode == Keys.P)
            {
                if (sceneManager.addPilar(0, .1f, 0, .8f, 2))
                    selectObject(new ObjectID(SceneManager.TYPE_PILAR, sceneManager.listCuboids[SceneManager.TYPE_PILAR].Count - 1));
            }
            else if (e.KeyCode == Keys.Tab)
            {
                // Tab steps to the next index. While the index runs past the end of a list, it
                // moves to the next type, wrapping to type 0. With counts [2, 0, 1] starting from
                // (0, 1): index 2 ends list 0, list 1 is empty, so the selection lands on (2, 0).
                if (sceneManager.ActiveObject.Type != -1)
                {
                    sceneManager.ActiveObject.Index += 1;
                    while (sceneManager.ActiveObject.Index == sceneManager.listCuboids[sceneManager.ActiveObject.Type].Count)
                    {
                        sceneManager.ActiveObject.Type += 1;
                        sceneManager.ActiveObject.Index = 0;
                        if (sceneManager.ActiveObject.Type == sceneManager.listCuboids.Length)
                            sceneManager.ActiveObject.Type = 0;
                    }
                }
            }

            else if (e.KeyCode == Keys.Escape)
            {
                exitProgram();
            }
            updateScreen();
        }

        /// <summary>
        /// Mouse movement matters only during a drag, where it acts like a one-finger update.
        /// </summary>
        private void WinForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (checkIfDrag())
            {
                newMouse.X = e.X;
                newMouse.Y = e.Y;
                processDrag(false);
                updateScreen();
            }
        }

        /// <summary>
        /// A 40-pixel sprite is centred on newMouse by the 20-pixel offset. The add states show the
        /// create icon only over the menu. The lost and inactive states, DRAG_CUBOID, the stretch
        /// modes and SET_PARAMETER draw no cursor. The sprite is created and disposed each frame.
        /// </summary>
        public void drawCursor()
        {
            Sprite mySprite = new Sprite(device);

            mySprite.Begin(SpriteFlags.AlphaBlend);
            switch (cursorState)
            {
                case DIODE_LOST:
                    break;
                case DISACTIVATED:
                    break;
                case NO_SELECTION:
                    mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_NO_SELECTION], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case SELECTION_IN_PROCESS_OBJECT:
                    mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_SELECTION_IN_PROCESS_OBJECT], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case SELECTION_IN_PROCESS_MENU_ITEM:
                    mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_SELECTION_IN_PROCESS_OBJECT], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case DRAG_ADD_STONE:
                    if (menu.checkMouseOnMenu((int)newMouse.X, (int)newMouse.Y))
                        mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_CREATE_CUBOID], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case DRAG_ADD_PILAR:
                    if (menu.checkMouseOnMenu((int)newMouse.X, (int)newMouse.Y))
                        mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_CREATE_CUBOID], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case DRAG_ADD_FLOOR:
                    if (menu.checkMouseOnMenu((int)newMouse.X, (int)newMouse.Y))
                        mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_CREATE_CUBOID], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case DRAG_ADD_STAIR:
                    if (menu.checkMouseOnMenu((int)newMouse.X, (int)newMouse.Y))
                        mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_CREATE_CUBOID], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case ANSWER_POPUP:
                    mySprite.Draw(texDB.dicTextures[TextureDataBase.TEX_CURSOR_NO_SELECTION], new Rectangle(0, 0, 40, 40), new Vector3(0, 0, 0), new Vector3(newMouse.X - 20, newMouse.Y - 20, 0), Color.White.ToArgb());
                    break;
                case DRAG_CUBOID:
                    break;
                default:
                    break;
            }
            mySprite.End();
            mySprite.Dispose();
        }

        /// <summary>
        /// Builds the HUD from the loaded textures and the device, then clears the selection, which
        /// needs both the menu and sceneManager to exist.
        /// </summary>
        public void loadMenuAndBoxes()
        {
            menu = new Menu(texDB, this);
            designBox = new DesignBox(texDB, this);
            infoBox = new InfoBox(texDB, this, device);
            popup = new Popup(texDB, this, device);
            deselectObject();
        }

        /// <summary>
        /// Mouse presses act at once, without a dwell. Outside a drag, a press goes to the popup in
        /// ANSWER_POPUP; otherwise it goes to the design-box arrows, another menu item, or the
        /// object under the pointer, in that priority. In DISACTIVATED, presses are ignored and
        /// nothing is redrawn.
        /// </summary>
        private void WinForm_MouseDown(object sender, MouseEventArgs e)
        {
            newMouse.X = e.X;
            newMouse.Y = e.Y;
            if (cursorState != DISACTIVATED)
            {
                //si on est pas en cours de drag
                if (!checkIfDrag())
                {
                    //si on n'est pas en enter
                    if (cursorState == ANSWER_POPUP)
                    {
                        popup.checkClick((int)newMouse.X, (int)newMouse.Y, this);
                    }
                    else
                    {
                        //on v rifie si on a cliqu  sur un truc
                        targetCursor = menu.checkMouseClick((int)newMouse.X, (int)newMouse.Y, sceneManager, this);
                        targetCursorObject = checkCursorOverObject();
                        if (targetCursor != Master_Builder.Menu.NOT_ON_MENU) //si on v laide
                        {
                            if (targetCursor == Master_Builder.Menu.DESIGN_BOX_ARROW_LEFT || targetCursor == Master_Builder.Menu.DESIGN_BOX_ARROW_RIGHT)
                                designBox.executeClick(targetCursor, sceneManager, this, (int)newMouse.X, (int)newMouse.Y);
                            else
                                menu.executeClick(targetCursor, sceneManager, this, (int)newMouse.X, (int)newMouse.Y);
                        }
                        else if (targetCursorObject.Type != -1)
                        {
                            executeClickOnObject(targetCursorObject);
                        }
                    }
                }
                updateScreen();
            }
        }

        /// <summary>
        /// Builds a pick ray by unprojecting the pointer at depths 0 and 1; vectorMouse runs from
        /// the near point to the far point. What happens next depends on cursorState.
        /// </summary>
        public void processDrag(bool twoFingers)
        {
            Microsoft.DirectX.Vector3 cam = new Microsoft.DirectX.Vector3(newMouse.X, newMouse.Y, 0);
            Microsoft.DirectX.Vector3 normal = new Microsoft.DirectX.Vector3(newMouse.X, newMouse.Y, 1);
            cam.Unproject(device.Viewport, device.Transform.Projection, device.Transform.View, device.Transform.World);
            normal.Unproject(device.Viewport, device.Transform.Projection, device.Transform.View, device.Transform.World);
            Microsoft.DirectX.Vector3 vectorMouse = new Microsoft.DirectX.Vector3(normal.X - cam.X, normal.Y - cam.Y, normal.Z - cam.Z);

            Microsoft.DirectX.Vector3 cuboidCenter;
            Microsoft.DirectX.Vector3 newPosition;
            Cuboid cub;
            float y;
            double drag_u, drag_v, drag_x, drag_z;
            float midY;
            Microsoft.DirectX.Vector3 calcul;
            float stretchX, stretchY, stretchZ;
            TimeSpan ts;

            if (cursorState == DRAG_CUBOID)
            {
                cuboidCenter = new Microsoft.DirectX.Vector3(
                      sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].X + (sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX / 2),
                    sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].Y + (sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY / 2),
                    sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].Z + (sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeZ / 2));

                if (formerDeltaZ == float.MaxValue)
                {
                    formerDeltaZ = newMouse.Y;
                }
                float z = newMouse.Y;

                if (formerDeltaX == float.MaxValue)
                {
                    formerDeltaX = newMouse.X;
                }
                float x = newMouse.X;

                // Moving right goes to +X and moving up goes to +Z. Each axis moves with direction
                // code 0/1 (X) or 4/5 (Z), a positive distance, and a 0.001 dead band. For
                // example, 30 px right and 10 px up give 0.3 with code 0 and 0.3 with code 4.
                newPosition = new Microsoft.DirectX.Vector3((x - formerDeltaX) * MOVE_X_SENSITIVITY, 0, (formerDeltaZ - z) * MOVE_Z_SENSITIVITY);

                cub = sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index];

                if (newPosition.X > .001f)
                    cub.moveCuboid(sceneManager, 0, newPosition.X);
                if (newPosition.X < -.001f)
                    cub.moveCuboid(sceneManager, 1, -newPosition.X);
                if (newPosition.Z > .001f)
                    cub.moveCuboid(sceneManager, 4, newPosition.Z);
                if (newPosition.Z < -.001f)
                    cub.moveCuboid(sceneManager, 5, -newPosition.Z);

                formerDeltaX = newMouse.X;
                formerDeltaZ = newMouse.Y;

                // The second finger's vertical motion lifts the object (code 2) or lowers it (code
                // 3); moving the finger upward lifts.
                if (twoFingers)
                {
                    if (formerDeltaY == float.MaxValue)
                    {
                        formerDeltaY = secondFinger.Y;
                    }
                    y = secondFinger.Y;
                    newPosition = new Microsoft.DirectX.Vector3(0, (formerDeltaY - y) * MOVE_Y_SENSITIVITY, 0);
                    cub = sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index];

                    if (newPosition.Y > .001f)
                        cub.moveCuboid(sceneManager, 2, newPosition.Y);
                    if (newPosition.Y < -.001f)
                        cub.moveCuboid(sceneManager, 3, -newPosition.Y);
                    formerDeltaY = y;
                }
            }
            else if (menu.checkMouseOnMenu((int)newMouse.X, (int)newMouse.Y) == false && (cursorState == DRAG_ADD_STONE || cursorState == DRAG_ADD_PILAR || cursorState == DRAG_ADD_FLOOR || cursorState == DRAG_ADD_STAIR))
            {
                // Add drags only place a ghost while the pointer is off the menu. X and Z deltas
                // are computed as for moving a cuboid, and the second finger adds a Y delta.
                if (formerDeltaZ == float.MaxValue)
                {
                    formerDeltaZ = newMouse.Y;
                }
                float z = newMouse.Y;

                if (formerDeltaX == float.MaxValue)
                {
                    formerDeltaX = newMouse.X;
                }
                float x = newMouse.X;

                newPosition = new Microsoft.DirectX.Vector3((x - formerDeltaX) * MOVE_X_SENSITIVITY, 0, (formerDeltaZ - z) * MOVE_Z_SENSITIVITY);

                //si c'est le premier tour on base la position sur rien
                if (twoFingers)
                {
                    if (formerDeltaY == float.MaxValue)
                    {
                        formerDeltaY = secondFinger.Y;
                    }
                    y = secondFinger.Y;
                    newPosition.Y = (formerDeltaY - y) * MOVE_Y_SENSITIVITY;
                    formerDeltaY = y;
                }

                // The first update drops the ghost where the pick ray crosses the plane at half
                // the template height: x = cam.X + u * (midY - cam.Y), and z = cam.Z + v * (midY -
                // cam.Y). With eye (0, 2, -8), ray direction (0, -1, 2) and height 1: midY is
                // 0.501 and z = -8 + 2 * 1.499 = -5.002. The ghost's corner is that centre minus
                // half its size, resting at y 0.001.
                if (sceneManager.NewCuboidPlace == null)
                {
                    drag_u = vectorMouse.X / vectorMouse.Y;
                    drag_x = (cam.X - drag_u * cam.Y);
                    drag_v = vectorMouse.Z / vectorMouse.Y;
                    drag_z = (cam.Z - drag_v * cam.Y);
                    midY = (mouseDragNewCuboid.SizeY / 2) + .001f;
                    calcul = new Microsoft.DirectX.Vector3((float)((drag_u * midY) + drag_x), midY, (float)((drag_v * midY) + drag_z));
                    sceneManager.NewCuboidPlace = new Cuboid(calcul.X - mouseDragNewCuboid.SizeX / 2, .001f, calcul.Z - mouseDragNewCuboid.SizeZ / 2, mouseDragNewCuboid.SizeX, mouseDragNewCuboid.SizeY, mouseDragNewCuboid.SizeZ);
                }
                else
                {
                    // Later updates shift the ghost by the deltas. Y only changes if it stays at
                    // or above 0.001, so the ghost never sinks under the ground.
                    sceneManager.NewCuboidPlace.X += newPosition.X;
                    if (sceneManager.NewCuboidPlace.Y + newPosition.Y >= .001f)
                        sceneManager.NewCuboidPlace.Y += newPosition.Y;
                    sceneManager.NewCuboidPlace.Z += newPosition.Z;
                }
                // The ghost is marked placeable only when it collides with nothing.
                sceneManager.BoolNewCuboidPlace = sceneManager.checkCollisionsCuboid(sceneManager.NewCuboidPlace).Count == 0;

                formerDeltaX = newMouse.X;
                formerDeltaZ = newMouse.Y;
            }
            else
            {
                // Over the menu, an add drag drops its ghost; the next update outside the menu
                // rebuilds it from the pick ray.
                if (cursorState == DRAG_ADD_STONE || cursorState == DRAG_ADD_PILAR || cursorState == DRAG_ADD_FLOOR || cursorState == DRAG_ADD_STAIR)
                    sceneManager.NewCuboidPlace = null;
                else if (cursorState == DRAG_STRETCH_FLOOR && twoFingers == true)
                {
                    // Floor stretch: the signed horizontal gap between the fingers sets width (X),
                    // and the absolute vertical gap sets depth (Z). A growth is applied only if
                    // the strips just past the far X and far Z faces are free and both new sizes
                    // stay strictly inside Floor's limits. For example, the horizontal gap
                    // widening by 40 px proposes SizeX + 0.4.
                    if (formerDeltaX == float.MaxValue && formerDeltaY == float.MaxValue)
                    {
                        formerDeltaX = newMouse.X - secondFinger.X;
                        formerDeltaY = Math.Abs(newMouse.Y - secondFinger.Y);
                    }
                    float newDragX = newMouse.X - secondFinger.X;
                    float newDragY = Math.Abs(newMouse.Y - secondFinger.Y);
                    stretchX = (newDragX - formerDeltaX) * STRETCH_FACTOR;
                    stretchZ = (newDragY - formerDeltaY) * STRETCH_FACTOR;
                    Cuboid c = sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index];
                    if (sceneManager.checkCollisionsCuboid(new Cuboid(c.X, c.Y, c.Z + c.SizeZ + .001f, c.SizeX + stretchX, c.SizeY, stretchZ)).Count == 0
                        && sceneManager.checkCollisionsCuboid(new Cuboid(c.X + c.SizeX + .001f, c.Y, c.Z, stretchX, c.SizeY, c.SizeZ + stretchZ)).Count == 0
                        && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX + stretchX > Floor.SIZE_MIN_XZ
                        && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX + stretchX < Floor.SIZE_MAX_XZ
                        && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeZ + stretchZ > Floor.SIZE_MIN_XZ
                        && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeZ + stretchZ < Floor.SIZE_MAX_XZ)
                    {
                        sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX += stretchX;
                        sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeZ += stretchZ;
                        ((Floor)sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index]).setScaling(sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX, sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY, sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeZ);
                        stretchLevelX = newMouse.X;
                        stretchLevelY = newMouse.Y;
                    }
                    // The bases move on even when a step is refused, so refused motion is dropped
                    // rather than saved up.
                    formerDeltaX = newDragX;
                    formerDeltaY = newDragY;
                }
                else if (cursorState == DRAG_STRETCH_PILAR && twoFingers == true)
                {
                    // Pillar stretch: the vertical finger gap sets height, checked against the
                    // strip above the top and Pilar's height limits.
                    if (formerDeltaY == float.MaxValue)
                    {
                        formerDeltaY = Math.Abs(newMouse.Y - secondFinger.Y);
                    }
                    float newDragY = Math.Abs(newMouse.Y - secondFinger.Y);
                    stretchY = (newDragY - formerDeltaY) * STRETCH_FACTOR;
                    Cuboid c = sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index];
                    if (sceneManager.checkCollisionsCuboid(new Cuboid(c.X, c.Y + c.SizeY + .001f, c.Z, c.SizeX, stretchY, c.SizeZ)).Count == 0 && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY + stretchY > Pilar.SIZE_MIN_Y && sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY + stretchY < Pilar.SIZE_MAX_Y)
                    {
                        sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY += stretchY;
                        ((Pilar)sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index]).setScaling(sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeX, sceneManager.listCuboids[sceneManager.ActiveObject.Type][sceneManager.ActiveObject.Index].SizeY);
                        stretchLevelY = -newMouse.Y;
                    }
                    formerDeltaY = newDragY;
                }
                else if (cursorState == SET_PARAMETER && twoFingers == true)
                {
                    // The horizontal finger gap changes the dwell time. A 125 px widening gives
                    // stretchX 1.25, which is 1 s and 250 ms; -0.3 gives 0 s and -300 ms. The
                    // popup shows seconds and tenths, so 1.25 s reads "1.2".
                    if (formerDeltaX == float.MaxValue)
                    {
                        formerDeltaX = Math.Abs(newMouse.X - secondFinger.X);
                    }
                    float newDragX = Math.Abs(newMouse.X - secondFinger.X);
                    stretchX = (newDragX - formerDeltaX) * STRETCH_FACTOR;
                    ts = new TimeSpan(0, 0, 0, (int)stretchX, (int)(stretchX * 1000) - (int)stretchX * 1000);
                    if (selectSpan + ts > minSpan && selectSpan + ts < maxSpan)
                        selectSpan += ts;
                    stretchLevelX = newMouse.X;
                    popup.Text = "Selection Time :\n" + selectSpan.Seconds + "." + selectSpan.Milliseconds / 100 + " seconds";
                    formerDeltaX = newDragX;
                }
            }
        }

        /// <summary>
        /// Centers the cursor on the center of a cuboid given as parameter
        /// </summary>
        /// <param name="c"></param>
        public Microsoft.DirectX.Vector3 centerCursorOnCuboid(Cuboid c)
        {
            // Projects the cuboid's centre to client pixels, rounds it, converts it to screen
            // coordinates and moves the system cursor there. The returned vector keeps the
            // projected depth in Z.
            Microsoft.DirectX.Vector3 centralPoint3d = new Microsoft.DirectX.Vector3(c.X + (c.SizeX / 2), c.Y + (c.SizeY / 2), c.Z + (c.SizeZ / 2));
            Microsoft.DirectX.Vector3 point2d = centralPoint3d;
            point2d.Project(device.Viewport, device.Transform.Projection, device.Transform.View, device.Transform.World);
            Point p = new Point((int)Math.Round(point2d.X, 0), (int)Math.Round(point2d.Y, 0));
            //Recalulation of the place of the cursor so as to get it correct for the game
            p = this.PointToScreen(p);
            Cursor.Position = p;
            return point2d;
        }

        // Get the ObjectID of a cuboid if there is one.
        public ObjectID checkCursorOverObject()
        {
            // Picks with a ray from depth 0 to depth 1 at the pointer; here normal is the near
            // point and cam is the far one. The answer comes from FirstInterceptedObject, and
            // callers treat Type -1 as nothing hit.
            ObjectID targetObject = new ObjectID(-1, 0);
            Microsoft.DirectX.Vector3 normal = new Microsoft.DirectX.Vector3(newMouse.X, newMouse.Y, 0);
            Microsoft.DirectX.Vector3 cam = new Microsoft.DirectX.Vector3(newMouse.X, newMouse.Y, 1);
            normal.Unproject(device.Viewport, device.Transform.Projection, device.Transform.View, device.Transform.World);
            cam.Unproject(device.Viewport, device.Transform.Projection, device.Transform.View, device.Transform.World);
            targetObject = sceneManager.FirstInterceptedObject(normal, cam);
            return targetObject;
        }

        // Selects and grabs the given object; without an object, deselects unless a drag is in progress.
        public void executeClickOnObject(ObjectID objId)
        {
            // Resetting the sentinels makes the next drag update take the pointer as its base, so
            // the object does not jump.
            if (objId != null)
            {
                selectObject(objId);
                cursorState = DRAG_CUBOID;
                sceneManager.Grabbed = true;
                formerDeltaX = float.MaxValue;
                formerDeltaY = float.MaxValue;
                formerDeltaZ = float.MaxValue;
            }
            else
            {
                if (!checkIfDrag())
                {
                    deselectObject();
                }
            }
        }

        //***********************CLICK
        private void WinForm_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends any drag.
            if (checkIfDrag())
                releaseObject();
            updateScreen();
        }
        #region Camera And Fingers Methods - Based onEvent Handlers
        /// <summary>
        /// Initialize the camera
        /// </summary>
        public void InitializeCamera()
        {
            // Creates the tracking camera with the resolution pairs 640 x 480 and 1024 x 768, then
            // connects it.
            motionTracking = new MotionTracking.Camera(ResolutionWidth._640, ResolutionHeight._480, ResolutionWidth._1024, ResolutionHeight._768);
            motionTracking.Connect();
        }

        public void BeginTracking()
        {
            // Starts diode tracking; its events reach the handlers subscribed by the initialisers.
            motionTracking.TrackInfraredDiodes();
        }

        public void initializeFingersTracking()
        {
            // From now on, finger events go through the marshalling handlers to the two delegate
            // functions below.
            motionTracking.CameraFingerChanged += new MotionTracking.Camera.CameraFingerChangedHandler(OnFingersPositionUpdated);
            motionTracking.CameraFingerLost += new MotionTracking.Camera.CameraFingerLostHandler(OnFingersDiodeLost);
        }


        /// <summary>
        /// Delegate function for the CamerafingerChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnFingersPositionUpdatedDelegateFunction(object sender, OnCameraFingerChangedEventArgs e)
        {
            // The first diode becomes the pointer and the second the second finger.
            newMouse.X = e.DiodesPositionList[0].X;
            newMouse.Y = e.DiodesPositionList[0].Y;
            secondFinger.X = e.DiodesPositionList[1].X;
            secondFinger.Y = e.DiodesPositionList[1].Y;
            // While a finger is tracked, head updates are unsubscribed. Removing a new delegate
            // with the same target and method detaches the attached one, and removing one that is
            // not attached does nothing.
            if (headTrackingActivated)
            {
                motionTracking.CameraFramesChanged -= new MotionTracking.Camera.CameraFramesChangedHandler(OnFramesPositionUpdated);
                motionTracking.CameraFramesLost -= new MotionTracking.Camera.CameraFramesLostHandler(OnFramesDiodeLost);
            }
            if (cursorState != DISACTIVATED)
            {
                if (secondFinger.X == 0 && secondFinger.Y == 0)
                {
                    // One finger and no drag means dwell selection. The target is compared with
                    // the one saved at the end of the last update; on a change, the timer restarts
                    // and the cursor shows selection in progress. Once the same target has been
                    // held longer than selectSpan, the click fires and the timer restarts, so
                    // holding repeats it. With 1 s, a button is hit just after 1 s and again after
                    // each further second.
                    if (!checkIfDrag())
                    {
                        if (cursorState == ANSWER_POPUP)
                        {
                            popup.checkClick((int)newMouse.X, (int)newMouse.Y, this);
                        }
                        else
                        {
                            newTargetCursor = menu.checkMouseClick((int)newMouse.X, (int)newMouse.Y, sceneManager, this);
                            newTargetCursorObject = checkCursorOverObject();

                            if (newTargetCursor != Master_Builder.Menu.NOT_ON_MENU)
                            {
                                if (targetCursor != newTargetCursor)
                                {
                                    startTime = DateTime.Now;

                                    if (newTargetCursor != Master_Builder.Menu.NOT_ON_MENU && newTargetCursor != Master_Builder.Menu.ON_MENU)//!= color buttons cause they have to remain selected
                                        cursorState = SELECTION_IN_PROCESS_MENU_ITEM;
                                    else
                                        cursorState = NO_SELECTION;
                                }
                                currentTime = DateTime.Now;
                                TimeSpan span = currentTime - startTime;
                                if (span > selectSpan)
                                {
                                    if (newTargetCursor == Master_Builder.Menu.DESIGN_BOX_ARROW_LEFT || newTargetCursor == Master_Builder.Menu.DESIGN_BOX_ARROW_RIGHT)
                                        designBox.executeClick(targetCursor, sceneManager, this, (int)newMouse.X, (int)newMouse.Y);
                                    else
                                        menu.executeClick(targetCursor, sceneManager, this, (int)newMouse.X, (int)newMouse.Y);//TIMER
                                    startTime = DateTime.Now;
                                }
                            }
                            else if (newTargetCursorObject.Type != -1)
                            {
                                // The same dwell logic applies to scene objects; when the dwell
                                // completes, the object is grabbed through executeClickOnObject.
                                if (targetCursorObject.Type != newTargetCursorObject.Type || targetCursorObject.Index != newTargetCursorObject.Index)
                                {
                                    startTime = DateTime.Now;
                                    if (newTargetCursorObject.Type != -1)
                                        cursorState = SELECTION_IN_PROCESS_OBJECT;
                                    else
                                        cursorState = NO_SELECTION;
                                }
                                currentTime = DateTime.Now;
                                TimeSpan span = currentTime - startTime;
                                if (span > selectSpan)
                                {
                                    executeClickOnObject(targetCursorObject);
                                    startTime = DateTime.Now;
                                }
                            }
                            else
                            {
                                // Over nothing, the timer keeps restarting, so a dwell only counts
                                // time spent on one target.
                                startTime = DateTime.Now;
                                cursorState = NO_SELECTION;
                            }
                        }
                    }
                    else
                        if (checkIfDrag())
                        {
                            processDrag(false);
                        }
                }
                else
                {
                    // Two fingers drive processDrag only during a drag; otherwise they do nothing.
                    if (!checkIfDrag())
                    {

                    }
                    else
                        if (checkIfDrag())
                        {
                            processDrag(true);
                        }
                }
                // The system cursor follows the finger, and the current targets are saved for the
                // next update's comparison.
                Point p = new Point((int)newMouse.X, (int)newMouse.Y);
                //Recalulation of the place of the cursor so as to get it correct for the game
                p = this.PointToScreen(p);
                Cursor.Position = p;
                targetCursor = menu.checkMouseClick((int)newMouse.X, (int)newMouse.Y, sceneManager, this);
                targetCursorObject = checkCursorOverObject();
                updateScreen();
            }
        }

        private void OnFingersDiodeLostDelegateFunction(object sender, OnCameraFingerLostEventArgs e)
        {
            // Losing diode 1 ends the interaction: the cursor is parked at client (1, 1), any drag
            // is released, and the delta bases and dwell timer reset. The state becomes DIODE_LOST
            // unless a popup awaits an answer or input is inactive, and head tracking resumes if
            // enabled. Any other diode id only resets the bases the second finger feeds in the
            // current mode, so its return gives a zero first step.
            Console.Out.WriteLine(e.DiodeLostId);
            if (e.DiodeLostId == 1)
            {
                Point p = new Point(1, 1);
                //Recalulation of the place of the cursor so as to get it correct for the game
                p = this.PointToScreen(p);
                Cursor.Position = p;
                if (checkIfDrag())
                    releaseObject();
                formerDeltaX = float.MaxValue;
                formerDeltaY = float.MaxValue;
                formerDeltaZ = float.MaxValue;
                startTime = DateTime.Now;
                if (cursorState != ANSWER_POPUP && cursorState != DISACTIVATED)
                    cursorState = DIODE_LOST;
                targetCursor = Master_Builder.Menu.NOT_ON_MENU;
                targetCursorObject = new ObjectID(-1, 0);
                updateScreen();
                if (headTrackingActivated)
                {
                    motionTracking.CameraFramesChanged += new MotionTracking.Camera.CameraFramesChangedHandler(OnFramesPositionUpdated);
                    motionTracking.CameraFramesLost += new MotionTracking.Camera.CameraFramesLostHandler(OnFramesDiodeLost);
                }
            }
            else
            {
                if (cursorState == DRAG_CUBOID)
                    formerDeltaY = float.MaxValue;
                if (cursorState == DRAG_STRETCH_FLOOR)
                    formerDeltaX = formerDeltaY = float.MaxValue;
                if (cursorState == DRAG_STRETCH_PILAR)
                    formerDeltaY = float.MaxValue;
                if (cursorState == DRAG_ADD_STONE || cursorState == DRAG_ADD_PILAR || cursorState == DRAG_ADD_FLOOR
                    || cursorState == DRAG_ADD_STAIR)
                    formerDeltaY = float.MaxValue;
            }
        }
        #endregion
        /// <summary>
        /// Ends a drag. After moving a grabbed cuboid, input stays DISACTIVATED until timer1 sees
        /// the fall finish. An add drag released off the HUD adds a piece at the ghost and selects
        /// it; a failed add leaves the selection unchanged. Every other drag then clears menu
        /// button selection, the ghost and the popup. In every case, all objects are queued and
        /// sorted for falling, and objRelease starts timer1's steps.
        /// </summary>
        public void releaseObject()
        {
            if (cursorState == DRAG_CUBOID)
            {
                cursorState = DISACTIVATED;
                sceneManager.Grabbed = false;
            }
            else if (checkIfDrag())
            {
                if (!menu.checkMouseOnHUD((int)newMouse.X, (int)newMouse.Y, this))
                {
                    switch (cursorState)
                    {
                        case DRAG_ADD_STONE:
                            if (!sceneManager.addStone(sceneManager.NewCuboidPlace.X, sceneManager.NewCuboidPlace.Y, sceneManager.NewCuboidPlace.Z, sceneManager.NewCuboidPlace.SizeX))
                                break;
                            sceneManager.ActiveObject.Index = sceneManager.listCuboids[SceneManager.TYPE_STONE].Count - 1;
                            sceneManager.ActiveObject.Type = SceneManager.TYPE_STONE;
                            menu.selection(sceneManager.ActiveObject);
                            break;
                        case DRAG_ADD_PILAR:
                            if (!sceneManager.addPilar(sceneManager.NewCuboidPlace.X, sceneManager.NewCuboidPlace.Y, sceneManager.NewCuboidPlace.Z, sceneManager.NewCuboidPlace.SizeX, sceneManager.NewCuboidPlace.SizeY))
                                break;
                            sceneManager.ActiveObject.Index = sceneManager.listCuboids[SceneManager.TYPE_PILAR].Count - 1;
                            sceneManager.ActiveObject.Type = SceneManager.TYPE_PILAR;
                            menu.selection(sceneManager.ActiveObject);
                            break;
                        case DRAG_ADD_FLOOR:
                            if (!sceneManager.addFloor(sceneManager.NewCuboidPlace.X, sceneManager.NewCuboidPlace.Y, sceneManager.NewCuboidPlace.Z, sceneManager.NewCuboidPlace.SizeX, sceneManager.NewCuboidPlace.SizeY, sceneManager.NewCuboidPlace.SizeZ))
                                break;
                            sceneManager.ActiveObject.Index = sceneManager.listCuboids[SceneManager.TYPE_FLOOR].Count - 1;
                            sceneManager.ActiveObject.Type = SceneManager.TYPE_FLOOR;
                            menu.selection(sceneManager.ActiveObject);
                            break;
                        case DRAG_ADD_STAIR:
                            if (!sceneManager.addStair(sceneManager.NewCuboidPlace.X, sceneManager.NewCuboidPlace.Y, sceneManager.NewCuboidPlace.Z, sceneManager.NewCuboidPlace.SizeX, sceneManager.NewCuboidPlace.SizeY, sceneManager.NewCuboidPlace.SizeZ))
                                break;
                            sceneManager.ActiveObject.Index = sceneManager.listCuboids[SceneManager.TYPE_STAIR].Count - 1;
                            sceneManager.ActiveObject.Type = SceneManager.TYPE_STAIR;
                            menu.selection(sceneManager.ActiveObject);
                            break;
                        default:
                            break;
                    }
                }
                for (int i = 0; i < Master_Builder.Menu.NB_TAB; i++)
                {
                    for (int j = 0; j < menu.MenuTabs[i].MenuButtons.Length; j++)
                    {
                        menu.MenuTabs[i].MenuButtons[j].Selected = false;
                    }
                }
                cursorState = NO_SELECTION;
                sceneManager.NewCuboidPlace = null;
                popup.PopupType = Popup.PARAMETER_SETTING;
                popup.Text = "";
                popup.Active = false;
            }
            if (sceneManager.FallingObjects.Count > 0)
                sceneManager.FallingObjects.Clear();
            for (int i = 0; i < SceneManager.NB_TYPES; i++)
                for (int j = 0; j < sceneManager.listCuboids[i].Count; j++)
                    sceneManager.FallingObjects.Add(new ObjectID(i, j));
            sceneManager.sortListFallingObjects(sceneManager.FallingObjects);//nested comparator is declared in sceneManager.cs
            objRelease = true;
        }

        private void WinForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Copies the type and index into the existing ActiveObject rather than replacing it, then
        /// tells the menu.
        /// </summary>
        private void selectObject(ObjectID selected)
        {
            sceneManager.ActiveObject.Index = selected.Index;
            sceneManager.ActiveObject.Type = selected.Type;
            menu.selection(selected);
        }

        /// <summary>
        /// Type -1 marks no selection, the same value that the picking and key code test.
        /// </summary>
        public void deselectObject()
        {
            sceneManager.ActiveObject.Index = 0;
            sceneManager.ActiveObject.Type = -1;
            menu.deselection();
        }

        /// <summary>
        /// Exit and kill the program
        /// </summary>
        public void exitProgram()
        {
            // The tracking camera is disposed before the message loop is told to end.
            motionTracking.Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Desactivate the headtracking
        /// </summary>
        public void DesactivateHeadtracking()
        {
            // Guarded, so repeated calls do nothing; the flag also reaches infoBox on each redraw.
            if (headTrackingActivated)
            {
                headTrackingActivated = false;
                motionTracking.HeadTrackingState = false;
                motionTracking.CameraFramesChanged -= new MotionTracking.Camera.CameraFramesChangedHandler(OnFramesPositionUpdated);
                motionTracking.CameraFramesLost -= new MotionTracking.Camera.CameraFramesLostHandler(OnFramesDiodeLost);
            }
        }
        /// <summary>
        /// Activate the headtracking
        /// </summary>
        public void ActivateHeadtracking()
        {
            // Mirror of the deactivation, re-attaching the head-frame handlers once.
            if (!headTrackingActivated)
            {
                headTrackingActivated = true;
                motionTracking.HeadTrackingState = true;
                motionTracking.CameraFramesChanged += new MotionTracking.Camera.CameraFramesChangedHandler(OnFramesPositionUpdated);
                motionTracking.CameraFramesLost += new MotionTracking.Camera.CameraFramesLostHandler(OnFramesDiodeLost);
            }
        }
        /// <summary>
        /// While objRelease is set, each tick advances the fall one step and redraws. When
        /// fallCuboid reports true, input returns to NO_SELECTION and the ticks stop acting.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (objRelease)                                                                                                                                                                                                       //ON FALLING OBJECTS LIST!!!
            {
                if (sceneManager.fallCuboid(sceneManager.FallingObjects))
                {
                    this.cursorState = NO_SELECTION;
                    this.objRelease = false;
                }
                updateScreen();
            }
        }          
                         
        /// <summary>
        /// Any value other than the six idle, selection, inactive, popup and lost states counts as
        /// a drag, so a new state constant is treated as a drag unless it is added here.
        /// </summary>
        public bool checkIfDrag()
        {
            if (cursorState != NO_SELECTION && cursorState != SELECTION_IN_PROCESS_OBJECT && cursorState != SELECTION_IN_PROCESS_MENU_ITEM &&
                cursorState != DISACTIVATED && cursorState != ANSWER_POPUP && cursorState != DIODE_LOST)
                return true;
            else
                return false;
        }

        private void WinForm_FormClosing_1(object sender, FormClosingEventArgs e)
        {
            // Closing the form also disposes the tracking camera.
            motionTracking.Dispose();
        }

        /** 
        *@dispose all components used
        */
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns both timers.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /** 
        *@initialize components with default value
        *@declare all callback functions
        *@declare the frame rate of rendering
        */
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // WinForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 742);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "WinForm";
            this.Text = "Form1";
            this.TopMost = true;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WinForm_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WinForm_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WinForm_FormClosing_1);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WinForm_MouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WinForm_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
