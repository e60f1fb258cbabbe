// Stand-in for Janus.Windows.Schedule, which no registry serves: the recurrence types that
// Utility.GetRecurrenceInfoText reads.
using System;

namespace Janus.Windows.Schedule
{
	[Flags]
	public enum ScheduleDayOfWeek
	{
		Monday = 1,
		Tuesday = 2,
		Wednesday = 4,
		Thursday = 8,
		Friday = 16,
		Saturday = 32,
		Sunday = 64
	}

	public enum RecurrenceType
	{
		Daily,
		Weekly,
		Monthly,
		MonthNth,
		Yearly,
		YearNth
	}

	public enum DailyRecurrenceMode
	{
		Day,
		Weekday,
		WeekendDay
	}

	public class RecurrencePattern
	{
		public RecurrenceType RecurrenceType { get; set; }
		public DailyRecurrenceMode DailyRecurrenceMode { get; set; }
		public int Interval { get; set; }
		public ScheduleDayOfWeek DayOfWeek { get; set; }
		public int DayOfMonth { get; set; }
		public int OccurrenceInMonth { get; set; }
		public int MonthOfYear { get; set; }
		public DateTime PatternStartDate { get; set; }
		public TimeSpan StartTime { get; set; }
		public TimeSpan EndTime { get; set; }
	}
}
