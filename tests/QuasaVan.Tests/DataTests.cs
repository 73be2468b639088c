using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace QuasaVan.Tests
{
    public class DataTests
    {
        [Fact]
        public void PostsFromTheProviderReachTheGlobeAndRingAndAreReadBackFromState()
        {
            Process provider = Harness.Provider(Harness.Feed(Harness.ThreePosts), 2);
            string home = Harness.NewFolder();
            try
            {
                Harness.RunWindowed(Harness.Bin, home, 12000);
            }
            finally
            {
                Harness.Stop(provider);
            }
            object[] state = Harness.State(home);
            Assert.Equal(new[] { "Brazil", "Sweden", "United States" }, Harness.RingNames(home));
            // The post without a place feeds the ring but puts no bar on the globe.
            Assert.Equal(2, ((int[])((object[])state[0])[0]).Length);
            // The provider adds every post it serves to a running total on each data.zip request,
            // so repeated fetches during the run can push the count past three; hence at least
            // three, not exactly three.
            Assert.True((int)state[2] >= 3);

            // With the provider gone and its dump removed, only state.tws can bring them back.
            File.Delete(Path.Combine(Harness.DataFolder(home), "blogupdates.xml"));
            Harness.RunWindowed(Harness.Bin, home, 0);
            Assert.Equal(new[] { "Brazil", "Sweden", "United States" }, Harness.RingNames(home));
        }

        [Fact]
        public void APostWithAMalformedDateEndsItsLoadButNotTheProgram()
        {
            // Feed takes a post id followed by that post's inner elements, as the badlink pair
            // appended below also shows. The provider passes Created through unchanged, so the
            // screensaver receives the text as it is.
            Process provider = Harness.Provider(Harness.Feed("bad", "<PostTitle>Bad date</PostTitle><Lat>1</Lat><Long>2</Long><Created>not a date</Created>"), 2);
            string home = Harness.NewFolder();
            try
            {
                Harness.RunWindowed(Harness.Bin, home, 6000);
            }
            finally
            {
                Harness.Stop(provider);
            }
            // Only a program that lived to see Esc saves its state.
            Assert.True(File.Exists(Path.Combine(Harness.DataFolder(home), "state.tws")));
        }

        [Fact]
        public void InfoFromTheProviderFillsTheInfoBox()
        {
            // Link is one of the provider's info fields, so the nested LinkLat of the badlink post
            // reaches the info box when that post is asked for.
            Process provider = Harness.Provider(Harness.Feed(Harness.ThreePosts.Concat(new[] {
                "badlink", "<PostTitle>Links</PostTitle><Link><LinkId>x</LinkId><LinkLat>north</LinkLat></Link>" }).ToArray()), 60);
            try
            {
                // The provider answers NotAuthorized for an empty uid, so a user id has to be set
                // before the box asks for info.
                Belvovan.userID = "test";
                InfoBox box = new InfoBox(200, InfoBox.VAlign.Top, InfoBox.HAlign.Right);
                box.setData("stockholm", "Midsummer in Stockholm", 59.33, 18.07, null);
                double titleAndPlace = box.Height;
                // The info arrives asynchronously: this polls every 200 ms for up to 50 tries,
                // about 10 seconds, and stops as soon as the height changes.
                for (int i = 0; i < 50 && box.Height == titleAndPlace; i++)
                    Thread.Sleep(200);
                // Summary, blog name, country and city rows were added.
                Assert.True(box.Height > titleAndPlace + 40);

                // A link coordinate that is no number ends that load, not this test's process.
                box.setData("badlink", "Links", null, null, null);
                // Gives the load of the bad link three seconds to run and fail before the provider
                // is stopped.
                Thread.Sleep(3000);
            }
            finally
            {
                Harness.Stop(provider);
            }
        }

        [Fact]
        public void AProviderThatRefusesGivesNoAddress()
        {
            // A feed with no posts is enough, because the dataurl answer never reads the posts
            // folder.
            Process provider = Harness.Provider(Harness.Feed(), 60);
            try
            {
                Belvovan.userID = "";
                // With an empty uid the provider replies NotAuthorized instead of an address, and
                // fetchS3Url gives null for it.
                Assert.Null(BelvovanUtil.fetchS3Url("dataurl"));
                Belvovan.userID = "test";
                // This is the provider's own address, localhost on its default port 8642, followed
                // by data.zip.
                Assert.Equal("http://localhost:8642/data.zip", BelvovanUtil.fetchS3Url("dataurl"));
            }
            finally
            {
                Harness.Stop(provider);
            }
        }

        [Fact]
        public void CountryCodesNameTheirCountriesAndUnknownCodesStandForThemselves()
        {
            Country country = new Country();
            Assert.Equal("Sweden", country.getNiceCountryName("se"));
            Assert.Equal("British Virgin Islands", country.getNiceCountryName("vg"));
            // An unknown code comes back unchanged, while null gives null rather than any name.
            Assert.Equal("xx", country.getNiceCountryName("xx"));
            Assert.Null(country.getNiceCountryName(null));
        }

        [Fact]
        public void EveryPlaceFindsANearbyDiscAndNoPlaceFindsNone()
        {
            // The instance is not kept; the static lookups below run after its constructor has.
            new Earth();
            double?[] stockholm = Earth.findNearestDisc(59.33, 18.07);
            // Each coordinate of the found disc must lie within 2 degrees of Stockholm's 59.33,
            // 18.07.
            Assert.InRange((double)stockholm[0], 57.33, 61.33);
            Assert.InRange(BelvovanUtil.normAMinus180To180((double)stockholm[1]), 16.07, 20.07);
            Assert.True(Earth.discIndexToIndex((int)stockholm[2]) >= 0);
            // A missing latitude finds no disc: both coordinates come back null and the index is
            // -1.
            Assert.Equal(new double?[] { null, null, -1 }, Earth.findNearestDisc(null, 18.07));
        }
    }
}
