/*
 * Tracks bright infrared spots in a webcam feed with Emgu CV and reports them as up to two finger
 * positions and a pair of frame markers, scaled to screen coordinates. A constructor fixes the
 * camera and screen sizes, Connect opens the default capture device, and TrackInfraredDiodes
 * starts a background thread running ProcessImage, which loops until Disconnect clears the
 * connected flag. Each pass thresholds a grayscale frame and keeps small contours. It sets aside
 * nearby pairs as frame markers, matches up to two remaining blobs to the previous finger
 * positions, and raises changed, found and lost events driven by per-item miss counters. Dispose
 * stops the loop and releases the capture.
 */
using System;

using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace MotionTracking
{

    /// <summary>
    /// La classe Camera permet de récuperer les données envoyé par la caméra de l'utilisateur.
    /// </summary>
    public class Camera : IDisposable
    {
        /// <summary>
        /// Variable représentant la caméra.
        /// </summary>
        private Capture camera;
        /// <summary>
        /// Représente l'état de la caméra.
        /// </summary>
        private Boolean connected;

        /// <summary>
        /// Gestion du Thread représentant la capture des positions.
        /// </summary>
        private Boolean headTrackingState;
        /// <summary>
        /// Background thread that runs ProcessImage; TrackInfraredDiodes creates and starts it, and
        /// Disconnect waits on it after clearing the connected flag.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Doit contenir la position des doigts sur la caméra.
        /// </summary>
        private List<Point> diodesPositionList;

        /// <summary>
        /// Doit contenir la position des diodes sur la caméra.
        /// </summary>
        private List<PointF> framesPositionList;

        /// <summary>
        /// Vérification de perte des diodes sur la caméra.
        /// </summary>
        private int diode1CptLost, diode2CptLost, framesDiodesCptLost;

        /// <summary>
        /// Largeur de la vidéo.
        /// </summary>
        private ResolutionWidth cameraFrameWidth;

        /// <summary>
        /// Hauteur de la vidéo.
        /// </summary>
        private ResolutionHeight cameraFrameHeight;

        /// <summary>
        /// Largeur de l'écran.
        /// </summary>
        private ResolutionWidth screenWidth;

        /// <summary>
        /// Hauteur de l'écran.
        /// </summary>
        private ResolutionHeight screenHeight;

        /// <summary>
        /// Dimension entre les diodes sur la vidéo.
        /// </summary>
        private double minWidthBetweenDiodes, minHeightBetweenDiodes;

        /// <summary>
        /// Inversion des axes
        /// </summary>
        private Boolean inverseXAxis,inverseYAxis;

        /// <summary>
        /// Indique si l'objet a déjà été libéré.
        /// </summary>
        Boolean disposed;

        /// <summary>
        /// Raised once per processed frame, and only if it has subscribers, with the debug image
        /// and the two finger positions in screen coordinates.
        /// </summary>
        public event CameraFingerChangedDebugHandler CameraFingerDebugChanged;
        /// <summary>
        /// Carries both finger positions in screen coordinates; raised whenever at least one finger
        /// is still considered tracked.
        /// </summary>
        public event CameraFingerChangedHandler CameraFingerChanged;
        /// <summary>
        /// Found and Lost carry the finger number (1 or 2) and its position in camera pixels; Lost
        /// reports the last seen position before it is parked.
        /// </summary>
        public event CameraFingerFoundHandler CameraFingerFound;
        public event CameraFingerLostHandler CameraFingerLost;
        /// <summary>
        /// Frames events describe the marker pair: Changed carries the two screen points, while
        /// Found and Lost mark the end and the start of a loss.
        /// </summary>
        public event CameraFramesChangedHandler CameraFramesChanged;
        public event CameraFramesLostHandler CameraFramesLost;
        public event CameraFramesFoundHandler CameraFramesFound;

        /// <summary>
        /// Nombre d'images sans détection avant de considérer une diode comme perdue.
        /// </summary>
        private int nbFramesLostDiode = 8;

        /// <summary>
        /// Constructeur de la classe Camera.
        /// </summary>
        /// <param name="cameraWidthTemp">Doit contenir la largueur de la vidéo, en valeur prédéfini.</param>
        /// <param name="cameraHeightTemp">Doit contenir la hauteur de la vidéo, en valeur prédéfini.</param>
        /// <param name="screenWidthTemp">Doit contenir la largeur de l'écran, en valeur prédéfini.</param>
        /// <param name="screenHeightTemp">Doit contenir la hauteur de l'écran, en valeur prédéfini.</param>
        public Camera(ResolutionWidth cameraWidthTemp, ResolutionHeight cameraHeightTemp, ResolutionWidth screenWidthTemp, ResolutionHeight screenHeightTemp)
        {
            // Camera sizes drive capture resolution, image allocation and scaling; screen sizes
            // only scale the reported coordinates.
            cameraFrameWidth = cameraWidthTemp;
            cameraFrameHeight = cameraHeightTemp;
            screenWidth = screenWidthTemp;
            screenHeight = screenHeightTemp;
            // Spacing limits are fractions of the frame size; at 320x240 they give 0.09375·320 =
            // 30 px horizontally and 0.05208·240 ≈ 12.5 px vertically.
            minWidthBetweenDiodes = 0.09375;
            minHeightBetweenDiodes = 0.05208;
            // Frame-marker detection is on by default; the axis flags start false, so frames are
            // mirrored horizontally only.
            headTrackingState = true;
            inverseXAxis = false;
            inverseYAxis = false;
            disposed = false;

            // Index 0 of diodesPositionList holds finger 1 and index 1 holds finger 2, in camera
            // pixels; framesPositionList holds this frame's marker points in screen units.
            diodesPositionList = new List<Point>();
            framesPositionList = new List<PointF>();

            // Two seed entries guarantee that indexes 0 and 1 exist, because ProcessImage only
            // overwrites them and never adds.
            diodesPositionList.Add(new Point(0, 0));
            diodesPositionList.Add(new Point(0, 0)); 
        }

        /// <summary>
        /// Constructeur de la classe Camera.
        /// </summary>
        /// <param name="screenWidthTemp">Doit contenir la largeur de l'écran, en valeur prédéfini.</param>
        /// <param name="screenHeightTemp">Doit contenir la hauter de l'écran, en valeur prédéfini.</param>
        public Camera(ResolutionWidth screenWidthTemp, ResolutionHeight screenHeightTemp)
        {
            // Capture defaults to 320x240 when only the screen size is given.
            cameraFrameWidth = ResolutionWidth._320;
            cameraFrameHeight = ResolutionHeight._240;
            screenWidth = screenWidthTemp;
            screenHeight = screenHeightTemp;
            minWidthBetweenDiodes = 0.09375;
            minHeightBetweenDiodes = 0.05208;
            headTrackingState = true;
            inverseXAxis = false;
            inverseYAxis = false;
            disposed = false;

            diodesPositionList = new List<Point>();
            framesPositionList = new List<PointF>();

            diodesPositionList.Add(new Point(0, 0));
            diodesPositionList.Add(new Point(0, 0)); 
        }

        /// <summary>
        /// Constructeur de la classe Camera.
        /// </summary>
        public Camera()
        {
            // Defaults to a 320x240 camera mapped onto an 800x600 screen.
            cameraFrameWidth = ResolutionWidth._320;
            cameraFrameHeight = ResolutionHeight._240;
            screenWidth = ResolutionWidth._800;
            screenHeight = ResolutionHeight._600;
            minWidthBetweenDiodes = 0.09375;
            minHeightBetweenDiodes = 0.05208;
            headTrackingState = true;
            inverseXAxis = false;
            inverseYAxis = false;
            disposed = false;

            diodesPositionList = new List<Point>();
            framesPositionList = new List<PointF>();

            diodesPositionList.Add(new Point(0, 0));
            diodesPositionList.Add(new Point(0, 0));
        }

        /// <summary>
        /// Finalizer path: stops a running capture thread but leaves the Capture object alone,
        /// because disposing is false.
        /// </summary>
        ~Camera()
        {
            //On appelle le dispose avec disposing = false;
            Dispose(false);
        }

        /// <summary>
        /// Destructeur implicite.
        /// </summary>
        public void Dispose()
        {
            //On appelle le dispose avec disposing = true.
            Dispose(true);
            // The finalizer is no longer needed once Dispose(true) has run.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Destructeur explicite.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(Boolean disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops.
            if (!disposed)
            {
                // A live capture thread is stopped first, so the loop is not reading frames from a
                // disposed Capture.
                if (thread != null && thread.IsAlive)
                    Disconnect();

                // The Capture object is released only on the explicit Dispose path.
                if (disposing)
                {
                    if (camera != null)
                        camera.Dispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Déclenche l'événement de débogage du suivi des doigts.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void RaiseCameraFingerDebugChangedEvent(OnCameraFingerChangedDebugEventArgs e)
        {
            // Every Raise method checks for subscribers, locks on the delegate instance read at
            // that moment and invokes its handlers synchronously. For events raised from
            // ProcessImage, the handlers run on the capture thread and hold up the next frame
            // until they return.
            if (CameraFingerDebugChanged != null)
            {
                lock (CameraFingerDebugChanged)
                {
                    CameraFingerDebugChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the per-frame finger position event.
        /// </summary>
        protected virtual void RaiseCameraFingerChangedEvent(OnCameraFingerChangedEventArgs e)
        {
            if (CameraFingerChanged != null)
            {
                lock (CameraFingerChanged)
                {
                    CameraFingerChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the event sent once when a finger has been missing for nbFramesLostDiode frames.
        /// </summary>
        protected virtual void RaiseCameraFingerLostEvent(OnCameraFingerLostEventArgs e)
        {
            if (CameraFingerLost != null)
            {
                lock (CameraFingerLost)
                {
                    CameraFingerLost(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the event sent on the first detection of a finger after it was reported lost.
        /// </summary>
        protected virtual void RaiseCameraFingerFoundEvent(OnCameraFingerFoundEventArgs e)
        {
            if (CameraFingerFound != null)
            {
                lock (CameraFingerFound)
                {
                    CameraFingerFound(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the event with the two frame-marker points.
        /// </summary>
        protected virtual void RaiseCameraFramesChangedEvent(OnCameraFramesChangedEventArgs e)
        {
            if (CameraFramesChanged != null)
            {
                lock (CameraFramesChanged)
                {
                    CameraFramesChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the event sent on the first frame after a marker loss in which both markers are
        /// seen again.
        /// </summary>
        protected virtual void RaiseCameraFramesFoundEvent(OnCameraFramesFoundEventArgs e)
        {
            if (CameraFramesFound != null)
            {
                lock (CameraFramesFound)
                {
                    CameraFramesFound(this, e);
                }
            }
        }


        /// <summary>
        /// Raises the event sent once when the marker pair has been missing for nbFramesLostDiode
        /// frames.
        /// </summary>
        protected virtual void RaiseCameraFramesLostEvent(OnCameraFramesLostEventArgs e)
        {
            if (CameraFramesLost != null)
            {
                lock (CameraFramesLost)
                {
                    CameraFramesLost(this, e);
                }
            }
        }
        /// <summary>
        /// Méthode qui connecte la caméra.
        /// </summary>
        /// <returns>Renvoi true si la caméra est connectée.</returns>
        public Boolean Connect()
        {
            // An already connected camera is returned as is, without opening a second capture.
            if (!connected)
            {
                try
                {
                    // Opens the default capture device; failures here or while setting properties
                    // are caught, logged, and leave connected false.
                    camera = new Capture();
                    
                    // Asks the device for the configured resolution; the enum values are the pixel
                    // counts.
                    camera.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_FRAME_WIDTH, (double)this.cameraFrameWidth);
                    camera.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_FRAME_HEIGHT, (double)this.cameraFrameHeight);
                    // Set only after every step succeeded; ProcessImage's loop requires it to be
                    // true.
                    connected = true;
                }
                catch(Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
            // Returns true when the camera is connected, whether newly or already; false after a
            // caught failure.
            return connected;
        }

        /// <summary>
        /// Thread de traitement des images.
        /// </summary>
        public void TrackInfraredDiodes()
        {
            // Must follow a successful Connect; otherwise the loop condition in ProcessImage is
            // false and the thread ends at once.
            thread = new Thread(ProcessImage);
            thread.Start();
        }

        /// <summary>
        /// Méthode de traitement des images.
        /// </summary>
        private void ProcessImage()
        {
            // j and k are indexes into listDiodes picked for finger 1 and finger 2; -1 means no
            // blob was assigned this frame, which makes the miss counters below advance.
            int j, k;
            j = -1;
            k = -1;

            // Checked once per pass, so a stop request from Disconnect takes effect only after the
            // current frame and its sleep are finished.
            while (connected && this.camera != null)
            {
                j = -1;
                k = -1;

                // Candidate blobs keyed by a number that orders them left to right (see the key
                // below).
                SortedList<double, Rectangle> listDiodes = new SortedList<double, Rectangle>();

                #region Filtrage image & Transformation
                // Blank color canvas of camera size, used only for the debug event; only finger
                // 2's rectangle is drawn on it.
                Image<Bgr, byte> finalImage = new Image<Bgr, byte>((int)this.cameraFrameWidth, (int)this.cameraFrameHeight);
                Image<Gray, byte> image = camera.QueryGrayFrame();

                // By default the frame is mirrored with FLIP.HORIZONTAL; inverseYAxis true
                // suppresses that mirror and inverseXAxis true adds a FLIP.VERTICAL, both done in
                // place.
                if (!this.inverseYAxis)
                    image._Flip(Emgu.CV.CvEnum.FLIP.HORIZONTAL);

                if (this.inverseXAxis)
                    image._Flip(Emgu.CV.CvEnum.FLIP.VERTICAL);

                // Pixels above 150 become 255 and the rest 0, so only bright spots remain.
                image = image.ThresholdBinary(new Gray(150.0), new Gray(255.0)); //Remove the blur.
                // One erosion pass drops isolated specks, then three dilation passes grow the
                // remaining spots and join pieces of the same spot.
                image = image.Erode(1); //mask reduce. Erode = réduire ; Dilate = agrandir
                image = image.Dilate(3);
                Gray cannyThreshold = new Gray(180.0);
                Gray cannyThresholdLinking = new Gray(120.0);

                // Canny on the binary mask outlines each spot, with 180 as the upper threshold and
                // 120 for edge linking.
                Image<Gray, Byte> canny = image.Canny(cannyThreshold, cannyThresholdLinking); //Isole l'élément recherché dans la mask.

                Contour<Point> contours = canny.FindContours(); //Applique un contour à la mask.
                // Walking this result with HNext below visits only the contours on the same
                // hierarchy level as the first one.
                contours = canny.FindContours(Emgu.CV.CvEnum.CHAIN_APPROX_METHOD.CV_LINK_RUNS, Emgu.CV.CvEnum.RETR_TYPE.CV_RETR_TREE);
                #endregion

                // No contours means nothing is assigned, so j and k stay -1 and the finger miss
                // counters advance.
                if (contours != null)
                {
                    using (MemStorage storage = new MemStorage())
                    {
                        do
                        {
                            // Keeps blobs with area strictly between 10 and 200 and a
                            // width-to-height ratio between 1/3 and 3; an 8x6 box (ratio 1.33)
                            // passes on shape, while a 2x12 streak (0.17) does not.
                            if (contours.Area < 200 && contours.Area > 10 &&
                                    contours.BoundingRectangle.Width / (float)contours.BoundingRectangle.Height > 0.333 && contours.BoundingRectangle.Width / (float)contours.BoundingRectangle.Height < 3)
                            {
                                // Key = Left + Bottom/(10·frame height). Bottom is at most the
                                // height, so the fraction is at most 0.1, which sorts by left edge
                                // and breaks ties by bottom. Example: Left 100, Bottom 120, height
                                // 240 gives 100.05. A blob with an existing key is skipped because
                                // Add would throw.
                                if (!listDiodes.ContainsKey(contours.BoundingRectangle.Bottom / (10d * (int)this.cameraFrameHeight) + contours.BoundingRectangle.Left))
                                    listDiodes.Add(contours.BoundingRectangle.Bottom / (10d * (int)this.cameraFrameHeight) + contours.BoundingRectangle.Left, contours.BoundingRectangle);
                            }
                            // Moves to the next contour on the same level until the sequence ends.
                            contours = contours.HNext;
                        } while (contours != null);

                    }
                    
                    //on supprime les diodes qui ne vaillent rien.
                    for (int a = 0; a < listDiodes.Count; a++)
                    {
                        for (int b = a + 1; b < listDiodes.Count; b++)
                        {
                            // Later entries whose bottom and left edges both lie within 10 px of
                            // an earlier one count as the same spot and are removed; b-- keeps the
                            // loop on the entry that slid into the freed slot.
                            if (Math.Abs(listDiodes.Values[a].Bottom - listDiodes.Values[b].Bottom) < 10 && Math.Abs(listDiodes.Values[a].Left - listDiodes.Values[b].Left) < 10)
                                listDiodes.RemoveAt(b--);
                        }
                    }
                    
                    // Emptied each frame, so after this block it holds only this frame's marker
                    // points.
                    framesPositionList.Clear();
                    // Keys of blobs taken as markers; they prevent adding the same blob twice and
                    // are removed from listDiodes later.
                    List<Double> frameTemp = new List<Double>();

                    // Marker search needs head tracking on and at least two blobs.
                    if (headTrackingState && listDiodes.Count > 1)
                    {
                        for (int a = 0; a < listDiodes.Count; a++)
                        {
                            for (int b = 0; b < listDiodes.Count; b++)
                            {
                                // Blob a is a marker when some blob b is within minHeight·H
                                // vertically and more than 10 px but less than minWidth·W
                                // horizontally. At 320x240 with the defaults, that is under 12.5
                                // px vertically and 11 to 29 px apart. The >10 test also rules out
                                // b being a itself.
                                if (Math.Abs(listDiodes.Values[a].Bottom - listDiodes.Values[b].Bottom) < minHeightBetweenDiodes * (int)this.cameraFrameHeight
                                        && Math.Abs(listDiodes.Values[a].Left - listDiodes.Values[b].Left) < minWidthBetweenDiodes * (int)this.cameraFrameWidth && Math.Abs(listDiodes.Values[a].Left - listDiodes.Values[b].Left) > 10)
                                {
                                    if (!frameTemp.Contains(listDiodes.Keys[a]))
                                    {
                                        frameTemp.Add(listDiodes.Keys[a]);
                                        // x = (W − (Left + Width)) / W · screenW mirrors
                                        // horizontally; y = (Bottom + Height/2) / H · screenH,
                                        // with integer Height/2. Example: Left 100, Width 10, W
                                        // 320, screenW 800 gives 525; Bottom 120, Height 10, H
                                        // 240, screenH 600 gives 312.5.
                                        framesPositionList.Add(new PointF((float)((-(double)(listDiodes.Values[a].Left + listDiodes.Values[a].Width) + (int)this.cameraFrameWidth) / (int)this.cameraFrameWidth * (int)this.screenWidth), (float)((listDiodes.Values[a].Bottom + listDiodes.Values[a].Height / 2) / (double)this.cameraFrameHeight * (int)this.screenHeight)));

                                    }
                                }
                            }

                        }
                    }

                    // Exactly two markers count as seen; one, three or more count as a miss.
                    if (framesPositionList.Count == 2)
                    {
                        this.RaiseCameraFramesChangedEvent(new OnCameraFramesChangedEventArgs(framesPositionList));

                        // The counter equals nbFramesLostDiode only after a Lost event, so Found
                        // fires only on the first frame after a loss.
                        if (framesDiodesCptLost == nbFramesLostDiode)
                            this.RaiseCameraFramesFoundEvent(new OnCameraFramesFoundEventArgs());

                        framesDiodesCptLost = 0;
                    }
                    else
                    {
                        // Misses count silently up to nb−1; the next miss raises Lost and sets the
                        // counter to nb, where it stays. With 8, the eighth consecutive miss
                        // raises Lost once.
                        if (framesDiodesCptLost < nbFramesLostDiode - 1)
                            framesDiodesCptLost++;
                        else
                        {
                            if (framesDiodesCptLost == nbFramesLostDiode - 1)
                            {
                                this.RaiseCameraFramesLostEvent(new OnCameraFramesLostEventArgs());
                                framesDiodesCptLost++;
                            }
                        }
                    }

                    // Marker blobs are removed so they cannot be taken as fingers.
                    for (int a = 0; a < frameTemp.Count; a++)
                    {
                        listDiodes.Remove(frameTemp[a]);
                    }

                    // Fingers are assigned only while markers are seen or fully lost; during the
                    // grace period j and k stay -1, so finger miss counters advance too.
                    if (framesDiodesCptLost == 0 || framesDiodesCptLost == nbFramesLostDiode)
                    {                        
                        if (listDiodes.Count == 2)
                        {
                            // With both fingers tracked, blob 0 is compared by squared distance to
                            // both previous positions. If it is nearer finger 2's point, it
                            // becomes finger 2 and blob 1 becomes finger 1.
                            if (diode1CptLost < nbFramesLostDiode && diode2CptLost < nbFramesLostDiode
                                && Math.Pow(listDiodes.Values[0].Left + listDiodes.Values[0].Width / 2 - diodesPositionList[0].X, 2)
                                    + Math.Pow(listDiodes.Values[0].Bottom + listDiodes.Values[0].Height / 2 - diodesPositionList[0].Y, 2)
                                    > Math.Pow(listDiodes.Values[0].Left + listDiodes.Values[0].Width / 2 - diodesPositionList[1].X, 2)
                                        + Math.Pow(listDiodes.Values[0].Bottom + listDiodes.Values[0].Height / 2 - diodesPositionList[1].Y, 2))
                            {
                                j = 1;
                                k = 0;
                            }
                            else
                            {
                                // With a finger lost, whichever blob is nearer finger 1's previous
                                // position becomes finger 1; otherwise blob 0 is finger 1 and blob
                                // 1 is finger 2.
                                if ((diode2CptLost == nbFramesLostDiode || diode1CptLost == nbFramesLostDiode)
                                    && Math.Pow(listDiodes.Values[0].Left + listDiodes.Values[0].Width / 2 - diodesPositionList[0].X, 2)
                                        + Math.Pow(listDiodes.Values[0].Bottom + listDiodes.Values[0].Height / 2 - diodesPositionList[0].Y, 2)
                                        > Math.Pow(listDiodes.Values[1].Left + listDiodes.Values[1].Width / 2 - diodesPositionList[0].X, 2)
                                            + Math.Pow(listDiodes.Values[1].Bottom + listDiodes.Values[1].Height / 2 - diodesPositionList[0].Y, 2))
                                {   
                                    j = 1;
                                    k = 0;
                                }
                                else
                                {
                                    j = 0;
                                    k = 1;
                                }
                            }
                        }
                        else
                        {
                            // A single blob nearer finger 2's previous position, while at least
                            // one finger is tracked, goes to finger 2 only.
                            if (listDiodes.Count == 1 && (diode1CptLost < nbFramesLostDiode || diode2CptLost < nbFramesLostDiode)
                                && Math.Pow(listDiodes.Values[0].Left + listDiodes.Values[0].Width / 2 - diodesPositionList[0].X, 2)
                                    + Math.Pow(listDiodes.Values[0].Bottom + listDiodes.Values[0].Height / 2 - diodesPositionList[0].Y, 2)
                                    > Math.Pow(listDiodes.Values[0].Left + listDiodes.Values[0].Width / 2 - diodesPositionList[1].X, 2)
                                        + Math.Pow(listDiodes.Values[0].Bottom + listDiodes.Values[0].Height / 2 - diodesPositionList[1].Y, 2))
                            {
                                k = 0;
                            }
                            else
                            {
                                // Otherwise a single blob goes to finger 1; zero or more than two
                                // blobs assign nothing.
                                if (listDiodes.Count == 1 && (diode1CptLost < nbFramesLostDiode || diode2CptLost < nbFramesLostDiode))
                                {
                                    j = 0;
                                }
                                else
                                {
                                    // With both fingers lost, a single blob restarts finger 1.
                                    if (listDiodes.Count == 1 && diode1CptLost == nbFramesLostDiode && diode2CptLost == nbFramesLostDiode)
                                    {
                                        j = 0;
                                    }
                                }
                            }
                        }
                    }
                }

                if (j > -1)
                {
                    // Stored in camera pixels as X = Left + Width/2 and Y = Bottom + Height/2,
                    // used next frame for distance matching.
                    diodesPositionList[0] = new Point((int)Math.Abs(listDiodes.Values[j].Left + listDiodes.Values[j].Width / 2d), (int)Math.Abs(listDiodes.Values[j].Bottom + listDiodes.Values[j].Height / 2d));

                    // Found fires only when the finger had been reported lost; the counter is then
                    // reset.
                    if (diode1CptLost == nbFramesLostDiode)
                        this.RaiseCameraFingerFoundEvent(new OnCameraFingerFoundEventArgs(1, diodesPositionList[0]));

                    if (diode1CptLost > 0)
                        diode1CptLost = 0;
                }
                else
                {
                    // Same miss logic as the markers; on Lost the position is parked at
                    // (cameraFrameWidth, cameraFrameHeight). The screen mapping turns that point
                    // into (0, 0), and later distance tests compare against it.
                    if (diode1CptLost < nbFramesLostDiode - 1)
                        diode1CptLost++;
                    else
                    {
                        if (diode1CptLost == nbFramesLostDiode - 1)
                        {
                            this.RaiseCameraFingerLostEvent(new OnCameraFingerLostEventArgs(1, diodesPositionList[0]));
                            diodesPositionList[0] = new Point((int)cameraFrameWidth, (int)cameraFrameHeight);
                            diode1CptLost++;
                        }
                    }
                }

                if (k > -1)
                {
                    diodesPositionList[1] = new Point((int)Math.Abs(listDiodes.Values[k].Left + listDiodes.Values[k].Width / 2d), (int)Math.Abs(listDiodes.Values[k].Bottom + listDiodes.Values[k].Height / 2d));

                    if (diode2CptLost == nbFramesLostDiode)
                        this.RaiseCameraFingerFoundEvent(new OnCameraFingerFoundEventArgs(2, diodesPositionList[1]));

                    if (diode2CptLost > 0)
                        diode2CptLost = 0;

                    // Green box, thickness 5, around finger 2's blob on the debug canvas.
                    finalImage.Draw(listDiodes.Values[k], new Bgr(0, 255, 0), 5);
                }
                else
                {
                    if (diode2CptLost < nbFramesLostDiode - 1)
                        diode2CptLost++;
                    else
                    {
                        if (diode2CptLost == nbFramesLostDiode - 1)
                        {
                            this.RaiseCameraFingerLostEvent(new OnCameraFingerLostEventArgs(2, diodesPositionList[1]));
                            diodesPositionList[1] = new Point((int)cameraFrameWidth, (int)cameraFrameHeight);
                            diode2CptLost++;
                        }
                    }
                }

                List<Point> diodesPositionTemp = new List<Point>();
                for (int d = 0; d < diodesPositionList.Count; d++)
                {
                    // Mirrors both axes onto the screen: x = screenW − X/W · screenW. Example: X
                    // 80, W 320, screenW 800 gives 600; a parked X = W gives 0.
                    diodesPositionTemp.Add(new Point((int)((int)this.screenWidth - ((double)diodesPositionList[d].X / (int)this.cameraFrameWidth) * (int)this.screenWidth), (int)((int)this.screenHeight - ((double)diodesPositionList[d].Y / (int)CameraFrameHeight) * (int)this.screenHeight)));
                }

                // Sent while either finger is tracked; the list still holds both entries,
                // including a parked one.
                if (diode1CptLost < nbFramesLostDiode || diode2CptLost < nbFramesLostDiode)
                    this.RaiseCameraFingerChangedEvent(new OnCameraFingerChangedEventArgs(diodesPositionTemp));

                // The debug arguments are built only when a handler is attached.
                if (CameraFingerDebugChanged != null)
                    this.RaiseCameraFingerDebugChangedEvent(new OnCameraFingerChangedDebugEventArgs(finalImage, diodesPositionTemp));

                // A 41 ms pause after processing caps the loop near 24 passes per second;
                // processing time lowers the real rate.
                Thread.Sleep(41); //Framerate de de 24 FPS.
            }
        }


        /// <summary>
        /// Méthode qui déconnecte la caméra.
        /// </summary>
        /// <returns>Renvoi true si la méthode Disconnect fonctionne correctement.</returns>
        public Boolean Disconnect()
        {
            try
            {
                if (camera != null)
                {
                    // Clearing the flag ends the capture loop at its next check; nothing changes
                    // when no camera was opened.
                    this.connected = false;
                    // Waits at most one second; true is returned even if the thread is still
                    // running after that.
                    if (thread != null)
                        thread.Join(1000);
                }
                return true;
            }
            catch (Exception e)
            {
                // A failure is logged and reported as false.
                Trace.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Handler signatures for the events above; all receive this Camera as sender.
        /// </summary>
        public delegate void CameraFingerChangedDebugHandler(Object sender, OnCameraFingerChangedDebugEventArgs e);
        public delegate void CameraFingerChangedHandler(Object sender, OnCameraFingerChangedEventArgs e);
        public delegate void CameraFingerFoundHandler(Object sender, OnCameraFingerFoundEventArgs e);
        public delegate void CameraFingerLostHandler(Object sender, OnCameraFingerLostEventArgs e);
        public delegate void CameraFramesChangedHandler(Object sender, OnCameraFramesChangedEventArgs e);
        public delegate void CameraFramesFoundHandler(Object sender, OnCameraFramesFoundEventArgs e);
        public delegate void CameraFramesLostHandler(Object sender, OnCameraFramesLostEventArgs e); 

        /// <summary>
        /// Accesseurs de inverseXAxis.
        /// </summary>
        public Boolean InverseXAxisState
        {
            // Read by ProcessImage each frame, so changes apply to the next captured image.
            get { return this.inverseXAxis; }
            set { this.inverseXAxis = value; }
        }


        /// <summary>
        /// Accesseurs de inverseYAxis.
        /// </summary>
        public Boolean InverseYAxisState
        {
            // True suppresses the default horizontal mirror in ProcessImage.
            get { return this.inverseYAxis; }
            set { this.inverseYAxis = value; }
        }

        /// <summary>
        /// Accesseurs de cameraFrameWidth.
        /// </summary>
        public ResolutionWidth CameraFrameWidth
        {
            get { return this.cameraFrameWidth; }

            set 
            { 
                // The field also sizes the debug image and the scaling, so a change applies from
                // the next frame; the device is updated only when already opened.
                this.cameraFrameWidth = value;

                if(camera != null)
                    this.camera.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_FRAME_WIDTH, (double)this.cameraFrameWidth);
            }
        }

        /// <summary>
        /// Accesseur de cameraFrameHeith.
        /// </summary>
        public ResolutionHeight CameraFrameHeight
        {
            get { return this.cameraFrameHeight; }

            set 
            { 
                // Same rule as CameraFrameWidth, for the vertical resolution.
                this.cameraFrameHeight = value;

                if(camera != null)
                    this.camera.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_FRAME_HEIGHT, (double)this.cameraFrameHeight);
            }
        }

        /// <summary>
        /// Accesseur de screenWidth.
        /// </summary>
        public ResolutionWidth ScreenWidth
        {
            get{ return this.screenWidth; }

            // Only scales reported coordinates, starting with the next frame.
            set { screenWidth = value; }
        }

        /// <summary>
        /// Accesseur de screenHeight.
        /// </summary>
        public ResolutionHeight ScreenHeight
        {
            get { return this.screenHeight; }

            set { this.screenHeight = value; }
        }

        /// <summary>
        /// Setter de minWidthBetweenDiodes.
        /// </summary>
        public double MinWidthBetweenDiodes
        {
            // Exposed as a percentage of frame width. A value strictly between 0 and 100 is
            // divided by 100 (9.375 gives 0.09375); 0 or less becomes 0.01, and 100 or more
            // becomes 0.99.
            get { return this.minWidthBetweenDiodes * 100; }
            set 
            { 
                if(value > 0 && value < 100)
                    this.minWidthBetweenDiodes = value / 100;
                else
                {
                    if (value < 1)
                        this.minWidthBetweenDiodes = 0.01;
                    else
                        this.minWidthBetweenDiodes = 0.99;
                }
            }
        }

        /// <summary>
        /// Setter de minHeightBetweenDiodes.
        /// </summary>
        public double MinHeightBetweenDiodes
        {
            // Same percentage rule as MinWidthBetweenDiodes, applied to frame height.
            get { return this.minHeightBetweenDiodes * 100; }
            set 
            {
                if (value > 0 && value < 100)
                    this.minHeightBetweenDiodes = value / 100;
                else
                {
                    if (value < 1)
                        this.minHeightBetweenDiodes = 0.01;
                    else
                        this.minHeightBetweenDiodes = 0.99;
                }
                   
            }
        }

        /// <summary>
        /// Accesseur de nbFramesLostDiode.
        /// </summary>
        public int NbFramesLostDiode
        {
            // Number of consecutive missed frames before a Lost event; with 8, Lost fires on the
            // eighth miss.
            get { return this.nbFramesLostDiode; }
            set { this.nbFramesLostDiode = value; }
        }

        /// <summary>
        /// When false, no marker pair is searched, so every blob is a finger candidate and the
        /// marker counter climbs to a Lost event.
        /// </summary>
        public Boolean HeadTrackingState
        {
          get { return this.headTrackingState; }
          set { this.headTrackingState = value; }
        }
    }

    /// <summary>
    /// Each value equals its pixel count and is cast to int or double for sizes and scaling.
    /// </summary>
    public enum ResolutionWidth
    {
        _320 = 320,
        _640 = 640,
        _800 = 800,
        _1024 = 1024,
        _1280 = 1280
    }

    /// <summary>
    /// Each value equals its pixel count, as for the widths.
    /// </summary>
    public enum ResolutionHeight
    {
        _240 = 240,
        _480 = 480,
        _600 = 600,
        _768 = 768,
        _800 = 800
    }
}
