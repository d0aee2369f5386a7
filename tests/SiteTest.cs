using System;
using Xunit;

namespace NetTG.Tests
{
    [Collection("site")]
    public abstract class SiteTest
    {
        protected const string Combo = "ctl00$MainContent$combo1";
        protected readonly SiteFixture Site;

        protected SiteTest(SiteFixture site)
        {
            Site = site;
        }

        /// <summary>Opens an admin page, logging in as the root user when the page asks for it.</summary>
        protected Browser Root(string page)
        {
            Browser b = new Browser(Site).Get(page);
            if (b.Path.StartsWith("/login.aspx")) b.Login("root", "rootpass");
            return b;
        }

        /// <summary>Connects a test file as its root user does on setup.aspx; gives the setup page.</summary>
        protected Browser Connect(string file)
        {
            Browser b = Root("setup.aspx").Post(Combo, file, "ctl00$MainContent$btnConnect", "Connect");
            if (b.Path.StartsWith("/login.aspx")) b.Login("root", "rootpass");
            return b;
        }

        /// <summary>Runs a job on another test file, and connects the sample test again after it.</summary>
        protected void With(string file, Action job)
        {
            try
            {
                Assert.Contains("Successfully completed connecting", Connect(file).Text);
                job();
            }
            finally
            {
                Connect("wintg.mdb");
            }
        }

        /// <summary>Waits for the background worker to write the row, then gives it.</summary>
        protected string Stored(string file, string sql)
        {
            string row = "";
            for (int i = 0; i < 50 && row == ""; i++)
            {
                System.Threading.Thread.Sleep(100);
                row = Site.Sql(file, sql);
            }
            return row;
        }

        /// <summary>A respondent opens the instruction, logging in where the test asks it, and goes on.</summary>
        protected Browser ToDataFields()
        {
            Browser b = new Browser(Site).Get("instruction.aspx");
            if (b.Path.StartsWith("/login.aspx")) b.Login("admin", "adminpass");
            return b.Post(new System.Collections.Generic.Dictionary<string, string> { { "btn1", "Continue" } }, "dataf.aspx");
        }

        /// <summary>A respondent reads the instruction and fills in the data fields; gives the first test page.</summary>
        protected Browser StartTest(string name = "Ann", string age = "33", string height = "1.72", string ebooks = "on")
        {
            Browser b = ToDataFields();
            if (b.Path.StartsWith("/dataf.aspx"))
                b.Post("btn1", "Start the test", "field0", name, "field1", age, "field2", height, "field3", ebooks);
            return b;
        }
    }
}
