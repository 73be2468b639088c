/*
 * Draws a bitmap as a textured quad with OpenGL, placed by window-pixel coordinates on a plane at
 * a fixed distance in front of the camera. doInit copies the source into a padded bitmap whose
 * size comes from roundTo2PowerX, and records how much of that texture the real image fills.
 * doSizeChange turns window coordinates into scene coordinates and must run again when the window
 * or camera changes. draw uploads the texture and renders the quad each time it is called, and it
 * also advances a turning animation that narrows the quad to hide it or widens it to show it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Tao.OpenGl;

namespace QuasaVan
{
    public class ImageDrawer
    {
        private double windowX, windowY;

        private System.Drawing.Bitmap image;
        private System.Drawing.Rectangle rect;
        private int pixelWidth;
        private int pixelHeight;
        /// <summary>
        /// x is the depth of the drawing plane, y the image's top edge and z its left edge, all in
        /// scene units computed by doSizeChange.
        /// </summary>
        private double x, y, z;
        private double scaledWidthHalf;
        private double centerz;
        /// <summary>
        /// Zero means at rest; positive values animate hiding, from just above 0 up to PI/2;
        /// negative values animate showing, from -3PI/2 down to -2PI.
        /// </summary>
        private double rot = 0;
        private double cosRot;
        /// <summary>
        /// Fraction of the padded texture covered by the real image, used as the far texture
        /// coordinates so the padding is never drawn.
        /// </summary>
        private float texPartX, texPartY;

        private bool visible = true;

        /// <summary>
        /// The unpadded source image; Width and Height report its size, not the padded size.
        /// </summary>
        private System.Drawing.Image inBitmap;

        /// <summary>
        /// If the file is missing, a blank 1x1 image stands in for it.
        /// </summary>
        public ImageDrawer(string file, double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;

            try
            {
                inBitmap = System.Drawing.Bitmap.FromFile(file);
                doInit();
            }
            catch (System.IO.FileNotFoundException e)
            {
                inBitmap = new System.Drawing.Bitmap(1, 1);
                doInit();
            }
        }

        public ImageDrawer(System.Drawing.Bitmap inBitmap, double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            this.inBitmap = inBitmap;

            doInit();
        }

        public ImageDrawer(System.Drawing.Image inBitmap, double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            this.inBitmap = inBitmap;

            doInit();
        }

        /// <summary>
        /// Must run before any drawing. It builds the padded copy, sets up the texture rectangle,
        /// computes the placement and draws once right away.
        /// </summary>
        private void doInit()
        {
            pixelWidth = BelvovanUtil.roundTo2PowerX(inBitmap.Width);
            pixelHeight = BelvovanUtil.roundTo2PowerX(inBitmap.Height);
            // If a 100 x 50 image is padded to 128 x 64, texPartX = 0.78125 and texPartY =
            // 0.78125.
            texPartX = (float)inBitmap.Width / pixelWidth;
            texPartY = (float)inBitmap.Height / pixelHeight;

            // The source is drawn at the top-left of the larger bitmap, which matches texture
            // coordinates running from 0 up to texPart.
            image = new System.Drawing.Bitmap(pixelWidth, pixelHeight);
            System.Drawing.Graphics tempGraphics = System.Drawing.Graphics.FromImage(image);
            tempGraphics.DrawImage(inBitmap, 0, 0, inBitmap.Width, inBitmap.Height);
            tempGraphics.Dispose();

            rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);

            doSizeChange();
            draw();
        }

        public void doSizeChangeAndMove(double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            doSizeChange();
        }

        public void doSizeChange()
        {
            // Places the drawing plane defaultPlaneDistance closer to the origin than the camera,
            // on the camera's side of it.
            this.x = (Math.Sign(Belvovan.CameraPosition[0]) *
                (System.Math.Abs(Belvovan.CameraPosition[0]) - QuasaVan.Properties.Settings.Default.defaultPlaneDistance));
            // Window y grows downward while scene y grows upward: windowY = 0 gives CanvasHeight /
            // 2, the middle of the window gives 0 and the bottom gives -CanvasHeight / 2.
            this.y = -Belvovan.CanvasHeight * ((windowY) / Belvovan.WindowHeight - 0.5);
            this.z = Belvovan.CanvasWidth * ((windowX) / Belvovan.WindowWidth - 0.5);
            this.scaledWidthHalf = inBitmap.Width*Belvovan.PixelMappingScale / 2;
            // The quad is scaled around this centre line, so the turning animation narrows it
            // toward its middle.
            this.centerz = z + scaledWidthHalf;
        }

        public void draw()
        {
            // Animate rotation of image
            if (rot > 0)
            {
                // The hide animation moves forward in proportion to the time since the last frame;
                // once it would pass PI/2, where the cosine is 0 and the quad is edge-on, the
                // image is hidden.
                double cRot = rot + Belvovan.MsSinceLastUpdate * QuasaVan.Properties.Settings.Default.imageHideShowSpeed;
                if (cRot < Math.PI / 2)
                {
                    rot = cRot;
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
                double cRot = rot - Belvovan.MsSinceLastUpdate * QuasaVan.Properties.Settings.Default.imageHideShowSpeed;
                // The show animation runs from -3PI/2 (cosine 0, edge-on) to -2PI (cosine 1, full
                // width), so the quad widens from a line back to full size.
                if (cRot > -2 * Math.PI)
                {
                    rot = cRot;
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
                    cosRot = Math.Cos(rot);
                    // The whole padded bitmap is uploaded again on every draw; Format32bppArgb
                    // stores its bytes as blue, green, red, alpha, which is why GL_BGRA is passed.
                    BitmapData bitmapdata = image.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
                    Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                    Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
                    Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, 4, image.Width, image.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bitmapdata.Scan0);
                    image.UnlockBits(bitmapdata);
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glBegin(Gl.GL_QUADS);
                    // Blitt images
                    Gl.glTexCoord2f(0.0f, texPartY);
                    // The z extent is centerz plus or minus cosRot times half the scaled width; at
                    // rot = PI/3 the quad is half as wide.
                    Gl.glVertex3d(x, y - inBitmap.Height * Belvovan.PixelMappingScale, centerz - cosRot * scaledWidthHalf);
                    Gl.glTexCoord2f(texPartX, texPartY);
                    Gl.glVertex3d(x, y - inBitmap.Height * Belvovan.PixelMappingScale, centerz + cosRot * scaledWidthHalf);
                    Gl.glTexCoord2f(texPartX, 0.0f);
                    Gl.glVertex3d(x, y, centerz + cosRot * scaledWidthHalf);
                    Gl.glTexCoord2f(0.0f, 0.0f);
                    Gl.glVertex3d(x, y, centerz - cosRot * scaledWidthHalf);
            
                    Gl.glEnd();
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                }
                catch (Exception e)
                {
                }
            }
        }

        public void show() {
            visible = true;
        }

        public void hide() {
            visible = false;
        }

        public bool Visible {
            get { return visible; }
        }

        public float Width
        {
            get
            {
                return inBitmap.Width;
            }
        }
        public float Height
        {
            get
            {
                return inBitmap.Height;
            }
        }

        /// <summary>
        /// Starts hiding only from a visible image at rest; setting rot just above zero is enough
        /// for draw to take over the animation.
        /// </summary>
        public void animateHide()
        {
            if (visible && (rot == 0)) {
                rot = .01;
            }
        }

        public void animateShow()
        {
            if (!visible)
            {
                show();
                // Shows the image at once but edge-on, so draw can widen it toward -2PI.
                rot = -3 * Math.PI / 2;
            }
        }
    }
}
