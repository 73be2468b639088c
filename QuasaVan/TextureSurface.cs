/*
 * Wraps a bitmap so callers can ask whether a pixel is black and read its size.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;

namespace QuasaVan
{
    class TextureSurface
    {
        Bitmap bitmap;

        public TextureSurface(Bitmap bitmap) {
            this.bitmap = bitmap;
        }

        public Boolean getPixel(int x, int y) {
            // True only for a pixel whose red, green and blue are all 0; alpha is ignored.
            if (bitmap.GetPixel(x, y).R == 0)
                if (bitmap.GetPixel(x, y).G == 0)
                    if (bitmap.GetPixel(x, y).B == 0)
                        return true;
            return false;
        }

        public int Width {
            get { return bitmap.Width; }
        }

        public int Height {
            get { return bitmap.Height; }
        }
    }
}
