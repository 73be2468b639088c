/*
 * Keeps one bar per globe disc that counts geolocated blog posts, animates each bar's height
 * toward its count, lets counts fade over time, and draws the bars with OpenGL. addPost raises a
 * bar's target count or inserts a new bar in DiscIndex order. update() runs animate() and then
 * degrade(), and draw() renders the current list. serialize() and deSerialize() move only disc
 * indexes and target counts, as two parallel arrays. PostListItem holds each bar's counts,
 * controller state, flash colour and vertex arrays, which it takes from the Earth tables.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

namespace QuasaVan {
    class BlogPostViz {
        /// <summary>
        /// Per-second decay multiplier. With the default threshold 0.5 and time 10 min it is
        /// 0.5^(1/600) ≈ 0.998846, so a count halves every 600 s.
        /// </summary>
        private double degradeFactor;
        /// <summary>
        /// Black specular term with alpha 1, set before the side strips so they get no highlight.
        /// </summary>
        private float[] zeroMaterial = new float[4] { 0.0f, 0.0f, 0.0f, 1.0f };
        /// <summary>
        /// Kept in ascending DiscIndex order by addPost, because whereInPostList uses BinarySearch
        /// on it.
        /// </summary>
        private List<PostListItem> postList = new List<PostListItem>();
        /// <summary>
        /// Time of the last degrade() pass; the elapsed seconds since then set the decay exponent.
        /// </summary>
        private DateTime lastUpdate = DateTime.Now;

        public BlogPostViz() {
            // TimeSpan.MaxValue turns decay off, because a factor of 1 leaves every count
            // unchanged.
            if (Properties.Settings.Default.blogPostVizDegradeTime != TimeSpan.MaxValue) {
                this.degradeFactor = Math.Pow(Properties.Settings.Default.blogPostVizDegradeThreshold, 1d / Properties.Settings.Default.blogPostVizDegradeTime.TotalSeconds);
            } else {
                this.degradeFactor = 1d;
            }
        }

        public void addPost(BlogPost post) {
            // Posts missing either coordinate are ignored.
            if (post.Latitude != null && post.Longitude != null) {
                // BinarySearch returns a non-negative index only when an item with this DiscIndex
                // exists.
                int index = this.whereInPostList(post.DiscIndex);
                if (index >= 0) {
                    this.postList[index].addPost();
                } else {
                    // insert where
                    int i = 0;
                    while (i < this.postList.Count && post.DiscIndex > this.postList[i].DiscIndex) i++;

                    // A new bar starts with target 1 and current 0, so animate() grows it up from
                    // the floor.
                    this.postList.Insert(i, new PostListItem(post.DiscIndex));
                }
            }
        }

        private int whereInPostList(int discIndex) {
            // The probe item is a full PostListItem, so each lookup also builds throwaway cylinder
            // geometry; the comparer looks only at DiscIndex.
            return this.postList.BinarySearch(new PostListItem(discIndex), new postListCompare());
        }
        /// <summary>
        /// Animation runs before decay, so the controller works on counts that degrade() has not
        /// yet scaled this frame.
        /// </summary>
        public void update() {
            // animate
            this.animate();
            // degrade
            this.degrade();
        }

        /// <summary>
        /// Drives each bar with a proportional-integral step, once per whole elapsed millisecond,
        /// and sets its flash colour while the bar moves.
        /// </summary>
        private void animate() {
            foreach (PostListItem post in this.postList) {
                // A bar is stepped while it is off target or its integral term is non-zero, as it
                // is right after addPost.
                if (post.TargetNumber != post.CurrentNumber || post.Integration != 0) {
                    for (int i = 0; i < Belvovan.MsSinceLastUpdate; i++) {
                        // Example with Kp 0.01 and Ki 0.001: target 2, current 1, integration 1
                        // gives current 1 + 0.01·1 + 0.001·1 = 1.011. Each assignment also
                        // recomputes the bar height.
                        post.CurrentNumber += Properties.Settings.Default.blogPostVizAnimateKp * (post.TargetNumber - post.CurrentNumber) + Properties.Settings.Default.blogPostVizAnimateKi * post.Integration;
                        // Continuing the example, integration becomes 1 + (2 − 1.011)·0.01 ≈
                        // 1.00989.
                        post.Integration += (post.TargetNumber - post.CurrentNumber) * 0.01d; // We only count whole milliseconds as time here.
                    }

                    // Flash!
                    if (post.FlashColorFactor == 0) {
                        // First moving frame: the flash starts at a small non-zero value so that
                        // the doubling branch can work on it.
                        post.FlashColorFactor = 0.05;
                    } else if (post.FlashColorFactor < 0.5) {
                        // double every something ms, never past 1.
                        post.FlashColorFactor = Math.Min(1, post.FlashColorFactor * Math.Pow(2d, Belvovan.MsSinceLastUpdate / 10));
                    } else if (post.FlashColorFactor < 1) {
                        // rounds to towards 1, half a segment every something ms.
                        for (int i = 0; i < Belvovan.MsSinceLastUpdate / 10; i++) {
                            // Halves the remaining gap to 1, for example 0.6 → 0.8.
                            post.FlashColorFactor = (1 + post.FlashColorFactor) / 2d;
                        }
                    }
                } else if (post.FlashColorFactor > 0) {
                    // Once the bar has settled, the flash halves per 10 ms. Below 0.1 it snaps to
                    // 0 so that the branch stops running.
                    post.FlashColorFactor /= Math.Pow(2d, Belvovan.MsSinceLastUpdate / 10);
                    if (post.FlashColorFactor < 0.1) post.FlashColorFactor = 0;
                }
                // Settles the bar when both the integral and the error are under 10 % of the
                // target. Example: target 2, current 1.85 gives 0.075, so settling also needs
                // |integration| < 0.2.
                if (Math.Abs(post.Integration) / post.TargetNumber < 0.1d && Math.Abs(post.TargetNumber - post.CurrentNumber) / post.TargetNumber < 0.1d) {
                    // Snaps current to target and clears the integral, which ends the stepping in
                    // later frames.
                    post.reset();
                }
            }
        }

        /// <summary>
        /// Scales every count by degradeFactor raised to the elapsed seconds and drops bars that
        /// fall below the threshold.
        /// </summary>
        private void degrade() {
            // Factor 0.99309 over 0.5 s gives about 0.99654.
            double degradeSinceLastUpdate = Math.Pow(this.degradeFactor, DateTime.Now.Subtract(this.lastUpdate).TotalSeconds);
            for (int i = 0; i < this.postList.Count; i++) {
                this.postList[i].degrade(degradeSinceLastUpdate);
                // Under the defaults, a bar holding one post drops below 0.5 about 10 minutes
                // after its last post.
                if (this.postList[i].TargetNumber < Properties.Settings.Default.blogPostVizDegradeThreshold) {
                    this.postList.RemoveAt(i);
                    // Steps back so that the element shifted into slot i is checked too.
                    i--;
                }
            }
            this.lastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Draws in two passes: side strips, each in the bar's own flash-blended colours, then top
        /// caps that all share the bar-top material from settings.
        /// </summary>
        public void draw() {
            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, this.zeroMaterial);
            Gl.glMaterialf(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, 50.0f);
            foreach (PostListItem postItem in this.postList) {
                Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT, postItem.ColorAmbient);
                Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_DIFFUSE, postItem.ColorDiffuse);
                Gl.glBegin(Gl.GL_TRIANGLE_STRIP);
                // strip
                for (int i = 0; i < postItem.CoordinatesBottom.Length; i++) {
                    // Each bottom/top vertex pair shares the side normal at the same index.
                    Gl.glNormal3dv(postItem.Normals[i]);
                    Gl.glVertex3dv(postItem.CoordinatesBottom[i]);
                    Gl.glVertex3dv(postItem.CoordinatesTop[i]);
                }
                // Repeats vertex 0 so the strip closes around the cylinder.
                Gl.glNormal3dv(postItem.Normals[0]);
                Gl.glVertex3dv(postItem.CoordinatesBottom[0]);
                Gl.glVertex3dv(postItem.CoordinatesTop[0]);
                Gl.glEnd();
            }

            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT, BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBarTopAmbient, 1.0f, 1.0f));
            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_DIFFUSE, BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBarTopDiffuse, 1.0f, 1.0f));
            Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBarTopSpecular, 1.0f, 1.0f));
            Gl.glMaterialf(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, 50.0f);
            foreach (PostListItem postItem in this.postList) {
                Gl.glBegin(Gl.GL_POLYGON);
                // normal.
                Gl.glNormal3dv(postItem.TopNormal);
                // Walks the top ring in reverse, opposite to the order the strip uses.
                for (int i = postItem.CoordinatesBottom.Length - 1; i >= 0; i--) {
                    Gl.glVertex3dv(postItem.CoordinatesTop[i]);
                }
                Gl.glEnd();
            }
        }

        /// <summary>
        /// Exposes the live list; a replacement list must be sorted by DiscIndex for addPost
        /// lookups to work.
        /// </summary>
        public List<PostListItem> PostList {
            get { return this.postList; }
            set { this.postList = value; }
        }

        /// <summary>
        /// Current height, integral and flash are not included, so a receiver starts each bar
        /// already settled at its target.
        /// </summary>
        public object[] serialize() {
            // Serialize into common objects (nested array!). This way we're independent from network transport (e.g. serialization).

            /* Structure of result array:
             * 0: discIndex of each item (int[])
             * 1: numbers of each item (double[])
             */
            int[] discIndex = new int[this.postList.Count];
            double[] target = new double[this.postList.Count];
            for (int i = 0; i < discIndex.Length; i++) {
                discIndex[i] = this.postList[i].DiscIndex;
                target[i] = this.postList[i].TargetNumber;
            }
            object[] result = { discIndex, target };
            return result;
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it.
        /// </summary>
        public void deSerialize(object[] serializedData) {
            /* Structure of array serializedData:
             * 0: DiscIndex of each item (int[])
             * 1: TargetNumbers of same (double[])
             */
            int[] discIndexes = (int[])serializedData[0];
            // A wrong element type throws InvalidCastException. A targets array shorter than the
            // index array throws IndexOutOfRangeException in the loop.
            double[] targetNumbers = (double[])serializedData[1];

            for (int i = 0; i < discIndexes.Length; i++) {
                this.postList.Add(new PostListItem(discIndexes[i], targetNumbers[i]));
            }
        }

        // Compare disc indexes
        private class postListCompare : IComparer<PostListItem> {
            /// <summary>
            /// Orders bars by DiscIndex alone, matching the order addPost inserts in.
            /// </summary>
            public int Compare(PostListItem O1, PostListItem O2) {
                // O1 - O2.
                return O1.DiscIndex.CompareTo(O2.DiscIndex);
            }
        }

    }

    /// <summary>
    /// One bar: target and animated counts, the controller integral, a flash blend factor, and
    /// vertex rings built from the Earth tables for its disc.
    /// </summary>
    class PostListItem {
        private Int32 discIndex;
        private double targetNumber;
        private double currentNumber;
        private double integration;
        private double flashColorFactor;

        private double[] topNormal;
        private double[][] coordinatesBottom;
        private double[][] coordinatesTop;
        private double[][] normals;
        /// <summary>
        /// log10(current) × blogPostVizHeightFactor, at least 0.05. Example: a count of 100 with
        /// factor 0.5 gives 1.0.
        /// </summary>
        private double cylinderHeight;

        private float[] colorAmbient;
        private float[] colorDiffuse;

        public PostListItem(Int32 discIndex) {
            this.discIndex = discIndex;
            this.targetNumber = 1;
            this.currentNumber = 0;
            this.integration = 0;
            this.flashColorFactor = 0;
            // currentNumber is 0 here, so Log10 yields negative infinity and Max clamps the height
            // to 0.05.
            this.cylinderHeight = Math.Max(Math.Log10(this.currentNumber) * Properties.Settings.Default.blogPostVizHeightFactor, 0.05d);
            this.makeCylinder(discIndex); //given index
        }
        /// <summary>
        /// Starts settled, with current equal to target, so animate() does not grow the bar.
        /// </summary>
        public PostListItem(Int32 discIndex, double target) {
            this.discIndex = discIndex;
            this.targetNumber = target;
            this.currentNumber = target;
            this.integration = 0;
            this.flashColorFactor = 0;
            this.cylinderHeight = Math.Max(Math.Log10(this.currentNumber) * Properties.Settings.Default.blogPostVizHeightFactor, 0.05d);
            this.makeCylinder(discIndex); //given index
        }

        /// <summary>
        /// Shares the Earth normal arrays by reference. Bottom vertices are pushed out along each
        /// side normal. Each top vertex is its bottom vertex moved along topNormal by height plus
        /// discHeight.
        /// </summary>
        private void makeCylinder(Int32 discIndex) {
            int i = Earth.discIndexToIndex(discIndex);

            // top normal
            topNormal = Earth.EarthCylinderTopBottomNormals[i];
            // normals
            this.normals = Earth.EarthCylinderNormals[i];
            // coordinates bottom 
            this.coordinatesBottom = new double[Earth.EarthCylinderBottom[i].Length][];
            // coordinates top
            this.coordinatesTop = new double[Earth.EarthCylinderTop[i].Length][];
            for (int k = 0; k < Earth.EarthCylinderBottom[i].Length; k++) {
                // for each of discs' bottom vertexes.
                // Vertical radius in OpenGl coordinates: 0.1d (times this.discRadius).
                this.coordinatesBottom[k] = BelvovanUtil.translate(Earth.EarthCylinderBottom[i][k], Earth.EarthCylinderNormals[i][k], Properties.Settings.Default.discRadius * 0.1d);
                // Example with defaults: the minimum height 0.05 plus discHeight 0.05 lifts the
                // top 0.1 above the bottom.
                this.coordinatesTop[k] = BelvovanUtil.translate(this.coordinatesBottom[k], topNormal, this.cylinderHeight + Properties.Settings.Default.discHeight);
            }
            // Initial colours are the unflashed base colours, matching a flash factor of 0.
            this.colorAmbient = BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBottomAmbient, 1.0f, 1.0f);
            this.colorDiffuse = BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBottomDiffuse, 1.0f, 1.0f);
        }

        public void addPost() {
            this.targetNumber += 1;
            // The integral is set to half the new target to kick the controller. Example: target 3
            // → 4 sets the integral to 2.
            this.integration = this.targetNumber * 0.5;
        }

        public void reset() {
            this.currentNumber = this.targetNumber;
            this.integration = 0;
            this.recalculateHeight();
        }

        private void recalculateHeight() {
            double newHeight = Math.Max(Math.Log10(this.currentNumber) * Properties.Settings.Default.blogPostVizHeightFactor, 0.05d);
            // Changes of 0.001 or less leave the top ring as it is; the bottom ring never moves.
            if (Math.Abs(this.cylinderHeight - newHeight) > 0.001) {
                this.cylinderHeight = newHeight;
                for (int k = 0; k < Earth.EarthCylinderBottom[Earth.discIndexToIndex(this.discIndex)].Length; k++) {
                    // for each of discs' bottom vertexes.
                    this.coordinatesTop[k] = BelvovanUtil.translate(this.coordinatesBottom[k], topNormal, this.cylinderHeight + Properties.Settings.Default.discHeight);
                }
            }
        }

        public void degrade(double degrade) {
            // Target and current are scaled alike, so the relative error used by animate() is
            // unchanged.
            this.targetNumber *= degrade;
            this.currentNumber *= degrade;
            this.recalculateHeight();
        }

        public Int32 DiscIndex {
            get { return this.discIndex; }
        }

        public double CurrentNumber {
            get { return this.currentNumber; }
            set {
                this.currentNumber = value;
                // Every write rebuilds the top vertices when the height changed, which happens on
                // each millisecond step in animate().
                this.recalculateHeight();
            }
        }

        public double TargetNumber {
            get { return this.targetNumber; }
            set {
                this.targetNumber = value;
            }
        }

        public double Integration {
            get { return this.integration; }
            set {
                this.integration = value;
            }
        }

        public double FlashColorFactor {
            get { return this.flashColorFactor; }
            set {
                this.flashColorFactor = value;
                // Every write rebuilds both colour arrays by mixing the base and highlight colours
                // with the new factor through BelvovanUtil.materialsMixer.
                this.colorAmbient = BelvovanUtil.materialsMixer(BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBottomAmbient, 1.0f, 1.0f),
                                                               BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBarHighlightAmbient, 1.0f, 1.0f), this.flashColorFactor);
                this.colorDiffuse = BelvovanUtil.materialsMixer(BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBottomDiffuse, 1.0f, 1.0f),
                                                               BelvovanUtil.makeMaterial(Properties.Settings.Default.earthBarHighlightDiffuse, 1.0f, 1.0f), this.flashColorFactor);
            }
        }

        public double[][] CoordinatesBottom {
            get { return this.coordinatesBottom; }
        }

        public double[][] CoordinatesTop {
            get { return this.coordinatesTop; }
        }

        public double[] TopNormal {
            get {
                return this.topNormal;
            }
        }

        public double[][] Normals {
            get { return this.normals; }
        }

        public double CylinderHeight {
            get { return this.cylinderHeight; }
        }

        public float[] ColorAmbient {
            get { return this.colorAmbient; }
        }

        public float[] ColorDiffuse {
            get { return this.colorDiffuse; }
        }
    }

}
