/*
 * Checks that the relative-date script functions return half-open date ranges that start from the
 * current day. The expected strings are rebuilt here from DateTime.Today by Range and Text, then
 * compared with the text of what Program.Run returns.
 */
using System.Globalization;
using VALRELIO.Auth.Example;
using VALRELIO.Runtime.Common;
using Xunit;

namespace VALRELIO.Auth.ScriptFunctions.Tests
{
    public class DateTimeScriptFunctionsTests
    {
        [Fact]
        public void RelativeDatesAreHalfOpenRangesFromToday()
        {
            // The week functions read this shared static setting, so it is set before weekStart is
            // worked out and put back to Monday at the end.
            DateTimeUtils.FirstDayOfWeek = DayOfWeek.Sunday;
            DateTime today = DateTime.Today;
            DateTime weekStart = today;
            // Steps back at most six days: from a Wednesday, for example, it takes three steps to
            // reach Sunday.
            while (weekStart.DayOfWeek != DayOfWeek.Sunday)
            {
                weekStart = weekStart.AddDays(-1);
            }
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);

            Assert.Equal(Range(today, today.AddDays(1)), Program.Run("Today()").ToString());
            Assert.Equal(Range(today.AddDays(-1), today), Program.Run("Yesterday()").ToString());
            Assert.Equal(Range(weekStart, weekStart.AddDays(7)), Program.Run("CurrentWeek()").ToString());
            Assert.Equal(Range(weekStart.AddDays(-7), weekStart), Program.Run("LastWeek()").ToString());
            Assert.Equal(Range(monthStart, monthStart.AddMonths(1)), Program.Run("CurrentMonth()").ToString());
            Assert.Equal(Range(monthStart.AddMonths(-1), monthStart), Program.Run("LastMonth()").ToString());
            // History has only an upper bound, so it covers everything before the start of last
            // month.
            Assert.Equal("$ < " + Text(monthStart.AddMonths(-1)), Program.Run("History()").ToString());
            DateTimeUtils.FirstDayOfWeek = DayOfWeek.Monday;
        }

        private static string Range(DateTime start, DateTime end)
        {
            return "($ >= " + Text(start) + " AND $ < " + Text(end) + ")";
        }

        private static string Text(DateTime date)
        {
            // In the pattern, '\'' emits one single quote, so the date is quoted and given a fixed
            // midnight time; the invariant culture keeps the output the same on every machine.
            return date.ToString("'\\''yyyy-MM-dd 00:00:00'\\''", CultureInfo.InvariantCulture);
        }
    }
}
