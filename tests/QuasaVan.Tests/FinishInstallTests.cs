/*
 * Runs FinishInstall.exe as a separate process with a fresh home folder and checks the files it
 * leaves behind. One test installs with a starred serial, three starred flags and an install
 * folder, then uninstalls; the other installs with no further arguments. Because the program's
 * paths fall at the root, the first test writes its inputs there and deletes them itself
 * afterwards.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace QuasaVan.Tests
{
    /// <summary>
    /// Under Mono the system and start menu folders are empty, so FinishInstall's paths fall at the
    /// file system's root.
    /// </summary>
    public class FinishInstallTests
    {
        const string Scr = "/Belvovan Screensaver.scr";

        static void finishInstall(string home, params string[] arguments)
        {
            // Each argument is wrapped in double quotes, so "Install" and "*1" become "Install"
            // "*1", and an install folder containing spaces stays a single argument.
            Process process = Harness.Start(Path.Combine(Harness.Bin, "FinishInstall.exe"), "\"" + string.Join("\" \"", arguments) + "\"", home);
            // WaitForExit gives false after 30 seconds, which fails the test instead of leaving it
            // hanging.
            Assert.True(process.WaitForExit(30000));
        }

        [Fact]
        public void InstallRenamesToScrKeepsTheSerialAndLinksAndUninstallRemovesThem()
        {
            string home = Harness.NewFolder();
            string install = Harness.NewFolder();
            Directory.CreateDirectory(Path.Combine(home, "Desktop"));
            File.WriteAllText("/Belvovan Screensaver.exe", "exe");
            File.WriteAllText("/Belvovan Screensaver.exe.config", "config");
            File.WriteAllText(Path.Combine(install, "BelvovanBanner.jpg"), "");
            File.WriteAllText(Path.Combine(install, "Belvovan.ico"), "");
            string desktopLink = Path.Combine(home, "Desktop", "Belvovan Screensaver.lnk");
            try
            {
                finishInstall(home, "Install", "*ABCD-1234", "*1", "*1", "*0", install + "/");
                Assert.Equal("exe", File.ReadAllText(Scr));
                Assert.Equal("config", File.ReadAllText(Scr + ".config"));
                Assert.False(File.Exists("/Belvovan Screensaver.exe"));
                // The serial's leading star is dropped: serial.tws holds ABCD-1234.
                Assert.Equal("ABCD-1234", File.ReadAllText(Path.Combine(Harness.DataFolder(home), "serial.tws")));
                // The banner and icon placed in the install folder are gone after the install.
                Assert.Empty(Directory.GetFiles(install));
                // The shortcut stub saves its target path as the link file's text, so reading the
                // file shows where the link points, built from the install folder passed with its
                // trailing slash.
                Assert.Equal(install + "/Belvovan Screensaver.exe", File.ReadAllText(desktopLink));
                Assert.True(File.Exists("/Belvovan Screensaver.lnk"));

                finishInstall(home, "Uninstall");
                Assert.False(File.Exists(Scr));
                Assert.False(File.Exists(Scr + ".config"));
                Assert.False(File.Exists(desktopLink));
                Assert.False(File.Exists("/Belvovan Screensaver.lnk"));
            }
            finally
            {
                // These files sit at the root, outside the temporary folders, so they are removed
                // here whether or not an assert failed; File.Delete does nothing for a file that
                // is absent.
                foreach (string file in new[] { "/Belvovan Screensaver.exe", "/Belvovan Screensaver.exe.config", Scr, Scr + ".config", "/Belvovan Screensaver.lnk" })
                    File.Delete(file);
            }
        }

        [Fact]
        public void InstallWithoutTheOtherArgumentsMakesNoSerialAndNoLinks()
        {
            string home = Harness.NewFolder();
            Directory.CreateDirectory(Path.Combine(home, "Desktop"));
            finishInstall(home, "Install");
            // Without a serial, the data folder is not even created.
            Assert.False(Directory.Exists(Harness.DataFolder(home)));
            Assert.Empty(Directory.GetFiles(Path.Combine(home, "Desktop")));
        }
    }
}
