/*
 * Builds date-range filters for the filter script engine, where each function returns a
 * PartialFilter on the "$" path. Most ranges are half-open, with a start that is included and an
 * end that is excluded, so a whole day is covered even when values carry a time. The day
 * boundaries come from DateTime.Today, and the week boundaries come from
 * DateTimeUtils.GetAppFirstDayOfWeek. The alias and summary text of each function are resource ids
 * built from one shared prefix. History is the only function that leaves out the "queryscheme"
 * tag.
 */
using System;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Scripts;

namespace VALRELIO.Auth.ScriptFunctions
{
    [ScriptFunctions(new[] { FilterScriptEngine.FILTER_SCRIPT_ENGINE })]
    public static class DateTimeScriptFunctions
    {
        private const string ResourceIdPrefix = "::VALRELIO.Auth.ScriptFunctions.ScriptFunctionResources|DateTime$";

        [ScriptDescription("Today", ResourceIdPrefix + "Today_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "Today_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter Today()
        {
            DateTime today = System.DateTime.Today;
            // The range is midnight today up to, but not including, midnight tomorrow, so every
            // time of day today matches.
            return new PartialFilter(Filter.GreatEqual("$", today) & Filter.LessThan("$", today.AddDays(1)));
        }

        [ScriptDescription("Yesterday", ResourceIdPrefix + "Yesterday_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "Yesterday_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter Yesterday()
        {
            DateTime today = System.DateTime.Today;
            // The range runs from midnight yesterday up to, but not including, midnight today.
            return new PartialFilter(Filter.GreatEqual("$", today.AddDays(-1)) & Filter.LessThan("$", today));
        }

        [ScriptDescription("CurrentWeek", ResourceIdPrefix + "CurrentWeek_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "CurrentWeek_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter CurrentWeek()
        {
            // The week starts on the date that GetAppFirstDayOfWeek returns and spans seven days.
            DateTime startDay = DateTimeUtils.GetAppFirstDayOfWeek();
            DateTime endDay = startDay.AddDays(7);
            return new PartialFilter(Filter.GreatEqual("$", startDay) & Filter.LessThan("$", endDay));
        }

        [ScriptDescription("LastWeek", ResourceIdPrefix + "LastWeek_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "LastWeek_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter LastWeek()
        {
            // Last week ends where the current week begins, so the two ranges neither overlap nor
            // leave a gap.
            DateTime endDay = DateTimeUtils.GetAppFirstDayOfWeek();
            DateTime startDay = endDay.AddDays(-7);

            return new PartialFilter(Filter.GreatEqual("$", startDay) & Filter.LessThan("$", endDay));
        }

        [ScriptDescription("CurrentMonth", ResourceIdPrefix + "CurrentMonth_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "CurrentMonth_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter CurrentMonth()
        {
            DateTime today = System.DateTime.Today;
            // Steps back Day - 1 days to reach the first of the month. On the 15th, day is 14, so
            // the start is the 1st, and the end is the 1st of the next month.
            int day = today.Day - 1;
            DateTime startDay = today.AddDays(-day);
            DateTime endDay = startDay.AddMonths(1);
            return new PartialFilter(Filter.GreatEqual("$", startDay) & Filter.LessThan("$", endDay));
        }

        [ScriptDescription("LastMonth", ResourceIdPrefix + "LastMonth_Alias", new string[] { "auth", "ui", "queryscheme" }, SummaryResourceId = ResourceIdPrefix + "LastMonth_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter LastMonth()
        {
            DateTime today = System.DateTime.Today;
            int day = today.Day - 1;
            // The end is the first of the current month, and the start is one calendar month
            // before it.
            DateTime endDay = today.AddDays(-day);
            DateTime startDay = endDay.AddMonths(-1);

            return new PartialFilter(Filter.GreatEqual("$", startDay) & Filter.LessThan("$", endDay));

        }

        [ScriptDescription("History", ResourceIdPrefix + "History_Alias", new string[] { "auth", "ui" }, SummaryResourceId = ResourceIdPrefix + "History_Summary")]
        [return: ScriptReturnType(null, "System.DateTime")]
        public static PartialFilter History()
        {
            DateTime today = System.DateTime.Today;
            int day = today.Day - 1;
            // Only an upper bound, set to the first of the previous month. Everything before last
            // month matches, so History does not overlap LastMonth or CurrentMonth.
            DateTime endDay = today.AddDays(-day).AddMonths(-1);
            return new PartialFilter(Filter.LessThan("$", endDay));
               
        }


    }

}
