using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Nordemex.Core.Data;
using WebCore;
using Xunit;

namespace WebCore.Tests
{
    /// <summary>Report and Station lists and the sessions' portal data, without a server.</summary>
    public class SessionAndListTests
    {
        [Fact]
        public void ReportFindsNoInstanceWhereNoInstanceListIsSet()
        {
            Report rep = new Report();
            // The SReport has id 3 but no instance list, so GetInstance with that id must give
            // null instead of failing.
            rep.SetReports(new List<SReport> { new SReport(new ReportInfoStruct { m_strNameReport = "Shift Log" }, 3) });
            Assert.Null(rep.GetInstance(3, "Line A"));
        }

        /// <summary>
        /// Kept out of line so the Station is unreachable once this returns, letting the collection
        /// in the test take it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetOnStationLeft(ArrayList list)
        {
            new Station().SetList(list);
        }

        [Fact]
        public void AStationLeftBehindKeepsTheListItWasGiven()
        {
            ArrayList list = new ArrayList { new SStation { Name = "Boiler House" } };
            SetOnStationLeft(list);
            // Collecting and running finalizers means any cleanup of the station has happened
            // before the list is checked; the list must still hold its one entry.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Single(list);
        }

        [Fact]
        public void PortalDataOfSessionsStoredAtOnceIsAllKept()
        {
            // made outside a request: RtmClient reads its settings once, from the process's configuration
            PortalData data = new PortalData();
            List<Exception> errors = new List<Exception>();
            // Eight threads each store the same PortalData under 2000 session ids named
            // "s{t}-{i}", each id in its own HttpContext made current on that thread.
            Thread[] threads = Enumerable.Range(0, 8).Select(t => new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 2000; i++)
                    {
                        HttpContext ctx = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
                        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s" + t + "-" + i, new SessionStateItemCollection(),
                            new HttpStaticObjectsCollection(), 2, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                        HttpContext.Current = ctx;
                        PortalDataManager.SetPortalData(data);
                    }
                }
                catch (Exception e)
                {
                    lock (errors) errors.Add(e);
                }
            }) { IsBackground = true }).ToArray();
            foreach (Thread th in threads) th.Start();
            // Every thread must finish within 30 seconds, and being background threads, a stuck
            // one cannot hold the process open.
            Assert.All(threads, th => Assert.True(th.Join(30000)));
            Assert.Empty(errors);
            // All 16000 ids must come back, so no store was lost to another running at once. n
            // maps back to thread and index, e.g. n = 4001 gives "s2-1".
            Assert.All(Enumerable.Range(0, 8 * 2000), n => Assert.NotNull(PortalDataManager.GetPortalData("s" + n / 2000 + "-" + n % 2000)));
        }
    }
}
