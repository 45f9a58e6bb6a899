// Stands in for the old Mono SQLite client (Mono.Data.SqliteClient), which is no longer shipped.
// Only the members the player uses are here; the real work is handed on to Mono.Data.Sqlite, shipped
// with Mono (libmono-sqlite4.0-cil, over the system libsqlite3).
// Behaviour kept from the old client: a connection string "URI=file:<path>", a command that may be
// re-executed with a new CommandText while an earlier reader is still open (each Execute runs a
// fresh underlying command), parameters bound by the type of their value, SQL NULL read as
// null / 0, text that does not fit its column's type (a DATETIME) read as that text, ExecuteScalar
// returning null when there is no row, and every command on the connection taking part in an open
// transaction.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using Real = Mono.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
	public class SqliteConnection : IDbConnection
	{
		internal readonly Real.SqliteConnection Inner;
		Real.SqliteTransaction transaction;

		public SqliteConnection(string connectionString)
		{
			Inner = new Real.SqliteConnection();
			ConnectionString = connectionString;
		}

		// "URI=file:/path/db.sqlite[,version=3]" becomes "Data Source=/path/db.sqlite;Version=3".
		public string ConnectionString
		{
			get { return Inner.ConnectionString; }
			set
			{
				string file = null;
				foreach (string part in (value ?? "").Split(','))
				{
					string[] kv = part.Split(new[] { '=' }, 2);
					if (kv.Length == 2 && kv[0].Trim().Equals("uri", StringComparison.OrdinalIgnoreCase))
						file = kv[1].Trim().StartsWith("file:") ? kv[1].Trim().Substring(5) : kv[1].Trim();
				}
				Inner.ConnectionString = file != null ? "Data Source=" + file + ";Version=3" : value;
			}
		}

		public void Open() { Inner.Open(); }
		public void Close() { Inner.Close(); }
		public void Dispose() { Inner.Dispose(); }
		public ConnectionState State { get { return Inner.State; } }
		public string Database { get { return Inner.Database; } }
		public int ConnectionTimeout { get { return Inner.ConnectionTimeout; } }
		public void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
		public IDbTransaction BeginTransaction() { return transaction = Inner.BeginTransaction(); }
		public IDbTransaction BeginTransaction(IsolationLevel il) { return transaction = Inner.BeginTransaction(il); }

		// The open transaction, if any; a finished one has lost its connection.
		internal Real.SqliteTransaction Transaction
		{
			get { if (transaction != null && transaction.Connection == null) transaction = null; return transaction; }
		}
		public SqliteCommand CreateCommand() { return new SqliteCommand(this); }
		IDbCommand IDbConnection.CreateCommand() { return CreateCommand(); }
	}

	public class SqliteParameter : IDbDataParameter
	{
		public SqliteParameter() { }
		public SqliteParameter(string name, DbType type) { ParameterName = name; DbType = type; }
		public SqliteParameter(string name, DbType type, int size) : this(name, type) { Size = size; }

		public string ParameterName { get; set; }
		public DbType DbType { get; set; }
		public int Size { get; set; }
		public object Value { get; set; }
		public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public bool IsNullable { get { return true; } }
		public string SourceColumn { get; set; }
		public DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public byte Precision { get; set; }
		public byte Scale { get; set; }
	}

	public class SqliteParameterCollection : ArrayList, IDataParameterCollection
	{
		public new SqliteParameter this[int index]
		{
			get { return (SqliteParameter)base[index]; }
			set { base[index] = value; }
		}
		object IDataParameterCollection.this[string name]
		{
			get { return base[IndexOf(name)]; }
			set { base[IndexOf(name)] = value; }
		}
		public int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
				if (((IDataParameter)base[i]).ParameterName == name) return i;
			return -1;
		}
		public bool Contains(string name) { return IndexOf(name) >= 0; }
		public void RemoveAt(string name) { int i = IndexOf(name); if (i >= 0) RemoveAt(i); }
	}

	public class SqliteCommand : IDbCommand
	{
		SqliteConnection connection;
		readonly SqliteParameterCollection parameters = new SqliteParameterCollection();

		public SqliteCommand(SqliteConnection connection) { this.connection = connection; }

		public string CommandText { get; set; }
		public int CommandTimeout { get; set; } = 30;
		public CommandType CommandType { get; set; } = CommandType.Text;
		public IDbTransaction Transaction { get; set; }
		public UpdateRowSource UpdatedRowSource { get; set; }
		public SqliteParameterCollection Parameters { get { return parameters; } }
		IDataParameterCollection IDbCommand.Parameters { get { return parameters; } }
		public IDbConnection Connection
		{
			get { return connection; }
			set { connection = (SqliteConnection)value; }
		}

		public IDbDataParameter CreateParameter() { return new SqliteParameter(); }
		public void Prepare() { }
		public void Cancel() { }
		public void Dispose() { }

		// A new underlying command per execution, so an open reader never blocks the next one.
		Real.SqliteCommand Fresh()
		{
			Real.SqliteCommand cmd = connection.Inner.CreateCommand();
			cmd.CommandText = CommandText;
			cmd.Transaction = connection.Transaction;
			foreach (IDataParameter p in parameters)
				cmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
			return cmd;
		}

		public int ExecuteNonQuery()
		{
			using (Real.SqliteCommand cmd = Fresh()) return cmd.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			using (IDataReader reader = ExecuteReader())
				return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
		}

		public IDataReader ExecuteReader() { return new SqliteDataReader(Fresh().ExecuteReader()); }
		public IDataReader ExecuteReader(CommandBehavior behavior) { return new SqliteDataReader(Fresh().ExecuteReader(behavior)); }
	}

	public class SqliteDataReader : IDataReader
	{
		readonly Real.SqliteDataReader inner;
		internal SqliteDataReader(Real.SqliteDataReader inner) { this.inner = inner; }

		public bool Read() { return inner.Read(); }
		public bool NextResult() { return inner.NextResult(); }
		public void Close() { inner.Close(); }
		public void Dispose() { inner.Dispose(); }
		public int Depth { get { return inner.Depth; } }
		public bool IsClosed { get { return inner.IsClosed; } }
		public int RecordsAffected { get { return inner.RecordsAffected; } }
		public int FieldCount { get { return inner.FieldCount; } }
		public DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
		public string GetName(int i) { return inner.GetName(i); }
		public int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
		public Type GetFieldType(int i) { return inner.GetFieldType(i); }
		public bool IsDBNull(int i) { return inner.IsDBNull(i); }
		public object this[int i] { get { return GetValue(i); } }
		public object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		// NULL is null; other values come back by their column type, or as text where the stored text
		// does not fit that type.
		public object GetValue(int i)
		{
			if (inner.IsDBNull(i)) return null;
			try { return inner.GetValue(i); }
			catch (FormatException) { return inner.GetString(i); }
		}

		public int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++) values[i] = GetValue(i);
			return n;
		}

		public string GetString(int i)
		{
			if (inner.IsDBNull(i)) return null;
			try { return inner.GetString(i); }
			catch (InvalidCastException) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
		}
		public DateTime GetDateTime(int i) { return inner.IsDBNull(i) ? DateTime.MinValue : inner.GetDateTime(i); }
		public char GetChar(int i) { string v = GetString(i); return string.IsNullOrEmpty(v) ? '\0' : v[0]; }
		public Guid GetGuid(int i) { return inner.IsDBNull(i) ? Guid.Empty : inner.GetGuid(i); }
		public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i), CultureInfo.InvariantCulture); }
		public byte GetByte(int i) { return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture); }
		public short GetInt16(int i) { return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture); }
		public int GetInt32(int i) { return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture); }
		public long GetInt64(int i) { return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture); }
		public float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
		public double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
		public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return inner.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return inner.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
		public IDataReader GetData(int i) { throw new NotSupportedException(); }
	}
}
