/*
 * Checks the screensaver from outside: it saves settings and state on Escape and reads them back,
 * a second full-screen instance ends by itself, and the tests observe which input ends preview and
 * full-screen runs. The last two tests run a copy under a .scr name with /s and /p arguments.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace QuasaVan.Tests
{
    public class ScreensaverTests
    {
        [Fact]
        public void WindowedStartSavesSettingsAndStateOnEscapeAndReadsThemBack()
        {
            string home = Harness.NewFolder();
            // With no extra wait, the keys arrive three seconds after the window shows; the saved
            // Zoom of -14.4 is compared to three decimal places.
            Harness.RunWindowed(Harness.Bin, home, 0, "KP_Add", "KP_Add", "KP_Add", "e");
            Assert.True(File.Exists(Path.Combine(Harness.DataFolder(home), "state.tws")));
            Assert.Equal(-14.4f, float.Parse(Harness.UserSetting(home, "Zoom"), CultureInfo.InvariantCulture), 3);
            Assert.Equal("False", Harness.UserSetting(home, "ShowEarth"));

            // The second start changes nothing, so what it saves is what it read.
            Harness.RunWindowed(Harness.Bin, home, 0);
            Assert.Equal(-14.4f, float.Parse(Harness.UserSetting(home, "Zoom"), CultureInfo.InvariantCulture), 3);
            Assert.Equal("False", Harness.UserSetting(home, "ShowEarth"));
        }

        static string CopyAsScr()
        {
            string bin = Harness.CopyOfBin();
            string scr = Path.Combine(bin, "Belvovan Screensaver.scr");
            // Overwrites so the copy succeeds even if the file already exists; the config is
            // copied too, because a .NET program reads the config named after its own file.
            File.Copy(Path.Combine(bin, Harness.Screensaver), scr, true);
            File.Copy(Path.Combine(bin, Harness.Screensaver + ".config"), scr + ".config", true);
            return scr;
        }

        [Fact]
        public void ScreensaverRunsOnceAndEndsOnAKey()
        {
            string scr = CopyAsScr();
            string home = Harness.NewFolder();

            Process first = Harness.Start(scr, "/s", home);
            string window = Harness.Window(first);
            // A second start with the same home must exit by itself within 30 s while the first
            // one keeps running.
            Process second = Harness.Start(scr, "/s", home);
            Harness.AssertEnds(second);
            Assert.False(first.HasExited);

            Harness.Keys(window, "x");
            Harness.AssertEnds(first);
        }

        [Fact]
        public void PreviewTakesNoInputWhileFullScreenEndsOnAMouseMove()
        {
            string scr = CopyAsScr();
            string home = Harness.NewFolder();
            // The output of this search is passed to /p as the window the preview is given.
            string root = Harness.Xdotool("search --maxdepth 0 \"\"");

            Process preview = Harness.Start(scr, "/p " + root, home);
            string window = Harness.Window(preview);
            Harness.Xdotool("mousemove 100 100");
            Harness.Xdotool("mousemove 500 400");
            Harness.Xdotool("click 1");
            Harness.Keys(window, "x");
            // Three seconds after the mouse moves, a click and a key, the preview must still be
            // running; Stop then ends it, so the next window search cannot find it.
            Thread.Sleep(3000);
            Assert.False(preview.HasExited, "The preview ended on input.");
            Harness.Stop(preview);

            Process full = Harness.Start(scr, "/s", home);
            Harness.Window(full);
            // Only a pointer move is sent, and the full-screen run must end within 30 s.
            Harness.Xdotool("mousemove 300 300");
            Harness.AssertEnds(full);
        }
    }
}
