// Stand-in for System.Data.OleDb and the Jet engine: Mono's OleDb throws NotImplementedException
// and no Jet engine exists off Windows. Only the members that LabShed calls, handing the work on
// to SQLite through Mono.Data.Sqlite: a connection string's Data Source names a SQLite file, and
// ? parameters bind in order.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// These values equal DbType members, so the cast in OleDbParameter turns them straight into a
	/// DbType; in System.Data.OleDb these members hold OLE DB type codes instead.
	/// </summary>
	public enum OleDbType
	{
		Integer = DbType.Int32,
		VarWChar = DbType.String,
		Date = DbType.DateTime
	}

	public class OleDbConnection : DbConnection
	{
		internal SqliteConnection Connection = new SqliteConnection();

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString { get; set; }
		public override string Database => Connection.Database;
		public override string DataSource => Connection.DataSource;
		public override string ServerVersion => Connection.ServerVersion;
		public override ConnectionState State => Connection.State;

		/// <summary>
		/// Only Data Source is read and Provider is ignored; FailIfMissing makes a missing file
		/// throw, where SQLite would otherwise create an empty one.
		/// </summary>
		public override void Open()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConnectionString;
			Connection.ConnectionString = "Data Source=" + builder["Data Source"].ToString().Replace('\\', '/') + ";FailIfMissing=True";
			Connection.Open();
		}

		public override void Close()
		{
			Connection.Close();
		}

		public new OleDbCommand CreateCommand()
		{
			OleDbCommand command = new OleDbCommand();
			command.Connection = this;
			return command;
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		public override void ChangeDatabase(string databaseName)
		{
			Connection.ChangeDatabase(databaseName);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return Connection.BeginTransaction(isolationLevel);
		}
	}

	public class OleDbCommand : DbCommand
	{
		private OleDbParameterCollection parameters = new OleDbParameterCollection();

		public override string CommandText { get; set; }
		/// <summary>
		/// Stored but never passed to SQLite; it defaults to 0 here, while OleDbCommand defaults to
		/// 30 seconds.
		/// </summary>
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbTransaction DbTransaction { get; set; }
		protected override DbParameterCollection DbParameterCollection => parameters;
		public new OleDbParameterCollection Parameters => parameters;

		private SqliteCommand SqliteCommand()
		{
			SqliteCommand command = new SqliteCommand(CommandText, ((OleDbConnection)Connection).Connection);
			// Only each parameter's type and value go on, by position, so names, Direction and
			// Size are ignored and output parameters get no value, unlike OleDb.
			foreach (DbParameter parameter in parameters)
				command.Parameters.Add(new SqliteParameter(parameter.DbType, parameter.Value));
			return command;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return SqliteCommand().ExecuteReader(behavior);
		}

		public override int ExecuteNonQuery()
		{
			return SqliteCommand().ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return SqliteCommand().ExecuteScalar();
		}

		protected override DbParameter CreateDbParameter()
		{
			return new OleDbParameter();
		}

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}
	}

	/// <summary>
	/// Has no members of its own, while the library class adds OleDbCommand-typed command
	/// properties and RowUpdating and RowUpdated events.
	/// </summary>
	public class OleDbDataAdapter : DbDataAdapter
	{
	}

	public class OleDbParameter : DbParameter
	{
		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, OleDbType dataType)
		{
			ParameterName = name;
			DbType = (DbType)dataType;
		}

		public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn) : this(name, dataType)
		{
			Size = size;
			SourceColumn = srcColumn;
		}

		public OleDbParameter(string parameterName, OleDbType dbType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value) : this(parameterName, dbType, size, srcColumn)
		{
			Direction = direction;
			IsNullable = isNullable;
			SourceVersion = srcVersion;
			Value = value;
		}

		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }

		public override void ResetDbType()
		{
			DbType = DbType.String;
		}
	}

	public class OleDbParameterCollection : DbParameterCollection
	{
		private List<DbParameter> items = new List<DbParameter>();

		public OleDbParameter Add(OleDbParameter value)
		{
			items.Add(value);
			return value;
		}

		public OleDbParameter Add(string name, OleDbType dataType)
		{
			return Add(new OleDbParameter(name, dataType));
		}

		public override int Count => items.Count;
		public override object SyncRoot => items;

		public override int Add(object value)
		{
			items.Add((DbParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear() => items.Clear();
		public override bool Contains(object value) => items.Contains((DbParameter)value);
		public override bool Contains(string name) => IndexOf(name) >= 0;
		public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
		public override IEnumerator GetEnumerator() => items.GetEnumerator();
		protected override DbParameter GetParameter(int index) => items[index];
		protected override DbParameter GetParameter(string name) => items[IndexOf(name)];
		public override int IndexOf(object value) => items.IndexOf((DbParameter)value);
		public override int IndexOf(string name) => items.FindIndex(parameter => parameter.ParameterName == name);
		public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);
		public override void Remove(object value) => items.Remove((DbParameter)value);
		public override void RemoveAt(int index) => items.RemoveAt(index);
		public override void RemoveAt(string name) => items.RemoveAt(IndexOf(name));
		protected override void SetParameter(int index, DbParameter value) => items[index] = value;
		protected override void SetParameter(string name, DbParameter value) => items[IndexOf(name)] = value;
	}
}
