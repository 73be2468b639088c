using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Tao.OpenGl;

using QuasaVan.Properties;

namespace QuasaVan
{
    public class InfoBox
    {
        #region properties
        private const float fontSizeLarge = 8.0f;
        private const float fontSizeSmall = 5.0f;
        private const string fontName = "arial";

        private double x;
        private double y;
        private double z;

        public enum VAlign { Top, Middle, Bottom };
        public enum HAlign { Left, Center, Right };

        private bool visible = true;
        private VAlign valign;
        private HAlign halign;

        private double windowX;
        private double windowY;

        private int pixelWidth;
        private int pixelHeight;
        private double actualWidth;
        private double actualHeight;
        private bool inAreaMouseDown;

        private double rot;
        private double baseLeft;
        private double baseRight;
        private double baseTop;
        private double baseBottom;

        private Bitmap bitmap;
        private Graphics g;

        private Country countryLookUp = new Country();
        private float hBlog = 0f;
        private float hTitle = 0f;
        private float hLatLong = 0f;
        private float textHeightLarge;
        private float textHeightSmall;

        private Font fntLarge = new Font(fontName, fontSizeLarge);
        private Font fntLargeUnderline = new Font(fontName, fontSizeLarge, FontStyle.Underline);
        private Font fntSmall = new Font(fontName, fontSizeSmall);

        private string blogId;
        private string summary;
        private string region;
        private string postId;
        private string blogName;
        private string postTitle;
        private string country;
        private string city;

        private float? yBlog = null;
        private float? yTitle = null;
        private float? yLatLong = null;

        private double? latitude = null;
        private double? longitude = null;

        private double[] xyz;

        Thread dataLoadThread;
        
        private Queue<BlogPostLink> linkQueue = new Queue<BlogPostLink>();
        private BlogPostLink currentLink = new BlogPostLink();
        private bool spinTo = false;
        private Graphics gMeasure = Graphics.FromHwnd(IntPtr.Zero);
        #endregion
        #region construction
        //public constructor
        public InfoBox(float width, VAlign valign, HAlign halign)
        {
            // This first thread is never started. setData replaces it every time it starts a load.
            dataLoadThread = new Thread(loadData);
            this.actualWidth = width;
            this.valign = valign;
            this.halign = halign;
            g = Graphics.FromHwnd(IntPtr.Zero);
            this.textHeightLarge = (g.MeasureString("fp", fntLarge)).Height;
            this.textHeightSmall = (g.MeasureString("fp", fntSmall)).Height;
            doSizeChange();
        }
        #endregion
        #region internal sizing
        public void doSizeChangeAndMove(double x, double y)
        {
            this.windowX = x;
            this.windowY = y;
            doSizeChange();
        }

        //called when a sizing (e.g. fullscreen/windowed) event occurs
        public void doSizeChange()
        {
            // The plane sits defaultPlaneDistance in front of the camera along the x axis. The
            // sign keeps it on the camera's side of the origin.
            x = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - Settings.Default.defaultPlaneDistance);
            // Window pixels are mapped to canvas units centred on 0. Screen y grows downward while
            // the scene's y grows upward, hence the minus sign.
            y = -Belvovan.CanvasHeight * (windowY / Belvovan.WindowHeight - 0.5);
            z = Belvovan.CanvasWidth * (windowX / Belvovan.WindowWidth - 0.5);

            generate();
        }

        //called whenever changes are made to the bitmap (hide/show); the load thread calls it too,
        //so it and draw() take turns on this box
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void generate()
        {
            // height starts with the top/close button
            actualHeight = 20f + Resources.closeButton.Height * 0.5f - textHeightSmall;

            if (latitude != null && longitude != null)
            {  //if if the post has location, draw location at top of info box
                hLatLong = textHeightLarge;
                actualHeight +=
                    hLatLong +      //measure the height of box1: "auto coordinate"
                    textHeightSmall * 2f;     //the distance between texts
            }

            if (postTitle != null && postTitle != "")
            {  //if post title is not empty, then calculate  the  height of box 2: "title"                                
                // truncateAndFilter overwrites the field itself. Each later call to generate()
                // truncates text that is already shortened. The title may take up to 5 lines, the
                // blog name 2, the summary 15, and the country and city 1 each.
                postTitle = BelvovanUtil.truncateAndFilter(postTitle, fntLargeUnderline, (float)actualWidth - 20f, 5, true);
                this.hTitle = gMeasure.MeasureString(postTitle, fntLargeUnderline).Height;

                actualHeight +=
                    hTitle +        //measure the height of box 2: "title"
                    textHeightSmall * 2f;     //the distance between texts
            }

            if (blogName != null && blogName != "")
            {  //if blog name is not empty, then calculate  the  height of box 3: "blog name"                
                blogName = BelvovanUtil.truncateAndFilter(blogName, fntLargeUnderline, (float)actualWidth - 20f, 2, true);
                this.hBlog = gMeasure.MeasureString(blogName, fntLargeUnderline).Height;

                actualHeight +=
                    hBlog +         //measure the height of box 3: "blog name"
                    textHeightSmall * 2f;     //the distance between texts
            }

            if (summary != null && summary != "")
            {   //if summary is not empty, then calculate the height of box 4: "summary"
                summary = BelvovanUtil.truncateAndFilter(summary, fntLarge, (float)actualWidth - 20f, 15, true);
                actualHeight +=

                    gMeasure.MeasureString(summary, fntLarge).Height +  //measure the height of box 4: "summary"
                    textHeightSmall * 2f;     //the distance between texts
            }

            if (country != null && country != "")
            {   //if country is not empty, then calculate the height of box 5: "country"
                country = BelvovanUtil.truncateAndFilter(country, fntLarge, (float)actualWidth - 20f, 1, true);
                actualHeight +=

                    textHeightLarge +     //measure the height of box 5: "country"
                    textHeightSmall * 2f;     //the distance between texts
            }

            if (city != null && city != "")
            {   //if city is not empty, then calculate the height of box 6: "city"
                city = BelvovanUtil.truncateAndFilter(city, fntLarge, (float)actualWidth - 20f, 1, true);
                actualHeight +=
                    textHeightLarge +     //measure the height of box 6: "city"
                    textHeightSmall * 2f;     //the distance between texts
            }

            // Both pixel sizes are rounded up to a power of two, because the texture is uploaded
            // at that size. For example, a width of 200 gives 256. draw() then uses actualWidth /
            // pixelWidth as the texture coordinate, so only the used part of the bitmap is shown.
            pixelWidth = BelvovanUtil.roundTo2PowerX(actualWidth);
            pixelHeight = BelvovanUtil.roundTo2PowerX(actualHeight);

            // Any exception raised while drawing is swallowed. In that case the box keeps its
            // previous bitmap while its sizes are already the new ones.
            try
            {
                //create bitmap
                if (bitmap != null) bitmap.Dispose();
                bitmap = new Bitmap(pixelWidth, pixelHeight);
                g = Graphics.FromImage(bitmap);
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                //draw white background, but leave room for the close button
                PointF[] backgroundShape = BelvovanUtil.makeFrame(0, Resources.closeButton.Height * 0.5f,
                    (float)actualWidth - 1, (float)actualHeight - Resources.closeButton.Height * 0.5f - 1, 10f);
                SolidBrush backgroundSolidBrush = new SolidBrush(Settings.Default.infoBoxBackground);
                g.FillPolygon(backgroundSolidBrush, backgroundShape);
                                                            
                //draw black info
                SolidBrush textSolidBrush = new SolidBrush(Settings.Default.infoBoxTextColor);

                 //pointer position, which is actually the height of all non-drawn boxes
                float pointer = 10f + Resources.closeButton.Height * 0.5f;   

                if (latitude != null && longitude != null)
                {  //if post has coordinates, then draw it
                    // The y positions recorded here are what mouseMove and mouseClick use for
                    // hit-testing. The hit area starts one small line below this, because the
                    // label is drawn first.
                    yLatLong = pointer;
                    writeRow("Latitude, Longitude",
                            makeNiceCoord((double)latitude, (double)longitude),
                            ref textSolidBrush, ref pointer, true);
                }

                if (postTitle != null && postTitle != "")
                {   //if there is a title, draw it
                    yTitle = pointer;
                    writeRow("Post Title",
                            postTitle,
                            ref textSolidBrush, ref pointer, true);
                }

                if (blogName != null && blogName != "")
                {   //if there is a blog, draw it
                    yBlog = pointer;
                    writeRow("Blog Name",
                            blogName,
                            ref textSolidBrush, ref pointer, true);
                }
                
                if (summary != null && summary != "")
                {   //if there is a summary, draw it
                    writeRow("Summary",
                            summary,    
                            ref textSolidBrush, ref pointer, false);
                }

                if (country != null && country != "")
                {   //if there is a country, draw it
                    writeRow("Country",
                            country,
                            ref textSolidBrush, ref pointer, false);
                }

                if (city != null && city != "")
                {   //if there is a city, draw it
                    writeRow("City",
                            city,
                            ref textSolidBrush, ref pointer, false);
                }

                //draw close button in top right corner
                g.DrawImage(Resources.closeButton, (int)(actualWidth - Resources.closeButton.Width * 2),
                    0, Resources.closeButton.Width, Resources.closeButton.Height);
                backgroundSolidBrush.Dispose();
                textSolidBrush.Dispose();
                g.Dispose();
            }
            catch (Exception)
            {
                
            }
        }

        //helper function to draw an individual line of text
        private void writeRow(String label, String data, ref SolidBrush textSolidBrush, ref float pointer, bool underline)
        {
            //draw label in small font
            g.DrawString(label, fntSmall, textSolidBrush, 10, pointer);
            pointer += textHeightSmall;
            
            if (underline)
            {   //and draw data using one of two fonts, also increase pointer
                g.DrawString(data, fntLargeUnderline, textSolidBrush, 10, pointer);
                pointer += gMeasure.MeasureString(data, fntLargeUnderline).Height + textHeightSmall;
            }
            else
            {
                g.DrawString(data, fntLarge, textSolidBrush, 10, pointer);
                pointer += gMeasure.MeasureString(data, fntLarge).Height + textHeightSmall;
            }
        }
        #endregion
        #region spin
        private void spinUp(double latitude, double longitude)
        {
            //el camino look at item
            double currLat = latitude / 2;
            // The current longitude is fixed at 190 rather than read from the camera. Only the
            // view offset stored in SpinX and SpinY moves toward the target.
            double currLong = 190;

            double destinationLat = latitude - Settings.Default.SpinY;
            double destinationLong = (longitude + Settings.Default.SpinX) % 360;

            double xDistance = currLat - destinationLat;
            double yDistance = currLong - destinationLong;

            double xd = Math.Abs(xDistance);
            double yd = Math.Abs(yDistance);

            // The longitude gap is folded into the range 0 to 180 so the globe turns the short way
            // round. For example, a raw gap of 300 becomes 60.
            if (yd > 180)
            {
                yd = 360 - yd;
            }

            // There is a dead zone of 0.5 degrees so the spin settles instead of oscillating
            // around the target.
            if (yd > 0.5)
            {
                // The step is yd raised to a small power set by the frame time. A large gap moves
                // faster, and when yd is below 1 the step shrinks toward 1.
                double yTravel = Math.Pow(yd, Belvovan.MsSinceLastUpdate * 0.004f);
                // The direction rule takes wrap-around into account. A gap below -180, or a gap
                // between 0 and 180, means the target lies in the direction of increasing SpinX.
                if(yDistance< -180 || (yDistance > 0 && yDistance < 180))
                    Settings.Default.SpinX += yTravel;
                else
                    Settings.Default.SpinX -= yTravel;
            }

            if (xd > 0.5)
            {
                double xTravel = Math.Pow(xd, Belvovan.MsSinceLastUpdate * 0.004f);
                if (xDistance < 0)
                    Settings.Default.SpinY += xTravel;
                else
                    Settings.Default.SpinY -= xTravel;
            }
        }
        #endregion
        #region mouse event handling
        private string makeNiceCoord(double latitude, double longitude)
        {
            string latNS = "N";
            string longNS = "E";

            if (latitude < 0)
            {
                latNS = "S";
                latitude = -latitude;
            }

            // Longitude is normalised before the hemisphere letter is chosen. Otherwise values
            // such as 200 would be shown as east instead of 160 W.
            longitude = BelvovanUtil.normAMinus180To180(longitude);

            if (longitude < 0)
            {
                longNS = "W";
                longitude = -longitude;
            }

            return DDtoDMS(latitude) + " " + latNS + " " + DDtoDMS(longitude) + " " + longNS;
        }

        private string DDtoDMS(double angle)
        {
            // The angle is split into degrees, minutes and seconds, with the seconds rounded to 2
            // decimals. For example, 12.5125 gives 12°30'45". Callers pass the absolute value, so
            // the int truncation never rounds toward zero from the negative side.
            int deg = (int)angle;
            double decmin = (angle - deg);
            int min = (int)(decmin * 60);
            decmin = decmin * 60 - min;
            double sec = Math.Round(decmin * 60 * 100) / 100;

            return deg + "\u00b0" + min + "'" + sec.ToString(BelvovanUtil.numberFormatInfo) + "\"";
        }

        //used to implement mouse/touch screen event handling: mouse move
        internal void mouseMove(MouseEventArgs e)
        {
            // If the button is held down inside the box and then dragged out, the globe's spin is
            // reset at the point where the pointer leaves the box. The flag makes sure this
            // happens only once per drag.
            if (inArea(e) && e.Button != MouseButtons.None)
            {
                inAreaMouseDown = true;
            }

            if (e.Button != MouseButtons.None && !inArea(e) && inAreaMouseDown)
            {
                Belvovan.setSpinZero(e.X, e.Y);
                inAreaMouseDown = false;
            }            

            //make the cursor turn into a little hand if above a hyperlink in the infobox
            if ((yBlog != null && inButtonArea(10.0f, (float)yBlog + textHeightSmall, (float)actualWidth-20.0f, hBlog, e)) ||
                (yTitle != null && inButtonArea(10.0f, (float)yTitle + textHeightSmall, (float)actualWidth-20.0f, hTitle, e)) ||
                (yLatLong != null && inButtonArea(10.0f, (float)yLatLong + textHeightSmall, (float)actualWidth - 20.0f, hLatLong, e)))
            {
                Cursor.Current = Cursors.Hand;
            }
        }

        //used to implement mouse/touch screen event handling: mouse click
        public void mouseClick(MouseEventArgs e)
        {
            if (inArea(e))
                inAreaMouseDown = true;
            else
                inAreaMouseDown = false;

            //if close is clicked, hide
            if (inButtonArea((float)actualWidth - Resources.closeButton.Width * 2, 0, Resources.closeButton.Width, Resources.closeButton.Height, e))
            {
                animateHide();
                spinTo = false;
                return;
            }

            //if blog name is clicked, go to blog name hyperlink
            if (yBlog != null && inButtonArea(10.0f, (float)yBlog + textHeightSmall, (float)actualWidth - 20.0f, hBlog, e))
            {
                BelvovanUtil.openWebPage(Settings.Default.dataProviderUrl + "?uid=" + Belvovan.userID + "&version=" + BelvovanUtil.NiceVersionNumber + "&type=blog&id=" + blogId);
                return;
            }

            //if title is clicked, go to title's hyperlink
            if (yTitle != null && inButtonArea(10.0f, (float)yTitle+textHeightSmall, (float)actualWidth-20, hTitle, e))
            {
                BelvovanUtil.openWebPage(Settings.Default.dataProviderUrl + "?uid=" + Belvovan.userID + "&version=" + BelvovanUtil.NiceVersionNumber + "&type=post&id=" + postId);
                return;
            }

            //if coordinates are clicked, pop open en external map maker
            if (yLatLong != null && inButtonArea(10.0f, (float)yLatLong + textHeightSmall, (float)actualWidth - 20.0f, hLatLong, e))
            {
                BelvovanUtil.openWebPage(Settings.Default.latlongLookUpUrl + ((double)latitude).ToString(BelvovanUtil.numberFormatInfo) +
                            "+" + BelvovanUtil.normAMinus180To180(((double)longitude)).ToString(BelvovanUtil.numberFormatInfo));
                return;
            }

            //if not visible don't do stuffs
            if (!visible) { return; }

            if (!inArea(e))
            {
                spinTo = false;
            }
        }

        //determines whether the position of the given event lies inside the infobox
        public bool inArea(MouseEventArgs e)
        {
            return inButtonArea(0, 0, (float)actualWidth, (float)actualHeight, e);
        }

        //determines whether the position of the given event lies inside the given infobox rectangle
        private bool inButtonArea(float x, float y, float width, float height, MouseEventArgs e)
        {
            // While the box is hidden, no area is hit, so clicks pass through to the globe.
            if (!visible) { return false; }

            // The alignment enum value times 0.5 is the fraction of the size to shift by. Left or
            // Top is 0, Center or Middle is half, and Right or Bottom is the full size. This
            // matches the baseLeft and baseTop offsets in draw(). The 1-pixel adjustment below
            // extends the hit area one pixel up and to the left.
            int boxX = (int)(windowX - actualWidth * ((int)halign) * 0.5 + x);
            int boxY = (int)(windowY - actualHeight * ((int)valign) * 0.5 + y);

            if (boxX - 1 <= e.X && e.X <= boxX - 1 + width
             && boxY - 1 <= e.Y && e.Y <= boxY - 1 + height)
            {
                return true;
            }

            return false;
        }
        #endregion
        #region drawing
        //used to draw the box in the x-wing/y-wing frame
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void draw()
        {
            //animate the rotation to hide state if we're not in show state
            if (rot > 0)
            {
                double tempRot = rot + Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (tempRot < MathHelper.PiOver2)
                {
                    rot = tempRot;
                }
                else
                {
                    // Back at rest once hidden, so show() or animateShow can bring it back.
                    rot = 0;
                    hide();
                }
            }
            else if (rot < 0)//animate the rotation to show state if we're not in hide state
            {
                double tempRot = rot - Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (tempRot > -MathHelper.TwoPi)
                {
                    rot = tempRot;
                }
                else
                {
                    rot = 0;
                }
            }

            //bail out if we don't want to show something anymore, but we're
            //in "hide" rotation animation mode
            if (!visible) { return; }

            baseTop = 0;
            baseLeft = 0;

            if (valign == VAlign.Bottom)
            {
                baseTop = actualHeight * Belvovan.PixelMappingScale;
            }
            else if (valign == VAlign.Middle)
            {
                baseTop = actualHeight * Belvovan.PixelMappingScale / 2;
            }

            if (halign == HAlign.Center)
            {
                baseLeft = actualWidth * Belvovan.PixelMappingScale / 2;
            }
            else if (halign == HAlign.Right)
            {
                baseLeft = actualWidth * Belvovan.PixelMappingScale;
            }

            // The left and top offsets are measured back from the anchor point. The right and
            // bottom extents are the rest of the scaled size, so the quad always spans the full
            // box.
            baseRight = actualWidth * Belvovan.PixelMappingScale - baseLeft;
            baseBottom = actualHeight * Belvovan.PixelMappingScale - baseTop;

            //have the rotation animation affect the scale of the rectangle
            //so that it looks like a flip-flip animation
            double rotCos = Math.Cos(rot);
            baseLeft *= rotCos;
            baseRight *= rotCos;
            baseTop *= rotCos;
            baseBottom *= rotCos;

            //texture coordinates
            float texXMax = (float)actualWidth / pixelWidth;
            float texYMax = (float)actualHeight / pixelHeight;

            //draw the quad
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            BelvovanUtil.applyImage(bitmap);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glNormal3f(-1, 0, 0);
            Gl.glTexCoord2f(0, 0);
            Gl.glVertex3d(x, y + baseTop, z + -baseLeft);
            Gl.glTexCoord2f(0, texYMax);
            Gl.glVertex3d(x, y + -baseBottom, z + -baseLeft);
            Gl.glTexCoord2f(texXMax, texYMax);
            Gl.glVertex3d(x, y + -baseBottom, z + baseRight);
            Gl.glTexCoord2f(texXMax, 0);
            Gl.glVertex3d(x, y + baseTop, z + baseRight);
            Gl.glEnd();
            Gl.glDisable(Gl.GL_TEXTURE_2D);

            //draw a line from the middle of the alpha field to the post on the sphere
            if (xyz != null)
            {
                // The connector line starts at the middle of the coordinate row's value. The code
                // uses yLatLong without checking it, so this relies on xyz being set only together
                // with a latitude and longitude.
                double yTop = (double)(yLatLong + textHeightSmall + textHeightLarge * 0.5) * Belvovan.PixelMappingScale * rotCos;
                double[] rotatedXYZ = BelvovanUtil.xyzAfterEarthSpin(xyz);

                Gl.glBegin(Gl.GL_LINES);
                // The line's alpha follows cos(rot), so it fades together with the flip animation.
                Gl.glColor4fv(BelvovanUtil.makeMaterial(Settings.Default.titleScrollActiveColor, (float)rotCos, 1));
                Gl.glVertex3d(x, y + baseTop - yTop, z - baseLeft);
                Gl.glVertex3d(x, y + baseTop - yTop, z - baseLeft - 10 * Belvovan.PixelMappingScale);
                Gl.glVertex3d(x, y + baseTop - yTop, z - baseLeft - 10 * Belvovan.PixelMappingScale);
                Gl.glVertex3d(rotatedXYZ[0], rotatedXYZ[1], rotatedXYZ[2]);
                Gl.glEnd();
                Gl.glColor4d(1, 1, 1, 1);

                // Spinning toward the post happens once per drawn frame, and only while a position
                // is known.
                if (spinTo)
                {
                    spinUp((double)latitude, (double)longitude);
                }
            }
        }
        #endregion
        #region public methods
        //this erases all the cached data that was retrieved in a "loadData" thread
        public void clearData()
        {
            blogId = null;
            postId = null;
            blogName = null;
            postTitle = null;
            summary = null;
            latitude = null;
            longitude = null;
            country = null;
            region = null;
            city = null;
            xyz = null;
            yBlog = null;
            yTitle = null;
            yLatLong = null;
            // The queue is replaced with a new one instead of being cleared. A load thread that is
            // still running adds its links to the old queue and does not touch the new post's
            // queue.
            linkQueue = new Queue<BlogPostLink>();
        }

        //asynchronously retrieves the metadata for a given post
        private void loadData(object state)
        {
            XmlTextReader reader = null;

            try
            {
                try
                {
                    WebRequest wr = WebRequest.Create(Settings.Default.dataProviderUrl + "?uid=" + 
                        Belvovan.userID + "&version=" + BelvovanUtil.NiceVersionNumber + "&type=info&id=" +
                        postId);
                    WebResponse wresp = wr.GetResponse();
                    Stream stream = wresp.GetResponseStream();
                    reader = new XmlTextReader(stream);
                    // Setting XmlResolver to null stops the reader from fetching external entities
                    // or DTDs that the response refers to.
                    reader.XmlResolver = null;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element
                            && reader.LocalName.Equals("PostInfo"))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    if (reader.LocalName.Equals("Summary"))
                                    {
                                        summary = reader.ReadString();
                                    }
                                    else if (reader.LocalName.Equals("Country"))
                                    {
                                        country = countryLookUp.getNiceCountryName(reader.ReadString());
                                    }
                                    else if (reader.LocalName.Equals("Region"))
                                    {
                                        region = reader.ReadString();
                                    }
                                    else if (reader.LocalName.Equals("City"))
                                    {
                                        city = reader.ReadString();
                                    }
                                    else if (reader.LocalName.Equals("BlogName"))
                                    {
                                        blogName = reader.ReadString();
                                    }
                                    else if (reader.LocalName.Equals("BlogId"))
                                    {
                                        blogId = reader.ReadString();
                                    }

                                    // These are separate ifs, not else-ifs. Each Link element
                                    // starts a new entry, and the LinkId, LinkTitle, LinkLat and
                                    // LinkLong elements that follow are filled into the most
                                    // recently started entry.
                                    if (reader.LocalName.Equals("Link"))
                                    {
                                        currentLink = new BlogPostLink();
                                        linkQueue.Enqueue(currentLink);
                                    }
                                    if (reader.LocalName.Equals("LinkId"))
                                    {
                                        currentLink.LinkId = reader.ReadString();
                                    }
                                    if (reader.LocalName.Equals("LinkTitle"))
                                    {
                                        currentLink.LinkTitle = reader.ReadString();
                                    }
                                    if (reader.LocalName.Equals("LinkLat"))
                                    {
                                        string linkLat = reader.ReadString();
                                        if (linkLat != "")
                                        {
                                            // Commas are changed to dots so that coordinates
                                            // written with a decimal comma still parse with the
                                            // shared number format. Empty values are left as null.
                                            linkLat = linkLat.Replace(',', '.');
                                            currentLink.LinkLat = Convert.ToDouble(linkLat, BelvovanUtil.numberFormatInfo);
                                        }
                                    }
                                    if (reader.LocalName.Equals("LinkLong"))
                                    {
                                        string linkLong = reader.ReadString();
                                        if (linkLong != "")
                                        {
                                            linkLong = linkLong.Replace(',', '.');
                                            currentLink.LinkLong = Convert.ToDouble(linkLong, BelvovanUtil.numberFormatInfo);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // generate() runs on this worker thread, in turn with draw(). It rebuilds
                    // the bitmap from the fields that were just loaded.
                    generate();
                }
                catch (FileNotFoundException)
                {
                    //honestly can't do anything.
                }
                catch (XmlException)
                {
                    //honestly, can't do anything.
                }
                catch (IOException)
                {
                    //also can't do anything
                }
                catch (WebException)
                {
                    //Serious problem, but we don't care. Just continue.
                }
                catch (FormatException)
                {
                    //a link coordinate that is not a number; the box keeps what it had.
                }

                if (reader != null)
                {
                    reader.Close();
                }
            }
            catch (ThreadAbortException)
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        #endregion
        #region public accessors/mutators
        /// <summary>
        /// The old load is stopped and the old content cleared first, so no field from the
        /// previous post survives. The box is drawn right away with the title and location only,
        /// and the rest is filled in when the background load finishes.
        /// </summary>
        public void setData(string postId, string postTitle, double? latitude, double? longitude, double[] XYZ)
        {
            // A load that is still in progress is aborted before the fields are cleared, so slow
            // results for an older post cannot overwrite this one.
            if (dataLoadThread != null && dataLoadThread.IsAlive)
            {
                dataLoadThread.Abort();
            }

            clearData();

            this.postId = postId;
            this.postTitle = postTitle;
            this.latitude = latitude;
            this.longitude = longitude;
            this.xyz = XYZ;

            generate();

            dataLoadThread = new Thread(loadData);
            dataLoadThread.Start();
        }

        //show the infobox
        public void show()
        {
            this.visible = true;
        }

        //hide the infobox
        public void hide()
        {
            this.visible = false;
        }

        //animate the hide effect
        public void animateHide()
        {
            // The hide animation starts only from a fully shown state. A tiny positive rot is
            // enough to switch draw() into hide mode.
            if (visible && rot == 0)
            {
                rot = 0.01;
            }
        }

        //animate the show effect
        public void animateShow()
        {
            if (visible == false)
            {
                show();
                // The box becomes visible at once, but starts folded at -3PI/2, where cos is 0,
                // and unfolds as draw() advances rot.
                rot = -3 * MathHelper.PiOver2;
            }
        }


        //determine whether the infobox is currently visible
        public bool Visible
        {
            get { return visible; }
        }

        //determine whether the infobox is in "mouse button down" state
        public bool InAreaMouseDown
        {
            get { return inAreaMouseDown; }
        }

        public void setPosition(double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            generate();
        }

        public bool SpinTo
        {
            get { return spinTo; }
            set { spinTo = value; }
        }

        public double Width
        {
            get { return actualWidth; }
        }

        public double Height
        {
            get { return actualHeight; }
        }

        //get/set the vertical alignment of the infobox relative to its position in the window
        public VAlign Valign
        {
            get { return valign; }
            set { valign = value; generate(); }
        }

        //get/set the horizontal alignment of the infobox relative to its position in the window
        public HAlign Halign
        {
            get { return halign; }
            set { halign = value; generate(); }
        }

        //get the position of the infobox, specified as a 2D vector
        public double[] getPosition()
        {
            double[] temp = new double[2];
            temp[0] = windowX;
            temp[1] = windowY;
            return temp;
        }

        //get the model coordinates of the post, if any
        public double[] Xyz
        {
            get { return xyz; }
        }
        #endregion
    }

    /// <summary>
    /// This holds one linked post read from the info response. Its latitude and longitude stay null
    /// when the response leaves them empty.
    /// </summary>
    class BlogPostLink
    {
        private string linkId;
        private string linkTitle;
        private double? linkLat;
        private double? linkLong;

        public BlogPostLink()
        {
        }

        public string LinkTitle
        {
            get { return linkTitle; }
            set { linkTitle = value; }
        }

        public string LinkId
        {
            get { return linkId; }
            set { linkId = value; }
        }

        public double? LinkLat
        {
            get { return linkLat; }
            set { linkLat = value; }
        }

        public double? LinkLong
        {
            get { return linkLong; }
            set { linkLong = value; }
        }
    }
}
