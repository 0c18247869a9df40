/*
 * Provides one ITimeDeltaCalcultator per grouping unit: minutes, hours, days, weeks, months and
 * years. Each class counts the units between two times, names its WELVALIADateInterval, gives the
 * time of the n-th label counted from a start, and returns a grouping word reachable only through
 * the interface. Minutes through weeks round partial elapsed time up. Months and years count
 * crossed calendar boundaries and ignore smaller fields.
 */
using System;

namespace WELVALIA.Core.Reporting
{
    class TimeDeltaMinutes : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            // A partial unit counts as a whole one, so 10:00 to 11:30 gives 90 minutes, and the
            // hourly version gives 2 for the same span.
            return (long)Math.Ceiling(end.Subtract(start).TotalMinutes);
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Minute;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            return start.AddMinutes(labelCount);
        }

        /// <summary>
        /// Implemented explicitly, so the word is only reachable through an ITimeDeltaCalcultator
        /// reference.
        /// </summary>
        string ITimeDeltaCalcultator.GroupingText()
        {
            return "minute";
        }
    }

    class TimeDeltaHours : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            return (long)Math.Ceiling(end.Subtract(start).TotalHours);
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Hour;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            return start.AddHours(labelCount);
        }

        string ITimeDeltaCalcultator.GroupingText()
        {
            return "hour";
        }
    }

    class TimeDeltaDays : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            return (long)Math.Ceiling(end.Subtract(start).TotalDays);
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Day;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            return start.AddDays(labelCount);
        }

        string ITimeDeltaCalcultator.GroupingText()
        {
            return "day";
        }
    }

    class TimeDeltaWeeks : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            // Weeks are fixed 7-day blocks, not calendar weeks, so a 10-day span gives ceil(10/7)
            // = 2.
            return (long)Math.Ceiling(end.Subtract(start).TotalDays / 7.0);
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Week;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            // Labels step by the same 7-day blocks that Calc counts, starting at the start time
            // itself for labelCount 0.
            return start.AddDays(7.0 * labelCount);
        }

        string ITimeDeltaCalcultator.GroupingText()
        {
            return "week";
        }
    }

    class TimeDeltaMonths : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            // Months are counted as year*12+month, so Jan 31 to Feb 1 counts as 1 and Jan 1 to Jan
            // 31 counts as 0, because days are ignored.
            int startMonths = start.Year * 12 + (start.Month);
            return end.Year * 12 + end.Month - startMonths;
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Month;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            return start.AddMonths(labelCount);
        }

        string ITimeDeltaCalcultator.GroupingText()
        {
            return "month";
        }
    }

    class TimeDeltaYears : ITimeDeltaCalcultator
    {
        public long Calc(DateTime start, DateTime end)
        {
            // Only the year fields differ here, so Dec 31 to Jan 1 gives 1, while Jan 1 to Dec 31
            // of the same year gives 0.
            return Convert.ToInt64(end.Year - start.Year);
        }

        public WELVALIADateInterval Interval()
        {
            return WELVALIADateInterval.Year;
        }

        public DateTime Label(DateTime start, int labelCount)
        {
            // AddYears keeps month and day where possible, so labels fall on the start's
            // anniversary.
            return start.AddYears(labelCount);
        }

        string ITimeDeltaCalcultator.GroupingText()
        {
            return "year";
        }
    }
}
