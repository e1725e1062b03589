/*
 * Checks WebCore's period text and settings lookup: Absolute and OriginalTimePeriod write
 * day/month/year with a 24-hour time, and AppSettingsProxy gives an empty string for an absent
 * key.
 */
using WebCore;
using Xunit;

namespace WebCore.Tests
{
    public class SettingsAndPeriodTests
    {
        [Fact]
        public void AbsoluteAndOriginalTimeWriteDayMonthYearTime()
        {
            Absolute abs = new Absolute();
            abs.Init();
            // After Init, before any SetFrom, the start prints as zeros, and the year field is a
            // single digit.
            Assert.Equal("00/00/0 00:00:00", abs.ToString(0));
            abs.SetFrom(new System.DateTime(2024, 3, 5, 7, 8, 9));
            abs.SetTo(new System.DateTime(2024, 12, 31, 23, 59, 0));
            Assert.Equal("05/03/2024 07:08:09", abs.ToString(0));
            Assert.Equal("31/12/2024 23:59:00", abs.ToString(1));
            // Any other selector falls back to the start.
            Assert.Equal("05/03/2024 07:08:09", abs.ToString(7));
            // Only the date, hour and second are set, so the minutes print as 00.
            Assert.Equal("04/03/2024 12:00:05", new OriginalTimePeriod { iYear = 2024, iMonth = 3, iDay = 4, iHour = 12, iSecond = 5 }.ToString());
        }

        [Fact]
        public void AppSettingsProxyGivesEmptyForAMissingKey()
        {
            Assert.Equal("", AppSettingsProxy.Instance["NoSuchSettingKey"]);
        }
    }
}
