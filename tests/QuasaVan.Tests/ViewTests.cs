/*
 * Calls view code directly: text splitting in BelvovanUtil.truncateAndFilter, the day bars that
 * Statistics builds from statistics.xml, and ImageDrawer given a missing file. Results rest on the
 * system's font measuring and on polling where loading may lag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace QuasaVan.Tests
{
    public class ViewTests
    {
        [Fact]
        public void RowsBreakAtLoneNewlinesAndEachKeepsACharacter()
        {
            Font font = new Font("arial", 8);
            // The leading newline gives no empty row, and the lone newline between the words comes
            // back as CRLF.
            Assert.Equal("one\r\ntwo", BelvovanUtil.truncateAndFilter("\none\ntwo", font, 1000, -1, false));

            // A width between one and two characters still moves on a character a row.
            float width;
            // Measures against the screen; 1.5 times the width of one m fits one character but not
            // two, so each row must take exactly one.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                width = graphics.MeasureString("m", font).Width * 1.5f;
            // Runs on a task with a 10 s wait, so a split that never finishes fails the test
            // instead of hanging it.
            Task<string> rows = Task.Run(() => BelvovanUtil.truncateAndFilter("mmmmmm", font, width, -1, true));
            Assert.True(rows.Wait(10000), "Splitting into rows did not end.");
            Assert.Equal("m\r\nm\r\nm\r\nm\r\nm\r\nm", rows.Result);
        }

        [Fact]
        public void DayBarsEndAtTheNewestOfManyDaysAndEmptyHoursAreSkipped()
        {
            Belvovan.dataFolder = Harness.NewFolder();
            DateTime today = DateTime.UtcNow.Date;
            // Forty days ending today, oldest first, each counting its own index: the day 39 days
            // ago counts 0 and today counts 39.
            string days = string.Concat(Enumerable.Range(0, 40).Select(i => today.AddDays(i - 39)).Select((d, i) =>
                "<count y=\"" + d.Year + "\" m=\"" + d.Month + "\" d=\"" + d.Day + "\">" + i + "</count>"));
            // The hour element is left empty, so the file must load with no hours at all.
            File.WriteAllText(Path.Combine(Belvovan.dataFolder, "statistics.xml"), "<stats><hour></hour><day>" + days + "</day></stats>");

            Statistics statistics = new Statistics();
            // Reads the private days field by reflection, then polls because the bars may not be
            // filled yet.
            BarChart dayBars = (BarChart)typeof(Statistics).GetField("days", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(statistics);
            for (int i = 0; i < 50 && dayBars.getValueOfBar(27) == null; i++)
                Thread.Sleep(200);
            // Bar 27 holds today's 39 and bar 0 holds 12, the count from 27 days earlier, so the
            // chart shows the newest 28 days and drops the older twelve.
            Assert.Equal(39f, dayBars.getValueOfBar(27));
            Assert.Equal(12f, dayBars.getValueOfBar(0));
        }

        [Fact]
        public void AnImageFromAMissingFileIsBlank()
        {
            ImageDrawer image = new ImageDrawer("/nonexistent/missing.png", 20, 20);
            image.doSizeChange();
            // Asked for 20 by 20, the image from a missing file is only 1 wide after a size
            // change.
            Assert.Equal(1, image.Width);
        }
    }
}
