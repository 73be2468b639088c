/*
 * Renders a labelled bar chart into a GDI+ bitmap and draws that bitmap as a textured OpenGL quad
 * in the scene, placed from window coordinates. The value setters update the per-bar arrays, then
 * findYLabel picks a rounded axis value and generateChart repaints the bitmap. findYLabel calls
 * doSizeChange when the axis value needs a new layout. generateChart first runs recalculateMax,
 * which sets a target pixels-per-unit scale. draw, called each frame, eases the displayed scale
 * toward that target, repainting until they match, and runs a hide/show animation driven by rot
 * that shrinks or grows the quad about its anchor.
 */
using System;
using System.Drawing;
using Tao.OpenGl;
using QuasaVan.Properties;

namespace QuasaVan
{
    public class BarChart
    {
        public enum VAlign { Top, Middle, Bottom };
        public enum HAlign { Left, Center, Right };

        private bool visible = true;

        /// <summary>
        /// World position of the chart's anchor, computed in doSizeChange from the camera and
        /// windowX/windowY; draw offsets the quad corners from it in y and z.
        /// </summary>
        private double x, y, z;
        private float fontsize;
        private string fontName;
        private VAlign valign;
        private HAlign halign;
        private double rotateAngle;

        /// <summary>
        /// Anchor position in window pixels, mapped to world y/z by doSizeChange and returned
        /// unchanged by getPosition.
        /// </summary>
        private double windowX;
        private double windowY;

        /// <summary>
        /// Bitmap size as returned by BelvovanUtil.roundTo2PowerX; only actualWidth by actualHeight
        /// of it holds the chart, which is why draw scales the texture coordinates.
        /// </summary>
        private int pixelWidth;
        private int pixelHeight;

        // the actual sizes of the screen graph
        private double actualWidth;
        private double actualHeight;

        // the rotation
        private double rot = 0;

        // the next values used to rotate the plaque around each edge, to make it look nice.
        private double baseLeft;
        private double baseRight;
        private double baseTop;
        private double baseBottom;

        /// <summary>
        /// Repainted by generateChart and uploaded as a texture on every draw through
        /// BelvovanUtil.applyImage.
        /// </summary>
        private Bitmap bitmap;
        private Graphics g;
        private Font fnt;

        private int numberOfBars;

        private float barWidth;
        private float totalHeight;

        private float chartWidth;
        private float chartHeight;
        /// <summary>
        /// Pixels per value unit used for painting; draw moves it toward scaleData a step at a time
        /// so bars grow or shrink smoothly.
        /// </summary>
        private float currentScaleData;

        private string[] barLabels;

        /// <summary>
        /// Nullable so a bar can be absent: null bars draw no rectangle and are skipped when
        /// finding the maximum.
        /// </summary>
        private float? [] barValues;
        private Color[] barColors;

        private float textHeight;

        private string chartLabel;

        /// <summary>
        /// Blank pixels kept to the right of the last bar.
        /// </summary>
        private float extraToTheRight = 10;

        /// <summary>
        /// Value mapped to the full chartHeight; recalculateMax keeps it above the tallest bar so
        /// bars never reach the top.
        /// </summary>
        private float maxValue = 1;

        /// <summary>
        /// Target pixels per unit set by recalculateMax as chartHeight / maxValue.
        /// </summary>
        private float scaleData = 1;
        /// <summary>
        /// Rounded axis value drawn with a tick beside the bars; 0 means no axis label is drawn.
        /// </summary>
        private float yLabel = 0;
        /// <summary>
        /// The rounding step findYLabel used last time, compared with the new step to decide
        /// whether the layout must be rebuilt.
        /// </summary>
        private double zeros;

        public BarChart(string chartLabel, int numberOfBars, float barWidth, float totalHeight, float fontsize, string fontName, VAlign valign, HAlign halign, double rotateAngle, double windowX, double windowY)
        {
            this.numberOfBars = numberOfBars;
            this.barWidth = barWidth;
            this.totalHeight = totalHeight;
            this.fontsize = fontsize;
            this.fontName = fontName;
            this.valign = valign;
            this.halign = halign;
            this.rotateAngle = rotateAngle;
            this.windowX = windowX;
            this.windowY = windowY;

            // All bars start null (not drawn) and unlabelled, with the default light colour.
            this.barValues = new float?[numberOfBars];
            this.barLabels = new string[numberOfBars];
            this.barColors = new Color[numberOfBars];
            for (int i = 0; i < this.barColors.Length; i++)
            {
                this.barColors[i] = Settings.Default.barChartLightColor;
            }

            this.chartLabel = chartLabel;

            // Measures text, sizes the bitmap and paints it, so the chart is drawable straight
            // after construction.
            doSizeChange();
        }

        /// <summary>
        /// Picks the axis label by rounding the largest value down to its leading digit, e.g. 347
        /// gives roundNumber 100 and yLabel 300. Non-null values of 1 or less use a step of 0.1 and
        /// no label.
        /// </summary>
        private void findYLabel()
        {
            float yMax = 0;
            for (int i = 0; i < this.barValues.Length; i++)
            {
                if (this.barValues[i] != null && this.barValues[i] > yMax)
                {
                    yMax = (float)this.barValues[i];
                }
            }

            double roundNumber;
            if (yMax > 1)
            {
                roundNumber = Math.Pow(10, Math.Floor(Math.Log10(yMax)));
                this.yLabel = (float)(Math.Floor(yMax / roundNumber)*roundNumber);

                // Relayout is needed only when the step has grown tenfold or more, since the wider
                // label text changes actualWidth; e.g. zeros 10 and roundNumber 100 gives 10. On
                // the first call zeros is 0, so the ratio is infinite and the layout is rebuilt.
                if(((roundNumber/this.zeros) >= 10))
                {
                    // yLabel is already updated here, so doSizeChange measures the new label's
                    // width.
                    this.doSizeChange();
                }
            }
            else
            {
                roundNumber = 0.1;
                this.yLabel = 0;

                if (roundNumber != this.zeros)
                {
                    this.doSizeChange();
                }
            }
            this.zeros = roundNumber;
        }

        public void doSizeChangeAndMove(double x, double y)
        {
            this.windowX = x;
            this.windowY = y;

            doSizeChange();
        }

        public void doSizeChange()
        {
            // x sits defaultPlaneDistance closer to the origin than the camera along its axis,
            // keeping the camera's sign.
            x = Math.Sign(Belvovan.CameraPosition[0]) * (Math.Abs(Belvovan.CameraPosition[0]) - Settings.Default.defaultPlaneDistance);
            // Maps window pixels to canvas units centred on zero; y is negated because window y
            // grows downward, so a point at half the window height lands at y = 0.
            y = -Belvovan.CanvasHeight * (windowY / Belvovan.WindowHeight - 0.5);
            z = Belvovan.CanvasWidth * (windowX / Belvovan.WindowWidth - 0.5);

            if (this.fnt != null) this.fnt.Dispose();
            this.fnt = new Font(this.fontName, this.fontsize);
            // A screen Graphics is used only for measuring text and is disposed before
            // generateChart makes its own.
            this.g = Graphics.FromHwnd(IntPtr.Zero);
            this.textHeight = this.g.MeasureString(chartLabel, fnt).Height;
            // n bars each followed by a gap of 0.2 bar widths, minus the last gap; e.g. 5 bars of
            // 10 px give 10 * (6 - 0.2) = 58 px.
            this.chartWidth = this.barWidth * (this.numberOfBars * 1.2f - 0.2f);
            // Leaves one text height above the bars, one below for labels, and 8 px for tick
            // marks.
            this.chartHeight = this.totalHeight - 2 * textHeight - 8;

            float yLabelWidth = Math.Max(this.g.MeasureString(chartLabel, this.fnt).Width, this.g.MeasureString(yLabel.ToString(), this.fnt).Width);
            // The left column must fit the wider of the chart label and the axis label, plus 14 px
            // of spacing before the bars.
            this.actualWidth = this.chartWidth + this.extraToTheRight + yLabelWidth + 14;
            this.actualHeight = this.totalHeight;
            this.pixelWidth = BelvovanUtil.roundTo2PowerX(this.actualWidth);
            this.pixelHeight = BelvovanUtil.roundTo2PowerX(this.actualHeight);
            this.g.Dispose();

            generateChart();
        }

        /// <summary>
        /// Paints the whole chart into a fresh bitmap: axis label and tick, chart label, then each
        /// bar with its label and tick. Everything is scaled by currentScaleData, not scaleData, so
        /// the animated scale shows. Exceptions are caught and discarded.
        /// </summary>
        private void generateChart()
        {
            // Runs first so scaleData matches the current values before draw starts easing toward
            // it.
            recalculateMax();

            try
            {
                this.bitmap = new Bitmap(this.pixelWidth, this.pixelHeight);
                this.g = Graphics.FromImage(this.bitmap);

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                Pen p = new Pen(Settings.Default.barChartTextColor);
                SolidBrush sb;
                SolidBrush textbrush = new SolidBrush(Settings.Default.barChartTextColor);

                // Left edge of the first bar; the label column lies left of it and extraToTheRight
                // to the right of the last bar.
                float barx = (float)this.actualWidth - this.chartWidth - extraToTheRight;

                if (this.yLabel > 0)
                {
                    float xLabel = barx - g.MeasureString(this.yLabel.ToString(), fnt).Width - 14;
                    // The baseline of the bars is at chartHeight + textHeight, so a value's top is
                    // that minus value * scale.
                    float yPos = this.chartHeight - this.yLabel*this.currentScaleData + this.textHeight;

                    // Raising the text by about a third of its height sets it roughly level with
                    // the tick.
                    g.DrawString(this.yLabel.ToString(), fnt, textbrush, xLabel, yPos - 0.35f*this.textHeight);
                    g.DrawLine(p, barx - 12, yPos, barx - 8, yPos);
                }

                g.DrawString(chartLabel, fnt, textbrush, barx - g.MeasureString(chartLabel, fnt).Width - 14, this.chartHeight + 8 + this.textHeight);
                for (int i = 0; i < this.numberOfBars; i++)
                {
                    if(this.barValues[i] != null)
                    {
                        sb = new SolidBrush(this.barColors[i]);
                        // Bar i starts 1.2 bar widths after bar i - 1; e.g. with barWidth 10 the
                        // third bar (i = 2) starts 24 px after barx.
                        g.FillRectangle(sb, barx + this.barWidth * 1.2f * i, this.chartHeight - (float)this.barValues[i] * this.currentScaleData + textHeight, this.barWidth, (float)this.barValues[i] * this.currentScaleData);
                        sb.Dispose();
                    }

                    if (this.barLabels[i] != null)
                    {
                        // Works out to barx + 1.2 * barWidth * i minus half the text width, so
                        // each label is centred on the bar's left edge, where its tick is drawn.
                        float xpos = barx + this.barWidth * (1.2f * i - 0.5f) + (this.barWidth - g.MeasureString(this.barLabels[i], fnt).Width) * 0.5f;
                        g.DrawLine(p, barx + this.barWidth * (1.2f * i), this.chartHeight + 2 + this.textHeight, barx + this.barWidth * (1.2f * i), this.chartHeight + 6 + this.textHeight);

                        g.DrawString(this.barLabels[i], this.fnt, textbrush, xpos, this.chartHeight + 8 + this.textHeight);
                    }
                }

                p.Dispose();
                textbrush.Dispose();
                g.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Advances the hide/show animation and the scale easing, then draws the chart as a quad in
        /// the plane x = this.x, facing -x. Any rot other than 0 shrinks the quad by cos(rot). A
        /// positive rot grows to π/2, where the quad has zero size. A negative rot falls until it
        /// passes -2π.
        /// </summary>
        public void draw()
        {
            if (this.rot > 0)
            {
                double newRot = this.rot + Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (newRot < Math.PI / 2)
                {
                    this.rot = newRot;
                }
                else
                {
                    // Back at rest once hidden, so show() or animateShow can bring it back.
                    this.rot = 0;
                    this.hide();
                }
            }
            else if(this.rot < 0)
            {
                double newRot = this.rot - Belvovan.MsSinceLastUpdate * Settings.Default.textHideShowSpeed;
                if (newRot > -2*Math.PI)
                {
                    this.rot = newRot;
                }
                else
                {
                    // Reaching -2π means cos is back to 1, so the quad is full size and the
                    // animation ends.
                    this.rot = 0;
                }
            }

            if (visible == true)
            {
                // re-calc
                if(this.currentScaleData != this.scaleData)
                {
                    // Moves a fraction of the remaining gap, scaled by frame time and capped at
                    // all of it; at 16 ms a frame that is 6.4% per frame. It snaps once within
                    // 0.01, so the repaint below stops.
                    this.currentScaleData += (this.scaleData - this.currentScaleData) * (float)Math.Min(Belvovan.MsSinceLastUpdate * 0.004, 1);
                    if (Math.Abs(this.scaleData - this.currentScaleData) < 0.01)
                    {
                        this.currentScaleData = this.scaleData;
                    }

                    generateChart();
                }

                // original
                this.baseTop = 0;
                this.baseLeft = 0;

                if (valign == VAlign.Bottom)
                {
                    // baseTop is the distance from the anchor up to the top edge in world units:
                    // the full height for Bottom, half for Middle, zero for Top. baseLeft works
                    // the same way horizontally.
                    this.baseTop = actualHeight * Belvovan.PixelMappingScale;
                }
                else if (valign == VAlign.Middle)
                {
                    this.baseTop = actualHeight * Belvovan.PixelMappingScale / 2;
                }

                if (halign == HAlign.Center)
                {
                    this.baseLeft = actualWidth * Belvovan.PixelMappingScale / 2;
                }
                else if (halign == HAlign.Right)
                {
                    this.baseLeft = actualWidth * Belvovan.PixelMappingScale;
                }

                // The remaining extent below and to the right of the anchor, so each pair adds up
                // to the full size.
                this.baseRight = actualWidth * Belvovan.PixelMappingScale - this.baseLeft;
                this.baseBottom = actualHeight * Belvovan.PixelMappingScale - this.baseTop;

                // Rot anim
                double cosRot=Math.Cos(this.rot);
                this.baseLeft *= cosRot;
                this.baseRight *= cosRot;
                this.baseTop *= cosRot;
                this.baseBottom *= cosRot;

                // Rot orig
                double sin = Math.Sin(this.rotateAngle);
                double cos = Math.Cos(this.rotateAngle);

                // Each corner is its (vertical, horizontal) offset from the anchor, rotated by
                // rotateAngle, with [0] added to y and [1] to z. At angle 0, top-left becomes
                // (baseTop, -baseLeft).
                double[] tl = new double[] {
                                    -this.baseLeft * sin + this.baseTop * cos,
                                    -this.baseLeft * cos - this.baseTop * sin
                                };

                double[] tr = new double[] {
                                    this.baseRight * sin + this.baseTop * cos,
                                    this.baseRight * cos - this.baseTop * sin
                                };

                double[] bl = new double[] {
                                    -this.baseBottom * cos - this.baseLeft *sin,
                                    this.baseBottom * sin - this.baseLeft * cos
                                };

                double[] br = new double[] {
                                    this.baseRight * sin - this.baseBottom * cos,
                                    this.baseRight * cos + this.baseBottom * sin
                                };

                // Fraction of the padded bitmap the chart fills, e.g. 200 of 256 px gives 0.78125,
                // so the padding is not shown.
                float TextureAntalX = (float)actualWidth/this.pixelWidth;
                float TextureAntalY = (float)actualHeight/this.pixelHeight;

                Gl.glEnable(Gl.GL_TEXTURE_2D);
                BelvovanUtil.applyImage(this.bitmap);

                Gl.glBegin(Gl.GL_QUADS);
                Gl.glNormal3f(-1, 0, 0);

                Gl.glTexCoord2f(0, 0);
                Gl.glVertex3d(x, y + tl[0], z + tl[1]);

                Gl.glTexCoord2f(0, TextureAntalY);
                Gl.glVertex3d(x, y + bl[0], z + bl[1]);

                Gl.glTexCoord2f(TextureAntalX, TextureAntalY);
                Gl.glVertex3d(x, y + br[0], z + br[1]);

                Gl.glTexCoord2f(TextureAntalX, 0);
                Gl.glVertex3d(x, y + tr[0], z + tr[1]);

                Gl.glEnd();
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }
        }

        /// <summary>
        /// Keeps maxValue at 1.5 times the largest value, but resets it only when a bar exceeds it
        /// or the largest value falls below two-thirds of it. This avoids rescaling on every small
        /// change. E.g. max 10 gives 15; max 12 keeps 15; max 16 gives 24. With no positive values
        /// maxValue stays as it was.
        /// </summary>
        private void recalculateMax()
        {
            float max = 0;
            for (int i = 0; i < this.numberOfBars; i++)
            {
                if (this.barValues[i] != null && this.barValues[i] > max)
                {
                    max = (float)this.barValues[i];
                }
            }

            if(max > 0)
            {
                if (max > this.maxValue || max*1.5 < this.maxValue)
                {
                    this.maxValue = max*1.5f;
                }
            }

            this.scaleData = this.chartHeight / this.maxValue;
        }

        /// <summary>
        /// Moves every bar's value, label and colour left by steps (clamped to 0..numberOfBars).
        /// Freed bars at the end get value 0, no label and the default colour. The bitmap is not
        /// repainted here; it changes on the next generateChart call.
        /// </summary>
        public void shiftLeft(int steps)
        {
            if (steps > numberOfBars)
            {
                steps = numberOfBars;
            }
            if (steps < 0)
            {
                steps = 0;
            }
            int i;
            for (i = 0; i < this.numberOfBars - steps; i++)
            {
                this.barValues[i] = this.barValues[i + steps];
                this.barLabels[i] = this.barLabels[i + steps];
                this.barColors[i] = this.barColors[i + steps];
            }

            for (; i < this.numberOfBars; i++)
            {
                this.barValues[i] = 0;
                this.barLabels[i] = null;
                this.barColors[i] = Settings.Default.barChartLightColor;
            }
        }

        /// <summary>
        /// Every value change recomputes the axis label before repainting, so the layout and label
        /// stay in step with the data.
        /// </summary>
        public void setValueOfBar(int index, float value)
        {
            this.barValues[index] = value;
            findYLabel();
            generateChart();
        }

        public void addToBar(int index)
        {
            addToBar(index, 1);
        }

        public void addToBar(int index, float value)
        {
            if (this.barValues[index] != null)
            {
                this.barValues[index] += value;
            }
            else
            {
                this.barValues[index] = value;
            }

            findYLabel();
            generateChart();
        }

        /// <summary>
        /// Stores the caller's array itself, not a copy. generateChart, recalculateMax and
        /// shiftLeft index up to numberOfBars, so it needs at least that many entries; the same
        /// holds for setLabels and setColors.
        /// </summary>
        public void setValues(float?[] values)
        {
            this.barValues = values;
            findYLabel();
            generateChart();
        }

        public void setLabelOfBar(int index, string text)
        {
            this.barLabels[index] = text;
            generateChart();
        }

        public void setLabels(string[] labels)
        {
            this.barLabels = labels;
            generateChart();
        }

        public void setColorOfBar(int index, Color color)
        {
            this.barColors[index] = color;
            generateChart();
        }

        public void setColors(Color[] colors)
        {
            this.barColors = colors;
            generateChart();
        }

        public float? getValueOfBar(int index)
        {
            return this.barValues[index];
        }

        public int NumberOfBars
        {
            get
            {
                return this.numberOfBars;
            }
        }

        public void show()
        {
            this.visible = true;
        }

        public void hide()
        {
            this.visible = false;
        }
        /// <summary>
        /// Starts the hide animation only when shown and at rest; a small positive rot makes draw
        /// grow it until the chart hides.
        /// </summary>
        public void animateHide()
        {
            if (this.visible == true && this.rot == 0)
            {
                this.rot = 0.01;
            }
        }
        /// <summary>
        /// Makes the chart visible at once with a negative rot, which draw runs down past -2π while
        /// the quad is scaled by cos(rot).
        /// </summary>
        public void animateShow()
        {
            if (this.visible == false)
            {
                this.show();
                this.rot = -3 * MathHelper.PiOver2;
            }
        }
        public bool Visible
        {
            get
            {
                return this.visible;
            }
        }

        public void setPosition(double windowX, double windowY)
        {
            this.windowX = windowX;
            this.windowY = windowY;
            doSizeChange();
        }

        /// <summary>
        /// rotateAngle is only read in draw, so the new angle shows from the next frame.
        /// </summary>
        public double Rotation
        {
            set
            {
                this.rotateAngle = value;
                generateChart();
            }
        }

        public double Width
        {
            get
            {
                return actualWidth;
            }
        }

        public double Height
        {
            get
            {
                return actualHeight;
            }
        }

        public VAlign Valign
        {
            get
            {
                return valign;
            }
            set
            {
                valign = value;
                generateChart();
            }
        }

        public HAlign Halign
        {
            get
            {
                return halign;
            }
            set
            {
                halign = value;
                generateChart();
            }
        }

        /// <summary>
        /// Returns a new array of the window anchor, [0] = x and [1] = y, so changing it does not
        /// move the chart.
        /// </summary>
        public double[] getPosition()
        {
            double[] position = new double[2];
            position[0] = this.windowX;
            position[1] = this.windowY;
            return position;
        }
    }
}
