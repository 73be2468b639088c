/*
 * Holds one keyword's state for the ring: its decaying weight (Target), the animated value that is
 * drawn (Current), a fade factor, a flash countdown and its label. The flash counter runs from 1
 * down to 0 and sets the segment color as a triangle blend of the ring and highlight colors that
 * peaks at 0.5, so each flash brightens and then dims.
 */
using System;

namespace QuasaVan
{
    class statisticsItem
    {
        private String name;
        private double target;
        private double current;
        private double fadeOut;
        private float[] segmentColor;
        private double flashCounter;
        private TextDrawer label;

       /// <summary>
       /// animate chooses between a new keyword, which grows from 0 with a pending flash, and a
       /// restored one, which is shown at its full value.
       /// </summary>
       public statisticsItem(String name, float fontSize, double postCount, bool animate) 
        {
            this.name = name;
            target = postCount;
            if (animate)
            {
                // FlashCounter 1 gives a blend weight of 0, so the starting color is the plain
                // ring color.
                current = 0;
                flashCounter = 1;
                fadeOut = 1;
                segmentColor = BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f);
            }
            else
            {
               current = postCount;
               flashCounter = 0;
               fadeOut = 0;
               segmentColor = BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f);
            }
            label = new TextDrawer(name, fontSize, "Arial", TextDrawer.VAlign.Middle, TextDrawer.HAlign.Left, Math.PI / 2, Properties.Settings.Default.statisticsRingLabelColor);
        }

        /// <summary>
        /// Name-only probe for BinarySearch; it has no label or segment color.
        /// </summary>
        public statisticsItem(String name)
        {
            this.name = name;
            target = 1;
            current = 0;
            fadeOut = 1;
            flashCounter = 1;
        }

        /// <summary>
        ///   Adds one to this item
        /// </summary>
        public void add()
        {
            add(1.0);
        }


        /// <summary>
        /// Adds some value to this item
        /// </summary>
        /// <param name="value"></param>
        public void add(double value)
        {
            target += value;
            // Restarts a flash in its second half by mirroring the counter, which keeps the blend
            // weight and the color unchanged: at 0.2 the weight is 0.4, and at 0.8 it is 1 - |1 -
            // 1.6| = 0.4. A flash in its first half just continues.
            if (flashCounter < 0.5)
            {
                flashCounter = 1 - flashCounter;
                segmentColor = BelvovanUtil.materialsMixer(BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f), BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingHighLightColor, 1f, 1f), 1 - Math.Abs(1 - 2 * flashCounter));
            }
        }
        /// <summary>
        /// Reduces the value by some factor, a faction of the original value
        /// </summary>
        /// <param name="factor">A factor</param>
        public void degrade(double factor)
        {
            // Both values are scaled by the same factor, so the displayed value keeps its ratio to
            // the weight.
            target *=factor;
            current *= factor;
        }
        #region Getters and setters
        public String Name
        { 
            get { return name; }
        }

        public double Target
        {
            get { return target; }
        }

        public double Current
        {
            get { return current; }
            set { current = value; }
        }

        public double FadeOut
        {
            get { return fadeOut; }
            set { fadeOut = value; }
        }

        public double FlashCounter
        {
            get { return flashCounter; }
            set { flashCounter = value;
                // The blend weight 1 - |1 - 2f| is 0 at f = 0 or f = 1, and 1 at f = 0.5.
                segmentColor = BelvovanUtil.materialsMixer(BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f), BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingHighLightColor, 1f, 1f), 1 - Math.Abs(1 - 2 * flashCounter));
            }
        }

        public TextDrawer Label
        {
            get { return label; }
        }

        public float[] SegmentColor
        {
            get { return segmentColor; }
        }
        #endregion
    }
}
