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
            rep.SetReports(new List<SReport> { new SReport(new ReportInfoStruct { m_strNameReport = "Shift Log" }, 3) });
            Assert.Null(rep.GetInstance(3, "Line A"));
        }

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
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Single(list);
        }
    }
}
