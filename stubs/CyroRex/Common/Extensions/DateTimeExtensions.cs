// Stand-in for the maker's CyroRex.Common.Extensions date helpers: a start is midnight of the first day, an end the last tick of the period.
using System;

namespace CyroRex.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime self, DayOfWeek firstDayOfWeek)
        {
            int daysSinceStart = (7 + (self.DayOfWeek - firstDayOfWeek)) % 7;
            return self.Date.AddDays(-daysSinceStart);
        }

        public static DateTime EndOfWeek(this DateTime self, DayOfWeek firstDayOfWeek)
        {
            return self.StartOfWeek(firstDayOfWeek).AddDays(7).AddTicks(-1);
        }

        public static DateTime StartOfMonth(this DateTime self)
        {
            return new DateTime(self.Year, self.Month, 1, 0, 0, 0, self.Kind);
        }

        public static DateTime EndOfMonth(this DateTime self)
        {
            return self.StartOfMonth().AddMonths(1).AddTicks(-1);
        }

        public static DateTime StartOfPreviousMonth(this DateTime self)
        {
            return self.StartOfMonth().AddMonths(-1);
        }

        public static DateTime EndOfPreviousMonth(this DateTime self)
        {
            return self.StartOfMonth().AddTicks(-1);
        }

        public static DateTime StartOfYear(this DateTime self)
        {
            return new DateTime(self.Year, 1, 1, 0, 0, 0, self.Kind);
        }

        public static DateTime EndOfYear(this DateTime self)
        {
            return self.StartOfYear().AddYears(1).AddTicks(-1);
        }

        /// <summary>
        /// Rounds to the nearest whole hour; half an hour and more rounds up.
        /// </summary>
        public static DateTime RoundToWholeHour(this DateTime self)
        {
            var hour = new DateTime(self.Year, self.Month, self.Day, self.Hour, 0, 0, self.Kind);
            return self - hour >= TimeSpan.FromMinutes(30) ? hour.AddHours(1) : hour;
        }
    }
}
