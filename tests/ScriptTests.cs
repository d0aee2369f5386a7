/*
 * xUnit builds a new instance of the class for each test, so every test gets its own Chromium
 * process and a fresh profile folder under the temp path. Dispose quits the browser before it
 * deletes that folder, whose files the browser holds open. Clicks load pages asynchronously, so
 * every step that reads the next page waits through WaitFor, which polls until its lambda gives a
 * non-null value. The answers are then checked in wintg.mdb, as the HTTP tests do.
 */
using System;
using System.IO;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Xunit;

namespace NetTG.Tests
{
    /// <summary>The pages' scripts, run in headless Chromium as a respondent uses them.</summary>
    public class ScriptTests : SiteTest, IDisposable
    {
        private readonly string profile = Path.Combine(Path.GetTempPath(), "nettg-chrome-" + Guid.NewGuid().ToString("N"));
        private readonly ChromeDriver chrome;

        public ScriptTests(SiteFixture site) : base(site)
        {
            ChromeOptions options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            // --user-data-dir points Chromium at this test's own profile folder.
            options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
                "--disable-background-networking", "--disable-component-update", "--disable-sync", "--user-data-dir=" + profile);
            chrome = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver"), options);
        }

        public void Dispose()
        {
            chrome.Quit();
            Directory.Delete(profile, true);
        }

        private IWebElement Id(string id)
        {
            return chrome.FindElement(By.Id(id));
        }

        /// <summary>
        /// Polls found every 100 ms for up to 20 s and returns its first non-null result; a
        /// WebDriverException, which covers a missing element or alert, counts as not found yet,
        /// and a TimeoutException ends the wait.
        /// </summary>
        private T WaitFor<T>(Func<T> found) where T : class
        {
            for (DateTime end = DateTime.Now.AddSeconds(20); ; Thread.Sleep(100))
            {
                try
                {
                    T result = found();
                    if (result != null) return result;
                }
                catch (WebDriverException) { }
                if (DateTime.Now > end) throw new TimeoutException();
            }
        }

        private void WaitForQuestion(string question)
        {
            // WaitFor needs a non-null result, so the empty string marks a match and null marks
            // not yet.
            WaitFor(() => Id("Question").Text == question ? "" : null);
        }

        /// <summary>Goes from the instruction through the data fields to the first question, where no login is asked.</summary>
        private void StartInBrowser()
        {
            chrome.Navigate().GoToUrl(Site.Url + "instruction.aspx");
            // The URL is checked first, so an element left over from the page before the click is
            // not taken.
            WaitFor(() => chrome.Url.EndsWith("/instruction.aspx") ? Id("btn1") : null).Click();
            WaitFor(() => chrome.Url.EndsWith("/dataf.aspx") ? Id("field0") : null).SendKeys("Eve");
            Id("btn1").Click();
            WaitForQuestion("How often do you read a book?");
        }

        [Fact]
        public void RespondentTakesTheTestWithMouseAndKeyboard()
        {
            chrome.Navigate().GoToUrl(Site.Url + "instruction.aspx");
            // The fresh profile has no session cookie, so instruction.aspx redirects to the login
            // form first.
            Id("username").SendKeys("admin");
            Id("password").SendKeys("adminpass");
            Id("LoginBtn").Click();
            WaitFor(() => chrome.Url.EndsWith("/instruction.aspx") ? Id("btn1") : null).Click();

            // The data fields' validators stop a required field left empty and a number that is not one.
            WaitFor(() => chrome.Url.EndsWith("/dataf.aspx") ? Id("field1") : null).SendKeys("many");
            Id("btn1").Click();
            Assert.Contains("This field is required: Name", Id("val_summary").Text);
            Assert.Contains("Field Age must be integer", Id("val_summary").Text);
            Id("field0").SendKeys("Eve");
            Id("field1").Clear();
            Id("field1").SendKeys("30");
            Id("btn1").Click();
            WaitForQuestion("How often do you read a book?");

            // Key 2 chooses the second answer and moves on.
            chrome.FindElement(By.TagName("body")).SendKeys("2");
            WaitForQuestion("Where do you read most?");
            Id("Back").Click();
            WaitForQuestion("How often do you read a book?");
            Assert.Equal("Every month", Id("Hanswer1").GetAttribute("value"));
            // Clicking the first answer replaces the earlier choice, which counts as the one
            // correction; Forw on the next question then leaves it blank.
            Id("Answer0").Click();
            WaitForQuestion("Where do you read most?");
            Id("Forw").Click();
            WaitForQuestion("Do you read the news every day?");
            Id("Answer0").Click();
            WaitForQuestion("Which genre do you like best?");

            // The typed last answer ends the test once its end is confirmed.
            Id("Answer2").SendKeys(" Drama " + Keys.Enter);
            // Enter in the text answer opens a confirm with the Hend text; dismissing it keeps the
            // question and its typed text.
            IAlert confirm = WaitFor(() => chrome.SwitchTo().Alert());
            Assert.Equal("This is the last question. Finish the test?", confirm.Text);
            confirm.Dismiss();
            Assert.Equal("Which genre do you like best?", Id("Question").Text);
            Id("Answer2").SendKeys(Keys.Enter);
            WaitFor(() => chrome.SwitchTo().Alert()).Accept();
            string url = WaitFor(() => chrome.Url.Contains("/receipt.aspx?id=") ? chrome.Url : null);
            // The record id is whatever follows "id=" in the receipt URL.
            string id = url.Substring(url.IndexOf("id=") + 3);

            // Each count is 1: one Back, one changed answer and one skipped question.
            Assert.Equal("1|1|1", Stored("wintg.mdb", "select go_back, correction_answers, blank_answers from datac where id=" + id));
            Assert.Equal("Every week||Yes|drama", Stored("wintg.mdb", "select item1, ifnull(item2, ''), item3, item4 from datai1 where id=" + id));
        }

        [Fact]
        public void UnansweredQuestionIsKeptWhereNoAnswerIsNotAllowed()
        {
            With(Site.Variant("noskip.mdb", "update testd set v='false' where id in (-3, -14)"), () =>
            {
                StartInBrowser();
                Id("Forw").Click();
                IAlert alert = WaitFor(() => chrome.SwitchTo().Alert());
                alert.Accept();
                Assert.Equal("How often do you read a book?", Id("Question").Text);
                // After the alert is accepted the question stays, and Hskip is 0 where the default
                // file gives 1.
                Assert.Equal("0", Id("Hskip").GetAttribute("value"));
            });
        }
    }
}
