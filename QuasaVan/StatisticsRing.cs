/*
 * Keeps a name-sorted list of keyword weights and draws them as an animated OpenGL ring whose
 * segments are proportional to each weight. addItem raises an entry's weight or creates a new
 * entry. update() eases each entry's displayed value toward its weight, runs the flash countdown,
 * and decays all weights by elapsed wall-clock time, dropping those below the threshold and
 * rebuilding both totals. draw() reads those totals to size segments, merges entries below a
 * relative threshold into an "Others" remainder, and queues labels that it draws after the ring.
 * Hiding and showing are driven by hidingRot, which draw() advances each frame.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

namespace QuasaVan
{
    class StatisticsRing
    {
        /// <summary>
        /// Wall-clock time of the last degrade() pass; decay uses real elapsed seconds, while
        /// animate() uses the frame delta.
        /// </summary>
        DateTime lastUpdate = DateTime.Now;
        /// <summary>
        /// Kept ordered by string.CompareTo on Name so addItem's BinarySearch works; every
        /// insertion path walks to the first larger name before inserting.
        /// </summary>
        private List<statisticsItem> statisticsList;
        /// <summary>
        /// Sums of Current (clamped at 0) and Target over the surviving entries, rebuilt by each
        /// degrade(); draw divides by them to get each entry's share.
        /// </summary>
        private double totalNumberCurrent;
        private double totalNumberTarget;
        private bool visible = true;
        /// <summary>
        /// Per-second multiplier applied to every weight.
        /// </summary>
        private double degradeFactor;

        /// <summary>
        /// Rotation in radians of the hide/show transition: 0 at rest, positive while hiding (rises
        /// to PI/2), negative while showing (falls from -1.5 PI to -2 PI).
        /// </summary>
        private double hidingRot;
        /// <summary>
        /// Angle offset in degrees added to every segment and label position.
        /// </summary>
        private double rotate;

        /// <summary>
        /// Minimum share of the total weight an entry needs to keep its own flashing segment and
        /// fade in; smaller entries fade out and their arc passes to the Others remainder.
        /// </summary>
        private double otherRelativeThreshold;

        /// <summary>
        /// Label for the remainder arc, placed at the remainder's start angle in draw().
        /// </summary>
        private TextDrawer labelOther = new TextDrawer("Others", fontSize, "Arial", TextDrawer.VAlign.Middle, TextDrawer.HAlign.Right, 270, Properties.Settings.Default.statisticsRingLabelColor);

        /// <summary>
        /// Rebuilt in each draw(); setUpLabel appends to it, so setUpLabel may only be called after
        /// draw() has created the list.
        /// </summary>
        private List<TextDrawer> labelsToBeDrawn;

        /// <summary>
        /// Constructor
        /// </summary>
        public StatisticsRing()
        {
            statisticsList = new List<statisticsItem>();
            totalNumberCurrent = 0;
            totalNumberTarget = 0;
            
            //calculate the factor by which the weights are multiplied per second
            if (Properties.Settings.Default.statisticsRingDegradeTime != TimeSpan.MaxValue)
            {
                // Chosen so that a weight of 1 decays to the threshold, and is removed, after
                // statisticsRingDegradeTime: with threshold 0.5 and 10 s, the factor is 0.5^(1/10)
                // ≈ 0.933, and 0.933^10 ≈ 0.5.
                degradeFactor = Math.Pow(Properties.Settings.Default.statisticsRingDegradeThreshold, 1.0 / Properties.Settings.Default.statisticsRingDegradeTime.TotalSeconds);
            }
            else
            {
                // A MaxValue degrade time turns decay off.
                degradeFactor = 1.0;
            }

            // Scales the configured threshold by window height, so a taller window lets smaller
            // shares keep their own segment.
            otherRelativeThreshold = Properties.Settings.Default.statisticsRingOtherThreshold * 5.0 / Belvovan.WindowHeight;
        }

        /// <summary>
        /// registers a keyword, or adds one to it if already registered.
        /// </summary>
        /// <param name="str"></param>
        public void addItem(string str)
        {
            addItem(str, 1.0);
        }

        /// <summary>
        /// registers a keyword, or adds value to it if already registered.
        /// </summary>
        /// <param name="str"></param>
        public void addItem(string str, double value)
        {
            // The probe item holds only the name; the comparer uses the same ordering as
            // insertion, so a hit means the keyword already exists.
            int i = statisticsList.BinarySearch(new statisticsItem(str), new statisticsItemCompare());
            if (i >= 0)
            {
                // Existing entry: its weight rises and its flash may restart, and list order does
                // not change.
                statisticsList[i].add(value);
                return;
            }
            // New entries start at Current 0 and grow into the ring through animate().
            statisticsItem item = new statisticsItem(str, fontSize * Belvovan.ZoomLevel, value, true);
            int j = 0;
            // Finds the first name that sorts at or after str, which keeps the list ordered.
            while ((j < statisticsList.Count) && (str.CompareTo(statisticsList[j].Name) > 0))
            {
                j++;
            }
            statisticsList.Insert(j, item);
        }

        public void update()
        {
            // animate() uses the totalNumberTarget left by the previous degrade().
            animate();
            degrade();
        }

        /// <summary>
        /// Reapplies the zoom-scaled font size to every label, including Others; call this after
        /// the zoom level changes.
        /// </summary>
        public void doSizeChange()
        {
            for (int i = 0; i < statisticsList.Count; i++)
            {
                statisticsList[i].Label.FontSize = fontSize * Belvovan.ZoomLevel;
                statisticsList[i].Label.doSizeChange();
            }
            labelOther.FontSize = fontSize * Belvovan.ZoomLevel;
            labelOther.doSizeChange();
        }
        /// <summary>
        /// Handles all animations
        /// </summary>
        private void animate()
        {
            double calcResult;
            statisticsItem item;
            for (int i = 0; i < statisticsList.Count; i++)
            {
                item = statisticsList[i];
                //first make Current reach Target
                calcResult = item.Current + totalNumberTarget * Belvovan.MsSinceLastUpdate * 0.00001;
                if (calcResult < item.Target)
                {
                    item.Current = calcResult;
                }
                else
                {
                    // Clamping keeps Current from overshooting Target.
                    item.Current = item.Target;
                }

                //next flash until done
                calcResult = item.FlashCounter - Belvovan.MsSinceLastUpdate * Properties.Settings.Default.statisticsRingFlashSpeed;
                if (calcResult > 0)
                {
                    item.FlashCounter = calcResult;
                }
                else
                {
                    item.FlashCounter = 0;
                }

            }

        }

        /// <summary>
        /// Handles the gradual fading away of the keyword weights
        /// </summary>
        private void degrade()
        {
            double secondsSinceLastUpdate = DateTime.Now.Subtract(lastUpdate).TotalSeconds;
            
            totalNumberCurrent = 0;
            totalNumberTarget = 0;
            
            // Raising the factor to the elapsed time keeps decay independent of frame rate: two
            // 0.5 s passes give the same result as one 1 s pass.
            double degrade = Math.Pow(degradeFactor, secondsSinceLastUpdate);
            
            for (int i = 0; i < statisticsList.Count; i++)
            {
                statisticsList[i].degrade(degrade);
                if (statisticsList[i].Target < Properties.Settings.Default.statisticsRingDegradeThreshold)
                {
                    // Removing an entry shifts the later ones down, so i steps back to revisit
                    // this index.
                    statisticsList.RemoveAt(i);
                    i--;
                }
                else
                {
                    totalNumberCurrent += Math.Max(statisticsList[i].Current, 0);
                    totalNumberTarget += statisticsList[i].Target;
                }
            }

            lastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Draws the stats ring
        /// </summary>
        public void draw()
        {
            //deal with the hiding and showing transition
            if (hidingRot > 0)
            {
                // Hiding turns the ring a quarter turn about the Y axis, then hides it and resets
                // the angle.
                double nextAngle = hidingRot + Belvovan.MsSinceLastUpdate * Properties.Settings.Default.statisticsRingHideShowSpeed;
                if (nextAngle < Math.PI / 2)
                {
                    hidingRot = nextAngle;
                }
                else
                {
                    // Back at rest once hidden, so show() or animateShow can bring it back.
                    hidingRot = 0;
                    hide();
                }
            }
            else if (hidingRot < 0)
            {
                // Showing starts at -1.5 PI, which puts the ring at 180 degrees (the pose hiding
                // ended in), and turns on to -2 PI, which is the same pose as the rest angle of
                // -90 degrees.
                double nextAngle = hidingRot - Belvovan.MsSinceLastUpdate * Properties.Settings.Default.statisticsRingHideShowSpeed;
                if (nextAngle > -2 * Math.PI)
                {
                    hidingRot = nextAngle;
                }
                else
                {
                    // Back at rest; animateHide only starts from 0.
                    hidingRot = 0;
                }
            }

            if (visible)
            {

                double currentAngle = 0;

                // A new list each frame, so labels of removed entries are never drawn.
                labelsToBeDrawn = new List<TextDrawer>();
                Gl.glPushMatrix();

                // The hide/show angle is added to a fixed -90 degree turn about Y.
                Gl.glRotated(-90 - hidingRot * 180 / Math.PI, 0, 1, 0);
                for (int i = 0; i < statisticsList.Count; i++)
                {
                    // While no keyword has grown yet, the current total is 0 and every share is 0.
                    double relTarget = statisticsList[i].Target / totalNumberTarget;
                    double relCurrent = totalNumberCurrent > 0 ? statisticsList[i].Current / totalNumberCurrent : 0;
                    // A major entry fades in over one second (0.001 per ms) and is drawn with its
                    // flash color.
                    if (relTarget >= otherRelativeThreshold)
                    {
                        if (statisticsList[i].FadeOut < 1){
                            statisticsList[i].FadeOut += Belvovan.MsSinceLastUpdate * 0.001;
                            if(statisticsList[i].FadeOut > 1){
                                statisticsList[i].FadeOut = 1;
                            }
                        }
                        // The sweep is the entry's share of the animated total in degrees, scaled
                        // by FadeOut: Current 30 of 120 at full fade gives 90 degrees.
                        drawSegment(rotate + currentAngle, statisticsList[i].FadeOut * relCurrent * 360, statisticsList[i].FlashCounter, statisticsList[i].SegmentColor);
                        // Each label gets a slightly different depth by index.
                        setUpLabel(statisticsList[i].Label, currentAngle + rotate, -0.001 * i);
                        currentAngle += statisticsList[i].FadeOut * relCurrent * 360;
                    }
                    else
                    {
                        // A minor entry is drawn in the plain ring color, without flash, only
                        // while its arc is wider than the gap; as FadeOut falls its arc shrinks
                        // and the Others remainder grows to take its place.
                        if (statisticsList[i].FadeOut * relCurrent * 360 > Properties.Settings.Default.statisticsRingDegreesBetween)
                        {
                            drawSegment(rotate + currentAngle, statisticsList[i].FadeOut * relCurrent * 360, 0, BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f));
                            setUpLabel(statisticsList[i].Label, currentAngle + rotate, -0.001 * i);
                        }
                        currentAngle += statisticsList[i].FadeOut * relCurrent * 360;
                        statisticsList[i].FadeOut -= Belvovan.MsSinceLastUpdate * 0.001;
                        if(statisticsList[i].FadeOut < 0){
                            statisticsList[i].FadeOut = 0;
                        }
                    }
                }
                // The remainder gets its own Others segment and label only when it is at least
                // three gaps wide: with a 2-degree gap, 354 drawn degrees leave 6, which
                // qualifies, and 355 do not; when nothing is drawn yet, no remainder is drawn
                // either.
                if ( (360 - currentAngle >= Properties.Settings.Default.statisticsRingDegreesBetween *3) && ( currentAngle != 0))
                {
                    drawSegment(rotate + currentAngle, 360 - currentAngle, 0, BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f));
                    setUpLabel(labelOther, currentAngle + rotate, 0.001);
                }
                else if (currentAngle != 0)
                {
                    //don't draw the label since it is too short
                    Glu.gluPartialDisk(BelvovanUtil.quadric, Properties.Settings.Default.statisticsRingInnerRadius, Properties.Settings.Default.statisticsRingInnerRadius + Properties.Settings.Default.statisticsRingThickness,
                        (int)((90 - (currentAngle / 4)) + 2), 1, rotate + currentAngle - Properties.Settings.Default.statisticsRingDegreesBetween,
                        360 - currentAngle);
                }

                // Takes back the base quarter turn, so the labels, drawn in white after all the
                // segments, carry only the hide/show rotation.
                Gl.glRotated(90, 0, 1, 0);
                Gl.glColor4f(1f, 1f, 1f, 1f);
                for (int i = 0; i < labelsToBeDrawn.Count; i++)
                {
                    labelsToBeDrawn[i].draw();
                }
                Gl.glPopMatrix();

            }
        }
        
        private void setColor(double colorFactor)
        {
            // Blends the ring and highlight colors by colorFactor through materialsMixer and sets
            // the result as the current GL color.
            float[] color = BelvovanUtil.materialsMixer(BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f), BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingHighLightColor, 1f, 1f), colorFactor);
            Gl.glColor4fv(color);
        }

        private void drawSegment(double startAngle, double sweepAngle, double flashCounter, float[] flashColor)
        {
            // Each segment starts with a tall, narrow tick in the ring color, 0.4 gap-widths wide,
            // marking its boundary.
            Gl.glColor4fv(BelvovanUtil.makeMaterial(Properties.Settings.Default.statisticsRingColor, 1f, 1f));
            Glu.gluPartialDisk(BelvovanUtil.quadric, Properties.Settings.Default.statisticsRingInnerRadius, Properties.Settings.Default.statisticsRingInnerRadius + Properties.Settings.Default.statisticsRingThickness * 2.2,
                2, 1, startAngle, Properties.Settings.Default.statisticsRingDegreesBetween * 0.4);
            
            // While flashing, the body ends two gaps early and a one-gap piece in flashColor
            // follows it, leaving one gap blank at the end; otherwise the body just stops one gap
            // short.
            if (flashCounter > 0)
            {
                // The slice count grows with the sweep as sweep/4 + 2, so a 40-degree arc uses 12
                // slices.
                Glu.gluPartialDisk(BelvovanUtil.quadric, Properties.Settings.Default.statisticsRingInnerRadius, Properties.Settings.Default.statisticsRingInnerRadius + Properties.Settings.Default.statisticsRingThickness,
                    (int)((sweepAngle / 4) + 2), 1, startAngle, sweepAngle - (2 * Properties.Settings.Default.statisticsRingDegreesBetween));

                Gl.glColor4fv(flashColor);
                Glu.gluPartialDisk(BelvovanUtil.quadric, Properties.Settings.Default.statisticsRingInnerRadius, Properties.Settings.Default.statisticsRingInnerRadius + Properties.Settings.Default.statisticsRingThickness,
                    4, 1, startAngle + sweepAngle - 2 * Properties.Settings.Default.statisticsRingDegreesBetween, Properties.Settings.Default.statisticsRingDegreesBetween);
            }
            else
            {
                Glu.gluPartialDisk(BelvovanUtil.quadric, Properties.Settings.Default.statisticsRingInnerRadius, Properties.Settings.Default.statisticsRingInnerRadius + Properties.Settings.Default.statisticsRingThickness,
                    (int)((sweepAngle / 4) + 2), 1, startAngle, sweepAngle - Properties.Settings.Default.statisticsRingDegreesBetween);
                
            }
            
        }

        private void setUpLabel(TextDrawer label, double currentAngle, double depth)
        {
            // Angles here are in degrees and are converted to radians for Math.Sin/Cos.
            double sin = Math.Sin(currentAngle * Math.PI / 180);
            double cos = Math.Cos(currentAngle * Math.PI / 180);

            label.setPosition(depth, (cos) * Properties.Settings.Default.statisticsRingLabelRadius, (sin) * Properties.Settings.Default.statisticsRingLabelRadius);
            // Labels on the negative-sine side align right and those on the positive side align
            // left; within ±0.05 the previous alignment is kept, so labels near 0 or 180 degrees
            // don't flip back and forth.
            if (sin < (-0.05))
            {
                label.Halign = TextDrawer.HAlign.Right;
            }
            else if (0.05 < sin)
            {
                label.Halign = TextDrawer.HAlign.Left;
            }
            
            if (label.Halign == TextDrawer.HAlign.Left)
            {
                // Rotation is in radians: at 30 degrees, a left-aligned label gets 90 - 30 = 60
                // degrees.
                label.Rotation = (90 - currentAngle) * Math.PI / 180;
            }
            else
            {
                label.Rotation = (270 - currentAngle) * Math.PI / 180;
            }
            labelsToBeDrawn.Add(label);
        }

       public void show()
        {
            visible = true;
        }

        public void hide()
        {
            visible = false;
        }

       public void animateHide()
        {
            // Starts hiding only from rest while visible; draw() then advances hidingRot and calls
            // hide() at the end.
            if (visible && hidingRot == 0)
            {
                hidingRot = 0.01;
            }
        }

       public void animateShow()
       {
           if (!visible)
           {
               show();
               // Must follow show(), since draw() renders nothing while hidden.
               hidingRot = - Math.PI*1.5;
           }
       }

       public object[] serialize()
       {
           // Two parallel arrays of names and weights in list order; Current, flash and fade state
           // are not saved.
           string[] keys = new string[statisticsList.Count];
           double[] postcounts = new double[statisticsList.Count];

           for (int i = 0; i < statisticsList.Count; i++)
           {
               keys[i] = statisticsList[i].Name;
               postcounts[i] = statisticsList[i].Target;
           }
           return new object[]{keys, postcounts};
       }

       public void deSerialize(object[] obj)
       {
           // Expects the layout that serialize() returns; the casts throw on anything else.
           string[] keys = (string[])obj[0];
           double[] postcounts = (double[])obj[1];

           for (int i = 0; i < keys.Length; i++)
           {
               // Restored entries start at their saved weight with no grow-in or flash, and with
               // FadeOut 0, so major ones fade in over a second in draw().
               statisticsItem item = new statisticsItem(keys[i], fontSize * Belvovan.ZoomLevel, postcounts[i], false);
               int j = 0;
               // The same ordered insertion as addItem keeps the list valid for BinarySearch.
               while ((j < statisticsList.Count) && (keys[i].CompareTo(statisticsList[j].Name) > 0))
               {
                   j++;
               }
               statisticsList.Insert(j, item);
           }
       }

       #region statisticsItemCompare class
       private class statisticsItemCompare : IComparer<statisticsItem>
       {

           public int Compare(statisticsItem O1, statisticsItem O2)
           {
               
               // Must match the CompareTo ordering used for insertion, or BinarySearch misses
               // names that exist.
               return O1.Name.CompareTo(O2.Name);
           }
       }
       #endregion

        #region Getters and setters
        /// <summary>
        /// degrade() overwrites this value on every update().
        /// </summary>
        public double TotalNumberTarget
        {
            get { return totalNumberTarget; }
            set { totalNumberTarget = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (value)
                {
                    show();
                }
                else
                {
                    hide();
                }
            }
        }

        /// <summary>
        /// A replacement list must already be ordered by Name for addItem's BinarySearch.
        /// </summary>
        public List<statisticsItem> StatisticsList
        {
            get { return statisticsList; }
            set { statisticsList = value; }
        }
        #endregion

       /// <summary>
       /// Base label size, multiplied by Belvovan.ZoomLevel wherever a label is created or resized.
       /// </summary>
       private const float fontSize = 9;
    }
}
