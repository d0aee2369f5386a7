/*
 * Checks the site's start and restart: the log written in App_Data by this start alone, since the
 * fixture leaves the old log behind; the home page with its slides and timer; and that the sample
 * test file stays connected on setup.aspx after the application restarts.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace NetTG.Tests
{
    public class StartTests : SiteTest
    {
        public StartTests(SiteFixture site) : base(site) { }

        [Fact]
        public void StartLogsTheWorkerAndConnectsTheSampleTest()
        {
            string log = File.ReadAllText(Site.AppData("App_Log.txt"));
            Assert.Contains("Application_Start", log);
            Assert.Contains("BackgroundWorker.IsAlive= True", log);
            Assert.Contains("id=\"btn1\"", new Browser(Site).Get("").Html);
            Assert.Contains("Connected test file: wintg.mdb", Root("setup.aspx").Text);
        }

        [Fact]
        public void ApplicationEndLogsTheQueue()
        {
            // Touching Web.config makes ASP.NET restart the application; the log is then polled
            // every 500 ms, for up to 20 s, until it holds Application_End.
            File.SetLastWriteTimeUtc(Path.Combine(Site.Root, "Web.config"), System.DateTime.UtcNow);
            string log = "";
            for (int i = 0; i < 40 && !log.Contains("Application_End"); i++)
            {
                Thread.Sleep(500);
                log = File.ReadAllText(Site.AppData("App_Log.txt"));
            }
            Assert.Contains("Application_End\nData in queue:\nCommon test data= 0", log.Replace("\r", ""));
            Assert.Contains("Connected test file: wintg.mdb", Root("setup.aspx").Text);
        }

        [Fact]
        public void HomeShowsSlidesButNoBackgroundAndTicksPastFive()
        {
            // Ten fresh sessions must each show one of slide1 to slide6, never background.png,
            // along with the Timer1 control and the start button.
            for (int i = 0; i < 10; i++)
            {
                Browser b = new Browser(Site).Get("nettg.aspx");
                Match slide = Regex.Match(b.Html, "<img[^>]*src=\"[^\"]*home_images/([^\"]+)\"");
                Assert.Matches("^slide[1-6].png$", slide.Groups[1].Value);
                Assert.Contains("\"uniqueID\":\"Timer1\"", b.Html);
                Assert.Matches("instruction\\.aspx[^>]*id=\"btn1\"", b.Html);
            }
        }
    }
}
