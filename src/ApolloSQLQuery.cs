using System;
using System.Text;

namespace Apollo
{
	/// <summary>
	/// One native SQL query of a database, through the vs_sql_* calls. Columns are numbered from 0
	/// here and from 1 in the engine.
	/// </summary>
	internal class ApolloSQLQuery
	{
		private ApolloDatabase database;
		private int queryID;
		private bool freed;

		public ApolloSQLQuery(ApolloDatabase database)
		{
			this.database = database;
		}

		/// <summary>
		/// Makes the native query and gives it the database's settings. Does nothing when it is
		/// already made.
		/// </summary>
		public void CreateQuery()
		{
			if (queryID != 0)
			{
				return;
			}

			queryID = ApolloAPI.vs_sql_InitQuery();
			ApolloAPI.vs_sql_SetDatabaseName(queryID, database.Database);
			ApolloAPI.vs_sql_SetTableType(queryID, (short)database.TableType);
			ApolloAPI.vs_sql_SetDeleted(queryID, database.Deleted);
			if (!string.IsNullOrEmpty(database.TableList))
			{
				foreach (string table in database.TableList.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					ApolloAPI.vs_sql_AddTable(queryID, table.Trim(), "", (short)database.TableType, "", 0, "");
				}
			}
			if (database.AccessMethod == ApolloAccessMethod.Server)
			{
				ApolloAPI.vs_sql_SetApolloConnection(queryID, database.ConnectionID);
			}
		}

		public void FreeQuery()
		{
			if (queryID == 0)
			{
				return;
			}

			ApolloAPI.vs_sql_UnInitQuery(queryID);
			queryID = 0;
			freed = true;
		}

		/// <summary>
		/// The native query id; a query made while the connection was already open creates itself here.
		/// Once freed (its reader or connection closed), only the database's open makes it again.
		/// </summary>
		private int ID
		{
			get
			{
				if (freed && queryID == 0)
				{
					throw new InvalidOperationException("The query is closed");
				}
				CreateQuery();
				return queryID;
			}
		}

		public void SetSQL(string sql)
		{
			ApolloAPI.vs_sql_SetSQL(ID, sql);
		}

		public void SetParameter(string name, object value)
		{
			if (value == null || value is DBNull)
				ApolloAPI.vs_sql_SetParamNull(ID, name);
			else if (value is string)
				ApolloAPI.vs_sql_SetParamString(ID, name, (string)value);
			else if (value is short || value is int || (value is long && (long)value == (int)(long)value))
				ApolloAPI.vs_sql_SetParamInteger(ID, name, Convert.ToInt32(value));
			else if (value is double || value is float || value is decimal || value is long)
				ApolloAPI.vs_sql_SetParamFloat(ID, name, Convert.ToDouble(value));
			else if (value is bool)
				ApolloAPI.vs_sql_SetParamBoolean(ID, name, (bool)value);
			else if (value is DateTime)
			{
				DateTime d = (DateTime)value;
				ApolloAPI.vs_sql_SetParamDate(ID, name, d.Year * 10000L + d.Month * 100 + d.Day);
			}
			else if (value is byte[])
				ApolloAPI.vs_sql_SetParamBlob(ID, name, (byte[])value, ((byte[])value).Length);
			else
				ApolloAPI.vs_sql_SetParamString(ID, name, value.ToString());
		}

		/// <summary>Runs a statement that returns rows and stands on the first row.</summary>
		public void Open()
		{
			string err;
			if (ApolloAPI.vs_sql_Open(ID, out err) == 0)
			{
				throw new InvalidOperationException(err);
			}
		}

		/// <summary>Runs a statement that returns no rows; returns the number of rows changed.</summary>
		public int ExecSQL()
		{
			string err;
			int count = ApolloAPI.vs_sql_ExecSQL(ID, out err);
			if (count < 0)
			{
				throw new InvalidOperationException(err);
			}
			return count;
		}

		public bool Eof
		{
			get { return ApolloAPI.vs_sql_Eof(ID); }
		}

		public void Next()
		{
			ApolloAPI.vs_sql_Next(ID);
		}

		public int FieldCount
		{
			get { return ApolloAPI.vs_sql_FieldCount(ID); }
		}

		/// <summary>A text call's result: it copies what fits and returns the full length, or -1 for SQL NULL.</summary>
		private delegate int TextCall(int queryID, int fieldNo, StringBuilder buffer, int length);

		private string Text(int i, TextCall call)
		{
			StringBuilder sb = new StringBuilder(256);
			int len = call(ID, i + 1, sb, sb.Capacity);
			if (len < 0)
				return null;
			if (len >= sb.Capacity)
			{
				sb = new StringBuilder(len + 1);
				call(ID, i + 1, sb, sb.Capacity);
			}
			return sb.ToString();
		}

		public string FieldName(int i)
		{
			return Text(i, ApolloAPI.vs_sql_FieldName);
		}

		public ApolloDBType FieldType(int i)
		{
			StringBuilder sb = new StringBuilder(2);
			return (ApolloDBType)(char)ApolloAPI.vs_sql_FieldType(ID, i + 1, sb);
		}

		public int FieldWidth(int i)
		{
			return ApolloAPI.vs_sql_FieldWidth(ID, i + 1);
		}

		public bool IsNull(int i)
		{
			return ApolloAPI.vs_sql_GetString(ID, i + 1, new StringBuilder(1), 1) < 0;
		}

		/// <summary>The value of a Character column, or null for SQL NULL.</summary>
		public string GetString(int i)
		{
			return Text(i, ApolloAPI.vs_sql_GetString);
		}

		/// <summary>The value of a Memo column, or null for SQL NULL.</summary>
		public string GetMemo(int i)
		{
			return Text(i, ApolloAPI.vs_sql_GetMemo);
		}

		public int GetInteger(int i)
		{
			return ApolloAPI.vs_sql_GetInteger(ID, i + 1);
		}

		public double GetDouble(int i)
		{
			return ApolloAPI.vs_sql_GetDouble(ID, i + 1);
		}

		public bool GetBoolean(int i)
		{
			return ApolloAPI.vs_sql_GetBoolean(ID, i + 1);
		}

		/// <summary>The date as the number YYYYMMDD, 0 when empty or NULL.</summary>
		public long GetDate(int i)
		{
			return ApolloAPI.vs_sql_GetDate(ID, i + 1);
		}

		public byte[] GetBlob(int i)
		{
			byte[] buf = new byte[ApolloAPI.vs_sql_GetBlobLength(ID, i + 1)];
			int n = ApolloAPI.vs_sql_GetBlob(ID, i + 1, buf, buf.Length);
			if (n < buf.Length)
				Array.Resize(ref buf, n);
			return buf;
		}
	}
}
