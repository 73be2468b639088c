using Tao.OpenGl;
using Tao.Platform.Windows;
using Org.Mentalis.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using Screensavers;

namespace QuasaVan
{
    /// <summary>
    /// Nearly all state is static, so the other drawing classes can read window size, camera, zoom
    /// and frame time through the public static properties without holding an instance.
    /// </summary>
    class Belvovan : Screensaver
    {

        //Window size
        private static int windowWidth;
        private static int windowHeight;
        /// <summary>
        /// Window height captured in DoInit, used as the reference in DoSizeChange so that a taller
        /// window raises relativeEarthZoom in proportion.
        /// </summary>
        private static int initWindowHeight;
        /// <summary>
        /// Fixed pixel size of the help overlay, used to centre it and to locate its close button
        /// in Belvovan_MouseDown.
        /// </summary>
        private const int instructionsWidth = 900;
        private const int instructionsHeight = 670;
        private const int helpWidth = 22;
        private const int helpHeight = 22;
        private const int closeHeight = 16;
        private const int closeWidth = 16;
        /// <summary>
        /// Top-left corner of the help button, recomputed in DoSizeChange because it depends on
        /// window width and on screensaver mode.
        /// </summary>
        private int helpX;
        private int helpY;
        private int closeX;
        /// <summary>
        /// Close button corner; closeX follows the right edge on every resize while closeY stays at
        /// 20.
        /// </summary>
        private int closeY = 20;

        //Files
        public static string dataFolder;

        //Directional and other lights
        private static float[] positionLight0 = new float[] { -20.0f, 20.0f, -20.0f, 0.0f };
        /// <summary>
        /// Light 0 lights only the earth display list. setEarthOpacity builds scaled copies from
        /// these arrays, so the arrays themselves keep the full colours and each fade starts from
        /// them.
        /// </summary>
        private static float[] ambientLight0 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        private static float[] diffuseLight0 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        private static float[] specularLight0 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };

        /// <summary>
        /// Light 1 has the same direction and colours but lights only the post visuals and is never
        /// faded, so posts keep full strength while the earth dims. A w of 0 makes both lights
        /// directional.
        /// </summary>
        private static float[] positionLight1 = new float[] { -20.0f, 20.0f, -20.0f, 0.0f };
        private static float[] ambientLight1 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        private static float[] diffuseLight1 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        private static float[] specularLight1 = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };

        //Graphics variables
        private static float earthOpacity = 1.0f;
        private static bool earthMouseInteraction = false;
        /// <summary>
        /// The camera sits on the negative x axis and looks at the origin, so its x component acts
        /// as the zoom value: it grows toward 0 when zooming in and is clamped to zoomMin..zoomMax.
        /// The Return key copies this array back.
        /// </summary>
        private static float[] defaultCameraPosition = new float[] { -15.0f, 0.0f, 0.0f };
        private static float[] cameraPosition = new float[3];
        private static float[] cameraLookAt = new float[] { 0.0f, 0.0f, 0.0f };
        private static float cameraLensAngle = 60.0f;
        /// <summary>
        /// Ratio of the default camera distance to the current one, times the height ratio,
        /// recomputed in DoSizeChange and exposed as ZoomLevel.
        /// </summary>
        private static float relativeEarthZoom = 1f;
        /// <summary>
        /// Zoom changes only set this flag. DoUpdate then runs DoSizeChange once at the start of
        /// the next frame, so several wheel or key events in one frame cost one recompute.
        /// </summary>
        private static bool zoomChange = false;
        private static int[] displayListID = new int[6];  // 0=banners, 1=earth image, 2=belvovan logo image, 3=close button, 4=instructions image, 5=help button

        private static int[] textureID = new int[5];

        //ID of user
        public static string userID = "";

        //Graphics modification
        private static double spinXZero = 0.0;
        private static double spinYZero = 0.0;
        /// <summary>
        /// Holds at most two samples after each append in DoUpdate; the third field is the frame
        /// time of that sample.
        /// </summary>
        private static List<double[]> sampleSpinPositions = new List<double[]>(); //[x,y,durationInMs]
        /// <summary>
        /// Spin velocities in degrees per millisecond of frame time, either derived from the drag
        /// samples or decayed and accelerated in DoUpdate.
        /// </summary>
        private static double velocityX = 0.0;
        private static double velocityY = 0.0;

        //Data update state
        private static int updateCounter = 0;
        /// <summary>
        /// Copy of the displayed post count, refreshed every DoUpdate for other classes to read.
        /// </summary>
        public static int totalNumberOfPosts = 0;

        //Global state and helpers
        private static double msSinceLastUpdate = 0.0;
        /// <summary>
        /// Reset every frame in DoUpdate, so its reading is the time of one frame.
        /// </summary>
        private static StopWatch stopWatch = new StopWatch();
        private static Random random = new Random();
        /// <summary>
        /// Index into the base class Windows collection of the one window that gets the OpenGL
        /// scene; the others only show the logo.
        /// </summary>
        private static int openGLMonitor = 0;
        /// <summary>
        /// Captured once when the type is initialised; it selects the close-on-input behaviour and
        /// the button layout.
        /// </summary>
        private static bool isScreenSaver = Screensaver.IsScr;
        /// <summary>
        /// False here, so statistics is never constructed, and every access to it is guarded by
        /// this flag.
        /// </summary>
        private bool includeBarCharts = false;
        private static bool inInteractionMode = false;
        /// <summary>
        /// Alpha of the help overlay, from 0 to 1, moved by frame time in DoRender.
        /// </summary>
        private static float instructionsFade = 0f;

        //Information classes
        private static InfoBox infoBox = null;
        private static BelvovanMessageBox belvovanMessageBox = null;
        private static Earth earth;
        private static StatisticsRing statisticsRing;
        private static BlogPostViz blogPostViz;
        private static Country country;
        private static DataReader dataReader;
        private static TitleScroll titleScroll;
        private static Statistics statistics = null;
        private static BannerDrawer bannerDrawer;

        //Text
        private enum Texts { CLOCK, CLOCKLABEL, BLOGPOST, BLOGPOSTLABEL };
        /// <summary>
        /// Four counters and labels, indexed by the Texts enum and laid out right to left from the
        /// window edge.
        /// </summary>
        private static TextDrawer[] screenText;
        /// <summary>
        /// Order matches displayListID: each value is the index of the display list compiled for
        /// that item.
        /// </summary>
        public enum Lists { BANNERS, EARTH, BELVOVANLOGO, CLOSEBUTTON, INSTRUCTIONS, HELPBUTTON };
        /// <summary>
        /// Created only when recordData is set. DoUpdate appends a DataEntity element per post, and
        /// saveRecording closes the document on exit.
        /// </summary>
        private static XmlTextWriter dataRecorder;
        private static TextDrawer interactiveText;

        /// <summary>
        /// Duration of the last frame as computed in DoUpdate; other classes scale their animations
        /// by it.
        /// </summary>
        public static double MsSinceLastUpdate
        {
            get { return msSinceLastUpdate; }
        }

        public static float[] CameraPosition
        {
            get { return cameraPosition; }
        }
        public static int WindowWidth
        {
            get { return windowWidth; }
        }
        public static int WindowHeight
        {
            get { return windowHeight; }
        }

        /// <summary>
        /// Height and width in scene units of the view at the default plane distance, set in
        /// DoSizeChange.
        /// </summary>
        private static double canvasWidth;
        private static double canvasHeight;
        /// <summary>
        /// Scene units per pixel at that plane, so overlays can convert pixel sizes into scene
        /// sizes.
        /// </summary>
        private static double pixelMappingScale;

        public static double CanvasWidth
        {
            get { return canvasWidth; }
        }
        public static double CanvasHeight
        {
            get { return canvasHeight; }
        }
        public static double PixelMappingScale
        {
            get { return pixelMappingScale; }
        }
        public static float CameraLensAngle
        {
            get { return cameraLensAngle; }
        }
        public static float ZoomLevel
        {
            get { return relativeEarthZoom; }
        }
        public static InfoBox InfoBox
        {
            get { return infoBox; }
            set { infoBox = value; }
        }
        public static BelvovanMessageBox BelvovanMessageBox
        {
            get { return belvovanMessageBox; }
            set { belvovanMessageBox = value; }
        }

        /// <summary>
        /// Returns the array itself, so callers can call any list by the Lists index.
        /// </summary>
        public static int[] DisplayListID
        {
            get { return displayListID; }
        }

        /// <summary>
        /// Handlers are attached here, but the base class raises Initialize only once the windows
        /// exist, which is where the OpenGL setup happens. Clearing SettingsText removes the
        /// settings text.
        /// </summary>
        public Belvovan()
            : base(FullscreenMode.MultipleWindows)
        {
            //Adding event architecture
            Exit += new EventHandler(Belvovan_Exit);
            Initialize += new EventHandler(Belvovan_Initialize);
            Update += new EventHandler(Belvovan_Update);
            SizeChange += new EventHandler(Belvovan_SizeChange);

            //Remove settings
            SettingsText = "";

            //Handle shortcuts
            TitleText = "QuasaVan";
            MouseDown += new System.Windows.Forms.MouseEventHandler(Belvovan_MouseDown);
            MouseMove += new System.Windows.Forms.MouseEventHandler(Belvovan_MouseMove);
            MouseUp += new System.Windows.Forms.MouseEventHandler(Belvovan_MouseUp);
            MouseWheel += new System.Windows.Forms.MouseEventHandler(Belvovan_MouseWheel);
            KeyDown += new System.Windows.Forms.KeyEventHandler(Belvovan_KeyDown);
            SecondaryMouse += new System.Windows.Forms.MouseEventHandler(Belvovan_SecondaryMouse);
        }

        /// <summary>
        /// Starts the saver only when SingleInstance.SingleApplication.Run returns true.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (SingleInstance.SingleApplication.Run())
            {
                Belvovan belvovan = new Belvovan();
                belvovan.Run();
            }
            else
            {
                string path = Assembly.GetExecutingAssembly().Location;
                FileSystemInfo fileInfo = new FileInfo(path);
                // A refused second launch shows a message only when the executable does not end in
                // .scr, so a second screensaver start exits silently.
                if (fileInfo.Extension != ".scr")
                {
                    System.Windows.Forms.MessageBox.Show("An instance of the QuasaVan is already running.\r\nOnly one instance can be run at the same time.", "QuasaVan");
                }
            }
        }

        /// <summary>
        /// DoInit must run first, because DoSizeChange compiles into the display lists and resizes
        /// the text, ring, scroll, info and message objects that DoInit creates.
        /// </summary>
        private void Belvovan_Initialize(object sender, EventArgs e)
        {
            DoInit();
            DoSizeChange();
        }

        /// <summary>
        /// Update runs before render, so every frame draws the spin, fade and counters computed for
        /// that same frame.
        /// </summary>
        private void Belvovan_Update(object sender, EventArgs e)
        {
            Windows[openGLMonitor].Form.Invalidate(true);

            DoUpdate();
            DoRender();
        }

        private void Belvovan_SizeChange(object sender, EventArgs e)
        {
            DoSizeChange();
        }

        /// <summary>
        /// While the help overlay is hidden, the click goes to the info box, message box and
        /// banners, then to the logo, close and help hit tests. Otherwise only the overlay close
        /// button is tested.
        /// </summary>
        private void Belvovan_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // In plain screensaver mode any mouse input ends the program.
            if (isScreenSaver && !inInteractionMode)
            {
                closeApplication();
            }
            else
            {
                if (!Properties.Settings.Default.ShowHelp)
                {
                    infoBox.mouseClick(e);
                    belvovanMessageBox.mouseClick(e);
                    bannerDrawer.mouseClick(e);
                    // The logo list is drawn at 20,20, so its hit box uses the same corner and the
                    // logo bitmap size.
                    if (inButtonArea(20, 20, Properties.Resources.belvovanLogo.Width, Properties.Resources.belvovanLogo.Height, e))
                    {
                        BelvovanUtil.openWebPage(Properties.Settings.Default.belvovanUrl);
                    }
                    if (isScreenSaver)
                    {
                        if (inButtonArea(closeX, closeY, closeWidth, closeHeight, e))
                        {
                            closeApplication();
                        }
                    }
                    // A click on the help button only opens help and does not start a globe drag.
                    // Any other click re-bases the spin through setSpinZero, so the drag continues
                    // from the current angle, and it clears the spin samples so an older drag
                    // cannot feed the new velocity.
                    if (inButtonArea(helpX, helpY, helpWidth, helpHeight, e))
                    {
                        Properties.Settings.Default.ShowHelp = true;
                    }
                    else
                    {
                        // A press inside the title list or the info box must not rotate the globe,
                        // so the drag flag stays off there.
                        if (titleScroll.InListArea || infoBox.inArea(e))
                        {
                            earthMouseInteraction = false;
                        }
                        else
                        {
                            // Set new zero position for spin
                            setSpinZero(e.X, e.Y);
                            earthMouseInteraction = true;
                        }
                        // Clear sample
                        sampleSpinPositions = new List<double[]>();
                        titleScroll.mouseDown(e.X, e.Y);
                    }
                }
                else
                {
                    //If the help menu is showing
                    float xPos = ((windowWidth - instructionsWidth) * 0.5f) + 865f;
                    // The overlay is centred, and its close button sits 865 px right and 14 px
                    // down from the overlay corner. For a 1920×1080 window that is
                    // (1920−900)/2+865 = 1375 and (1080−670)/2+14 = 219.
                    float yPos = ((windowHeight - instructionsHeight) * 0.5f) + 14f;
                    float picWidth = Properties.Resources.closeButton.Width;
                    float picHeight = Properties.Resources.closeButton.Height;
                    if (inButtonArea(xPos, yPos, picWidth, picHeight, e))
                    {
                        Properties.Settings.Default.ShowHelp = false;
                    }
                }
            }
        }

        /// <summary>
        /// Releasing clears the drag flag, so DoUpdate stops sampling and starts coasting with the
        /// last measured velocity.
        /// </summary>
        private void Belvovan_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isScreenSaver && !inInteractionMode)
            {
                closeApplication();
            }
            else
            {
                if (!Properties.Settings.Default.ShowHelp)
                {
                    // Release mouse interacting and induce spinning
                    earthMouseInteraction = false;
                    titleScroll.mouseUp(e.X, e.Y);
                }

            }
        }

        /// <summary>
        /// Forwards the move to every overlay before handling hover cursors and globe dragging.
        /// </summary>
        private void Belvovan_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isScreenSaver && !inInteractionMode)
            {
                closeApplication();
            }
            else
            {
                if (!Properties.Settings.Default.ShowHelp)
                {
                    //Transfer to corresponding classes
                    infoBox.mouseMove(e);
                    belvovanMessageBox.mouseMove(e);
                    titleScroll.mouseMove(e);
                    bannerDrawer.mouseMove(e);

                    //Change cursor if passing the Belvovan logo
                    if (inButtonArea(20, 20, Properties.Resources.belvovanLogo.Width, Properties.Resources.belvovanLogo.Height, e))
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
                    }
                    if (inButtonArea(helpX, helpY, helpWidth, helpHeight, e))
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
                    }

                    // Dragging rotates only while a button is held and the press did not begin in
                    // the title list or the info box.
                    if (e.Button != System.Windows.Forms.MouseButtons.None && (!(titleScroll.InListAreaMouseDown || infoBox.InAreaMouseDown)))
                    {
                        earthMouseInteraction = true;
                        // Clearing SpinTo stops any automatic turn toward a post. The horizontal
                        // angle changes by 200 degrees per window height of mouse travel, so on a
                        // 1000 px high window a 100 px drag to the right adds 20 degrees to SpinX.
                        infoBox.SpinTo = false;

                        // Move according to mouse position
                        Properties.Settings.Default.SpinX = ((double)(e.X - windowWidth / 2) / windowHeight) * 200 - spinXZero;
                        // Vertical travel maps to 180 degrees per window height and is clamped to
                        // −90..90, so the globe cannot tip past a pole.
                        Properties.Settings.Default.SpinY = ((double)(e.Y - windowHeight / 2) / windowHeight) * 180 - spinYZero;
                        Properties.Settings.Default.SpinY = Math.Min(Math.Max(Properties.Settings.Default.SpinY, -90.0), 90.0);
                    }
                    else
                    {
                        earthMouseInteraction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Wheel zoom moves the camera by Delta/240 scene units and clamps the result to the zoom
        /// range. A standard notch of 120 moves it 0.5; from −15 that gives −14.5, which is closer
        /// to the globe.
        /// </summary>
        private void Belvovan_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isScreenSaver && !inInteractionMode)
            {
                closeApplication();
            }
            else
            {
                if (e.Delta != 0)
                {
                    float newZValue = cameraPosition[0] + e.Delta / 240.0f;
                    if (newZValue < Properties.Settings.Default.zoomMin)
                    {
                        newZValue = Properties.Settings.Default.zoomMin;
                    }
                    if (newZValue > Properties.Settings.Default.zoomMax)
                    {
                        newZValue = Properties.Settings.Default.zoomMax;
                    }

                    // The flag is set only when the clamped value really changed, so scrolling at
                    // a limit does not trigger a resize recompute.
                    if (cameraPosition[0] != newZValue)
                    {
                        cameraPosition[0] = newZValue;
                        zoomChange = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same zoom arithmetic as the wheel handler, driven by the Delta of this base
        /// class event.
        /// </summary>
        private void Belvovan_SecondaryMouse(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isScreenSaver && !inInteractionMode)
            {
                closeApplication();
            }
            else
            {
                if (e.Delta != 0)
                {
                    float newZValue = cameraPosition[0] + e.Delta / 240.0f;
                    if (newZValue < Properties.Settings.Default.zoomMin)
                    {
                        newZValue = Properties.Settings.Default.zoomMin;
                    }
                    if (newZValue > Properties.Settings.Default.zoomMax)
                    {
                        newZValue = Properties.Settings.Default.zoomMax;
                    }

                    if (cameraPosition[0] != newZValue)
                    {
                        cameraPosition[0] = newZValue;
                        zoomChange = true;
                    }
                }
            }
        }

        private void Belvovan_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (isScreenSaver && !inInteractionMode)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.I)
                {
                    System.Windows.Forms.Cursor.Show();
                    inInteractionMode = true;
                }
                else
                {
                    closeApplication();
                }
            }
            else
            {
                if (e.KeyCode == System.Windows.Forms.Keys.I && isScreenSaver && !Properties.Settings.Default.ShowHelp)
                {
                    System.Windows.Forms.Cursor.Hide();
                    inInteractionMode = false;
                    return;
                }
                else if ((e.KeyCode == System.Windows.Forms.Keys.Add || e.KeyCode == System.Windows.Forms.Keys.OemPeriod) && cameraPosition[0] < Properties.Settings.Default.zoomMax)
                {
                    // Keyboard zoom steps 0.2 units, and the range check is made before the step.
                    cameraPosition[0] = cameraPosition[0] + 0.2f;
                    zoomChange = true;
                }
                else if ((e.KeyCode == System.Windows.Forms.Keys.Subtract || e.KeyCode == System.Windows.Forms.Keys.Oemcomma) && cameraPosition[0] > Properties.Settings.Default.zoomMin)
                {
                    cameraPosition[0] = cameraPosition[0] - 0.2f;
                    zoomChange = true;
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    // Restores the whole default camera array, which also resets zoom to −15.
                    defaultCameraPosition.CopyTo(cameraPosition, 0);
                    zoomChange = true;
                }

                else if (e.KeyCode == System.Windows.Forms.Keys.E)
                {
                    Properties.Settings.Default.ShowEarth = !Properties.Settings.Default.ShowEarth;
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.T)
                {
                    // The clock visibility decides the direction, so all four texts hide or show
                    // together even if they were out of step.
                    if (screenText[(int)Texts.CLOCK].Visible)
                    {
                        for (int t = 0; t < screenText.Length; t++)
                        {
                            screenText[t].animateHide();
                        }
                    }
                    else
                    {
                        for (int t = 0; t < screenText.Length; t++)
                        {
                            screenText[t].animateShow();
                        }
                    }
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.R)
                {
                    if (statisticsRing.Visible)
                    {
                        statisticsRing.animateHide();
                    }
                    else
                    {
                        statisticsRing.animateShow();
                    }
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.S)
                {
                    Properties.Settings.Default.SpinEarth = !Properties.Settings.Default.SpinEarth;
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.Space)
                {
                    // Space shows every overlay and turns the earth and its spin back on in one
                    // step.
                    statisticsRing.animateShow();
                    for (int t = 0; t < screenText.Length; t++)
                    {
                        screenText[t].animateShow();
                    }
                    titleScroll.animateShow();
                    if (includeBarCharts)
                        statistics.animateShow();
                    Properties.Settings.Default.ShowEarth = true;
                    Properties.Settings.Default.SpinEarth = true;
                }
                else if (includeBarCharts && e.KeyCode == System.Windows.Forms.Keys.B)
                {
                    if (statistics.Visible)
                    {
                        statistics.animateHide();
                    }
                    else
                    {
                        statistics.animateShow();
                    }
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.L)
                {
                    if (titleScroll.Visible)
                    {
                        titleScroll.animateHide();
                    }
                    else
                    {
                        titleScroll.animateShow();
                    }
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.F1 || e.KeyCode == System.Windows.Forms.Keys.H)
                {
                    // F1 or H toggles help; mouse handling then switches to the overlay close
                    // button until help is closed.
                    Properties.Settings.Default.ShowHelp = !Properties.Settings.Default.ShowHelp;
                }
                else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
                {
                    closeApplication();
                }
            }
        }

        /// <summary>
        /// Settings and state are saved before the recording is closed.
        /// </summary>
        private void Belvovan_Exit(object sender, EventArgs e)
        {
            saveState();
            saveRecording();
        }

        /// <summary>
        /// Inclusive hit test on a rectangle shifted one pixel up and left. With x = 20 and width =
        /// 22, mouse x from 19 to 41 counts as inside.
        /// </summary>
        private bool inButtonArea(float x, float y, float width, float height, System.Windows.Forms.MouseEventArgs e)
        {
            if ((x - 1f <= e.X && e.X <= (x - 1f + width)) && (y - 1f <= e.Y && e.Y <= (y - 1f + height)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chosen so that the drag formulas in Belvovan_MouseMove return the current SpinX and
        /// SpinY at the press point. For example, with SpinX = 30 and a press where the mapped
        /// position is 50, spinXZero becomes 20, and later moves add only the difference.
        /// </summary>
        public static void setSpinZero(int x, int y)
        {
            spinXZero = ((double)(x - windowWidth / 2) / windowHeight) * 200 - Properties.Settings.Default.SpinX;
            spinYZero = ((double)(y - windowHeight / 2) / windowHeight) * 180 - Properties.Settings.Default.SpinY;
        }

        /// <summary>
        /// Recomputes layout, projection and every display list that bakes in pixel positions. It
        /// runs on resize and also after each zoom change.
        /// </summary>
        private void DoSizeChange()
        {
            Size size = Windows[openGLMonitor].Form.ClientSize;
            windowWidth = size.Width;
            windowHeight = size.Height;
            // The close button sits 23 px plus its own width from the right edge: w − 39.
            closeX = windowWidth - 23 - closeWidth;
            if (isScreenSaver)
            {
                // In screensaver mode the help button drops to y 48, below the close button;
                // otherwise it sits at y 18 near the right edge.
                helpX = windowWidth - 20 - helpWidth;
                helpY = 48;
            }
            else
            {
                helpX = windowWidth - 17 - helpWidth;
                helpY = 18;
            }
            // For example, a camera at −10 with the default −15 and an unchanged height gives 1.5;
            // doubling the window height from the initial one doubles that again.
            relativeEarthZoom = ((defaultCameraPosition[0] / cameraPosition[0]) * ((float)windowHeight / initWindowHeight));
            // Half the lens angle in radians is angle·π/360, so the visible height at the plane is
            // 2·d·tan(30°) ≈ 1.155·d for the 60 degree lens.
            canvasHeight = 2.0 * Math.Abs(Properties.Settings.Default.defaultPlaneDistance) * Math.Tan(cameraLensAngle * Math.PI / 360.0);
            canvasWidth = canvasHeight * windowWidth / windowHeight;
            // For instance, a canvas height of 10 units on a 1000 px window maps each pixel to
            // 0.01 units.
            pixelMappingScale = canvasHeight / windowHeight;

            Gl.glViewport(0, 0, windowWidth, windowHeight);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // The aspect ratio follows the window, and the depth range of 0.1 to 40 must contain
            // the camera distance, which zoomMin and zoomMax bound.
            Glu.gluPerspective(cameraLensAngle, (double)windowWidth / windowHeight, 0.1, 40.0);

            // On the two calendar days the check lists, the alternate logo image is compiled
            // instead; the choice is made again on every resize.
            Gl.glNewList(displayListID[(int)Lists.BELVOVANLOGO], Gl.GL_COMPILE);
            {
                DateTime dateTime = DateTime.Now;
                if (dateTime.Month == 12 && (dateTime.Day == 24 || dateTime.Day == 25))
                {
                    //It's christmas season!
                    new ImageDrawer(Properties.Resources.belvovanXmas, 20, 20);
                }
                else
                {
                    new ImageDrawer(Properties.Resources.belvovanLogo, 20, 20);
                }
            }
            Gl.glEndList();
            // The close button list is compiled and drawn only in screensaver mode.
            if (isScreenSaver)
            {
                Gl.glNewList(displayListID[(int)Lists.CLOSEBUTTON], Gl.GL_COMPILE);
                new ImageDrawer(Properties.Resources.closeButton, closeX, closeY);
                Gl.glEndList();
            }
            Gl.glNewList(displayListID[(int)Lists.HELPBUTTON], Gl.GL_COMPILE);
            new ImageDrawer(Properties.Resources.helpButton, helpX, helpY);
            Gl.glEndList();
            // The overlay image depends on whether bar charts are enabled, since the instructions
            // differ by that feature.
            Gl.glNewList(displayListID[(int)Lists.INSTRUCTIONS], Gl.GL_COMPILE);
            if (includeBarCharts)
            {
                new InstructionsDrawer(Properties.Resources.instructions, instructionsWidth, instructionsHeight);
            }
            else
            {
                new InstructionsDrawer(Properties.Resources.instructionsNoChart, instructionsWidth, instructionsHeight);
            }
            Gl.glEndList();
            // Each overlay recomputes its own layout from the new window size stored above.
            for (int i = 0; i < screenText.Length; i++)
            {
                screenText[i].doSizeChange();
            }
            statisticsRing.doSizeChange();
            if (includeBarCharts)
                statistics.doSizeChange();
            // The title list is placed 20 px from the left at mid-height, taking 20 percent of the
            // width and 60 percent of the height.
            titleScroll.doSizeChangeAndMove(20, windowHeight * 0.5, windowWidth * 0.2f, windowHeight * 0.6f);
            interactiveText.doSizeChangeAndMove(228, 20);
            infoBox.doSizeChangeAndMove(windowWidth - 20, 180);
            belvovanMessageBox.doSizeChangeAndMove(windowWidth * 0.5, windowHeight * 0.5);
            bannerDrawer.doSizeChange();
        }

        /// <summary>
        /// Sets up the data folder and user ID, OpenGL state, window size, camera, overlay objects,
        /// display lists and recording, and loads saved state last so it can fill the objects built
        /// here.
        /// </summary>
        private void DoInit()
        {
            //Make sure the data folder is there
            dataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QuasaVan";
            // The data folder must exist before the serial, state and recording files are read or
            // written.
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            // The user ID file is read if present. When it is missing or empty a new GUID is
            // written, so the ID stays stable across runs. Any file error is swallowed and leaves
            // userID as it was.
            try
            {
                //Try to read user ID from file or create if it does not exist
                if(File.Exists(dataFolder + "\\serial.tws")) {
                    userID = File.ReadAllText(dataFolder + "\\serial.tws").Trim();
                }
                if (userID == null || userID == "")
                {
                    userID = Guid.NewGuid().ToString();
                    File.WriteAllText(dataFolder + "\\serial.tws", userID);
                }
            }
            catch (Exception)
            { }
            
            // A single filled quadric is shared through BelvovanUtil for drawing.
            BelvovanUtil.quadric = Glu.gluNewQuadric();
            Glu.gluQuadricDrawStyle(BelvovanUtil.quadric, Glu.GLU_FILL);

            //Number formats
            BelvovanUtil.numberFormatInfo.NumberDecimalSeparator = ".";
            // A dot decimal separator and no grouping keep recorded latitude and longitude strings
            // the same on every culture.
            BelvovanUtil.numberFormatInfo.NumberGroupSeparator = "";
            //Enables

            //Culls back faces
            Gl.glCullFace(Gl.GL_BACK);
            // Culling the back faces and the depth test keep the far side of the globe hidden.
            Gl.glEnable(Gl.GL_CULL_FACE);

            //Enables depth buffer
            Gl.glEnable(Gl.GL_DEPTH_TEST);

            //Smooth shading
            Gl.glEnable(Gl.GL_SMOOTH);

            //Point, line and polygon smooting
            Gl.glEnable(Gl.GL_POINT_SMOOTH);
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
            Gl.glEnable(Gl.GL_POLYGON_SMOOTH);

            //Transparency
            Gl.glEnable(Gl.GL_BLEND);
            // Standard alpha blending, needed for the opacity fades and the help overlay alpha.
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            //Background color
            float[] bgColor = BelvovanUtil.makeMaterial(Properties.Settings.Default.backgroundColor, 1.0f, 1.0f);
            // The background setting is turned into an RGBA array by makeMaterial with full
            // factors.
            Gl.glClearColor(bgColor[0], bgColor[1], bgColor[2], bgColor[3]);

            //Smoothing hints
            Gl.glHint(Gl.GL_POINT_SMOOTH_HINT, Gl.GL_NICEST);
            Gl.glHint(Gl.GL_LINE_SMOOTH_HINT, Gl.GL_NICEST);
            Gl.glHint(Gl.GL_POLYGON_SMOOTH_HINT, Gl.GL_NICEST);

            //Other settings
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glShadeModel(Gl.GL_SMOOTH);

            // Normals are renormalised, so scaled geometry still lights correctly.
            Gl.glEnable(Gl.GL_NORMALIZE);

            //One sided lighting
            Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_FALSE);

            // Initial light colours; setEarthOpacity later replaces only those of light 0.
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, ambientLight0);
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, diffuseLight0);
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, specularLight0);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_AMBIENT, ambientLight1);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_DIFFUSE, diffuseLight1);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_SPECULAR, specularLight1);

            // An out-of-range saved monitor index falls back to monitor 0. It is set before the
            // window size is read, so the size is that of the monitor drawn on.
            if (Properties.Settings.Default.openGLmonitor < Windows.Count)
            {
                openGLMonitor = Properties.Settings.Default.openGLmonitor;
            }

            //Window
            Size size = Windows[openGLMonitor].Form.ClientSize;
            // Width and height come from the OpenGL window only, after the monitor index is
            // chosen.
            windowWidth = size.Width;
            windowHeight = size.Height;
            // The reference height for relativeEarthZoom in DoSizeChange.
            initWindowHeight = windowHeight;

            //Camera
            defaultCameraPosition.CopyTo(cameraPosition, 0);
            // The saved Zoom value replaces the default camera x, so the last zoom survives
            // restarts.
            cameraPosition[0] = Properties.Settings.Default.Zoom;

            //Bitmaps & Textures
            Image belvovanImage;
            {
                // Chooses the same alternate logo on the same days as the display list does.
                DateTime dateTime = DateTime.Now;
                if (dateTime.Month == 12 && (dateTime.Day == 24 || dateTime.Day == 25))
                {
                    //It's christmas season!
                    belvovanImage = Properties.Resources.belvovanXmas;
                }
                else
                {
                    belvovanImage = Properties.Resources.belvovanLogo;
                }
            }
            // Every other monitor gets the logo drawn once, centred with GDI through that window's
            // Graphics.
            for (int i = 0; i < Windows.Count; i++)
            {
                if (i != openGLMonitor)
                {
                    System.Drawing.Graphics g = Windows[i].Graphics;
                    g.DrawImage(belvovanImage, (Windows[i].Form.Width  - belvovanImage.Width)/2, (Windows[i].Form.Height  - belvovanImage.Height)/2, belvovanImage.Width, belvovanImage.Height);
                }
            }

            // Both boxes start hidden and are shown by other code through the public properties.
            belvovanMessageBox = new BelvovanMessageBox(300, BelvovanMessageBox.VAlign.Middle, BelvovanMessageBox.HAlign.Center);
            belvovanMessageBox.hide();

            earth = new Earth();
            statisticsRing = new StatisticsRing();
            // Overlay visibility is restored from the settings that saveState wrote.
            statisticsRing.Visible = Properties.Settings.Default.ShowRing;

            blogPostViz = new BlogPostViz();
            country = new Country();
            dataReader = new DataReader();

            titleScroll = new TitleScroll(25, 10, "arial", TitleScroll.VAlign.Middle, TitleScroll.HAlign.Left);
            titleScroll.Visible = Properties.Settings.Default.ShowScrollList;

            // Only built when bar charts are on, matching every guarded use.
            if(includeBarCharts) {
                statistics = new Statistics();
                statistics.Visible = Properties.Settings.Default.ShowBarChart;
            }

            infoBox = new InfoBox(200, InfoBox.VAlign.Top, InfoBox.HAlign.Right);
            infoBox.hide();

            bannerDrawer = new BannerDrawer();

            // The hint text drawn only in screensaver mode outside interaction mode.
            interactiveText = new TextDrawer("Press i to enter interactive mode", 14, "arial", TextDrawer.VAlign.Top,
                                            TextDrawer.HAlign.Left, 0, Color.White, 0, 0);
            interactiveText.Background = true;

            //Hide cursor if in screensaver mode
            if (isScreenSaver)
            {
                // Help is forced closed at screensaver start, so a saved open state does not cover
                // the screen.
                System.Windows.Forms.Cursor.Hide();

                //Bring back help menu to initial state
                Properties.Settings.Default.ShowHelp = false;
            }

            // Initial spin speed is one turn per earthRotationTime; for 60 seconds that is
            // 360/60000 = 0.006 degrees per ms.
            if (Properties.Settings.Default.SpinEarth)
            {
                velocityX = 360.0 / Properties.Settings.Default.earthRotationTime.TotalMilliseconds;
            }
            else
            {
                velocityX = 0;
            }

            //Right aid text
            const int CLOCK_MARGIN = 20;
            const int CLOCK_X_MARGIN = 2;
            const int CLOCK_X_LABEL_MARGIN = 30;
            const int CLOCK_X_OFFSET = 15;

            // Initial layout runs right to left: each text sits left of the previous one by its
            // width plus a margin. DoUpdate recomputes these positions every frame with its own
            // right edge.
            double textX = windowWidth - CLOCK_MARGIN;
            screenText = new TextDrawer[4];

            screenText[(int)Texts.CLOCK] = new TextDrawer("00:00:00:00", 20.0f, "Arial", TextDrawer.VAlign.Top, TextDrawer.HAlign.Right, 0,
                Properties.Settings.Default.clockAndCounterColor, textX, CLOCK_X_OFFSET);
            textX -= screenText[(int)Texts.CLOCK].TextWidth + CLOCK_X_MARGIN;
            screenText[(int)Texts.CLOCKLABEL] = new TextDrawer("Time", 6.0f, "Arial", TextDrawer.VAlign.Top, TextDrawer.HAlign.Right, 0,
                Properties.Settings.Default.clockAndCounterColor, textX, CLOCK_X_OFFSET);
            textX -= screenText[(int)Texts.CLOCKLABEL].TextWidth + CLOCK_X_LABEL_MARGIN;

            screenText[(int)Texts.BLOGPOST] = new TextDrawer("123456789", 20.0f, "Arial", TextDrawer.VAlign.Top, TextDrawer.HAlign.Right, 0,
                Properties.Settings.Default.clockAndCounterColor, textX, CLOCK_X_OFFSET);

            // The sample strings fix the widths used for this first layout.
            textX -= screenText[(int)Texts.BLOGPOST].TextWidth + CLOCK_X_MARGIN;
            screenText[(int)Texts.BLOGPOSTLABEL] = new TextDrawer("Blog posts", 6.0f, "Arial", TextDrawer.VAlign.Top, TextDrawer.HAlign.Right, 0,
                Properties.Settings.Default.clockAndCounterColor, textX, CLOCK_X_OFFSET);
            // All four texts share one setting, matching saveState, which stores only the clock
            // visibility.
            screenText[(int)Texts.CLOCK].Visible = Properties.Settings.Default.ShowScreenText;
            screenText[(int)Texts.CLOCKLABEL].Visible = Properties.Settings.Default.ShowScreenText;
            screenText[(int)Texts.BLOGPOST].Visible = Properties.Settings.Default.ShowScreenText;
            screenText[(int)Texts.BLOGPOSTLABEL].Visible = Properties.Settings.Default.ShowScreenText;

            //Generate textures
            Gl.glGenTextures(5, textureID);

            //Generate display lists
            int firstID = Gl.glGenLists(6);
            // glGenLists returns a contiguous block, so the six IDs are firstID..firstID+5 in
            // Lists order.
            for (int i = 0; i < 6; i++)
            {
                displayListID[i] = firstID + i;
            }

            //Draw earth to list
            Gl.glNewList(displayListID[(int)Lists.EARTH], Gl.GL_COMPILE);
            // The earth geometry is compiled once here and is not rebuilt on resize.
            earth.drawEarthFromArray();
            Gl.glEndList();

            // The file name carries the start time, so each run gets a new file. The root element
            // opened here stays open until saveRecording.
            if (Properties.Settings.Default.recordData)
            {
                //Create recording folder if it does not exist
                if (!Directory.Exists(dataFolder + "\\recorded"))
                {
                    Directory.CreateDirectory(dataFolder + "\\recorded");
                }

                string filePath = dataFolder + "\\recorded\\recordedData " + DateTime.Now.ToString("yyyy'-'MM'-'dd HH'-'mm'-'ss") + ".xml";
                dataRecorder = new XmlTextWriter(filePath, null);
                dataRecorder.Formatting = Formatting.Indented;
                dataRecorder.WriteStartDocument();
                dataRecorder.WriteStartElement("BlogUpdates");
                dataRecorder.WriteAttributeString("ts", DateTime.Now.ToString("G"));
                dataRecorder.WriteAttributeString("updateInterval","7200");
                dataRecorder.WriteAttributeString("totalNumberOfDocuments","11063472");
            }

            // Runs last, because it fills objects created above and overwrites the post counts of
            // dataReader.
            loadState();
        }

        /// <summary>
        /// Advances one frame: zoom recompute, frame time, post intake, counters, spin physics,
        /// opacity fades and text layout.
        /// </summary>
        private void DoUpdate()
        {
            if (zoomChange)
            {
                // Recomputes the zoom-dependent values before anything reads them in this frame.
                DoSizeChange();
                zoomChange = false;
            }

            //Update frame time
            DateTime now = DateTime.Now;
            // The reading divided by ten is the frame time that every per-ms rate below is
            // multiplied by. Resetting right after the read makes the next reading cover one
            // frame.
            msSinceLastUpdate = stopWatch.Peek() / 10.0;
            stopWatch.Reset();

            // The title list animates every frame, even between post reads.
            titleScroll.update();

            // The counter is in frames. Posts are fetched only when it drops below zero, so intake
            // happens every few dozen frames rather than every frame.
            if (updateCounter < 0)
            {
                Queue blogPostQueue = dataReader.getBlogPosts();
                if (includeBarCharts)
                {
                    statistics.addToNow(blogPostQueue.Count);
                }
                while (blogPostQueue.Count > 0)
                {
                    // With recorded playback the counter advances per post here, and
                    // updatePostCount leaves it alone.
                    if (Properties.Settings.Default.playRecordedData)
                    {
                        dataReader.PostCountCurrent++;
                    }
                    BlogPost bp = (BlogPost)blogPostQueue.Dequeue();
                    // Each post is snapped to its nearest disc. Posts without a disc position are
                    // not visualised or recorded but still feed the ring and the title list.
                    double?[] d = Earth.findNearestDisc(bp.Latitude, bp.Longitude);
                    bp.DiscLatitude = d[0];
                    bp.DiscLongitude = d[1];
                    bp.DiscIndex = (int)d[2];
                    if (bp.DiscLongitude != null && bp.DiscLatitude != null)
                    {
                        blogPostViz.addPost(bp);
                        // Only posts with a disc and a language code are recorded.
                        if (Properties.Settings.Default.recordData && bp.Language != null && bp.Language != "")
                        {
                            dataRecorder.WriteStartElement("DataEntity");
                            dataRecorder.WriteElementString("PostTitle", bp.PostTitle);
                            dataRecorder.WriteElementString("PostId", bp.PostId);
                            dataRecorder.WriteElementString("Lat", ((double)bp.Latitude).ToString(BelvovanUtil.numberFormatInfo));
                            dataRecorder.WriteElementString("Long", ((double)bp.Longitude).ToString(BelvovanUtil.numberFormatInfo));
                            dataRecorder.WriteElementString("LanguageCode", bp.Language);
                            dataRecorder.WriteEndElement();
                        }
                    }
                    if (bp.Language != null && bp.Language != "")
                    {
                        statisticsRing.addItem(country.getNiceCountryName(bp.Language));
                    }
                    // Titles of two characters or fewer are not listed.
                    if (bp.PostTitle != null && bp.PostTitle.Length > 2)
                    {
                        titleScroll.addTitle(bp.PostTitle, bp.PostId, bp.Latitude, bp.Longitude, bp.DiscLatitude, bp.DiscLongitude);
                    }
                }
                // The next wait is the interval plus a random offset from −interval/2 up to just
                // below interval/2. For an interval of 100 that is 50 to 149 frames, so reads are
                // spread out.
                updateCounter = Properties.Settings.Default.updateInterval + random.Next(-Properties.Settings.Default.updateInterval/2, Properties.Settings.Default.updateInterval/2);
            }
            // Runs every frame, so the displayed count climbs smoothly between reads.
            updatePostCount();
            updateCounter--;

            if(earthMouseInteraction)
            {
                //Goes to about 30% when interacting
                if (earthOpacity > 0.3f)
                {
                    // At 0.002 per ms, the earth goes from full to 0.3 in 350 ms of dragging.
                    earthOpacity -= 0.002f * (float)msSinceLastUpdate;
                    if (earthOpacity <= 0.3f)
                    {
                        earthOpacity = 0.3f;
                    }
                    setEarthOpacity();
                }

                // Records the angle and frame time each frame while dragging; with only the last
                // two kept, the loop below uses one difference.
                sampleSpinPositions.Add(new double[] { Properties.Settings.Default.SpinX, Properties.Settings.Default.SpinY, msSinceLastUpdate });
                if (sampleSpinPositions.Count > 2)
                {
                    sampleSpinPositions.RemoveAt(0);
                }
                double deltaXSum = 0;
                double deltaYSum = 0;
                // Velocity is the angle change divided by the frame time of the earlier sample.
                // For example, SpinX from 10 to 12 over a 20 ms frame gives 0.1 degrees per ms.
                for (int i = 0; i < sampleSpinPositions.Count - 1; i++)
                {
                    deltaXSum += (sampleSpinPositions[i + 1][0] - sampleSpinPositions[i][0]) / sampleSpinPositions[i][2];
                    deltaYSum += (sampleSpinPositions[i + 1][1] - sampleSpinPositions[i][1]) / sampleSpinPositions[i][2];
                }
                // Velocity is set only once two samples exist, so the first frame of a drag keeps
                // the old velocity.
                if (sampleSpinPositions.Count > 1)
                {
                    velocityX = deltaXSum / (sampleSpinPositions.Count - 1);
                    velocityY = deltaYSum / (sampleSpinPositions.Count - 1);
                }
            }

            //Set rotation acceleration (if spin earth or moving to blog post, we shouldn't accelerate)
            double accelerateAngleX;
            if (!Properties.Settings.Default.SpinEarth ||   //No spinning or..
                (infoBox.Visible && infoBox.SpinTo && infoBox.Xyz != null))  // an and spin to...
            {
                accelerateAngleX = 0.0;  //don't accelerate
            }
            else
            {
                // The target speed is one turn per earthRotationTime; a 60 second turn gives 0.006
                // degrees per ms.
                accelerateAngleX = 360.0 / Properties.Settings.Default.earthRotationTime.TotalMilliseconds;
            }

            //If not interacting, fade to opaque, rotate earth acording to speed and decelerate spin
            if (!earthMouseInteraction)
            {
                if (earthOpacity < 1.0f)
                {
                    // Fading back is ten times slower than dimming: from 0.3 to full takes 3500
                    // ms.
                    earthOpacity += 0.0002f * (float)msSinceLastUpdate;
                    if (earthOpacity >= 1.0f)
                    {
                        earthOpacity = 1.0f;
                    }
                    setEarthOpacity();
                }

                // The angle advances by velocity times frame time and passes through
                // BelvovanUtil.normA0To360.
                Properties.Settings.Default.SpinX = BelvovanUtil.normA0To360(Properties.Settings.Default.SpinX + velocityX * msSinceLastUpdate);
                // Velocity moves toward the target by frame time × 0.003 of the gap. At 16 ms that
                // is 4.8 percent per frame, so a fling eases into the steady spin.
                velocityX += (accelerateAngleX - velocityX) * msSinceLastUpdate * 0.003;
                // Vertical coasting stays within −90..90 like dragging does.
                Properties.Settings.Default.SpinY = Math.Min(Math.Max(Properties.Settings.Default.SpinY + velocityY * msSinceLastUpdate, -90.0), 90.0);
                // Vertical speed decays by 0.99 per ms regardless of frame rate: about 0.85 per 16
                // ms frame, and near zero after one second.
                velocityY *= Math.Pow(0.99, msSinceLastUpdate);
            }

            // Hours, minutes, seconds and hundredths, separated by colons.
            screenText[(int)Texts.CLOCK].Text = now.ToString("HH':'mm':'ss':'ff");
            screenText[(int)Texts.BLOGPOST].Text = dataReader.PostCountCurrent.ToString("D");
            totalNumberOfPosts = dataReader.PostCountCurrent;
            // The right edge leaves room for the close button (w − 56). Each text is then placed
            // left of the previous one by its rounded width plus 2 px, or plus 30 px before the
            // post counter.
            double textX = windowWidth - 20 - closeWidth - 20;
            screenText[(int)Texts.CLOCK].setPosition(textX, 15);
            textX -= Math.Round(screenText[(int)Texts.CLOCK].TextWidth) + 2;
            screenText[(int)Texts.CLOCKLABEL].setPosition(textX, 15);
            textX -= Math.Round(screenText[(int)Texts.CLOCKLABEL].TextWidth) + 30;
            screenText[(int)Texts.BLOGPOST].setPosition(textX, 15);
            textX -= Math.Round(screenText[(int)Texts.BLOGPOST].TextWidth) + 2;
            screenText[(int)Texts.BLOGPOSTLABEL].setPosition(textX, 15);

            blogPostViz.update();
            statisticsRing.update();
        }

        /// <summary>
        /// Only light 0 colours are scaled by earthOpacity through makeMaterial; light 0 is enabled
        /// only around the earth list, so posts are not affected.
        /// </summary>
        private void setEarthOpacity()
        {
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, BelvovanUtil.makeMaterial(ambientLight0, 1, earthOpacity));
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, BelvovanUtil.makeMaterial(diffuseLight0, 1, earthOpacity));
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, BelvovanUtil.makeMaterial(specularLight0, 1, earthOpacity));
        }

        /// <summary>
        /// Draws the lit 3D globe and posts first, then the unlit overlays, and the help overlay
        /// last so it covers everything.
        /// </summary>
        private void DoRender()
        {
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();

            // The view matrix is rebuilt from the camera each frame, with y as up.
            Glu.gluLookAt(cameraPosition[0], cameraPosition[1], cameraPosition[2],
                          cameraLookAt[0], cameraLookAt[1], cameraLookAt[2], 0, 1, 0);

            Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_FILL);

            // The light positions are set after the view matrix, so they stay fixed in the scene
            // and do not turn with the globe.
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, positionLight0);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_POSITION, positionLight1);

            //Enable lighting
            Gl.glEnable(Gl.GL_LIGHTING);

            //Draw globe
            Gl.glPushMatrix();
            {
                // SpinY tilts about the z axis and SpinX turns about the y axis; the pop
                // afterwards keeps the overlays unrotated.
                Gl.glRotated(Properties.Settings.Default.SpinY, 0, 0, 1);
                Gl.glRotated(Properties.Settings.Default.SpinX, 0, 1, 0);
                if (Properties.Settings.Default.ShowEarth)
                {
                    // Light 0 is on only for the earth, which is what lets the opacity fade dim
                    // the earth alone.
                    Gl.glEnable(Gl.GL_LIGHT0);
                    Gl.glCallList(displayListID[(int)Lists.EARTH]);
                    Gl.glDisable(Gl.GL_LIGHT0);
                }

                // Posts get light 1 and share the earth rotation, so they stay fixed to their
                // locations.
                Gl.glEnable(Gl.GL_LIGHT1);
                blogPostViz.draw();
                Gl.glDisable(Gl.GL_LIGHT1);
            }
            Gl.glPopMatrix();

            // Overlays are drawn unlit and start from white, so their own colours are not tinted
            // by the globe state.
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glColor3f(1f, 1f, 1f);
            statisticsRing.draw();
            Gl.glCallList(displayListID[(int)Lists.BELVOVANLOGO]);
            titleScroll.draw();
            // The close button appears only in interaction mode of the screensaver, the help
            // button in that mode or as a standalone program, and the hint text only outside
            // interaction mode.
            if(isScreenSaver && inInteractionMode)
                Gl.glCallList(displayListID[(int)Lists.CLOSEBUTTON]);
            if(isScreenSaver && inInteractionMode || !isScreenSaver)
                Gl.glCallList(displayListID[(int)Lists.HELPBUTTON]);
            if (isScreenSaver && !inInteractionMode)
                interactiveText.draw();

            for (int t = 0; t < screenText.Length; t++)
            {
                screenText[t].draw();
            }

            if (includeBarCharts)
                statistics.draw();
            infoBox.draw();
            belvovanMessageBox.draw();

            bannerDrawer.draw();

            //Help menu
            if (Properties.Settings.Default.ShowHelp)
            {
                // At 0.002 per ms, the overlay reaches full alpha in 500 ms.
                if (instructionsFade < 1f)
                {
                    instructionsFade += (float)msSinceLastUpdate * 0.002f;
                    if (instructionsFade > 1f)
                    {
                        instructionsFade = 1f;
                    }
                }
                Gl.glColor4f(1f, 1f, 1f, instructionsFade);
                Gl.glCallList(displayListID[(int)Lists.INSTRUCTIONS]);
            }
            else
            {
                // After help closes, the overlay is still drawn while it fades out and stops being
                // drawn once the alpha reaches 0.
                if (instructionsFade > 0f)
                {
                    instructionsFade -= (float)msSinceLastUpdate * 0.002f;
                    if (instructionsFade < 0f)
                    {
                        instructionsFade = 0f;
                    }
                    Gl.glColor4f(1f, 1f, 1f, instructionsFade);
                    Gl.glCallList(displayListID[(int)Lists.INSTRUCTIONS]);
                }
            }

            Gl.glFlush();
        }

        /// <summary>
        /// Outside recorded playback, the shown count runs linearly from PostCountPrevious to
        /// PostCountTarget over DeltaSeconds starting at PostCountBaseTime, and never passes the
        /// target.
        /// </summary>
        private void updatePostCount()
        {
            if (!Properties.Settings.Default.playRecordedData)
            {
                double secondsSinceLastUpdate = DateTime.Now.Subtract(dataReader.PostCountBaseTime).TotalSeconds;
                if (secondsSinceLastUpdate > 0 && dataReader.PostCountCurrent < dataReader.PostCountTarget)
                {
                    // For example, previous 1000, target 2000, DeltaSeconds 100 and 25 seconds
                    // elapsed give 0.25 × 1000 + 1000 = 1250.
                    int i = (int)((secondsSinceLastUpdate / dataReader.DeltaSeconds) * (dataReader.PostCountTarget - dataReader.PostCountPrevious)) + dataReader.PostCountPrevious;
                    if (i < dataReader.PostCountTarget)
                    {
                        dataReader.PostCountCurrent = i;
                    }
                    else
                    {
                        dataReader.PostCountCurrent = dataReader.PostCountTarget;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the root element opened in DoInit and flushes, so the recording file is complete
        /// XML.
        /// </summary>
        private void saveRecording()
        {
            if (Properties.Settings.Default.recordData)
            {
                dataRecorder.WriteEndElement();
                dataRecorder.WriteEndDocument();
                dataRecorder.Flush();
                dataRecorder.Close();
            }
        }

        /// <summary>
        /// Writes overlay visibility and zoom into the settings and saves them, then writes the
        /// binary state file unless recorded data is playing. Any failure writing the state file is
        /// ignored.
        /// </summary>
        private void saveState()
        {
            Properties.Settings.Default.ShowScreenText = screenText[(int)Texts.CLOCK].Visible;
            Properties.Settings.Default.ShowRing = statisticsRing.Visible;
            if (includeBarCharts)
                Properties.Settings.Default.ShowBarChart = statistics.Visible;
            Properties.Settings.Default.ShowScrollList = titleScroll.Visible;
            // The camera x is the zoom that DoInit reads back.
            Properties.Settings.Default.Zoom = cameraPosition[0];

            Properties.Settings.Default.Save();

            if (!Properties.Settings.Default.playRecordedData)
            {
                try
                {
                    // The array order (posts, ring, target count, discDistance) must match the
                    // indexes read in loadState.
                    object[] data = { blogPostViz.serialize(), statisticsRing.serialize(), dataReader.PostCountTarget, Properties.Settings.Default.discDistance };
                    System.IO.MemoryStream serializedData = SerializeBinary(data);
                    System.IO.File.WriteAllBytes(dataFolder + "\\state.tws", serializedData.ToArray());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Restores the state file written by saveState. A missing or unreadable file throws, is
        /// swallowed and leaves a fresh start.
        /// </summary>
        private void loadState()
        {
            try
            {
                System.IO.MemoryStream serializedData = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(dataFolder + "\\state.tws"));
                object[] result = (object[])DeSerializeBinary(serializedData);
                // The ring is always restored. The counts are restored only outside recorded
                // playback, and the current count is set equal to the target, so no climb is shown
                // at start.
                statisticsRing.deSerialize((object[])result[1]);
                if (!Properties.Settings.Default.playRecordedData)
                {
                    dataReader.PostCountCurrent = (int)result[2];
                    dataReader.PostCountTarget = (int)result[2];
                }
                // Saved posts are restored only when the stored discDistance equals the current
                // setting.
                if (Properties.Settings.Default.discDistance == (double)result[3])
                {
                    blogPostViz.deSerialize((object[])result[0]);
                }
            }
            catch (Exception)
            { }
        }

        //Objects can be serialized and deserialized with this function to/froms System.IO.MemoryStream
        private static System.IO.MemoryStream SerializeBinary(object request)
        {
            // The returned stream is left at its end; saveState uses ToArray, which does not
            // depend on the position.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream memStream = new System.IO.MemoryStream();
            serializer.Serialize(memStream, request);  //  Put object into MemoryStream
            return memStream;
        }

        /// <summary>
        /// Resets the position first, so a stream just written can be read from the start; it
        /// closes the stream after reading.
        /// </summary>
        private static object DeSerializeBinary(System.IO.MemoryStream memStream)
        {
            memStream.Position = 0;
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Object newobj = deserializer.Deserialize(memStream);  //Serializer reads from memory stream
            memStream.Close();  //Release resource
            return newobj;  //Resulting object
        }

    }

}
