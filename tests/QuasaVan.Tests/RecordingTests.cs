/*
 * Records a live feed with a copy of the screensaver, then plays the recording back in this
 * process through DataReader and checks which posts return. The first half runs the copy with
 * recordData switched on against a local provider. The second half edits the recording and reads
 * it with the shared Settings and Belvovan.dataFolder set, restoring the setting afterwards.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using QuasaVan.Properties;
using Xunit;

namespace QuasaVan.Tests
{
    public class RecordingTests
    {
        [Fact]
        public void ARecordingPlaysBackItsPostsWithTheirLanguages()
        {
            string bin = Harness.CopyOfBin();
            string config = Path.Combine(bin, Harness.Screensaver + ".config");
            // The matched text includes the newline and eight-space indentation, so recordData is
            // switched on only if the config is laid out exactly this way.
            File.WriteAllText(config, File.ReadAllText(config).Replace(
                "<setting name=\"recordData\" serializeAs=\"String\">\n        <value>False</value>",
                "<setting name=\"recordData\" serializeAs=\"String\">\n        <value>True</value>"));
            string home = Harness.NewFolder();
            // The provider posts every 2 while the screensaver runs for 10 s; the finally block
            // kills the provider even if the run fails.
            Process provider = Harness.Provider(Harness.Feed(Harness.ThreePosts), 2);
            try
            {
                Harness.RunWindowed(bin, home, 10000);
            }
            finally
            {
                Harness.Stop(provider);
            }

            // Played once it is named recordedData.xml; its interval sets the pace.
            string recorded = Path.Combine(Harness.DataFolder(home), "recorded");
            // Single requires exactly one file in recorded, and its DataEntity count gives the
            // number of posts to wait for.
            XDocument recording = XDocument.Load(Directory.GetFiles(recorded).Single());
            recording.Root.SetAttributeValue("updateInterval", "1");
            recording.Save(Path.Combine(recorded, "recordedData.xml"));
            int recordedPosts = recording.Root.Elements("DataEntity").Count();

            // Settings.Default is shared by the whole process, so it is reset in finally; tests
            // run one at a time under the assembly attribute.
            Settings.Default["playRecordedData"] = true;
            try
            {
                Belvovan.dataFolder = Harness.DataFolder(home);
                DataReader reader = new DataReader();
                ArrayList played = new ArrayList();
                // Polls getBlogPosts up to 50 times, 200 ms apart, gathering every batch, and
                // stops once as many posts as the recording holds have come back.
                for (int i = 0; i < 50 && played.Count < recordedPosts; i++)
                {
                    Thread.Sleep(200);
                    played.AddRange(reader.getBlogPosts());
                }
                // Only posts with a place and a language are recorded.
                Assert.Equal(new[] { "se", "us" }, played.Cast<BlogPost>().Select(p => p.Language).Distinct().OrderBy(l => l));
                Assert.All(played.Cast<BlogPost>(), p => Assert.NotNull(p.Latitude));
            }
            finally
            {
                Settings.Default["playRecordedData"] = false;
            }
        }
    }
}
