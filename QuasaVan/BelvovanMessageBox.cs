/*
 * Renders an info box with an optional title, message and link into a bitmap, then draws that
 * bitmap as a textured quad in the OpenGL scene at a spot derived from window coordinates.
 * generate() measures each text row, sizes the bitmap and paints the rounded frame, the rows and
 * the close button. draw() maps the bitmap onto a quad on a plane in front of the camera, scaled
 * by Belvovan.PixelMappingScale and anchored by the alignment. Mouse moves and clicks are
 * hit-tested in window pixels against the same layout: the close button starts a folding hide, and
 * the link opens url. setData, setPosition and the alignment setters each repaint the bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Tao.OpenGl;

namespace QuasaVan
{
    /// <summary>
    /// The box width is fixed at construction, and generate() derives the height from whichever
    /// rows have text.
    /// </summary>
    class BelvovanMessageBox
    {
        /// <summary>
        /// World-space anchor of the box, set only by doSizeChange. x is the plane in front of the
        /// camera, and y and z follow from windowX and windowY.
        /// </summary>
        private double x, y, z;
        private VAlign valign;
        private HAlign halign;
        /// <summary>
        /// Anchor in window pixels. The alignment decides which edge or centre of the box sits on
        /// it, both in draw and in the hit tests.
        /// </summary>
        private double windowX;
        private double windowY;
        /// <summary>
        /// Bitmap size from BelvovanUtil.roundTo2PowerX. draw shows only the actualWidth by
        /// actualHeight part of it, through the texture coordinates.
        /// </summary>
        private int pixelWidth;
        private int pixelHeight;
        private double actualWidth;
        private double actualHeight;

        /// <summary>
        /// Animation angle; 0 means at rest. A positive value grows toward PI/2 while hiding, and a
        /// negative one runs from -1.5*PI down to -2*PI while showing. draw scales the quad by
        /// cos(rot), so it folds from full size to nothing, or grows from nothing back to full.
        /// </summary>
        private double rot;


        /// <summary>
        /// Distances from the anchor to each quad edge in world units, recomputed on every visible
        /// draw.
        /// </summary>
        private double baseLeft;
        private double baseRight;
        private double baseTop;
        private double baseBottom;

        private Bitmap bitmap;
        private Graphics g;
        private float space; // för att få säker jämnhet i radavståndet vertikalt
        private const float fontSizeTitle = 15;
        private const float fontSizeMessage = 12;
        private const float fontSizeLink = 12;
        private const string fontName = "arial";
        private Font fntTitle = new Font(fontName, fontSizeTitle, FontStyle.Bold);
        private Font fntMessage = new Font(fontName, fontSizeMessage);
        private Font fntLink = new Font(fontName, fontSizeLink, FontStyle.Underline);

        private string message;
        private string title;
        private string url;
        private string urlText;

        private bool visible = true;

        /// <summary>
        /// Top of the link row in bitmap pixels, or null when there is no link text. hLink is that
        /// row's height. Both feed the hit tests in mouseMove and mouseClick.
        /// </summary>
        private double? yLink = null;
        /// <summary>
        /// A separate screen Graphics kept for measuring, since g is disposed and replaced on every
        /// generate().
        /// </summary>
        private Graphics gMeasure = Graphics.FromHwnd(IntPtr.Zero);
        private double hLink = 0;

        private enum Style
        {
            NORMAL, BOLD, UNDERLINED
        }

        /// <summary>
        /// width is in pixels. windowX and windowY are still 0 here, so the first doSizeChange puts
        /// the anchor at the window's top-left corner, where y = CanvasHeight/2 and z =
        /// -CanvasWidth/2. The screen Graphics put in g serves only to measure space and is
        /// disposed by the first generate().
        /// </summary>
        public BelvovanMessageBox(float width, VAlign valign, HAlign halign)
        {
            this.actualWidth = width;
            this.valign = valign;
            this.halign = halign;
            g = Graphics.FromHwnd(IntPtr.Zero);
            // The row gap is half the height of "fp" in the message font. For example, a measured
            // height of 18 gives a 9-pixel gap after each row.
            space = g.MeasureString("fp", fntMessage).Height * .5f;

            doSizeChange();
        }

        /// <summary>
        /// Moves the anchor in window pixels and recomputes the world position and the bitmap. This
        /// is the only public path that updates x, y and z for a new window position.
        /// </summary>
        public void doSizeChangeAndMove(double x, double y)
        {
            this.windowX = x;
            this.windowY = y;
            doSizeChange();
        }

        public void doSizeChange()
        {
            // Puts the box on a plane defaultPlaneDistance closer to the origin than the camera,
            // keeping the camera's side. For example, a camera at x = -10 with a distance of 3
            // gives x = -7.
            this.x = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - Properties.Settings.Default.defaultPlaneDistance);
            // Window y maps linearly onto the canvas, with the y axis flipped. windowY = 0 gives
            // +CanvasHeight/2, the window centre gives 0, and windowY = WindowHeight gives
            // -CanvasHeight/2.
            this.y = -Belvovan.CanvasHeight * (windowY / Belvovan.WindowHeight - .5);
            // Window x maps onto z the same way without flipping: the left edge gives
            // -CanvasWidth/2 and the right edge gives +CanvasWidth/2.
            this.z = Belvovan.CanvasWidth * (windowX / Belvovan.WindowWidth - .5);
            generate();
        }

        /// <summary>
        /// Measures first and paints second, so the bitmap is sized before any drawing. Each text
        /// is stored back in its truncated form, so later calls truncate the already truncated
        /// text.
        /// </summary>
        private void generate()
        {
            //calculate actualHeight
            actualHeight = 20 + Properties.Resources.closeButton.Height * 0.5f - space;
            // The starting height is 20 pixels of padding plus half the close button, which
            // overhangs the frame top, minus one row gap. Every row below adds a trailing gap, so
            // the last one cancels out. Empty or null rows add nothing.
            if (title != null && title != "")
            {
                title = BelvovanUtil.truncateAndFilter(title, fntTitle, (float)actualWidth - 20, -1, false);
                actualHeight += gMeasure.MeasureString(title, fntTitle).Height + space;
            }
            if (message != null && message != "")
            {
                message = BelvovanUtil.truncateAndFilter(message, fntMessage, (float)actualWidth - 20, -1, false);
                actualHeight += gMeasure.MeasureString(message, fntMessage).Height + space;
            }
            if (urlText != null && urlText != "")
            {
                urlText = BelvovanUtil.truncateAndFilter(urlText, fntLink, (float)actualWidth - 20, -1, false);
                // Records the height reached before the link row as the link's top for the hit
                // tests.
                yLink = actualHeight;
                hLink = gMeasure.MeasureString(urlText, fntLink).Height;
                actualHeight += hLink + space;
            }


            // Both bitmap dimensions come from the measured box size, not from the text alone.
            pixelWidth = BelvovanUtil.roundTo2PowerX(actualWidth);
            pixelHeight = BelvovanUtil.roundTo2PowerX(actualHeight);

            try
            {
                // The previous Graphics, the constructor's screen one at first, is let go.
                g.Dispose();
                bitmap = new Bitmap(pixelWidth, pixelHeight);
                g = Graphics.FromImage(bitmap);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                // The frame starts half a close-button height down, so the button drawn at y = 0
                // overlaps its top edge. The frame's bottom stops the same amount short of
                // actualHeight.
                PointF[] points = BelvovanUtil.makeFrame(0, Properties.Resources.closeButton.Height * 0.5f, (float)actualWidth - 1, (float)actualHeight - Properties.Resources.closeButton.Height * 0.5f - 1, 10);
                SolidBrush backgroundSolidBrush = new SolidBrush(Properties.Settings.Default.infoBoxBackground);
                g.FillPolygon(backgroundSolidBrush, points);

                SolidBrush textSolidBrush = new SolidBrush(Properties.Settings.Default.infoBoxTextColor);
                // Y of the next row. It starts 10 pixels below the frame top, and writeRow moves
                // it down.
                float pointer = 10 + Properties.Resources.closeButton.Height * 0.5f;
                if (title != null && title != "")
                {
                    writeRow(title, ref textSolidBrush, ref pointer, Style.BOLD);
                }
                if (message != null && message != "")
                {
                    writeRow(message, ref textSolidBrush, ref pointer, Style.NORMAL);
                }
                if (urlText != null && urlText != "")
                {
                    writeRow(urlText, ref textSolidBrush, ref pointer, Style.UNDERLINED);
                }

                // The close button sits one button width in from the right edge, twice its width
                // from the right side. This is the same rectangle that mouseMove and mouseClick
                // test.
                g.DrawImage(Properties.Resources.closeButton, (int)(actualWidth - Properties.Resources.closeButton.Width * 2), 0, Properties.Resources.closeButton.Width, Properties.Resources.closeButton.Height);

                backgroundSolidBrush.Dispose();
                textSolidBrush.Dispose();
                g.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws one row at x = 10 in the font for the style, then advances pointer by that row's
        /// measured height plus the gap. These are the same amounts generate() used to size the
        /// box.
        /// </summary>
        private void writeRow(string data, ref SolidBrush textSolidBrush, ref float pointer, Style style)
        {
            if (style == Style.NORMAL)
            {
                g.DrawString(data, fntMessage, textSolidBrush, 10, pointer);
                pointer += gMeasure.MeasureString(data, fntMessage).Height + space;
            }
            else if (style == Style.BOLD)
            {
                g.DrawString(data, fntTitle, textSolidBrush, 10, pointer);
                pointer += gMeasure.MeasureString(data, fntTitle).Height + space;
            }
            else if (style == Style.UNDERLINED)
            {
                g.DrawString(data, fntLink, textSolidBrush, 10, pointer);
                pointer += gMeasure.MeasureString(data, fntLink).Height + space;
            }
        }


        /// <summary>
        /// Shows the hand cursor only when a url is set. With link text, the hand shows over the
        /// link row. Without link text, it shows over the whole box except the close button.
        /// </summary>
        internal void mouseMove(MouseEventArgs e)
        {
            if (url != null && url != "")
            {
                if (yLink != null && inButtonArea(10, (float)yLink.Value, (float)actualWidth - 20, (float)hLink, e))
                {
                    Cursor.Current = Cursors.Hand;
                }
                if (yLink == null && inArea(e) && !inButtonArea((float)actualWidth - Properties.Resources.closeButton.Width * 2, 0, Properties.Resources.closeButton.Width, Properties.Resources.closeButton.Height, e))
                {
                    Cursor.Current = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// The close button is tested first, so a click on it never opens the url. Without link
        /// text, a click anywhere else on the box opens the url.
        /// </summary>
        public void mouseClick(MouseEventArgs e)
        {
            if (visible)
            {
                if (inButtonArea((float)actualWidth - Properties.Resources.closeButton.Width * 2, 0, Properties.Resources.closeButton.Width, Properties.Resources.closeButton.Height, e))
                {
                    animateHide();
                }
                else if (url != null && url != "")
                {
                    if (yLink != null && inButtonArea(10, (float)yLink.Value, (float)actualWidth - 20, (float)hLink, e))
                    {
                        BelvovanUtil.openWebPage(url);
                    }
                    if (yLink == null && inArea(e))
                    {
                        BelvovanUtil.openWebPage(url);
                    }
                }
            }
        }

        /// <summary>
        /// True when the point lies within the whole box at its current anchor and alignment. It is
        /// false while the box is hidden.
        /// </summary>
        public bool inArea(MouseEventArgs e)
        {
            return inButtonArea(0, 0, (float)actualWidth, (float)actualHeight, e);
        }

        /// <summary>
        /// Turns a rectangle given relative to the box into window pixels. The enum value works as
        /// a multiplier: Left=0, Center=1, Right=2. For example, windowX 500, width 200 and Center
        /// give left = 500 - 200*1*0.5 = 400. The tested range begins one pixel before left and
        /// top.
        /// </summary>
        private bool inButtonArea(float x, float y, float width, float height, MouseEventArgs e)
        {
            if (visible)
            {
                //kolla om den är tryckt på
                int left = (int)(this.windowX - actualWidth * (int)halign * 0.5 + x);
                int top = (int)(this.windowY - actualHeight * (int)valign * 0.5 + y);
                if (left - 1 <= e.X && e.X <= left - 1 + width
                    && top - 1 <= e.Y && e.Y <= top - 1 + height)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances the fold animation by elapsed milliseconds times textHideShowSpeed, then draws
        /// the quad if the box is visible.
        /// </summary>
        public void draw()
        {
            if (rot > 0)
            {
                double nextRot = rot + Belvovan.MsSinceLastUpdate * Properties.Settings.Default.textHideShowSpeed;
                // Once the hiding angle would reach PI/2, where cos is 0, the box is hidden
                // instead.
                if (nextRot < Math.PI / 2)
                {
                    rot = nextRot;
                }
                else
                {
                    // Back at rest once hidden, so show() or animateShow can bring it back.
                    rot = 0;
                    hide();
                }

            }
            else if (rot < 0)
            {
                double nextRot = rot - Belvovan.MsSinceLastUpdate * Properties.Settings.Default.textHideShowSpeed;
                // Showing runs from -1.5*PI, where cos is 0, to -2*PI, where cos is 1, so the box
                // grows to full size and then rests at 0.
                if (nextRot > -Math.PI * 2)
                {
                    rot = nextRot;
                }
                else
                {
                    rot = 0;
                }
            }

            if (visible)
            {
                baseTop = 0;
                baseLeft = 0;

                // baseTop is how far the quad reaches above the anchor. Top alignment leaves it at
                // 0, so the box hangs below the anchor.
                if (valign == VAlign.Bottom)
                {
                    baseTop = actualHeight * Belvovan.PixelMappingScale;
                }
                else if (valign == VAlign.Middle)
                {
                    baseTop = actualHeight * Belvovan.PixelMappingScale / 2.0;
                }
                if (halign == HAlign.Center)
                {
                    baseLeft = actualWidth * Belvovan.PixelMappingScale / 2.0;
                }
                else if (halign == HAlign.Right)
                {
                    baseLeft = actualWidth * Belvovan.PixelMappingScale;
                }

                // Whatever the alignment leaves of the full size lies on the other side of the
                // anchor.
                baseRight = actualWidth * Belvovan.PixelMappingScale - baseLeft;
                baseBottom = actualHeight * Belvovan.PixelMappingScale - baseTop;

                // Scaling all four distances by cos(rot) shrinks or grows the quad toward its
                // anchor point.
                double cos = Math.Cos(rot); baseLeft *= cos; baseRight *= cos; baseTop *= cos; baseBottom *= cos;

                // These ratios pick only the painted part of the larger bitmap as the texture.
                float pixelTextureConvertX = (float)actualWidth / pixelWidth;
                float pixelTextureConvertY = (float)actualHeight / pixelHeight;

                Gl.glEnable(Gl.GL_TEXTURE_2D);
                BelvovanUtil.applyImage(bitmap);

                Gl.glBegin(Gl.GL_QUADS);
                Gl.glNormal3f(-1.0f, .0f, .0f);
                // The corners go top-left, bottom-left, bottom-right, top-right on the plane at x.
                // y grows upward and z grows to the right.
                Gl.glTexCoord2f(0f, 0f); Gl.glVertex3d(this.x, this.y + baseTop, this.z + -baseLeft);
                Gl.glTexCoord2f(0f, pixelTextureConvertY); Gl.glVertex3d(this.x, this.y - baseBottom, this.z + -baseLeft);
                Gl.glTexCoord2f(pixelTextureConvertX, pixelTextureConvertY); Gl.glVertex3d(this.x, this.y - baseBottom, this.z + baseRight);
                Gl.glTexCoord2f(pixelTextureConvertX, 0f); Gl.glVertex3d(this.x, this.y + baseTop, this.z + baseRight);
                Gl.glEnd();

                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
        }

        /// <summary>
        /// Clears every text field and the link layout. yLink must return to null so that a box
        /// without link text treats its whole area as the link.
        /// </summary>
        public void clearData()
        {
            title = null;
            message = null;
            url = null;
            urlText = null;
            yLink = null;
            hLink = 0;
        }

        /// <summary>
        /// Keeps urlText only when url is non-empty, so link text without a url is never drawn.
        /// </summary>
        public void setData(string title, string message, string url, string urlText)
        {
            clearData();
            this.title = title;
            this.message = message;
            this.url = url;
            if (url != null && url != "")
            {
                this.urlText = urlText;
            }
            generate();
        }

        public void show()
        {
            visible = true;
        }

        public void hide()
        {
            visible = false;
        }

        /// <summary>
        /// Starts a hide only from rest on a visible box. The small positive angle sends draw into
        /// the hiding branch.
        /// </summary>
        public void animateHide()
        {
            if (visible && rot == 0)
            {
                rot = 0.01;
            }
        }

        /// <summary>
        /// Makes the box visible at once but with zero size, since cos(-1.5*PI) is 0, so draw grows
        /// it in.
        /// </summary>
        public void animateShow()
        {
            if (!visible)
            {
                show();
                rot = -Math.PI * 1.5;
            }
        }

        public bool Visible
        {
            get { return visible; }
        }

        /// <summary>
        /// Updates the window anchor used by the hit tests and repaints the bitmap. The world x, y
        /// and z stay as they are until doSizeChange runs.
        /// </summary>
        public void setPosition(double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            generate();
        }

        public double Width
        {
            get { return actualWidth; }
        }

        public double Height
        {
            get { return actualHeight; }
        }

        public VAlign Valign
        {
            get { return valign; }
            // Repaints the bitmap after an alignment change; draw and the hit tests read the new
            // value directly.
            set { valign = value; generate(); }
        }
        public HAlign Halign
        {
            get { return halign; }
            set { halign = value; generate(); }
        }

        /// <summary>
        /// Returns a new two-element array of window x and y, so changes to it do not move the box.
        /// </summary>
        public double[] getPosition()
        {
            double[] pos = new double[2];
            pos[0] = this.windowX;
            pos[1] = this.windowY;
            return pos;
        }

        /// <summary>
        /// inButtonArea multiplies by the integer value of these members, so their order sets each
        /// offset: 0, a half or a whole size.
        /// </summary>
        public enum VAlign
        {
            Top, Middle, Bottom
        }
        public enum HAlign
        {
            Left, Center, Right
        }
    }
}
