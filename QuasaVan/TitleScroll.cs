/*
 * Shows a scrolling list of titles as a textured quad in an OpenGL scene, with lines that link
 * each title to a point built from its disc coordinates. Titles are drawn with GDI+ into one
 * bitmap, one row per item, and the quad samples a window of that bitmap that slides down as
 * yOffset grows; once the window would pass the bitmap's bottom, the whole list is redrawn from
 * row 0. update() sets the scroll speed from how full the queue of waiting titles is and drops
 * rows that have scrolled past, and draw() emits the geometry. The mouse methods pick the row
 * under the pointer and open the info box for it. A rotation angle drives the fold-away hide and
 * show animations, shrinking the quad and its hit area by its cosine.
 */
using System;
using System.Collections.Generic;
using QuasaVan.Properties;
using Tao.OpenGl;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace QuasaVan
{
    public class TitleScroll
    {
        public enum HAlign : int { Left = 0, Center = 1, Right = 2 };
        public enum VAlign : int { Top = 0, Middle = 1, Bottom = 2 };

        /// <summary>
        /// Multiplier on the list's pixel height before it is passed to roundTo2PowerX to size the
        /// bitmap.
        /// </summary>
        private const int relativeTextureHeight = 1;

        /// <summary>
        /// Scene position of the quad's anchor, computed in doSizeChange from the camera and the
        /// window position.
        /// </summary>
        private double x;
        private double y;
        private double z;

        private float fontsize;
        private string fontName;
        
        private VAlign valign;
        private HAlign halign;

        /// <summary>
        /// Window-space anchor in pixels; whether it marks a top, middle or bottom edge (and left,
        /// centre or right) depends on valign and halign, as inArea shows.
        /// </summary>
        private double windowX;
        private double windowY;

        private int pixelWidth;
        private int pixelHeight;

        /// <summary>
        /// Visible text area in pixels; doSizeChange keeps actualHeight equal to rowHeight times
        /// displayLength.
        /// </summary>
        private float actualWidth;
        private float actualHeight;

        /// <summary>
        /// Angle for the hide/show animation: 0 at rest, positive while folding away (0.01 up to
        /// PI/2), negative while unfolding (-1.5 PI down to -2 PI); cosRot scales both the quad and
        /// the hit area.
        /// </summary>
        private double rot;
        private double cosRot = 1;
        
        /// <summary>
        /// Distances in scene units from the anchor to each edge, after alignment and cosRot
        /// scaling; set in draw.
        /// </summary>
        private double baseLeft;
        private double baseRight;
        private double baseTop;
        private double baseBottom;

        /// <summary>
        /// g draws into bitmap and both are replaced on each size change; gMeasure is a screen
        /// graphics used only to measure strings.
        /// </summary>
        private Bitmap bitmap;
        private Graphics g;
        private Graphics gMeasure;
        private Font fnt;

        private int bufferLength; //Ideal length of buffer after initial buffering.
        private int displayLength; //Display area size.
        /// <summary>
        /// bufferFillRate is 0 when only the visible rows are filled and 1 when bufferLength more
        /// items wait; fillRateSpeed is its change per millisecond.
        /// </summary>
        private float bufferFillRate;
        private float previousBufferFillRate;
        private float fillRateSpeed;

        private bool inListAreaMouseDown;
        private bool inListArea;

        private List<TitleItem> titleList;

        /// <summary>
        /// yOffset counts rows scrolled since the bitmap was last drawn from row 0; listOffset is
        /// the fraction of a row scrolled past titleList[0].
        /// </summary>
        private float yOffset; //Text pixel push
        private float rowHeight;
        private float listOffset; //Speed buffer push offset

        /// <summary>
        /// currentV is the cruising speed in rows per second set by buffer fill; slowingV is the
        /// speed actually applied, easing toward currentV or toward the mouse-over speed.
        /// </summary>
        private float currentV = 1;
        private float slowingV = 1;
        private SolidBrush textBrush;
        private bool visible = true;
        /// <summary>
        /// Index into titleList of the hovered row, or -1 when the pointer is outside the list.
        /// </summary>
        private int activeSlot = -1;

        /// <summary>
        /// The font is fixed for the life of the instance, because rowHeight is measured from it
        /// only once.
        /// </summary>
        public TitleScroll(int bufferLength, float fontsize, string fontName, VAlign valign, HAlign halign)
        {
            this.bufferLength = bufferLength;
            this.fontsize = fontsize;
            this.fontName = fontName;
            this.valign = valign;
            this.halign = halign;

            this.titleList = new List<TitleItem>();
            yOffset = 0;
            listOffset = 0;

            fnt = new Font(fontName, fontsize);
            textBrush = new SolidBrush(Settings.Default.titleScrollTextColor);

            // displayLength is still zero here, so this loop adds no rows; doSizeChangeAndMove
            // supplies the real row count later.
            for(int i=0; i<displayLength; i++) {
                titleList.Add(new TitleItem());
            }

            gMeasure = Graphics.FromHwnd(IntPtr.Zero);
            // Every row offset in the bitmap, the geometry and the mouse mapping is a multiple of
            // this height.
            rowHeight = gMeasure.MeasureString("Gg\r\n", fnt).Height;

            doSizeChange();
        }

        public void doSizeChangeAndMove(double x, double y, float width, float height)
        {
            this.windowX = x;
            this.windowY = y;
            this.actualWidth = width;

            // Only whole rows are kept: a height of 100 with rowHeight 18 gives 5 rows, so
            // actualHeight becomes 90.
            displayLength = (int) (height / rowHeight);
            doSizeChange();
        }

        public void doSizeChange()
        {
            // x keeps the sign of the camera's x and moves defaultPlaneDistance toward zero: a
            // camera at -10 with distance 3 gives -7. y maps the top of the window to
            // +CanvasHeight/2 and the bottom to -CanvasHeight/2; z maps the left edge to
            // -CanvasWidth/2.
            x = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - Settings.Default.defaultPlaneDistance);
            y = -Belvovan.CanvasHeight * (this.windowY / Belvovan.WindowHeight - 0.5);
            z = Belvovan.CanvasWidth * (this.windowX / Belvovan.WindowWidth - 0.5);
            actualHeight = rowHeight * displayLength;

            pixelWidth = BelvovanUtil.roundTo2PowerX(actualWidth);
            pixelHeight = BelvovanUtil.roundTo2PowerX(actualHeight * relativeTextureHeight);

            // g is bound to the old bitmap, so both are disposed before the new pair replaces
            // them.
            if (bitmap != null) { g.Dispose(); bitmap.Dispose(); }
            bitmap = new Bitmap(pixelWidth, pixelHeight);
            g = Graphics.FromImage(bitmap);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;

            // Truncation depends on actualWidth, so widths are measured again; draw uses
            // TitleWidth to start each link line just past the text.
            for (int i = 0; i < titleList.Count; i++)
            {
                titleList[i].TitleWidth = gMeasure.MeasureString(
                    BelvovanUtil.truncateAndFilter(titleList[i].Title, fnt, actualWidth, 1, true)
                    , fnt).Width;
            }

            // The new bitmap is blank, so every row is drawn again.
            renderEntireTexture();
        }

        public void update()
        {
            float secondsSinceLastUpdate = ((float)Belvovan.MsSinceLastUpdate) / 1000f;
            
            previousBufferFillRate = bufferFillRate;
            // With bufferLength 20 and displayLength 10, a list of 26 items gives (26 - 10) / 20 =
            // 0.8.
            bufferFillRate = (float)(titleList.Count - displayLength) / bufferLength;
            fillRateSpeed = (bufferFillRate - previousBufferFillRate) / (float)(Belvovan.MsSinceLastUpdate);

            // While the pointer is over the list, a held button decays the speed by a factor of
            // 0.001 per second and stops it below 0.1. Otherwise the speed eases toward the lower
            // of currentV and titleScrollMouseOverSpeed, rising by 1 per second or decaying by a
            // factor of 0.01 per second.
            if (inListArea)
            {
                if (inListAreaMouseDown)
                {
                    slowingV *= (float)Math.Pow(0.001, secondsSinceLastUpdate);
                    if (slowingV < 0.1)
                    {
                        slowingV = 0;
                    }
                }
                else
                {
                    float minV = Math.Min(currentV, Settings.Default.titleScrollMouseOverSpeed);
                    if (slowingV < minV)
                    {
                        slowingV += secondsSinceLastUpdate * 1f;
                        if (slowingV > minV)
                        {
                            slowingV = minV;
                        }
                    }
                    else if(slowingV > minV)
                    {
                        slowingV *= (float)Math.Pow(0.01, secondsSinceLastUpdate);
                        if (slowingV < minV)
                        {
                            slowingV = minV;
                        }
                    }
                }
            }
            else if (slowingV < currentV)
            {
                // After the pointer leaves, the speed climbs linearly by 1 per second up to 1,
                // then grows by a factor of 3 per second until it reaches currentV.
                if (slowingV < 1)
                {
                    slowingV += secondsSinceLastUpdate * 1f;
                    if (slowingV > 1)
                    {
                        slowingV = 1;
                    }
                }
                else
                {
                    slowingV *= (float)Math.Pow(3, secondsSinceLastUpdate);
                    if (slowingV > currentV)
                    {
                        slowingV = currentV;
                    }
                }
            }
            else
            {
                // currentV changes only while the buffer is not overfull. Above 0.8 it grows,
                // below 0.2 it shrinks, and between the two it holds. The multiplier is applied
                // once per update call and is not scaled by elapsed time: at fill 0.9 with
                // fillRateSpeed 0 it is 1.008, and at fill 0.1 it is 0.992.
                if(bufferFillRate <= 1)
                {
                    if (bufferFillRate > 0.8)
                    {
                        // Multiplying a speed near zero barely lifts it, so small speeds are
                        // raised linearly instead.
                        if (currentV < 0.1f)
                        {
                            currentV += secondsSinceLastUpdate * 1f;
                        }
                        else
                        {
                            currentV *= 1 + (bufferFillRate - 0.8f) * 0.08f
                               + fillRateSpeed * 0.2f;
                        }
                        if (currentV > Settings.Default.titleScrollMaxSpeed)
                        {
                            currentV = Settings.Default.titleScrollMaxSpeed;
                        }
                    }
                    else if (bufferFillRate < 0.2)
                    {
                        currentV *= 1 + (bufferFillRate - 0.2f) * 0.08f
                           + fillRateSpeed * 0.08f;
                        if (currentV < Settings.Default.titleScrollMinSpeed)
                        {
                            currentV = Settings.Default.titleScrollMinSpeed;
                        }
                    }
                }

                // At cruising speed the applied speed follows currentV directly.
                slowingV = currentV;
            }
            
            // Both offsets are measured in rows; yOffset is multiplied by rowHeight wherever
            // pixels are needed.
            yOffset += ((float)Belvovan.MsSinceLastUpdate / 1000.0f) * slowingV;
            listOffset += ((float)Belvovan.MsSinceLastUpdate / 1000.0f) * slowingV;
            // Each whole row scrolled past drops the front item; 1.3 removes one item and leaves
            // 0.3. The counter still drops when the list is empty.
            while(listOffset > 1)
            {
                if(titleList.Count > 0)
                {
                    titleList.RemoveAt(0); //Remove first
                }
                listOffset--;
            }

            // When the visible window, starting yOffset rows down, would pass the bitmap's bottom,
            // the list is drawn again from row 0.
            if (yOffset * rowHeight + actualHeight > pixelHeight)
            {
                renderEntireTexture();
            }
        }

        private void renderEntireTexture()
        {
            // Scrolled-past items are already gone from the list, so after the redraw the window
            // starts only listOffset rows in.
            yOffset = listOffset;
            g.Clear(Color.Transparent);
            
            for (int i = 0; i < titleList.Count; i++)
            {
                // Placeholder items have no title and leave their row blank.
                if(titleList[i].Title != null && titleList[i].Title != "") {

                    g.DrawString( 
                        BelvovanUtil.truncateAndFilter(titleList[i].Title, fnt, actualWidth, 1, true)
                        , fnt, textBrush, 0, i * rowHeight);
                }
            }
        }
                
        public void draw()
        {
            if (rot > 0)
            {
                // Folding away: the cosine falls from about 1 toward 0, and once the angle reaches
                // PI/2 the list is hidden.
                double newRot = rot + Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (newRot < Math.PI / 2) {
                    rot = newRot;
                }
                else {
                    // Back at rest once hidden, so show() or animateShow can bring it back.
                    rot = 0;
                    hide();
                }
            }
            else if(rot < 0)
            {
                // Unfolding: from -1.5 PI (cosine 0) the angle moves toward -2 PI (cosine 1), then
                // resets to rest.
                double newRot = rot - Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (newRot > -Math.PI * 2)
                {
                    rot = newRot;
                }
                else {
                    rot = 0;
                }
            }

            if (visible)
            {
                // The base values measure from the anchor to each edge; with Bottom alignment the
                // anchor sits on the bottom edge, so the full height lies above it.
                // PixelMappingScale converts pixels to scene units.
                baseTop = 0;
                baseLeft = 0;
                if (valign == VAlign.Bottom) {
                    baseTop = actualHeight * Belvovan.PixelMappingScale;
                }
                else if(valign == VAlign.Middle) {
                    baseTop = actualHeight * Belvovan.PixelMappingScale / 2;
                }
                if (halign == HAlign.Center) {
                    baseLeft = actualWidth * Belvovan.PixelMappingScale / 2;
                }
                else if(halign == HAlign.Right) {
                    baseLeft = actualWidth * Belvovan.PixelMappingScale;
                }
                baseRight = actualWidth * Belvovan.PixelMappingScale - baseLeft;
                baseBottom = actualHeight * Belvovan.PixelMappingScale - baseTop;

                cosRot = Math.Cos(rot);

                baseLeft *= cosRot;
                baseRight *= cosRot;
                baseTop *= cosRot;
                baseBottom *= cosRot;

                // Padding keeps indexes 0 through displayLength valid for the loop below and for
                // mouse lookups.
                while (titleList.Count <= displayLength)
                {
                    titleList.Add(new TitleItem());
                }

                // The top and bottom 15% of the rows fade out, here and in the quad's vertex
                // alphas below.
                double highlightsRegionRatio = 0.15;
                Gl.glLineWidth(0.25f);
                Gl.glBegin(Gl.GL_LINES);
                for (int i = 0; i <= displayLength; i++)
                {
                    if(titleList[i].Xyz != null) {
                        double highlight = (float)cosRot;
                        // Slot is the centre of row i in rows from the top. With displayLength 10
                        // the fade zone is 1.5 rows, so listOffset 0.3 and i 0 give slot 0.2 and a
                        // highlight of 0.2 / 1.5, about 0.13.
                        float slot = -listOffset + i + 0.5f;
                        if (slot < highlightsRegionRatio * displayLength)
                        {
                            highlight *= 1.0 / (highlightsRegionRatio * displayLength) * slot;
                        }
                        else if (slot > (1 - highlightsRegionRatio) * displayLength)
                        {
                            highlight *= 1.0 / (highlightsRegionRatio * displayLength) * (displayLength - slot);
                        }

                        double[] titlePoint = BelvovanUtil.xyzAfterEarthSpin(titleList[i].Xyz);
                        // Adds a small gap of 6 pixels between the end of the text and the start
                        // of the line.
                        double displayLen = titleList[i].TitleWidth + 6;
                        double screenPos = slot * rowHeight * cosRot;

                        double xMinCameraLimit = -2;
                        double xMinFadedCameraLimit = -3;
                        double zMinCameraLimit = 2.5;
                        double zMinFadedCameraLimit = 2;

                        // A link is drawn only when the point lies beyond both camera limits (x
                        // below -2 and z below 2.5) or its row is hovered. It fades linearly
                        // across the outer band: x at -2.5 gives (-2 + 2.5) / (-2 + 3) = 0.5.
                        if ((titlePoint[0] < xMinCameraLimit && titlePoint[2] < zMinCameraLimit) || i == activeSlot)
                        {
                            highlight *= 0.4;
                            if (i != activeSlot)
                            {
                                if (titlePoint[0] > xMinFadedCameraLimit)
                                {
                                    highlight *= (xMinCameraLimit - titlePoint[0]) / (xMinCameraLimit - xMinFadedCameraLimit);
                                }
                                if (titlePoint[2] > zMinFadedCameraLimit)
                                {
                                    highlight *= (zMinCameraLimit - titlePoint[2]) / (zMinCameraLimit - zMinFadedCameraLimit);
                                }
                            }

                            // GL_LINES takes vertices in pairs, so these four vertices make two
                            // segments: one along the row to 10 pixels past the right edge, and
                            // one from there to the point.
                            Gl.glColor4fv(BelvovanUtil.makeMaterial(Settings.Default.titleScrollTextColor, (float)highlight, 1f));
                            Gl.glVertex3d(x, y + baseTop - (screenPos * Belvovan.PixelMappingScale), z - baseLeft + displayLen * Belvovan.PixelMappingScale);
                            Gl.glVertex3d(x, y + baseTop - (screenPos * Belvovan.PixelMappingScale), z - baseLeft + (actualWidth + 10) * Belvovan.PixelMappingScale);
                            Gl.glVertex3d(x, y + baseTop - (screenPos * Belvovan.PixelMappingScale), z - baseLeft + (actualWidth + 10) * Belvovan.PixelMappingScale); 
                            Gl.glVertex3d(titlePoint[0], titlePoint[1], titlePoint[2]);
                        }
                    }
                }
                Gl.glEnd();

                Gl.glEnable(Gl.GL_TEXTURE_2D);
                BelvovanUtil.applyImage(bitmap);

                // Texture coordinates are fractions of the bitmap; yTexCoord is how far the window
                // has slid down it.
                double yTexCoord = yOffset * rowHeight / pixelHeight;
                double textTexWidth = actualWidth / pixelWidth;
                double textTexHeight = actualHeight / pixelHeight;

                //Selected entry gradient
                if (activeSlot != -1)
                {
                    // The hovered row's strip of texture is drawn again in titleScrollActiveColor
                    // and fades near the edges like the links.
                    double highlight = 1;

                    float slot = -listOffset + activeSlot + 0.5f;
                    if (slot < highlightsRegionRatio * displayLength)
                    {
                        highlight *= 1.0 / (highlightsRegionRatio * displayLength) * slot;
                    }
                    else if (slot > (1 - highlightsRegionRatio) * displayLength)
                    {
                        highlight *= 1.0 / (highlightsRegionRatio * displayLength) * (displayLength - slot);
                    }

                    // Whole rows scrolled since the last redraw have been removed from the list,
                    // so item activeSlot sits (int)yOffset rows further down the bitmap than its
                    // index.
                    double ySelectedTexCoord = ((int)yOffset) * rowHeight / pixelHeight;
                    double selectedTexCoordBase = ((double)activeSlot) / displayLength * textTexHeight + ySelectedTexCoord;
                    double selectedTexCoordTop = ((double)(activeSlot + 1)) / displayLength * textTexHeight + ySelectedTexCoord;

                    // The vertices alternate right and left edges, which is the order a quad strip
                    // needs to build one quad.
                    Gl.glBegin(Gl.GL_QUAD_STRIP);
                    Gl.glColor4fv(BelvovanUtil.makeMaterial(Settings.Default.titleScrollActiveColor, (float)highlight, 1f));

                    Gl.glTexCoord2d(textTexWidth, selectedTexCoordBase);
                    Gl.glVertex3d(x, y + baseTop - ((activeSlot - listOffset) * rowHeight * Belvovan.PixelMappingScale), z + baseRight);
                    Gl.glTexCoord2d(0, selectedTexCoordBase);
                    Gl.glVertex3d(x, y + baseTop - ((activeSlot - listOffset) * rowHeight * Belvovan.PixelMappingScale), z - baseLeft);
                    Gl.glTexCoord2d(textTexWidth, selectedTexCoordTop);
                    Gl.glVertex3d(x, y + baseTop - ((activeSlot + 1 - listOffset) * rowHeight * Belvovan.PixelMappingScale), z + baseRight);
                    Gl.glTexCoord2d(0, selectedTexCoordTop);
                    Gl.glVertex3d(x, y + baseTop - ((activeSlot + 1 - listOffset) * rowHeight * Belvovan.PixelMappingScale), z - baseLeft);
                    Gl.glEnd();
                }

                // Four vertex pairs give three bands: alpha rises from 0 at the top edge to 1 at
                // 15% of the height, holds until 85%, then falls back to 0 at the bottom, so rows
                // fade in and out.
                Gl.glBegin(Gl.GL_QUAD_STRIP);
                    Gl.glNormal3f(-1, 0, 0);
                    Gl.glColor4d(1, 1, 1, 0);
                    
                    Gl.glTexCoord2d(textTexWidth, yTexCoord);
                    Gl.glVertex3d(x, y + baseTop, z + baseRight);
                    Gl.glTexCoord2d(0, yTexCoord);
                    Gl.glVertex3d(x, y + baseTop, z - baseLeft);

                    Gl.glColor4d(1,1,1,1);
                    
                    Gl.glTexCoord2d(textTexWidth, highlightsRegionRatio * textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y + baseTop - (baseBottom + baseTop) * highlightsRegionRatio, z + baseRight);
                    Gl.glTexCoord2d(0, highlightsRegionRatio * textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y + baseTop - (baseBottom + baseTop) * highlightsRegionRatio, z - baseLeft);

                    Gl.glTexCoord2d(textTexWidth, (1 - highlightsRegionRatio) * textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y + baseTop - (baseBottom + baseTop) * (1 - highlightsRegionRatio), z + baseRight);
                    Gl.glTexCoord2d(0, (1 - highlightsRegionRatio) * textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y + baseTop - (baseBottom + baseTop) * (1 - highlightsRegionRatio), z - baseLeft);
                    
                    Gl.glColor4d(1,1,1,0);
                    
                    Gl.glTexCoord2d(textTexWidth, textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y - baseBottom, z + baseRight);
                    Gl.glTexCoord2d(0, textTexHeight + yTexCoord);
                    Gl.glVertex3d(x, y - baseBottom, z - baseLeft);
                    
                    
                    // The current colour is left opaque white for drawing that follows.
                    Gl.glColor4d(1, 1, 1, 1);
                Gl.glEnd();
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
        }

        public void addTitle(string title, string postId, double? latitude, double? longitude, double? discLatitude, double? discLongitude)
        {
            // Titles that arrive once the list is full are dropped.
            if (titleList.Count < bufferLength + displayLength) //Append to end
            {
                // The row is drawn into the bitmap right away at the position renderEntireTexture
                // would give it, offset by the whole rows already scrolled. The full title is
                // stored, but its width is measured from the truncated text.
                string truncTitle = BelvovanUtil.truncateAndFilter(title, fnt, actualWidth, 1, true);
                g.DrawString(truncTitle
                    , fnt, textBrush, 0, ((int)yOffset + titleList.Count) * rowHeight);

                titleList.Add(new TitleItem(title, postId, gMeasure.MeasureString(truncTitle, fnt).Width, latitude, longitude, discLatitude, discLongitude));
            }
        }

        public void mouseMove(MouseEventArgs e)
        {
            if(inArea(e.X, e.Y))
            {
                inListArea = true;
                // The row under the pointer is its pixel distance from the list's top divided by
                // rowHeight, plus listOffset. With the top at 100, e.Y 145, rowHeight 20 and
                // listOffset 0.5, that gives 2.25 + 0.5, truncated to row 2. This top ignores
                // cosRot.
                activeSlot = (int)((e.Y - (windowY - actualHeight * ((int)valign * 0.5))) / rowHeight + listOffset);
                if(e.Button != MouseButtons.None)
                {
                    inListAreaMouseDown = true;
                }
            }
            else
            {
                inListArea = false;
                activeSlot = -1;
                // A drag that began inside the list and moves out hands the pointer to
                // Belvovan.setSpinZero.
                if (e.Button != MouseButtons.None && inListAreaMouseDown)
                {
                    Belvovan.setSpinZero(e.X, e.Y);
                }
                inListAreaMouseDown = false;
            }
        }

        public void mouseDown(int xMouse, int yMouse)
        {
            // mouseMove must have set activeSlot, because inListArea implies it is valid.
            // Placeholder rows have a null PostId and open nothing.
            if(inListArea && titleList[activeSlot].PostId != null)
            {
                Belvovan.InfoBox.setData(
                    titleList[activeSlot].PostId,
                    titleList[activeSlot].Title,
                    titleList[activeSlot].Latitude, titleList[activeSlot].Longitude,
                    titleList[activeSlot].Xyz
                    );
                Belvovan.InfoBox.animateShow();
                Belvovan.InfoBox.SpinTo = true;
            }
            if (inListArea)
            {
                inListAreaMouseDown = true;
            }
        }

        public void mouseUp(int xMouse, int yMouse)
        {
            inListAreaMouseDown = false;
        }

        public bool inArea(int xMouse, int yMouse)
        {
            // The enum value times 0.5 is the share of the size that lies before the anchor: Left
            // 0, Center 0.5, Right 1. A centred width of 200 at windowX 400 spans 300 to 500.
            // Bounds are exclusive and shrink with cosRot.
            double xLeft = windowX - cosRot * actualWidth * ((int)halign * 0.5);
            double xRight = windowX + cosRot * actualWidth * (1 - (int)halign * 0.5);
            double yUpper = windowY - cosRot * actualHeight * ((int)valign * 0.5);
            double yLower = windowY + cosRot * actualHeight * (1 - (int)valign * 0.5);

            if (xLeft < xMouse && xMouse < xRight
                && yUpper < yMouse && yMouse < yLower)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool InListAreaMouseDown { get { return inListAreaMouseDown; } }
        public bool InListArea { get { return inListArea; } }
        public int ActiveSlot { get { return activeSlot; } }

        public List<TitleItem> TitleList { get { return titleList; } }

        public void show()
        {
            visible = true;
        }

        public void hide()
        {
            visible = false;
            // With cosRot at zero, inArea collapses to a point and can never match.
            cosRot = 0;
        }

        public void animateHide()
        {
            // Folding starts only from rest; a positive angle tells draw to fold away.
            if(visible && rot == 0)
            {
                rot = 0.01;
            }
        }

        public void animateShow()
        {
            if(!visible)
            {
                show();
                // Cosine of -1.5 PI is 0, so the list starts collapsed and grows.
                rot = -Math.PI*1.5;
            }
        }

        public bool Visible { 
            get { return visible; } 
            set { 
                if(value) 
                { 
                    show(); 
                } 
                else 
                { 
                    hide(); 
                } 
            } 
        }

        /// <summary>
        /// Hit testing uses the new position at once, but the quad moves only after doSizeChange
        /// recomputes y and z.
        /// </summary>
        public void setPosition(double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
        }

        public double[] getPosition()
        {
            double[] pos = new double[2];
            pos[0] = windowX;
            pos[1] = windowY;
            return pos;
        }

        public float Width { get { return actualWidth; } }
        public float Height { get { return actualHeight; } }
        /// <summary>
        /// Each setter calls draw, which emits geometry immediately.
        /// </summary>
        public VAlign Valign { get { return valign; } set { valign = value; draw(); } }
        public HAlign Halign { get { return halign; } set { halign = value; draw(); } }
    }

    /// <summary>
    /// One list row: a title with its post id, measured width and coordinates. The empty
    /// constructor makes a placeholder with no title, post id or point.
    /// </summary>
    public class TitleItem
    {
        private string title;
        private string postId;
        private double titleWidth;
        private double? latitude;
        private double? longitude;
        private double? discLatitude;
        private double? discLongitude;
        private double[] xyz;

        public TitleItem(string title, string postId, double titleWidth, double? latitude, double? longitude, double? discLatitude, double? discLongitude)
        {
            this.title = title;
            this.postId = postId;
            this.titleWidth = titleWidth;
            this.latitude = latitude;
            this.longitude = longitude;
            this.discLatitude = discLatitude;
            this.discLongitude = discLongitude;

            // A scene point is made only when both disc coordinates are present; otherwise no link
            // line is drawn for the row.
            if (discLatitude != null && discLongitude != null)
            {
                xyz = BelvovanUtil.xyzFromLatLong((double)discLatitude, (double)discLongitude);
            }
        }

        public TitleItem() { }

        public string Title { get { return title; } }
        public string PostId { get { return postId; } }
        /// <summary>
        /// Settable so doSizeChange can measure the width again after a resize.
        /// </summary>
        public double TitleWidth { get { return titleWidth; } set { titleWidth = value; } }
        public double[] Xyz { get { return xyz; } }
        public double? Longitude { get { return longitude; } }
        public double? Latitude { get { return latitude; } }
        public double? DiscLongitude { get { return discLongitude; } }
        public double? DiscLatitude { get { return discLatitude; } }
    }
}
