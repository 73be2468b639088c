// Stand-in for the screensaver's data provider, its maker's server, which can't be had. It serves
// on localhost what the screensaver asks of it, built on each request from a folder that the user
// fills:
//   posts/ID.xml        one post: <Post> with PostTitle, Lat, Long, Created, LanguageCode (the live
//                       data), Summary, Country, Region, City, BlogName, BlogId and Link elements
//                       (its info), and PostUrl and BlogUrl (where its title and blog name lead)
//   banners/NAME        a banner image; banners/NAME.url holds the page that a click on it opens
//   message.xml         optional: a <Message title=".." url=".." urlText="..">text</Message>
// Usage: DataProvider.exe FOLDER [PORT [INTERVAL]]   (port 8642, interval 60 seconds)
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace DataProvider
{
    class Program
    {
        // The entry name that the screensaver's dataFileName setting names.
        const string DataFileName = "blogupdates.xml";
        static readonly string[] DataFields = { "PostTitle", "Lat", "Long", "Created", "LanguageCode" };
        static readonly string[] InfoFields = { "Summary", "Country", "Region", "City", "BlogName", "BlogId", "Link" };

        static string folder;
        static string address;
        static int interval;
        static long postsServed;

        static void Main(string[] args)
        {
            folder = args[0];
            int port = args.Length > 1 ? int.Parse(args[1]) : 8642;
            interval = args.Length > 2 ? int.Parse(args[2]) : 60;
            address = "http://localhost:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Serving " + Path.GetFullPath(folder) + " at " + address);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    answer(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.WriteLine(context.Request.Url + ": " + e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        static void answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            string type = request.QueryString["type"];
            string id = request.QueryString["id"];
            Console.WriteLine(request.Url);
            if (path == "provider" && (type == "dataurl" || type == "bannerurl"))
            {
                XElement info = new XElement("UrlInfo", new XElement("Url",
                    string.IsNullOrEmpty(request.QueryString["uid"]) ? "NotAuthorized" : address + (type == "dataurl" ? "data.zip" : "banners.xml")));
                if (type == "dataurl" && File.Exists(Path.Combine(folder, "message.xml")))
                {
                    info.Add(XElement.Load(Path.Combine(folder, "message.xml")));
                }
                send(response, "text/xml", Encoding.UTF8.GetBytes(info.ToString()));
            }
            else if (path == "provider" && type == "info")
            {
                XElement found = post(id);
                if (found == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                send(response, "text/xml", Encoding.UTF8.GetBytes(new XElement("PostInfo",
                    found.Elements().Where(e => InfoFields.Contains(e.Name.LocalName))).ToString()));
            }
            else if (path == "provider" && (type == "post" || type == "blog"))
            {
                XElement found = type == "post" ? post(id) : posts().FirstOrDefault(p => (string)p.Element("BlogId") == id);
                string link = found == null ? null : (string)found.Element(type == "post" ? "PostUrl" : "BlogUrl");
                if (link == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                response.Redirect(link);
            }
            else if (path == "data.zip")
            {
                send(response, "application/zip", dataZip());
            }
            else if (path == "banners.xml")
            {
                XElement banners = new XElement("Banners");
                foreach (string image in bannerImages())
                {
                    string url = image + ".url";
                    banners.Add(new XElement("Banner", new XAttribute("src", address + "banners/" + Path.GetFileName(image)),
                        new XAttribute("url", File.Exists(url) ? File.ReadAllText(url).Trim() : "")));
                }
                send(response, "text/xml", Encoding.UTF8.GetBytes(banners.ToString()));
            }
            else if (path.StartsWith("banners/") && bannerImages().Any(i => Path.GetFileName(i) == path.Substring(8)))
            {
                send(response, "application/octet-stream", File.ReadAllBytes(Path.Combine(folder, "banners", path.Substring(8))));
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        /// <summary>
        /// The zipped dump of every post in the folder, stamped with the time of this request so
        /// that the screensaver takes it as new; the count is of all the posts served so far.
        /// </summary>
        static byte[] dataZip()
        {
            XElement updates = new XElement("BlogUpdates");
            foreach (XElement post in posts())
            {
                XElement entity = new XElement("DataEntity", new XElement("PostId", post.Attribute("id").Value));
                entity.Add(post.Elements().Where(e => DataFields.Contains(e.Name.LocalName)));
                updates.Add(entity);
            }
            postsServed += updates.Elements().Count();
            // The screensaver reads these by position: collection time, interval, post count.
            updates.Add(new XAttribute("ts", DateTime.Now.ToString("o")), new XAttribute("updateInterval", interval),
                new XAttribute("totalNumberOfDocuments", postsServed));
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (Stream entry = archive.CreateEntry(DataFileName).Open())
            {
                byte[] xml = Encoding.UTF8.GetBytes(updates.ToString());
                entry.Write(xml, 0, xml.Length);
            }
            return zip.ToArray();
        }

        /// <summary>Each post of the folder, with its file name as the id attribute.</summary>
        static XElement[] posts()
        {
            string posts = Path.Combine(folder, "posts");
            if (!Directory.Exists(posts))
            {
                return new XElement[0];
            }
            return Directory.GetFiles(posts, "*.xml").OrderBy(f => f).Select(f =>
            {
                XElement post = XElement.Load(f);
                post.SetAttributeValue("id", Path.GetFileNameWithoutExtension(f));
                return post;
            }).ToArray();
        }

        static XElement post(string id)
        {
            return posts().FirstOrDefault(p => p.Attribute("id").Value == id);
        }

        static string[] bannerImages()
        {
            string banners = Path.Combine(folder, "banners");
            return Directory.Exists(banners) ? Directory.GetFiles(banners).Where(f => !f.EndsWith(".url")).OrderBy(f => f).ToArray() : new string[0];
        }

        static void send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
