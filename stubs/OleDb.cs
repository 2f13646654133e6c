// Stand-in for the OLE DB (Jet) provider, which Mono lacks: the System.Data.OleDb members that the
// program calls, handing the work to SQLite through Mono.Data.Sqlite. ComParam.idb is an SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbException : Exception
	{
		public OleDbException(string message) : base(message) { }
	}

	public class OleDbConnection
	{
		public string ConnectionString;
		internal SqliteConnection conn;

		/// <summary>
		/// Opens the file that Data Source names; like Jet, a missing file is an error.
		/// </summary>
		public void Open()
		{
			string sFile = "";
			foreach (string sPart in ConnectionString.Split(';'))
			{
				string[] sKv = sPart.Split(new char[] { '=' }, 2);
				if (sKv.Length == 2 && sKv[0].Trim().ToLower() == "data source") sFile = sKv[1].Trim();
			}
			if (!File.Exists(sFile)) throw new OleDbException("Could not find file '" + Path.GetFullPath(sFile) + "'.");
			conn = new SqliteConnection("Data Source=" + sFile);
			try { conn.Open(); }
			catch (SqliteException ex) { throw new OleDbException(ex.Message); }
		}

		public void Close()
		{
			if (conn != null) conn.Close();
		}
	}

	public class OleDbParameterCollection
	{
		internal List<object> values = new List<object>();
		public void Clear() { values.Clear(); }
		/// <summary>
		/// As in OLE DB, the name is not used: values bind to the ? placeholders by position.
		/// </summary>
		public void AddWithValue(string name, object value) { values.Add(value); }
	}

	public class OleDbCommand
	{
		public OleDbConnection Connection;
		public string CommandText;
		public OleDbParameterCollection Parameters = new OleDbParameterCollection();

		private SqliteCommand Build()
		{
			SqliteCommand cmd = new SqliteCommand(CommandText, Connection.conn);
			foreach (object value in Parameters.values) cmd.Parameters.Add(new SqliteParameter { Value = value });
			return cmd;
		}

		public OleDbDataReader ExecuteReader()
		{
			try { return new OleDbDataReader(Build().ExecuteReader()); }
			catch (SqliteException ex) { throw new OleDbException(ex.Message); }
		}

		public int ExecuteNonQuery()
		{
			try { return Build().ExecuteNonQuery(); }
			catch (SqliteException ex) { throw new OleDbException(ex.Message); }
		}
	}

	public class OleDbDataReader
	{
		private SqliteDataReader dr;
		internal OleDbDataReader(SqliteDataReader reader) { dr = reader; }
		public bool Read() { return dr.Read(); }
		public object GetValue(int i) { return dr.GetValue(i); }
		public void Close() { dr.Close(); }
	}
}
