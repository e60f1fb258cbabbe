using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LabShed;
using Xunit;

/// <summary>
/// The jobs that read files beside the exe: each runs in a program of its own started from this
/// folder, since the test host runs from another.
/// </summary>
public class SetupTests
{
	static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			Console.Write(Utility.GenerateSQLDB(args[0], "sa", "secret"));
			return;
		}
		DbConnection connection = Utility.GetAccessConnection();
		connection.Open();
		connection.Close();
		Console.Write(connection.ConnectionString);
	}

	private static Process Start(string program, string arguments, string home = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + "\" " + arguments);
		start.UseShellExecute = false;
		start.RedirectStandardOutput = true;
		start.EnvironmentVariables["MONO_IOMAP"] = "all";
		if (home != null)
			start.EnvironmentVariables["HOME"] = home;
		return Process.Start(start);
	}

	private static string Run(string arguments, string home = null)
	{
		Process process = Start("LabShed.Tests.exe", arguments, home);
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return output;
	}

	[Fact]
	public void GenerateSQLDBRunsTheScriptOnTheServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Process server = Start("SqlServer.exe", port.ToString());
		server.StandardOutput.ReadLine();
		Assert.Equal("Success", Run("127.0.0.1," + port));
		server.Kill();
		string batches = server.StandardOutput.ReadToEnd();
		Assert.Contains("CREATE DATABASE [LabSched]", batches);
		Assert.Contains(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql.txt")).Replace("\r\n", "\n"), batches.Replace("\r\n", "\n"));
		string error = Run("127.0.0.1," + port);
		Assert.NotEqual("", error);
		Assert.NotEqual("Success", error);
	}

	/// <summary>
	/// A home of its own gives the program an empty registry, without the conStr value.
	/// </summary>
	[Fact]
	public void GetAccessConnectionOpensTheFileBesideTheExe()
	{
		Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + @"\LabShed.mdb;", Run("", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName));
	}
}
