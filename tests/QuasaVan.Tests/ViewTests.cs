using System;
using System.Drawing;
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
            Assert.Equal("one\r\ntwo", BelvovanUtil.truncateAndFilter("\none\ntwo", font, 1000, -1, false));

            // A width between one and two characters still moves on a character a row.
            float width;
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                width = graphics.MeasureString("m", font).Width * 1.5f;
            Task<string> rows = Task.Run(() => BelvovanUtil.truncateAndFilter("mmmmmm", font, width, -1, true));
            Assert.True(rows.Wait(10000), "Splitting into rows did not end.");
            Assert.Equal("m\r\nm\r\nm\r\nm\r\nm\r\nm", rows.Result);
        }

        [Fact]
        public void AnImageFromAMissingFileIsBlank()
        {
            ImageDrawer image = new ImageDrawer("/nonexistent/missing.png", 20, 20);
            image.doSizeChange();
            Assert.Equal(1, image.Width);
        }
    }
}
