/*
 * Static helpers for the globe program: decoding entities and wrapping text to a font and width,
 * opening a browser on a worker thread, asking the data provider for an address and an optional
 * message, and the angle, color, vector and sphere math used with OpenGL. Most methods are pure
 * functions that return new arrays. The exceptions read Settings.Default, draw into the current GL
 * context, or upload pixels to whichever 2D texture is bound. truncateAndFilter runs urlDecode
 * before wrapping. The short rotate, translate and xyzAfterEarthSpin overloads pass on to the
 * full-argument versions. The two drawing methods use the shared static quadric, which has to be
 * created before they run.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Net;
using QuasaVan.Properties;
using System.Xml;
using System.IO;

namespace QuasaVan
{
    // Util, mainly math
    class BelvovanUtil
    {
        // General static variables
        public static Glu.GLUquadric quadric;
        /// <summary>
        /// A NumberFormatInfo built with new has culture-independent settings with '.' as the
        /// decimal separator, so numbers parsed through it read the same under any user culture.
        /// </summary>
        public static NumberFormatInfo numberFormatInfo = new NumberFormatInfo();

        /// <summary>
        /// Only these five XML entities are replaced, and "&amp;amp;" goes last, so "&amp;amp;lt;"
        /// becomes "&amp;lt;" and is not decoded twice.
        /// </summary>
        private static string[,] decodeLookUp = 
            { { "&apos;", "'" }, { "&quot;", "\"" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&amp;", "&" } };
        /// <summary>
        /// With removeLineBreaks on, carriage returns vanish and each newline becomes a space, so
        /// "a\r\nb" becomes "a b".
        /// </summary>
        private static string[,] decodeLineBreakLookUp = { { "\r", "" }, { "\n", " " } };

        /// <summary>
        /// Applies the line-break table first when asked, then the entity table, each by plain
        /// Replace in table order; text must not be null, since Replace is called on it.
        /// </summary>
        public static string urlDecode(string text, bool removeLineBreaks)
        {
            if (removeLineBreaks)
            {
                // Length of a two-dimensional array counts every cell, so dividing by two gives
                // the number of pairs.
                for (int i = 0; i < decodeLineBreakLookUp.Length / 2; i++)
                {
                    text = text.Replace(decodeLineBreakLookUp[i, 0], decodeLineBreakLookUp[i, 1]);
                }
            }
            for (int i = 0; i < decodeLookUp.Length / 2; i++)
            {
                text = text.Replace(decodeLookUp[i, 0], decodeLookUp[i, 1]);
            }
            return text;
        }

        /// <summary>
        /// Splits text into at most rows lines, each measuring no wider than width in fnt, joined
        /// by "\r\n", after decoding entities. Zero rows gives an empty string. A negative rows
        /// never reaches zero, so the loop then runs until the text is used up. Null text comes
        /// back as null.
        /// </summary>
        public static String truncateAndFilter(String text, Font fnt, float width, int rows,
            bool removeLineBreaks)
        {
            // The Graphics for the desktop handle is used only to measure strings, and the using
            // block disposes it on both branches.
            using (Graphics gr = Graphics.FromHwnd(IntPtr.Zero))
            if (text != null)
            {
                String s = "";
                String row_s = "";

                text = urlDecode(text, removeLineBreaks);
                for (; rows != 0 && text.Length > 0; rows--) // fetch one textrow at a time
                {
                    // The first "\r" or "\n", or -1 when there is neither: the row is then the
                    // whole rest of the text.
                    int firstLineBreak = text.IndexOfAny(new char[] { '\r', '\n' });
                    // Leading breaks are stripped before a row is taken, so blank source lines
                    // never produce empty rows.
                    while (firstLineBreak == 0)
                    { // there was a line break in the first position, ignore it
                        // Skips a "\r\n" pair, or a lone "\r" or "\n".
                        text = text.Substring(text.StartsWith("\r\n") ? 2 : 1);
                        firstLineBreak = text.IndexOfAny(new char[] { '\r', '\n' });
                    }
                    if (firstLineBreak > 0)
                    { // found a line break in the text string
                        row_s = text.Substring(0, firstLineBreak);
                    }
                    else
                    {
                        row_s = text;
                    }
                    // cut string so it fits the width
                    float r = width / (gr.MeasureString(row_s, fnt).Width);
                    // Scales the row length by the width ratio each pass. Example: a 100-character
                    // row measuring twice the width keeps 100 * 0.5 - 1 = 49 characters, and a
                    // row always keeps at least one.
                    while (r < 1 && r * row_s.Length > 1)
                    {
                        // remove as many characters as needed, the +1 and -1:s are to ensure that 
                        // at least one character is removed
                        row_s = row_s.Remove(Math.Max((int)(r * row_s.Length) - 1, 1));
                        // After a cut, if a space lies within the last nine characters, the
                        // partial word after it is dropped too. A space at position 0 is kept so
                        // the row never becomes empty.
                        int spacePos = row_s.LastIndexOf(' ');
                        if (spacePos > row_s.Length - 10 && spacePos > 0)
                        {
                            // use some logic to remove last word if its just started anyway
                            row_s = row_s.Remove(spacePos);
                        }
                        // The row is measured again because rendered width is not proportional to
                        // character count, so a row may be trimmed several times.
                        r = width / (gr.MeasureString(row_s, fnt).Width);
                    }
                    // row_s is always a prefix of text, so this removes exactly the placed
                    // characters. Trim then drops the space or break where the row ended, so it
                    // does not begin the next row.
                    text = text.Substring(row_s.Length).Trim();
                    // The break goes only between rows while text remains. If rows run out first,
                    // the result does end with "\r\n".
                    if (text == "") {
                        s += row_s;
                    } else {
                        s += row_s + "\r\n";
                    }
                }
                return s;
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// Returns immediately; the browser is launched later on a thread-pool thread.
        /// </summary>
        public static void openWebPage(string url)
        {
            // User may be in fullscreen mode and the browser will be hidden behind the screensaver
            // therefor we use another thread to make sure screensaver exit before the browser opens

            ThreadPool.QueueUserWorkItem(new WaitCallback(openWebPageThread), url);
        }

        /// <summary>
        /// Any exception from Process.Start is swallowed, so the caller never learns whether a
        /// browser opened.
        /// </summary>
        private static void openWebPageThread(object url) // helping thread.
        {
            try
            {
                // Mono on Linux hands a URL to no browser itself; xdg-open does.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + url + "\"");
                else
                    Process.Start((string)url);
            }
            catch (Exception)
            { // someone messed upp the registry. Whatever..
            }
        }

        /// <summary>
        /// Asks the data provider for an address of the given type, sending the user id and
        /// version. It returns the text of the last Url element read after UrlInfo opens. It
        /// returns null in recorded playback, on any exception, or when the server answers
        /// "NotAuthorized". A Message element in the same reply is shown at once through
        /// BelvovanMessageBox with its title, url and urlText attributes.
        /// </summary>
        public static string fetchS3Url(string type)
        {
            XmlTextReader textReader = null;
            string s3Url = null;

            if (!Settings.Default.playRecordedData)
            {
                try
                {
                    // uid, version and type are appended to dataProviderUrl as query parameters.
                    WebRequest request = WebRequest.Create(Settings.Default.dataProviderUrl + "?uid=" + Belvovan.userID + "&version=" + NiceVersionNumber + "&type=" + type);
                    WebResponse response = request.GetResponse();
                    Stream stream = response.GetResponseStream();
                    textReader = new XmlTextReader(stream);
                    // With XmlResolver set to null, the reader does not fetch external DTDs or
                    // entities named in the reply.
                    textReader.XmlResolver = null;

                    while (textReader.Read())
                    {
                        if (textReader.NodeType == XmlNodeType.Element && textReader.LocalName.Equals("UrlInfo"))
                        {
                            // This inner loop reads to the end of the document, so every element
                            // after UrlInfo opens, nested or not, is checked for Url or Message.
                            while (textReader.Read())
                            {
                                if (textReader.NodeType == XmlNodeType.Element)
                                {
                                    if (textReader.LocalName.Equals("Url"))
                                    {
                                        s3Url = textReader.ReadString();
                                        // The sentinel reply is turned into null, so callers treat
                                        // it like a failed fetch.
                                        if (s3Url == "NotAuthorized")
                                        {
                                            s3Url = null;
                                        }
                                    }
                                    if (textReader.LocalName.Equals("Message"))
                                    {
                                        string title = textReader.GetAttribute("title");
                                        string actionURL = textReader.GetAttribute("url");
                                        string actionURLText = textReader.GetAttribute("urlText");
                                        string message = textReader.ReadString();
                                        Belvovan.BelvovanMessageBox.setData(title, message, actionURL, actionURLText);
                                        Belvovan.BelvovanMessageBox.animateShow();
                                    }

                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (XmlException)
                {
                }
                catch (IOException)
                {
                }
                catch (WebException)
                {
                }
                catch (Exception)
                {
                }
                // Every exception is caught above, so a reader that was opened is closed on each
                // path.
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
            return s3Url;
        }

        public static String NiceVersionNumber
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace('.', '-');
            }
        }

        /// <summary>
        /// Null passes through as null; otherwise the double overload does the work.
        /// </summary>
        public static Double? normA0To360(Double? angle)
        {
            if (angle != null) { return normA0To360((Double)angle); }
            else { return null; }
        }
        /// <summary>
        /// Maps any finite angle into [0, 360). A negative angle first gets the smallest whole
        /// number of turns that makes it non-negative: -30 gets 360 added and becomes 330, and -720
        /// gets 720 and becomes 0. The % then folds 360 and above, so 725 becomes 5.
        /// </summary>
        public static Double normA0To360(Double angle)
        {
            if (angle < 0)
            {
                angle += Math.Ceiling(-angle / 360) * 360;
            }
            angle %= 360;
            return angle;
        }

        /// <summary>
        /// Example: 190 becomes -170 and 180 stays 180, so results fall in (-180, 180].
        /// </summary>
        public static Double normAMinus180To180(Double angle)
        {
            angle = BelvovanUtil.normA0To360(angle);
            if (angle > 180)
            {
                angle = angle - 360;
            }
            return angle;
        }

        // construct material color
        public static float[] makeMaterial(Color color, float alpha, float fade)
        {
            // Dividing by 255 maps 255 to 1.
            return makeMaterial(color.R / 255.0f, color.G / 255.0f,
                color.B / 255.0f, alpha, fade);
        }
        /// <summary>
        /// Only the first three entries are read as r, g and b; any further entry is ignored.
        /// </summary>
        public static float[] makeMaterial(float[] color, float alpha, float fade)
        {
            return makeMaterial(color[0], color[1], color[2], alpha, fade);
        }
        /// <summary>
        /// fade scales only the color channels, so fade 0.5 on (1, 0.8, 0.2) gives (0.5, 0.4, 0.1)
        /// while alpha stays as passed.
        /// </summary>
        public static float[] makeMaterial(float r, float g, float b, float alpha, float fade)
        {
            float[] m = new float[4];
            m[0] = r * fade;
            m[1] = g * fade;
            m[2] = b * fade;
            m[3] = alpha;
            return m;
        }
        public static float[] materialsMixer(float[] material1, float[] material2, double factor)
        {
            // The factor is clamped to [0, 1]: 0 returns material1's values, 1 returns
            // material2's, and 0.25 mixes three quarters of material1 with one quarter of
            // material2 per channel. Both arrays need at least four entries.
            float currentFactor = (float)Math.Min(1, Math.Max(factor, 0));
            float[] combinedMaterial = new float[4];
            combinedMaterial[0] = material1[0] * (1 - currentFactor) + material2[0] * currentFactor;
            combinedMaterial[1] = material1[1] * (1 - currentFactor) + material2[1] * currentFactor;
            combinedMaterial[2] = material1[2] * (1 - currentFactor) + material2[2] * currentFactor;
            combinedMaterial[3] = material1[3] * (1 - currentFactor) + material2[3] * currentFactor;
            return combinedMaterial;
        }

        public static double[] rotate(double x, double y, double z, double angle, double ax, double ay, double az)
        {
            return rotate(new double[] { x, y, z }, angle, new double[] { ax, ay, az });
        }

        public static double[] rotate(double[] point, double angle, double ax, double ay, double az)
        {
            return rotate(point, angle, new double[] { ax, ay, az });
        }

        // calculate new position of a point that has been rotated a certain angle around an axis.
        public static double[] rotate(double[] point, double angle, double[] axis)
        {
            // Rodrigues' rotation matrix for angle in degrees about axis, applied to point. The
            // formula holds as a pure rotation only for a unit-length axis. Positive angles follow
            // the right-hand rule: point (1, 0, 0) turned 90 degrees about (0, 0, 1) gives about
            // (0, 1, 0).
            double cosA = Math.Cos(angle * Math.PI / 180);
            double sinA = Math.Sin(angle * Math.PI / 180);
            double xO = (cosA + (1 - cosA) * Math.Pow(axis[0], 2)) * point[0]
                          + ((1 - cosA) * axis[0] * axis[1] - sinA * axis[2]) * point[1]
                          + ((1 - cosA) * axis[0] * axis[2] + sinA * axis[1]) * point[2];
            double yO = ((1 - cosA) * axis[0] * axis[1] + sinA * axis[2]) * point[0]
                          + (cosA + (1 - cosA) * Math.Pow(axis[1], 2)) * point[1]
                          + ((1 - cosA) * axis[1] * axis[2] - sinA * axis[0]) * point[2];
            double zO = ((1 - cosA) * axis[0] * axis[2] - sinA * axis[1]) * point[0]
                          + ((1 - cosA) * axis[1] * axis[2] + sinA * axis[0]) * point[1]
                          + (cosA + (1 - cosA) * Math.Pow(axis[2], 2)) * point[2];
            return new double[] { xO, yO, zO };
        }

        public static double[] translate(double[] point, double tx, double ty, double tz)
        {
            return new double[] { point[0] + tx, point[1] + ty, point[2] + tz };
        }

        /// <summary>
        /// direction is used as given, so distance is counted in multiples of its length.
        /// </summary>
        public static double[] translate(double[] point, double[] direction, double distance)
        {
            return new double[] {
                point[0] + direction[0] * distance, 
                point[1] + direction[1] * distance, 
                point[2] + direction[2] * distance 
            };
        }

        /// <summary>
        /// Negates every component into a new array of the same length, whatever that length is.
        /// </summary>
        public static double[] invert(double[] point)
        {
            double[] inv = new double[point.Length];
            for (int i = 0; i < inv.Length; i++)
            {
                inv[i] = -point[i];
            }
            return inv;
        }

        /// <summary>
        /// Uses the globe's current spin, SpinY as latitude and SpinX as longitude, with no
        /// translation.
        /// </summary>
        public static double[] xyzAfterEarthSpin(double[] xyz)
        {
            double x = xyz[0];
            double y = xyz[1];
            double z = xyz[2];
            double spinLat = Settings.Default.SpinY;
            double spinLong = Settings.Default.SpinX;
            return xyzAfterEarthSpin(x, y, z, spinLat, spinLong, new double[] { 0, 0, 0 });
        }

        /// <summary>
        /// Equivalent to turning the point by spinLong degrees about the y axis, then by spinLat
        /// degrees about the z axis, then adding translate, which needs three entries. Example:
        /// spinLat 0 and spinLong 90 move (1, 0, 0) to (0, 0, -1).
        /// </summary>
        public static double[] xyzAfterEarthSpin(double x, double y, double z,
                                                double spinLat, double spinLong, double[] translate)
        {
            double latRad = spinLat * Math.PI / 180;
            double longRad = spinLong * Math.PI / 180;
            double latCos = Math.Cos(latRad);
            double latSin = Math.Sin(latRad);
            double longCos = Math.Cos(longRad);
            double longSin = Math.Sin(longRad);
            double xAfterEarthSpin;
            double yAfterEarthSpin;
            double zAfterEarthSpin;

            xAfterEarthSpin = x * latCos * longCos
                              - y * latSin
                              + z * latCos * longSin;

            yAfterEarthSpin = x * latSin * longCos
                              + y * latCos
                              + z * latSin * longSin;

            zAfterEarthSpin = -x * longSin
                              + z * longCos;

            xAfterEarthSpin += translate[0];
            yAfterEarthSpin += translate[1];
            zAfterEarthSpin += translate[2];

            return new double[] { xAfterEarthSpin, yAfterEarthSpin, zAfterEarthSpin };
        }

        /// <summary>
        /// Places degrees of latitude and longitude on a sphere of radius
        /// Settings.Default.earthRadius with y as the polar axis. Latitude 0, longitude 0 lies at
        /// (R, 0, 0), latitude 90 at (0, R, 0), and latitude 0, longitude 90 at (0, 0, -R).
        /// </summary>
        public static double[] xyzFromLatLong(double latitude, double longitude)
        {
            double R = Settings.Default.earthRadius;
            double latRad = -latitude * Math.PI / 180;
            double longRad = longitude * Math.PI / 180;

            double x = R * Math.Cos(latRad) * Math.Cos(longRad);
            double y = R * -Math.Sin(latRad);
            double z = R * -Math.Cos(latRad) * Math.Sin(longRad);

            return new double[] { x, y, z };
        }

        /// <summary>
        /// Returns the smallest power of two that is at least value, but never less than 2: 3 gives
        /// 4, 8 gives 8, and 0.5 gives 2.
        /// </summary>
        public static int roundTo2PowerX(double value)
        {
            int x = 2;
            while (x < value)
            {
                x = x * 2;
            }
            return x;
        }

        /// <summary>
        /// Length of the vector (arg1, arg2): 3 and 4 give 5.
        /// </summary>
        public static double pythagoras(double arg1, double arg2)
        {
            return Math.Sqrt(Math.Pow(arg1, 2) + Math.Pow(arg2, 2));
        }


        /// <summary>
        /// Builds a rounded-rectangle outline as one point list. With y growing downward, the
        /// corners run top-left, top-right, bottom-right, bottom-left, each sweeping 90 degrees so
        /// consecutive arcs join along the straight sides. The radius is capped at half the smaller
        /// side, so a 40 by 20 frame asked for radius 15 uses 10.
        /// </summary>
        public static PointF[] makeFrame(float x, float y, float width, float height, float radius)
        {
            radius = (float)Math.Min(radius, Math.Min(width * 0.5, height * 0.5));
            PointF[][] corners = new PointF[4][];
            corners[0] = makeCorner(x + radius, y + radius, radius, 180, 90);
            corners[1] = makeCorner(x + width - radius, y + radius, radius, 270, 90);
            corners[2] = makeCorner(x + width - radius, y + height - radius, radius, 0, 90);
            corners[3] = makeCorner(x + radius, y + height - radius, radius, 90, 90);
            // Corner arrays can differ in length when a radius is too small to give an arc, so the
            // total is summed rather than multiplied.
            PointF[] points = new PointF[corners[0].Length + corners[1].Length
                + corners[2].Length + corners[3].Length];
            int index = 0;
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < corners[j].Length; i++)
                {
                    points[index] = corners[j][i];
                    index++;
                }
            }

            return points;
        }

        /// <summary>
        /// Produces about one point per unit of arc length, and at least two, so both ends of the
        /// arc are present. Dividing i by numberOfPoints - 1 puts the last point exactly at
        /// startAngle + sweepAngle. Example: radius 10 over 90 degrees gives (int)15.7 = 15 points.
        /// An arc shorter than one unit collapses to its center point.
        /// </summary>
        private static PointF[] makeCorner(float centerX, float centerY, float radius, float startAngle, float sweepAngle)
        {
            PointF[] points;
            int numberOfPoints = (int)(radius * 2 * Math.PI * sweepAngle / 360);
            if (numberOfPoints > 0)
            {
                numberOfPoints = Math.Max(2, numberOfPoints);
                points = new PointF[numberOfPoints];
                float x = 0;
                float y = 0;

                // The counter is a float so that i / (numberOfPoints - 1) divides in floating
                // point.
                for (float i = 0; i < numberOfPoints; i++)
                {
                    x = (float)Math.Cos((startAngle + sweepAngle * (i / (numberOfPoints - 1))) * Math.PI / 180) * radius;
                    y = (float)Math.Sin((startAngle + sweepAngle * (i / (numberOfPoints - 1))) * Math.PI / 180) * radius;
                    points[(int)i] = new PointF(centerX + x, centerY + y);
                }
            }
            else
            {
                points = new PointF[1];
                points[0] = new PointF(centerX, centerY);
            }

            return points;
        }

        /// <summary>
        /// Uploads the image as level 0 of the currently bound GL_TEXTURE_2D. It first redraws the
        /// image into a 32-bit ARGB bitmap, whose bytes on little-endian machines lie in the B, G,
        /// R, A order that GL_BGRA_EXT expects. The texture repeats in both directions, filters
        /// linearly without mipmaps, and is modulated by the lit material color. Exceptions are
        /// swallowed, so the caller gets no sign of failure.
        /// </summary>
        public static void applyImage(Image applyImage)
        {
            // Code is based on an example at the csharpfaq website.
            try
            {
                Bitmap b = new Bitmap(applyImage, applyImage.Width, applyImage.Height);
                System.Drawing.Imaging.BitmapData bmpData =
                           b.LockBits(new Rectangle(0, 0, b.Width,
                           b.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly,
                           System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
                Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
                Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, 4, b.Width, b.Height, 0,
                            Gl.GL_BGRA_EXT, Gl.GL_UNSIGNED_BYTE, bmpData.Scan0);

                // glTexImage2D has already copied the pixels, so the bitmap can be unlocked and
                // released right away.
                b.UnlockBits(bmpData);
                b.Dispose();
            }
            catch (Exception) { } // Something went wrongwith the images. Something could not be read.

        }

        /// <summary>
        /// Draws a sphere of radius 0.05 with the static quadric. The point (5.15, 0, 0) is tilted
        /// about z by latitude and then swung about y by longitude. Push and pop leave the caller's
        /// matrix as it was. Only the first three color entries are used, with full alpha.
        /// </summary>
        public void drawABlobToALatLong(double latitude, double longitude, float[] color)
        {
            Gl.glPushMatrix();
            Gl.glRotated(longitude, 0, 1, 0);
            Gl.glRotated(latitude, 0, 0, 1);
            Gl.glTranslated(5.15, 0, 0);
            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE,
                makeMaterial(color[0], color[1], color[2], 1.0f, 1f));
            Glu.gluSphere(quadric, 0.05, 20, 20);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Draws a 2-pixel radial segment from distance 4.5 to 5.5 in the same direction as
        /// drawABlobToALatLong, then sets the line width to 1.
        /// </summary>
        public void drawALineToALatLong(double latitude, double longitude, float[] color)
        {
            Gl.glPushMatrix();
            Gl.glRotated(longitude, 0, 1, 0);
            Gl.glRotated(latitude, 0, 0, 1);
            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE,
                makeMaterial(color[0], color[1], color[2], 1.0f, 1f));
            Gl.glLineWidth(2);
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex3f(4.5F, 0F, 0F);
            Gl.glVertex3f(5.5F, 0F, 0F);
            Gl.glEnd();
            Gl.glLineWidth(1);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// latLong holds latitude at index 0 and longitude at index 1.
        /// </summary>
        public void drawALineToALatLong(double[] latLong, float[] color)
        {
            drawALineToALatLong(latLong[0], latLong[1], color);
        }
    }
}
