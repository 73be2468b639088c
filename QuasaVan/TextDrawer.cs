/*
 * Renders one string into a bitmap and draws it as a textured quad in the OpenGL scene. The quad
 * is either anchored to window coordinates on a plane in front of the camera or placed at a free
 * 3D point. generateText measures the string, optionally widens it for a rounded background, and
 * paints it. generateXYZ sets the world position for window mode and the world-units-per-pixel
 * scale in both modes. draw runs a fold animation, rotates the quad's corners by rotateAngle in
 * the y-z plane and emits them. The text, colour, font size and background setters repaint the
 * bitmap, while position, alignment and rotation take effect at the next draw.
 */
using System;

using Tao.OpenGl;

using System.Drawing;

namespace QuasaVan
{
    /// <summary>
    /// Handles drawing of 2D text that is in the same virtual 3D space as the images.
    /// Separates the positioning (VAlign, HAlign and WindowX-Y) to the text size.
    /// </summary>
    public class TextDrawer
    {
        /// <summary>
        /// World position of the anchor. In window mode it is derived from windowX and windowY. In
        /// 3D mode it is given directly.
        /// </summary>
        private double x;
        private double y;
        private double z;

        private string text;
        private float fontSize;
        private string fontName;
        private VAlign valign;
        private HAlign halign;
        private double rotateAngle;
        private Color color;
        private double windowX;
        private double windowY;
        private int pixelWidth;
        private int pixelHeight;
        private double textWidth;
        private double textHeight;
        /// <summary>
        /// World units per text pixel, which turns textWidth and textHeight into quad sizes in
        /// draw.
        /// </summary>
        private double scale;
        /// <summary>
        /// Fixed by the constructor used. It decides which setPosition overload has an effect and
        /// what getPosition returns.
        /// </summary>
        private bool isXY;

        /// <summary>
        /// Same animation angle as the message box: 0 at rest, positive while hiding toward PI/2,
        /// and negative from -1.5*PI to -2*PI while showing.
        /// </summary>
        private double rot;

        private bool background;


        private double baseLeft;
        private double baseRight;
        private double baseTop;
        private double baseBottom;

        private Bitmap bitmap;
        private Graphics g;
        private Font fnt;
        private SizeF sz;

        private bool visible = true;

        /// <summary>
        /// Creates a window draw text in the window space.
        /// </summary>
        /// <param name="text">Text to draw.</param>
        /// <param name="fontsize">Font size.</param>
        /// <param name="fontName">Name of the fonts Courier New, Times New Roman, Verdana, Trebuchet MS, Arial, Georgia, Comic Sans MS, Impact</param>
        /// <param name="rotateAngle">There's a angle that does not rotate with virtual the space.</param>
        public TextDrawer(string text, float fontsize, string fontName, VAlign valign, HAlign halign, double rotateAngle, Color color, double windowX, double windowY)
        {
            // Window mode: the anchor is given in window pixels and the world position follows
            // from the camera and canvas.
            this.isXY = true;

            this.text = text;
            this.fontSize = fontsize;
            this.fontName = fontName;
            this.valign = valign;
            this.halign = halign;
            this.rotateAngle = rotateAngle;
            this.color = color;

            this.windowX = windowX;
            this.windowY = windowY;

            generateText();
        }

        /// <summary>
        /// Creates a textw drawer in the same virtual 3d space as the images.
        /// </summary>
        /// <param name="text">Text to draw.</param>
        /// <param name="fontsize">Font size.</param>
        /// <param name="fontName">Name of the fonts Courier New, Times New Roman, Verdana, Trebuchet MS, Arial, Georgia, Comic Sans MS, Impact</param>
        /// <param name="rotateAngle">There's a angle that does not rotate with virtual the space.</param>
        /// <param name="x">3d-position.</param>
        /// <param name="y">3d-position.</param>
        /// <param name="z">3d-position.</param>
        public TextDrawer(string text, float fontsize, string fontName, VAlign valign, HAlign halign, double rotateAngle, Color color, double x, double y, double z)
        {
            // 3D mode: x, y and z are fixed by the caller, and only the scale depends on the
            // camera.
            this.isXY = false;

            this.text = text;
            this.fontSize = fontsize;
            this.fontName = fontName;
            this.valign = valign;
            this.halign = halign;
            this.rotateAngle = rotateAngle;
            this.color = color;

            this.x = x;
            this.y = y;
            this.z = z;

            generateText();
        }

        /// <summary>
        /// Creates a text drawer in the same virtual 3d space as the images, placed later with
        /// setPosition(x, y, z).
        /// </summary>
        public TextDrawer(string text, float fontsize, string fontName, VAlign valign, HAlign halign, double rotateAngle, Color color)
            : this(text, fontsize, fontName, valign, halign, rotateAngle, color, 0, 0, 0)
        {
        }

        private void generateText()
        {
            generateXYZ();
            // The old font is released before a new one is built on each regeneration.
            if (fnt != null) fnt.Dispose();
            fnt = new Font(fontName, fontSize);
            g = Graphics.FromHwnd(IntPtr.Zero); //Just a stub
            sz = g.MeasureString(text, fnt);
            g.Dispose();
            this.textWidth = sz.Width;
            this.textHeight = sz.Height;

            // A background widens the box by half the text height, and the text is later drawn a
            // quarter height in. For example, height 20 adds 10 pixels of width with a 5-pixel
            // margin on each side.
            if (background)
            {
                this.textWidth += sz.Height * 0.5;
            }

            this.pixelWidth = BelvovanUtil.roundTo2PowerX(this.textWidth);
            this.pixelHeight = BelvovanUtil.roundTo2PowerX(this.textHeight);

            try
            {
                // The previous bitmap is released before the new one replaces it.
                if (bitmap != null) bitmap.Dispose();
                bitmap = new Bitmap(pixelWidth, pixelHeight);
                g = Graphics.FromImage(bitmap);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                if (background)
                {
                    // The frame covers the widened box and is drawn before the text so the text
                    // lands on top of it.
                    PointF[] points = BelvovanUtil.makeFrame(0, 0, (float)textWidth - 1, (float)textHeight - 1, 10);
                    SolidBrush backgroundSolidBrush = new SolidBrush(Properties.Settings.Default.textBackgroundColor);
                    g.FillPolygon(backgroundSolidBrush, points);
                    backgroundSolidBrush.Dispose();
                    using (SolidBrush textBrush = new SolidBrush(this.color))
                        g.DrawString(text, fnt, textBrush, sz.Height * 0.25f, 0f);
                }
                else
                {
                    using (SolidBrush textBrush = new SolidBrush(color))
                        g.DrawString(text, fnt, textBrush, 0f, 0f);
                }
                g.Dispose();
            }
            catch (Exception)
            {
            }
        }

        private void generateXYZ()
        {
            if (isXY)
            {
                // Window mode uses the same mapping as the message box: a plane
                // defaultPlaneDistance inside the camera, with window y flipped onto y and window
                // x mapped onto z.
                this.x = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - Properties.Settings.Default.defaultPlaneDistance);
                this.y = -Belvovan.CanvasHeight * (windowY / Belvovan.WindowHeight - .5);
                this.z = Belvovan.CanvasWidth * (windowX / Belvovan.WindowWidth - .5);
                scale = Belvovan.PixelMappingScale;
            }
            else
            {
                // The visible world height at the text's distance from the camera along x is
                // 2*d*tan(lens/2), with the lens angle in degrees. Dividing by WindowHeight makes
                // one text pixel cover about one screen pixel. For example, d = 10, a 90-degree
                // angle and a window height of 800 give 20 / 800 = 0.025.
                double height = Math.Abs(Belvovan.CameraPosition[0] - this.x) * 2 * Math.Tan(Belvovan.CameraLensAngle * Math.PI / 360.0);
                scale = height / Belvovan.WindowHeight;
            }
        }

        /// <summary>
        /// Advances the fold animation, then builds the quad from the alignment, the scale, the
        /// fold factor and rotateAngle.
        /// </summary>
        public void draw()
        {
            if (rot > 0)
            {
                double nextRot = rot + Belvovan.MsSinceLastUpdate * Properties.Settings.Default.textHideShowSpeed;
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

                if (valign == VAlign.Bottom)
                {
                    baseTop = textHeight * scale;
                }
                else if (valign == VAlign.Middle)
                {
                    baseTop = textHeight * scale / 2.0;
                }
                if (halign == HAlign.Center)
                {
                    baseLeft = textWidth * scale / 2.0;
                }
                else if (halign == HAlign.Right)
                {
                    baseLeft = textWidth * scale;
                }

                baseRight = textWidth * scale - baseLeft;
                baseBottom = textHeight * scale - baseTop;

                // cos(rot) shrinks or grows all four distances toward the anchor for the fold
                // animation.
                double cos = Math.Cos(rot); baseLeft *= cos; baseRight *= cos; baseTop *= cos; baseBottom *= cos;

                // Each corner is rotated about the anchor, with element 0 added to y and element 1
                // added to z. At rotateAngle 0, tl becomes (baseTop, -baseLeft) and br becomes
                // (-baseBottom, baseRight), the same unrotated box as the message box.
                double sin = Math.Sin(rotateAngle);
                double cosAngle = Math.Cos(rotateAngle);
                double[] tl = { -baseLeft * sin + baseTop * cosAngle, -baseLeft * cosAngle - baseTop * sin };
                double[] tr = { baseRight * sin + baseTop * cosAngle, baseRight * cosAngle - baseTop * sin };
                double[] bl = { -baseBottom * cosAngle - baseLeft * sin, baseBottom * sin - baseLeft * cosAngle };
                double[] br = { baseRight * sin - baseBottom * cosAngle, baseRight * cosAngle + baseBottom * sin };

                // Texture coordinates cover only the painted part of the larger bitmap.
                float pixelTextureConvertX = (float)textWidth / pixelWidth;
                float pixelTextureConvertY = (float)textHeight / pixelHeight;

                Gl.glEnable(Gl.GL_TEXTURE_2D);
                BelvovanUtil.applyImage(bitmap);

                Gl.glBegin(Gl.GL_QUADS);
                Gl.glNormal3f(-1.0f, .0f, .0f);
                Gl.glTexCoord2f(0f, 0f); Gl.glVertex3d(this.x, this.y + tl[0], this.z + tl[1]);
                Gl.glTexCoord2f(0f, pixelTextureConvertY); Gl.glVertex3d(this.x, this.y + bl[0], this.z + bl[1]);
                Gl.glTexCoord2f(pixelTextureConvertX, pixelTextureConvertY); Gl.glVertex3d(this.x, this.y + br[0], this.z + br[1]);
                Gl.glTexCoord2f(pixelTextureConvertX, 0f); Gl.glVertex3d(this.x, this.y + tr[0], this.z + tr[1]);
                Gl.glEnd();

                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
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
        /// Starts a hide only from rest on visible text. The small positive angle puts draw into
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
        /// Makes the text visible at zero size, since cos(-1.5*PI) is 0, so draw grows it in.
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
            set { if (value) show(); else hide(); }
        }

        /// <summary>
        /// Works only in window mode and returns false otherwise. x depends only on the camera, so
        /// y and z are all that change.
        /// </summary>
        public bool setPosition(double windowX, double windowY)
        {
            if (isXY)
            {
                this.windowX = windowX;
                this.windowY = windowY;
                this.y = -Belvovan.CanvasHeight * (windowY / Belvovan.WindowHeight - .5);
                this.z = Belvovan.CanvasWidth * (windowX / Belvovan.WindowWidth - .5);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works only in 3D mode. The scale depends only on the distance along x, so it is
        /// recomputed only when x changes.
        /// </summary>
        public bool setPosition(double x, double y, double z)
        {
            if (!isXY)
            {
                this.y = y;
                this.z = z;
                if (this.x != x)
                {
                    this.x = x;
                    generateXYZ();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing is regenerated; draw reads the new angle on its next call.
        /// </summary>
        public double Rotation
        {
            get { return rotateAngle; }
            set { this.rotateAngle = value; }
        }
        public Color Color
        {
            get { return color; }
            set { this.color = value; generateText(); }
        }
        public string Text
        {
            get { return text; }
            set { this.text = value; generateText(); }
        }
        public float FontSize
        {
            get { return fontSize; }
            set
            {
                // Zero and negative sizes are ignored, and the old size and bitmap stay.
                if (value > 0)
                {
                    this.fontSize = value;
                    generateText();
                }
            }
        }
        public double TextWidth
        {
            get { return this.textWidth; }
        }
        public double TextHeight
        {
            get { return this.textHeight; }
        }
        public VAlign Valign
        {
            get { return valign; }
            // Alignment is applied in draw, so the bitmap is not repainted.
            set { valign = value; }
        }
        public HAlign Halign
        {
            get { return halign; }
            set { halign = value; }
        }

        public bool Background
        {
            get { return background; }
            set { background = value; generateText(); }
        }

        /// <summary>
        /// Returns two window coordinates in window mode, or three world coordinates in 3D mode, in
        /// a new array.
        /// </summary>
        public double[] getPosition()
        {
            if (isXY)
            {
                double[] pos = new double[2];
                pos[0] = this.windowX;
                pos[1] = this.windowY;
                return pos;
            }
            else
            {
                double[] pos = new double[3];
                pos[0] = this.x;
                pos[1] = this.y;
                pos[2] = this.z;
                return pos;
            }
        }

        public bool IsXY
        {
            get { return isXY; }
        }

        /// <summary>
        /// In 3D mode the two-argument setPosition returns false and changes nothing, so only the
        /// scale is refreshed.
        /// </summary>
        public void doSizeChangeAndMove(double x, double y)
        {
            setPosition(x, y);
            generateXYZ();
        }
        /// <summary>
        /// Recomputes the world position in window mode, or the scale in 3D mode, after the camera
        /// or window has changed.
        /// </summary>
        public void doSizeChange()
        {
            generateXYZ();
        }
        /// <summary>
        /// Only the equality tests in draw read these members, so the alignment rules live there.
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
