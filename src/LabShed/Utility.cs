/*
 * Static helpers that build the OLE DB connection to the local Access database, render schedule
 * recurrence patterns as English sentences, and create a SQL Server database from a script file in
 * the startup folder. GetAccessConnection uses GetAccessDbPath for its fallback, and
 * GetRecurrenceInfoText uses GetDayOfWeekText for day lists. No state is kept between calls.
 */
using System;
using Janus.Windows.GridEX;
using Janus.Windows.Schedule;
using System.Data.OleDb;
using Microsoft.Win32;
using System.IO;

namespace LabShed
{
	public class Utility
	{
		public Utility()
		{
		}

		/// <summary>
		/// Joins folder and file name with exactly one backslash, since a drive root such as C:\
		/// already ends in one.
		/// </summary>
		public static string GetAccessDbPath()
		{		
			if (System.Windows.Forms.Application.StartupPath.EndsWith(@"\"))
			{
				return System.Windows.Forms.Application.StartupPath + "LabShed.mdb";
			}
			else
			{
				return System.Windows.Forms.Application.StartupPath + @"\LabShed.mdb";
			}
		}

		/// <summary>
		/// Returns an unopened connection that the caller must open and dispose. A non-empty conStr
		/// registry value wins; a missing key or empty value falls back to the Jet provider on
		/// GetAccessDbPath.
		/// </summary>
		public static OleDbConnection GetAccessConnection()
		{
			RegistryKey hkCU;
			OleDbConnection con;

			string conStr = string.Empty;
		
			hkCU = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\welvevio",true);
			if (hkCU != null)
			{
				conStr = hkCU.GetValue("conStr","").ToString();
				hkCU.Close();
			}

			if (conStr!=string.Empty)
			{
				con = new OleDbConnection(conStr);
			}
			else
			{				
				con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Utility.GetAccessDbPath() + ";");			
			}
			return con;
		}

		/// <summary>
		/// Lists the set day flags in Monday-to-Sunday order, e.g. Monday|Friday builds "Monday,
		/// Friday, " and the trailing ", " is cut off.
		/// </summary>
		public static string GetDayOfWeekText(ScheduleDayOfWeek daysOfWeek)
		{
			string result = "";
			if ((daysOfWeek & ScheduleDayOfWeek.Monday) != 0)
				result += "Monday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Tuesday) != 0)
				result += "Tuesday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Wednesday) != 0)
				result += "Wednesday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Thursday) != 0)
				result += "Thursday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Friday) != 0)
				result += "Friday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Saturday) != 0)
				result += "Saturday, ";
			if ((daysOfWeek & ScheduleDayOfWeek.Sunday) != 0)
				result += "Sunday, ";
			// With no day flag set the string is empty and this call throws.
			result = result.Remove(result.Length - 2, 2);
			return result;
		}

		/// <summary>
		/// The branch for the recurrence type writes the frequency, then the start date and daily
		/// time window are appended for every type.
		/// </summary>
		public static string GetRecurrenceInfoText(RecurrencePattern pattern)
		{
			string result = "Occurs every ";
			DateTime startTime, endTime;

			switch (pattern.RecurrenceType)
			{
				case RecurrenceType.Daily:
					switch (pattern.DailyRecurrenceMode)
					{
						case DailyRecurrenceMode.Day:
							if (pattern.Interval == 1)
								result += "day";
							else
								result += pattern.Interval + " days"; break;
						case DailyRecurrenceMode.Weekday:
							result += "weekday";
							break;
						case DailyRecurrenceMode.WeekendDay:
							result += "weekend day";
							break;
					}
					break;
				case RecurrenceType.Weekly:
					// Interval 1 adds nothing, so weekly Monday and Friday reads "Occurs every
					// Monday, Friday".
					if (pattern.Interval > 1)
						result += pattern.Interval + " weeks on ";
					result += GetDayOfWeekText(pattern.DayOfWeek);
					break;
				case RecurrenceType.Monthly:
					if (pattern.Interval <= 1)
						result += "day " + pattern.DayOfMonth + " of every month";
					else
						result += "day " + pattern.DayOfMonth + " of every " + pattern.Interval + " months";
					break;
				case RecurrenceType.MonthNth:
					result += pattern.OccurrenceInMonth + " " + GetDayOfWeekText(pattern.DayOfWeek);
					if (pattern.Interval <= 1)
						result += " of every month";
					else
						result += " of every " + pattern.Interval + " months";
					break;
				case RecurrenceType.Yearly:
					result += System.Globalization.DateTimeFormatInfo.CurrentInfo.GetMonthName(pattern.MonthOfYear) + " " + pattern.DayOfMonth;
					break;
				case RecurrenceType.YearNth:
					result += pattern.OccurrenceInMonth + " " + GetDayOfWeekText(pattern.DayOfWeek);
					result += " of " + System.Globalization.DateTimeFormatInfo.CurrentInfo.GetMonthName(pattern.MonthOfYear);
					break;
			}
			result += " effective " + pattern.PatternStartDate.ToShortDateString();
			// Adding the time-of-day offsets to today only yields a DateTime to format as a short
			// time.
			startTime = DateTime.Today.Add(pattern.StartTime);
			endTime = DateTime.Today.Add(pattern.EndTime);
			result += " from " + startTime.ToShortTimeString() + " to " + endTime.ToShortTimeString();

			return result;
		}

		/// <summary>
		/// Never throws: returns "Success" or the first exception's message, including a missing
		/// sql.txt, which is read before any connection opens.
		/// </summary>
		public static string GenerateSQLDB(string server,string user,String password)
		{
			System.Data.SqlClient.SqlConnectionStringBuilder builder=new System.Data.SqlClient.SqlConnectionStringBuilder();
			builder.DataSource=server;
			builder.UserID=user;
			builder.Password=password;
			builder.InitialCatalog="Master";
			System.Data.SqlClient.SqlConnection conn=new System.Data.SqlClient.SqlConnection(builder.ConnectionString);
			try
			{
				StreamReader sr=new StreamReader(System.Windows.Forms.Application.StartupPath + @"\sql.txt");
				string sqlStr= sr.ReadToEnd();
				sr.Close();				
				string dbcreate="use Master\r\n";


				dbcreate+="IF NOT EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'LabSched')\r\n";
				dbcreate+="BEGIN\r\n";
				dbcreate+="CREATE DATABASE [LabSched]";
				// The CREATE line has no line break before END; the closing bracket of [LabSched]
				// keeps the two keywords apart.
				dbcreate+="END ";

				conn.Open();
				System.Data.SqlClient.SqlCommand com=new System.Data.SqlClient.SqlCommand();
				com.CommandType=System.Data.CommandType.Text;
				com.Connection=conn;
				com.CommandText=dbcreate;
				try
				{
					com.ExecuteNonQuery();
					com.CommandText=sqlStr;
					com.ExecuteNonQuery();
					conn.Close();
					return "Success";
				}
				catch(Exception excp)
				{
					return excp.Message;
				}	
				finally
				{
					conn.Close();
				}			
			}
			catch(Exception excp)
			{
				return excp.Message;
			}
		}
	}
}
