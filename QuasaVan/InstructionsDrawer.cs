/*
 * Shows a picture as a full-window textured quad in the 3D scene, and animates opening and closing
 * by narrowing or widening that quad. Each constructor, draw and doSizeChange go through
 * generateImage. It first advances the rot animation by the time since the last update. Then, if
 * visible, it redraws the picture and a close button into a fresh bitmap, uploads it to the
 * currently bound 2D texture and draws the quad just in front of the camera. show, hide,
 * animateHide and animateShow only set visible and rot, and take effect on the next generateImage
 * call.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Tao.OpenGl;
using QuasaVan.Properties;

namespace QuasaVan
{
    /// <summary>
    /// Used to draw the instructions bitmap.
    /// </summary>
    public class InstructionsDrawer
    {
        /// <summary>
        /// Texture size from BelvovanUtil.roundTo2PowerX, recomputed on every draw.
        /// </summary>
        int pixelWidth, pixelHeight;
        bool visible = true;
        /// <summary>
        /// Animation angle. It is 0 at rest, positive while closing toward π/2 and negative while
        /// opening toward -2π; the quad's width is scaled by cos(rot).
        /// </summary>
        double rot = 0;
        /// <summary>
        /// Size in window pixels of the picture region, which is centred in the window.
        /// </summary>
        double pictureWidth;
        double pictureHeight;

        Image bitmap;

        public InstructionsDrawer(string file, double pictureWidth, double pictureHeight)
        {
            this.pictureWidth = pictureWidth;
            this.pictureHeight = pictureHeight;
            this.bitmap = Image.FromFile(file);
            generateImage();
        }

        public InstructionsDrawer(Bitmap bitmap, double pictureWidth, double pictureHeight)
        {
            this.pictureWidth = pictureWidth;
            this.pictureHeight = pictureHeight;
            this.bitmap = bitmap;
            generateImage();
        }

        public void draw()
        {
            generateImage();
        }

        private void generateImage()
        {
            if (rot > 0)
            {
                // Growth is scaled by elapsed milliseconds, so speed does not depend on frame
                // rate. With speed 0.005 and 16 ms frames, rot gains 0.08 per frame and reaches
                // π/2 in about 20 frames.
                double newRot = rot + Belvovan.MsSinceLastUpdate * Settings.Default.imageHideShowSpeed;
                if (newRot < Math.PI/2)
                {
                    rot = newRot;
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
                // Opening: cos(rot) grows toward 1 as rot falls toward -2π, where it snaps back to
                // 0.
                double newRot = rot - Belvovan.MsSinceLastUpdate * Settings.Default.imageHideShowSpeed;
                if (newRot > -2 * Math.PI)
                {
                    rot = newRot;
                }
                else
                {
                    rot = 0;
                }
            }

            if (visible)
            {
                try
                {
                    pixelWidth = BelvovanUtil.roundTo2PowerX(bitmap.Width);
                    pixelHeight = BelvovanUtil.roundTo2PowerX(bitmap.Height);

                    // The picture sits at the top-left of the larger bitmap.
                    Bitmap temp = new Bitmap(pixelWidth, pixelHeight);
                    Graphics g = Graphics.FromImage(temp);
                        g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                        // The close button is drawn at a fixed pixel position on the picture, so
                        // click handling must use the same coordinates.
                        // Each read of the resource makes a new bitmap, so it is read once and let go.
                        Bitmap closeButton = Resources.closeButton;
                        g.DrawImage(closeButton, 865, 14, closeButton.Width, closeButton.Height);
                        closeButton.Dispose();
                        g.Dispose();
                    Rectangle rec = new Rectangle(0, 0, temp.Width, temp.Height);
                    // A 32bpp ARGB bitmap stores bytes as B, G, R, A in memory, hence GL_BGRA_EXT
                    // at upload.
                    System.Drawing.Imaging.BitmapData bitmapdata = temp.LockBits(rec, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // Texture coordinates run outside 0..1, so clamping stops the picture from
                    // tiling.
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
                    Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
                    Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, 4, temp.Width, temp.Height, 0, Gl.GL_BGRA_EXT, Gl.GL_UNSIGNED_BYTE, bitmapdata.Scan0);
                    temp.UnlockBits(bitmapdata);
                    temp.Dispose();

                    // The plane sits defaultPlaneDistance - 1 units in front of the camera along
                    // x, on the camera's side of the origin.
                    double dist = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - (Settings.Default.defaultPlaneDistance - 1));
                    // Dividing the lens angle in degrees by 360 and multiplying by π gives the
                    // half-angle in radians, so the quad exactly fills the view's height at that
                    // plane.
                    double visibleHeight = 2 * Math.Abs(Belvovan.CameraPosition[0] - dist) * Math.Tan(Belvovan.CameraLensAngle * Math.PI / 360);
                    double visibleWidth = visibleHeight * Belvovan.WindowWidth / Belvovan.WindowHeight;
                    double pixelScale = visibleHeight / Belvovan.WindowHeight;
                    double topY = visibleHeight * 0.5, leftZ = -visibleWidth * 0.5;
                    double halfWidth = Belvovan.WindowWidth * pixelScale / 2;
                    // halfWidth equals visibleWidth / 2, so centerZ is 0.
                    double centerZ = leftZ + halfWidth;

                    double cosRot = Math.Cos(rot);

                    // One texel per window pixel, with the picture centred. For a window 1000
                    // wide, a picture 800 wide and pixelWidth 1024: left ≈ 0.098 and right ≈
                    // 0.879, so u = 0 falls at window x = 100 and the picture spans x 100 to 900.
                    float left = (float)((Belvovan.WindowWidth - pictureWidth) / (2 * pixelWidth));
                    float bottom = (float)((Belvovan.WindowHeight - pictureHeight) / (2 * pixelHeight));

                    float right = (float)((Belvovan.WindowWidth + pictureWidth) / (2 * pixelWidth));
                    float top = (float)((Belvovan.WindowHeight + pictureHeight) / (2 * pixelHeight));

                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glBegin(Gl.GL_QUADS);
                        // The lower edge gets the larger v, because the locked bitmap's first row
                        // is the picture's top.
                        Gl.glTexCoord2f(-left, top);
                        Gl.glVertex3d(dist, topY - Belvovan.WindowHeight * pixelScale, centerZ - cosRot * halfWidth);
                        Gl.glTexCoord2f(right, top);
                        Gl.glVertex3d(dist, topY - Belvovan.WindowHeight * pixelScale, centerZ + cosRot * halfWidth);
                        Gl.glTexCoord2f(right, -bottom);
                        Gl.glVertex3d(dist, topY, centerZ + cosRot * halfWidth);
                        Gl.glTexCoord2f(-left, -bottom);
                        Gl.glVertex3d(dist, topY, centerZ - cosRot * halfWidth);
                    Gl.glEnd();
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                }
                catch
                {
                }
            }
        }

        public void doSizeChange()
        {
	        generateImage();
        }

        public void show()
        {
            visible = true;
        }

        public void hide()
        {
            visible = false;
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
        }

        public void animateHide()
        {
            // Starts closing only from rest, so repeated calls do not restart the animation.
            if (visible && rot == 0)
            {
                rot = 0.01;
            }
        }

        public void animateShow()
        {
            if (!visible)
            {
                show();
                // show() first makes generateImage draw during the opening; a negative rot selects
                // its opening branch.
                rot = -3 * MathHelper.PiOver2;
            }
        }
    }
}
