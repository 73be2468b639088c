/*
 * Loads a set of clickable banner images from a remote XML list and lays them out in a row along
 * the bottom of the window. A thread-pool timer runs loadData, which downloads each banner image
 * and builds new url, coordinate and image lists, then swaps them in together. draw renders the
 * current images and doSizeChange re-lays them out when the window changes. mouseClick and
 * mouseMove hit-test the pointer against the stored rectangles. The lists are matched by index, so
 * url i belongs to the rectangle and image at position i.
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
    class BannerDrawer
    {
        /// <summary>
        /// Reload period in milliseconds: 3600000 ms is one hour, and the timer keeps this period
        /// after every retry it schedules.
        /// </summary>
        private const int msTillNewLoadData = 3600000;
        /// <summary>
        /// Base delay before a retry after a failed load, and also the step by which the delay
        /// grows when the server keeps refusing the same URL.
        /// </summary>
        private const int msTillNewTry = 60000;
        /// <summary>
        /// Starts as the value fetchS3Url returns for "bannerurl" and is replaced when a refused
        /// request is followed by a fetch that returns a non-null URL.
        /// </summary>
        private string s3url;

        private System.Threading.Timer timer;
        private List<String> urls;
        /// <summary>
        /// Each entry is { x, y, width, height } in window pixels and is used by the hit tests.
        /// </summary>
        private List<float[]> coordinates;
        private List<ImageDrawer> images;

        /// <summary>
        /// Built by loadData and only moved into urls, coordinates and images once the whole
        /// Banners element has been read.
        /// </summary>
        private List<String> swapUrls;
        private List<float[]> swapCoordinates;
        private List<ImageDrawer> swapImages;
        private WebClient client;

        /// <summary>
        /// Grows by msTillNewTry on each refusal while the URL stays the same, giving waits of 60,
        /// 120, 180 s and so on; it resets when a different URL is fetched.
        /// </summary>
        private int currentMsTillNewTry = msTillNewTry;

        public BannerDrawer() {
            urls = new List<string>();
            coordinates = new List<float[]>();
            images = new List<ImageDrawer>();
            client = new WebClient();
            s3url = BelvovanUtil.fetchS3Url("bannerurl");
            
            // The timer is created without a due time, so nothing runs until Change sets the first
            // load for 3 s later and then one every hour; callbacks run on a thread-pool thread,
            // not the UI thread.
            timer = new System.Threading.Timer(new TimerCallback(loadData));
            timer.Change(3000, msTillNewLoadData);
        }

        private void loadData(Object state)
        {
            XmlTextReader r = null;
            try
            {
                WebRequest req = WebRequest.Create(s3url);
                WebResponse res = req.GetResponse();
                Stream receiveStream = res.GetResponseStream();
                r = new XmlTextReader(receiveStream);
                r.XmlResolver = null;
                while (r.Read())
                {
                    if ((r.NodeType == XmlNodeType.Element))
                    {
                        if (r.LocalName.Equals("Banners"))
                        {
                            swapUrls = new List<string>();
                            swapCoordinates = new List<float[]>();
                            swapImages = new List<ImageDrawer>();
                            // Banners start 20 px from the left and each next one is placed 10 px
                            // after the previous one ends; with widths 100 and 50 the x values are
                            // 20 and 130, and a third banner would start at 190.
                            float x = 20;
                            // This loop reads to the end of the document, so only the first
                            // Banners element is used and the outer loop ends with it.
                            while (r.Read()) // Do a read to get child elements
                            {
                                if (r.NodeType == XmlNodeType.Element)
                                {
                                    if (r.LocalName.Equals("Banner")) {
                                        try {
                                            // Each banner is downloaded on its own, and the url
                                            // and rectangle are added only after the image has
                                            // loaded, so a failed banner is skipped without
                                            // leaving the three lists out of step.
                                            System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(client.DownloadData(r.GetAttribute("src"))));
                                            // The bottom edge sits 20 px above the bottom of the
                                            // window, so a 60 px tall image gets y = WindowHeight
                                            // - 80.
                                            swapImages.Add(new ImageDrawer(image, x, Belvovan.WindowHeight - 20 - image.Height));
                                            swapUrls.Add(r.GetAttribute("url"));
                                            swapCoordinates.Add(new float[] { x, Belvovan.WindowHeight - 20 - image.Height, image.Width, image.Height });
                                            x = x + image.Width + 10;
                                        }
                                        catch (System.Net.WebException e) {
                                        }
                                        catch (System.Exception e) {
                                        }
                                    }
                                }
                            }
                            // Swapped under the lock that a click holds, so a click never pairs
                            // old coordinates with new urls.
                            lock (this)
                            {
                                urls = swapUrls;
                                coordinates = swapCoordinates;
                                images = swapImages;
                            }
                        }
                    }
                }
            }
            catch (System.Xml.XmlException e)
            {
            }
            catch (System.IO.IOException e)
            {
            }
            catch (System.Net.WebException e)
            {
                // A 403 response leads to a fresh URL lookup; if the URL has changed, the next
                // load runs after 500 ms and the backoff resets; otherwise the wait grows step by
                // step.
                HttpWebResponse response = e.Response as HttpWebResponse;
                if ((response != null) && (response.StatusCode == HttpStatusCode.Forbidden))
                {
                    String currUrl = BelvovanUtil.fetchS3Url("bannerurl");
                    if ((currUrl != null) && (currUrl != s3url))
                    {
                        timer.Change(500, msTillNewLoadData);
                        currentMsTillNewTry = msTillNewTry;
                    }
                    else
                    {
                        timer.Change(currentMsTillNewTry, msTillNewLoadData);
                        currentMsTillNewTry += msTillNewTry;
                    }
                    // A null fetch keeps the old URL, so the next load is refused again and
                    // comes back here.
                    if (currUrl != null) s3url = currUrl;
                }
                else
                {
                    // Any other network failure retries after 60 s, and the hourly period stays
                    // the same.
                    timer.Change(msTillNewTry, msTillNewLoadData);
                }
            }
            catch (Exception e)
            {
            }

            // Reached after both success and a caught exception, so the reader, and with it the
            // response stream, is closed either way.
            if (r != null) {
                r.Close();
            }
        }

        public void draw()
        {
            foreach (ImageDrawer image in images)
            {
                image.draw();
            }
        }

        /// <summary>
        /// Uses the same layout rule as loadData (start at x = 20, 10 px gaps, 20 px above the
        /// bottom) so the click areas stay in line with the moved images after a resize.
        /// </summary>
        public void doSizeChange()
        {
            float x = 20;
            coordinates = new List<float[]>();
            foreach (ImageDrawer image in images)
            {
                coordinates.Add(new float[] { x, Belvovan.WindowHeight - 20 - image.Height, image.Width, image.Height });
                image.doSizeChangeAndMove(x, Belvovan.WindowHeight - 20 - image.Height);
                x = x + image.Width + 10;
            }
        }

        /// <summary>
        /// Only the first rectangle that contains the click counts; it opens its URL only if
        /// isWebUrl accepts it, and returns either way, so a banner without a usable URL still
        /// consumes the click.
        /// </summary>
        public void mouseClick(MouseEventArgs e)
        {
            lock (this)
            for (int i=0; i<coordinates.Count; i++) {
                if (inButtonArea(coordinates[i], e)) {
                    if (isWebUrl(urls[i])) {
                        BelvovanUtil.openWebPage(urls[i]);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Accepts only absolute URIs with the http or https scheme; a null, relative or
        /// other-scheme value returns false.
        /// </summary>
        private static bool isWebUrl(String url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Only ever sets the hand cursor; it never resets the cursor when the pointer is outside
        /// every banner.
        /// </summary>
        public void mouseMove(MouseEventArgs e) {
            foreach (float[] co in coordinates) {
                if (inButtonArea(co, e)) {
                    Cursor.Current = Cursors.Hand;
                    break;
                }
            }
        }

        private bool inButtonArea(float[] area, MouseEventArgs e) {
            return inButtonArea(area[0], area[1], area[2], area[3], e);
        }

        /// <summary>
        /// The bounds are inclusive and shifted up and left by one pixel: for x = 20 and width =
        /// 100, e.X from 19 to 119 is a hit.
        /// </summary>
        private bool inButtonArea(float x, float y, float width, float height, MouseEventArgs e)
        {

            if ((x - 1 <= e.X) && (e.X <= x - 1 + width) && (y - 1 <= e.Y) && (e.Y <= y - 1 + height)) {
                return true;
            }
            return false;
        }

    }
}
