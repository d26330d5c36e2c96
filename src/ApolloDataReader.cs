/*
 * Presents an opened ApolloSQLQuery as a forward-only IDataReader. The constructor reads each
 * column's name, type and width once into ApolloColumn entries, and the typed getters pass their
 * 0-based ordinal straight to the query's current row. Read keeps the first row on its first call
 * and calls Next after that. Close hands the query back to its database at most once, and closes a
 * connection only when one was supplied.
 */
using System;
using System.Data;

namespace Apollo
{
	/// <summary>
	/// The rows of a query, read forward. Closing it hands the query back to its database.
	/// </summary>
	public class ApolloDataReader : IDataReader
	{
		private ApolloSQLQuery query;
		private ApolloDatabase database;
		private ApolloConnection closeConnection;
		private ApolloColumn[] columns;
		/// <summary>
		/// False until the first Read, so that call does not skip the row the open query already
		/// stands on.
		/// </summary>
		private bool started;
		/// <summary>
		/// Guards Close, so that Dispose after Close neither drops the query twice nor closes the
		/// connection twice.
		/// </summary>
		private bool closed;

		/// <summary>closeConnection: the connection that closing the reader closes, or null.</summary>
		internal ApolloDataReader(ApolloSQLQuery query, ApolloDatabase database, ApolloConnection closeConnection)
		{
			this.query = query;
			this.database = database;
			this.closeConnection = closeConnection;
			columns = new ApolloColumn[query.FieldCount];
			for (int i = 0; i < columns.Length; i++)
			{
				int width = query.FieldWidth(i);
				// The one field width supplies both size arguments of the column.
				columns[i] = new ApolloColumn(query.FieldName(i), query.FieldType(i), width, (short)width, 0, false, false);
			}
		}

		/// <summary>
		/// The query stands on its first row once open, so the first call stays there and later
		/// calls move on. False past the last row.
		/// </summary>
		public bool Read()
		{
			if (started)
			{
				query.Next();
			}
			started = true;
			return !query.Eof;
		}

		public void Close()
		{
			if (!closed)
			{
				// The query is dropped before any connection is closed, and the flag is set before
				// the connection close runs.
				database.DropQuery(query);
				closed = true;
				if (closeConnection != null)
				{
					closeConnection.Close();
				}
			}
		}

		public void Dispose()
		{
			Close();
		}

		public bool IsClosed
		{
			get { return closed; }
		}

		public int Depth
		{
			get { return 0; }
		}

		public int RecordsAffected
		{
			get { return -1; }
		}

		public bool NextResult()
		{
			return false;
		}

		public int FieldCount
		{
			get { return columns.Length; }
		}

		public string GetName(int i)
		{
			return columns[i].Name;
		}

		public int GetOrdinal(string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				// The scan is linear and case-insensitive, and the first matching name wins.
				if (string.Equals(columns[i].Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			// A name that matches no column throws rather than returning -1.
			throw new IndexOutOfRangeException(name);
		}

		public Type GetFieldType(int i)
		{
			return columns[i].Type;
		}

		public string GetDataTypeName(int i)
		{
			return columns[i].ApolloDBType.ToString();
		}

		/// <summary>
		/// One row per column: name, ordinal, size (a memo's has no limit), .NET type, Apollo type,
		/// and whether it allows NULL.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("ProviderType", typeof(int));
			table.Columns.Add("AllowDBNull", typeof(bool));
			for (int i = 0; i < columns.Length; i++)
			{
				// A memo column reports int.MaxValue as its size, AllowDBNull is true for every
				// column, and ProviderType is the ApolloDBType value cast to int.
				table.Rows.Add(columns[i].Name, i, columns[i].ApolloDBType == ApolloDBType.Memo ? int.MaxValue : columns[i].DataSize, columns[i].Type, (int)columns[i].ApolloDBType, true);
			}
			return table;
		}

		/// <summary>SQL NULL, or an empty date.</summary>
		public bool IsDBNull(int i)
		{
			// A Date column whose value reads as 0 counts as null even when the engine holds no
			// SQL NULL.
			return query.IsNull(i) || (columns[i].ApolloDBType == ApolloDBType.Date && query.GetDate(i) == 0);
		}

		public object GetValue(int i)
		{
			// The null check comes first, so an empty date never reaches GetDateTime, where a
			// value of 0 would make the DateTime constructor throw.
			if (IsDBNull(i))
			{
				return DBNull.Value;
			}
			switch (columns[i].ApolloDBType)
			{
				case ApolloDBType.Numeric:
				case ApolloDBType.Float:
					return query.GetDouble(i);
				case ApolloDBType.Integer:
					return query.GetInteger(i);
				case ApolloDBType.Boolean:
					return query.GetBoolean(i);
				case ApolloDBType.Date:
					return GetDateTime(i);
				case ApolloDBType.Memo:
					return query.GetMemo(i);
				case ApolloDBType.Blob:
					return query.GetBlob(i);
				// Character and any other unlisted type come back as strings.
				default:
					return query.GetString(i);
			}
		}

		public int GetValues(object[] values)
		{
			// This copies only as many values as both sides allow; a 5-slot array over 3 columns
			// fills 3 slots and returns 3.
			int n = Math.Min(values.Length, columns.Length);
			for (int i = 0; i < n; i++)
			{
				values[i] = GetValue(i);
			}
			return n;
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public string GetString(int i)
		{
			if (columns[i].ApolloDBType == ApolloDBType.Memo)
			{
				return query.GetMemo(i);
			}
			return query.GetString(i);
		}

		public double GetDouble(int i)
		{
			return query.GetDouble(i);
		}

		public float GetFloat(int i)
		{
			return (float)query.GetDouble(i);
		}

		public decimal GetDecimal(int i)
		{
			return (decimal)query.GetDouble(i);
		}

		public int GetInt32(int i)
		{
			return query.GetInteger(i);
		}

		public short GetInt16(int i)
		{
			return (short)query.GetInteger(i);
		}

		public long GetInt64(int i)
		{
			// The value is read through GetDouble, and the cast to long drops any fraction.
			return (long)query.GetDouble(i);
		}

		public bool GetBoolean(int i)
		{
			return query.GetBoolean(i);
		}

		public DateTime GetDateTime(int i)
		{
			long d = query.GetDate(i);
			// The YYYYMMDD number is split by division: 19890101 gives year 1989, month 1, day 1.
			return new DateTime((int)(d / 10000), (int)(d / 100 % 100), (int)(d % 100));
		}

		public byte GetByte(int i)
		{
			return (byte)query.GetInteger(i);
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			byte[] data = query.GetBlob(i);
			if (buffer == null)
			{
				// A null buffer asks only for the total blob length.
				return data.Length;
			}
			// The copy count is clamped to what remains after the offset; 10 bytes at offset 8
			// with length 5 copy 2, and an offset past the end copies 0.
			int n = (int)Math.Max(0, Math.Min(length, data.Length - fieldOffset));
			Array.Copy(data, fieldOffset, buffer, bufferoffset, n);
			return n;
		}

		public char GetChar(int i)
		{
			// An empty string makes this index throw.
			return GetString(i)[0];
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			string s = GetString(i);
			if (buffer == null)
			{
				return s.Length;
			}
			// The same clamping as GetBytes applies, counted in characters.
			int n = (int)Math.Max(0, Math.Min(length, s.Length - fieldoffset));
			s.CopyTo((int)fieldoffset, buffer, bufferoffset, n);
			return n;
		}

		public Guid GetGuid(int i)
		{
			return new Guid(GetString(i));
		}

		public IDataReader GetData(int i)
		{
			throw new NotSupportedException();
		}
	}
}
