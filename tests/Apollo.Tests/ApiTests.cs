using System;
using System.Data;
using Xunit;

namespace Apollo.Tests
{
	public class ApiTests
	{
		// Job 18: each column type maps to its DbType and back through the same pairs.
		[Fact]
		public void TypeMappingBothWays()
		{
			Assert.Equal(DbType.StringFixedLength, ApolloAPI.ApolloDBTypeToDbType(ApolloDBType.Character));
			Assert.Equal(DbType.Double, ApolloAPI.ApolloDBTypeToDbType(ApolloDBType.Numeric));
			Assert.Equal(DbType.Int32, ApolloAPI.ApolloDBTypeToDbType(ApolloDBType.Integer));
			Assert.Equal(DbType.Boolean, ApolloAPI.ApolloDBTypeToDbType(ApolloDBType.Boolean));
			Assert.Equal(DbType.Date, ApolloAPI.ApolloDBTypeToDbType(ApolloDBType.Date));
			Assert.Equal(ApolloDBType.Character, ApolloAPI.DbTypeToApolloDBType(DbType.StringFixedLength));
			Assert.Equal(ApolloDBType.Numeric, ApolloAPI.DbTypeToApolloDBType(DbType.Double));
			Assert.Equal(ApolloDBType.Integer, ApolloAPI.DbTypeToApolloDBType(DbType.Int32));
			Assert.Equal(ApolloDBType.Boolean, ApolloAPI.DbTypeToApolloDBType(DbType.Boolean));
			Assert.Equal(ApolloDBType.Date, ApolloAPI.DbTypeToApolloDBType(DbType.Date));
		}

		// A missing local file throws on Open and leaves the table not opened, so later calls
		// throw "Table not opened" before they reach the engine; so do calls after Close.
		[Fact]
		public void MissingFileAndClosedTable()
		{
			string dir = Tmp.Dir();
			ApolloTable t = new ApolloTable();
			t.DatabaseName = dir;
			t.TableName = "none.dbf";
			InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => t.Open());
			Assert.Contains("none.dbf", ex.Message);
			Assert.Equal("Table not opened", Assert.Throws<ApolloException>(() => t.GetString("NAME")).Message);
			t.Close();
			Assert.Equal("Table not opened", Assert.Throws<ApolloException>(() => t.RecCount()).Message);
		}
	}
}
