// Stand-in for the platform's common services: the application's first day of the week, the
// logger, and the session of the signed-in user, which the host sets.
using System.Diagnostics;

namespace VALRELIO.Runtime.Common
{
    public static class DateTimeUtils
    {
        // The application's first-day-of-week setting.
        public static DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;

        // The date on or before today that starts this week.
        public static DateTime GetAppFirstDayOfWeek()
        {
            DateTime today = DateTime.Today;
            return today.AddDays(-(((int)today.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
        }
    }
}

namespace VALRELIO.Runtime.Common.Logging
{
    public enum LogLevel
    {
        Info
    }

    public interface IGTPLog
    {
        void WriteTraceLog(LogLevel level, string message);
    }

    public static class VALRELIOLogManager
    {
        public static IGTPLog GetLogger(Type type)
        {
            return new TraceLog(type.FullName);
        }

        private class TraceLog : IGTPLog
        {
            private readonly string category;

            public TraceLog(string category)
            {
                this.category = category;
            }

            public void WriteTraceLog(LogLevel level, string message)
            {
                Trace.WriteLine(level + ": " + message, category);
            }
        }
    }
}

namespace VALRELIO.Runtime.Common.Context
{
    public class SessionContext
    {
        public string UserID { get; set; }
    }

    public static class DataContextManager
    {
        public static SessionContext SessionContext { get; } = new SessionContext();
    }
}
