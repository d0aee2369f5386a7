/*
 * SiteFixture builds the project, copies src to a temp folder, starts it through start.sh on a
 * free loopback port and waits until nettg.aspx answers. Browser is an HTTP client that behaves
 * like a form-posting browser against that site. Sql and Variant work with sqlite3 on files in the
 * copy's App_Data, so the repository's own files are never touched. Every test class that joins
 * the "site" collection shares one fixture, and so one running site.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace NetTG.Tests
{
    /// <summary>
    /// Copies the built web root to a temporary folder (without its test files and log, so the
    /// start script makes a fresh wintg.mdb), starts it with start.sh on a free loopback port and
    /// stops it at the end.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public static readonly string Repo = FindRepo();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "nettg-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly Process process;

        public SiteFixture()
        {
            Run("dotnet", "build \"" + Path.Combine(Repo, "src", "NetTG.csproj") + "\" -nologo -v q");
            Copy(Path.Combine(Repo, "src"), Root);
            // Home page slides: six pictures and a background file that must stay out of them.
            Directory.CreateDirectory(Path.Combine(Root, "home_images"));
            foreach (string name in new[] { "slide1.png", "slide2.png", "slide3.png", "slide4.png", "slide5.png", "slide6.png", "background.png" })
                File.Copy(Path.Combine(Root, "images", "blank.png"), Path.Combine(Root, "home_images", name));

            // Port 0 lets the OS pick a free port; the listener is stopped at once so that
            // start.sh can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            process = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(Repo, "start.sh") + "\" " + port + " \"" + Root + "\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both output streams are read asynchronously, so a full pipe never blocks the server.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using (HttpClient http = new HttpClient())
            {
                for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(500))
                {
                    try
                    {
                        // A refused connection surfaces from .Result as an AggregateException and
                        // counts as not started yet; polling goes on every 500 ms for up to 3
                        // minutes and stops early if start.sh exits.
                        if (http.GetAsync(Url + "nettg.aspx").Result.StatusCode == HttpStatusCode.OK) break;
                    }
                    catch (AggregateException) { }
                    if (DateTime.Now > end || process.HasExited) throw new InvalidOperationException("The site did not start.");
                }
            }
        }

        public string AppData(string file)
        {
            return Path.Combine(Root, "App_Data", file);
        }

        /// <summary>Runs SQL on a test file of the site with sqlite3 and gives its output.</summary>
        public string Sql(string file, string sql)
        {
            // The SQL sits in double quotes on the command line, so it must use single quotes
            // inside; .timeout 5000 makes sqlite3 wait up to 5 s for a lock held by the site, and
            // Trim drops the trailing newline.
            return Run("sqlite3", "-cmd \".timeout 5000\" \"" + AppData(file) + "\" \"" + sql + "\"").Trim();
        }

        /// <summary>A copy of the sample test file under another name, changed by the given SQL.</summary>
        public string Variant(string file, string sql)
        {
            // The copy overwrites any file of that name and holds every row wintg.mdb has at that
            // moment, including answers saved by earlier tests; null SQL leaves a plain copy.
            File.Copy(AppData("wintg.mdb"), AppData(file), true);
            if (sql != null) Sql(file, sql);
            return file;
        }

        public static string Run(string file, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true });
            // Standard output is read to its end before WaitForExit, so a full pipe can't stall
            // the child; a non-zero exit code throws with the command line.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(file + " " + arguments + " failed");
            return output;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                string name = Path.GetFileName(file);
                // The check also runs in every subfolder, and obj folders are skipped whole.
                if (name.EndsWith(".mdb") || name == "App_Log.txt") continue;
                File.Copy(file, Path.Combine(to, name));
            }
            foreach (string dir in Directory.GetDirectories(from))
                if (Path.GetFileName(dir) != "obj") Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private static string FindRepo()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, bash and the server it started, and the wait
            // lets them release the folder before it is deleted.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Test classes in the "site" collection share one SiteFixture and, as one xUnit collection,
    /// run one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>
    /// A browser session: keeps its cookies, follows redirects, and posts a page back with the
    /// hidden fields (__VIEWSTATE, __EVENTVALIDATION, ...) that it carried.
    /// </summary>
    public class Browser
    {
        private readonly string url;
        private readonly HttpClient http;
        public string Html;
        public string Path;

        public Browser(SiteFixture site)
        {
            url = site.Url;
            // Each Browser has its own cookie container, so a new Browser is a new session with no
            // login; the handler follows redirects by default.
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(30) };
            http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/156.0.0.0 Safari/537.36");
        }

        /// <summary>The page's text without tags and scripts.</summary>
        public string Text
        {
            get
            {
                // Scripts go first, with (?s), so their bodies, which may hold < and >, are
                // dropped whole; tags then become spaces, entities are decoded and runs of white
                // space collapse, so "a<br>\n b" reads "a b".
                string text = Regex.Replace(Html, "(?s)<script.*?</script>|<[^>]+>", " ");
                return Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ");
            }
        }

        public Browser Get(string page)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url + page));
        }

        /// <summary>Posts the current page back, or to another page, with the given form fields.</summary>
        public Browser Post(Dictionary<string, string> fields, string page = null)
        {
            // Starts from the page's hidden fields so the ASP.NET state goes back, lets the given
            // fields override them, and drops any field whose value is null, which is how a field
            // is left unsent.
            Dictionary<string, string> form = Hidden();
            foreach (KeyValuePair<string, string> f in fields) form[f.Key] = f.Value;
            // Path keeps its query, so a post-back goes to e.g. login.aspx?id=setup.aspx again;
            // the leading slash is cut because url already ends with one.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, page == null ? url + Path.TrimStart('/') : url + page);
            request.Content = new FormUrlEncodedContent(form.Where(f => f.Value != null));
            return Send(request);
        }

        public Browser Post(params string[] nameValues)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Arguments come as name, value pairs; a repeated name keeps its last value.
            for (int i = 0; i < nameValues.Length; i += 2) fields[nameValues[i]] = nameValues[i + 1];
            return Post(fields);
        }

        public Browser Login(string user, string password)
        {
            // Posts to the current page, so the session must be on the login form.
            return Post("username", user, "password", password, "LoginBtn", "Log in");
        }

        /// <summary>The value of a hidden field of the current page.</summary>
        public string Field(string name)
        {
            string value;
            return Hidden().TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> Hidden()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                // Only double-quoted attributes are matched; a missing value gives "", and a
                // repeated name keeps the last one.
                if (!input.Value.Contains("type=\"hidden\"")) continue;
                Match name = Regex.Match(input.Value, "name=\"([^\"]+)\"");
                Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
                if (name.Success) fields[name.Groups[1].Value] = value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : "";
            }
            return fields;
        }

        private Browser Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = http.SendAsync(request).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            // Path comes from the final request after any redirects, so tests see where they
            // landed.
            Path = response.RequestMessage.RequestUri.PathAndQuery;
            return this;
        }
    }
}
