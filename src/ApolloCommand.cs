using System;
using System.Data;

namespace Apollo
{
	/// <summary>
	/// An SQL statement run on an open ApolloConnection. Each execution takes a query from the
	/// connection's database and hands it back when done; a reader hands it back when it closes.
	/// </summary>
	public class ApolloCommand : IDbCommand
	{
		private string commandText;
		private ApolloConnection connection;
		private ApolloParameterCollection parameters = new ApolloParameterCollection();

		public ApolloCommand()
			: this("", null)
		{
		}

		public ApolloCommand(string commandText)
			: this(commandText, null)
		{
		}

		public ApolloCommand(string commandText, ApolloConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value; }
		}

		public IDbConnection Connection
		{
			get { return connection; }
			set { connection = (ApolloConnection)value; }
		}

		public IDataParameterCollection Parameters
		{
			get { return parameters; }
		}

		public int CommandTimeout { get; set; }

		public CommandType CommandType
		{
			get { return CommandType.Text; }
			set { }
		}

		public IDbTransaction Transaction { get; set; }

		public UpdateRowSource UpdatedRowSource { get; set; }

		public IDbDataParameter CreateParameter()
		{
			return new ApolloParameter();
		}

		public void Cancel()
		{
		}

		public void Prepare()
		{
		}

		public void Dispose()
		{
		}

		/// <summary>A query of the connection's database with this command's SQL and parameters.</summary>
		private ApolloSQLQuery NewQuery()
		{
			if (connection == null || connection.State != ConnectionState.Open)
			{
				throw new ApolloException(ApolloErrorCodes.ConnectionInvalid);
			}

			ApolloSQLQuery query = connection.ApolloDatabase.NewSQLQuery(connection.ConnectionString);
			query.SetSQL(commandText);
			foreach (ApolloParameter p in parameters)
			{
				query.SetParameter(p.ParameterName, p.Value);
			}
			return query;
		}

		public IDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			ApolloSQLQuery query = NewQuery();
			try
			{
				query.Open();
			}
			catch
			{
				connection.ApolloDatabase.DropQuery(query);
				throw;
			}
			return new ApolloDataReader(query, connection.ApolloDatabase, (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
		}

		/// <summary>Runs a statement that returns no rows; returns the number of rows changed.</summary>
		public int ExecuteNonQuery()
		{
			ApolloSQLQuery query = NewQuery();
			try
			{
				return query.ExecSQL();
			}
			finally
			{
				connection.ApolloDatabase.DropQuery(query);
			}
		}

		/// <summary>The first column of the first row, or null when there is no row.</summary>
		public object ExecuteScalar()
		{
			using (IDataReader reader = ExecuteReader())
			{
				if (reader.Read())
				{
					return reader.GetValue(0);
				}
				return null;
			}
		}
	}
}
