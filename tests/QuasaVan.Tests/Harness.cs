/*
 * Drives the built screensaver and its data provider as separate processes under Mono, giving each
 * run a fresh temporary home folder, and works their X windows through xdotool. A test starts a
 * program with Start, waits for its window with Window, sends keys with Keys and checks that it
 * exits with AssertEnds. RunWindowed chains these four steps. After a run, State, RingNames and
 * UserSetting read back what the program saved under that home. Provider serves posts that Feed
 * wrote to disk over HTTP, and the test must end it with Stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuasaVan.Tests
{
    /// <summary>
    /// Runs the built programs from bin/ as a user would, each with a home folder of its own, on
    /// the display that the runner was started on.
    /// </summary>
    static class Harness
    {
        public const string Screensaver = "Belvovan Screensaver.exe";
        /// <summary>
        /// The test assembly's own folder, taken as bin/ with the built programs beside it.
        /// </summary>
        public static readonly string Bin = Path.GetDirectoryName(typeof(Harness).Assembly.Location);

        public static string NewFolder()
        {
            // A GUID in N format (32 hex digits, no dashes) keeps each folder unique, so no two
            // runs share a home or a copy; these folders are not deleted here.
            string folder = Path.Combine(Path.GetTempPath(), "quasavan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string DataFolder(string home)
        {
            // Matches where the program keeps its data once Start has removed XDG_DATA_HOME, so
            // state.tws and the recorded files end up under the given home.
            return Path.Combine(home, ".local", "share", "QuasaVan");
        }

        /// <summary>A copy of bin/ whose config can be changed without touching the build.</summary>
        public static string CopyOfBin()
        {
            // Copies only the top-level files of Bin, not subfolders, into a fresh folder; tests
            // then edit the copy's config or add renamed executables to it.
            string copy = NewFolder();
            foreach (string file in Directory.GetFiles(Bin))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            return copy;
        }

        public static Process Start(string program, string arguments, string home)
        {
            // Runs the program through mono with its path quoted, so names with spaces such as the
            // screensaver's stay one argument; the arguments are appended as given.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments);
            info.UseShellExecute = false;
            // The working directory is the program's own folder, so relative paths resolve beside
            // it.
            info.WorkingDirectory = Path.GetDirectoryName(program);
            // HOME points each run at its own home, and the XDG variables are removed so the
            // runtime derives its folders from HOME rather than from the runner's environment.
            info.EnvironmentVariables["HOME"] = home;
            // Makes Mono ignore case and backslash differences in file paths.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            return Process.Start(info);
        }

        public static string Xdotool(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Reads all output before waiting, so the child cannot block on a full pipe; the
                // text is trimmed, so no match gives no text at all.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>The id of the program's window, once it shows.</summary>
        public static string Window(Process process)
        {
            // Polls up to 120 times, 500 ms apart (about a minute plus xdotool's own time), and
            // stops early if the process exits, which then throws.
            for (int i = 0; i < 120 && !process.HasExited; i++)
            {
                // Matches only windows titled exactly QuasaVan; with several matches, only the
                // first line's id is used.
                string found = Xdotool("search --name ^QuasaVan$");
                if (found != "")
                {
                    // Waits three seconds after the window appears, so the keys and checks that
                    // follow reach a program that has had time to settle.
                    Thread.Sleep(3000);
                    return found.Split('\n')[0];
                }
                Thread.Sleep(500);
            }
            throw new Exception("The window did not show.");
        }

        public static void Keys(string window, params string[] keys)
        {
            // Focuses the window once, before all the keys; each key then goes to whatever has
            // focus, with a 300 ms pause after it.
            Xdotool("windowfocus " + window);
            foreach (string key in keys)
            {
                Xdotool("key " + key);
                Thread.Sleep(300);
            }
        }

        public static void AssertEnds(Process process)
        {
            // Waits at most 30 seconds and leaves the process running if it has not ended.
            Assert.True(process.WaitForExit(30000), "The program did not end.");
        }

        /// <summary>Starts the screensaver in a window, lets it run, presses the keys and Esc.</summary>
        public static void RunWindowed(string bin, string home, int milliseconds, params string[] keys)
        {
            Process run = Start(Path.Combine(bin, Screensaver), "", home);
            string window = Window(run);
            Thread.Sleep(milliseconds);
            // The wait adds to the three seconds Window already spent, and Escape is always sent
            // last to close the program.
            Keys(window, keys.Concat(new[] { "Escape" }).ToArray());
            AssertEnds(run);
        }

        /// <summary>Belvovan's saveState order: posts, ring, target count, disc distance.</summary>
        public static object[] State(string home)
        {
            // Deserializes state.tws from the data folder as one object array; this throws if the
            // file is absent or the top object is not an object[].
            using (FileStream file = File.OpenRead(Path.Combine(DataFolder(home), "state.tws")))
                return (object[])new BinaryFormatter().Deserialize(file);
        }

        public static string[] RingNames(string home)
        {
            // Element 1, the ring, is itself an object array whose first element holds the names
            // as a string array.
            return (string[])((object[])State(home)[1])[0];
        }

        public static string UserSetting(string home, string name)
        {
            // Searches the whole home for user.config; Single throws unless exactly one such file
            // exists, and again unless exactly one setting has the given name.
            string config = Directory.GetFiles(home, "user.config", SearchOption.AllDirectories).Single();
            return XDocument.Load(config).Descendants("setting").Single(s => (string)s.Attribute("name") == name).Value.Trim();
        }

        /// <summary>A stand-in provider folder with the given posts, as (id, xml inside Post).</summary>
        public static string Feed(params string[] posts)
        {
            string feed = NewFolder();
            Directory.CreateDirectory(Path.Combine(feed, "posts"));
            // Posts come as id, body pairs: each id becomes posts/<id>.xml with the body wrapped
            // in a Post element, and an unpaired last item is ignored.
            for (int i = 0; i + 1 < posts.Length; i += 2)
                File.WriteAllText(Path.Combine(feed, "posts", posts[i] + ".xml"), "<Post>" + posts[i + 1] + "</Post>");
            return feed;
        }

        /// <summary>
        /// The first post has full details, the second only a place and language, and the third
        /// empty Lat and Long.
        /// </summary>
        public static readonly string[] ThreePosts = {
            "stockholm", "<PostTitle>Midsummer in Stockholm</PostTitle><Lat>59.33</Lat><Long>18.07</Long><LanguageCode>se</LanguageCode>"
                + "<Summary>A long light evening by the water.</Summary><Country>se</Country><City>Stockholm</City><BlogName>Northern Notes</BlogName><BlogId>b1</BlogId>",
            "newyork", "<PostTitle>Coffee walks in Brooklyn</PostTitle><Lat>40.71</Lat><Long>-74.00</Long><LanguageCode>us</LanguageCode>",
            "nowhere", "<PostTitle>A post with no place</PostTitle><Lat></Lat><Long></Long><LanguageCode>br</LanguageCode>" };

        /// <summary>The data provider stand-in on the port that dataProviderUrl names.</summary>
        public static Process Provider(string feed, int interval)
        {
            // Passes the feed folder, port 8642 and the interval, with a fresh home; the port must
            // match the one the screensaver's config points at.
            Process provider = Start(Path.Combine(Bin, "DataProvider.exe"), "\"" + feed + "\" 8642 " + interval, NewFolder());
            // Polls banners.xml up to 50 times, 200 ms apart, and returns on the first success;
            // only a WebException is retried.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new WebClient().DownloadString("http://localhost:8642/banners.xml");
                    return provider;
                }
                catch (WebException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new Exception("The provider did not start.");
        }

        public static void Stop(Process process)
        {
            // Kills the process only if it is still running, then waits with no limit, so the exit
            // is complete before the caller goes on.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}
