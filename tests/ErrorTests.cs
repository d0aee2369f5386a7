/*
 * Checks the site's error handling through Browser sessions: a missing page lands on the 404 page,
 * markup posted in the login form is refused and raises the generic HTTP error count on
 * statistics.aspx by one, and a broken test file shows the test error page once an answer is
 * posted.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace NetTG.Tests
{
    public class ErrorTests : SiteTest
    {
        public ErrorTests(SiteFixture site) : base(site) { }

        private int HttpErrors()
        {
            // Takes the number that follows the label on statistics.aspx; int.Parse throws if the
            // label is gone, which fails the calling test.
            return int.Parse(Regex.Match(Root("statistics.aspx").Text, "Number of generic Http errors (\\d+)").Groups[1].Value);
        }

        [Fact]
        public void MissingPageShowsThe404Page()
        {
            Browser b = new Browser(Site).Get("missing.aspx");
            Assert.Equal("/Http404ErrorPage.aspx?aspxerrorpath=/missing.aspx", b.Path);
            Assert.Contains("The page you asked for does not exist.", b.Text);
        }

        [Fact]
        public void MarkupInAFormIsRefusedAndCounted()
        {
            int before = HttpErrors();
            Browser b = new Browser(Site).Get("login.aspx?id=setup.aspx").Login("<b>root</b>", "x");
            Assert.Contains("The request could not be handled (HTTP error).", b.Text);
            Assert.Equal(before + 1, HttpErrors());
        }

        [Fact]
        public void ErrorInTheTestShowsTheTestErrorPage()
        {
            With(Site.Variant("gap.mdb", "update items set id=5 where id=2; update answers set itemid=5 where itemid=2"), () =>
            {
                Browser b = StartTest();
                Assert.Contains("How often do you read a book?", b.Text);
                b.Post("Hanswer0", "Rarely", "Hsender", "Answer0");
                Assert.Equal("/test.aspx", b.Path);
                Assert.Contains("An error occurred in the test.", b.Text);
            });
        }
    }
}
