/*
 * Downloads a zipped XML dump of blog posts on a timer, parses it into BlogPost objects and
 * releases them gradually. The constructor fetches the download address and starts a
 * System.Threading.Timer whose callback, loadData, runs on a pool thread. loadData refreshes the
 * zip unless recorded playback is on, reads the XML file, adds each DataEntity as a BlogPost to
 * blogPostQueue, and re-times the timer from the header. getBlogPosts, called from elsewhere,
 * takes a share of that list in proportion to elapsed time, so each batch spreads over about two
 * feed periods. Both sides lock the list; the count and timing fields have no lock.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Threading;
using System.Net;
using Org.Mentalis.Utilities;
using Ionic.Zip;
using QuasaVan.Properties;
using System.IO;

namespace QuasaVan
{
    class DataReader
    {
        List<BlogPost> blogPostQueue = new List<BlogPost>();
        private int deltaSeconds; // how many seconds between each data query
        private DateTime previousTimeStamp;
        private const int msTillNewTry = 1000 * 60; // 60 seconds
        private int currentMsTillNewTry = msTillNewTry; // wait a minute before loading data again
        /// <summary>
        /// postCountTarget is the total from the latest header. postCountCurrent is clamped to it
        /// when a new dump arrives, and postCountPrevious and postCountBaseTime record that moment;
        /// this class sets them only there.
        /// </summary>
        private int postCountTarget;
        private int postCountCurrent;
        private int postCountPrevious;
        // counting Posts:
        private DateTime postCountBaseTime;
        Random random = new Random();
        // fetching Posts
        DateTime lastGetTime = DateTime.Now;
        private string s3url;
        /// <summary>
        /// Fractional carry of posts owed to the caller. getBlogPosts adds to it on each call,
        /// hands out whole posts, and keeps the remainder, always below 1, for the next call.
        /// </summary>
        private double numberToBeSent;
        /// <summary>
        /// Deadline for emptying the list, set two feed periods ahead whenever a header is read.
        /// </summary>
        DateTime endOfQueueTime;

        System.Threading.Timer timer;

        /// <summary>
        /// The first load runs 3 seconds after construction and then every deltaSeconds, which
        /// loadData replaces with the feed's own period. fetchS3Url runs synchronously, so
        /// construction waits on the network.
        /// </summary>
        public DataReader()
        {
            this.deltaSeconds = 60; // something to start with.
            this.s3url = BelvovanUtil.fetchS3Url("dataurl");
            this.timer = new Timer(new TimerCallback(this.loadData));
            this.timer.Change(3000, this.deltaSeconds * 1000);
        }

        /// <summary>
        /// Example: with 30 posts waiting, 60 seconds left before endOfQueueTime and 6 seconds
        /// since the last call, the fraction is 0.1, so 3 is added to numberToBeSent and 3 random
        /// posts move out. Posts are picked at random, not in feed order.
        /// </summary>
        public Queue getBlogPosts()
        {
            Queue q = new Queue();
            TimeSpan sinceTimerPeriod;
            TimeSpan previousTimeSpan;
            double distributingPeriod;
            int itemIndex;
            DateTime currentTime = DateTime.Now;

            sinceTimerPeriod = currentTime.Subtract(this.lastGetTime);
            
            // If endOfQueueTime is still default or earlier than lastGetTime, this span is zero or
            // negative: the queue is overdue and all of it is released.
            previousTimeSpan = this.endOfQueueTime.Subtract(this.lastGetTime);
            // Math.Min caps the fraction at 1, so when more time has passed than remained before
            // the deadline, everything left is sent.
            distributingPeriod = previousTimeSpan.TotalMilliseconds <= 0 ? 1 : Math.Min(1, sinceTimerPeriod.TotalMilliseconds / 
                previousTimeSpan.TotalMilliseconds); // do not send too quickly
            
            lock (this.blogPostQueue)
            {
                // Evenly distribute postings over the timer peroid
                this.numberToBeSent += this.blogPostQueue.Count * distributingPeriod;
                // The carry is below 1 before the addition and the fraction is at most 1, so this
                // loop runs at most Count times and never indexes an empty list.
                while (this.numberToBeSent >= 1)
                {
                    itemIndex = this.random.Next(this.blogPostQueue.Count);
                    q.Enqueue(this.blogPostQueue[itemIndex]);
                    this.blogPostQueue.RemoveAt(itemIndex);
                    this.numberToBeSent--;
                }
            }
            // lastGetTime is taken after the lock, so time spent waiting on loadData counts toward
            // the next call's share.
            this.lastGetTime = DateTime.Now;
            return q;
        }

        /// <summary>
        /// Runs on the timer thread. A failed download leaves the previous XML in place. Its header
        /// time then matches previousTimeStamp, and parsing stops early.
        /// </summary>
        private void loadData(object state)
        {
            int blogPostCount = 0;
            StopWatch stopWatch = new StopWatch();
            BlogPost currentBP = new BlogPost();
            string dataFile;
            
            if (!Settings.Default.playRecordedData)
            {
                /* Get data dump from S3 */
                dataFile = Belvovan.dataFolder + "\\" + Settings.Default.dataFileName;
                try
                {
                    // Any old zip is removed first; File.Delete does nothing when the file is
                    // missing.
                    File.Delete(dataFile + ".zip");
                    WebClient webClient = new WebClient();
                    webClient.DownloadFile(this.s3url, dataFile + ".zip");
                    ZipFile z = ZipFile.Read(dataFile + ".zip");
                    try
                    {
                        // Every entry is checked before anything is extracted, so one bad entry
                        // aborts the whole extraction and the previous XML stays.
                        foreach (ZipEntry entry in z)
                        {
                            if (!isInsideFolder(Belvovan.dataFolder, entry.FileName))
                            {
                                throw new IOException("Zip entry points outside the data folder: " + entry.FileName);
                            }
                        }
                        // The old XML is deleted only after the zip has downloaded and passed the
                        // check, just before extraction writes the new one.
                        File.Delete(dataFile);
                        z.ExtractAll(Belvovan.dataFolder);
                    }
                    finally
                    {
                        z.Dispose();
                    }
                }
                catch (WebException webException)
                {
                    // A 403 means the current address was refused, so a fresh one is requested. A
                    // new, different address retries after half a second and resets the backoff.
                    // Otherwise the wait grows by a minute each time: 60, then 120, then 180
                    // seconds.
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        string newUrl = BelvovanUtil.fetchS3Url("dataurl");
                        if (newUrl != null && newUrl != this.s3url)
                        {
                            this.timer.Change(500, this.deltaSeconds * 1000);
                            this.currentMsTillNewTry = msTillNewTry;
                        }
                        else
                        {
                            this.timer.Change(this.currentMsTillNewTry, this.deltaSeconds * 1000);
                            this.currentMsTillNewTry += msTillNewTry;
                        }
                        // A null fetch keeps the old address, so the next download is refused
                        // again and comes back through this path.
                        if (newUrl != null) this.s3url = newUrl;
                    }
                    else
                    {
                        // Other web failures retry after one minute, then return to the usual
                        // period.
                        this.timer.Change(msTillNewTry, this.deltaSeconds * 1000);
                    }
                }
                catch (FileNotFoundException) { }
                catch (IOException) { }
                catch (Exception) { }
            }
            else
            {
                dataFile = Belvovan.dataFolder + "\\recorded\\recordedData.xml";
            }

                XmlTextReader textReader = null;
            
            try
            {
                string postTitle = "";
                string postId = "";
                string created = "";
                string lat = "";
                string lon = "";
                string language = "";
                bool hasLat = false;
                bool hasLong = false;
                bool hasTimeStamp = false;
                bool hasPostTitle = false;
                bool hasPostId = false;
                bool hasLanguage = false;
                // Each child element is copied into currentBP as soon as it is read. Elements
                // before the first DataEntity fill a BlogPost that is never queued.
                textReader = new XmlTextReader(dataFile);
                textReader.XmlResolver = null;

                while (textReader.Read())
                {
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        if (textReader.LocalName.Equals("BlogUpdates") && textReader.HasAttributes)
                        { // The head, containing information about when the data was collected
                            // Header attributes are read by position: 0 is the dump time, 1 the
                            // period in seconds, and 2 the post count.
                            DateTime currentTimeStamp = DateTime.Parse(textReader.GetAttribute(0));
                            // A dump no newer than the last one read is skipped. The deadline
                            // still moves two periods ahead, so getBlogPosts keeps pacing what
                            // remains.
                            if ((!Settings.Default.playRecordedData) && (currentTimeStamp.CompareTo(this.previousTimeStamp) <= 0))
                            {
                                // if it already has been read, no reason to load it again
                                this.endOfQueueTime = DateTime.Now.AddSeconds(this.deltaSeconds * 2);
                                break;
                            }
                            this.previousTimeStamp = currentTimeStamp;
                            this.deltaSeconds = Convert.ToInt32(textReader.GetAttribute(1));
                            // The next run is brought forward by a tenth of the elapsed value the
                            // stopwatch reports for this load, and the period becomes the feed's.
                            this.timer.Change(this.deltaSeconds * 1000 - (int)(stopWatch.Peek() * 0.1), this.deltaSeconds * 1000);
                            if (Settings.Default.playRecordedData)
                            {                                
                                // In playback the counter only rises to the recorded count, never
                                // down.
                                if (this.postCountCurrent < Convert.ToInt32(textReader.GetAttribute(2)))
                                {
                                    this.postCountCurrent = Convert.ToInt32(textReader.GetAttribute(2));
                                }
                            }
                            else
                            {
                                this.postCountTarget = Convert.ToInt32(textReader.GetAttribute(2));
                                // if counter is somewhy above target, set it to target. Dont set it below 0
                                if (this.postCountCurrent > this.postCountTarget || this.postCountCurrent <= 0)
                                {
                                    this.postCountCurrent = this.postCountTarget;
                                }
                                this.postCountPrevious = this.postCountCurrent;
                                this.postCountBaseTime = DateTime.Now;
                            }
                            this.endOfQueueTime = DateTime.Now.AddSeconds(this.deltaSeconds * 2);
                        }

                        // Each DataEntity starts a new post and adds it to the shared list at
                        // once. getBlogPosts may therefore hand it out before its child fields are
                        // filled.
                        if (textReader.LocalName.Equals("DataEntity"))
                        {
                            currentBP = new BlogPost();
                            lock (blogPostQueue)
                            {
                                blogPostQueue.Add(currentBP);
                            }
                            blogPostCount++;
                            hasLat = false;
                            hasLong = false;
                            hasTimeStamp = false;
                            hasPostId = false;
                            hasPostTitle = false;
                        }

                        if (textReader.LocalName.Equals("PostTitle"))
                        {
                            // fetch PostTitle from XML-file if one is present.
                            postTitle = textReader.ReadString();
                            hasPostTitle = true;
                        }
                        if (textReader.LocalName.Equals("PostId"))
                        {
                            // fetch Post id from XML-file if one is present.
                            postId = textReader.ReadString();
                            hasPostId = true;
                        }
                        if (textReader.LocalName.Equals("Lat"))
                        {// fetch latitude from XML-file if one is present.
                            lat = textReader.ReadString();
                            hasLat = true;
                        }
                        if (textReader.LocalName.Equals("Long"))
                        {// fetch longitude from XML-file if one is present.
                            lon = textReader.ReadString();
                            hasLong = true;
                        }
                        if (textReader.LocalName.Equals("Created"))
                        {// fetch timestamp for the post from XML-file if one is present.
                            created = textReader.ReadString();
                            hasTimeStamp = true;
                        }
                        if (textReader.LocalName.Equals("LanguageCode"))
                        {// fetch language code for the post from XML-file if one is present.
                            language = textReader.ReadString();
                            hasLanguage = true;
                        }

                        if (hasLat)
                        {// setting blog entry latitude
                            if (!lat.Equals(""))
                            {
                                // Commas become dots so both decimal styles parse with the
                                // culture-independent format: "59,33" and "59.33" both give 59.33.
                                // An empty Lat leaves Latitude null, and a malformed number throws
                                // FormatException, which ends this load.
                                currentBP.Latitude = Convert.ToDouble(lat.Replace(',','.'), BelvovanUtil.numberFormatInfo);
                            }
                            hasLat = false; // reset
                        }
                        if (hasLong)
                        {// setting blog entry longitude
                            if (!lon.Equals(""))
                            {
                                currentBP.Longitude = Convert.ToDouble(lon.Replace(',', '.'), BelvovanUtil.numberFormatInfo);
                            }
                            hasLong = false;
                        }
                        if (hasTimeStamp) // we have made a string containing the datetime, now make a real datetime
                        {// setting blog entry timestamp
                            // Parsed with the current culture; a malformed date throws
                            // FormatException, which ends this load like malformed XML.
                            currentBP.Created = DateTime.Parse(created);
                            hasTimeStamp = false;
                        }
                        if (hasPostId)
                        {
                            currentBP.PostId = postId;
                            hasPostId = false;
                        }
                        if (hasPostTitle) // do this after hasTimestamp
                        {// setting blog entry title
                            currentBP.PostTitle = postTitle;
                            hasPostTitle = false;
                        }
                        if (hasLanguage)
                        {
                            currentBP.Language = language;
                            hasLanguage = false;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (XmlException)
            {
            }
            catch (IOException)
            {
            }
            catch (FormatException)
            {
            }
            // Parsing stops at the first bad element, and posts already added stay in the list.
            if (textReader != null)
            {
                textReader.Close();
            }
        }

        /// <summary>
        /// Resolves the entry against the data folder and accepts it only when the full path still
        /// starts with the folder path plus a trailing separator, compared without case. The
        /// separator keeps a sibling such as "data2" from matching "data". An entry like "..\x",
        /// which resolves above the folder, is rejected, and so is a rooted entry outside it. An
        /// empty folder name stands for the current directory.
        /// </summary>
        private static bool isInsideFolder(string baseFolder, string entryName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public int PostCountCurrent
        {
            get { return postCountCurrent; }
            set { postCountCurrent = value; }
        }
        /// <summary>
        /// PostCountPrevious and PostCountBaseTime are read-only; loadData sets them only when a
        /// fresh header arrives outside playback.
        /// </summary>
        public int PostCountPrevious
        {
            get { return postCountPrevious; }
        }
        public int PostCountTarget
        {
            get { return postCountTarget; }
            set { postCountTarget = value; }
        }
        public DateTime PostCountBaseTime
        {
            get { return postCountBaseTime; }
        }
        /// <summary>
        /// Exposes the integer period in seconds as a double.
        /// </summary>
        public double DeltaSeconds
        {
            get { return deltaSeconds; }
        }
    }
}
