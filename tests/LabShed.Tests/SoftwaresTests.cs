/*
 * Each test gets its own temporary copy of LabShed.mdb, sets the registry conStr value to point at
 * it and seeds Word (id 1) and Excel (id 2). Word is used by an appointment that ends in an hour
 * and Excel by one that ended an hour ago. Tests drive the grid's CurrencyManager and compare
 * Listed, which reads the grid's rows, with Stored, which reads the database. Dispose puts back
 * the earlier conStr value, or removes it if there was none, and deletes the copy.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LabShed;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The software-titles screen in a window, on a copy of the database that the conStr value
/// points at; edits go through the grid's binding, as the grid makes a person's.
/// </summary>
public class SoftwaresTests : IDisposable
{
	/// <summary>
	/// GetTempFileName creates an empty file, which File.Copy with overwrite set to true then
	/// replaces with the database.
	/// </summary>
	private string database = Path.GetTempFileName();
	/// <summary>
	/// Holds the value found before the test, or null when there was none, so that Dispose can
	/// restore it.
	/// </summary>
	private object conStr;
	private Form form = new Form();
	private DataGrid grid;
	private CurrencyManager titles;

	public SoftwaresTests()
	{
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LabShed.mdb"), database, true);
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\welvevio"))
		{
			conStr = key.GetValue("conStr");
			key.SetValue("conStr", "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + database + ";");
		}
		Execute("INSERT INTO tblSoftware (SoftwareName) VALUES ('Word'), ('Excel')");
		// The two dates bind in order to the two ? marks, so appointment 1 ends an hour from now
		// and appointment 2 ended an hour ago.
		Execute("INSERT INTO tblAppointments (AppointmentID, EndDate) VALUES (1, ?), (2, ?)", DateTime.Now.AddHours(1), DateTime.Now.AddHours(-1));
		Execute("INSERT INTO tlbAppointmentSoftware (AppointmentId, SoftwareId) VALUES (1, 1), (2, 2)");
		ctlSoftwares softwares = new ctlSoftwares();
		form.Controls.Add(softwares);
		softwares.Bind();
		form.Show();
		// The grid is the control's first child, and titles is the CurrencyManager it edits
		// through.
		grid = (DataGrid)softwares.Controls[0];
		titles = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
	}

	public void Dispose()
	{
		form.Dispose();
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\welvevio"))
		{
			if (conStr == null)
				key.DeleteValue("conStr");
			else
				key.SetValue("conStr", conStr);
		}
		File.Delete(database);
	}

	/// <summary>
	/// Each command opens its own connection, so reads show what has been saved rather than the
	/// control's table in memory.
	/// </summary>
	private static DbCommand Command(string sql, params DateTime[] dates)
	{
		DbConnection connection = Utility.GetAccessConnection();
		connection.Open();
		DbCommand command = connection.CreateCommand();
		command.CommandText = sql;
		foreach (DateTime date in dates)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = DbType.DateTime;
			parameter.Value = date;
			command.Parameters.Add(parameter);
		}
		return command;
	}

	private static void Execute(string sql, params DateTime[] dates)
	{
		using (DbCommand command = Command(sql, dates))
			command.ExecuteNonQuery();
	}

	private static string Stored()
	{
		// The || operator gives one string per row, such as '2 Excel', and id order makes the
		// result comparable with Listed.
		using (DbCommand command = Command("SELECT SoftwareId || ' ' || SoftwareName FROM tblSoftware ORDER BY SoftwareId"))
		using (DbDataReader reader = command.ExecuteReader())
		{
			string stored = "";
			while (reader.Read())
				stored += reader.GetString(0) + ";";
			return stored;
		}
	}

	private string Listed()
	{
		// Uses the same format as Stored, built from the rows the grid's list shows now, for
		// example '1 Word;2 Excel;'.
		return string.Concat(titles.List.Cast<DataRowView>().Select(row => row["SoftwareId"] + " " + row["SoftwareName"] + ";"));
	}

	/// <summary>
	/// The position is an index into the listed rows and not an id, so position 1 is Excel;
	/// DoEvents runs the messages queued by the commit before the caller checks the result.
	/// </summary>
	private void Edit(int position, string name)
	{
		titles.Position = position;
		((DataRowView)titles.Current)["SoftwareName"] = name;
		titles.EndCurrentEdit();
		Application.DoEvents();
	}

	/// <summary>
	/// AddNew appends an empty row and makes it current, so Edit fills in and commits that new row.
	/// </summary>
	private void Add(string name)
	{
		titles.AddNew();
		Edit(titles.Position, name);
	}

	[Fact]
	public void ListsTheStoredTitles()
	{
		Assert.Equal("1 Word;2 Excel;", Listed());
	}

	[Fact]
	public void SavesAnAddedTitleWithItsId()
	{
		Add("Visio");
		// Listed must show 3 as well, so the id that the database assigns comes back into the
		// grid's row.
		Assert.Equal("1 Word;2 Excel;3 Visio;", Stored());
		Assert.Equal("1 Word;2 Excel;3 Visio;", Listed());
	}

	[Fact]
	public void SavesARenamedTitle()
	{
		Edit(1, "Excel 2019");
		Assert.Equal("1 Word;2 Excel 2019;", Stored());
	}

	[Fact]
	public void DeletesATitleThatNoCurrentAppointmentUses()
	{
		// Word, at position 0, is used by appointment 1, which ends in the future, so removing it
		// throws; Excel is used only by the past appointment 2, so it gets deleted.
		Exception refused = Assert.ThrowsAny<Exception>(() => titles.RemoveAt(0));
		Assert.StartsWith("Can't delete this software.", refused.Message);
		titles.RemoveAt(1);
		Application.DoEvents();
		Assert.Equal("1 Word;", Stored());
		Assert.Equal("1 Word;", Listed());
	}

	[Fact]
	public void TellsWhenAnEditIsNotSaved()
	{
		// Renames Excel behind the grid's back, so the grid's row still holds the old name and
		// saving its edit is expected to fail.
		Execute("UPDATE tblSoftware SET SoftwareName = 'Excel 2016' WHERE SoftwareId = 2");
		string told = null;
		// A message box blocks Edit until it closes, so this timer finds the open form whose type
		// is named MessageBoxForm, reads its private msgbox_text field and closes it.
		Timer timer = new Timer();
		timer.Tick += delegate
		{
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.GetType().Name == "MessageBoxForm");
			if (box == null)
				return;
			told = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			box.Close();
		};
		timer.Start();
		Edit(1, "Excel 2019");
		timer.Dispose();
		Assert.StartsWith("Concurrency violation", told);
	}

	[Fact]
	public void RefusesAnEmptyOrTakenName()
	{
		// A blank name throws, and CancelCurrentEdit drops the half-added row before the next
		// check; renaming Excel at position 1 to Word clashes with the existing title.
		Assert.Equal("Invalid or missing software name", Assert.ThrowsAny<Exception>(() => Add(" ")).Message);
		titles.CancelCurrentEdit();
		Assert.StartsWith("A software title named {Word} already exists.", Assert.ThrowsAny<Exception>(() => Edit(1, "Word")).Message);
		titles.CancelCurrentEdit();
		Application.DoEvents();
		// Neither refused change may reach the database.
		Assert.Equal("1 Word;2 Excel;", Stored());
	}
}
