/*
 * Runs the admin pages end to end through the SiteTest base and its Browser. It covers connecting
 * and disconnecting test files, refusing unsuitable files, each login outcome, and the admin-only
 * guard on pages and their postbacks. It also covers statistics, the read-only tables, the options
 * page's dynamic clock, and the about and not-connected pages. All tests share one running site
 * and its connected file, so any test that changes the connection or the data restores it in a
 * finally or With block.
 */
using System.IO;
using Xunit;

namespace NetTG.Tests
{
    public class AdminTests : SiteTest
    {
        public AdminTests(SiteFixture site) : base(site) { }

        [Fact]
        public void ConnectAndDisconnectATestFile()
        {
            // Variant is given a file name plus SQL to apply, or null for none, and its result is
            // connected in place of wintg.mdb.
            string file = Site.Variant("second.mdb", null);
            try
            {
                Browser b = Connect(file);
                Assert.Contains("Connected test file: second.mdb", b.Text);
                // A fresh connection starts with all three queue counts at zero.
                Assert.Contains("Data in queue Count General/common test data 0 Data fields 0 Answers 0", b.Text);

                b.Post("ctl00$MainContent$btnDisconnect", "Disconnect");
                Assert.Contains("Connected test file: Unconnected", b.Text);
                Assert.DoesNotContain("Data in queue", b.Text);
                // Once disconnected, a new browser asking for instruction.aspx is sent to
                // nocon.aspx by that page's Page_Init.
                Assert.Equal("/nocon.aspx", new Browser(Site).Get("instruction.aspx").Path);
            }
            finally
            {
                // Reconnecting the default file in finally leaves wintg.mdb connected for later
                // tests, even when an assert fails.
                Connect("wintg.mdb");
            }
            Assert.Contains("Connected test file: wintg.mdb", Root("setup.aspx").Text);
        }

        [Fact]
        public void ConnectRefusesWhatIsNotALockedTestOfVersionTwo()
        {
            // bad.mdb is plain text rather than an Access file.
            File.WriteAllText(Site.AppData("bad.mdb"), "not a test file");
            Site.Variant("old.mdb", "update testd set v='1.5' where id=-1");
            Site.Variant("unlocked.mdb", "update testd set v='false' where id=0");
            Site.Variant("foreign.mdb", "update users set per0=0 where usr='root'; update users set per0=1 where usr='guest'");
            string[,] cases =
            {
                { "bad.mdb", "This is not the correct mdb (Access) file type/format." },
                { "old.mdb", "WinTG mdb file version number: 1.5" },
                { "unlocked.mdb", "This wintg test is unlocked." },
            };
            // Each refused file leaves the user on setup.aspx with its message, and wintg.mdb
            // stays connected.
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                Browser b = Root("setup.aspx").Post(Combo, cases[i, 0], "ctl00$MainContent$btnConnect", "Connect");
                Assert.Equal("/setup.aspx", b.Path);
                Assert.Contains(cases[i, 1], b.Text);
                Assert.Contains("Connected test file: wintg.mdb", b.Text);
            }

            // Posting no selection gives the choose-a-file message.
            Browser none = Root("setup.aspx").Post(Combo, null, "ctl00$MainContent$btnConnect", "Connect");
            Assert.Contains("Choose a test file.", none.Text);

            // Only a root user of the chosen file may connect it.
            Browser login = Root("setup.aspx").Post(Combo, "foreign.mdb", "ctl00$MainContent$btnConnect", "Connect");
            // Connecting foreign.mdb requires a login with mdb=foreign.mdb. There IdentAdmin finds
            // root's row without per0 and returns -4, whose message is checked.
            Assert.Equal("/login.aspx?id=setup.aspx&mdb=foreign.mdb", login.Path);
            Assert.Contains("You do not have the required permission for the continuation", login.Login("root", "rootpass").Text);
            Assert.Contains("Connected test file: wintg.mdb", Root("setup.aspx").Text);
        }

        [Fact]
        public void LoginGivesEachOutcomeItsMessageAndLogoutEndsIt()
        {
            // Following IdentUser, a wrong password gives -1 and guest's row gives -2. Admin's row
            // gives 1, but statistics.aspx is not one of the three pages an admin may return to.
            // The validator's message is checked in the rendered script, where the apostrophe is
            // escaped.
            Assert.Contains("The username or password you entered is incorrect.", new Browser(Site).Get("statistics.aspx").Login("root", "wrong").Text);
            Assert.Contains("You do not have the required permission to access the page.", new Browser(Site).Get("statistics.aspx").Login("guest", "guestpass").Text);
            Assert.Contains("You do not have the required permission to access the page.", new Browser(Site).Get("statistics.aspx").Login("admin", "adminpass").Text);
            Assert.Contains("errormessage = \"Forbidden character \\' in Username.\"", new Browser(Site).Get("login.aspx?id=setup.aspx").Html);
            // A link whose caller is no page of the site leads home after the login.
            Assert.Equal("/nettg.aspx", new Browser(Site).Get("login.aspx?id=" + System.Uri.EscapeDataString(Site.Url + "about.aspx")).Login("root", "rootpass").Path);

            // Root logs in from the redirect and returns to statistics.aspx. After logging out,
            // the same browser is asked to log in again.
            Browser b = new Browser(Site).Get("statistics.aspx");
            Assert.Equal("/login.aspx?id=statistics.aspx", b.Path);
            Assert.Equal("/statistics.aspx", b.Login("root", "rootpass").Path);
            b.Post("ctl00$HeadLoginView$logoutBtn", "Log out");
            Assert.Equal("/nettg.aspx", b.Path);
            Assert.Equal("/login.aspx?id=statistics.aspx", b.Get("statistics.aspx").Path);
        }

        [Fact]
        public void AdminPagesSendOthersToLogin()
        {
            foreach (string page in new[] { "setup.aspx", "statistics.aspx", "properties.aspx", "fields.aspx", "language.aspx", "keyboard.aspx", "options.aspx", "about.aspx" })
                Assert.Equal("/login.aspx?id=" + page, new Browser(Site).Get(page).Path);

            // Their postbacks too: the buttons of a root's page, posted by another, change nothing.
            foreach (string[] button in new[] { new[] { "setup.aspx", "ctl00$MainContent$btnDisconnect" }, new[] { "options.aspx", "ctl00$MainContent$btnSave" } })
            {
                // The second browser gets root's page HTML, view state included, but no login.
                // Page_Load's IsAdmin check therefore redirects it before the button handler runs.
                Browser other = new Browser(Site) { Html = Root(button[0]).Html };
                Assert.Equal("/login.aspx?id=" + button[0], other.Post(new System.Collections.Generic.Dictionary<string, string> { { button[1], "x" } }, button[0]).Path);
            }
            // The refused disconnect postback left wintg.mdb connected.
            Assert.Contains("Connected test file: wintg.mdb", Root("setup.aspx").Text);
        }

        [Fact]
        public void StatisticsCountWhatTheFileHolds()
        {
            // Row 900 adds one record each to datac and datai1; the finally block removes both.
            Site.Sql("wintg.mdb", "insert into datac (id, username) values (900, 'x'); insert into datai1 (id) values (900);");
            try
            {
                // Earlier tests' answers may still wait in the queue: count once the worker has written them.
                for (int i = 0; i < 50 && !Root("statistics.aspx").Text.Contains("Data in queue Count General/common test data 0 Data fields 0 Answers 0"); i++)
                    System.Threading.Thread.Sleep(100);
                string text = Root("statistics.aspx").Text;
                Assert.Contains("Database name wintg.mdb Connection time", text);
                Assert.Contains("Number of items in the test 4 Number of user-defined data fields 4", text);
                // Expected counts come from querying the file directly, so rows left by other
                // tests do not break the check.
                string stored = Site.Sql("wintg.mdb", "select count(*) from datac");
                Assert.Contains("Number of records (general/common test data ) " + stored, text);
                Assert.Contains("Number of records (data fields) " + Site.Sql("wintg.mdb", "select count(*) from dataf"), text);
                Assert.Contains("Number of records (answers) " + Site.Sql("wintg.mdb", "select count(*) from datai1"), text);
                Assert.Contains("Data in queue Count General/common test data 0", text);
                Assert.Contains("Number of generic Http errors", text);
            }
            finally
            {
                Site.Sql("wintg.mdb", "delete from datac where id=900; delete from datai1 where id=900;");
            }
        }

        [Fact]
        public void PropertiesFieldsLanguageAndKeyboardShowTheirTables()
        {
            // These strings are the contents of the site's connected sample test file.
            Assert.Contains("Instruction full path sample.txt", Root("properties.aspx").Text);
            Assert.Contains("1 data1 Name string True 2 data2 Age integer False 3 data3 Height (m) float False 4 data4 Reads e-books boolean False", Root("fields.aspx").Text);
            Assert.Contains("Test name Reading habits", Root("language.aspx").Text);
            Assert.Contains("Available Keyboard keys - Enabled Answer number Keyboard key 1 1 2 2 3 3", Root("keyboard.aspx").Text);
        }

        [Fact]
        public void OptionsSaveTheDynamicClockThatTheTestPageRuns()
        {
            // The clock is offered only where the last answer is not editable.
            Assert.Contains("name=\"ctl00$MainContent$cBoxList$1\" disabled=\"disabled\"", Root("options.aspx").Html);
            // With runs the block against clock.mdb, whose testd row with id -20 is set to false.
            With(Site.Variant("clock.mdb", "update testd set v='false' where id=-20"), () =>
            {
                Browser b = Root("options.aspx");
                // Posting checkbox 1 with combo value 30 saves both into g_options.
                Assert.Contains("Changes saved successfully", b.Post("ctl00$MainContent$cBoxList$1", "1", Combo, "30", "ctl00$MainContent$btnSave", "Save").Text);
                Assert.Contains("name=\"ctl00$MainContent$cBoxList$1\" checked=\"checked\"", b.Html);
                Assert.Contains("You have selected the option Enable dynamic clock.", b.Text);

                Browser test = StartTest();
                // The combo value 30 reaches the test page as a 30000 ms timer interval.
                Assert.Contains("{\"enabled\":true,\"interval\":30000,\"uniqueID\":\"Clock\"}", test.Html);
                // An async postback aimed at Clock returns the partial-page update for
                // update_panel, still on question 1 of 4.
                Browser tick = test.Post("script_m1", "update_panel|Clock", "__EVENTTARGET", "Clock", "__ASYNCPOST", "true");
                Assert.Contains("|updatePanel|update_panel|", tick.Html);
                Assert.Contains("Question 1/4", tick.Html);
            });
        }

        [Fact]
        public void AboutAndNotConnectedPages()
        {
            Assert.Contains("About NetTG", Root("about.aspx").Text);
            Browser nocon = new Browser(Site).Get("nocon.aspx");
            Assert.Contains("No test is connected at the moment.", nocon.Text);
            // The nocon page's btn1 links back to nettg.aspx.
            Assert.Matches("nettg\\.aspx[^>]*id=\"btn1\"", nocon.Html);
        }
    }
}
