/*
 * Checks the English recurrence texts from Utility.GetRecurrenceInfoText for each recurrence type,
 * using one pattern in which only the type, interval and daily mode change. The helper asserts the
 * shared effective-date-and-times tail and strips it, so each assertion compares only the leading
 * phrase. The thread culture is set to en-US for the test and then put back.
 */
using System;
using System.Globalization;
using System.Threading;
using Janus.Windows.Schedule;
using LabShed;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RecurrenceTests
{
	/// <summary>
	/// Tail for the start date of 5 January 2026 and times of 9:00 to 13:30 set in Text, written
	/// the en-US way as month/day/year with 12-hour times.
	/// </summary>
	private const string Effective = " effective 1/5/2026 from 9:00 AM to 1:30 PM";

	/// <summary>
	/// Sets every field for every type, so the Monday|Friday mask, day 15, second occurrence and
	/// March appear only in the texts of the types that read them.
	/// </summary>
	private static string Text(RecurrenceType type, int interval, DailyRecurrenceMode mode = DailyRecurrenceMode.Day)
	{
		RecurrencePattern pattern = new RecurrencePattern();
		pattern.RecurrenceType = type;
		pattern.Interval = interval;
		pattern.DailyRecurrenceMode = mode;
		pattern.DayOfWeek = ScheduleDayOfWeek.Monday | ScheduleDayOfWeek.Friday;
		pattern.DayOfMonth = 15;
		pattern.OccurrenceInMonth = 2;
		pattern.MonthOfYear = 3;
		pattern.PatternStartDate = new DateTime(2026, 1, 5);
		pattern.StartTime = new TimeSpan(9, 0, 0);
		pattern.EndTime = new TimeSpan(13, 30, 0);
		string text = Utility.GetRecurrenceInfoText(pattern);
		Assert.EndsWith(Effective, text);
		return text.Substring(0, text.Length - Effective.Length);
	}

	[Fact]
	public void DescribesEachRecurrence()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// Date order, month names and 12-hour times follow the thread culture, so it is fixed
		// here; the finally block restores it even when an assertion fails.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		try
		{
			Assert.Equal("Occurs every day", Text(RecurrenceType.Daily, 1));
			Assert.Equal("Occurs every 3 days", Text(RecurrenceType.Daily, 3));
			Assert.Equal("Occurs every weekday", Text(RecurrenceType.Daily, 1, DailyRecurrenceMode.Weekday));
			Assert.Equal("Occurs every weekend day", Text(RecurrenceType.Daily, 1, DailyRecurrenceMode.WeekendDay));
			Assert.Equal("Occurs every Monday, Friday", Text(RecurrenceType.Weekly, 1));
			Assert.Equal("Occurs every 2 weeks on Monday, Friday", Text(RecurrenceType.Weekly, 2));
			Assert.Equal("Occurs every day 15 of every month", Text(RecurrenceType.Monthly, 1));
			Assert.Equal("Occurs every day 15 of every 3 months", Text(RecurrenceType.Monthly, 3));
			Assert.Equal("Occurs every 2 Monday, Friday of every month", Text(RecurrenceType.MonthNth, 1));
			Assert.Equal("Occurs every 2 Monday, Friday of every 2 months", Text(RecurrenceType.MonthNth, 2));
			Assert.Equal("Occurs every March 15", Text(RecurrenceType.Yearly, 1));
			Assert.Equal("Occurs every 2 Monday, Friday of March", Text(RecurrenceType.YearNth, 1));
			// 127 is the sum of all seven flags (1+2+4+8+16+32+64), so every day is listed, from
			// Monday to Sunday.
			Assert.Equal("Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday", Utility.GetDayOfWeekText((ScheduleDayOfWeek)127));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}
}
