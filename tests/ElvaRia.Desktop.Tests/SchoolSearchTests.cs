/*
 * Drives SchoolSearcher through BeginSearch and the events it raises. An email domain with two
 * schools lists both, with their ids and SSO URLs, in a fixed order. A domain with no schools
 * still completes, with an empty list. When a newer search begins while an older one is still
 * starting, only the newer one reports, and the older raises neither SearchCompleted nor
 * SearchAborted. Each outcome is awaited through TestServices.WaitForOutcome or a wait handle,
 * bounded by TestServices.Timeout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElvaRia.Desktop.Controllers;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// School search against the online service stand-in.
    /// </summary>
    public class SchoolSearchTests
    {
        /// <summary>
        /// Both handlers are attached before the search starts, so an outcome cannot be missed. If
        /// SearchAborted arrives instead of SearchCompleted, the assertion fails and shows the
        /// aborted search's error text.
        /// </summary>
        static SchoolSearchEventArgs Search(SchoolSearcher searcher, string email)
        {
            var outcome = TestServices.WaitForOutcome<SchoolSearchEventArgs>(
                (completed, aborted) => { searcher.SearchCompleted += completed; searcher.SearchAborted += aborted; },
                () => searcher.BeginSearch(email));
            Assert.True(outcome.Item1, outcome.Item2.Error?.ToString());
            return outcome.Item2;
        }

        [Fact]
        public void ADomainWithTwoSchoolsListsBoth()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                // The domain is written in mixed case here, yet it still matches the school list.
                var result = Search(test.Get<SchoolSearcher>(), "pupil@HarbourView.example.edu").Result;

                Assert.Equal(new[] { "Harbour View High School", "Harbour View Junior School" }, result.Select(s => s.Name));
                Assert.Equal(new[] { "101", "102" }, result.Select(s => s.Id));
                Assert.Equal("http://localhost:5080/sso/101", result[0].SsoUrl);
            }
        }

        [Fact]
        public void AnUnknownDomainListsNone()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                Assert.Empty(Search(test.Get<SchoolSearcher>(), "someone@nowhere.example.org").Result);
            }
        }

        [Fact]
        public void ASearchReplacedByANewerOneReportsNothing()
        {
            using (var test = new TestServices())
            {
                test.Initialize();
                var searcher = test.Get<SchoolSearcher>();
                var reported = new List<SchoolSearchEventArgs>();
                var newest = new ManualResetEventSlim();
                // Only the newer account's completion releases the wait. Both handlers add to one
                // list under a lock because the events may be raised on other threads.
                searcher.SearchCompleted += (s, e) => { lock (reported) reported.Add(e); if (e.AccountName == "b@ridgecreek.example.edu") newest.Set(); };
                searcher.SearchAborted += (s, e) => { lock (reported) reported.Add(e); };
                // The newer search starts before the older one has even been queued.
                EventHandlerStartsNewer(searcher, "a@harbourview.example.edu", "b@ridgecreek.example.edu");

                Assert.True(newest.Wait(TestServices.Timeout));
                // The extra second gives the older search time to report late if it were going to;
                // after that, the list must hold only the newer account.
                Thread.Sleep(1000);
                lock (reported)
                {
                    Assert.Equal(new[] { "b@ridgecreek.example.edu" }, reported.Select(e => e.AccountName));
                }
            }
        }

        /// <summary>
        /// The handler removes itself before starting the newer search, so the newer search's own
        /// SearchStarted cannot start yet another search. startNewer is first set to null so the
        /// lambda can refer to itself.
        /// </summary>
        static void EventHandlerStartsNewer(SchoolSearcher searcher, string older, string newer)
        {
            System.EventHandler<SchoolSearchEventArgs> startNewer = null;
            startNewer = (s, e) =>
            {
                searcher.SearchStarted -= startNewer;
                searcher.BeginSearch(newer);
            };
            searcher.SearchStarted += startNewer;
            searcher.BeginSearch(older);
        }
    }
}
