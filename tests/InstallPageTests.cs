/*
 * Drives the whole site through a private Site copy per test, sending GET and POST requests to the
 * install page and checking the rendered HTML and the store file under App_Data. Disposing each
 * Site keeps store files from carrying over between tests.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Nebulosa.Tests
{
    public class InstallPageTests
    {
        /// <summary>
        /// The form ends on an empty DatabaseServer so callers append the server value, e.g. Valid
        /// + "first" posts DatabaseServer=first; Language=en is there because every POST copies
        /// Language into the session culture.
        /// </summary>
        const string Valid = "Language=en&DatabaseType=sqlserver&DatabaseName=nebulosa&DatabaseUser=sa&DatabasePassword=secret&DatabaseServer=";

        [Fact]
        public void RootOpensTheInstallPageWithItsStrings()
        {
            using (Site site = new Site())
            {
                string page = site.Start().Get("");

                Assert.Contains("<title>LORRIVEX = Nebulosa Installation</title>", page);
                Assert.Contains("<label for=\"DatabaseType\">Select Database:</label>", page);
                Assert.Contains("<h2>Database Selection:</h2>", page);
                Assert.Contains("<option>en</option>", page);
                Assert.Contains("type=\"password\"", page);
                Assert.Contains("value=\"Save And Continue\"", page);
            }
        }

        [Fact]
        public void ValidSaveIsStoredAndShownBack()
        {
            using (Site site = new Site())
            {
                string page = site.Start().Post("Install", Valid + "first");

                Assert.Contains("id=\"DatabaseServer\" name=\"DatabaseServer\" type=\"text\" value=\"first\"", page);
                // The stored record shows up with backslash-escaped quotes, so the test matches
                // that escaped form.
                Assert.Contains("\\\"DatabaseServer\\\":\\\"first\\\"", File.ReadAllText(site.StorePath));
            }
        }

        [Fact]
        public void SecondSaveOfTheSameTypeKeepsTheFirst()
        {
            using (Site site = new Site())
            {
                Host host = site.Start();
                host.Post("Install", Valid + "first");

                // Same DatabaseType as the first post: the controller shows the record it reads
                // back for that key, so the page is expected to hold "first".
                string page = host.Post("Install", Valid + "second");

                Assert.Contains("value=\"first\"", page);
                Assert.DoesNotContain("second", page + File.ReadAllText(site.StorePath));
            }
        }

        [Fact]
        public void InvalidPostShowsItsMessagesAndStoresNothing()
        {
            using (Site site = new Site())
            {
                // Blank required fields and a three-character password against a minimum of four
                // make ModelState invalid, so the controller returns before Insert and no store
                // file is made.
                string page = site.Start().Post("Install", "Language=en&DatabaseType=&DatabaseServer=&DatabaseName=&DatabasePassword=abc");

                Assert.Contains("The DatabaseType field is required.", page);
                Assert.Contains("The DatabaseServer field is required.", page);
                Assert.Contains("The DatabaseName field is required.", page);
                Assert.Contains("The field DatabasePassword must be a string with a minimum length of 4", page);
                Assert.False(File.Exists(site.StorePath));
            }
        }

        [Fact]
        public void StoreFileIsLoadedWhenTheApplicationStarts()
        {
            using (Site site = new Site())
            {
                site.Start().Post("Install", Valid + "first");

                // A second Start over the same folder is a new application, which can only know
                // "first" by reading the store file.
                string page = site.Start().Post("Install", Valid + "second");

                Assert.Contains("value=\"first\"", page);
                Assert.DoesNotContain("second", File.ReadAllText(site.StorePath));
            }
        }

        [Fact]
        public void ConcurrentSavesOfDifferentTypesAreAllStored()
        {
            using (Site site = new Site())
            {
                Host host = site.Start();
                // One request first, so the application is running before the threads post at
                // once.
                host.Get("");
                string[] pages = new string[30];
                // Each thread gets its own key and server, e.g. i = 7 posts DatabaseType=type7 and
                // DatabaseServer=server7.
                Thread[] posts = Enumerable.Range(0, pages.Length).Select(i => new Thread(() =>
                    pages[i] = host.Post("Install", Valid.Replace("sqlserver", "type" + i) + "server" + i))).ToArray();

                foreach (Thread post in posts) post.Start();
                foreach (Thread post in posts) post.Join();

                for (int i = 0; i < pages.Length; i++) Assert.Contains("value=\"server" + i + "\"", pages[i]);
                // One DatabaseServer entry per record: thirty matches means no concurrent save was
                // lost.
                Assert.Equal(pages.Length, Regex.Matches(File.ReadAllText(site.StorePath), "DatabaseServer").Count);
            }
        }
    }
}
