/*
 * Tests the engine with the server access method: the first test builds a Fox table and an index,
 * reopens the table by folder and file name, then checks navigation, seeking, typed reads and
 * string encryption. The second test takes an ApolloConnection through open, close and reopen, and
 * checks which connection strings it refuses. Each test works in a fresh folder from Tmp.Dir, so
 * earlier runs leave nothing behind.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace Apollo.Tests
{
	public class ServerTests
	{
		[Fact]
		public void TableRunsThroughTheServer()
		{
			// Tmp.Dir ends with a separator, so file names are joined to it by plain
			// concatenation.
			string dir = Tmp.Dir();
			ApolloTable t = new ApolloTable();
			// Server access is chosen before CreateNew, so creating, appending and indexing all
			// run under it, not just the later Open.
			t.AccessMethod = ApolloAccessMethod.Server;
			// A positive result means success; the last argument is 5, which matches the five
			// CreateField calls that follow.
			Assert.True(t.CreateNew(dir + "people.dbf", "people", ApolloTableType.Fox, 5) > 0);
			t.CreateField("NAME", ApolloDBType.Character, 10, 0);
			// Width 5 with 1 decimal is why 22.5 later reads back as the padded text " 22.5".
			t.CreateField("AGE", ApolloDBType.Numeric, 5, 1);
			t.CreateField("KIDS", ApolloDBType.Integer, 4, 0);
			t.CreateField("OK", ApolloDBType.Boolean, 1, 0);
			t.CreateField("NOTE", ApolloDBType.Memo, 10, 0);
			Assert.True(t.CreateExec());
			string[] names = { "Carol", "Alice", "Bob" };
			// Records 1 to 3 hold the names in array order, AGE 20.5, 21.5 and 22.5, KIDS 0, 1 and
			// 2, and OK is true only on record 3.
			for (int i = 0; i < names.Length; i++)
			{
				t.AppendBlank();
				t.PutString("NAME", names[i]);
				t.PutDouble("AGE", 20.5 + i);
				t.PutInteger("KIDS", i);
				t.PutBoolean("OK", i == 2);
				t.PutMemo("NOTE", "note of " + names[i]);
			}
			// The index number returned here, 1, is the order chosen later with SetOrder(1).
			Assert.Equal(1, t.Index(dir + "people.idx", "NAME", ApolloIndexOptions.None, false, ""));
			t.Close();

			// The folder without its trailing separator: the server joins folder and table.
			t.DatabaseName = dir.TrimEnd(Path.DirectorySeparatorChar);
			t.TableName = "people.dbf";
			// The table is opened from DatabaseName plus TableName, not from the full path used to
			// create it.
			Assert.True(t.Open() > 0);
			try
			{
				Assert.Equal("people", t.Alias(t.TableWorkArea));
				Assert.Equal(3, t.RecCount());
				Assert.Equal(10, t.FieldWidth("NAME"));
				Assert.Equal(ApolloDBType.Integer, t.FieldType("KIDS"));
				Assert.True(t.IndexOpen(dir + "people.idx") > 0);
				// With the NAME order active, GoTop lands on the alphabetically first name, which
				// is physical record 2.
				t.SetOrder(1);
				t.GoTop();
				Assert.Equal("Alice", t.GetString("NAME"));
				// A successful Seek moves to the matching key; here that is record 3, the last one
				// appended.
				Assert.True(t.Seek("Bob"));
				Assert.True(t.Found());
				Assert.Equal(3, t.RecNo);
				Assert.Equal("Bob", t.GetString("NAME"));
				Assert.Equal(22.5, t.GetDouble("AGE"));
				Assert.Equal(" 22.5", t.GetString("AGE"));
				Assert.Equal(2, t.GetInteger("KIDS"));
				// Unlike the Numeric field, the Integer field gives its text with no padding.
				Assert.Equal("2", t.GetString("KIDS"));
				Assert.True(t.GetBoolean("OK"));
				Assert.Equal("note of Bob", t.GetMemo("NOTE"));
				Assert.False(t.Seek("Dave"));
				Assert.False(t.Found());
				// Go positions by record number whatever the active order is; record 1 has OK
				// false.
				t.Go(1);
				Assert.False(t.GetBoolean("OK"));
				Assert.False(t.EOF());
				// Both calls get length 8, so the characters after the embedded zero survive the
				// round trip.
				Assert.Equal("Pay\0 100", t.Decrypt(t.Encrypt("Pay\0 100", "key", 8), "key", 8));
			}
			finally
			{
				// The table is closed even if an assertion fails, so the next test does not find
				// it still open.
				t.Close();
			}
		}

		[Fact]
		public void ServerConnectionOpensAndCloses()
		{
			string dir = Tmp.Dir();
			// Data Source keeps its trailing separator, and Database later reports that exact
			// string.
			ApolloConnection c = new ApolloConnection("Data Source=" + dir + ";AccessMethod=Server;Host=localhost;Port=8200;User=sam;Password=pw;ServerName=main;GroupName=staff");
			Assert.Equal(ConnectionState.Closed, c.State);
			c.Open();
			Assert.Equal(ConnectionState.Open, c.State);
			Assert.Equal(dir, c.Database);
			// The connection string cannot be replaced while the state is Open.
			ApolloException e = Assert.Throws<ApolloException>(() => c.ConnectionString = "Data Source=" + dir);
			Assert.Equal("Cannot change connection string while the connection is open", e.Message);
			c.Close();
			Assert.Equal(ConnectionState.Closed, c.State);
			// A closed connection can be opened again without a new connection string.
			c.Open();
			Assert.Equal(ConnectionState.Open, c.State);
			c.Close();
			// A rejected string changes nothing.
			string before = c.ConnectionString;
			// Port must parse as a number; the Data Source in this string also differs, so the
			// checks below show that no part of it was taken.
			Assert.Throws<FormatException>(() => c.ConnectionString = "Data Source=" + dir + "other;Port=eighty");
			Assert.Equal(dir, c.Database);
			Assert.Equal(before, c.ConnectionString);

			// Even in server mode, Open needs a Data Source.
			e = Assert.Throws<ApolloException>(() => new ApolloConnection("AccessMethod=Server").Open());
			Assert.Equal("Must specify a DataSource prior to Open", e.Message);
		}
	}
}
