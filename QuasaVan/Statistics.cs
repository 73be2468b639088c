/*
 * Shows blog post counts as two bar charts, one with 24 hourly bars and one with 28 daily bars,
 * and keeps them current. A thread-pool timer runs loadData hourly: it downloads a zipped XML
 * file, extracts it into the data folder and parses the hour and day counts. fillInData matches
 * the counts to bars by age and then relabels and recolours them. Two more timers fire on each
 * full local hour and at local midnight, shifting the charts one bar left so the newest bar
 * follows the clock. addToNow adds to the newest bar of both charts between loads. Show, hide,
 * draw and resize calls go to both charts.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace QuasaVan
{
    class Statistics
    {
        /// <summary>
        /// One hour in milliseconds; also used as the period of the hour-shift timer.
        /// </summary>
        private const int msTillNewLoadData = 3600000;
        private const int msTillNewTry = 60000;
        private string s3url;

        private DateTime currentTime = DateTime.Now;
        private List<ItemHour> statListHour;
        private List<ItemDay> statListDay;
        private BarChart hours;
        private BarChart days;
        private System.Threading.Timer tLoadData;
        private System.Threading.Timer tChangeDay;
        private System.Threading.Timer tChangeHour;
        private int currentMsTillNewTry = msTillNewTry;
        /// <summary>
        /// True until fillInData has run once; only that first run estimates a partly elapsed
        /// newest bar.
        /// </summary>
        private bool firstLoad = true;

        public Statistics() {
            s3url = BelvovanUtil.fetchS3Url("statsurl");
            // The 24 and 28 match the bar counts fillInData fills. The hour chart is anchored 20
            // px from the right edge, and the day chart is anchored to its left with 20 px more
            // spacing.
            hours = new BarChart("Blog posts / hour", 24, 7, 80, 7, "arial", BarChart.VAlign.Bottom,
                BarChart.HAlign.Right, 0, Belvovan.WindowWidth - 20, Belvovan.WindowHeight - 18);
            days = new BarChart("Blog posts / day", 28, 7, 80, 7, "arial", BarChart.VAlign.Bottom,
                BarChart.HAlign.Right, 0, Belvovan.WindowWidth - hours.Width - 40, Belvovan.WindowHeight - 18);

            tLoadData = new System.Threading.Timer(new TimerCallback(loadData));
            tLoadData.Change(3000, msTillNewLoadData);

            tChangeDay = new System.Threading.Timer(new TimerCallback(changeDay));
            // The first shift happens at the next local midnight and then every 86400000 ms (24
            // h).
            tChangeDay.Change(msToNextFullDay(), 86400000);

            tChangeHour = new System.Threading.Timer(new TimerCallback(changeHour));
            // The first shift happens at the next full hour and then every hour.
            tChangeHour.Change(msToNextFullHour(), msTillNewLoadData);
        }

        private int msToNextFullDay() {
            DateTime now = DateTime.Now;
            // Milliseconds left until local midnight; at 23:00:00.000 this is 86400000 - 82800000
            // = 3600000.
            return 86400000 - (((now.Hour * 60 + now.Minute) * 60 + now.Second) * 1000 + now.Millisecond);
        }

        private int msToNextFullHour() {
            DateTime now = DateTime.Now;
            // Milliseconds left until the next full hour; at 10:45:30.250 this is 3600000 -
            // 2730250 = 869750.
            return msTillNewLoadData - ((now.Minute * 60 + now.Second) * 1000 + now.Millisecond);
        }

        private void changeDay(object state) {
            // The bars move left, so labels and colours are recomputed for the times each position
            // now stands for.
            days.shiftLeft(1);
            setDayLabelsAndColors();
        }

        private void changeHour(object state) {
            hours.shiftLeft(1);
            setHourLabelsAndColors();
        }
            
        private void loadData(Object state) {
            // download file
            string statFileName = QuasaVan.Properties.Settings.Default.statFileName;
            try
            {
                // The old zip is removed first, so the archive that gets opened is the one just
                // downloaded.
                File.Delete(Belvovan.dataFolder + "\\" + statFileName + ".zip");
                WebClient client = new WebClient();
                client.DownloadFile(s3url, Belvovan.dataFolder + "\\" + statFileName + ".zip");

                using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(Belvovan.dataFolder + "\\" + statFileName + ".zip"))
                {
                    // The previously extracted file is removed before ExtractAll writes the new
                    // one under the same name.
                    File.Delete(Belvovan.dataFolder + "\\" + statFileName);
                    z.ExtractAll(Belvovan.dataFolder);
                }
            }
            catch (System.Net.WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if ((response != null) && (response.StatusCode == HttpStatusCode.Forbidden)) {
                    String currUrl = BelvovanUtil.fetchS3Url("statsurl");
                    if ((currUrl != null) && (currUrl != s3url)) {
                        // After a 403, a changed URL brings a retry in 5 s and resets the backoff;
                        // an unchanged URL waits 60, 120, 180 s and so on.
                        tLoadData.Change(5000, msTillNewLoadData);
                        currentMsTillNewTry = msTillNewTry;
                    }
                    else {
                        tLoadData.Change(currentMsTillNewTry, msTillNewLoadData);
                        currentMsTillNewTry += msTillNewTry;
                    }
                    // A null fetch keeps the old URL, so the next download is refused again and
                    // comes back here.
                    if (currUrl != null) s3url = currUrl;
                }
                else {
                    tLoadData.Change(msTillNewTry, msTillNewLoadData);
                }
            }
            catch (System.IO.IOException e)
            {
            }
            catch (Exception e)
            {
            }

            // Parsing runs even when the download failed, so in that case the file left from an
            // earlier successful extraction is read and shown again.
            XmlTextReader r = null;
            try {
                r = new XmlTextReader(Belvovan.dataFolder + "\\" + statFileName);
                r.XmlResolver = null;
                while (r.Read()) 
                { 
                    if (r.NodeType == XmlNodeType.Element) 
                    {
                        if (r.LocalName.Equals("hour"))
                        {
                            statListHour = new List<ItemHour>();
                            while (r.Read()) // Do a read to get child elements
                            {
                                if (r.NodeType == XmlNodeType.Element) {
                                    if (r.LocalName.Equals("count")) {
                                        // Attributes are read by position as year, month, day and
                                        // hour, so their order in the file matters; a missing or
                                        // non-numeric one throws and stops the whole parse.
                                        DateTime readTime = new DateTime(Convert.ToInt32(r.GetAttribute(0)), Convert.ToInt32(r.GetAttribute(1)),
                                                Convert.ToInt32(r.GetAttribute(2)), Convert.ToInt32(r.GetAttribute(3)), 0, 0);
                                        Int32 howMany = Convert.ToInt32(r.ReadString());
                                        statListHour.Add(new ItemHour(readTime, howMany));
                                    }
                                    else {
                                        // The first element that is not a count ends the hour list
                                        // and leaves the reader on that element, which is checked
                                        // next.
                                        break;
                                    }
                                }
                            }

                            // Day counts are read only when the day element comes straight after
                            // the hour counts; a day element anywhere else is not read.
                            if (r.LocalName.Equals("day"))
                            {
                                statListDay = new List<ItemDay>();
                                while (r.Read()) // Do a read to get child elements
                                {
                                    if (r.NodeType == XmlNodeType.Element) {
                                        if (r.LocalName.Equals("count")) {
                                            DateTime readTime = new DateTime(Convert.ToInt32(r.GetAttribute(0)), Convert.ToInt32(r.GetAttribute(1)),
                                                    Convert.ToInt32(r.GetAttribute(2)), 0, 0, 0);
                                            Int32 howMany = Convert.ToInt32(r.ReadString());
                                            statListDay.Add(new ItemDay(readTime, howMany));
                                        }
                                        else {
                                            break;
                                        }
                                    }
                                }
                            } // days
                        } // hours
                    }
                }
                // Reached only when parsing finished without a caught exception; otherwise the
                // charts keep their previous values.
                fillInData();
                setDayLabelsAndColors();
                setHourLabelsAndColors();
            }
            catch (System.IO.FileNotFoundException e) {
            }
            catch (System.Xml.XmlException e) {
            }
            catch (System.IO.IOException e) {
            }
            catch (FormatException e) {
            }
            
            if (r!=null) {
                r.Close();
            }
        }

        /// <summary>
        /// Matches entries to bars by how old the newest entry is. Entry times are compared with
        /// the current UTC time, so they are taken as UTC. Bars with no matching entry keep their
        /// earlier values.
        /// </summary>
        private void fillInData() {
            int startIndex;
            if (statListDay != null && statListDay.Count > 0) {
                // The last entry is treated as the newest. startIndex counts the whole days since
                // then, less the entries beyond 29, so bar i takes entry i+startIndex+1; with 40
                // entries and the newest from today, bars 0 to 27 take entries 12 to 39.
                TimeSpan ts = DateTime.Now.ToUniversalTime().Subtract(statListDay[statListDay.Count - 1].When);
                startIndex = (int)Math.Floor(ts.TotalDays) + statListDay.Count - 29;
                for (int i = 0; i < 28; i++) {
                    if ((((i + startIndex + 1) >= 0) && ((i + startIndex + 1) < statListDay.Count)))
                    {
                        days.setValueOfBar(i, statListDay[i + startIndex + 1].HowMany);
                    }
                    else if ((i == 27) && firstLoad && (days.getValueOfBar(i-1) != null)) {
                        days.setValueOfBar(i, (float)days.getValueOfBar(i - 1) 
                            * DateTime.Now.ToUniversalTime().Hour/24);
                    }
                }
            }

            if (statListHour != null && statListHour.Count > 0) { 
                TimeSpan ts = DateTime.Now.ToUniversalTime().Subtract(statListHour[statListHour.Count-1].When);
                // Same rule as for days, with 25: with 30 entries and the newest one an hour old,
                // startIndex = 6, bars 0 to 22 take entries 7 to 29, and bar 23 has no entry.
                startIndex = (int)Math.Floor(ts.TotalHours) + statListHour.Count - 25;
                for (int i = 0; i < 24; i++) {
                    if ((((i + startIndex + 1) >= 0) && ((i + startIndex + 1) < statListHour.Count)))
                    {
                        hours.setValueOfBar(i, statListHour[i + startIndex + 1].HowMany);
                    }
                    else if ((i == 23) && firstLoad && (hours.getValueOfBar(i - 1) != null)) {
                        // In that case, on the first load bar 23 gets bar 22 scaled by the minutes
                        // passed; at 15 minutes past the hour that is bar 22 times 0.25.
                        hours.setValueOfBar(i, (float)hours.getValueOfBar(i - 1) * DateTime.Now.ToUniversalTime().Minute / 60f);
                    }
                }
            }
            // Cleared after the first run even if neither list had entries, so the estimate is
            // never tried again.
            firstLoad = false;
        }

        private void setDayLabelsAndColors() {
            DateTime when;

            String weekday;
            for (int i = 0; i < days.NumberOfBars; i++) {
                // Bar i stands for the local day NumberOfBars - i - 1 days back, so the last bar
                // is today.
                when = DateTime.Now.ToUniversalTime().Subtract(new TimeSpan(days.NumberOfBars - i - 1, 0, 0, 0)).ToLocalTime();
                if (when.DayOfWeek == DayOfWeek.Monday) {
                    // Only Mondays get a label, in the form day number and short month name.
                    days.setLabelOfBar(i, when.ToString("dd' 'MMM"));
                }
                else {
                    days.setLabelOfBar(i, null);
                }

                if (i == days.NumberOfBars - 1) {
                    days.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartActiveColor);
                }
                else if (((int)when.DayOfWeek % 6) == 0) {
                    days.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartDarkColor);
                }
                else {
                    days.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartLightColor);
                }

            }
        }

        private void setHourLabelsAndColors() {
            DateTime when;
            bool dark = false;

            for (int i = 0; i < hours.NumberOfBars; i++) {
                // Bar i stands for the local hour NumberOfBars - i - 1 hours back, so the last bar
                // is the current hour.
                when = DateTime.Now.ToUniversalTime().Subtract(new TimeSpan(hours.NumberOfBars - i - 1, 0, 0)).ToLocalTime();

                if (when.Hour == 0) {
                    // Once the first local midnight bar is reached the flag stays set, so every
                    // bar from midnight on uses barChartLightColor and earlier bars use
                    // barChartDarkColor.
                    dark = true;
                }

                if ((when.Hour % 6) == 0)
                {
                    // Only hours 0, 6, 12 and 18 get a label, such as "06:00".
                    hours.setLabelOfBar(i, when.ToString("HH") + ":00");
                }
                else {
                    hours.setLabelOfBar(i, null);
                }

                if (i == hours.NumberOfBars - 1) {
                    hours.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartActiveColor);
                }
                else if (dark) {
                    hours.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartLightColor);
                }
                else {
                    hours.setColorOfBar(i, QuasaVan.Properties.Settings.Default.barChartDarkColor);
                }

            }
        }

        public void doSizeChange()
        {
            hours.doSizeChangeAndMove(Belvovan.WindowWidth - 20, Belvovan.WindowHeight - 18);
            // The day chart is anchored hours.Width + 20 px further left than the hour chart, the
            // same layout the constructor uses.
            days.doSizeChangeAndMove(Belvovan.WindowWidth - hours.Width - 40, Belvovan.WindowHeight - 18);
        }

        public void draw()
        {
            hours.draw();
            days.draw();
        }

        /// <summary>
        /// Adds to the newest bar of both charts; zero and negative values are ignored.
        /// </summary>
        public void addToNow(int value)
        {
            if (value > 0)
            {
                hours.addToBar(hours.NumberOfBars - 1, value);
                days.addToBar(days.NumberOfBars - 1, value);
            }
        }

        public void addToNow()
        {
            addToNow(1);
        }

        public void animateShow()
        {
            hours.animateShow();
            days.animateShow();
        }

        public void animateHide()
        {
            hours.animateHide();
            days.animateHide();
        }

        public bool Visible
        {
            // Reports only the hour chart; the setter keeps both charts in the same state.
            get { return hours.Visible; }
            set
            {
                if (value == true)
                {
                    hours.show();
                    days.show();
                }
                else
                {
                    hours.hide();
                    days.hide();
                }
            }
        }
    }

    /// <summary>
    /// An immutable pair of a day and its count, read from one count element of the day list.
    /// </summary>
    class ItemDay {
        private DateTime when;
        private int howMany;

        public DateTime When {
            get{return when;}
        }

        public int HowMany {
            get { return howMany; }
        }

        public ItemDay(DateTime when, int howMany)
        {
            this.when = when;
            this.howMany = howMany;
        }

    }

    /// <summary>
    /// An immutable pair of an hour and its count, read from one count element of the hour list.
    /// </summary>
    class ItemHour
    {
        private DateTime when;
        private int howMany;

        public DateTime When
        {
            get { return when; }
        }

        public int HowMany
        {
            get { return howMany; }
        }

        public ItemHour(DateTime when, int howMany)
        {
            this.when = when;
            this.howMany = howMany;
        }
    }
}
