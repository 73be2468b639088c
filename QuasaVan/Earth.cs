/*
 * Builds a set of small cylinders standing on a sphere of radius earthRadius, placed at points
 * along a latitude spiral whose texture pixel test passes, and keeps their geometry in static
 * lists that drawEarthFromArray renders with OpenGL. Each kept sample also goes into lookUp, a
 * bucket per latitude band, so findNearestDisc can search only nearby bands for the closest disc
 * and report its latitude, longitude and disc number. discIndexToIndex then maps that number to a
 * position in the geometry lists. All state is static and filled by the constructor, so the static
 * lookups and drawing need an Earth to have been constructed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using QuasaVan.Properties;

namespace QuasaVan
{
    /// <summary>
    /// The 3D object used to represent the Earth in the graphical view.
    /// </summary>
    class Earth
    {
        /// <summary>
        /// Counts every spiral sample, kept or not, so a disc's number is its place along the
        /// spiral; it is static and not reset in the constructor, so it keeps counting if a second
        /// Earth is built.
        /// </summary>
        static int discNumber = 0;
        /// <summary>
        /// Disc numbers of kept samples in the order they were added, which is ascending; a disc's
        /// position here equals its position in the geometry lists, and discIndexToIndex binary
        /// searches it.
        /// </summary>
        static List<int> indexLookUp;

        /// <summary>
        /// One entry per kept disc: the rim points of its top cap in world space.
        /// </summary>
        static List<double[][]> earthCylinderTop;
        public static List<double[][]> EarthCylinderTop
        {
            get { return earthCylinderTop; }
        }

        /// <summary>
        /// Bottom rim per disc, moved discHeight toward the sphere's centre before placement.
        /// </summary>
        static List<double[][]> earthCylinderBottom;
        public static List<double[][]> EarthCylinderBottom
        {
            get { return earthCylinderBottom; }
        }

        /// <summary>
        /// Per-vertex outward side normals for each disc's wall, indexed like the rim points.
        /// </summary>
        static List<double[][]> earthCylinderNormals;
        public static List<double[][]> EarthCylinderNormals
        {
            get { return earthCylinderNormals; }
        }

        /// <summary>
        /// One cap normal per disc: the radial direction (1,0,0) rotated into place. The bottom cap
        /// uses it inverted.
        /// </summary>
        static List<double[]> earthCylinderTopBottomNormals;
        public static List<double[]> EarthCylinderTopBottomNormals
        {
            get { return earthCylinderTopBottomNormals; }
        }

        /// <summary>
        /// Buckets by latitude band of width discDistance, each entry {latitude, longitude, disc
        /// number}. The stored latitude is the negated loop latitude, and the bucket index is (90 +
        /// stored latitude) / discDistance, the same index findNearestDisc computes.
        /// </summary>
        static List<double[]>[] lookUp;
        public static List<double[]>[] LookUp
        {
            get { return lookUp; }
            set { lookUp = value; }
        }

        public Earth()
        {
            // The template disc lies in the YZ plane with its axis along x. Translating by
            // earthRadius along x puts it on the surface at latitude 0, longitude 0, before the
            // two rotations place it.
            double[][] disc = new double[Settings.Default.discNumberOfSides][];
            double[][] discDownwards = new double[Settings.Default.discNumberOfSides][];
            double[][] discNormals = new double[Settings.Default.discNumberOfSides][];

            double[] sideways = { 1, 0, 0 };

            // Point i sits at angle 2πi/discNumberOfSides around the x axis; with 8 sides, top
            // point 2 is at 90°, giving (0, discRadius, 0).
            for (int i = 0; i < disc.Length; i++)
            {
                disc[i] = new double[] { 0, Math.Sin((i * Math.PI * 2) / Settings.Default.discNumberOfSides) * Settings.Default.discRadius, Math.Cos((i * Math.PI * 2) / Settings.Default.discNumberOfSides) * Settings.Default.discRadius };
                discDownwards[i] = new double[] { -Settings.Default.discHeight, Math.Sin((i * Math.PI * 2) / Settings.Default.discNumberOfSides) * Settings.Default.discRadius, Math.Cos((i * Math.PI * 2) / Settings.Default.discNumberOfSides) * Settings.Default.discRadius };
                discNormals[i] = new double[] { 0, Math.Sin((i * Math.PI * 2) / Settings.Default.discNumberOfSides), Math.Cos((i * Math.PI * 2) / Settings.Default.discNumberOfSides) };
            }

            earthCylinderTop = new List<double[][]>();
            earthCylinderBottom = new List<double[][]>();
            earthCylinderNormals = new List<double[][]>();
            earthCylinderTopBottomNormals = new List<double[]>();
            indexLookUp = new List<int>();

            TextureSurface textureSurface = new TextureSurface(Resources.earthtexture);

            // One bucket per discDistance degrees. With discDistance 2 that is 90 buckets, and the
            // loop's largest index, (90 + 88) / 2 = 89, still fits.
            lookUp = new List<double[]>[(int)(180 / Settings.Default.discDistance)];
            for (int i = 0; i < lookUp.Length; i++)
            {
                lookUp[i] = new List<double[]>();
            }

            // Used below as the spacing between neighbouring samples on a unit sphere.
            double cutOffArea = Math.Sin(Settings.Default.discDistance * Math.PI / 180);
            double currentLatitude = -88;
            double currentLongitude = 0;

            int textureSurfaceX;
            int textureSurfaceY;

            // The spiral runs from -88 to just below 89 degrees, so the poles themselves are not
            // sampled.
            while (currentLatitude < 89)
            {
                // The 180 offset puts longitude 0 at the middle column: with width 1024, longitude
                // 0 gives column 512. Latitude -88 maps near row 0. currentLongitude is never
                // negative here, because it starts at 0 and only grows modulo 360.
                textureSurfaceX = (int)Math.Floor(((180 + currentLongitude) % 360) / 360 * textureSurface.Width);
                textureSurfaceY = (int)Math.Floor(((currentLatitude + 90) / 180) * textureSurface.Height);
                // Samples that fail the pixel test make no disc but still advance discNumber
                // below.
                if (textureSurface.getPixel(textureSurfaceX, textureSurfaceY))
                {
                    lookUp[(int) ((90 - currentLatitude)/Settings.Default.discDistance)].Add(new double[] { -currentLatitude, currentLongitude, discNumber });

                    double[][] discAngled = new double[Settings.Default.discNumberOfSides][];
                    double[][] discDownwardsAngled = new double[Settings.Default.discNumberOfSides][];
                    double[][] discNormalsAngled = new double[Settings.Default.discNumberOfSides][];


                    for (int i = 0; i < disc.Length; i++)
                    {
                        // Each point is lifted to the surface, tilted by latitude about the -z
                        // axis, then swung by longitude about the y axis.
                        discAngled[i] = BelvovanUtil.rotate(BelvovanUtil.rotate(BelvovanUtil.translate(disc[i], Settings.Default.earthRadius, 0, 0), currentLatitude, 0, 0, -1), currentLongitude, 0, 1, 0);
                        discDownwardsAngled[i] = BelvovanUtil.rotate(BelvovanUtil.rotate(BelvovanUtil.translate(discDownwards[i], Settings.Default.earthRadius, 0, 0), currentLatitude, 0, 0, -1), currentLongitude, 0, 1, 0);
                        // Normals are directions, so they are only rotated, not translated.
                        discNormalsAngled[i] = BelvovanUtil.rotate(BelvovanUtil.rotate(discNormals[i], currentLatitude, 0, 0, -1), currentLongitude, 0, 1, 0);
                    }
                    earthCylinderTop.Add(discAngled);
                    earthCylinderBottom.Add(discDownwardsAngled);
                    earthCylinderNormals.Add(discNormalsAngled);
                    earthCylinderTopBottomNormals.Add(BelvovanUtil.rotate(BelvovanUtil.rotate(sideways, currentLatitude, 0, 0, -1), currentLongitude, 0, 1, 0));

                    indexLookUp.Add(discNumber);
                }
                discNumber++;

                // Worked step, with discDistance 2: cutOffArea = sin 2° ≈ 0.0349. At latitude 0
                // the circumference is 2π ≈ 6.283, so longitudeStep ≈ 0.00556 of a turn (2° of
                // longitude) and latitude rises ≈ 0.0111°. At latitude 60 the circle is half as
                // long, so both steps double.
                double currentCircleRadius = Math.Cos((currentLatitude * Math.PI) / 180);

                double currentCircumference = 2 * Math.PI * currentCircleRadius;
                double longitudeStep = cutOffArea / currentCircumference;
                double latitudeStep = longitudeStep * Settings.Default.discDistance;

                // Over one full turn the longitude steps add up to 1, so latitude rises by about
                // discDistance. Each bucket therefore holds about one turn, with ascending
                // longitudes and a single wrap, and findNearestDisc's bracketing search relies on
                // that.
                currentLongitude = (currentLongitude + (longitudeStep * 360)) % 360;
                currentLatitude += latitudeStep;
            }
        }

        public void drawEarthFromArray()
        {
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_AMBIENT, BelvovanUtil.makeMaterial(Settings.Default.earthTopAmbient, 1, 1));
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_DIFFUSE, BelvovanUtil.makeMaterial(Settings.Default.earthTopDiffuse, 1, 1));
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_SPECULAR, BelvovanUtil.makeMaterial(Settings.Default.earthTopSpecular, 1, 1));
            
            for (int i = 0; i < earthCylinderTop.Count; i++)
            {
                Gl.glBegin(Gl.GL_POLYGON);
                Gl.glNormal3dv(earthCylinderTopBottomNormals[i]);
                // The top cap is emitted in reverse order compared with the bottom cap, so the two
                // caps wind in opposite directions to match their opposite normals.
                for (int j = earthCylinderTop[i].Length - 1; j >= 0; j--)
                {
                    Gl.glVertex3dv(earthCylinderTop[i][j]);
                }
                Gl.glEnd();
            }

            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_AMBIENT, BelvovanUtil.makeMaterial(Settings.Default.earthBottomAmbient, 1, 1));
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_DIFFUSE, BelvovanUtil.makeMaterial(Settings.Default.earthBottomDiffuse, 1, 1));
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_SPECULAR, BelvovanUtil.makeMaterial(Settings.Default.earthBottomSpecular, 1, 1));

            for (int i = 0; i < earthCylinderBottom.Count; i++)
            {
                // The wall alternates bottom and top rim points, each pair with its radial normal.
                // Repeating the first pair after the loop closes the ring. The wall uses the
                // bottom material.
                Gl.glBegin(Gl.GL_TRIANGLE_STRIP);

                for (int j = 0; j < earthCylinderBottom[i].Length; j++)
                {
                    Gl.glNormal3dv(earthCylinderNormals[i][j]);
                    Gl.glVertex3dv(earthCylinderBottom[i][j]);
                    Gl.glVertex3dv(earthCylinderTop[i][j]);
                }
                Gl.glNormal3dv(earthCylinderNormals[i][0]);
                Gl.glVertex3dv(earthCylinderBottom[i][0]);
                Gl.glVertex3dv(earthCylinderTop[i][0]);
                Gl.glEnd();

                Gl.glBegin(Gl.GL_POLYGON);
                // The bottom cap faces the sphere's centre, hence the inverted cap normal.
                Gl.glNormal3dv(BelvovanUtil.invert(earthCylinderTopBottomNormals[i]));
                for (int j = 0; j < earthCylinderBottom[i].Length; j++)
                {
                    Gl.glVertex3dv(earthCylinderBottom[i][j]);
                }
                Gl.glEnd();
            }
        }

        /// <summary>
        /// Returns the disc's position in the geometry lists. For a disc number that was not kept,
        /// it returns List.BinarySearch's negative complement of the insertion point.
        /// </summary>
        public static int discIndexToIndex(int discIndex)
        {
            return indexLookUp.BinarySearch(discIndex);
        }


        /// <summary>
        /// Returns {latitude, longitude, disc number} of the nearest kept disc. When either input
        /// is null or no disc lies within discDistance * cutOfDistance degrees, it returns {null,
        /// null, -1}. Distance is in plain degrees; the longitude gap is not scaled by latitude.
        /// </summary>
        public static double?[] findNearestDisc(double? latitude, double? longitude)
        {
            int relevantDiscNumber = -1;
            double? relevantDiscLatitude = null;
            double? relevantDiscLongitude = null;
            if (latitude != null && longitude != null)
            {
                longitude = BelvovanUtil.normA0To360(longitude);
                // Band index of the target; with discDistance 2, latitude 45 gives 67. Bands
                // within ±cutOfDistance are scanned, clamped to the array.
                int latitudeIndex = (int)((latitude + 90) / Settings.Default.discDistance);
                int index;
                double minDist = double.PositiveInfinity;
                for (int latitudeMove = Math.Max(latitudeIndex - Settings.Default.cutOfDistance, 0); latitudeMove <= Math.Min(latitudeIndex + Settings.Default.cutOfDistance, lookUp.Length - 1); latitudeMove++)
                {
                    if (lookUp[latitudeMove].Count > 0)
                    {
                        index = 0;
                        // Walks the bucket until the previous entry (cyclically) and the current
                        // one bracket the target longitude, using inInterval's wrap rule.
                        while (!inInterval(longitude, lookUp[latitudeMove][(index - 1 + lookUp[latitudeMove].Count) % lookUp[latitudeMove].Count][1], lookUp[latitudeMove][index][1]))
                        {
                            index = (index + 1) % lookUp[latitudeMove].Count;
                        }
                        int indexBefore = ((index - 1) + lookUp[latitudeMove].Count ) % lookUp[latitudeMove].Count;
                        double dist;
                        double localMinLat;
                        double localMinLong;
                        int localDiscNumber;
                        // Keeps whichever bracketing neighbour is nearer in longitude; on a tie
                        // the current index wins.
                        if (distance(longitude, lookUp[latitudeMove][index][1]) > distance(longitude, lookUp[latitudeMove][indexBefore][1]))
                        {
                            localMinLat = lookUp[latitudeMove][indexBefore][0];
                            localMinLong = lookUp[latitudeMove][indexBefore][1];
                            localDiscNumber = (int)lookUp[latitudeMove][indexBefore][2];
                        }
                        else
                        {
                            localMinLat = lookUp[latitudeMove][index][0];
                            localMinLong = lookUp[latitudeMove][index][1];
                            localDiscNumber = (int)lookUp[latitudeMove][index][2];
                        }
                        dist = BelvovanUtil.pythagoras(distance(latitude, localMinLat), distance(longitude, localMinLong));
                        // A candidate must lie within discDistance * cutOfDistance degrees, for
                        // example 2 * 3 = 6, and beat the best found so far.
                        if (dist < Settings.Default.discDistance * Settings.Default.cutOfDistance && minDist > dist)
                        {
                            minDist = dist;
                            relevantDiscLatitude = localMinLat;
                            relevantDiscLongitude = localMinLong;
                            relevantDiscNumber = localDiscNumber;
                        }
                    }
                }
            }
            return new double?[] { relevantDiscLatitude, relevantDiscLongitude, relevantDiscNumber }; 
        }

        /// <summary>
        /// Shortest gap around a 360° circle, from 0 to 180. Normalised values 350 and 10 differ by
        /// 340, which becomes 20. A null gives infinity, which never passes findNearestDisc's
        /// threshold.
        /// </summary>
        private static double distance(double? arg1, double? arg2)
        {
            if (arg1 != null && arg2 != null)
            {
                arg1 = BelvovanUtil.normA0To360(arg1);
                arg2 = BelvovanUtil.normA0To360(arg2);
                double dist = Math.Abs((double)(arg1 - arg2));
                if (dist > 180)
                    dist = 360 - dist;
                return dist;
            }
            else
                return double.PositiveInfinity;
        }
        /// <summary>
        /// When a &lt; b the interval is closed [a, b]; otherwise it wraps past 360. For a = 350
        /// and b = 5, value 2 is inside and 180 is not. A null value is never inside.
        /// </summary>
        private static bool inInterval(double? value, double a, double b)
        {
            if (value != null)
            {
                if (a < b && value <= b && value >= a)
                    return true;
                else if (a >= b && (value <= b || value >= a))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
    }
}
