using System;
using System.Data;
using System.Data.Common;

namespace Apollo
{
	/// <summary>
	/// A connection to a database: a folder of tables, locally or through a server.
	/// </summary>
	public class ApolloConnection : IDbConnection
	{
		private ApolloDatabase database;
		private string connectionString = "";

		public ApolloConnection()
		{
			database = new ApolloDatabase(this);
		}

		public ApolloConnection(string connectionString) : this()
		{
			ConnectionString = connectionString;
		}

		internal ApolloDatabase ApolloDatabase
		{
			get { return database; }
		}

		/// <summary>
		/// Keys are named after the ApolloDatabase properties, with "Data Source" for the database
		/// folder. Setting it while open throws.
		/// </summary>
		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				if (State == ConnectionState.Open)
				{
					throw new ApolloException(ApolloErrorCodes.ConnectionCannotBeChanged);
				}

				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = value ?? "";
				// A new string replaces all the settings: keys it leaves out take their defaults.
				// They are read into a new database, which replaces the old one only once all are read.
				ApolloDatabase database = new ApolloDatabase(this);
				object v;
				if (builder.TryGetValue("Data Source", out v))
					database.Database = v.ToString();
				if (builder.TryGetValue("AccessMethod", out v))
					database.AccessMethod = (ApolloAccessMethod)Enum.Parse(typeof(ApolloAccessMethod), v.ToString(), true);
				if (builder.TryGetValue("Host", out v))
					database.Host = v.ToString();
				if (builder.TryGetValue("Port", out v))
					database.Port = int.Parse(v.ToString());
				if (builder.TryGetValue("User", out v))
					database.User = v.ToString();
				if (builder.TryGetValue("Password", out v))
					database.Password = v.ToString();
				if (builder.TryGetValue("ServerName", out v))
					database.ServerName = v.ToString();
				if (builder.TryGetValue("GroupName", out v))
					database.GroupName = v.ToString();
				if (builder.TryGetValue("TableList", out v))
					database.TableList = v.ToString();
				if (builder.TryGetValue("TableType", out v))
					database.TableType = (ApolloTableType)Enum.Parse(typeof(ApolloTableType), v.ToString(), true);
				if (builder.TryGetValue("Deleted", out v))
					database.Deleted = bool.Parse(v.ToString());
				this.database.AccessMethod = ApolloAccessMethod.Local;
				this.database = database;
				connectionString = value ?? "";
			}
		}

		public int ConnectionTimeout
		{
			get { return 0; }
		}

		public string Database
		{
			get { return database.Database; }
		}

		public ConnectionState State
		{
			get { return opened ? ConnectionState.Open : ConnectionState.Closed; }
		}
		private bool opened;

		public void Open()
		{
			if (string.IsNullOrEmpty(database.Database))
			{
				throw new ApolloException(ApolloErrorCodes.ConnectionDataSourceIsEmpty);
			}

			database.OpenDatabaseConnection();
			opened = true;
		}

		public void Close()
		{
			database.CloseDatabaseConnection();
			opened = false;
		}

		public void ChangeDatabase(string databaseName)
		{
			database.Database = databaseName;
		}

		public IDbTransaction BeginTransaction()
		{
			return new ApolloTransaction();
		}

		public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			return new ApolloTransaction();
		}

		public IDbCommand CreateCommand()
		{
			return new ApolloCommand("", this);
		}

		public void Dispose()
		{
			Close();
		}
	}
}
