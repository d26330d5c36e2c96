/*
 * Runs SQL through ApolloConnection and IDbCommand against Fox tables built by People. A
 * parameterised SELECT is read through an IDataReader and its schema table. INSERT, UPDATE and
 * DELETE results are checked afterwards through ApolloTable. Queries are made before and after
 * Open with the TableList and Deleted settings, and errors, a transaction and values beyond Int32
 * are also covered. Command attaches parameters given as alternating name and value items; names
 * are passed both with and without the leading colon. Each test builds its tables in its own
 * folder.
 */
using System;
using System.Data;
using Xunit;

namespace Apollo.Tests
{
	public class SqlTests
	{
		/// <summary>name.dbf in dir: Carol 30.5 T, Alice 20 F, Bob 22.5 F, with memos and empty dates.</summary>
		static void People(string dir, string name)
		{
			ApolloTable t = new ApolloTable();
			// The last argument, 5, matches the five fields defined below; BORN is never written,
			// so every date stays empty.
			t.CreateNew(dir + name + ".dbf", name, ApolloTableType.Fox, 5);
			t.CreateField("NAME", ApolloDBType.Character, 10, 0);
			t.CreateField("AGE", ApolloDBType.Numeric, 5, 1);
			t.CreateField("BORN", ApolloDBType.Date, 8, 0);
			t.CreateField("OK", ApolloDBType.Boolean, 1, 0);
			t.CreateField("NOTE", ApolloDBType.Memo, 10, 0);
			t.CreateExec();
			// Each row holds name, age and flag, and the casts below need exactly string, double
			// and bool, which is why the second age is written 20.0.
			foreach (object[] row in new object[][] { new object[] { "Carol", 30.5, true }, new object[] { "Alice", 20.0, false }, new object[] { "Bob", 22.5, false } })
			{
				t.AppendBlank();
				t.PutString("NAME", (string)row[0]);
				t.PutDouble("AGE", (double)row[1]);
				t.PutBoolean("OK", (bool)row[2]);
				t.PutMemo("NOTE", "about " + row[0]);
			}
			// The table is closed before any connection opens the same files.
			t.Close();
		}

		/// <summary>
		/// Returns the connection already open; the caller owns it and must dispose or close it.
		/// </summary>
		static ApolloConnection Open(string settings)
		{
			ApolloConnection c = new ApolloConnection(settings);
			c.Open();
			return c;
		}

		/// <summary>
		/// nameValues must have an even count, because an odd count makes nameValues[i + 1] throw
		/// IndexOutOfRangeException.
		/// </summary>
		static IDbCommand Command(ApolloConnection c, string sql, params object[] nameValues)
		{
			IDbCommand cmd = c.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				cmd.Parameters.Add(new ApolloParameter((string)nameValues[i], nameValues[i + 1]));
			}
			return cmd;
		}

		[Fact]
		public void SelectReadsRowsThroughTheReader()
		{
			string dir = Tmp.Dir();
			People(dir, "people");
			using (ApolloConnection c = Open("Data Source=" + dir))
			using (IDataReader r = Command(c, "SELECT NAME, AGE, BORN, OK, NOTE, LENGTH(NAME) AS LEN, AGE / 2 AS HALF, CASE WHEN OK THEN AGE ELSE 0 END AS MIX FROM people WHERE AGE > :min ORDER BY NAME", ":min", 21.0).ExecuteReader())
			{
				DataTable schema = r.GetSchemaTable();
				// The schema has one row for each select-list item, computed columns included, so
				// there are 8.
				Assert.Equal(8, schema.Rows.Count);
				Assert.Equal("NAME", schema.Rows[0]["ColumnName"]);
				Assert.Equal(10, schema.Rows[0]["ColumnSize"]);
				Assert.Equal(typeof(string), schema.Rows[0]["DataType"]);
				Assert.Equal((int)ApolloDBType.Numeric, schema.Rows[1]["ProviderType"]);
				Assert.Equal(typeof(DateTime), schema.Rows[2]["DataType"]);
				Assert.Equal((int)ApolloDBType.Boolean, schema.Rows[3]["ProviderType"]);
				Assert.Equal((int)ApolloDBType.Memo, schema.Rows[4]["ProviderType"]);
				// A memo column reports int.MaxValue as its size instead of the field width 10.
				Assert.Equal(int.MaxValue, schema.Rows[4]["ColumnSize"]);
				// LENGTH(NAME) is typed Integer with size 10, while AGE / 2 stays Numeric.
				Assert.Equal((int)ApolloDBType.Integer, schema.Rows[5]["ProviderType"]);
				Assert.Equal(10, schema.Rows[5]["ColumnSize"]);
				Assert.Equal((int)ApolloDBType.Numeric, schema.Rows[6]["ProviderType"]);

				Assert.True(r.Read());
				Assert.Equal("Bob", r.GetString(0));
				Assert.Equal(22.5, r.GetDouble(1));
				// The never-written date reads as DBNull, not as a default DateTime.
				Assert.True(r.IsDBNull(2));
				Assert.False(r.GetBoolean(3));
				Assert.Equal("about Bob", r["NOTE"]);
				// LENGTH gives 3 for a three-letter name in a width-10 field, so the padding is
				// not counted; AGE / 2 gives 22.5 / 2 = 11.25.
				Assert.Equal(3, r.GetValue(5));
				Assert.Equal(11.25, r.GetValue(6));
				Assert.True(r.Read());
				Assert.Equal("Carol", r.GetValue(0));
				Assert.True(r.GetBoolean(3));
				// Only this row has OK true, so the CASE yields AGE, 30.5, instead of 0.
				Assert.Equal(30.5, r.GetValue(7));
				// The 20.0 row fails AGE > 21, so the reader ends after two rows.
				Assert.False(r.Read());
			}
		}

		[Fact]
		public void ChangesReachTheFiles()
		{
			string dir = Tmp.Dir();
			People(dir, "people");
			using (ApolloConnection c = Open("Data Source=" + dir))
			{
				// The DateTime parameter goes into the Date field; its value is read back below as
				// a Julian number.
				Assert.Equal(1, Command(c, "INSERT INTO people (NAME, AGE, BORN, OK, NOTE) VALUES (:n, :a, :b, :ok, :note)",
					"n", "Dave", "a", 41, "b", new DateTime(2001, 2, 3), "ok", true, "note", "new").ExecuteNonQuery());
				// IN with two parameters matches two rows; AGE 20 becomes 21 on record 2.
				Assert.Equal(2, Command(c, "UPDATE people SET AGE = AGE + 1, NOTE = :note WHERE NAME IN (:a, :b)", "note", "older", "a", "Alice", "b", "Bob").ExecuteNonQuery());
				// DELETE marks record 1 as deleted instead of removing it, as the direct reads
				// below show.
				Assert.Equal(1, Command(c, "DELETE FROM people WHERE NAME = :n", "n", "Carol").ExecuteNonQuery());
				// Assert.Equal with an int compares as object, so the scalar must be a boxed
				// Int32, not an Int64; the deleted row is not counted.
				Assert.Equal(3, Command(c, "SELECT COUNT(*) FROM people").ExecuteScalar());
				Assert.Equal(new DateTime(2001, 2, 3), Command(c, "SELECT BORN FROM people WHERE NAME = :n", "n", "Dave").ExecuteScalar());
			}
			// Deleted=false loads the deleted records too.
			using (ApolloConnection c = Open("Data Source=" + dir + ";Deleted=false"))
			{
				// With Deleted=false the deleted record is loaded too, so the count is 4.
				Assert.Equal(4, Command(c, "SELECT COUNT(*) FROM people").ExecuteScalar());
			}

			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = "people.dbf";
			t.Open();
			try
			{
				// RecCount counts physical records, the deleted one included.
				Assert.Equal(4, t.RecCount());
				t.Go(1);
				Assert.True(t.Deleted());
				t.Go(2);
				Assert.Equal(21, t.GetDouble("AGE"));
				Assert.Equal("older", t.GetMemo("NOTE"));
				t.Go(4);
				Assert.False(t.Deleted());
				Assert.Equal("Dave", t.GetString("NAME"));
				Assert.Equal(41, t.GetDouble("AGE"));
				// 2451545 is the Julian number that the TableTests check pairs with 1 January
				// 2000, and 2001-02-03 is 366 + 33 = 399 days later, which gives 2451944.
				Assert.Equal(2451944, t.GetDateJulian("BORN"));
				Assert.True(t.GetBoolean("OK"));
				Assert.Equal("new", t.GetMemo("NOTE"));
			}
			finally
			{
				t.Close();
			}

			// A DELETE of every row deletes every record.
			using (ApolloConnection c = Open("Data Source=" + dir + ";Deleted=false"))
			{
				// With Deleted=false the unconditioned DELETE counts all 4 records, the one
				// already deleted included.
				Assert.Equal(4, Command(c, "DELETE FROM people").ExecuteNonQuery());
			}
			// t keeps the DatabaseName and TableName set above, so Open needs nothing new.
			t.Open();
			try
			{
				for (int i = 1; i <= 4; i++)
				{
					t.Go(i);
					Assert.True(t.Deleted());
				}
			}
			finally
			{
				t.Close();
			}
		}

		[Fact]
		public void QueriesMadeBeforeAndWhileOpen()
		{
			string dir = Tmp.Dir();
			People(dir, "people");
			People(dir, "other");
			// TableList limits the loaded tables to people, even though other.dbf is in the same
			// folder.
			ApolloConnection c = new ApolloConnection("Data Source=" + dir + ";AccessMethod=Server;TableList=people");
			// The query is created from the connection's database object while the connection is
			// still closed.
			ApolloSQLQuery before = c.ApolloDatabase.NewSQLQuery(c.ConnectionString);
			c.Open();
			before.SetSQL("SELECT NAME FROM people WHERE OK = :ok");
			before.SetParameter("ok", true);
			before.Open();
			// Only one record has OK true, so a single Next reaches Eof.
			Assert.Equal("Carol", before.GetString(0));
			before.Next();
			Assert.True(before.Eof);
			// A registered query is made again when the connection opens again.
			c.Close();
			c.Open();
			// The same query object takes new SQL after the reopen.
			before.SetSQL("SELECT COUNT(*) FROM people");
			before.Open();
			Assert.Equal(3, before.GetInteger(0));
			c.ApolloDatabase.DropQuery(before);

			// Made while open; only the listed table is loaded.
			Assert.Equal(3, Command(c, "SELECT COUNT(*) FROM people").ExecuteScalar());
			// The table that TableList left out is unknown to SQL, and the failure surfaces as
			// InvalidOperationException.
			InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Command(c, "SELECT * FROM other").ExecuteReader());
			Assert.Equal("no such table: other", e.Message);
			c.Close();

			// A new string drops the old TableList; a file that is no table is left out.
			c.ConnectionString = "Data Source=" + dir;
			System.IO.File.WriteAllText(dir + "junk.dbf", "");
			// Open succeeds even though junk.dbf is an empty file.
			c.Open();
			Assert.Equal(3, Command(c, "SELECT COUNT(*) FROM other").ExecuteScalar());
			c.Close();

			// A listed name finds its file in any case.
			ApolloTable up = new ApolloTable();
			up.CreateNew(dir + "UP.DBF", "up", ApolloTableType.Fox, 1);
			up.CreateField("N", ApolloDBType.Numeric, 3, 0);
			up.CreateExec();
			// One blank record, so COUNT(*) gives 1.
			up.AppendBlank();
			up.Close();
			c.ConnectionString = "Data Source=" + dir + ";TableList=up";
			c.Open();
			Assert.Equal(1, Command(c, "SELECT COUNT(*) FROM up").ExecuteScalar());
			c.Close();
		}

		[Fact]
		public void ErrorsAndTransactions()
		{
			string dir = Tmp.Dir();
			People(dir, "people");
			ApolloConnection c = new ApolloConnection("Data Source=" + dir);
			// The command is built on a connection that was never opened; the failure appears at
			// ExecuteReader.
			ApolloException closed = Assert.Throws<ApolloException>(() => Command(c, "SELECT * FROM people").ExecuteReader());
			Assert.Equal("Connection must be valid and open", closed.Message);
			c.Open();
			// The second statement is misspelled, and the count of 3 below shows the DELETE before
			// it left every row.
			InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Command(c, "DELETE FROM people; SELEC NAME FROM people").ExecuteNonQuery());
			Assert.Equal("near \"SELEC\": syntax error", e.Message);
			// The transaction is only type-checked; it is never committed or rolled back here.
			Assert.IsType<ApolloTransaction>(c.BeginTransaction());
			// A long parameter beyond Int32 range still compares correctly, so all three ages
			// pass.
			Assert.Equal(3, Command(c, "SELECT COUNT(*) FROM people WHERE AGE < :big", "big", 5000000000L).ExecuteScalar());
			using (IDataReader big = Command(c, "SELECT SUM(2000000000) FROM people").ExecuteReader())
			{
				Assert.True(big.Read());
				// 3 × 2,000,000,000 = 6,000,000,000 overflows Int32; GetValue gives a double, and
				// GetInt64 gives the same amount as a long.
				Assert.Equal(6000000000.0, big.GetValue(0));
				Assert.Equal(6000000000L, big.GetInt64(0));
			}
			// CloseConnection makes r.Close also close c, and a closed reader refuses Read.
			IDataReader r = Command(c, "SELECT NAME FROM people").ExecuteReader(CommandBehavior.CloseConnection);
			r.Close();
			Assert.Throws<InvalidOperationException>(() => r.Read());
			Assert.Equal(ConnectionState.Closed, c.State);
		}
	}
}
